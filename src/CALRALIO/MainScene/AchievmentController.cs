/*
 * Represents one achievement icon in AchievementsView. It holds the achievement, shows its icon
 * and an "x" count, and forwards button clicks as OnClickEvent with itself as the argument.
 */
using UnityEngine;
using CALRALIO.Achivments;
using CALRALIO.MainMenuScene;
using UnityEngine.UI;
using System;

namespace CALRALIO.MainScene
{
    public class AchievmentController : MonoBehaviour
    {
        public Action<AchievmentController> OnClickEvent;

        [SerializeField]
        private ButtonScaleController button;
        [SerializeField]
        private Image icon;
        [SerializeField]
        private Text count;

        private AchievementsSettings.Achievement achievement;
        /// <summary>
        /// Starts at 1 because the icon already stands for one achievement. The count text is
        /// written only when IncreaseCount runs.
        /// </summary>
        private int countValue = 1;

        private void Start()
        {
            button.OnClickEvent += ListenerClickEvent;
        }

        public void SetIcon(Sprite value)
        {
            icon.sprite = value;
        }

        public void SetAchievement(AchievementsSettings.Achievement value)
        {
            achievement = value;
        }

        public AchievementsSettings.Achievement GetAchievement()
        {
            return achievement;
        }

        public void IncreaseCount(int value)
        {
            countValue += value;
            // With countValue at 1, IncreaseCount(1) gives 2 and shows "x2".
            count.text = "x" + countValue.ToString() ;
        }

        private void ListenerClickEvent()
        {
            // OnClickEvent is null when nobody has subscribed, and the click is then dropped.
            if(OnClickEvent != null)
            {
                OnClickEvent(this);
            }
        }
    }
}

/*
 * Runs a cooldown for a main-menu button. Start reads the seconds left from commonSettings, where
 * a negative value means the button is ready. Otherwise it dims the button, and FixedUpdate counts
 * down, updating the min:sec label, until the timer fires and Enable restores it. SetNextTime
 * starts a new 20-minute cooldown and stores it in the settings. This class does not block clicks
 * itself; PanelMainMenu checks IfButtonEnable before it acts on one.
 */
using UnityEngine;
using UnityEngine.UI;
using CALRALIO.Core;

namespace CALRALIO
{
    namespace MainMenuScene
    {
        public class ButtonEarnAchievementController : MonoBehaviour
        {
            [SerializeField]
            Image                                 Background;
            [SerializeField]
            Image                                 IconPlus;
            [SerializeField]
            Image                                 AchievementIcon;
            [SerializeField]
            Text                                  LablePoints;
            [SerializeField]
            Image                                 PointsIcon;
            [SerializeField]
            Text                                  timer;

            bool                                  isEnable;
            /// <summary>
            /// Null means no countdown is running; FixedUpdate skips its work in that case.
            /// </summary>
            CALRALIO_Timer                           secondsLeftTimer;





            /// <summary>
            /// The ready path sets only the flag and leaves colours and the timer label as placed
            /// in the scene.
            /// </summary>
            void Start()
            {
                int secondslLeft                  = ObjectReferences.commonSettings.GetSecondLeftForRewardAdvShow();
                if(secondslLeft < 0)
                {
                    isEnable                      = true;
                }
                else
                {
                    Disable();
                    secondsLeftTimer              = new CALRALIO_Timer().Wait(secondslLeft);
                    UpdateTimer();
                }
            }



            void FixedUpdate()
            {
                if(secondsLeftTimer != null)
                {
                    if(secondsLeftTimer.IfReady())
                    {
                        // Clearing the timer before Enable stops later frames from running the
                        // countdown again.
                        secondsLeftTimer          = null;
                        Enable();
                    }
                    else
                    {
                        UpdateTimer();
                    }
                }
            }



            /// <summary>
            /// Splits the remaining seconds without zero padding. Example: 125 s gives min 2, sec
            /// 5, shown as "2:5".
            /// </summary>
            void UpdateTimer()
            {
                int min                           = secondsLeftTimer.GetLeftTimeInS() / 60;
                int sec                           = secondsLeftTimer.GetLeftTimeInS() - (min * 60);
                timer.text                        = min + ":" + sec;
            }



            public bool IfButtonEnable()
            {
                return isEnable;
            }





            /// <summary>
            /// Stores 20 minutes in commonSettings, which Start reads back as seconds left, and
            /// runs a local 1200 s timer for this session.
            /// </summary>
            public void SetNextTime()
            {
                int min                           = 20;
                int sec                           = 0;
                ObjectReferences.commonSettings.SetSecondLeftForRewardAdvShow(min, sec);
                secondsLeftTimer                  = new CALRALIO_Timer().Wait((60 * min) + sec);  // 60 seconds * minutes
                Disable();
                UpdateTimer();
            }





            /// <summary>
            /// Sets alpha 0.3 on the five graphics and shows the countdown label.
            /// </summary>
            void Disable()
            {
                isEnable                          = false;
                timer.gameObject.SetActive(true);

                Background.color                  = new Color(1f, 1f, 1f, 0.3f);
                IconPlus.color                    = new Color(1f, 1f, 1f, 0.3f);
                AchievementIcon.color             = new Color(1f, 1f, 1f, 0.3f);
                LablePoints.color                 = new Color(1f, 1f, 1f, 0.3f);
                PointsIcon.color                  = new Color(1f, 1f, 1f, 0.3f);
            }



            /// <summary>
            /// Restores full opacity and hides the countdown label.
            /// </summary>
            void Enable()
            {
                isEnable                          = true;
                timer.gameObject.SetActive(false);

                Background.color                  = new Color(1f, 1f, 1f, 1f);
                IconPlus.color                    = new Color(1f, 1f, 1f, 1f);
                AchievementIcon.color             = new Color(1f, 1f, 1f, 1f);
                LablePoints.color                 = new Color(1f, 1f, 1f, 1f);
                PointsIcon.color                  = new Color(1f, 1f, 1f, 1f);
            }
        }
    }
}

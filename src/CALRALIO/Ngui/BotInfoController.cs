/*
 * Holds inspector-assigned references to a bot's NGUI panel parts (name, level, experience,
 * health, spell-fire and restore-timer widgets) and returns them through getters, so other code
 * reads the panel through one component.
 */
using CALRALIO.Core;
using UnityEngine;

namespace CALRALIO.Ngui
{
    public class BotInfoController : MonoBehaviour
    {
        public UILabel botName;

        public UILabel levelLable;
        public UISlider experienceSlider;
        public UISlider healthSlider;

        /// <summary>
        /// Spell-fire group root, with its progress slider below.
        /// </summary>
        public Transform spellShotFire;
        public UISlider spellShotFireSlider;

        /// <summary>
        /// Restore-timer group root, with its text label below.
        /// </summary>
        public Transform restoreTimer;
        public UILabel restoreTimerLable;

        private Transform hashTransform;
        /// <summary>
        /// Found with GetComponent on the first GetUiButton call and reused after that.
        /// </summary>
        private UIButton hashUiButton;

        public UILabel GetBotName()
        {
            return botName;
        }

        public UILabel GetLevelLable()
        {
            return levelLable;
        }

        public UISlider GetExperienceSlider()
        {
            return experienceSlider;
        }

        public UISlider GetHealthSlider()
        {
            return healthSlider;
        }

        public Transform GetSpellShotFire()
        {
            return spellShotFire;
        }

        public UISlider GetSpellShotFireSlider()
        {
            return spellShotFireSlider;
        }

        public Transform GetTransform()
        {
            return hashTransform ?? (hashTransform = transform);
        }

        public UIButton GetUiButton()
        {
            return hashUiButton ?? (hashUiButton = GetComponent<UIButton>());
        }

        public UILabel GetRestoreTimerLable()
        {
            return restoreTimerLable;
        }

        public Transform GetRestoreTimer()
        {
            return restoreTimer;
        }
    }
}

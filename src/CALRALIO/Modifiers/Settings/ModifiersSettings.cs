/*
 * Scene component holding one settings object per modifier kind, with the values set in the
 * inspector. In Awake it publishes itself to ObjectReferences.modifiersSettings, so code reading
 * modifier values through that reference needs this Awake to have run first.
 */
using UnityEngine;

namespace CALRALIO.Modifiers.Settings
{
    public class ModifiersSettings : MonoBehaviour
    {
        /// <summary>
        /// Each getter returns the same instance it holds, so a change made through one getter's
        /// result is seen by every other reader.
        /// </summary>
        public HealModifierSettings healModifierSettings;

        public SpeedIncreaseModifierSettings speedIncreaseModifierSettings;

        public SpeedReduceModifierSettings speedReduceModifierSettings;

        public PoisonModifierSettings poisonModifierSettings;

        public ShieldIncreaseModifierSettings shieldIncreaseModifierSettings;

        public ShieldReduceModifierSettings shieldReduceModifierSettings;

        public StrengthIncreaseModifierSettings strengthIncreaseModifierSettings;

        public StrengthReduceModifierSettings strengthReduceModifierSettings;
        
        /*==========================================================*/

        void Awake()
        {
            // If two of these components exist, the one whose Awake runs last is the one the
            // static reference points to.
            CALRALIO.Core.ObjectReferences.modifiersSettings = this;
        }

        /*==========================================================*/

        public HealModifierSettings GetHealModifierSettings()
        {
            return healModifierSettings;
        }

        public SpeedIncreaseModifierSettings GetSpeedIncreaseModifierSettings()
        {
            return speedIncreaseModifierSettings;
        }

        public SpeedReduceModifierSettings GetSpeedReduceModifierSettings()
        {
            return speedReduceModifierSettings;
        }

        public PoisonModifierSettings GetPoisonModifierSettings()
        {
            return poisonModifierSettings;
        }

        public ShieldIncreaseModifierSettings GetShieldIncreaseModifierSettings()
        {
            return shieldIncreaseModifierSettings;
        }

        public ShieldReduceModifierSettings GetShieldReduceModifierSettings()
        {
            return shieldReduceModifierSettings;
        }

        public StrengthIncreaseModifierSettings GetStrengthIncreaseModifierSettings()
        {
            return strengthIncreaseModifierSettings;
        }

        public StrengthReduceModifierSettings GetStrengthReduceModifierSettings()
        {
            return strengthReduceModifierSettings;
        }
    }
}

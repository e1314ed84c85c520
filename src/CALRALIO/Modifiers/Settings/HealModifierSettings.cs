/*
 * Serializable heal modifier settings that add a float heal speed and an integer heal amount to
 * the shared base fields.
 */
using UnityEngine;

namespace CALRALIO.Modifiers.Settings
{
    [System.Serializable]
    public class HealModifierSettings : ModifierSettings
    {
        [Space(10)]
        public float healSpeed;

        public int healValue;

        public float GetHealSpeed()
        {
            return healSpeed;
        }

        public int GetHealValue()
        {
            return healValue;
        }
    }
}

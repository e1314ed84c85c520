/*
 * Serializable strength increase settings that add one float increase amount to the base modifier
 * fields.
 */
using UnityEngine;

namespace CALRALIO.Modifiers.Settings
{
    [System.Serializable]
    public class StrengthIncreaseModifierSettings : ModifierSettings
    {
        [Space(10)]
        public float increaseValue;
        
        /*==========================================================*/

        public float GetIncreaseValue()
        {
            return increaseValue;
        }
    }
}

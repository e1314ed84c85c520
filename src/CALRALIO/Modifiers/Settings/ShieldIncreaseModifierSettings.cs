/*
 * Serializable shield increase settings adding one float amount, stored in icreaseValue and read
 * through GetIncreaseValue.
 */
using UnityEngine;

namespace CALRALIO.Modifiers.Settings
{
    [System.Serializable]
    public class ShieldIncreaseModifierSettings : ModifierSettings
    {
        [Space(10)]
        public float icreaseValue;
        
        /*==========================================================*/

        public float GetIncreaseValue()
        {
            return icreaseValue;
        }
    }
}

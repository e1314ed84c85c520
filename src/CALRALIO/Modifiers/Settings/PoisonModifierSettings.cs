/*
 * Serializable poison modifier settings that add a float health reduction speed and an integer
 * reduction amount, separated from the base fields by an inspector gap.
 */
using UnityEngine;

namespace CALRALIO.Modifiers.Settings
{
    [System.Serializable]
    public class PoisonModifierSettings : ModifierSettings
    {
        [Space(10)]
        public float healthReduceSpeed;
        
        public int healthReduceValue;

        /*==========================================================*/

        public float GetHealthReduceSpeed()
        {
            return healthReduceSpeed;
        }

        public int GetHealthReduceValue()
        {
            return healthReduceValue;
        }
    }
}

/*
 * Serializable shield reduce settings that add one float reduction amount to the base modifier
 * fields.
 */
using UnityEngine;

namespace CALRALIO.Modifiers.Settings
{
    [System.Serializable]
    public class ShieldReduceModifierSettings : ModifierSettings
    {
        [Space(10)]
        public float reduceValue;
        
        /*==========================================================*/

        public float GetReduceValue()
        {
            return reduceValue;
        }
    }
}

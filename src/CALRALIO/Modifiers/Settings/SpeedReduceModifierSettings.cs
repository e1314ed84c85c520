/*
 * Serializable speed reduce settings that add one float reduction amount to the base modifier
 * fields.
 */
using UnityEngine;

namespace CALRALIO.Modifiers.Settings
{
    [System.Serializable]
    public class SpeedReduceModifierSettings : ModifierSettings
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

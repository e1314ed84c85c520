/*
 * Serializable base for every modifier's settings, holding the spell animation type, a frame
 * number and a lifetime. The derived modifier classes add their own values on top.
 */
using UnityEngine;
using CALRALIO.Types.SpellAnimationTypes;

namespace CALRALIO.Modifiers.Settings
{
    [System.Serializable]
    public class ModifierSettings
    {
        public SpellAnimationType spellAnimationType;

        public int frame;

        public float lifeTime;

        /*==========================================================*/

        public SpellAnimationType GetSpellAnimationType()
        {
            return spellAnimationType;
        }

        public int GetFrame()
        {
            return frame;
        }

        public float GetLlifeTime()
        {
            return lifeTime;
        }
    }
}

/*
 * Publishes itself to ObjectReferences.teamLogos in Awake. GetSprite maps team 0, 1 or 2 to the
 * logo at the same array index and returns null for any other number, so the array needs at least
 * three entries.
 */
using UnityEngine;

namespace CALRALIO.Settings
{
    public class TeamLogos : MonoBehaviour
    {
        public Sprite[] teamLogos;

        void Awake()
        {
            CALRALIO.Core.ObjectReferences.teamLogos = this;
        }

        public Sprite GetSprite(int team)
        {
            switch (team)
            {
                case 0:
                    return teamLogos[0];
                case 1:
                    return teamLogos[1];
                case 2:
                    return teamLogos[2];
                default:
                    return null;
            }
        }
    }
}

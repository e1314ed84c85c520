/*
 * Empty settings component that only publishes itself to ObjectReferences.playersManagerSettings
 * in Awake.
 */
using UnityEngine;

namespace CALRALIO.Players
{
    public class PlayersManagerSettings : MonoBehaviour
    {
        void Awake()
        {
            CALRALIO.Core.ObjectReferences.playersManagerSettings = this;
        }
    }
}

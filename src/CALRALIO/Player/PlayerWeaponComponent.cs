using UnityEngine;

namespace CALRALIO.Player
{
    /// <summary>
    /// The player's weapon part, held by PlayerSettings.weaponComponent; it has no members in use.
    /// </summary>
    public class PlayerWeaponComponent : MonoBehaviour
    {
    }
}

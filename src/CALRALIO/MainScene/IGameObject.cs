using UnityEngine;

namespace CALRALIO.MainScene
{
    /// <summary>
    /// A separate type from the one in CALRALIO.Types.GameObjectTypes. NONE is the first value, so
    /// it is the default.
    /// </summary>
    public enum GameObjectType
    {
        NONE, AVATAR, CARD
    }

    public interface IGameObject
    {
        GameObjectType GetGameObjectType();
    }
}

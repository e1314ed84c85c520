/*
 * Lets a game object report its GameObjectType and react to a collision with the given
 * MonoBehaviour controller.
 */
using UnityEngine;

namespace CALRALIO.Interfaces
{
    public interface IGameObject
    {
        CALRALIO.Types.GameObjectTypes.GameObjectType GetGameObjectType();

        void GameObjectCollisionAction(MonoBehaviour сontroller);
    }
}

/*
 * Registers itself with the game module on Start. Each Activate clones the shared points icon at
 * the collector's spot, moves the clone under another parent and flies it to a target, and the
 * clone is destroyed when it lands. The team is set in the inspector or by SetAlly and SetOpposite
 * and is read through IfAlly.
 */
using UnityEngine;
using CALRALIO.Core;

namespace CALRALIO.Ngui
{
    public class PointsDeathMatchCollector : MonoBehaviour
    {
        [SerializeField]
        private Team team;

        private Transform hashTransform;
        private GameObject hashGameObject;

        /// <summary>
        /// Holds only the latest clone, since each Activate overwrites it.
        /// </summary>
        private Transform pointsIconClone;

        void Start()
        {
            ObjectReferences.gameModule.AddPointsDeathMatchCollector(this);
        }

        public void Activate(Vector3 moveTo, float speed, Transform moveToParent)
        {
            // The clone starts at the collector's local position under the collector's parent;
            // SetParent keeps the world position by default, so the flight starts where the
            // collector sits.
            pointsIconClone = CALRALIO_Helper.Instantiate(ObjectReferences.commonSettings.pointsIcon, GetTransform().parent, GetTransform().localPosition);
            pointsIconClone.SetParent(moveToParent);

            // Each clone gets its own MoveTo3D, so several icons can fly at once.
            MoveTo3D moveTo3D = pointsIconClone.gameObject.AddComponent<MoveTo3D>();
            moveTo3D.OnMovingStop += ListenerMovingStop;
            moveTo3D.MoveToStart(moveTo, speed);
        }

        /// <summary>
        /// The callback destroys the clone that carries the MoveTo3D which stopped, so each
        /// flying icon is removed when it lands.
        /// </summary>
        private void ListenerMovingStop(MoveTo3D moveTo3D)
        {
            Destroy(moveTo3D.gameObject);
        }

        #region SET/GET/IF
        public Transform GetTransform()
        {
            if (hashTransform == null)
            {
                hashTransform = transform;
            }
            return hashTransform;
        }

        public GameObject GetGameObject()
        {
            if (hashGameObject == null)
            {
                hashGameObject = gameObject;
            }
            return hashGameObject;
        }
            
        public bool IfAlly()
        {
            return team == Team.ALLY;
        }

        public void SetAlly()
        {
            team = Team.ALLY;
        }

        public void SetOpposite()
        {
            team = Team.OPPOSITE;
        }
        #endregion SET/GET/IF

    }
}

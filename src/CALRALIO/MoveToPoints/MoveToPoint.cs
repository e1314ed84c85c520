/*
 * Marks a waypoint with a rectangular zone and links to the waypoints that can follow it.
 * GetNextRandomMoveToPoint chooses a random successor, leaving out the previous point and any
 * points blocked by conditions keyed on that previous point. When the filtering leaves nothing, it
 * falls back to the first listed successor. GetRandomPosition returns a point inside the zone; for
 * death-match points it instead uses the child RespawnZoneController for the team, collected in
 * Awake. The lock is a plain flag: Lock sets it, and Unlock and RemoveLock both clear it.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

namespace CALRALIO.MoveToPoints
{
    public class MoveToPoint : MonoBehaviour
    {
        [SerializeField]public float zoneWidth;        
        [SerializeField]public float zoneLength;

        [SerializeField]public bool isDeathMatchPoint;
        [SerializeField]public bool isTutorial;
        
        [SerializeField]public MoveToPoint[] nextMoveToPoints;

        [SerializeField]public RandomMoveToPointCondition[] randomMoveToPointCondition;

        public MoveToPointAction[] moveToPointActions;

        /// <summary>
        /// Set in Awake only for death-match points and null otherwise. GetRandomPosition reads it
        /// only when isDeathMatchPoint is true.
        /// </summary>
        private RespawnZoneController[] respawnZoneControllers;

        private Transform hashTransform;
        private GameObject hashGameObject;

        private bool isLocked;

        private void Awake()
        {
            isLocked = false;

            if (isDeathMatchPoint) 
            {
                respawnZoneControllers = GetComponentsInChildren<RespawnZoneController>();
            }
        }

        public bool IfLocked()
        {
            return isLocked;
        }

        public bool IfDeathMatchPoint()
        {
            return isDeathMatchPoint;
        }

        public void Lock()
        {
            isLocked = true; 
        }

        public void Unlock()
        {
            isLocked = false;
        }

        public MoveToPoint GetNextRandomMoveToPoint(MoveToPoint prevMoveToPoint)
        {
            // Works on a copy, so the removals below leave the serialized array unchanged.
            var moveToPoints = nextMoveToPoints.ToList();
            // List.Remove takes out only the first match, so an entry listed twice still stays
            // once.
            moveToPoints.Remove(prevMoveToPoint);
            
            // Every condition whose prevMoveToPoint matches applies its blocks, not only the
            // first.
            foreach(var condition in randomMoveToPointCondition)
            {
                if(condition.prevMoveToPoint == prevMoveToPoint)
                {
                    foreach(var blockPoint in condition.blockMoveToPoints)
                    {
                        moveToPoints.Remove(blockPoint);
                    }
                }
            }
            
            if(moveToPoints.Count == 0)
            {
                // The fallback ignores the filters. For example, with successors {A, B}, previous
                // A and a condition blocking B, the list is empty and A is returned.
                if(nextMoveToPoints.Length != 0)
                {
                    return nextMoveToPoints[0];
                }
				if(!isTutorial)
				{
					Debug.LogWarning(name + "   EMPTY LIST " + prevMoveToPoint.name + "  " + nextMoveToPoints.Length);
				}
                return null;
            }
			// The integer Random.Range excludes its upper bound, so the index lies in 0..Count-1.
			return moveToPoints[Random.Range(0, moveToPoints.Count)];
        }



        public void RemoveLock()
        {
            isLocked = false;
        }
        
        public Transform GetTransform()
        {
            return hashTransform ?? (hashTransform = transform);
        }

        public GameObject GetGameObject()
        {
            return hashGameObject ?? (hashGameObject = gameObject);
        }

        public Vector3 GetPosition()
        {
            return GetTransform().position;
        }

        public Vector3 GetRandomPosition(int team)
        {
            var position = GetPosition();
            if (isDeathMatchPoint)
            {
                // The first controller whose team matches is used. When none matches, the zone
                // point below is returned instead.
                foreach (var respawnZoneController in respawnZoneControllers)
                {
                    if(team == respawnZoneController.GetTeam())
                    {
                        return respawnZoneController.GetRandomPosition();
                    }
                }
            }

            // Width and length are half-extents: x lies within ±zoneWidth and z within ±zoneLength
            // of the point, and y stays at the point's height.
            return new Vector3(Random.Range(position.x - GetZoneWidth(), position.x + GetZoneWidth()), position.y, Random.Range(position.z - GetZoneLength(), position.z + GetZoneLength()));
        }

        public float GetZoneWidth()
        {
            return zoneWidth;
        }

        public float GetZoneLength()
        {
            return zoneLength;
        }

        /// <summary>
        /// Serialized data pairing an action type with target points.
        /// </summary>
        [System.Serializable]
        public class MoveToPointAction
        {

            public MoveToPointActionTypes moveToPointActionType;
            public MoveToPoint[] moveToPoints;

        }

        /// <summary>
        /// When the agent arrives from prevMoveToPoint, the points in blockMoveToPoints are taken
        /// out of the choice.
        /// </summary>
        [System.Serializable]
        public class RandomMoveToPointCondition
        {
            public MoveToPoint prevMoveToPoint;
            public MoveToPoint[] blockMoveToPoints;

        }
    }
}

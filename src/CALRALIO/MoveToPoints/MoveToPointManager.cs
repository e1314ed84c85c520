/*
 * Collects the scene's MoveToPoint objects at Awake and answers queries about them. The two points
 * named as death-match player spawns are kept in their own fields, the point named
 * DeathMatchSpawnsPoint is dropped, and every other point goes into moveToPoints. The random pick
 * and the name lookup both read from that list.
 */
using System.Collections.Generic;
using UnityEngine;
using CALRALIO.Core;

namespace CALRALIO.MoveToPoints
{
    public class MoveToPointManager : MonoBehaviour
    {
        List<MoveToPoint> moveToPoints;

        MoveToPoint deathMatchSpawnsPointPlayer1;
        MoveToPoint deathMatchSpawnsPointPlayer2;

        private void Awake()
        {
            ObjectReferences.moveToPointManager = this;
            moveToPoints = new List<MoveToPoint>();

            // FindObjectsOfType returns only active objects, so points inactive at Awake are never
            // registered. If two points share a spawn name, the one found later wins.
            var points = FindObjectsOfType<MoveToPoint>();

            foreach (var point in points)
            {
                if (point.name == "DeathMatchSpawnsPointPlayer1")
                    deathMatchSpawnsPointPlayer1 = point;
                else if (point.name == "DeathMatchSpawnsPointPlayer2")
                    deathMatchSpawnsPointPlayer2 = point;
                else if (point.name != "DeathMatchSpawnsPoint")
                    moveToPoints.Add(point);
            }
        }

        public MoveToPoint GetRandomMoveToPoint(string exeptMoveToPointName)
        {
            // Keeps drawing until a point passes the filter. If every point is excluded, or the
            // list is empty, null is returned.
            if (!moveToPoints.Exists(p => p.name != exeptMoveToPointName && p.isTutorial == false && p.isDeathMatchPoint == false))
                return null;

            // The Exists check above guarantees at least one eligible point, so the loop ends once
            // a random index lands on one. Random.Range with int arguments excludes the upper
            // bound, giving indices 0 to Count - 1.
            while (true)
            {
                var point = moveToPoints[Random.Range(0, moveToPoints.Count)];

                if (point.name != exeptMoveToPointName && point.isTutorial == false && point.isDeathMatchPoint == false)
                    return point;
            }
        }

        public MoveToPoint GetDeathMatchSpawnsPointPlayer(int team)
        {
            // Any team other than 1 gets player 2's spawn point. Either point may be null if no
            // point with that name was found.
            return team == 1 ? deathMatchSpawnsPointPlayer1 : deathMatchSpawnsPointPlayer2;
        }


        public MoveToPoint GetMoveToPoint(string name)
        {
            foreach (MoveToPoint moveToPoint in moveToPoints)
            {
                if (moveToPoint.name == name)
                    return moveToPoint;
            }

            return null;
        }

        /// <summary>
        /// Inclusive box test in the XZ plane that ignores Y. For example, a centre x of 10 with a
        /// zone width of 2 accepts x from 8 to 12, and the zone length bounds z the same way around
        /// the centre.
        /// </summary>
        public bool IfInZone(Vector3 position, MoveToPoint moveToPoint)
        {
            float xPos = position.x;
            float zPos = position.z;

            Vector3 zonePosition = moveToPoint.GetPosition();
            float maxXZone = zonePosition.x - moveToPoint.GetZoneWidth();
            float minXZone = zonePosition.x + moveToPoint.GetZoneWidth();
            float maxYZone = zonePosition.z - moveToPoint.GetZoneLength();
            float minYZone = zonePosition.z + moveToPoint.GetZoneLength();
            return ((xPos >= maxXZone && xPos <= minXZone && zPos >= maxYZone && zPos <= minYZone));
        }
    }

}

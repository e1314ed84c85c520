/*
 * Picks dodge points for a humanoid threatened by bullets, using a two-state loop. In FIND_POINT,
 * Update samples up to eight NavMesh-reachable points two units around the humanoid and marks each
 * one against every relevant bullet in the bullet manager's list. It then sorts the points into
 * priority groups and orders a MoveTo to the best one, or waits 0.3 seconds before retrying if no
 * candidate exists. In MOVE_TO_POINT it waits until the move ends or passes 75% of its distance,
 * then searches again. MainBulletMoveVectorChangeAction can force a new search when a main bullet
 * aimed at this humanoid changes course.
 */
using CALRALIO.Core;
using CALRALIO.Humanoid;
using CALRALIO.Types.MoveTaskTypes;
using System.Collections.Generic;
using UnityEngine;
using Bullets = CALRALIO.Bullets;

namespace CALRALIO.Bot.AiTasks2
{
    public class EvadeBullets : MoveTask
    {
        /// <summary>
        /// Starts as FIND_POINT, the enum's first value, so the first Update searches right away.
        /// </summary>
        private State state;
        private HumanoidController humanoidController;
        /// <summary>
        /// Preferred destination used to choose among equally ranked points. A zero vector means no
        /// preference, and a random point from the group is taken instead.
        /// </summary>
        private Vector3 moveToPosition;
        /// <summary>
        /// Throttles retries. It is only made to wait when a search yields no point; otherwise a
        /// search runs on every FIND_POINT Update.
        /// </summary>
        private CALRALIO_Timer findPointRepeatTimer;

        //=================================================================================

        public EvadeBullets(MoveTaskType moveTaskType, HumanoidController humanoidController, Vector3 moveToPosition ) : base(moveTaskType)
        {
            this.humanoidController = humanoidController;
            this.moveToPosition = moveToPosition;

            this.findPointRepeatTimer = new CALRALIO_Timer();
        }

        //=================================================================================

        private class MoveToPoint : System.IComparable<MoveToPoint>
        {
            /// <summary>
            /// World position of the candidate, set through the object initializer when the point
            /// is created; the other fields are marks left by the bullet checks.
            /// </summary>
            public Vector3 position;

            /// <summary>
            /// At most one of the two sort flags is true at a time, and CompareTo returns 0 when
            /// neither is set, so elements must be switched to a mode before List.Sort can order
            /// them.
            /// </summary>
            private bool isSortByMainBulletAngle;
            private bool isSortByFallBulletDist;
            private bool isPointOutOffBattleZone;
            private bool isMainBullet;
            /// <summary>
            /// Largest angle in degrees, from Vector3.Angle, between any checked main bullet's move
            /// vector and the direction from the humanoid to this point. It stays 0 when no main
            /// bullet was checked.
            /// </summary>
            private float angle;
            private bool isFallBulletInteraction;
            /// <summary>
            /// Squared distance from a fall bullet's landing position; 999 remains when no fall
            /// bullet covers the point.
            /// </summary>
            private float fallBulletDist = 999;
            /// <summary>
            /// Set once a main bullet's path is judged to meet the humanoid's route to this point.
            /// It is never cleared, and later bullets skip such points.
            /// </summary>
            private bool isInteraction;

            public void SetmainBullet(float angle)
            {
                this.isMainBullet = true;
                this.angle = angle;
            }

            /// <summary>
            /// Called for each fall bullet whose radius covers the point, so with overlapping fall
            /// bullets the last one checked wins.
            /// </summary>
            public void SetFallBullet(float fallBulletDist)
            {
                isFallBulletInteraction = true;
                this.fallBulletDist = fallBulletDist;
            }

            public bool IfFallBulletInteraction()
            {
                return isFallBulletInteraction;
            }

            public bool IfMainBullet()
            {
                return isMainBullet;
            }

            public float GetAngle()
            {
                return angle;
            }

            public float GetFallBulletDist()
            {
                return fallBulletDist;
            }

            public Vector3 GetPosition()
            {
                return position;
            }

            public void SortByMainBulletAngle()
            {
                isSortByMainBulletAngle = true;
                isSortByFallBulletDist = false;
            }

            public void SortByFallBulletDist()
            {
                isSortByMainBulletAngle = false;
                isSortByFallBulletDist = true;
            }

            public void SetInteraction()
            {
                isInteraction = true;
            }

            public bool IfInteraction()
            {
                return isInteraction;
            }

            public bool IfPointOutOffBattleZone()
            {
                return isPointOutOffBattleZone;
            }

            public void SetPointOutOffBattleZone()
            {
                isPointOutOffBattleZone = true;
            }

            /// <summary>
            /// In angle mode the ascending order puts the smallest stored angle first. In fall mode
            /// the comparison is reversed, so the largest squared distance comes first, for example
            /// 6.0 before 2.5.
            /// </summary>
            public int CompareTo(MoveToPoint other)
            {
                if (isSortByMainBulletAngle)
                {
                    return GetAngle().CompareTo(other.GetAngle());
                }
                else if (isSortByFallBulletDist)
                {
                    return other.GetFallBulletDist().CompareTo(GetFallBulletDist());
                }

                return 0;
            }
        }

        //=================================================================================

        private HumanoidController GetHumanoidController()
        {
            return humanoidController;
        }

        //=================================================================================

        public void MainBulletMoveVectorChangeAction(Bullets.MainBullet mainBullet)
        {
            // A match on either the bullet's target or its ray target restarts the search, even
            // mid-move. The retry timer is untouched, so a pending wait still delays the search.
            if (mainBullet.GetTarget() == humanoidController || mainBullet.GetRayTarget() == humanoidController)
            {
                state = State.FIND_POINT;
            }
        }

        //=================================================================================

        public override void Update()
        {
            switch (state)
            {
                case State.FIND_POINT:

                    // Stays in FIND_POINT and does nothing until a previous 0.3 second wait has
                    // run out.
                    if (!findPointRepeatTimer.IfReady())
                    {
                        return;
                    }

                    List<MoveToPoint> moveToPoints = new List<MoveToPoint>();

                    // Base offset of two units along the humanoid's facing. The candidates below
                    // are this offset turned by ModifyAngle about the up axis in 45 degree steps,
                    // plus its reverse. Points with an invalid path are dropped.
                    Vector3 moveToPointBasis = humanoidController.GetTransform().forward * 2f;

                    CreateNewMoveToPoint(moveToPoints, humanoidController.GetPosition() + moveToPointBasis);

                    CreateNewMoveToPoint(moveToPoints,
                        humanoidController.GetPosition() + moveToPointBasis.ModifyAngle(45, Vector3.up));

                    CreateNewMoveToPoint(moveToPoints,
                        humanoidController.GetPosition() + moveToPointBasis.ModifyAngle(90, Vector3.up));

                    CreateNewMoveToPoint(moveToPoints,
                        humanoidController.GetPosition() + moveToPointBasis.ModifyAngle(135, Vector3.up));

                    CreateNewMoveToPoint(moveToPoints,
                        humanoidController.GetPosition() + moveToPointBasis.ModifyAngle(-45, Vector3.up));

                    CreateNewMoveToPoint(moveToPoints,
                        humanoidController.GetPosition() + moveToPointBasis.ModifyAngle(-90, Vector3.up));

                    CreateNewMoveToPoint(moveToPoints,
                        humanoidController.GetPosition() + moveToPointBasis.ModifyAngle(-135, Vector3.up));

                    CreateNewMoveToPoint(moveToPoints,
                        humanoidController.GetPosition() + -moveToPointBasis);


                    // Counts only bullets that passed the filters and marked the list. If it stays
                    // 0, the humanoid simply heads toward moveToPosition.
                    int bulletsCount = 0;
                    List<Bullets.BulletController> bulletControllers = ObjectReferences.bulletsManagerSettings.GetBulletControllers();
                    
                    foreach (Bullets.BulletController bulletController in bulletControllers)
                    {
                        if (bulletController.GetBulletType() == Types.BulletTypes.BulletType.MAIN_BULLET
                            || bulletController.GetBulletType() == Types.BulletTypes.BulletType.ICE_BULLET
                            || bulletController.GetBulletType() == Types.BulletTypes.BulletType.POISON_BULLET)
                        {
                            // A straight-flying bullet is ignored when the helper's angle exceeds
                            // 89 degrees, when it is more than 8 units from the humanoid, or when
                            // it targets another humanoid. For example, a bullet 10 units away is
                            // skipped even if aimed here.
                            if (CALRALIO_Helper.GetAngleBetweenTwoObjects(bulletController.GetPosition()
                                , bulletController.GetMoveVector(), humanoidController.GetPosition()) > 89f
                                || Vector3.Distance(bulletController.GetPosition(), humanoidController.GetPosition()) > 8
                                || bulletController.GetTarget() != humanoidController)
                            {
                                continue;
                            }

                            MainBullet(bulletController, moveToPoints);
                        }
                        else if (bulletController.GetBulletType() == Types.BulletTypes.BulletType.FALL_FIRE_BULLET
                            || bulletController.GetBulletType() == Types.BulletTypes.BulletType.FALL_ICE_BULLET
                            || bulletController.GetBulletType() == Types.BulletTypes.BulletType.FALL_POISON_BULLET)
                        {
                            // Fall bullets get no distance or target filter; any of them may mark
                            // points inside its radius.
                            FallBullet((Bullets.FallBullet)bulletController, moveToPoints);
                        }
                        else
                        {
                            continue;
                        }
                        
                        bulletsCount++;
                    }

                    MoveToPoint targetMoveToPoint = null;

                    // With no counted bullets the point nearest moveToPosition wins, and points
                    // outside the battle zone are not excluded here.
                    if (bulletsCount == 0)
                    {
                        targetMoveToPoint = FindClosestPoint(moveToPoints, this.moveToPosition);
                    }
                    else
                    {
                        List<MoveToPoint> moveToPointsLess30 = new List<MoveToPoint>();
                        List<MoveToPoint> moveToPointsMore30 = new List<MoveToPoint>();
                        List<MoveToPoint> moveToPointsFallBullet = new List<MoveToPoint>();
                        List<MoveToPoint> moveToPointsMore95 = new List<MoveToPoint>();
                        List<MoveToPoint> moveToPointsInteraction = new List<MoveToPoint>();

                        // Each point goes into exactly one group. A fall-bullet mark takes
                        // precedence; then points that are clear and inside the zone are split by
                        // their stored angle; everything else lands in the interaction group.
                        foreach (MoveToPoint moveToPoint in moveToPoints)
                        {
                            if (moveToPoint.IfFallBulletInteraction())
                            {
                                moveToPointsFallBullet.Add(moveToPoint);
                            }
                            else if (!moveToPoint.IfInteraction() && !moveToPoint.IfPointOutOffBattleZone())
                            {
                                // Thresholds are exclusive: an angle of exactly 95 goes to the
                                // over-30 group, and exactly 30 goes to the under-30 group.
                                if (moveToPoint.GetAngle() > 95)
                                {
                                    moveToPointsMore95.Add(moveToPoint);
                                }
                                else if (moveToPoint.GetAngle() > 30)
                                {
                                    moveToPointsMore30.Add(moveToPoint);
                                }
                                else
                                {
                                    moveToPointsLess30.Add(moveToPoint);
                                }
                            }
                            else
                            {
                                moveToPointsInteraction.Add(moveToPoint);
                            }
                        }

                        // Priority order is: clear points over 30 up to 95 degrees, then clear
                        // points up to 30, then clear points over 95 by smallest angle, then
                        // fall-bullet points by largest squared distance, then the rest. In the
                        // first two groups, the point nearest moveToPosition wins.
                        if (moveToPointsMore30.Count > 0)
                        {
                            targetMoveToPoint = FindClosestPoint(moveToPointsMore30, this.moveToPosition);
                        }
                        else if (moveToPointsLess30.Count > 0)
                        {
                            targetMoveToPoint = FindClosestPoint(moveToPointsLess30, this.moveToPosition);
                        }
                        else if (moveToPointsMore95.Count > 0)
                        {
                            // Ascending sort puts the smallest angle above 95 first, for example
                            // 100 before 140.
                            foreach (MoveToPoint moveToPoint in moveToPointsMore95)
                            {
                                moveToPoint.SortByMainBulletAngle();
                            }
                            moveToPointsMore95.Sort();

                            targetMoveToPoint = moveToPointsMore95[0];
                         }
                         else if (moveToPointsFallBullet.Count > 0)
                         {
                            // Descending by squared distance from the landing spot: between 6.0
                            // and 2.5, the point at 6.0 comes first.
                            foreach (MoveToPoint moveToPoint in moveToPointsFallBullet)
                             {
                                 moveToPoint.SortByFallBulletDist();
                             }
                             
                             moveToPointsFallBullet.Sort();
                             targetMoveToPoint = moveToPointsFallBullet[0];
                         }
                         else if (moveToPointsInteraction.Count > 0)
                         {
                             moveToPointsInteraction.Sort();
                             targetMoveToPoint = moveToPointsInteraction[0];
                         }
                    }

                    // Null only results when the candidate list is empty, because every sampled
                    // point had an invalid path. The search then pauses for 0.3 seconds.
                    if (targetMoveToPoint != null)
                    {
                        humanoidController.MoveTo(targetMoveToPoint.GetPosition(), 0.2f);
                        // MoveTo is issued once; later Updates only poll the controller.
                        this.state = State.MOVE_TO_POINT;
                    }
                    else
                    {
                        findPointRepeatTimer.Wait(0.3f);
                    }

                    break;

                case State.MOVE_TO_POINT:

                    // Searching again at 75% of the travelled distance means a new point is picked
                    // before the current move ends.
                    if (humanoidController.IfMoveToFinished() || GetHumanoidController().DistanceTraveledPercent() > 75)
                    {
                        state = State.FIND_POINT;
                    }

                    break;
            }
        }

        //=================================================================================

        private void FallBullet(Bullets.FallBullet bulletController, List<MoveToPoint> moveToPoints)
        {
            // Compares squared distances with the fall bullet's squared radius, so no square roots
            // are needed. For example, a point at squared distance 4 with squared radius 9 is
            // marked with 4.
            float sqrRadius = bulletController.GetSqrRadius();
            foreach (MoveToPoint moveToPoint in moveToPoints)
            {
                Vector3 distance = bulletController.GetTargetPosition() - moveToPoint.GetPosition();
                float sqrDist = distance.sqrMagnitude;

                if (sqrDist < sqrRadius)
                {
                    moveToPoint.SetFallBullet(sqrDist);
                }
            }
        }

        //=================================================================================

        private void MainBullet(Bullets.BulletController bulletController, List<MoveToPoint> moveToPoints)
        {
            foreach (MoveToPoint moveToPoint in moveToPoints)
            {
                // A point already judged to meet a bullet keeps that mark, so no further checks
                // are spent on it.
                if (moveToPoint.IfInteraction())
                {
                    continue;
                }

                Vector3 bulletMoveVector = bulletController.GetMoveVector();
                Vector3 point = moveToPoint.GetPosition();
                Vector3 bulletPosition = bulletController.GetPosition();
                Vector3 humanoidPosition = humanoidController.GetPosition();

                // 0 degrees means the point lies along the bullet's direction of travel, and 180
                // means straight against it. Only the largest angle over all bullets is kept.
                float angle = Vector3.Angle(bulletMoveVector, (point - humanoidPosition).normalized);
                if (angle > moveToPoint.GetAngle())
                {
                    moveToPoint.SetmainBullet(angle);
                }

                Vector3 mainBulletInteraction;
                Vector3 pointNormalize = (point - humanoidPosition).normalized;

                // Both lines get the same treatment before Math3d.LineLineIntersection tests them.
                // Each origin passes through ModifyReplaceValues(null, 1f), and each direction
                // passes through ModifyReplaceValues(null, 0f) and is scaled by 20. The humanoid's
                // line starts one unit toward the point.
                Vector3 moveVectorAddValues = humanoidPosition.ModifyAddValues(pointNormalize).ModifyReplaceValues(null, 1f);
                Vector3 bulletPositionAddValues = ((pointNormalize).ModifyReplaceValues(null, 0f)) * 20;
                bool isInteraction = Math3d.LineLineIntersection(out mainBulletInteraction,
                    moveVectorAddValues,
                    bulletPositionAddValues,
                    (bulletPosition).ModifyReplaceValues(null, 1f),
                    (bulletMoveVector).ModifyReplaceValues(null, 0f) * 20);

                if (isInteraction)
                {
                    float distBullet = (bulletPosition - mainBulletInteraction).magnitude;
                    float distHum = (humanoidPosition - mainBulletInteraction).magnitude;

                    // Arrival times at the crossing point, each computed as distance divided by
                    // move speed.
                    float bulletTime = distBullet / bulletController.GetMoveSpeed();
                    float humanoidTime = distHum / humanoidController.GetMoveSpeed();

                    // If the humanoid reaches the crossing first, it must beat the bullet by more
                    // than 0.5 seconds. Times of 1.0 and 1.6 clear the point; 1.0 and 1.4 do not.
                    if (humanoidTime < bulletTime)
                    {
                        isInteraction = humanoidTime + 0.5f < bulletTime ? false : true;
                    }
                    else
                    {
                        // Otherwise the point is cleared only if the humanoid arrives more than
                        // 0.15 seconds after the bullet and the bullet still flies over 4.5 units
                        // before its trajectory change. For example, bullet time 1, humanoid time
                        // 1.3, 2 seconds left and speed 5 give 5 units, so the point is clear.
                        float dist = (((Bullets.MainBullet)bulletController).GetChangeTrajectoryleftTime() - bulletTime) *
                                     bulletController.GetMoveSpeed();
                        isInteraction = humanoidTime - 0.15f > bulletTime && dist > 4.5f ? false : true;
                    }
                }

                if (isInteraction)
                {
                    moveToPoint.SetInteraction();
                }
            }
        }

        //=================================================================================

        private MoveToPoint FindClosestPoint(List<MoveToPoint> moveToPoints, Vector3 moveToPosition)
        {
            // A zero moveToPosition means no preference, so a candidate is picked at random. Int
            // Random.Range excludes its upper bound, so every index is valid.
            if (moveToPosition == Vector3.zero && moveToPoints.Count > 0)
            {
                return moveToPoints[Random.Range(0, moveToPoints.Count)];
            }

            float minDist = 0;
            MoveToPoint finishMtp = null;

            foreach (MoveToPoint moveToPoint in moveToPoints)
            {
                Vector3 position = moveToPoint.GetPosition();
                Vector3 vector = (moveToPosition - position);

                // Squared distances order points the same way real distances do, for example 4
                // before 9.
                float dist = vector.sqrMagnitude;

                // The first point seeds minDist, and on ties the earlier point is kept. An empty
                // list returns null.
                if (finishMtp == null || dist < minDist)
                {
                    finishMtp = moveToPoint;
                    minDist = dist;
                }
            }

            return finishMtp;
        }

        //=================================================================================

        private void CreateNewMoveToPoint(List<MoveToPoint> moveToPoints, Vector3 moveTo)
        {
            UnityEngine.NavMeshPath navMeshPath = new UnityEngine.NavMeshPath();
            UnityEngine.NavMeshAgent navMeshAgent = humanoidController.GetNavMeshAgent();
            // Partial paths are accepted; only PathInvalid drops the candidate.
            navMeshAgent.CalculatePath(moveTo, navMeshPath);
            if (navMeshPath.status != UnityEngine.NavMeshPathStatus.PathInvalid)
            {
                MoveToPoint moveToPoint = new MoveToPoint() {position = moveTo};

                // Points outside the zone given by the humanoid's current move-to point are kept
                // but flagged. They are only picked when no better group has points, or when no
                // bullet is counted.
                if (!ObjectReferences.moveToPointManager.IfInZone(moveTo,
                    humanoidController.GetCurrentMoveToPoint()))
                {
                    moveToPoint.SetPointOutOffBattleZone();
                }

                moveToPoints.Add(moveToPoint);
            }
        }

        //=================================================================================

        public Vector3 GetMoveToPosition()
        {
            return moveToPosition;
        }

        //=================================================================================

        private enum State
        {
            FIND_POINT,
            MOVE_TO_POINT
        }
    }
}

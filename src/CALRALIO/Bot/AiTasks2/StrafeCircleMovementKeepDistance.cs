/*
 * Circles a humanoid around a target while holding a distance band, one short hop at a time. In
 * ACTIVATE_MOVEMENT, Update builds a point two units sideways, plus one unit toward or away from
 * the target when outside the band. It checks that point against the NavMesh, tries the mirrored
 * side if needed and issues a MoveTo. In MOVEING_TO_POSITION it waits for arrival or 70% progress,
 * picks a new random side and plans again. If neither side has a valid path, the task enters
 * NO_WAY, which IfFinished reports as done.
 */
using CALRALIO.Core;
using CALRALIO.Humanoid;
using CALRALIO.Types.MoveTaskTypes;
using UnityEngine;

namespace CALRALIO.Bot.AiTasks2
{
    public class StrafeCircleMovementKeepDistance : MoveTask
    {
        /// <summary>
        /// Starts as ACTIVATE_MOVEMENT, the enum's first value.
        /// </summary>
        private State state;
        
        private readonly HumanoidController humanoidController;
        private readonly HumanoidController target;
        private float keepDistance;
        private float keepDistanceAccuracy;
        /// <summary>
        /// Sign of the sideways step: 1 for the transform's right and -1 for its left. The fallback
        /// and each re-plan rewrite it, so the constructor value only steers the first hop.
        /// </summary>
        private int strafeSide;

        //=================================================================================

        public StrafeCircleMovementKeepDistance(MoveTaskType moveTaskType, HumanoidController humanoidController, HumanoidController target, float keepDistance, float keepDistanceAccuracy, int strafeSide) : base(moveTaskType)
        {
            this.humanoidController = humanoidController;
            this.target = target;
            
            this.keepDistance = keepDistance;
            this.keepDistanceAccuracy = keepDistanceAccuracy;
            this.strafeSide = strafeSide;
        }

        //=================================================================================

        private HumanoidController GetHumanoidController()
        {
            return humanoidController;
        }

        //=================================================================================

        public HumanoidController GetTarget()
        {
            return target;
        }

        //=================================================================================

        public override void Update()
        {

            switch (state)
            {
                case State.ACTIVATE_MOVEMENT:

                    Vector3 botPos = GetHumanoidController().GetPosition();
                    Vector3 targetPos = target.GetPosition();
                    // The sideways offset is two units along the humanoid's right axis, scaled by
                    // strafeSide.
                    Vector3 strafeVector = GetHumanoidController().GetTransform().right * strafeSide * 2;
                    Vector3 moveToVector = targetPos - botPos;

                    Vector3 moveTo;
                    // Vector3.zero stands for "no usable point" and is checked after all branches.
                    Vector3 pointToMove = Vector3.zero;

                    // Example with keepDistance 6 and accuracy 1 at distance 4: this is below 5,
                    // so the point is one unit away from the target plus two units to the side.
                    if (Vector3Extensions.IfCloserToTargetThan(botPos, targetPos, keepDistance - keepDistanceAccuracy))
                    {
                        moveTo = botPos + -moveToVector.normalized + strafeVector;
                        if (IfMoveToPointAvailable(moveTo))
                        {
                            pointToMove = moveTo;
                        }
                        else
                        {
                            // The side is flipped before the mirrored point is tested, so the flip
                            // sticks even when that point is also unreachable.
                            strafeSide = -strafeSide;
                            moveTo = botPos + -moveToVector.normalized + -strafeVector;
                            if (IfMoveToPointAvailable(moveTo))
                            {
                                pointToMove = moveTo;
                            }
                        }
                    }
                    else if (Vector3Extensions.IfFartherToTargetThan(botPos, targetPos, keepDistance + keepDistanceAccuracy))
                    {
                        moveTo = botPos + moveToVector.normalized + strafeVector;
                        if (IfMoveToPointAvailable(moveTo))
                        {
                            pointToMove = moveTo;
                        }
                        else
                        {
                            strafeSide = -strafeSide;
                            moveTo = botPos + moveToVector.normalized + -strafeVector;
                            if (IfMoveToPointAvailable(moveTo))
                            {
                                pointToMove = moveTo;
                            }
                        }
                    }
                    else
                    {
                        // Inside the band, only the sideways hop is tried, with no step toward or
                        // away from the target.
                        moveTo = botPos + strafeVector;
                        if (IfMoveToPointAvailable(moveTo))
                        {
                            pointToMove = moveTo;
                        }
                        else
                        {
                            strafeSide = -strafeSide;
                            moveTo = botPos + -strafeVector;
                            if (IfMoveToPointAvailable(moveTo))
                            {
                                pointToMove = moveTo;
                            }
                        }
                    }

                    // NO_WAY is terminal: Update has no case for it, and IfFinished returns true
                    // from then on.
                    if (pointToMove == Vector3.zero)
                    {
                        state = State.NO_WAY;
                    }
                    else
                    {
                        GetHumanoidController().MoveTo(pointToMove, 0.5f);
                        state = State.MOVEING_TO_POSITION;
                    }

                    break;

                case State.MOVEING_TO_POSITION:

                    float percent = GetHumanoidController().DistanceTraveledPercent();

                    // Re-planning at 70% of the distance chains the hops without waiting for each
                    // one to end.
                    if (GetHumanoidController().IfMoveToFinished() || GetHumanoidController().DistanceTraveledPercent() > 70)
                    {
                        state = State.ACTIVATE_MOVEMENT;
                        // Int Random.Range returns 0 to 9, and values 0 to 5 choose right, giving
                        // a 60% to 40% bias toward strafeSide 1.
                        strafeSide = Random.Range(0, 10) < 6 ? 1 : -1;
                    }

                    break;
            }
        }

        //=================================================================================
        
        private bool IfMoveToPointAvailable(Vector3 moveTo)
        {
            UnityEngine.NavMeshPath navMeshPath = new UnityEngine.NavMeshPath();
            UnityEngine.NavMeshAgent navMeshAgent = humanoidController.GetNavMeshAgent();
            navMeshAgent.CalculatePath(moveTo, navMeshPath);

            // Partial paths count as available; only PathInvalid is rejected.
            if (navMeshPath.status != UnityEngine.NavMeshPathStatus.PathInvalid)
            {
                return true;
            }

            return false;
        }

        //=================================================================================

        public override bool IfFinished()
        {
            return state == State.NO_WAY;
        }

        //=================================================================================

        private enum State
        {
            ACTIVATE_MOVEMENT,
            MOVEING_TO_POSITION,
            NO_WAY
        }
        
        //=================================================================================
    }
}

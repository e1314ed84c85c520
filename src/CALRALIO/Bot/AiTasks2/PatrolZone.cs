/*
 * Sends a humanoid to one random reachable spot in a rectangle and finishes shortly after. The
 * constructor picks and checks the spot, and Update issues the MoveTo once and waits for arrival.
 * IfFinished combines a settle delay, after arrival or rejection, with a 7 second lifetime cap, so
 * the task ends even if the humanoid never arrives.
 */
using CALRALIO.Core;
using CALRALIO.Humanoid;
using CALRALIO.Types.MoveTaskTypes;
using UnityEngine;

namespace CALRALIO.Bot.AiTasks2
{
    public class PatrolZone : MoveTask
    {
        private State state;

        private readonly HumanoidController humanoidController;
        private readonly Vector3 moveTo;
        /// <summary>
        /// Delay before a FINISHED task reports done: 1 second when the spot is rejected, 2 seconds
        /// after arrival.
        /// </summary>
        private readonly CALRALIO_Timer taskFinished;
        /// <summary>
        /// Started when the task is built. Once 7 seconds pass, IfFinished returns true in every
        /// state.
        /// </summary>
        private readonly CALRALIO_Timer taskLifeTimer;

        //=================================================================================

        public PatrolZone(MoveTaskType moveTaskType, HumanoidController humanoidController, Vector3 center, float width, float length) : base(moveTaskType)
        {
            this.humanoidController = humanoidController;
            this.taskFinished = new CALRALIO_Timer();
            this.taskLifeTimer = new CALRALIO_Timer().Wait(7);

            // width and length are half-extents: a center x of 10 with width 3 gives x from 7 to
            // 13.
            float xMin = center.x - width;
            float xMax = center.x + width;
            float zMin = center.z - length;
            float zMax = center.z + length;

            // Create a point on the battle area
            moveTo = new Vector3(Random.Range(xMin, xMax), 0, Random.Range(zMin, zMax));

            // Check if the point is avilable
            UnityEngine.NavMeshPath navMeshPath = new UnityEngine.NavMeshPath();
            UnityEngine.NavMeshAgent navMeshAgent = GetHumanoidController().GetNavMeshAgent();
            navMeshAgent.CalculatePath(moveTo, navMeshPath);

            // An unreachable spot, or one within 0.5 units of the humanoid, skips movement. The
            // task still waits out the one-second delay before reporting done.
            if (navMeshPath.status == UnityEngine.NavMeshPathStatus.PathInvalid || Vector3Extensions.IfCloserToTargetThan(GetHumanoidController().GetPosition(), moveTo, 0.5f))
            {
                taskFinished.Wait(1);
                state = State.FINISHED;
            }
            else
            {
                state = State.ACTIVATE_MOVEMENT;
            }

        }

        //=================================================================================

        private HumanoidController GetHumanoidController()
        {
            return humanoidController;
        }

        //=================================================================================

        public override void Update()
        {

            switch (state)
            {
                case State.ACTIVATE_MOVEMENT:
                    GetHumanoidController().MoveTo(moveTo, 0.5f);
                    state = State.MOVEING_TO_POINT;
                    break;

                case State.MOVEING_TO_POINT:

                    if (GetHumanoidController().IfMoveToFinished())
                    {
                        state = State.FINISHED;
                        taskFinished.Wait(2);
                    }

                    break;
            }
        }

        //=================================================================================

        public override bool IfFinished()
        {
            return (state == State.FINISHED && taskFinished.IfReady()) || taskLifeTimer.IfReady();
        }

        //=================================================================================

        private enum State
        {
            ACTIVATE_MOVEMENT,
            MOVEING_TO_POINT,
            FINISHED
        }

        //=================================================================================

    }
}

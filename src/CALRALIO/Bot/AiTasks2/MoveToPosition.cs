/*
 * Moves a humanoid to one fixed position as a three-state task. The first Update issues a single
 * MoveTo, and later Updates poll until the controller reports the move finished. IfFinished then
 * returns true, and from FINISHED on Update does nothing more.
 */
using CALRALIO.Types.MoveTaskTypes;
using UnityEngine;
using CALRALIO.Humanoid;

namespace CALRALIO.Bot.AiTasks2
{
    public class MoveToPosition : MoveTask
    {
        /// <summary>
        /// Starts as ACTIVATE_MOVEMENT, the enum's first value, so no explicit initialisation is
        /// needed.
        /// </summary>
        private State state;

        private readonly HumanoidController humanoidController;
        private readonly Vector3 position;

        //=================================================================================

        public MoveToPosition(MoveTaskType moveTaskType, HumanoidController humanoidController, Vector3 position) : base(moveTaskType)
        {
            this.humanoidController = humanoidController;
            this.position = position;
        }

        //=================================================================================

        private HumanoidController GetHumanoidController()
        {
            return humanoidController;
        }

        //=================================================================================

        public Vector3 GetPosition()
        {
            return position;
        }

        //=================================================================================

        public override void Update()
        {
            switch (state)
            {
                case State.ACTIVATE_MOVEMENT:
                    // Issued only once; the state change right after it stops the order from being
                    // re-sent on every Update.
                    GetHumanoidController().MoveTo(position, 1);
                    state = State.MOVEING_TO_POINT;
                    break;

                case State.MOVEING_TO_POINT:

                    if (GetHumanoidController().IfMoveToFinished())
                    {
                        state = State.FINISHED;
                    }

                    break;
            }
        }

        //=================================================================================

        public override bool IfFinished()
        {
            return state == State.FINISHED;
        }

        //=================================================================================

        private enum State
        {
            ACTIVATE_MOVEMENT,
            MOVEING_TO_POINT,
            FINISHED
        }
    }
}

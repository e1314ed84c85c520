/*
 * Turns a humanoid toward one fixed world position given at construction, re-issuing
 * RotateToTarget with that point on every Update. The position cannot change afterward, because
 * the field is readonly and Vector3 is a value type.
 */
using CALRALIO.Humanoid;
using CALRALIO.Types.RotateTaskTypes;
using UnityEngine;

namespace CALRALIO.Bot.AiTasks2
{
    public class RotateToPosition : RotateTask
    {
        private readonly HumanoidController humanoidController;
        private readonly Vector3 position;

        //=================================================================================

        public RotateToPosition(RotateTaskType rotateTaskType, HumanoidController humanoidController, Vector3 position) : base(rotateTaskType)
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
            // Nothing tracks whether the facing has been reached; the call repeats for as long as
            // Update is called.
            GetHumanoidController().RotateToTarget(GetPosition());
        }

    }
}

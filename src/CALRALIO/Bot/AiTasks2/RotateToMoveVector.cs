/*
 * Turns a humanoid toward its direction of travel. On each Update it aims the humanoid at its own
 * position offset by the NavMeshAgent's current velocity.
 */
using CALRALIO.Types.RotateTaskTypes;
using UnityEngine;
using CALRALIO.Humanoid;

namespace CALRALIO.Bot.AiTasks2
{
    public class RotateToMoveVector : RotateTask
    {
        private readonly HumanoidController humanoidController;

        //=================================================================================

        public RotateToMoveVector(RotateTaskType rotateTaskType, HumanoidController humanoidController) : base(rotateTaskType)
        {
            this.humanoidController = humanoidController;
        }

        //=================================================================================

        private HumanoidController GetHumanoidController()
        {
            return humanoidController;
        }

        //=================================================================================

        public override void Update()
        {
            // Only the velocity's direction shapes the aim point's bearing. At zero velocity, the
            // aim point equals the humanoid's own position.
            GetHumanoidController().RotateToTarget(GetHumanoidController().GetPosition().ModifyAddValues(GetHumanoidController().GetNavMeshAgent().velocity));
        }
    }
}

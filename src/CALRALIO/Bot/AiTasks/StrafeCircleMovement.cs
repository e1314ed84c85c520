/*
 * Moves the bot sideways along its own right axis, scaled by strafeSide, and applies the stored
 * speed and turn rate to the NavMeshAgent.
 */
using UnityEngine;

namespace CALRALIO.Bot.AiTasks {
    public class StrafeCircleMovement : BotAiFightMoveTask
    {
        private float moveSpeed;
        private float angularSpeed;
        private int strafeSide;

        public StrafeCircleMovement(float moveSpeed, float angularSpeed, int strafeSide) {
            this.moveSpeed = moveSpeed;
            this.angularSpeed = 0;
            this.strafeSide = strafeSide;
        }

        public override void Update(BotController controller)
        {
            NavMeshAgent agent = controller.GetNavMeshAgent();
            // strafeSide sets the direction: 1 aims one unit right, -1 one unit left, 2 two units
            // right, and 0 leaves the destination at the bot's own position.
            agent.SetDestination(controller.GetPosition() + controller.GetTransform().right * strafeSide);
            agent.speed = moveSpeed;
            agent.angularSpeed = angularSpeed;
        }

        public override bool NeedUpdate(BotController controller) {
            return false;
        }
    }
}

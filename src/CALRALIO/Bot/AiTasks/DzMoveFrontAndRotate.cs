/*
 * Pushes the bot forward by pointing its NavMeshAgent at a spot just ahead of where it currently
 * faces, and applies the stored speed and turn rate to the agent.
 */
using CALRALIO.Humanoid;
using UnityEngine;

namespace CALRALIO.Bot.AiTasks {
    public class DzMoveFrontAndRotate : BotAiFightMoveTask {
        private float moveSpeed;
        private float angularSpeed;

        public DzMoveFrontAndRotate(float moveSpeed, float angularSpeed) {
            this.moveSpeed = moveSpeed;
            this.angularSpeed = 0;
        }

        public override void Update(BotController controller) {
            NavMeshAgent agent = controller.GetNavMeshAgent();
            // The goal is one unit ahead, because forward has unit length. It is recomputed each
            // call, so movement continues while Update keeps running; NeedUpdate always returns
            // false.
            agent.SetDestination(controller.GetTransform().position + controller.GetTransform().forward);
            agent.speed = moveSpeed;
            agent.angularSpeed = angularSpeed;
        }

        public override bool NeedUpdate(BotController controller) {
            return false;
        }
    }
}

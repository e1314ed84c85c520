/*
 * Backs the bot away by pointing its NavMeshAgent at a spot just behind where it currently faces,
 * and applies the stored speed and turn rate to the agent.
 */
using CALRALIO.Types;
using UnityEngine;

namespace CALRALIO.Bot.AiTasks {
    public class DzMoveBackAndRotate : BotAiFightMoveTask
    {
        private float moveSpeed;
        private float angularSpeed;

        public DzMoveBackAndRotate(float moveSpeed, float angularSpeed) {
            this.moveSpeed = moveSpeed;
            this.angularSpeed = 0;
        }

        public override void Update(BotController controller)
        {
            NavMeshAgent agent = controller.GetNavMeshAgent();
            // transform.forward has unit length, so the goal sits one unit behind the bot. It is
            // recomputed from the current transform on each call, so the bot keeps retreating for
            // as long as Update is called; NeedUpdate always returns false.
            agent.SetDestination(controller.GetTransform().position - controller.GetTransform().forward);
            agent.speed = moveSpeed;
            agent.angularSpeed = angularSpeed;
        }

        public override bool NeedUpdate(BotController controller) {
            return false;
        }
    }
}

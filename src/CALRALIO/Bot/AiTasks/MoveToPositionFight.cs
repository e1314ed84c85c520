/*
 * Sends the bot's NavMeshAgent to a fixed world position at the given speed and turn rate, and
 * reports through NeedUpdate when the bot has come close to that position.
 */
using UnityEngine;

namespace CALRALIO.Bot.AiTasks {
    public class MoveToPositionFight : BotAiFightMoveTask {
        private Vector3 position;
        private float moveSpeed;
        private float angularSpeed;

        public MoveToPositionFight(Vector3 position, float moveSpeed, float angularSpeed) {
            this.position = position;
            this.moveSpeed = moveSpeed;
            this.angularSpeed = angularSpeed;
        }

        public override void Update(BotController controller) {
            NavMeshAgent agent = controller.GetNavMeshAgent();
            // While the agent is disabled, nothing on it is changed, including its destination and
            // speed.
            if (!agent.enabled) {
                return;
            }

            agent.SetDestination(position);
            agent.speed = moveSpeed;
            agent.angularSpeed = angularSpeed;
        }

        public override bool NeedUpdate(BotController controller) {
            // Becomes true once the bot is within 2 units of the position, which tells the caller
            // this step is done.
            return Vector3Extensions.IfCloserToTargetThan(controller.GetPosition(), position, 2);
        }
    }
}

/*
 * Sidesteps the bot relative to a fixed target humanoid. Each Update works out which side of the
 * bot the target is on, aims the NavMeshAgent one unit toward the opposite side, and applies the
 * stored speed and turn rate.
 */
using CALRALIO.Humanoid;
using UnityEngine;

namespace CALRALIO.Bot.AiTasks {
    public class DzMoveStrafeAndRotate : BotAiFightMoveTask
    {
        private HumanoidController target;
        private float moveSpeed;
        private float angularSpeed;

        public DzMoveStrafeAndRotate(HumanoidController target, float moveSpeed, float angularSpeed) {
            this.target = target;
            this.moveSpeed = moveSpeed;
            this.angularSpeed = 0;
        }

        public override void Update(BotController controller)
        {
            NavMeshAgent agent = controller.GetNavMeshAgent();
            // InverseTransformPoint converts the target into the bot's local space; a negative x
            // means the target is on the bot's left.
            var someDot = controller.GetTransform().InverseTransformPoint(target.GetPosition()).x;
            
            // If the target is on the left, the bot steps one unit to its right; otherwise,
            // including x exactly 0, it steps left. Example: a target at local x -2 sends the bot
            // toward position + right.
            if ( someDot < 0) {
                agent.SetDestination(controller.GetTransform().position + controller.GetTransform().right);
            }
            else {
                agent.SetDestination(controller.GetTransform().position + -controller.GetTransform().right);
            }
            agent.speed = moveSpeed;
            agent.angularSpeed = angularSpeed;
        }

        public override bool NeedUpdate(BotController controller) {
            return false;
        }
    }
}

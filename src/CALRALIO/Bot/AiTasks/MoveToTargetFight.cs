/*
 * Chases a Transform by resetting the NavMeshAgent's destination to the transform's current
 * position on every Update, so the path follows a moving target.
 */
using UnityEngine;

namespace CALRALIO.Bot.AiTasks {
    public class MoveToTargetFight : BotAiFightMoveTask
    {
        private Transform target;
        private float moveSpeed;
        private float angularSpeed;

        public MoveToTargetFight(Transform target, float moveSpeed, float angularSpeed)
        {
            this.target = target;
            this.moveSpeed = moveSpeed;
            this.angularSpeed = angularSpeed;
        }

        public override void Update(BotController controller)
        {
            // UnityEngine.Object equality also treats a destroyed Transform as null, so a target
            // that has been destroyed stops the chase here.
            if (null == target)
            {
                return;
            }

            NavMeshAgent agent = controller.GetNavMeshAgent();
            agent.SetDestination(target.position);
            agent.speed = moveSpeed;
            agent.angularSpeed = angularSpeed;
        }

        public override bool NeedUpdate(BotController controller)
        {
            // Asks for replacement exactly when the target is gone or destroyed, which matches the
            // early return in Update.
            return null == target;
        }
    }
}

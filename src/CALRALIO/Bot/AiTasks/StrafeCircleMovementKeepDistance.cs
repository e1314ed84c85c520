/*
 * Steers a bot around a target through its NavMeshAgent. Each Update picks a destination one
 * strafe step along the bot's right axis. When the bot is outside a distance band, the destination
 * also moves one unit toward or away from the target. It then writes the agent's speed settings.
 * Destinations are rebuilt from the current positions on every call, so only the constructor
 * values carry over between calls.
 */
using CALRALIO.Bot;
using UnityEngine;

namespace CALRALIO.Bot.AiTasks
{
    public class StrafeCircleMovementKeepDistance : BotAiFightMoveTask
    {
        private Humanoid.HumanoidController target;
        private float moveSpeed;
        private float angularSpeed;
        private float keepDistance;
        private float keepDistanceAccuracy;
        private int strafeSide;

        public StrafeCircleMovementKeepDistance(Humanoid.HumanoidController target, float moveSpeed, float angularSpeed, float keepDistance, float keepDistanceAccuracy, int strafeSide)
        {
            this.target = target;
            this.moveSpeed = moveSpeed;
            this.angularSpeed = 0;
            this.keepDistance = keepDistance;
            this.keepDistanceAccuracy = keepDistanceAccuracy;
            this.strafeSide = strafeSide;
        }

        public override void Update(BotController controller)
        {
            UnityEngine.NavMeshAgent agent = controller.GetNavMeshAgent();
            Vector3 botPos = controller.GetPosition();
            Vector3 targetPos = target.GetPosition();
            // strafeSide multiplies the unit right vector, so 1 strafes right, -1 strafes left and
            // 0 gives no sideways component.
            Vector3 strafeVector = controller.GetTransform().right * strafeSide;
            Vector3 moveToVector = targetPos - botPos;

            // With keepDistance 5 and accuracy 1, a bot nearer than 4 backs away, one farther than
            // 6 closes in, and one in between only strafes.
            if (Vector3Extensions.IfCloserToTargetThan(botPos, targetPos, keepDistance - keepDistanceAccuracy))
            {
                agent.SetDestination(botPos + -moveToVector.normalized + strafeVector);
            }
            else if (Vector3Extensions.IfFartherToTargetThan(botPos, targetPos, keepDistance + keepDistanceAccuracy))
            {
                agent.SetDestination(botPos + moveToVector.normalized + strafeVector);
            }
            else
            {
                agent.SetDestination(botPos + strafeVector);
            }

            agent.speed = moveSpeed;
            agent.angularSpeed = angularSpeed;
        }

        public override bool NeedUpdate(BotController controller)
        {
            return false;
        }
    }
}

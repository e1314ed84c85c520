/*
 * Holds the bot inside a distance band around a target humanoid. Each Update compares the current
 * separation against keepDistance ± keepDistanceAccuracy, then retreats, approaches or stops the
 * NavMeshAgent, and applies the stored speed and turn rate.
 */
using CALRALIO.Humanoid;
using UnityEngine;

namespace CALRALIO.Bot.AiTasks {
    public class KeepDistance : BotAiFightMoveTask
    {
        private HumanoidController target;
        private float moveSpeed;
        private float angularSpeed;
        private float keepDistance;
        private float keepDistanceAccuracy;

        public KeepDistance(HumanoidController target, float moveSpeed, float angularSpeed, float keepDistance, float keepDistanceAccuracy) {
            this.target = target;
            this.moveSpeed = moveSpeed;
            this.angularSpeed = 0;
            this.keepDistance = keepDistance;
            this.keepDistanceAccuracy = keepDistanceAccuracy;
        }

        public override void Update(BotController controller)
        {
            Vector3 controllerPosition = controller.GetPosition();
            Vector3 targetPosition = target.GetPosition();

            NavMeshAgent agent = controller.GetNavMeshAgent();
            Vector3 distanceVector = targetPosition - controllerPosition;


            // Example with keepDistance 4 and accuracy 0.5: closer than 3.5 retreats, farther than
            // 4.5 approaches, and anything in between stops. The band prevents jitter around one
            // exact distance.
            if (controllerPosition.IfCloserToTargetThan(targetPosition, keepDistance - keepDistanceAccuracy)) {
                // Resume is needed because an earlier tick may have stopped the agent while it was
                // inside the band.
                agent.Resume();
                // Steps one unit directly away from the target. If both positions coincide,
                // normalized yields zero and the destination is the bot's own position.
                agent.SetDestination(controllerPosition +  -distanceVector.normalized);
            }
            else if (controllerPosition.IfFartherToTargetThan(targetPosition, keepDistance + keepDistanceAccuracy)) {
                agent.Resume();
                agent.SetDestination(controllerPosition + distanceVector.normalized);
            }
            else {
                agent.Stop();
            }

            agent.speed = moveSpeed;
            agent.angularSpeed = angularSpeed;
        }

        public override bool NeedUpdate(BotController controller) {
            return false;
        }
    }
}

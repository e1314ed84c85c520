/*
 * Keeps a humanoid within a distance band around a target. Each Update compares the two positions
 * and orders a one-unit MoveTo away from the target when too close, or toward it when too far.
 * Inside the band it issues no order. IfFinished is not overridden, so the task never reports
 * completion itself.
 */
using CALRALIO.Types.MoveTaskTypes;
using UnityEngine;
using CALRALIO.Humanoid;

namespace CALRALIO.Bot.AiTasks2
{
    public class KeepDistance : MoveTask
    {
        private readonly HumanoidController humanoidController;
        private readonly HumanoidController target;
        private readonly float keepDistance;
        private readonly float keepDistanceAccuracy;

        //=================================================================================

        public KeepDistance(MoveTaskType moveTaskType, HumanoidController humanoidController, HumanoidController target, float keepDistance, float keepDistanceAccuracy) : base(moveTaskType)
        {
            this.humanoidController = humanoidController;
            this.target = target;
            this.keepDistance = keepDistance;
            this.keepDistanceAccuracy = keepDistanceAccuracy;
        }

        //=================================================================================

        private HumanoidController GetHumanoidController()
        {
            return humanoidController;
        }

        //=================================================================================

        public HumanoidController GetTarget()
        {
            return target;
        }

        //=================================================================================

        public override void Update()
        {
            Vector3 botPos = GetHumanoidController().GetPosition();
            Vector3 targetPos = target.GetPosition();
            Vector3 moveToVector = targetPos - botPos;

            // With keepDistance 5 and accuracy 1, a humanoid closer than 4 backs off and one
            // farther than 6 approaches. Between 4 and 6, the last order is left as it is.
            if (Vector3Extensions.IfCloserToTargetThan(botPos, targetPos, keepDistance - keepDistanceAccuracy))
            {
                GetHumanoidController().MoveTo(botPos + -moveToVector.normalized, 0.5f);
            }
            else if (Vector3Extensions.IfFartherToTargetThan(botPos, targetPos, keepDistance + keepDistanceAccuracy))
            {
                GetHumanoidController().MoveTo(botPos + moveToVector.normalized, 0.5f);
            }
        }
    }
}

/*
 * Turns a humanoid toward a Transform on every Update, so the aim follows the transform as it
 * moves, unlike a fixed position.
 */
using CALRALIO.Humanoid;
using CALRALIO.Types.RotateTaskTypes;
using UnityEngine;

namespace CALRALIO.Bot.AiTasks2
{
    public class RotateToTransform : RotateTask
    {
        private readonly HumanoidController humanoidController;
        private readonly Transform transform;

        //=================================================================================

        public RotateToTransform(RotateTaskType rotateTaskType, HumanoidController humanoidController, Transform transform) : base(rotateTaskType)
        {
            this.humanoidController = humanoidController;
            this.transform = transform;
        }

        //=================================================================================

        private HumanoidController GetHumanoidController()
        {
            return humanoidController;
        }

        //=================================================================================

        public Transform GetTransform()
        {
            return transform;
        }

        //=================================================================================

        public override void Update()
        {
            // Unity's overloaded comparison also treats a destroyed transform as null. Once the
            // transform is gone, the humanoid stops turning instead of calling RotateToTarget with
            // it.
            if(GetTransform() != null)
                GetHumanoidController().RotateToTarget(GetTransform());
        }
    }
}

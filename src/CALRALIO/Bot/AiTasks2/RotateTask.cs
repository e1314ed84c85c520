/*
 * Base type for bot rotation tasks. It stores the RotateTaskType given at construction for
 * GetRotateTaskType and leaves Update abstract, with no finish check or deactivation hook.
 */
using CALRALIO.Types.RotateTaskTypes;

namespace CALRALIO.Bot.AiTasks2
{
    public abstract class RotateTask
    {
        private readonly RotateTaskType rotateTaskType;

        //=================================================================================

        protected RotateTask(RotateTaskType rotateTaskType)
        {
            this.rotateTaskType = rotateTaskType;
        }

        //=================================================================================

        public abstract void Update();

        //=================================================================================

        public RotateTaskType GetRotateTaskType()
        {
            return rotateTaskType;
        }
    }
}

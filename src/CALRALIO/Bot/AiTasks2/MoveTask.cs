/*
 * Base type for bot movement tasks. Each task carries the MoveTaskType it was built with and must
 * implement Update. It may override Deactivate, a no-op here, and IfFinished, which defaults to
 * false.
 */
using CALRALIO.Types.MoveTaskTypes;

namespace CALRALIO.Bot.AiTasks2
{
    public abstract class MoveTask
    {
        private readonly MoveTaskType moveTaskType;

        //=================================================================================

        protected MoveTask(MoveTaskType moveTaskType)
        {
            this.moveTaskType = moveTaskType;
        }

        //=================================================================================

        public abstract void Update();

        public virtual void Deactivate()
        {

        }

        //=================================================================================

        public MoveTaskType GetMoveTaskType()
        {
            return moveTaskType;
        }

        public virtual bool IfFinished()
        {
            return false;
        }
    }
}

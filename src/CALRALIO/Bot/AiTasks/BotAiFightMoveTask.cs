/*
 * Base for fight movement steps that steer a bot's NavMeshAgent each tick.
 */
using UnityEngine;

namespace CALRALIO.Bot.AiTasks {
    public abstract class BotAiFightMoveTask
    {
        public abstract void Update(BotController controller);
        public abstract bool NeedUpdate(BotController controller);
    }
}

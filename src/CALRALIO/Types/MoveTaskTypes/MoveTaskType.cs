namespace CALRALIO.Types.MoveTaskTypes
{
    /// <summary>
    /// Movement tasks of the bot AI (CALRALIO.Bot.AiTasks2).
    /// </summary>
    public enum MoveTaskType
    {
        NONE,
        MOVE_TO_POSITION,
        KEEP_DISTANCE,
        STRAFE_CIRCKE_MOVEMENT_KEEP_DISTANCE,
        PATROL_ZONE,
        EVADE_BULLET,
        STAY_BEHIND_ALLY
    }
}

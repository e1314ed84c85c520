namespace CALRALIO.Types.RotateTaskTypes
{
    /// <summary>
    /// Rotation tasks of the bot AI (CALRALIO.Bot.AiTasks2).
    /// </summary>
    public enum RotateTaskType
    {
        NONE,
        ROTATE_TO_ENAMY,
        ROTATE_TO_ALLY,
        ROTATE_TO_MOVE_POINT,
        ROTATE_TO_MOVE_VECTOR
    }
}

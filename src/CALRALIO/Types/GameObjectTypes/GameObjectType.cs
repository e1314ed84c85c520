namespace CALRALIO.Types.GameObjectTypes
{
    /// <summary>
    /// Kinds of battle objects (humanoids, bullets). Not the tournament map's
    /// CALRALIO.MainScene.GameObjectType.
    /// </summary>
    public enum GameObjectType
    {
        NONE,
        PLAYER,
        GENERAL,
        SOLDER,
        ROBOT,
        ROBOT_SUPPORT,
        ALL_HUMANOIDS,
        BULLET
    }
}

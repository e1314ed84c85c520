namespace CALRALIO.Types.BulletTypes
{
    /// <summary>
    /// Kinds of shots: the main (flying) bullets and the fall bullets that drop on a point.
    /// </summary>
    public enum BulletType
    {
        NONE,
        NORMAL,
        MAIN_BULLET,
        PLAYER_BULLET,
        FIRE_BULLET,
        ICE_BULLET,
        POISON_BULLET,
        FALL_FIRE_BULLET,
        FALL_ICE_BULLET,
        FALL_POISON_BULLET,
        FALL_HEAL_BULLET
    }
}

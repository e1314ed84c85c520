namespace CALRALIO.Types.ModifierTypes
{
    /// <summary>
    /// Timed effects that spells and bullets put on a humanoid.
    /// </summary>
    public enum ModifierType
    {
        HEAL,
        POISON,
        CONFUSION,
        SPEED_INCREASE,
        SPEED_REDUCE,
        SHIELD_INCREASE,
        SHIELD_REDUCE,
        STRENGTH_INCREASE,
        STRENGTH_REDUCE
    }
}

namespace CALRALIO.Types.SpellTypes
{
    /// <summary>
    /// Card and spell kinds. Saved both by number (tournament cards) and by name (battle settings),
    /// so the numbers and names below must not change; new kinds go at the end.
    /// </summary>
    public enum SpellType
    {
        NONE = 0,
        FIRE_BULLET = 1,
        ICE_BULLET = 2,
        POISON_BULLET = 3,
        FALL_FIRE_BULLET = 4,
        FALL_ICE_BULLET = 5,
        FALL_POISON_BULLET = 6,
        FALL_HEAL_BULLET = 7,
        HEAL = 8,
        HEAL_WIND = 9,
        MASS_HEAL = 10,
        POISON = 11,
        MASS_POISON = 12,
        SPEED_INCREASE = 13,
        SPEED_REDUCE = 14,
        MASS_SPEED_INCREASE = 15,
        MASS_SPEED_REDUCE = 16,
        SHIELD_INCREASE = 17,
        SHIELD_REDUCE = 18,
        MASS_SHILD_INCREASE = 19,
        STRENGTH_INCREASE = 20,
        STRENGTH_REDUCE = 21,
        FORCE_PUSH = 22,
        FORCE_MASS_PUSH = 23,
        FORCE_MASS_PULL = 24,
        LIGHTNING_ELECTRIC = 25,
        LIGHTNING_HEAL = 26,
        PASSIVE_HELTH_INCREASE = 27,
        PASSIVE_SHILD_INCREASE = 28,
        PASSIVE_STRENGTH_INCREASE = 29,
        Undefined = 30
    }
}

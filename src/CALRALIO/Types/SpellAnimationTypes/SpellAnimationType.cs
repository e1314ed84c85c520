namespace CALRALIO.Types.SpellAnimationTypes
{
    /// <summary>
    /// Sprite animations of spells and explosions. Serialized in the inspector by number, so the
    /// numbers must not change.
    /// </summary>
    public enum SpellAnimationType
    {
        NONE = 0,
        SPELL_2 = 1,
        DAMAGE_1 = 2,
        EXPLOSION_FIRE_1 = 3,
        HEAL_GROUND_EXPLOSION_1 = 4,
        LIGHTNING_2 = 5
    }
}

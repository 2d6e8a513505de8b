public enum PunchType : byte
{
    /// <summary>
    /// Values are implicit and sequential from zero, so reordering members changes the stored byte
    /// of each type.
    /// </summary>
    Default,
    StraightHead,
    LeftHead,
    RightHead,
    LeftBody,
    RightBody,
    Stunning,
    SpecialHummerKD,
    SpecialFootKD,
    SpecialUppercutKD,
    SuperAttackHandfight,
    SuperAttackSword,
    SuperAttackSwordShield,
    LionOverturn,
    LionAttack,
    WeaponBreak,
    TrapHandsOfFate,
    TrapStakeOfVengence,
    TrapFoothold,
    TrapVortex,
    TrapFireflame,
    TrapWithOutReaction,
    SwordMasterHit,
    SwordMasterHitFin,
    MaceMasterHit,
    MaceMasterHitFin,
    SpearMasterHit,
    SpearMasterHitFin,
    ShieldMasterHit,
    ShieldMasterHitFin,
    SwordSwordMasterHit,
    SwordSwordMasterHitFin,
    SwordShieldMasterHit,
    SwordShieldMasterHitFin,
    MaceShieldMasterHit,
    MaceShieldMasterHitFin,
    Bleeding,
    Sand,
    Suicide,
    /// <summary>
    /// Number equals the count of hit types listed before it, so adding a type above it shifts
    /// Number and every value after the insertion.
    /// </summary>
    Number
}

/// <summary>
/// Effect kinds numbered implicitly from 0; MaxCount comes last at 19, which equals the number of
/// members declared before it.
/// </summary>
public enum AffectType
{
    None,
    Sonar,
    Nest,
    Shield,
    SpeedUp,
    AgilityUp,
    GrowthUp,
    GiveBuff,
    Dash,
    Stealth,
    Piranha,
    Stun,
    Armor,
    SpeedDown,
    Portal,
    Insight,
    UltraSonic,
    SpeedySkill,
    AutoShield,
    MaxCount,
}

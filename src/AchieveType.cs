/// <summary>
/// Seven achievement kinds numbered 0 to 6, with None as the zero default.
/// </summary>
public enum AchieveType
{
    None,
    League,
    Weight,
    Death,
    KakaoFriend,
    Kill,
    NoContolNoDamage,
}

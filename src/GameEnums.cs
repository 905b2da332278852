/// <summary>
/// Game-wide enumerations plus IPlatform, whose single SendToNative call carries a string. Most of
/// these enums take implicit values from 0 in declaration order, so inserting a member shifts every
/// later number and changes any value that was saved as a number. PawnType, ReviewState and
/// NativeMsgType pin explicit numbers with gaps: PawnType has no 2 or 3, ReviewState jumps to Done
/// at 100, and NativeMsgType groups its values into blocks from 1 to 10, 100 to 110, 1000 to 1102,
/// and 10000. SpawnRegion.Max (5) and TargetType.MaxCount (3) equal the number of members declared
/// before them.
/// </summary>
public enum BattleResult
{
    Draw,
    Win,
    Lose,
}

public enum BattleType
{
    Peace,
    Pvp,
    Drain,
    Rank,
    Revenge,
    Friend,
    Tutorial,
}

public enum ChangeGoldKind
{
    None,
    FriendBoast,
    BiteReward,
    KillReward,
    ChargePoint,
    CreateGuild,
    AdvertiseGuild,
    ChangeGuildName,
    InvadeRanker,
    Revenge,
    FriendRanking,
}

public enum CharOpenType
{
    Normal,
    DontShow,
    DontSell,
}

public enum ChatType
{
    Normal,
    Guild,
    GuildNotice1,
    GuildNotice2,
}

public enum ConsumeType
{
    None,
    Point,
    Gold,
}

public enum CouponType
{
    None,
    KakaoAdv,
    HungryAdv,
    HungrySpecial,
}

public enum FadeType
{
    Out,
    In,
}

public enum GameMode
{
    Release,
    Local,
    TestServer,
}

public enum GuildAccessType
{
    Public,
    Private,
}

public enum GuildAuthType
{
    None,
    Normal,
    Manager,
    Master,
}

public interface IPlatform
{
    void SendToNative(string msg);
}

public enum ItemType
{
    None,
    UseSkill,
}

public enum LeaveRoomReason
{
    None,
    RemoveRoom,
    Dead,
    Duplication,
    CantJoinRoom,
    LifeTimeDone,
    CreateNpc,
    AutoMatch,
    LoginEnterRoom,
    Invade,
    UserJoinMap,
    ChangeLeague,
    TimeOut,
    Disconnect,
}

public enum LoginType
{
    NoPublisher,
    Kakao,
    Ema,
}

public enum MailType
{
    None,
    WeekRank,
    Message,
    GM,
}

public enum MapType
{
    None,
    Normal,
    Free,
    Turorial,
}

public enum MoveState
{
    Stop,
    SpeedUp,
    Uniform,
    Rush,
    SlowDown,
}

public enum MsgBoxType
{
    Verify,
    OkCancel,
}

public enum NativeMsgType
{
    NONE = 0,
    KAKAO_LOGIN = 1,
    KAKAO_LOGOUT = 2,
    KAKAO_UNLINK = 3,
    KAKAO_INVITABLE_FRIENDS = 4,
    KAKAO_INVITE = 5,
    KAKAO_REGISTERED_FRIENDS = 6,
    KAKAO_GAME_MESSAGE = 7,
    KAKAO_ME = 8,
    KAKAO_TALK_PROFILE = 9,
    KAKAO_BLOCK_DIALOG = 10,
    COPY_TO_CLIPBORAD = 100,
    RESET = 101,
    RESTART = 102,
    GCM_TOKEN = 103,
    VIBRATION = 104,
    VIBRATION_PATTERN = 105,
    INIT_KAKAO_SDK = 110,
    INIT_EMA_SDK = 1000,
    HAS_EMA_GAME_EXIT = 1001,
    EMA_CALLBACK = 1100,
    EMA_TRY_LOGIN = 1101,
    EMA_SUBMIT_LOGIN_GAME_ROLE = 1102,
    GAME_EXIT = 10000,
}

public enum OperatorType
{
    None,
    And,
    Or,
}

public enum PawnFsmState
{
    Create,
    Idle,
    Die,
    Disappear,
    Alert,
    Patrol,
    LeagueUp,
    Victory,
    Skill,
    ResetRanking,
    AutoRevival,
}

public enum PawnMoveType
{
    None,
    Trace,
    Destination,
}

public enum PawnType
{
    User = 0,
    Monster = 1,
    Ego = 4,
}

public enum QuestActionType
{
    None,
    OpenUIShield,
    OpenUISkill,
    EnterBattle,
}

public enum QuestCompleteCond
{
    None,
    Click,
    MsgVerify,
    UseSkill,
    Kill,
    Die,
    EnterMap,
    GotoLobby,
}

public enum RankingState
{
    None,
    End,
    Reset,
    Playing,
}

public enum ReviewState
{
    None = 0,
    Cancel1 = 1,
    Cancel2 = 2,
    Done = 100,
}

public enum RevivalType
{
    Default,
    Half,
    Linear,
}

public enum RewardType
{
    None,
    Stat,
    Gold,
    Egg,
    Fish,
    Item,
}

public enum RscPathType
{
    Resources,
    AssetBundle,
}

public enum RscType
{
    Table,
    Scene,
    UI,
    Pawn,
    Effect,
    Sound,
}

public enum SceneGameState
{
    Scene_Load,
    Resources_Load,
    Play,
}

public enum SceneIntroState
{
    LoadTable,
    Intro,
}

public enum SceneLobbyState
{
    LoadTable,
    ConnectFront,
    CreateAccount,
    Login,
    Invade,
    GotoStation,
}

public enum SceneSetupState
{
    Setup,
}

public enum SceneTutorialState
{
    Scene_Load,
    Resources_Load,
    Play_Alone,
    Play_Pvp,
}

public enum SpawnRegion
{
    None,
    RegionA,
    RegionB,
    RegionC,
    RegionD,
    Max,
}

public enum SpecialEventType
{
    None,
    OpenEvent,
    FirstBuy,
    InviteFriend,
}

public enum StatType
{
    None,
    Speed,
    Agility,
    Growth,
}

public enum TargetType
{
    None,
    Self,
    Area,
    MaxCount,
}

public enum Team
{
    Ally,
    Enemy,
    Neutral,
}

public enum TriggerType
{
    Normal,
    Hide,
    JoinMap,
    Nest,
}

public enum TutKind
{
    None,
    UseNest,
    UseSonar,
    UseShield,
    Revenge,
    GaugeStat,
    GaugeGold,
    GotStatTooltip,
    WeightRanking,
    GauageLeagueUp,
    EnteredDrain,
    LeagueUp,
    GotStatPoint,
    GotGold,
    GameStart,
    GotWeight,
    WeightRecord,
}

public enum TutorialMsgPos
{
    Top,
    Bottom,
}

public enum TutorialType
{
    Alone,
    Pvp,
}

public enum WeightType
{
    None,
    EarnWeight,
}

/*
 * Holds the game's shared constants and startup settings: asset, layer, tag, animation, effect,
 * sound, sprite and log names, timing and sorting values, and network endpoints. Static field
 * initializers run first in textual order, then the static constructor fills the lists and sprite
 * dictionaries, sets the release save path and forces the game mode to Release. The host and port
 * properties read that game mode on each access to pick between the release front server list and
 * the local or test endpoints. The last-request timestamps are the only mutable timing state here.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

#pragma warning disable 0169
// ReSharper disable InconsistentNaming
// 변경하면 안됨
// ASSET BUNDLE EXTENSION
public static class Defines {
	public const string extAssetBundle = "assetbundle";
	public static readonly string pathResources = string.Empty;
    public static readonly string pathDevelopment = string.Empty;
    public static readonly string pathRelease;
    public static readonly string pathScreenShot;

    /// <summary>
    /// Runs once, on the first touch of any Defines member, after every field initializer, so each
    /// list and dictionary already exists before the Add calls. The game mode is overwritten to
    /// Release here, so a mode set elsewhere before Defines is first used is lost, while one set
    /// afterwards stays in effect.
    /// </summary>
    static Defines() {
        LocalInfo.gameMode = GameMode.Release;
        // Called after the game mode is set but only appends hosts; each extra call to InitNet
        // adds another entry and raises that host's share of the random pick in host.
        InitNet();

        if( Application.platform == RuntimePlatform.IPhonePlayer ) {
            // On iOS the data path ends in "/Data", so dropping five characters turns
            // ".../Container/Game.app/Data" into ".../Container/Game.app".
            pathRelease = Application.dataPath.Substring( 0, Application.dataPath.Length - 5 );
            // Cutting at the last slash removes the app bundle folder, leaving ".../Container",
            // and the next line appends "Documents" to it.
            pathRelease = pathRelease.Substring( 0, pathRelease.LastIndexOf( '/' ) );
            pathRelease = Path.Combine( pathRelease, "Documents" );
        } else {
            pathRelease = Application.persistentDataPath;
        }
        // Screenshots share the release folder, so both paths always hold the same value.
        pathScreenShot = pathRelease;

        languageList.Add( SystemLanguage.Korean );
        languageList.Add( SystemLanguage.English );
        languageList.Add( SystemLanguage.Chinese );
        languageList.Add( SystemLanguage.Japanese );

        aniName_Emos.Add( "emotion_0" );
        aniName_Emos.Add( "emotion_1" );
        aniName_Emos.Add( "emotion_2" );

        sprLeagues.Add( 1, "icon_league1" );
        sprLeagues.Add( 2, "icon_league2" );
        sprLeagues.Add( 3, "icon_league3" );

        // Keys 0 to 7 pick a unit icon in ascending order; Dictionary.Add throws on a repeated
        // key, so each key may be added only once.
        sprWeights.Add( 0, "Img_Kg" );
        sprWeights.Add( 1, "Img_ton" );
        sprWeights.Add( 2, "Img_Kton" );
        sprWeights.Add( 3, "Img_Mton" );
        sprWeights.Add( 4, "Img_Gton" );
        sprWeights.Add( 5, "Img_Tton" );
        sprWeights.Add( 6, "Img_Pton" );
        sprWeights.Add( 7, "Img_Xton" );

        sprStars.Add( 1, "img_star_1" );
        sprStars.Add( 2, "img_star_2" );
        sprStars.Add( 3, "img_star_3" );
        sprStars.Add( 4, "img_star_4" );

        // Matches sprStars except at key 3, which uses a different sprite.
        sprStarsFlat.Add( 1, "img_star_1" );
        sprStarsFlat.Add( 2, "img_star_2" );
        sprStarsFlat.Add( 3, "img_star_3_1" );
        sprStarsFlat.Add( 4, "img_star_4" );

        sprFishPanels.Add( 1, "img_fishpanel_1" );
        sprFishPanels.Add( 2, "img_fishpanel_2" );
        sprFishPanels.Add( 3, "img_fishpanel_3" );
        sprFishPanels.Add( 4, "img_fishpanel_4" );

        // vibPatternPvp was already filled by its field initializer, so these calls extend it:
        // first the generated pattern, then 200, then a second generated pattern.
        vibPatternPvp.Add( 200 );
        vibPatternPvp.AddRange( Util.GenVibratorPattern( 0.75f, 300 ) );

        equipItems.Add( 1 );
        equipItems.Add( 2 );
        equipItems.Add( 3 );
        equipItems.Add( 4 );
    }

	/// <summary>
	/// Nickname length bounds; with these values a name of 1 to 20 characters is in range.
	/// </summary>
	public static readonly int nicknameMin = 1;
	public static readonly int nicknameMax = 20;
	#region Sorting Layer Name

	public const string sortingBG_Bottom = "BG_Bottom";
	public const string sortingPawn = "Pawn";
	public const string sortingBG_Top = "BG_Top";
	public const string sortingEffect = "Effect";

	#endregion // Sorting Layer Name

	#region Layer Name

	// 하드웨어 제공 레이어
	public static readonly int layerUI = LayerMask.NameToLayer("UI");
	/// <summary>
	/// Reuses the sorting layer name "Pawn" as the physics layer name, so the two must stay
	/// identical in the project settings.
	/// </summary>
	public static readonly int layerPawn = LayerMask.NameToLayer(sortingPawn);
	public static readonly int layerGround = LayerMask.NameToLayer("Ground");

	// 사용자 정의 레이어
	public static readonly int layerTouchCollider = LayerMask.NameToLayer("TouchCollider");
	/// <summary>
	/// NameToLayer returns -1 when no layer has the given name, so each of these fields is -1 if
	/// its layer is missing from the project.
	/// </summary>
	public static readonly int layerBodyCollider = LayerMask.NameToLayer("BodyCollider");
	public static readonly int layerUITop = LayerMask.NameToLayer("UITop");
	public static readonly int layerMonopoly = LayerMask.NameToLayer("Monopoly");
	public static readonly int layerRefuge = LayerMask.NameToLayer("Refuge");

	#endregion // Layer Name

	#region Tag Name

	public const string tagPlayer = "Player";
	public const string tagHideTrigger = "HideTrigger";
	public const string tagNest = "Nest";
	public const string tagPortal = "Portal";
	public const string tagDrainPortal = "DrainPortal";

	#endregion // Tag Name

	#region Animation Name

	public const string aniName_Idle = "idle";
	public const string aniName_Run = "run";
	public const string aniName_RunRight = "run_right";
	public const string aniName_RunLeft = "run_left";
	public const string aniName_Rush = "rush";
	public const string aniName_LeagueUp = "leagueup";
	public const string aniName_Hit = "hit";
	public const string aniName_Victory = "victory";
	public const string aniName_PuffUp = "puffup";
	public const string aniName_Alert = "alert";
	/// <summary>
	/// Filled by the static constructor with three emotion clip names, so it is empty only while
	/// the constructor is still running.
	/// </summary>
	public static readonly List<string> aniName_Emos = new List<string>();

	#endregion

	#region Collider Name

	public const string bodyColliderName = "body_collider";
	public const string touchColliderName = "touch_collider";
	public const string attackColliderName = "attack_collider";

	#endregion

	#region Slot Name

	public const string slotMouth = "slot_mouth";
	public const string slotTail = "slot_tail";
	public const string slotCenter = "slot_center";

	#endregion

	#region Effect Name

	public const string fx_touch = "fx_touch";
	public const string fx_touch2 = "fx_touch2";
	public const string fx_leagueup = "fx_leagueup";
	public const string fx_leagueup1 = "fx_leagueup1";
	public const string fx_bite = "fx_bite";
	public const string fx_getgold = "fx_getgold";
	public const string fx_getreward = "fx_getreward";
	public const string fx_getstat = "fx_getstat";
	public const string fx_getweight = "fx_getweight";
	public const string fx_ui_rewardhit = "fx_ui_rewardhit";
	public const string fx_die = "fx_die";
	public const string fx_friend = "fx_friend";
	public const string fx_auto_revival = "fx_auto_revival";
	#endregion

	#region Pawn Setting

	/// <summary>
	/// Higher sorting orders draw on top within a sorting layer, giving NPC 1, user 4 and 5, own
	/// pawn 6 and 7, and rush 8 on top.
	/// </summary>
	public static readonly int sortingOrder_Npc = 1;
	public static readonly int sortingOrder_User = 4;
	public static readonly int sortingOrder_User_Over = 5;
	public static readonly int sortingOrder_Mine = 6;
	public static readonly int sortingOrder_Mine_Over = 7;
	public static readonly int sortingOrder_Rush = 8;
	public static readonly float npcSpawnFadeTime = 0.5f;
	public static readonly float npcPatrolInterval = 3f;
	public static readonly float npcAlertInterval = 0.5f;
	public static readonly float turnAniAngle = 45f;
	public static readonly float mineSpawnFadeTime = 1.0f;
	public static readonly float idleForwardSpeed = 0.05f;
	public static readonly float minRunAniSpeed = 0.6f;
	public static readonly float interpolationDelay = 0.12f;
	public static readonly float adjustPosDuration = 0.05f;
	#endregion

#region Encyclopedia Sprite
    public static Dictionary<int, string> sprLeagues = new Dictionary<int, string>();
    public static Dictionary<int, string> sprWeights = new Dictionary<int, string>();
    public static Dictionary<int, string> sprStars = new Dictionary<int, string>();
    public static Dictionary<int, string> sprStarsFlat = new Dictionary<int, string>();
    public static Dictionary<int, string> sprFishPanels = new Dictionary<int, string>();
#endregion
	
#region Sound

    public const string sndCharRush = "character_rush";
    /// <summary>
    /// A format string; the {0} slot must be filled, for example with string.Format, to get a
    /// concrete clip name such as character_eat_2.
    /// </summary>
    public const string sndCharEat = "character_eat_{0}";
    public const string sndCharGrowth = "character_growth_1";
    public const string sndCharLeagueUp = "theme_nextleague";

    public const string sndTouchTarget = "ui_touch_target_1";
    public const string sndTouchWater = "ui_touch_water_1";
    public const string sndUIButtonSonar = "ui_button_sonar";
    public const string sndUIGetReward = "ui_get_reward";
    public const string sndLottery = "ui_lottery";

    public const string bgmPvp = "theme_battle";
    public const string sndPvpDefeat = "theme_battle_death";
    public const string sndPvpEnd = "theme_battle_end";

#endregion

	#region Game Setting

	/// <summary>
	/// Skill ids 1 to 4, passive ids 1 and 4 to 13, and item ids 1 to 4 reuse small integers, so an
	/// id only has meaning together with its category.
	/// </summary>
	public static readonly int skillSonar = 1;
	public static readonly int skillNest = 2;
	public static readonly int skillShield = 3;
	public static readonly int skillPortal = 4;

	public static readonly int passiveDefaultWeightInc = 1;
	public static readonly int passiveShieldIntervalDec = 4;
	public static readonly int passiveShieldTimeInc = 5;
	public static readonly int passiveRushIntervalDec = 6;
	public static readonly int passiveResistanceSlowSpeed = 7;
	public static readonly int passivePreyInc = 8;
	public static readonly int passiveAutoHuntingInc = 9;
	public static readonly int passiveBuffSpeedTimeInc = 10;
	public static readonly int passiveBuffAgilityTimeInc = 11;
	public static readonly int passiveBuffGrowthTimeInc = 12;
	public static readonly int passiveBuffSpawnIntervalDec = 13;

	/// <summary>
	/// Holds the ids 1 to 4, the same values as the four item fields below, added by the static
	/// constructor.
	/// </summary>
	public static readonly List<int> equipItems = new List<int>();
	public static readonly int itemInsight = 1;
	public static readonly int itemUltraSonic = 2;
	public static readonly int itemSpeedySkill = 3;
	public static readonly int itemAutoShield = 4;
	/// <summary>
	/// Buyable grades stop one below the maximum grade, 3 against 4.
	/// </summary>
	public static readonly int charBuyMaxGrade = 3;
	public static readonly int charMaxGrade = 4;

	public const string sprStat = "Icon_Grow_C";
	public const string sprGold = "Icon_Gold";
	public const string sprEgg = "Icon_Help";
	public const string sprPortal = "Icon_Skill_potal";
	public const string sprNest = "Icon_Skill_Exit";
	public const float rankReqIntervalWeight = 3f;
	public const float revengeReqInterval = 5f;
	/// <summary>
	/// Starts one interval below zero, so at time 0 the gap since the last request is 0 - (-5) = 5
	/// seconds, already a full interval.
	/// </summary>
	public static float lastReqMail = -mailReqInterval;
	public const float mailReqInterval = 5f;
	public const float friendRankingReqInterval = 120f;

	/// <summary>
	/// Same pattern as lastReqMail: starting at minus the 10-second interval makes the first check
	/// at time 0 see a full interval already elapsed.
	/// </summary>
	public static float lastChangeGuildAccess = -changeGuildAccessInterval;
	public const float changeGuildAccessInterval = 10f;
	public static float lastGuildReq = -guildReqInterval;
	public const float guildReqInterval = 10f;

	#endregion // Game Setting

	#region Localization Setting

	public static List<SystemLanguage> languageList = new List<SystemLanguage>();

	#endregion // Localization Setting

	#region Vibrate Pattern Setting
	/// <summary>
	/// Both patterns come from the same generator with 300 as the second argument and differ only
	/// in the first argument, 0.5 against 0.75.
	/// </summary>
	public static List<long> vibPatternBump = new List<long>(Util.GenVibratorPattern( 0.5f, 300 ));
	public static List<long> vibPatternPvp = new List<long>(Util.GenVibratorPattern( 0.75f, 300 ));
	#endregion // Vibrate Pattern Setting

	#region Game Log

	public static readonly string logCoinType = "Gold";
	public static readonly string logCreatePlayer = "CreatePlayer";
	public static readonly string logTutorial = "Tutorial";

	public static readonly string logGoldGain_Battle = "Battle";
	public static readonly string logGoldGain_Attendance = "Attendance";
	public static readonly string logGoldGain_Quest = "Quest";
	public static readonly string logGoldGain_Mail = "Mail";
	public static readonly string logGoldGain_EventCode = "EventCode";
	public static readonly string logGoldGain_Ext = "Ext";

	public static readonly string logGoldLost_PickFish = "PickFish";
	public static readonly string logGoldLost_Insignt = "Insignt";
	public static readonly string logGoldLost_Supersonic = "Supersonic";
	public static readonly string logGoldLost_RapidSkill = "RapidSkill";
	public static readonly string logGoldLost_AutoShield = "AutoShield";
	public static readonly string logGoldLost_BuyPassive = "BuyPassive";
    public static readonly string logGoldLost_InitPassive = "InitPassive";
	public static readonly string logGoldLost_Revial_50 = "Revial_50";
	public static readonly string logGoldLost_Revial_90 = "Revial_90";
	public static readonly string logGoldLost_Shiled = "Shiled";
	public static readonly string logGoldLost_Revenge = "Revenge";
	public static readonly string logGoldLost_InvadeRanker = "InvadeRanker";
	public static readonly string logGoldLost_FriendRanking = "FriendRanking";
    public static readonly string logGoldLost_Guild = "Guild";
    public static readonly string logGoldLost_Ext = "Ext";

	public static readonly string logAttendanceCount = "AttendanceCount";

	#endregion // Game Log

	#region version
	/// <summary>
	/// A fixed integer version sent to or compared with the server; changing it changes which
	/// server build the client matches.
	/// </summary>
	public static readonly int serverVersion = 116;
	#endregion

	#region Market URL

	public static readonly string marketUrl = "market://details?id=com.example.fishgame";
	public static readonly string reviewUrl = "market://details?id=com.example.fishgame&review=0";

	#endregion // Market URL

	#region Login Config

    public static readonly LoginType loginType = LoginType.Ema;

	#endregion // Login Config

	#region Net

	public static readonly string cipherKey = "CIPHER_KEY_PLACEHOLDER_32_CHARS!";
	public static readonly string cipherIV = "CIPHER_IV_16CHAR";

	public const string platform = "google";
	public const string kakaoInviteTemplatId = "KAKAO_INVITE_TEMPLATE_ID";
	public const string kakaoBoastTemplatId = "KAKAO_BOAST_TEMPLATE_ID";

	public static List<string> frontServers = new List<string>();
	public static int gameServerPort = 4000;
    public static string localServerHost = "192.168.199.176";
    public static int localServerPort = 4000;
    public static int testServerPort = 4000;

	public static void InitNet() {
		// Appends to the list the field initializer created; the release host pick draws only from
		// this list.
		frontServers.Add( "front1.gameserver.example" );
	}

    public static string host
    {
		get {
			switch( LocalInfo.gameMode ) {
			case GameMode.Release:
					// Random.Range with integer bounds excludes the upper bound, so the index runs
					// from 0 to Count - 1; with an empty list the index is 0 and the lookup
					// throws.
					int randomServerIndex = UnityEngine.Random.Range( 0, frontServers.Count );
					return frontServers[randomServerIndex];
                // Local and test modes return fixed hosts, while any unlisted mode yields an empty
                // host string.
                case GameMode.Local:
                    return localServerHost;
                case GameMode.TestServer:
                    return testServerHost;
				default:
					return string.Empty;
			}
		}
	}

	/// <summary>
	/// Follows the same mode switch as host, but an unlisted mode falls back to the release port
	/// instead of an empty value, so host and port can disagree for such a mode.
	/// </summary>
	public static int port
	{
		get {
			switch( LocalInfo.gameMode ) {
			case GameMode.Release:
				return gameServerPort;
			case GameMode.Local:
				return localServerPort;
			case GameMode.TestServer:
				return testServerPort;
			default:
				return gameServerPort;
			}
		}
	}

	/// <summary>
	/// Not read by the host property, which draws release hosts from frontServers; only port uses
	/// the gameServer fields.
	/// </summary>
	public static string gameServerHost = "front1.gameserver.example";
    public static string testServerHost = "front1.gameserver.example";

	#endregion

    #region Monopoly

    /// <summary>
    /// Map id of the tutorial map; the three names below are position markers looked up by name.
    /// </summary>
    public const int mapTutorial = 10;

    public const string tutorial_pos_click1 = "pos_click1";
    public const string tutorial_pos_click2 = "pos_click2";
    public const string tutorial_pos_spawn = "pos_spawn";

    #endregion // Monopoly
}

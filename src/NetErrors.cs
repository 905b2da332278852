/*
 * Maps server result codes to NetError entries, each pairing a localization text key with an
 * optional follow-up action. The static constructor fills one dictionary once. It binds the
 * actions to SceneManager.Instance.GoToFirstScene or MainFrame.Instance.OnExit, reading both
 * instances when NetErrors is first used. GetErrorMsgInfo returns the entry for a code, or null
 * for any code that is not registered.
 */
using System;
using System.Collections.Generic;

public class NetError
{
    /// <summary>
    /// A null callback means the code carries no follow-up action.
    /// </summary>
    public NetError( string textKey, Action callback = null )
    {
        this.textKey = textKey;
        this.callback = callback;
    }

    public string textKey
    {
        get;
        protected set;
    }

    public Action callback
    {
        get;
        protected set;
    }
}

public static class NetErrors
{
    public const int success = 1;

    /// <summary>
    /// Filled only by the static constructor; later lookups read it without changing it.
    /// </summary>
    static Dictionary<int, NetError> dicErrors;

    static NetErrors()
    {
        dicErrors = new Dictionary<int, NetError>();

        // The method groups bound here capture the instances returned at this moment, so the
        // actions keep targeting those same instances afterwards.
        Action EXIT = SceneManager.Instance.GoToFirstScene;
        Action CLOSE = MainFrame.Instance.OnExit;

        // An empty textKey marks a code that is registered but has no message text. Only the
        // entry's presence tells it apart from an unknown code.
        dicErrors[0]    = new NetError( string.Empty );
        dicErrors[100]  = new NetError( string.Empty, EXIT );
		dicErrors[110]  = new NetError( "NET_BLOCKED_USER", CLOSE );

		dicErrors[1000] = new NetError( "NET_INVALID_NICKNAME" );
		dicErrors[1001] = new NetError( "NET_INVALID_UNIQUEID" );
		dicErrors[1002] = new NetError( "NET_INVALID_DUPLICATE_KEY" );
		dicErrors[1003] = new NetError( "T_INPUT_NICKNAME_LESS" );
		dicErrors[1004] = new NetError( "T_INPUT_NICKNAME_OVER" );
		dicErrors[1005] = new NetError( string.Empty );
		dicErrors[1006] = new NetError( string.Empty );
		
		// Several codes can share one text key: 1100, 1101 and 1102 all map to
		// NET_FAIL_LOGIN_ACCOUNT with the quit action.
		dicErrors[1100] = new NetError("NET_FAIL_LOGIN_ACCOUNT", CLOSE);
		dicErrors[1101] = new NetError("NET_FAIL_LOGIN_ACCOUNT", CLOSE);
		dicErrors[1102] = new NetError("NET_FAIL_LOGIN_ACCOUNT", CLOSE);
		dicErrors[1103] = new NetError("NET_LOGOUT_DUPLICATION", CLOSE);
		dicErrors[1105] = new NetError( string.Empty );
		dicErrors[1106] = new NetError( string.Empty );

		dicErrors[1200] = new NetError( string.Empty );
		dicErrors[1210] = new NetError( string.Empty );
		dicErrors[1220] = new NetError( string.Empty );
		dicErrors[1221] = new NetError( string.Empty );
		dicErrors[1222] = new NetError( string.Empty );
		dicErrors[1223] = new NetError( string.Empty );

		dicErrors[2000] = new NetError( string.Empty );
		dicErrors[2100] = new NetError( string.Empty );
		dicErrors[2101] = new NetError( string.Empty );
		dicErrors[2104] = new NetError("NET_FAIL_ENTER_MAP", CLOSE);
		dicErrors[2110] = new NetError( string.Empty );
		dicErrors[2110] = new NetError( string.Empty );
		dicErrors[2111] = new NetError("NET_FAIL_ALREADY_SAME_MAP");

		dicErrors[2150] = new NetError( string.Empty );
		dicErrors[2151] = new NetError("NET_FAIL_INVADE_DIFFERENT_LEAGUE");
		dicErrors[2152] = new NetError("NET_FAIL_ALREADY_BATTLE_MODE");
		dicErrors[2153] = new NetError("NET_FAIL_TARGET_IS_NOT_READY");
		dicErrors[2154] = new NetError("NET_FAIL_INVADE_DIFFERENT_LEAGUE");
		dicErrors[2900] = new NetError( string.Empty );
		dicErrors[2901] = new NetError( string.Empty );

		dicErrors[3000] = new NetError("NET_FAIL_BUYFISH_CANT_FIND_FISH");
		dicErrors[3001] = new NetError("NET_FAIL_BUYFISH_ALREADY_HAS_CHAR");
		dicErrors[3002] = new NetError("NET_FAIL_BUYFISH_NOT_ENOUGH_GOLD");
		dicErrors[3003] = new NetError("NET_FAIL_BUYFISH_DONT_SELL_CHAR");
		
		dicErrors[3100] = new NetError("NET_FAIL_RESET_STAT_GOLD");
		dicErrors[3101] = new NetError("NET_FAIL_RESET_STAT_NO_POINT_USED");
		
		dicErrors[3200] = new NetError( string.Empty );
		dicErrors[3201] = new NetError( string.Empty );

		dicErrors[3400] = new NetError( string.Empty );
		
		// GUILD
		dicErrors[3500] = new NetError("NET_FAIL_GUILD_3500");
		// Each guild code has its own text key named after the code, so 3512 maps to
		// NET_FAIL_GUILD_3512.
		dicErrors[3501] = new NetError("NET_FAIL_GUILD_3501");
		dicErrors[3502] = new NetError("NET_FAIL_GUILD_3502");
		dicErrors[3503] = new NetError("NET_FAIL_GUILD_3503");
		dicErrors[3504] = new NetError("NET_FAIL_GUILD_3504");
		dicErrors[3505] = new NetError("NET_FAIL_GUILD_3505");
		dicErrors[3506] = new NetError("NET_FAIL_GUILD_3506");
		
		dicErrors[3510] = new NetError("NET_FAIL_GUILD_3510");
		dicErrors[3511] = new NetError("NET_FAIL_GUILD_3511");
		dicErrors[3512] = new NetError("NET_FAIL_GUILD_3512");
		dicErrors[3513] = new NetError("NET_FAIL_GUILD_3513");
		dicErrors[3514] = new NetError("NET_FAIL_GUILD_3514");
		dicErrors[3515] = new NetError("NET_FAIL_GUILD_3515");
		dicErrors[3516] = new NetError("NET_FAIL_GUILD_3516");
		dicErrors[3517] = new NetError("NET_FAIL_GUILD_3517");
		dicErrors[3518] = new NetError("NET_FAIL_GUILD_3518");
		
        
    }

    public static NetError GetErrorMsgInfo( int errorKey )
    {
        // Returns null for unregistered codes, including success (1), so callers must null-check
        // before reading textKey or callback.
        if ( !dicErrors.ContainsKey( errorKey ) )
        {
            return null;
        }

        return dicErrors[errorKey];
    }
}

/*
 * Keeps the client's Socket.IO links to a front server and a game server, and turns server events
 * into changes to shared account, pawn and UI state. The client first connects to the front
 * server. That server's game server list reply stores a host and port, closes the front link and
 * opens the game link, and the client logs in once the game link connects. Outgoing requests are
 * built with BeginPacket, PushPacket calls and EndPacket, which serialize a list to JSON, usually
 * encrypt it and emit it on the game socket. Replies arrive in Recv_ handlers that decrypt and
 * parse the first argument with ToList, check a result code and write into AccountInfo,
 * PawnManager and UI objects. A block flag set by blocking sends refuses new packets until a reply
 * handler calls EndBlock.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Code inside the class reaches the instance through TMnSingleton&lt;NetworkManager&gt;.Instance,
/// so socket handlers and callers from other objects all work on the same manager array, packet
/// buffer and block flag.
/// </summary>
public class NetworkManager : TMnSingleton<NetworkManager>
{
    /// <summary>
    /// One-shot callback run in place of the default login when the game socket connects.
    /// OnGameConnect and Recv_ServerVersion both call it and then set it to null, so each
    /// assignment fires at most once. While it is null, OnGameConnect falls back to
    /// OnGameConnected.
    /// </summary>
    public System.Action onGameConnected;

    /// <summary>
    /// Passed to Connect as triedCount, so each failed attempt makes the next timeout longer.
    /// OnGameConnect sets it back to 0, and so does OnGameError after the third failure.
    /// </summary>
    public int errorGameCount = 0; // 게임서버 연결 해보다가 실패한 횟수
    /// <summary>
    /// Used the same way for the front server: OnFrontError raises it, ConnectFront passes it to
    /// Connect, and OnFrontConnect or a third failure sets it back to 0.
    /// </summary>
    public int errorFrontCount = 0; // 프론트서버 연결 해보다가 실패한 횟수

    public int serverType { get; protected set; }
    /// <summary>
    /// Filled from the front server's serverInfo in OnFrontGameServerList, or from an accepted
    /// invade reply in Recv_Invade. ConnectGame reads it together with gameServerHost.
    /// </summary>
    public int gameServerPort { get; protected set; }
    public string gameServerHost { get; protected set; }
    /// <summary>
    /// While true, OnFrontDisconnect leaves the waiting indicator and block in place.
    /// OnFrontGameServerList sets it after closing the front link on purpose, before the game link
    /// is opened.
    /// </summary>
    public bool disconnectReservedFront { get; set; }
    /// <summary>
    /// Set to true before any intentional close of the game link, so OnGameDisconnect skips the
    /// "disconnected" dialog and the return to the first scene. OnGameConnect sets it back to
    /// false, and so does every disconnect event.
    /// </summary>
    public bool disconnectReservedGame { get; set; }

    /// <summary>
    /// Indexed by the ServerType constants, one socket manager per server kind. A null slot means
    /// no manager exists for that server. Connect replaces the slot, Close clears it, and Send,
    /// IsConnected and the error handlers read it.
    /// </summary>
    protected BestHTTP.SocketIO.SocketManager[] managers = new BestHTTP.SocketIO.SocketManager[ServerType.MaxCount];
    /// <summary>
    /// Stamped by Send_CheckPing just before the check_ping packet is emitted, and read by
    /// Recv_CheckPing when the reply arrives.
    /// </summary>
    private System.DateTime pingStartTime;

    protected override void Awake()
    {
        base.Awake();
    }

    private void Start()
    {

    }

    private void Update()
    {

    }

    /// <summary>
    /// Closes every open socket manager and clears its slot before the base teardown runs, so no
    /// manager outlives this object.
    /// </summary>
    public override void Destory()
    {
        // 해제
        for (int i = 0; i < managers.Length; ++i)
        {
            // Slots that were never opened, or that Close has already cleared, are skipped.
            if (managers[i] == null) continue;
            managers[i].Close();
            managers[i] = null;
        }

        base.Destory();
    }

    /// <summary>
    /// Opens the front server link at the fixed Defines host and port. The current failure count
    /// decides how long the attempt may wait.
    /// </summary>
    public void ConnectFront()
    {
        // errorFrontCount is read at call time, so a retry issued from OnFrontError after the
        // increment gets the longer timeout.
        Connect(ServerType.Front, Defines.host, Defines.port, errorFrontCount);
    }

    /// <summary>
    /// Opens the game server link at the host and port last stored by OnFrontGameServerList or
    /// Recv_Invade. Both must have been set before this is called.
    /// </summary>
    public void ConnectGame()
    {
        // errorGameCount is passed by value, so a later increment does not change the timeout of
        // an attempt already started.
        Connect(ServerType.Game, gameServerHost, gameServerPort, errorGameCount);
    }

    /// <summary>
    /// Replaces any manager for serverType with a new one, binds the event handlers, starts opening
    /// the link and shows the waiting indicator. The result comes later through the Connect, Error
    /// or Disconnect handlers bound by Regist.
    /// </summary>
    public void Connect(int serverType, string host, int port, int triedCount)
    {
        // An already open link of the same kind is closed first, so at most one manager per slot
        // exists at a time.
        if (IsConnected(serverType))
        {
            Close(serverType);
        }

        BestHTTP.SocketIO.SocketOptions options = new BestHTTP.SocketIO.SocketOptions();
        // Allows only one built-in reconnection try. Repeated attempts are driven by OnFrontError
        // and OnGameError, which call Connect again with a rising count.
        options.ReconnectionAttempts = 1;
        // The timeout grows 5 s per earlier failure. triedCount 0 gives 5000 ms, 1 gives 10000 ms,
        // and 2 gives 15000 ms.
        options.Timeout = System.TimeSpan.FromMilliseconds(5000 + (triedCount * 5000));
        // With automatic connect off, nothing happens until Open below. This lets Regist bind the
        // Connect and Error handlers before the first connection event can fire.
        options.AutoConnect = false;

        string url = string.Format("http://{0}:{1}/socket.io/", host, port);
        managers[serverType] = new BestHTTP.SocketIO.SocketManager(new System.Uri(url), options);
        // Regist looks the new manager up through the managers array, so the slot must be filled
        // before this call.
        Regist(serverType);
        managers[serverType].Open();
        // Stays visible until a handler calls EndBlock: on a connect error past the retry limit,
        // on a disconnect, or on the reply to the first blocking request.
        UIManager.ShowWating();
        return;
    }

    /// <summary>
    /// Closes and forgets the manager for serverType. A null slot is ignored, so calling it twice
    /// is harmless.
    /// </summary>
    public void Close(int serverType)
    {
        BestHTTP.SocketIO.SocketManager manager = managers[serverType];
        if (manager == null) return;

        // Close가 되지 않는 현상 때문에 Closed가 아닌 경우만 Close해준다.
        if (manager.State != BestHTTP.SocketIO.SocketManager.States.Closed)
        {
            // The slot is cleared before Close runs, so from here on IsConnected returns false and
            // Send drops packets for this server.
            managers[serverType] = null;
            manager.Close();
        }
        return;
    }

    /// <summary>
    /// True only when a manager exists and its state is Open. Opening, Closing or Closed all count
    /// as not connected.
    /// </summary>
    public bool IsConnected(int serverType)
    {
        if (managers[serverType] == null) return false;
        return (managers[serverType].State == BestHTTP.SocketIO.SocketManager.States.Open);
    }

    /// <summary>
    /// Emits an event on the socket of serverType. When there is no manager, or its state is not
    /// Open, the event is dropped without any error or retry.
    /// </summary>
    public void Send(int serverType, string eventName, params object[] args)
    {
        if (managers[serverType] == null)
        {
            return;
        }

        // 연결
        if (managers[serverType].State != BestHTTP.SocketIO.SocketManager.States.Open)
        {
            return;
        }

        // args are passed on as the event's arguments. EndPacket always passes either one string
        // or none.
        managers[serverType].Socket.Emit(eventName, args);
    }

    /// <summary>
    /// Reads a reply whose first argument is a JSON array string, decrypting it first when decode
    /// is true. The result is the array as a List&lt;object&gt;. Null or empty args give null, and
    /// so does a payload that is not an array.
    /// </summary>
    private List<object> ToList(object[] args, bool decode = true)
    {
        if (args == null) return null;
        if (args.Length <= 0) return null;
        if (args.Length > 1)
        {
            // 에러, 이렇게 올 수 없음
        }

        // Only the first argument is read. A non-string argument turns into null here through the
        // as cast.
        string data = (args[0] as string);

        if (decode)
        {
            // Undoes the encryption EndPacket applies, using the same Defines key and IV on both
            // sides.
            data = CryptoNet.decrypt(data, Defines.cipherKey, Defines.cipherIV);
        }

        // MiniJSON maps JSON arrays to List<object>, objects to Dictionary<string, object>, and
        // numbers to long or double. Handlers therefore index the list by position and convert
        // each element with the To* helpers.
        return (MiniJSON.Json.Deserialize(data) as List<object>);
    }

    /// <summary>
    /// Parses the first argument as an unencrypted JSON object. The front server's game server list
    /// reply uses this form.
    /// </summary>
    private Dictionary<string, object> ToDictionary(object[] args)
    {
        if (args == null) return null;
        if (args.Length <= 0) return null;
        if (args.Length > 1)
        {
            // 에러, 이렇게 올 수 없음
        }

        return (MiniJSON.Json.Deserialize(args[0] as string) as Dictionary<string, object>);
    }

    /// <summary>
    /// Converts one value either by parsing it as a JSON string or by casting a value that is
    /// already a parsed object. OnFrontGameServerList uses the cast form because serverInfo is
    /// nested inside an object ToDictionary already parsed.
    /// </summary>
    private Dictionary<string, object> ToDictionary(object arg, bool deserialize)
    {
        if (arg == null) return null;

        if (deserialize)
        {
            return (MiniJSON.Json.Deserialize(arg as string) as Dictionary<string, object>);
        }
        else
        {
            return (arg as Dictionary<string, object>);
        }
    }

    /// <summary>
    /// Returns null for null input and for any value that is not a string. Numbers are not
    /// formatted into text.
    /// </summary>
    private string ToString(object data)
    {
        return (data as string);
    }

    /// <summary>
    /// Convert.ToSingle accepts the long and double values MiniJSON produces and returns 0 for
    /// null.
    /// </summary>
    private float ToSingle(object data)
    {
        return System.Convert.ToSingle(data);
    }

    private bool ToBoolean(object data)
    {
        // Convert.ToBoolean turns a nonzero number into true and parses the strings "true" and
        // "false". Null gives false.
        return System.Convert.ToBoolean(data);
    }

    private int ToInt32(object data)
    {
        // Convert.ToInt32 rounds a double to the nearest integer, with ties going to the even
        // value, so 2.5 gives 2 and 3.5 gives 4. Null gives 0, and a numeric string such as a
        // dictionary key "12" is parsed to 12. A value outside the int range throws
        // OverflowException.
        return System.Convert.ToInt32(data);
    }

    private long ToInt64(object data)
    {
        return System.Convert.ToInt64(data);
    }

    /// <summary>
    /// Reads milliseconds since 1 January 1970 as UTC and returns local time. For example,
    /// 86,400,000 gives midnight on 2 January 1970 UTC, shifted to the device's zone.
    /// </summary>
    private System.DateTime ToDateTime(object data)
    {
        long milli = ToInt64(data);
        // The epoch DateTime has an unspecified Kind, and ToLocalTime treats an unspecified value
        // as UTC. That is what makes the input read as UTC.
        System.DateTime dateTime = new System.DateTime(1970, 01, 01).AddMilliseconds(milli).ToLocalTime();
        return dateTime;
    }

    private Vector3 ToVector3From2(object data)
    {
        // All server positions in this class pass through here, so a change in how positions are
        // encoded only needs to be made in one place.
        return Util.GetVector3From2(data);
    }

    /// <summary>
    /// Reloads the game scene for mapIndex and keeps the living player's current rotation for the
    /// next spawn. A missing or dead player starts with the identity rotation.
    /// </summary>
    public void GoToAloneMap(int mapIndex)
    {
        // 지금 재접속하려는 맵에 내 캐릭이 처리되지 않은 상태로 존재하고 있다.
        // 동기화가 완료되지 않은 상태에서 씬 전환이 일어나면 파파팍이 나오기 때문..
        if (TSingleton<PawnManager>.Instance.player != null && !TSingleton<PawnManager>.Instance.player.IsDead())
        {
            // AccountInfo.initialRot must be set before SetNextScene is called, so the new scene
            // can read it when it spawns the player.
            AccountInfo.initialRot = TSingleton<PawnManager>.Instance.player.rotation;
        }
        else
        {
            AccountInfo.initialRot = Quaternion.identity;
        }

        // 전직을 바꾸면 전직에 해당하는 캐릭이 선택되어야 함
        TMnSingleton<SceneManager>.Instance.SetNextScene(typeof(SceneGame), mapIndex);
    }

    // 에러코드 처리 관련
    private bool IsResultSuccess(int result, string defaultErrorMsgKey = "", bool showMessage = true)
    {
        // Returns true only for the success code. Any other code returns false and, when
        // showMessage is true, may show a dialog first.
        if (result == NetResultCode.R_1__PROCESS_SUCCESS)
        {
            return true;
        }

        // 성공이 아니라면..
        if (showMessage)
        {
            // The error table entry supplies both the message key and the callback run when the
            // player confirms. An unknown code gives null, so neither is set.
            NetError netError = NetErrors.GetErrorMsgInfo(result);
            string message = string.Empty;
            System.Action callbackVerifyOk = null;
            if (netError != null)
            {
                message = netError.textKey;
                callbackVerifyOk = netError.callback;
            }

            // An entry with an empty key, or no entry at all, falls back to the caller's
            // defaultErrorMsgKey.
            if (string.IsNullOrEmpty(message))
            {
                message = defaultErrorMsgKey;
            }

            // When both keys are empty, no dialog appears, but the method still returns false.
            // Handlers that pass string.Empty rely on this to stay silent for codes with no table
            // entry.
            if (!string.IsNullOrEmpty(message))
            {
                string strMsg = Tm.Text(message);

                // Text that contains a {0} placeholder gets the numeric code inserted. Text "Error
                // {0}" with result 1100 becomes "Error 1100". Text without the placeholder is
                // shown as is.
                if (strMsg.IndexOf("{0}") >= 0)
                {
                    strMsg = string.Format(strMsg, result);
                }

                UIManager.Verify(strMsg, callbackVerifyOk);
            }
        }

        return false;
    }

    /// <summary>
    /// Binds the front socket's connect, error and disconnect events and its single data event. It
    /// must run after Connect has stored the new manager in the Front slot.
    /// </summary>
    private void RegistFrontServer()
    {
        BestHTTP.SocketIO.SocketManager manager = managers[ServerType.Front];

        manager.Socket.On(BestHTTP.SocketIO.SocketIOEventTypes.Connect, this.OnFrontConnect);
        manager.Socket.On(BestHTTP.SocketIO.SocketIOEventTypes.Error, this.OnFrontError);
        manager.Socket.On(BestHTTP.SocketIO.SocketIOEventTypes.Disconnect, this.OnFrontDisconnect);
        // The front server answers with the game server to use. OnFrontGameServerList then
        // switches to the game link.
        manager.Socket.On("gameserverlist", this.OnFrontGameServerList);
    }

    /// <summary>
    /// A successful connect clears the failure count, so the next connection starts again with the
    /// 5 s timeout.
    /// </summary>
    public void OnFrontConnect(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        errorFrontCount = 0;
    }

    /// <summary>
    /// Counts connect failures only while the front link is still Opening. Errors on an open link
    /// change nothing here.
    /// </summary>
    public void OnFrontError(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        BestHTTP.SocketIO.Error error = args[0] as BestHTTP.SocketIO.Error;
        if (managers[ServerType.Front].State == BestHTTP.SocketIO.SocketManager.States.Opening)
        {
            errorFrontCount++;
            // After the third failure the client gives up. With a count of 0, the first error sets
            // it to 1 and retries with a 10 s timeout, the second sets it to 2 and retries with 15
            // s, and the third resets it, closes the link and shows the error dialog.
            if (errorFrontCount >= 3)
            {
                errorFrontCount = 0;
                Close(ServerType.Front);

                // Hides the waiting indicator that Connect showed before the dialog appears. The
                // dialog's callback returns to the first scene.
                EndBlock();
                UIManager.Verify(Tm.Text("T_UI_CONNEC_SERVER_ERROR_FRONT"), () => {
                    TMnSingleton<SceneManager>.Instance.GoToFirstScene();
                });
            }
            else
            {
                // The retry reads the count just incremented, so each retry waits 5 s longer than
                // the one before.
                ConnectFront();
            }
        }
    }

    public void OnFrontDisconnect(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        // An unexpected front disconnect hides the waiting indicator. A disconnect that follows
        // the intentional close in OnFrontGameServerList leaves it up, because the game connection
        // is still in progress.
        if (disconnectReservedFront == false)
        {
            EndBlock();
        }
    }

    /// <summary>
    /// Handles the front server's reply: on failure it shows a maintenance message and exits, and
    /// on success it stores the game server address and opens the game link.
    /// </summary>
    private void OnFrontGameServerList(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        // 게임 서버 목록 받고 다시 접속 시도
        Dictionary<string, object> data = ToDictionary(args);

        // The reply object must contain a "result" key, or the dictionary lookup throws
        // KeyNotFoundException.
        if (ToInt32(data["result"]) != NetResultCode.R_1__PROCESS_SUCCESS)
        {
            Close(ServerType.Front);

            EndBlock();
            string message = Tm.Text("T_UI_UNDER_MAINTENANCE");
            // A non-empty frontNotice from the server replaces the default maintenance text. An
            // empty or missing notice keeps the default.
            if (data.ContainsKey("frontNotice"))
            {
                string notice = ToString(data["frontNotice"]);
                if (!string.IsNullOrEmpty(notice))
                {
                    message = notice;
                }
            }

            // Confirming the dialog calls MainFrame's OnExit, so the client does not try another
            // server after this reply.
            UIManager.Verify(message, () => {
                TMnSingleton<MainFrame>.Instance.OnExit();
            });
            return;
        }

        // serverInfo is already a parsed nested object, so it is cast rather than parsed again.
        Dictionary<string, object> serverInfo = ToDictionary(data["serverInfo"], false);

        // A direct cast is used, so host must be a JSON string, while port goes through ToInt32
        // because MiniJSON reads it as a long.
        gameServerHost = (string)serverInfo["host"];
        gameServerPort = ToInt32(serverInfo["port"]);

        // The front link is closed and the disconnect is marked as intended before the game
        // connect starts. This keeps the waiting indicator visible through the switch from one
        // server to the other.
        Close(ServerType.Front);
        disconnectReservedFront = true;
        ConnectGame();
    }

    /// <summary>
    /// Dispatches to the handler set of the given server type. Any other value binds no handlers.
    /// </summary>
    private void Regist(int serverType)
    {
        if (serverType == ServerType.Front)
        {
            RegistFrontServer();
        }
        else if (serverType == ServerType.Game)
        {
            RegistGameServer();
        }
    }

    /// <summary>
    /// Binds the game socket's connection events and every server event name to its Recv_ handler.
    /// Each handler expects the reply layout the matching Send_ method produces, and an event name
    /// with no entry here is ignored.
    /// </summary>
    private void RegistGameServer()
    {
        BestHTTP.SocketIO.SocketManager manager = managers[ServerType.Game];

        manager.Socket.On(BestHTTP.SocketIO.SocketIOEventTypes.Connect, this.OnGameConnect);
        manager.Socket.On(BestHTTP.SocketIO.SocketIOEventTypes.Error, this.OnGameError);
        manager.Socket.On(BestHTTP.SocketIO.SocketIOEventTypes.Disconnect, this.OnGameDisconnect);

        // A bare error code can arrive for any request. Its handler clears the block so the client
        // can send again.
        manager.Socket.On("error_code", this.Recv_ErrorCode);

        manager.Socket.On("server_version", this.Recv_ServerVersion);
        manager.Socket.On("create_user", this.Recv_CreateUser);
        manager.Socket.On("login", this.Recv_Login);
        manager.Socket.On("enter_map", this.Recv_EnterMap);
        manager.Socket.On("join", this.Recv_Join);
        manager.Socket.On("leave", this.Recv_Leave);
        manager.Socket.On("bump", this.Recv_Bump);
        manager.Socket.On("dead_reward", this.Recv_DeadReward);
        manager.Socket.On("kill_count", this.Recv_KillCount);
        manager.Socket.On("change_fish", this.Recv_ChangeFish);
        manager.Socket.On("join_map", this.Recv_JoinMap);
        manager.Socket.On("begin_battle", this.Recv_BeginBattle);
        manager.Socket.On("end_battle", this.Recv_EndBattle);
        manager.Socket.On("goto_station", this.Recv_GotoStation);
        manager.Socket.On("move", this.Recv_Move);
        manager.Socket.On("set_pos", this.Recv_SetPos);
        manager.Socket.On("change_league", this.Recv_ChangeLeague);
        manager.Socket.On("use_stat_point", this.Recv_UseStatPoint);
        manager.Socket.On("reset_stat_point", this.Recv_ResetStatPoint);
        manager.Socket.On("revival", this.Recv_Revival);
        manager.Socket.On("auto_revival", this.Recv_AutoRevival);
        manager.Socket.On("buy_fish", this.Recv_BuyFish);
        manager.Socket.On("use_item", this.Recv_UseItem);
        manager.Socket.On("use_skill", this.Recv_UseSkill);
        manager.Socket.On("add_buff", this.Recv_AddBuff);
        manager.Socket.On("remove_buff", this.Recv_RemoveBuff);
        manager.Socket.On("passive_up", this.Recv_PassiveUp);
        manager.Socket.On("reward_by_weight", this.Recv_RewardByWeight);
        manager.Socket.On("my_rank", this.Recv_MyRank);
        manager.Socket.On("realtime_rank", this.Recv_RealtimeRank);
        manager.Socket.On("week_rank", this.Recv_WeekRank);
        manager.Socket.On("ranking_state", this.Recv_RankingState);
        manager.Socket.On("revenge_list", this.Recv_RevengeList);
        manager.Socket.On("mail_list", this.Recv_MailList);
        manager.Socket.On("mail_get_item", this.Recv_MailGetItem);
        manager.Socket.On("mail_delete", this.Recv_MailDelete);
        manager.Socket.On("invade", this.Recv_Invade);
        manager.Socket.On("use_gold", this.Recv_UseGold);
        manager.Socket.On("achieve", this.Recv_Achieve);
        manager.Socket.On("attendance", this.Recv_Attendance);
        manager.Socket.On("special_events", this.Recv_SpecialEvents);
        manager.Socket.On("market_buy", this.Recv_MarketBuy);
        manager.Socket.On("charge_point", this.Recv_ChargePoint);
        manager.Socket.On("kakao_friend_invite", this.Recv_KakaoFriendInvite);
        manager.Socket.On("kakao_friend_ranking_list", this.Recv_KakaoFriendRankingList);
        manager.Socket.On("kakao_boast", this.Recv_KakaoBoast);
        manager.Socket.On("event_code", this.Recv_EventCode);
        manager.Socket.On("gm_notice", this.Recv_GMNotice);
        manager.Socket.On("game_notice", this.Recv_GameNotice);
        manager.Socket.On("reward_bite_in_map", this.Recv_RewardBiteInMap);
        manager.Socket.On("review_state", this.Recv_ReviewState);
        manager.Socket.On("inc_weight", this.Recv_IncWeight);

        manager.Socket.On("refresh_guild", this.Recv_RefreshGuild);
        manager.Socket.On("guild_info", this.Recv_GuildInfo);
        manager.Socket.On("create_guild", this.Recv_CreateGuild);
        manager.Socket.On("join_guild", this.Recv_JoinGuild);
        manager.Socket.On("leave_guild", this.Recv_LeaveGuild);
        manager.Socket.On("ban_guild", this.Recv_BanGuild);
        manager.Socket.On("add_reserved_guild", this.Recv_AddReservedGuild);
        manager.Socket.On("remove_reserved_guild", this.Recv_RemoveReservedGuild);
        manager.Socket.On("process_reserved_guild", this.Recv_ProcessReservedGuild);
        manager.Socket.On("guild_list", this.Recv_GuildList);
        manager.Socket.On("change_guild_auth", this.Recv_ChangeGuildAuth);
        manager.Socket.On("adv_guild", this.Recv_AdvertiseGuild);
        manager.Socket.On("change_guild_name", this.Recv_ChangeGuildName);
        manager.Socket.On("change_guild_notice", this.Recv_ChangeGuildNotice);
        manager.Socket.On("change_guild_access", this.Recv_ChangeGuildAccess);
        manager.Socket.On("guild_chat_data", this.Recv_GuildChatData);
        manager.Socket.On("chat", this.Recv_Chat);

        // The reply to Send_CheckPing, read against pingStartTime.
        manager.Socket.On("check_ping", this.Recv_CheckPing);
    }

    /// <summary>
    /// Runs when the game socket connects. It clears the failure count and the reserved-disconnect
    /// flag, then either runs the one-shot onGameConnected callback or logs in by default.
    /// </summary>
    public void OnGameConnect(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        errorGameCount = 0;

        // A new link starts with no intended disconnect, so a flag left set by an earlier close
        // cannot hide a real drop on this connection.
        disconnectReservedGame = false;

        // The callback is run and cleared. Without it the client logs in at once, using the invade
        // parameters stored in AccountInfo.
        if (onGameConnected != null)
        {
            onGameConnected();
            onGameConnected = null;
        }
        else
        {
            OnGameConnected();
        }
    }

    /// <summary>
    /// Sends the login with any pending invade type and target, then clears them, so a later
    /// reconnect logs in without them.
    /// </summary>
    public void OnGameConnected()
    {
        TMnSingleton<NetworkManager>.Instance.Send_Login(AccountInfo.invadeType, AccountInfo.targetUniqueID);
        // The invade fields were already copied into the login packet, so clearing them now does
        // not change what was sent.
        AccountInfo.InitInvadeInfo();
    }

    /// <summary>
    /// Counts game connect failures while the link is still Opening, and retries with a longer
    /// timeout until the third failure.
    /// </summary>
    public void OnGameError(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        BestHTTP.SocketIO.Error error = args[0] as BestHTTP.SocketIO.Error;
        if (managers[ServerType.Game].State == BestHTTP.SocketIO.SocketManager.States.Opening)
        {
            errorGameCount++;
            // Same limit as the front link. The third failure resets the count, closes the link
            // and drops the invade target, so the next login from the first scene is a plain one.
            if (errorGameCount >= 3)
            {
                errorGameCount = 0;

                Close(ServerType.Game);

                EndBlock();
                // The invade fields are also cleared again inside the dialog callback, so the
                // following login carries no target.
                AccountInfo.invadeType = BattleType.Peace;
                AccountInfo.targetUniqueID = string.Empty;
                UIManager.Verify(Tm.Text("T_UI_CONNEC_SERVER_ERROR_GAME"), () => {
                    AccountInfo.InitInvadeInfo();
                    TMnSingleton<SceneManager>.Instance.GoToFirstScene();
                });
            }
            else
            {
                ConnectGame();
            }
        }
    }

    /// <summary>
    /// Runs on every game disconnect. It always hides the waiting indicator and clears hasReward,
    /// and only an unplanned drop shows the dialog.
    /// </summary>
    public void OnGameDisconnect(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        EndBlock();

        // Clearing hasReward means that after a reconnect Recv_EnterMap may fade into a new map
        // and send Send_CompletedJoinRoom again.
        AccountInfo.hasReward = false;

        // The flag is false unless the close was intended. In that case the manager is closed and
        // confirming the dialog goes back to the first scene.
        if (disconnectReservedGame == false)
        {
            Close(ServerType.Game);

            UIManager.Verify(Tm.Text("T_UI_DISCONNECTED"), TMnSingleton<SceneManager>.Instance.GoToFirstScene);
        }

        // The flag covers only one disconnect, so it is cleared whether or not it was set.
        disconnectReservedGame = false;
    }

    /// <summary>
    /// Handles a standalone error code from the server. The block is always cleared, and the shared
    /// check shows the table message, or the NET_ERROR_CODE text when the code has no message.
    /// </summary>
    private void Recv_ErrorCode(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        EndBlock();

        // Every encrypted reply has its result code as element 0 and data after it. A reply that
        // is not an array makes ToList return null, and the index below then throws.
        List<object> data = ToList(args, true);

        int result = ToInt32(data[0]);
        if (!IsResultSuccess(result, "NET_ERROR_CODE"))
        {
            return;
        }
    }

    /// <summary>
    /// The version arrives as a plain number, not an encrypted array, so it is read directly from
    /// args[0].
    /// </summary>
    private void Recv_ServerVersion(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        int serverVersion = ToInt32(args[0]);

        // Only a server newer than the built-in version stops the client. An equal or older server
        // number continues.
        if (serverVersion > Defines.serverVersion)
        {
            // Marks the coming close as intended, so the user sees only the update dialog, whose
            // callback exits the app.
            disconnectReservedGame = true;
            Close(ServerType.Game);
            UIManager.Verify(Tm.Text("T_UI_SHOULD_UPDATE_IN_MARKET"), () => {
                TMnSingleton<MainFrame>.Instance.OnExit();
            });
            return;
        }

        // onGameConnected is cleared by OnGameConnect after use, so this call only runs a callback
        // assigned after the connect event.
        if (onGameConnected != null)
        {
            onGameConnected();
            onGameConnected = null;
        }
    }

    // need update : new version
    private void GotoMarketForUpdate()
    {
        // Marks the close as intended before closing, so OnGameDisconnect shows no "disconnected"
        // dialog, then returns to the first scene and opens the store page at Defines.marketUrl.
        TMnSingleton<NetworkManager>.Instance.disconnectReservedGame = true;
        TMnSingleton<NetworkManager>.Instance.Close(ServerType.Game);
        TMnSingleton<SceneManager>.Instance.GoToFirstScene();
        Application.OpenURL(Defines.marketUrl);
    }

    /// <summary>
    /// Handles the account creation reply. On success it stores the new identity and logs in at
    /// once as a peaceful login with no target.
    /// </summary>
    private void Recv_CreateUser(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        EndBlock();

        List<object> data = ToList(args, true);

        int result = ToInt32(data[0]);
        // On failure the lobby's create button is enabled again, so the user can retry after the
        // dialog.
        if (!IsResultSuccess(result, "NET_CREATE_USER_FAIL"))
        {
            UILobby lobby = TSingleton<UIManager>.Instance.lobby.GetComponent<UILobby>();
            if (lobby != null)
            {
                lobby.SetEnableBtnCreateUser(true);
            }
            return;   
        }

        // DCAccount gets a tag for the new player, and createdNewChar stays true for the later
        // login step.
        DCAccount.addTag(Defines.logCreatePlayer, "true");

        AccountInfo.createdNewChar = true;

        // 유저 생성, 에러 없음
        AccountInfo.nickname = ToString(data[1]);
        // The reply layout is result, nickname, deviceID, uniqueID, in that order. Send_Login
        // reads uniqueID and deviceID back from AccountInfo.
        AccountInfo.deviceID = ToString(data[2]);
        AccountInfo.uniqueID = ToString(data[3]);
        // createdUser makes Recv_Login play the lobby character fade instead of moving to the
        // station.
        AccountInfo.createdUser = true;

        // 로그인으로
        SceneLobby lobbyScene = TMnSingleton<SceneManager>.Instance.current as SceneLobby;
        // The current scene must be a SceneLobby here. Any other scene gives null from the as
        // cast, and the assignment then throws.
        lobbyScene.currentState = SceneLobbyState.Login;
        TMnSingleton<NetworkManager>.Instance.Send_Login(BattleType.Peace, string.Empty);
    }

    /// <summary>
    /// Handles the login reply. It loads the full player state, resends stored purchases and the
    /// push token, and moves the UI to the lobby fade or to the station.
    /// </summary>
    private void Recv_Login(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        EndBlock();

        List<object> data = ToList(args, true);

        int result = ToInt32(data[0]);
        // For these two login types the server has no user yet on first login. A not-found code
        // therefore closes the link on purpose and sends the lobby to account creation instead of
        // showing an error.
        if (Defines.loginType == LoginType.Kakao || Defines.loginType == LoginType.Ema)
        {
            if (result == NetResultCode.R_1100__NOT_FOUND_USER)
            {
                // 카카오는 미리 유저를 만들지 못한다.
                TMnSingleton<NetworkManager>.Instance.disconnectReservedGame = true;
                TMnSingleton<NetworkManager>.Instance.Close(ServerType.Game);

                SceneLobby lobbyScene = TMnSingleton<SceneManager>.Instance.current as SceneLobby;
                lobbyScene.currentState = SceneLobbyState.CreateAccount;
                return;
            }
        }

        // Every other failure shows the table message, or NET_FAIL_LOGIN when the code has none,
        // and stops the login.
        if (!IsResultSuccess(result, "NET_FAIL_LOGIN"))
        {
            return;
        }

        // Reply layout: result, serverID, uniqueID, nickname, server time, the player object, gm,
        // killCount, dead, rankingState. The player object at index 5 is already a parsed
        // dictionary.
        AccountInfo.serverID = ToString(data[1]);
        AccountInfo.uniqueID = ToString(data[2]);
        AccountInfo.nickname = ToString(data[3]);
        AccountInfo.SetServerTime(ToDateTime(data[4]));
        ReadPlayerInfo(packet, data[5] as Dictionary<string, object>);
        AccountInfo.gm = ToInt32(data[6]);
        AccountInfo.killCount = ToInt32(data[7]);
        AccountInfo.dead = ToBoolean(data[8]);
        AccountInfo.rankingState = (RankingState)ToInt32(data[9]);

        if (Defines.loginType == LoginType.Ema)
        {
            EmaGameRole gameRole = new EmaGameRole();
            gameRole.roleId = AccountInfo.uniqueID;
            gameRole.roleName = AccountInfo.nickname;
            gameRole.roleLevel = System.Convert.ToString(AccountInfo.pawnInfo.level);
            gameRole.zoneId = "1";
            gameRole.zoneName = "gameserver00";
            gameRole.dataType = AccountInfo.createdNewChar ? "2" : "1"; // 1 = select, 2 = create new char
            gameRole.ext = string.Empty;
            TMnSingleton<MnPlatformManager>.Instance.Request_EmaSubmitLoginGameRole(gameRole);
        }

        // Purchases stored locally are sent again on every login. Recv_MarketBuy removes an entry
        // only on success or on one of three product errors, so any other failure is retried at
        // the next login.
        List<Dictionary<string, string>> buyInfos = LocalInfo.GetBuyInfos();
        if (buyInfos != null)
        {
            for (int i = 0; i < buyInfos.Count; ++i)
            {
                Dictionary<string, string> buyInfo = buyInfos[i];
                // Entries missing either the originalJson or the signature field are skipped, not
                // sent.
                if (buyInfo != null && buyInfo.ContainsKey("originalJson") && buyInfo.ContainsKey("signature"))
                {
                    TMnSingleton<NetworkManager>.Instance.Send_MarketBuy("google", buyInfo["originalJson"], buyInfo["signature"]);
                }
            }
        }

        // Any stored push token is sent once per login, and the changed flag is cleared.
        if (!string.IsNullOrEmpty(LocalInfo.gcmToken))
        {
            TMnSingleton<NetworkManager>.Instance.Send_GCMToken(LocalInfo.gcmToken);
            LocalInfo.gcmTokenChanged = false;
        }

        // A user created in this session stays in the lobby for the character fade. A returning
        // user fades out to the station screen.
        if (AccountInfo.createdUser)
        {
            AccountInfo.createdUser = false;

            if (TSingleton<UIManager>.Instance.lobby != null)
            {
                UILobby lobby = TSingleton<UIManager>.Instance.lobby.GetComponent<UILobby>();
                lobby.PlayCharFade();
                UIManager.Fade(FadeType.Out, 0);
            }
        }
        else
        {
            // 스테이션으로
            UIManager.Fade(FadeType.Out, 0.5f, () => {
                // The lobby is hidden and the station and main UI are shown while the screen is
                // faded out, then it fades back in.
                TSingleton<UIManager>.Instance.lobby.Hide();
                TSingleton<UIManager>.Instance.station.Show();
                TSingleton<UIManager>.Instance.gameMain.Show();
                UIManager.Fade(FadeType.In, 0.5f);
            });
        }
    }

    /// <summary>
    /// Handles a map entry reply. It stores the map, start position and battle state, then enters
    /// the game from the station, loads a new scene, or resets the pawns in the current scene.
    /// </summary>
    private void Recv_EnterMap(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        EndBlock();

        List<object> data = ToList(args, true);

        int result = ToInt32(data[0]);
        if (!IsResultSuccess(result, string.Empty))
        {
            return;
        }

        // 맵 입장
        // 필드 설정
        BattleType battleType = (BattleType)ToInt32(data[1]);
        // Reply layout: result, battleType, mapIndex, battle end time or null, start position.
        AccountInfo.mapIndex = ToInt32(data[2]);

        // A null end time means the battle has no time limit.
        bool hasTimeLimit = data[3] != null;
        AccountInfo.initialPos = ToVector3From2(data[4]);
        AccountInfo.battleType = battleType;
        // Only timed battles that are neither Peace nor Drain start the battle timer. The end time
        // is kept in AccountInfo so BeginBattle can be called again later.
        if (battleType != BattleType.Peace && battleType != BattleType.Drain && hasTimeLimit)
        {
            AccountInfo.battleEndTime = ToDateTime(data[3]);
            BeginBattle(AccountInfo.battleEndTime);
        }

        // When the station UI is visible, the station starts the game itself and nothing below
        // runs.
        if ( TSingleton<UIManager>.Instance.station.IsVisible() )
        {
            UIStation uiStation = TSingleton<UIManager>.Instance.station.GetComponent<UIStation>();
            if (uiStation != null)
            {
                uiStation.EnterGame();
            }
            return;
        }

        // A different map needs a scene load after a fade. The same map only resets the pawns in
        // place.
        int curMapIndex = TMnSingleton<SceneManager>.Instance.GetMapIndex();
        if (curMapIndex != AccountInfo.mapIndex)
        {
            // 페이드 아웃 시키고 GoToMap
            if (!AccountInfo.hasLeagueUpDirection && !AccountInfo.hasReward)
            {
                // No fade is started while a league-up effect or a death reward is pending.
                // OnEnterMapFadeOut then loads the new scene after the one-second fade.
                UIManager.Fade(FadeType.Out, 1.0f, OnEnterMapFadeOut);
            }
        }
        else
        {
            // enter 하긴 했지만
            // pawn들은 준비 안된 상태
            AccountInfo.mapEntered = true;

            // Local spawning runs only in Peace. Every battle type pauses it.
            if (battleType == BattleType.Peace)
            {
                TMnSingleton<SpawnManager>.Instance.pause = false;
            }
            else
            {
                TMnSingleton<SpawnManager>.Instance.pause = true;
            }

            // Server pawns from the previous stay are removed, leaving only the player, before the
            // server sends the current occupants.
            TSingleton<PawnManager>.Instance.RemoveAllServerObjectExceptPlayer();
            TSingleton<PawnManager>.Instance.ClearRemovedPawn();

            // While a death reward is pending, completion is not reported. Send_CompletedJoinRoom
            // also sends any reserved items.
            if (!AccountInfo.hasReward)
            {
                Send_CompletedJoinRoom();
            }
        }
    }

    /// <summary>
    /// Runs when the fade-out ends and loads the game scene for the map stored by Recv_EnterMap.
    /// </summary>
    private void OnEnterMapFadeOut()
    {
        TMnSingleton<SceneManager>.Instance.SetNextScene(typeof(SceneGame), AccountInfo.mapIndex);
    }

    /// <summary>
    /// Handles a pawn joining the map: another user is built from its full info and created, and an
    /// NPC is created from five fields.
    /// </summary>
    private void Recv_Join(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        List<object> data = ToList(args, true);

        int result = ToInt32(data[0]);
        if (!IsResultSuccess(result, string.Empty))
        {
            return;
        }

        PawnType pawnType = (PawnType)ToInt32(data[1]);
        // Reply layout: result, pawnType, then either a user info array, read by ReadOtherInfo, or
        // an NPC array.
        if (pawnType == PawnType.User)
        {
            // args[2]를 읽자
            string uniqueID;
            string serverID;
            string nickname;
            PawnInfo pawnInfo;
            MoveInfo moveInfo = new MoveInfo();
            List<BuffInfo> buffInfo = new List<BuffInfo>();

            // ReadOtherInfo fills moveInfo and buffInfo in place and returns the other fields
            // through out parameters.
            ReadOtherInfo(data[2], PawnType.User, Team.Enemy, out uniqueID, out serverID, out nickname, out pawnInfo, moveInfo, buffInfo);
            SceneBase sceneBase = TMnSingleton<SceneManager>.Instance.current;
            // The device vibrates only when the first other user appears on a Normal map. A second
            // joiner does not trigger it.
            if ( sceneBase.tblMap.GetMapType() == MapType.Normal && !TSingleton<PawnManager>.Instance.HasOther() )
            {
                TMnSingleton<MnPlatformManager>.Instance.RequestVibrationPattern(Defines.vibPatternPvp.ToArray(), -1);
            }
            TSingleton<PawnManager>.Instance.CreateOther(uniqueID, serverID, nickname, moveInfo, pawnInfo, buffInfo);
            // The player's own movement is sent again, so the newcomer gets the current position
            // at once instead of waiting for the next move.
            TMnSingleton<NetworkManager>.Instance.Send_Move();
        }
        else
        {
            // Npc 처리
            List<object> npcKind = data[2] as List<object>;
            // NPC layout: main tag, char table index, position, current speed and a Y angle that
            // Util.GetQuaternion turns into a rotation.
            string mainTag = npcKind[0] as string;
            int charTableIndex = ToInt32(npcKind[1]);
            Vector3 pos = ToVector3From2(npcKind[2]);
            float curSpeed = ToSingle(npcKind[3]);
            float lookAtY = ToSingle(npcKind[4]);

            Quaternion lookAt = Util.GetQuaternion(lookAtY);
            TSingleton<PawnManager>.Instance.CreateServerNpc(mainTag, pos, lookAt, charTableIndex, curSpeed);
        }
    }

    /// <summary>
    /// Handles a pawn leaving the map. The player's own pawn is never removed here.
    /// </summary>
    private void Recv_Leave(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        List<object> data = ToList(args, true);

        string uniqueID = ToString(data[0]);
        LeaveRoomReason leaveReason = (LeaveRoomReason)ToInt32(data[1]);

        Pawn leaver = TSingleton<PawnManager>.Instance.FindByServerID(uniqueID);
        // FindByServerID is matched against the player pawn, so a leave event for the local user
        // is ignored.
        if (leaver == TSingleton<PawnManager>.Instance.player)
        {
            return;
        }

        if (leaver != null)
        {
            // A living pawn that leaves because of a league change plays the league-up effect at
            // its position before it is removed.
            if (!leaver.IsDead() && leaveReason == LeaveRoomReason.ChangeLeague)
            {
                EffectManager.Play("fx_leagueup1", leaver.position, leaver.scale, (go) => {
                });
            }

            TSingleton<PawnManager>.Instance.Remove(uniqueID);
        }
    }

    /// <summary>
    /// Handles a hit result. Failed hits are ignored without a dialog, and successful ones are
    /// applied by BumpProc, which first waits out the interpolation delay.
    /// </summary>
    private void Recv_Bump(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        List<object> data = ToList(args, true);

        int result = ToInt32(data[0]);
        if (result != NetResultCode.R_1__PROCESS_SUCCESS)
        {
            return;
        }

        // Reply layout: defender-is-server flag, defender-dead flag, attacker ID, defender ID,
        // attacker weight, defender weight, attack weight, reward weight, reward gold, event time.
        bool isDefenderServerObject = ToBoolean(data[1]);
        bool isDefenderDead = ToBoolean(data[2]);
        string attackerID = ToString(data[3]);
        string defenderID = ToString(data[4]);
        long attackerWeight = ToInt64(data[5]);
        long defenderWeight = ToInt64(data[6]);
        long attackWeight = ToInt64(data[7]);
        long rewardWeight = ToInt64(data[8]);
        int rewardGold = ToInt32(data[9]);
        System.DateTime time = ToDateTime(data[10]);

        // A coroutine is used so the change can wait until the local interpolation reaches the
        // event time.
        StartCoroutine(BumpProc(isDefenderServerObject, isDefenderDead, attackerID, defenderID, attackerWeight, defenderWeight, attackWeight, rewardWeight, rewardGold, time));
        return;
    }

    /// <summary>
    /// Applies a hit: gold and weight to the attacker and weight loss or death to the defender. It
    /// then snaps both weights to the server values.
    /// </summary>
    private IEnumerator BumpProc(bool isDefenderServerObject, bool isDefenderDead, string attackerID, string defenderID, long attackerWeight, long defenderWeight, long attackWeight, long rewardWeight, int rewardGold, System.DateTime time)
    {
        Pawn attacker = null;
        Pawn defender = null;

        // An empty attacker ID means no attacker pawn is updated. The attacker's target is reset
        // at once, before any waiting.
        if (!string.IsNullOrEmpty(attackerID))
        {
            attacker = TSingleton<PawnManager>.Instance.FindByServerID(attackerID);
            if (attacker != null)
            {
                attacker.ResetTarget();
            }
        }

        // Only server-side defenders are looked up. A client-side defender is left null, so only
        // the attacker side is applied.
        if (isDefenderServerObject)
        {
            defender = TSingleton<PawnManager>.Instance.FindByServerID(defenderID);
        }

        // The wait lasts until the event time, as computed by AccountInfo.CalcInterpolateDuration.
        // A zero or negative result applies the hit at once.
        float interDuration = AccountInfo.CalcInterpolateDuration(time);
        if (interDuration > 0)
        {
            yield return new WaitForSeconds(interDuration);
        }

        if (attacker != null)
        {
            bool ignoreStackWeight = false;
            // Only the local player earns gold and gets the weight effect. Hitting a friend sets
            // ignoreStackWeight, which is passed to IncWeight.
            if (attacker.mine)
            {
                AccountInfo.IncGold(rewardGold);
                DCCoin.gain(Defines.logGoldGain_Battle, Defines.logCoinType, rewardGold, AccountInfo.gold);
                EffectManager.PlayGetWeight(attacker);

                if (defender != null)
                {
                    if (AccountInfo.IsFriend(defender.uniqueID))
                    {
                        ignoreStackWeight = true;
                    }
                }
            }

            // 무게 계산식
            attacker.IncWeight(rewardWeight, ignoreStackWeight);
            // 혹시나 보정차이가 나면 강제로 설정한다
            long diff = attacker.pawnInfo.weight - attackerWeight;
            // The long difference is converted to float for Mathf.Abs, and weights are whole
            // numbers, so any nonzero gap triggers the correction. For example, a local weight of
            // 1050 against a server value of 1000 gives 50, so the weight is set to 1000 and the
            // stats are refreshed.
            if (Mathf.Abs(diff) > 0.1f)
            {
                // 무게 설정이 잘못되었음
                attacker.pawnInfo.weight = attackerWeight;
                attacker.RefreshStat();
            }
        }

        if (defender != null)
        {
            // The defender's loss is applied first and then replaced by the server weight, so the
            // final value always equals the server's.
            defender.IncWeight(-attackWeight);
            // 혹시나 보정차이가 나면 강제로 설정한다
            defender.pawnInfo.weight = defenderWeight;

            // A dead defender switches to the Die state after its weight is set.
            if (isDefenderDead == true)
            {
                defender.SetCurrentState(PawnFsmState.Die);
            }

            // The device vibrates only when the defender is the local player.
            if (defender.mine)
            {
                TMnSingleton<MnPlatformManager>.Instance.RequestVibrationPattern(Defines.vibPatternBump.ToArray(), -1);
            }
        }
    }

    /// <summary>
    /// Handles the player's death reward. All reward values are stored in AccountInfo at once, and
    /// applying them to the player's state waits in DeadRewardProc.
    /// </summary>
    private void Recv_DeadReward(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        List<object> data = ToList(args, true);

        // The level before this reward is kept so a level change can be reported to DCAccount
        // below.
        int beforeLevel = AccountInfo.rewardLevel;

        // hasReward is set before anything else, so Recv_EnterMap skips both the map fade and the
        // join completion while the reward is pending.
        AccountInfo.hasReward = true;
        // Reply layout: level, current weight, week weight, stack weight, stat points, accumulated
        // gold, accumulated stat, the before and begin values for friend rank and weight max,
        // reward golds and total gold, in that order.
        AccountInfo.rewardLevel = ToInt32(data[0]);
        AccountInfo.rewardCurWeight = ToInt64(data[1]);
        AccountInfo.pawnInfo.weightWeek = ToInt64(data[2]);
        AccountInfo.pawnInfo.weightStack = ToInt64(data[3]);
        AccountInfo.rewardStat = ToInt32(data[4]);
        AccountInfo.accumulateGold = ToInt32(data[5]);
        AccountInfo.accumulateStat = ToInt32(data[6]);
        AccountInfo.beforeFriendRank = ToInt32(data[7]);
        AccountInfo.beginFriendRank = ToInt32(data[8]);
        AccountInfo.rewardFriendGold = ToInt32(data[9]);
        AccountInfo.beforeWeightMax = ToInt64(data[10]);
        AccountInfo.beginWeightMax = ToInt64(data[11]);
        AccountInfo.rewardWeightMaxGold = ToInt32(data[12]);
        AccountInfo.gold = ToInt32(data[13]);

        if (beforeLevel != AccountInfo.rewardLevel)
        {
            DCAccount.setLevel(AccountInfo.rewardLevel);
        }
        StartCoroutine(DeadRewardProc(args));
    }

    /// <summary>
    /// Runs after Defines.interpolationDelay. It marks the player dead, applies the reward values
    /// stored by Recv_DeadReward and resets the per-life state and UI.
    /// </summary>
    private IEnumerator DeadRewardProc(params object[] args)
    {
        yield return new WaitForSeconds(Defines.interpolationDelay);
        AccountInfo.dead = true;
        AccountInfo.hasDead = true;
        AccountInfo.mapEntered = false;

        // Stat points raise hasStatReward and show the stat tutorial notice the first time it is
        // allowed.
        if (AccountInfo.rewardStat > 0)
        {
            AccountInfo.hasStatReward = true;
            if (TableManager.CanUseTutorial(TutKind.GotStatPoint) )
            {
                UIManager.ShowTutorialNotice(TutKind.GotStatPoint);
            }
        }

        // The stored reward level and weight become the player's, and the league is worked out
        // again from the new weight.
        AccountInfo.pawnInfo.level = AccountInfo.rewardLevel;
        AccountInfo.pawnInfo.weight = AccountInfo.rewardCurWeight;
        AccountInfo.IncStatPoint(AccountInfo.rewardStat);

        AccountInfo.rewardEarnWeightIndex = 0;

        AccountInfo.pawnInfo.league = TableManager.GetLeague(AccountInfo.pawnInfo.weight);
        LocalInfo.doneTooltipWeightRanking = false;

        // Items and the paid flag used in the last life are cleared for the next one.
        AccountInfo.useItems.Clear();
        AccountInfo.useItemPaid = false;

        TSingleton<UIManager>.Instance.stat.Hide();

        // The player pawn switches to Die only if it still exists in the scene.
        if (TSingleton<PawnManager>.Instance.player != null)
        {
            TSingleton<PawnManager>.Instance.player.SetCurrentState(PawnFsmState.Die);
        }

        // 리셋
        for (int i = 0; i < AccountInfo.friendRankings.Count; ++i)
        {
            // The boast flag is cleared on every friend ranking, so each can be boasted again
            // after this death.
            AccountInfo.friendRankings[i].boast = false;
        }

        // The main UI is set up again only when it is visible. The station UI is always refreshed.
        if (TSingleton<UIManager>.Instance.gameMain.IsVisible())
        {
            UIGameMain uiGameMain = TSingleton<UIManager>.Instance.gameMain.GetComponent<UIGameMain>();
            uiGameMain.InitUI();
        }

        UIManager.RefreshStationUI();
    }

    private void Recv_KillCount(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        List<object> data = ToList(args, true);

        AccountInfo.killCount = ToInt32(data[0]);
    }

    /// <summary>
    /// Handles a fish change. It stores the new char table index and reloads the current map alone,
    /// keeping the player's rotation.
    /// </summary>
    private void Recv_ChangeFish(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        List<object> data = ToList(args, true);

        int result = ToInt32(data[0]);
        if (!IsResultSuccess(result, string.Empty))
        {
            return;
        }

        int charTableIndex = ToInt32(data[1]);
        AccountInfo.pawnInfo.SetCharTableIndex(charTableIndex);
        // The map index stays the same, so this reloads the current map with the new character.
        GoToAloneMap(AccountInfo.mapIndex);
    }

    /// <summary>
    /// Only shows the error dialog for a failed join. A successful join changes nothing here.
    /// </summary>
    private void Recv_JoinMap(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        List<object> data = ToList(args, true);

        int result = ToInt32(data[0]);
        if (!IsResultSuccess(result, string.Empty))
        {
            return;
        }
    }

    /// <summary>
    /// Starts or stops battle presentation for the current battle type. It only acts in a
    /// SceneGame, so calls made while loading another scene do nothing.
    /// </summary>
    public void BeginBattle(System.DateTime endTime)
    {
        // 전투
        if (typeof(SceneGame) != TMnSingleton<SceneManager>.Instance.current.GetType())
        {
            // 게임씬이 아니면 패스
            return;
        }

        // 로딩 끝났으니 기타 UI 가림
        UIManager.HideUIForBattle();

        // gameMain stays null while the main UI is hidden, and then only the sound and NPC steps
        // below run.
        UIGameMain gameMain = null;
        if (TSingleton<UIManager>.Instance.gameMain.IsVisible())
        {
            gameMain = TSingleton<UIManager>.Instance.gameMain.GetComponent<UIGameMain>();
        }

        // Peace and Drain have no battle timer, so any running PvP display is stopped.
        if (AccountInfo.battleType == BattleType.Peace || AccountInfo.battleType == BattleType.Drain)
        {
            if (gameMain != null)
            {
                // 에러 처리용
                gameMain.StopPvp();
            }
        }
        else
        {
            // The remaining time comes from AccountInfo.CalcPeriod on the server end time and
            // becomes the PvP countdown.
            float duration = AccountInfo.CalcPeriod(endTime);
            if (gameMain != null)
            {
                gameMain.BeginPvp(duration);
            }

            SoundManager.PlayBGM("theme_battle");
        }

        // Every type except Peace clears pawn resource loading and removes NPCs. Drain does this
        // too, even though it has no timer.
        if (AccountInfo.battleType != BattleType.Peace)
        {
            Storage.ResetLoading(RscType.Pawn);
            TSingleton<PawnManager>.Instance.DisappearNpc();
        }
    }

    /// <summary>
    /// Handles a battle type change. A missing end time ends the battle display, and an end time
    /// starts it.
    /// </summary>
    private void Recv_BeginBattle(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        List<object> data = ToList(args, true);

        AccountInfo.battleType = (BattleType)ToInt32(data[0]);

        // Reply layout: battleType, then end time or null. The new type is stored before either
        // path runs.
        if (data[1] == null)
        {
            // 제한시간이 없는 경우
            EndBattle();
        }
        else
        {
            AccountInfo.battleEndTime = ToDateTime(data[1]);
            BeginBattle(AccountInfo.battleEndTime);
        }
    }

    /// <summary>
    /// Handles the return to the station. Only success moves the client to the lobby scene, with
    /// map entry cleared and map index 0.
    /// </summary>
    private void Recv_GotoStation(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        EndBlock();

        List<object> data = ToList(args, true);

        int result = ToInt32(data[0]);
        // Failure only clears the block. No dialog is shown.
        if (result == NetResultCode.R_1__PROCESS_SUCCESS)
        {
            // 스테이션으로 돌아감
            AccountInfo.gotoStation = true;
            AccountInfo.mapEntered = false;
            AccountInfo.mapIndex = 0;

            UIManager.Fade(FadeType.Out, 0.5f, () => {
                // The lobby scene is set while the screen is faded out, and then the screen fades
                // back in.
                TMnSingleton<SceneManager>.Instance.SetNextScene(typeof(SceneLobby), "lobby");

                // 새로고침된 정보로 UI 갱신
                UIManager.Fade(FadeType.In, 0.5f);
            });
        }
    }

    /// <summary>
    /// Handles a battle result. It plays the win or lose effect, works out the next battle type
    /// from the map, then ends the battle and restarts spawning if the player is alive.
    /// </summary>
    private void Recv_EndBattle(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        List<object> data = ToList(args, true);

        int battleResult = ToInt32(data[0]);
        int tableMapIndex = ToInt32(data[1]);

        // Draw and Win both play Victory on the player. Lose only plays the death theme. Other
        // values do nothing here.
        switch ((BattleResult)battleResult)
        {
        case BattleResult.Draw:
        case BattleResult.Win:
            if (TSingleton<PawnManager>.Instance.player != null)
            {
                TSingleton<PawnManager>.Instance.player.SetCurrentState(PawnFsmState.Victory);
            }
            break;
        case BattleResult.Lose:
            SoundManager.PlaySound("theme_battle_death");
            break;
        }

        UIGameMain gameMain = TSingleton<UIManager>.Instance.gameMain.GetComponent<UIGameMain>();
        if (gameMain != null)
        {
            // 아이템, 스텟 사용 여부 초기화
            gameMain.ResetCooltimeButtons();
        }

        // Table index 0 means no map, which gives Peace. A Free map gives Drain and any other map
        // gives Peace.
        TableMap tblMap = (tableMapIndex == 0) ? null : TableManager.GetTableMap(tableMapIndex);
        if (tblMap != null)
        {
            if (tblMap.GetMapType() == MapType.Free)
            {
                AccountInfo.battleType = BattleType.Drain;
            }
            else
            {
                AccountInfo.battleType = BattleType.Peace;
            }
        }
        else
        {
            AccountInfo.battleType = BattleType.Peace;
        }

        // The display ends after a delay inside EndBattleProc, while the spawn reset below runs
        // right away.
        EndBattle();

        // A dead player gets no spawn reset. Spawning starts again only while the scene is in the
        // Play state.
        if (!AccountInfo.dead)
        {
            TMnSingleton<SpawnManager>.Instance.Reset();
            if ((SceneGameState)TMnSingleton<SceneManager>.Instance.current.currentState == SceneGameState.Play)
            {
                TMnSingleton<SpawnManager>.Instance.Initialize();
                TMnSingleton<SpawnManager>.Instance.pause = false;
            }
        }
    }

    /// <summary>
    /// Defers the end of battle to a coroutine, so it is safe to call from a socket handler.
    /// </summary>
    private void EndBattle()
    {
        StartCoroutine(EndBattleProc());
    }

    private IEnumerator EndBattleProc()
    {
        // The half-second wait lets the end-of-battle state show before server pawns are removed
        // and the map's music plays again.
        yield return new WaitForSeconds(0.5f);
        TSingleton<PawnManager>.Instance.RemoveAllServerObjectExceptPlayer();

        TSingleton<PawnManager>.Instance.ClearRemovedPawn();

        UIGameMain gameMain = TSingleton<UIManager>.Instance.gameMain.GetComponent<UIGameMain>();
        if (gameMain != null)
        {
            gameMain.StopPvp();
        }

        SceneBase scene = TMnSingleton<SceneManager>.Instance.current;
        if (scene != null && scene.tblMap != null)
        {
            SoundManager.PlayBGM(scene.tblMap.BGM);
        }
    }

    /// <summary>
    /// Handles another pawn's movement, which arrives unencrypted. It applies the move at once or
    /// saves it until the pawn is ready.
    /// </summary>
    private void Recv_Move(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        // ToList is called with decode false because Send_Move sends its packet unencrypted. The
        // decrypt flag here and the encrypt flag there must match.
        List<object> data = ToList(args, false);      // 이동 정보까지 뜯어보면 성능 나쁨, 늦게 뜯기(*주의 : IPacketObject를 사용하지 말자)

        MoveInfo info = new MoveInfo();

        // Layout: id, position, current speed, run speed, angle, turning speed, target position,
        // target id, move state, start time. Send_Move pushes the same fields in the same order.
        string uid = (data[0] as string);
        info.pos = ToVector3From2(data[1]);
        info.curSpeed = ToSingle(data[2]);
        info.runSpeed = ToSingle(data[3]);
        info.rot = Util.GetQuaternion(data[4]);
        info.turningSpeed = ToSingle(data[5]);
        info.targetPos = ToVector3From2(data[6]);
        info.targetID = ToString(data[7]);
        info.moveState = (MoveState)ToInt32(data[8]);
        info.startTime = ToDateTime(data[9]);

        Pawn pawn = TSingleton<PawnManager>.Instance.FindByServerID(uid);
        if (pawn == null)
        {
            // 해당 아이디를 가진 서버 오브젝트가 없음
            return;
        }

        // A pawn that is not ready yet keeps the move in ReserveMoveInfo rather than dropping it.
        if (!pawn.ready)
        {
            // 해당 오브젝트에게 Ready가 안된 상태면 Reserved Info에 넣어둔다
            pawn.ReserveMoveInfo(info);
            return;
        }

        pawn.Move(info);
    }

    // 주의 : 서버에서 pos 동기화 하도록 보내 줄 때만 사용
    private void Recv_SetPos(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        // Also read without decryption, so the server must send set_pos unencrypted.
        List<object> data = ToList(args, false);      // 이동 정보까지 뜯어보면 성능 나쁨, 늦게 뜯기(*주의 : IPacketObject를 사용하지 말자)

        string uid = (data[0] as string);
        Vector3 pos = ToVector3From2(data[1]);

        Pawn pawn = TSingleton<PawnManager>.Instance.FindByServerID(uid);
        if (pawn != null)
        {
            // The target is reset before the position is set, so the pawn does not keep moving
            // toward its old target.
            pawn.ResetTarget();
            pawn.position = pos;
        }
    }

    /// <summary>
    /// Handles a league change for the local player. Only a rise plays the LeagueUp state, while a
    /// drop just stores the lower value.
    /// </summary>
    private void Recv_ChangeLeague(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        List<object> data = ToList(args, true);

        int oldLeague = AccountInfo.pawnInfo.league;
        AccountInfo.pawnInfo.league = ToInt32(data[0]);

        if (AccountInfo.pawnInfo.league > oldLeague)
        {
            if (TSingleton<PawnManager>.Instance.player != null)
            {
                TSingleton<PawnManager>.Instance.player.SetCurrentState(PawnFsmState.LeagueUp);
            }
        }
    }

    // 스탯 투자
    private void Recv_UseStatPoint(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        // Handles a stat point change. It sets the remaining points and the stat value the server
        // reports, then refreshes the pawn and, for the local player, the stat UI.
        EndBlock();

        List<object> data = ToList(args, true);

        // Layout: result, id, points left, stat type, stat value. The result is not checked by
        // IsResultSuccess, so no dialog is shown.
        int result = ToInt32(data[0]);
        string uniqueID = (data[1] as string);
        int leftPoint = ToInt32(data[2]);
        StatType statType = (StatType)ToInt32(data[3]);
        int statPoint = ToInt32(data[4]);

        Pawn pawn = TSingleton<PawnManager>.Instance.FindByServerID(uniqueID);
        PawnInfo pawnInfo = (pawn != null) ? pawn.pawnInfo : null;
        bool isMine = false;

        // An id equal to AccountInfo.serverID selects the account's own PawnInfo, even when a pawn
        // was found for it.
        if (uniqueID == AccountInfo.serverID)
        {
            pawnInfo = AccountInfo.pawnInfo;
            isMine = true;
        }

        if (pawnInfo == null)
        {
            // 이런 일이 있을 수 없음
            return;
        }

        // The server's remaining points are stored whatever the result, so the local count always
        // matches the server.
        pawnInfo.statLeftPoint = leftPoint;
        // Both branches write the server's statPoint into the matching stat, so the local value
        // follows the server after success or failure alike.
        if (result == NetResultCode.R_1__PROCESS_SUCCESS)
        {
            // 투자 성공
            switch (statType)
            {
            case StatType.Speed:
                pawnInfo.statSpeedPoint = statPoint;
                break;
            case StatType.Agility:
                pawnInfo.statAgilityPoint = statPoint;
                break;
            case StatType.Growth:
                pawnInfo.statGrowthPoint = statPoint;
                break;
            }
        }
        else
        {
            switch (statType)
            {
            case StatType.Speed:
                pawnInfo.statSpeedPoint = statPoint;
                break;
            case StatType.Agility:
                pawnInfo.statAgilityPoint = statPoint;
                break;
            case StatType.Growth:
                pawnInfo.statGrowthPoint = statPoint;
                break;
            }
        }

        if (pawn != null)
        {
            pawn.RefreshStat();
        }

        if (isMine)
        {
            UIManager.RefreshStatUI();
        }
    }

    /// <summary>
    /// Handles a stat reset. It sets all three stat values to 0, sets point-based passives to 0,
    /// and for the local player also stores the new gold.
    /// </summary>
    private void Recv_ResetStatPoint(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        EndBlock();

        List<object> data = ToList(args, true);

        int result = ToInt32(data[0]);
        if (!IsResultSuccess(result, string.Empty))
        {
            return;
        }

        string uniqueID = (data[1] as string);
        int leftPoint = ToInt32(data[2]);

        Pawn pawn = TSingleton<PawnManager>.Instance.FindByServerID(uniqueID);
        PawnInfo pawnInfo = (pawn != null) ? pawn.pawnInfo : null;
        bool isMine = false;

        if (uniqueID == AccountInfo.serverID)
        {
            pawnInfo = AccountInfo.pawnInfo;
            isMine = true;
        }

        if (pawnInfo == null)
        {
            // 이런 일이 있을 수 없음
            return;
        }

        // The server's remaining points replace the local count before the stats are set to 0.
        pawnInfo.statLeftPoint = leftPoint;
        pawnInfo.statSpeedPoint = 0;
        pawnInfo.statAgilityPoint = 0;
        pawnInfo.statGrowthPoint = 0;

        TablePassive tblPassive = null;
        // The keys are copied into a list first, because assigning through the indexer while
        // enumerating Keys can invalidate that enumeration.
        List<int> passiveKeys = new List<int>(pawnInfo.passives.Keys);
        for (int i = 0; i < passiveKeys.Count; ++i)
        {
            tblPassive = TableManager.GetTablePassive(passiveKeys[i]);
            if (tblPassive == null)
            {
                continue;
            }

            // Passives bought with gold keep their level. Passives whose table entry is missing
            // are also left unchanged.
            if (tblPassive.ConsumeType == (int)ConsumeType.Gold)
            {
                continue;
            }

            pawnInfo.passives[passiveKeys[i]] = 0;
        }

        if (pawn != null)
        {
            pawn.RefreshStat();
        }

        if (isMine)
        {
            // Only the local player's reply is read for the gold spent and the remaining gold at
            // indexes 3 and 4.
            int usedGold = ToInt32(data[3]);
            AccountInfo.gold = ToInt32(data[4]);

            DCCoin.lost(Defines.logGoldLost_InitPassive, Defines.logCoinType, usedGold, AccountInfo.gold);
            UIManager.RefreshStatUI();
        }
    }

    /// <summary>
    /// Handles a revival. It stores the new gold, weight and reward index, works out the league
    /// again and clears the dead and league-up flags.
    /// </summary>
    private void Recv_Revival(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        EndBlock();

        List<object> data = ToList(args, true);

        int result = ToInt32(data[0]);
        if (!IsResultSuccess(result, string.Empty))
        {
            return;
        }

        RevivalType revivalType = (RevivalType)ToInt32(data[1]);
        int usedGold = ToInt32(data[2]);

        AccountInfo.gold = ToInt32(data[3]);

        AccountInfo.pawnInfo.weight = ToInt64(data[4]);

        AccountInfo.rewardEarnWeightIndex = ToInt32(data[5]);

        // The league is derived from the weight the server sends, so the two can never disagree
        // after a revival.
        AccountInfo.pawnInfo.league = TableManager.GetLeague(AccountInfo.pawnInfo.weight);
        AccountInfo.hasLeagueUp = false;
        AccountInfo.hasLeagueUpDirection = false;

        AccountInfo.dead = false;

        // The gold spent is logged under a separate DCCoin key for each revival type. Other types
        // are not logged.
        if (revivalType == RevivalType.Half)
        {
            DCCoin.lost(Defines.logGoldLost_Revial_50, Defines.logCoinType, usedGold, AccountInfo.gold);
        }
        else if (revivalType == RevivalType.Linear)
        {
            DCCoin.lost(Defines.logGoldLost_Revial_90, Defines.logCoinType, usedGold, AccountInfo.gold);
        }
    }

    /// <summary>
    /// Handles an automatic revival of some pawn. It sets that pawn's weight and league and starts
    /// its AutoRevival state. An unknown id does nothing.
    /// </summary>
    private void Recv_AutoRevival(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        EndBlock();

        List<object> data = ToList(args, true);

        string defenderID = ToString(data[0]);
        long weight = ToInt64(data[1]);

        Pawn defender = TSingleton<PawnManager>.Instance.FindByServerID(defenderID);
        if (defender != null)
        {
            defender.pawnInfo.weight = weight;
            defender.pawnInfo.league = TableManager.GetLeague(weight);
            defender.SetCurrentState(PawnFsmState.AutoRevival);
        }
    }

    /// <summary>
    /// Handles a fish purchase. It adds the bought fish and any evolved fish, updates gold and
    /// stats, and reports the result to the pick-fish UI.
    /// </summary>
    private void Recv_BuyFish(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        EndBlock();

        List<object> data = ToList(args, true);

        int result = ToInt32(data[0]);

        // The UI is looked up before the result check, because the failure path also has to tell
        // it the purchase failed.
        UIPickFish uiPickFish = TSingleton<UIManager>.Instance.pickFish.GetComponent<UIPickFish>();
        if (!IsResultSuccess(result, "NET_FAIL_BUYFISH"))
        {
            uiPickFish.OnResultBuy(false, false);
            return;
        }

        // buyNew is false when the result is a fish the player already owns, so the fish list is
        // not extended.
        bool buyNew = ToBoolean(data[1]);
        int buyIndex = ToInt32(data[2]);
        if (buyNew)
        {
            AccountInfo.playerFishes.Add(buyIndex);
        }

        // The gold spent is the local gold minus the server's new total. For example, 5000 before
        // and 3000 after gives 2000, computed before the total is overwritten.
        int usedGold = AccountInfo.gold - ToInt32(data[3]);

        AccountInfo.gold = ToInt32(data[3]);
        int order = ToInt32(data[4]);
        AccountInfo.pawnInfo.statTotal = ToInt32(data[5]);
        AccountInfo.pawnInfo.statLeftPoint = ToInt32(data[6]);

        DCCoin.lost(Defines.logGoldLost_PickFish, Defines.logCoinType, usedGold, AccountInfo.gold);

        // 진화가 성공하면
        int evoFishIndex = ToInt32(data[7]);
        // An index above 0 means the purchase also evolved a fish, which is added too.
        if (evoFishIndex > 0)
        {
            AccountInfo.playerFishes.Add(evoFishIndex);
        }

        // New-fish markers are only pushed for a new purchase, for the bought fish and the evolved
        // fish when their indexes are above 0.
        if (buyNew)
        {
            if (buyIndex > 0)
            {
                LocalInfo.PushNewFish(buyIndex);
            }

            if (evoFishIndex > 0)
            {
                LocalInfo.PushNewFish(evoFishIndex);
            }
        }

        // The UI receives the purchase order and both indexes, even when evoFishIndex is 0.
        uiPickFish.OnResultBuy(true, buyNew, buyIndex, order, evoFishIndex);
    }

    /// <summary>
    /// Handles item use. It sets the remaining count and gold, and logs gold spent under a separate
    /// key for each of four known items.
    /// </summary>
    private void Recv_UseItem(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        List<object> data = ToList(args, true);
        int result = ToInt32(data[0]);

        // Failures are ignored without a dialog.
        if (result != NetResultCode.R_1__PROCESS_SUCCESS)
        {
            return;
        }

        int itemIndex = ToInt32(data[1]);
        int remainCount = ToInt32(data[2]);
        int usedGold = ToInt32(data[3]);

        AccountInfo.gold = ToInt32(data[4]);
        // remainCount is passed to DecItemCount together with the item index.
        AccountInfo.DecItemCount(itemIndex, remainCount);

        // Nothing is logged for free uses or for items outside the four checked.
        if (usedGold > 0)
        {
            if (itemIndex == Defines.itemInsight)
            {
                DCCoin.lost(Defines.logGoldLost_Insignt, Defines.logCoinType, usedGold, AccountInfo.gold);
            }
            else if (itemIndex == Defines.itemUltraSonic)
            {
                DCCoin.lost(Defines.logGoldLost_Supersonic, Defines.logCoinType, usedGold, AccountInfo.gold);
            }
            else if (itemIndex == Defines.itemSpeedySkill)
            {
                DCCoin.lost(Defines.logGoldLost_RapidSkill, Defines.logCoinType, usedGold, AccountInfo.gold);
            }
            else if (itemIndex == Defines.itemAutoShield)
            {
                DCCoin.lost(Defines.logGoldLost_AutoShield, Defines.logCoinType, usedGold, AccountInfo.gold);
            }
        }
    }

    /// <summary>
    /// Handles a skill cast by any pawn. It moves the pawn to the cast position and starts the
    /// skill, or saves it until the pawn is ready.
    /// </summary>
    private void Recv_UseSkill(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        List<object> data = ToList(args, true);

        int result = ToInt32(data[0]);
        if (!IsResultSuccess(result, string.Empty))
        {
            return;
        }

        string uniqueID = (data[1] as string);
        int skillIndex = ToInt32(data[2]);
        int usedGold = ToInt32(data[3]);

        Vector3 pos = ToVector3From2(data[4]);
        Quaternion rot = Util.GetQuaternion(data[5]);

        Pawn pawn = TSingleton<PawnManager>.Instance.FindByServerID(uniqueID);
        if (pawn == null)
        {
            // Pawn이 없다
            return;
        }

        // A ready pawn is placed and starts at once. An unready one keeps the position, rotation
        // and skill through ReserveSkill.
        if (pawn.ready)
        {
            pawn.transform.position = pos;
            pawn.transform.rotation = rot;
            pawn.BeginSkill(skillIndex);
        }
        else
        {
            pawn.ReserveSkill(pos, rot, skillIndex);
        }

        // Only the local player's gold goes down by the cost. Shield is the only skill whose cost
        // is logged.
        if (pawn == TSingleton<PawnManager>.Instance.player)
        {
            AccountInfo.gold -= usedGold;
            if (usedGold > 0 && skillIndex == Defines.skillShield)
            {
                DCCoin.lost(Defines.logGoldLost_Shiled, Defines.logCoinType, usedGold, AccountInfo.gold);
            }
        }
    }

    /// <summary>
    /// Handles a buff added to a pawn, with an end time in epoch milliseconds. Unready pawns keep
    /// it with ReserveBuff.
    /// </summary>
    private void Recv_AddBuff(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        List<object> data = ToList(args, true);

        string uniqueID = (string)data[0];
        int affectType = ToInt32(data[1]);
        System.DateTime finishTime = ToDateTime(data[2]);

        Pawn pawn = TSingleton<PawnManager>.Instance.FindByServerID(uniqueID);
        if (pawn == null)
        {
            // 해당 uniqueID를 찾을 수 없음
            return;
        }

        if (pawn.ready)
        {
            pawn.AddBuff(affectType, finishTime);
        }
        else
        {
            pawn.ReserveBuff(affectType, finishTime);
        }
    }

    /// <summary>
    /// Handles buff removal. The pawn's readiness is not checked here.
    /// </summary>
    private void Recv_RemoveBuff(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        List<object> data = ToList(args, true);

        string uniqueID = (string)data[0];
        AffectType affectType = (AffectType)ToInt32(data[1]);

        Pawn pawn = TSingleton<PawnManager>.Instance.FindByServerID(uniqueID);
        if (pawn == null)
        {
            // 해당 uniqueID를 찾을 수 없음
            return;
        }

        pawn.RemoveBuff(affectType);
    }

    /// <summary>
    /// Handles a passive upgrade. For the local player it updates points or gold and the passive
    /// level, then refreshes the pawn's passive stat.
    /// </summary>
    private void Recv_PassiveUp(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        EndBlock();

        List<object> data = ToList(args, true);

        int result = ToInt32(data[0]);
        if (!IsResultSuccess(result, string.Empty))
        {
            return;
        }

        string uniqueID = data[1] as string;
        int passiveIndex = ToInt32(data[2]);
        int newPoint = ToInt32(data[3]);
        // The consume type decides what remain means: points left for the Point type, gold left
        // for the Gold type.
        int consumerType = ToInt32(data[4]);
        int remain = ToInt32(data[5]);
        int usedGold = ToInt32(data[6]);

        Pawn pawn = TSingleton<PawnManager>.Instance.FindByServerID(uniqueID);
        PawnInfo pawnInfo = (pawn != null) ? pawn.pawnInfo : null;
        bool isMine = false;

        if (uniqueID == AccountInfo.serverID)
        {
            pawnInfo = AccountInfo.pawnInfo;
            isMine = true;
        }

        if (pawnInfo == null)
        {
            // 이런 일이 있을 수 없음
            return;
        }

        // Only the local account's state changes here. Other pawns only get SetPassiveStat below.
        if (isMine)
        {
            if (consumerType == (int)ConsumeType.Point)
            {
                AccountInfo.pawnInfo.statLeftPoint = remain;
            }
            else if (consumerType == (int)ConsumeType.Gold)
            {
                AccountInfo.gold = remain;
                DCCoin.lost(Defines.logGoldLost_BuyPassive, Defines.logCoinType, usedGold, AccountInfo.gold);
            }

            AccountInfo.pawnInfo.passives[passiveIndex] = newPoint;
        }

        if (pawn != null)
        {
            pawn.SetPassiveStat(passiveIndex, newPoint);
        }

        if (isMine)
        {
            UIManager.RefreshStatUI();
        }
    }

    /// <summary>
    /// Handles a reward for reaching a weight step. It adds stat points and gold to the local
    /// account and plays matching effects on the player.
    /// </summary>
    private void Recv_RewardByWeight(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        List<object> data = ToList(args, true);

        // Element 0 is not read. The reply carries no result code that is checked.
        int stat = ToInt32(data[1]);
        int gold = ToInt32(data[2]);
        List<object> weapons = data[3] as List<object>;
        int rewardEarnWeightIndex = ToInt32(data[4]);

        // IncStatPoint and IncGold add to the current values, unlike handlers that set a total.
        // rewardEarnWeightIndex records the step the reward was given for.
        AccountInfo.IncStatPoint(stat);
        AccountInfo.IncGold(gold);
        AccountInfo.rewardEarnWeightIndex = rewardEarnWeightIndex;
        DCCoin.gain(Defines.logGoldGain_Battle, Defines.logCoinType, gold, AccountInfo.gold);

        // Effects play only for nonzero amounts. The gold gain is logged even when it is 0.
        if (gold > 0)
        {
            EffectManager.PlayGetGold(TSingleton<PawnManager>.Instance.player);
        }

        if (stat > 0)
        {
            EffectManager.PlayGetStat(TSingleton<PawnManager>.Instance.player);
            AccountInfo.hasStatReward = true;

            UIGameMain uiGameMain = TSingleton<UIManager>.Instance.gameMain.GetComponent<UIGameMain>();
            uiGameMain.PlayStatSound();

            if (TableManager.CanUseTutorial(TutKind.GotStatPoint))
            {
                UIManager.ShowTutorialNotice(TutKind.GotStatPoint);
            }
        }
    }

    /// <summary>
    /// Handles the player's rank. A failed lookup stores 0 instead of keeping the old rank.
    /// </summary>
    private void Recv_MyRank(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        List<object> data = ToList(args, true);
        int result = ToInt32(data[0]);
        int myRank = 0;
        if (result == NetResultCode.R_1__PROCESS_SUCCESS)
        {
            myRank = ToInt32(data[1]);
        }

        AccountInfo.myRank = myRank;
    }

    /// <summary>
    /// Handles the realtime ranking. It rebuilds realtimeRankInfos from positional rows and shows
    /// the weight rank UI.
    /// </summary>
    private void Recv_RealtimeRank(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        EndBlock();

        List<object> data = ToList(args, true);

        int result = ToInt32(data[0]);
        if (!IsResultSuccess(result, string.Empty))
        {
            // The local debug code shows an extra message after any table message from
            // IsResultSuccess.
            if (result == NetResultCode.R_0__LOCAL_DEBUG)
            {
                UIManager.Verify(Tm.Text("NET_CANT_USE_NOW"));
            }
            return;
        }

        // The list is cleared first, so the UI only ever sees the latest reply.
        AccountInfo.realtimeRankInfos.Clear();
        List<object> ranks = data[1] as List<object>;
        for (int i = 0; i < ranks.Count; ++i)
        {
            // Row layout: uniqueID, nickname, weight, char table index, kill count. The two
            // strings are direct casts and must be JSON strings.
            List<object> rank = ranks[i] as List<object>;
            WeightRankInfo info = new WeightRankInfo();
            info.uniqueID = (string)rank[0];
            info.nickname = (string)rank[1];
            info.weight = ToInt64(rank[2]);
            info.charTableIndex = ToInt32(rank[3]);
            info.killCount = ToInt32(rank[4]);

            AccountInfo.realtimeRankInfos.Add(info);
        }

        TSingleton<UIManager>.Instance.weightRank.Show();
    }

    /// <summary>
    /// Handles the weekly ranking. Its rows are objects with named keys, unlike the positional rows
    /// of the realtime ranking.
    /// </summary>
    private void Recv_WeekRank(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        EndBlock();

        List<object> data = ToList(args, true);

        int result = ToInt32(data[0]);
        if (!IsResultSuccess(result, string.Empty))
        {
            if (result == NetResultCode.R_0__LOCAL_DEBUG)
            {
                UIManager.Verify(Tm.Text("NET_CANT_USE_NOW"));
            }
            return;
        }

        AccountInfo.weekRankInfos.Clear();
        List<object> ranks = data[1] as List<object>;
        for (int i = 0; i < ranks.Count; ++i)
        {
            // Each row must have the _id, nickname, weightStack and killCount keys, or the lookup
            // throws KeyNotFoundException.
            Dictionary<string, object> rank = ranks[i] as Dictionary<string, object>;
            WeightRankInfo info = new WeightRankInfo();
            info.uniqueID = (string)rank["_id"];
            info.nickname = (string)rank["nickname"];
            info.weight = ToInt64(rank["weightStack"]);
            info.killCount = ToInt32(rank["killCount"]);
            AccountInfo.weekRankInfos.Add(info);
        }

        TSingleton<UIManager>.Instance.rankings.Show();
    }
    
    /// <summary>
    /// Handles a ranking state change. A Reset state restores the default weight, clears the week's
    /// progress and sends the player back to the station.
    /// </summary>
    private void Recv_RankingState(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        List<object> data = ToList(args, true);

        AccountInfo.rankingState = (RankingState)ToInt32(data[0]);
        if (AccountInfo.rankingState == RankingState.Reset)
        {
            AccountInfo.hasLeagueUp = false;
            AccountInfo.hasLeagueUpDirection = false;
            AccountInfo.dead = false;

            // weightWeek starts equal to the default weight, and weightStack starts at 0.
            AccountInfo.pawnInfo.weight = AccountInfo.GetDefaultWeight();
            AccountInfo.pawnInfo.weightWeek = AccountInfo.pawnInfo.weight;
            AccountInfo.pawnInfo.weightStack = 0;

            // gotoStation and rankWeekReset are set for the UI that shows the reset.
            AccountInfo.gotoStation = true;
            AccountInfo.rankWeekReset = true;
            // A living player plays the ResetRanking state. Otherwise the client goes to the lobby
            // scene directly when the station is visible, or asks the server to go to the station.
            if (TSingleton<PawnManager>.Instance.player != null && !TSingleton<PawnManager>.Instance.player.IsDead())
            {
                TSingleton<PawnManager>.Instance.player.SetCurrentState(PawnFsmState.ResetRanking);
            }
            else
            {
                // 스테이션을 안보고 있는 경우
                if (TSingleton<UIManager>.Instance.station.IsVisible())
                {
                    TMnSingleton<SceneManager>.Instance.SetNextScene(typeof(SceneLobby), "lobby");
                }
                else
                {
                    Send_GotoStation();
                }
            }
        }
    }

    /// <summary>
    /// Handles the revenge list. It rebuilds revengeInfos from positional rows, sorts them newest
    /// first and shows the record UI.
    /// </summary>
    private void Recv_RevengeList(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        EndBlock();

        List<object> root = ToList(args, true);

        int result = ToInt32(root[0]);
        if (!IsResultSuccess(result, string.Empty))
        {
            return;
        }

        AccountInfo.revengeInfos.Clear();
        List<object> revengeList = root[1] as List<object>;
        for (int i = 0; i < revengeList.Count; ++i)
        {
            List<object> revenge = revengeList[i] as List<object>;
            RevengeInfo info = new RevengeInfo();
            info.uniqueID = (string)revenge[0];
            info.nickname = (string)revenge[1];
            info.date = ToDateTime(revenge[2]);
            info.league = ToInt32(revenge[3]);
            info.logout = ToBoolean(revenge[4]);

            AccountInfo.revengeInfos.Add(info);
        }

        // 최근 발생한 순서로 정렬
        AccountInfo.revengeInfos.Sort((RevengeInfo a, RevengeInfo b) => {
            // Comparing b with a sorts descending, so the latest date comes first.
            return System.DateTime.Compare(b.date, a.date);
        });

        TSingleton<UIManager>.Instance.record.Show();
    }

    /// <summary>
    /// Handles the mail list. It builds each MailInfo from a keyed object, with optional fields and
    /// rewards, sorts the mails newest first and refreshes the mail tab.
    /// </summary>
    private void Recv_MailList(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        EndBlock();

        List<object> root = ToList(args, true);

        int result = ToInt32(root[0]);
        if (!IsResultSuccess(result, string.Empty))
        {
            return;
        }

        AccountInfo.mailInfos.Clear();
        List<object> mails = root[1] as List<object>;
        for (int i = 0; i < mails.Count; ++i)
        {
            Dictionary<string, object> mail = mails[i] as Dictionary<string, object>;
            MailInfo info = new MailInfo();
            info.key = ToString(mail["key"]);
            info.mailType = (MailType)ToInt32(mail["type"]);
            // The date is parsed with Convert.ToDateTime, so it is a date string and not epoch
            // milliseconds.
            info.date = System.Convert.ToDateTime(mail["date"]);

            // read, got, gold and fish are optional. A missing key keeps the MailInfo default.
            if (mail.ContainsKey("read"))
            {
                info.read = ToBoolean(mail["read"]);
            }

            if (mail.ContainsKey("got"))
            {
                info.got = ToBoolean(mail["got"]);
            }

            if (mail.ContainsKey("gold"))
            {
                info.gold = ToInt32(mail["gold"]);
            }

            if (mail.ContainsKey("fish"))
            {
                info.fish = ToInt32(mail["fish"]);
            }

            if (info.mailType == MailType.WeekRank)
            {
                if (mail.ContainsKey("rank"))
                {
                    info.rank = ToInt32(mail["rank"]);
                }
            }
            else if (info.mailType == MailType.Message)
            {
                if (mail.ContainsKey("title"))
                {
                    info.title = ToString(mail["title"]);
                }

                if (mail.ContainsKey("content"))
                {
                    info.content = ToString(mail["content"]);
                }
            }

            // A msgIndex in the mail takes priority. Without one, a WeekRank mail takes the
            // message index from its week ranking table entry, and any other mail uses 0.
            int msgIndex = 0;
            if (mail.ContainsKey("msgIndex")) // 새로운 방식
            {
                msgIndex = ToInt32(mail["msgIndex"]);
            }
            else if (info.mailType == MailType.WeekRank) // 구 버전 호환
            {
                TableWeekRanking tblWeekRanking = TableManager.GetTableWeekRanking(info.rank);
                msgIndex = tblWeekRanking.MsgIndex;
            }

            // Title and content are set from the table for msgIndex after the per-type fields are
            // read, so the table text is what remains.
            info.title = TableManager.GetMailTitle(msgIndex);
            info.content = TableManager.GetMailContent(msgIndex);

            // 새로운 방식
            if (mail.ContainsKey("rewards"))
            {
                List<object> rewards = mail["rewards"] as List<object>;
                for (int r = 0; r < rewards.Count; ++r)
                {
                    Dictionary<string, object> reward = rewards[r] as Dictionary<string, object>;
                    // Rewards without an rt key are skipped. Item rewards are kept only when a
                    // count is present.
                    if (!reward.ContainsKey("rt"))
                    {
                        // reward type이 없으면 오류
                        continue;
                    }

                    MailReward mailReward = new MailReward();
                    mailReward.type = (RewardType)ToInt32(reward["rt"]);
                    mailReward.value = ToInt32(reward["rv"]);
                    if (mailReward.type == RewardType.Item)
                    {
                        if (reward.ContainsKey("rc")) // rc = Reward Count
                        {
                            mailReward.count = ToInt32(reward["rc"]);
                        }
                        else
                        {
                            continue;
                        }
                    }

                    info.rewards.Add(mailReward);
                }
            }

            AccountInfo.mailInfos.Add(info);
        }

        // 최근에 발생한 순서로 정렬
        AccountInfo.mailInfos.Sort((MailInfo a, MailInfo b) => {
            // Comparing b with a puts the newest mail first.
            return System.DateTime.Compare(b.date, a.date);
        });

        UIManager.RefreshRecordUI(UIRecord.RecordTabType.Mail);
    }

    /// <summary>
    /// Handles taking a mail's attachments. It applies items, gold, a fish and stat points, marks
    /// the mail as taken, and shows the fish reward screen when a fish or egg came with it.
    /// </summary>
    private void Recv_MailGetItem(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        EndBlock();

        List<object> data = ToList(args, true);
        int result = ToInt32(data[0]);
        if (!IsResultSuccess(result, string.Empty))
        {
            return;
        }

        // Layout: result, mail key, new gold total, gold gained, stat gained, fish index, egg
        // index, items object mapping item id strings to counts.
        string key = ToString(data[1]);
        int gold = ToInt32(data[2]);
        int getGold = ToInt32(data[3]);
        int getStat = ToInt32(data[4]);
        int getFish = ToInt32(data[5]);
        int getEgg = ToInt32(data[6]);
        Dictionary<string, object> items = data[7] as Dictionary<string, object>;
        // Item keys are JSON strings, so ToInt32 parses them, for example "7" becomes 7.
        if (items != null && items.Count > 0)
        {
            foreach (var pair in items)
            {
                int id = ToInt32(pair.Key);
                int count = ToInt32(pair.Value);
                AccountInfo.IncItemCount(id, count);
            }
        }

        // Gold is set to the server's total, and the gained amount is used only for logging.
        AccountInfo.gold = gold;
        if (getGold > 0)
        {
            DCCoin.gain(Defines.logGoldGain_Mail, Defines.logCoinType, getGold, AccountInfo.gold);
        }
        if (getFish > 0)
        {
            AccountInfo.playerFishes.Add(getFish);
        }
        AccountInfo.IncStatPoint(getStat);

        MailInfo mail = AccountInfo.FindMail(key);
        if (mail != null)
        {
            mail.got = true;
        }

        TSingleton<UIManager>.Instance.mailDetail.Hide();

        // The egg takes priority over the fish for the reward screen. Only one screen is shown.
        if (getEgg > 0)
        {
            TableChar tblChar = TableManager.GetTableChar(getEgg);
            if (tblChar != null)
            {
                TSingleton<UIManager>.Instance.rewardFish.Show(tblChar);
            }
        }
        else if (getFish > 0)
        {
            TableChar tblChar = TableManager.GetTableChar(getFish);
            if (tblChar != null)
            {
                TSingleton<UIManager>.Instance.rewardFish.Show(tblChar);
            }
        }

        UIManager.RefreshRecordUI(UIRecord.RecordTabType.Mail);
        UIManager.RefreshStationUI();
    }

    /// <summary>
    /// Handles mail deletion. It removes the mail locally, closes the detail view if it is open and
    /// refreshes the record UI.
    /// </summary>
    private void Recv_MailDelete(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        EndBlock();

        List<object> data = ToList(args, true);

        int result = ToInt32(data[0]);
        if (!IsResultSuccess(result, string.Empty))
        {
            return;
        }

        string key = ToString(data[1]);
        AccountInfo.DeleteMail(key);

        if (TSingleton<UIManager>.Instance.mailDetail.IsVisible())
        {
            TSingleton<UIManager>.Instance.mailDetail.Hide();
        }

        UIManager.RefreshRecordUI();
    }

    /// <summary>
    /// Handles an invade request. Acceptance stores the target and the new game server address and
    /// reloads the lobby. Full maps and other failures show a message.
    /// </summary>
    private void Recv_Invade(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        EndBlock();

        List<object> data = ToList(args, true);

        int result = ToInt32(data[0]);
        // A plain success code does nothing here. Only the acceptance code moves the client.
        if (result == NetResultCode.R_1__PROCESS_SUCCESS)
        {
        }
        else if (result == NetResultCode.R_2150__OK_INVADE_ACCEPT)
        {
            // Layout for acceptance: result, invade type, target id, host, port. The host and
            // target are direct casts.
            AccountInfo.hasInvadeInfo = true;
            AccountInfo.invadeType = (BattleType)ToInt32(data[1]);
            AccountInfo.targetUniqueID = (string)data[2];
            gameServerHost = (string)data[3];
            gameServerPort = ToInt32(data[4]);

            // The game link is expected to close during the move, so the close is marked as
            // intended before the lobby scene loads.
            disconnectReservedGame = true;
            UIManager.Fade(FadeType.Out, 0.01f, null);
            TMnSingleton<SceneManager>.Instance.SetNextScene(typeof(SceneLobby), "lobby");
        }
        else if (result == NetResultCode.R_2102__NOT_ENOUGH_SPACE_OF_MAP)
        {
            UIManager.Verify(Tm.Text("NET_FAIL_MAP_FULL"));
        }
        else
        {
            // The return value is ignored. The call is made only to show the message for the code,
            // or NET_FAIL_INVADE_CANT_NOW.
            IsResultSuccess(result, "NET_FAIL_INVADE_CANT_NOW");
        }
    }

    /// <summary>
    /// Handles gold spent on a paid action. It sets the remaining gold and logs the amount under
    /// the key for the action kind.
    /// </summary>
    private void Recv_UseGold(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        EndBlock();

        List<object> data = ToList(args, true);

        int result = ToInt32(data[0]);
        if (result == NetResultCode.R_1__PROCESS_SUCCESS)
        {
            int usedGold = ToInt32(data[1]);
            int remain = ToInt32(data[2]);

            ChangeGoldKind changeGoldKind = (ChangeGoldKind)ToInt32(data[3]);
            AccountInfo.gold = remain;
            switch (changeGoldKind)
            {
            case ChangeGoldKind.InvadeRanker:
                DCCoin.lost(Defines.logGoldLost_InvadeRanker, Defines.logCoinType, usedGold, remain);
                break;

            case ChangeGoldKind.Revenge:
                DCCoin.lost(Defines.logGoldLost_Revenge, Defines.logCoinType, usedGold, remain);
                break;

            case ChangeGoldKind.FriendRanking:
                DCCoin.lost(Defines.logGoldLost_FriendRanking, Defines.logCoinType, usedGold, remain);
                break;
            }
        }
    }

    /// <summary>
    /// Handles an achievement update. It stores the new state and, on completion, gives the stat,
    /// gold or fish reward the server sends.
    /// </summary>
    private void Recv_Achieve(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        EndBlock();

        List<object> data = ToList(args, true);

        int result = ToInt32(data[0]);

        if (result == NetResultCode.R_1__PROCESS_SUCCESS)
        {
            int index = ToInt32(data[1]);
            AchieveState achieveState = (AchieveState)ToInt32(data[2]);
            // Index 0 or below and indexes with no table entry are ignored, though the block is
            // already cleared.
            if (index <= 0)
            {
                return;
            }

            TableAchieve tblAchieve = TableManager.GetTableAchieve(index);
            if (tblAchieve == null)
            {
                return;
            }

            // The achievement is stored in its table group, which must already exist in
            // AccountInfo.achieves, then the derived states are recalculated.
            AccountInfo.achieves[tblAchieve.Group].Set(index, achieveState);
            AccountInfo.RefreshAchieveState();

            if (achieveState == AchieveState.completed)
            {

                // Layout after index and state: reward type, value, second value, extra stat.
                RewardType rewardType = (RewardType)ToInt32(data[3]);
                int rewardValue = ToInt32(data[4]);
                int rewardValue2 = ToInt32(data[5]);
                int extraStat = ToInt32(data[6]);

                if (rewardType == RewardType.Stat)
                {
                    AccountInfo.IncStatPoint(rewardValue);
                }
                else if (rewardType == RewardType.Gold)
                {
                    AccountInfo.IncGold(rewardValue);
                    DCCoin.gain(Defines.logGoldGain_Quest, Defines.logCoinType, rewardValue, AccountInfo.gold);
                }
                else if (rewardType == RewardType.Fish)
                {
                    // Both fish values above 0 are added to the collection, and the second also
                    // becomes the fish set by the achievement.
                    if (rewardValue > 0)
                    {
                        AccountInfo.playerFishes.Add(rewardValue);
                    }
                    if (rewardValue2 > 0)
                    {
                        AccountInfo.setFishIndexByAchieve = rewardValue2;
                        AccountInfo.playerFishes.Add(rewardValue2);
                    }
                    // The reward screen shows the second fish when there is one. Without it, extra
                    // stat points are added, and only when there are none is the first fish shown.
                    if (rewardValue2 > 0)
                    {
                        TableChar tblChar = TableManager.GetTableChar(rewardValue2);
                        TSingleton<UIManager>.Instance.rewardFish.Show(tblChar);
                    }
                    else if (extraStat > 0)
                    {
                        AccountInfo.pawnInfo.statTotal += extraStat;
                        AccountInfo.pawnInfo.statLeftPoint += extraStat;
                    }
                    else
                    {
                        TableChar tblChar = TableManager.GetTableChar(rewardValue);
                        if (tblChar != null)
                        {
                            TSingleton<UIManager>.Instance.rewardFish.Show(tblChar);
                        }
                    }
                }
            }

            // The achievement UI is hidden after any successful update, completed or not.
            TSingleton<UIManager>.Instance.achieve.Hide();
        }
    }

    /// <summary>
    /// Handles attendance. It stores the count, gold, reward, period and the full reward list, and
    /// marks an attendance reward as pending.
    /// </summary>
    private void Recv_Attendance(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        List<object> data = ToList(args, true);

        int result = ToInt32(data[0]);
        if (result == NetResultCode.R_1__PROCESS_SUCCESS)
        {
            AccountInfo.attendanceCount = ToInt32(data[1]);
            AccountInfo.gold = ToInt32(data[2]);
            AccountInfo.attendanceReward = ToInt32(data[3]);
            AccountInfo.attendanceBegin = ToDateTime(data[4]);
            AccountInfo.attendanceEnd = ToDateTime(data[5]);

            List<object> list = data[6] as List<object>;
            // The reward list is replaced with a new list each time, not appended to.
            AccountInfo.attendanceRewards = new List<int>();
            for (int i = 0; i < list.Count; ++i)
            {
                AccountInfo.attendanceRewards.Add(ToInt32(list[i]));
            }

            AccountInfo.hasAttendanceReward = true;

            if (AccountInfo.attendanceReward > 0)
            {
                DCCoin.gain(Defines.logGoldGain_Attendance, Defines.logCoinType, AccountInfo.attendanceReward, AccountInfo.gold);
            }

            DCAccount.addTag(Defines.logAttendanceCount, AccountInfo.attendanceCount.ToString());
        }
    }

    /// <summary>
    /// Handles the active special events. It replaces the list with one entry per index, with that
    /// index's table row attached.
    /// </summary>
    private void Recv_SpecialEvents(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        List<object> data = ToList(args, true);

        List<object> eventIndexs = data[0] as List<object>;
        AccountInfo.specialEvents = new List<SpecialEventInfo>();
        for (int i = 0; i < eventIndexs.Count; ++i)
        {
            SpecialEventInfo info = new SpecialEventInfo();
            info.index = ToInt32(eventIndexs[i]);
            info.tblSpecialEvent = TableManager.GetTableSpecialEvent(info.index);
            AccountInfo.specialEvents.Add(info);
        }
    }

    /// <summary>
    /// Handles an in-app purchase result. Success applies gold and stats and records the product.
    /// Success and three product errors delete the stored receipt, and any other failure keeps it
    /// to be sent again at login.
    /// </summary>
    private void Recv_MarketBuy(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        EndBlock();

        List<object> data = ToList(args, true);

        int result = ToInt32(data[0]);
        // The receipt is read only when the reply has more than one element. It is the key
        // RemoveBuyInfo uses.
        string originalJson = (data.Count > 1) ? ToString(data[1]) : string.Empty;
        if (result == NetResultCode.R_1__PROCESS_SUCCESS)
        {
            int gold = ToInt32(data[2]);
            // Gold is brought to the server value through IncGold with the difference. A local 100
            // and a server 600 gives IncGold(500).
            if (gold != AccountInfo.gold)
            {
                AccountInfo.IncGold(gold - AccountInfo.gold);
            }
            AccountInfo.pawnInfo.statTotal = ToInt32(data[3]);
            AccountInfo.pawnInfo.statLeftPoint = ToInt32(data[4]);
            AccountInfo.hasFirstBuy = ToBoolean(data[5]);
            string productID = ToString(data[6]);

            AccountInfo.lifeTimeItems.Add(productID);

            // Once the server has accepted the purchase, the stored copy is removed, so Recv_Login
            // will not send it again.
            LocalInfo.RemoveBuyInfo(originalJson);

            if (TSingleton<UIManager>.Instance.store.IsVisible())
            {
                UIStore uiStore = TSingleton<UIManager>.Instance.store.GetComponent<UIStore>();
                uiStore.RefreshUI();
            }
        }
        else if (result == NetResultCode.R_3407__CANT_USE_AGAIN)
        {
            UIManager.Verify("T_UI_STORE_CAN_BUY_ONCE");
        }
        else if (result == NetResultCode.R_3400__NOT_FOUND_EXNAPP_PRODUCT
        || result == NetResultCode.R_3401__FAIL_PURCHASES_PRODUCT
        || result == NetResultCode.R_3402__CANT_PURCHASES_PRODUCT)
        {
            // These errors mean the receipt cannot be redeemed, so it is dropped instead of being
            // sent again.
            LocalInfo.RemoveBuyInfo(originalJson);
        }
    }

    /// <summary>
    /// Sets the gold total only on success. Failures are ignored.
    /// </summary>
    private void Recv_ChargePoint(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        List<object> data = ToList(args, true);

        int result = ToInt32(data[0]);
        if (result == NetResultCode.R_1__PROCESS_SUCCESS)
        {
            AccountInfo.gold = ToInt32(data[1]);
        }
    }

    /// <summary>
    /// Handles a friend invite. It stores the invite count, gold and the invite date for that uuid,
    /// then refreshes the invite UI.
    /// </summary>
    private void Recv_KakaoFriendInvite(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        EndBlock();

        List<object> data = ToList(args, true);

        int result = ToInt32(data[0]);
        if (result == NetResultCode.R_1__PROCESS_SUCCESS)
        {
            AccountInfo.kakaoFriendInviteCount = ToInt32(data[1]);
            string uuid = ToString(data[2]);
            System.DateTime date = ToDateTime(data[3]);
            AccountInfo.gold = ToInt32(data[4]);

            // The key is checked before adding, because Dictionary.Add throws on a duplicate key.
            // Inviting the same uuid again replaces its date.
            if (AccountInfo.kakaoFriendInvites.ContainsKey(uuid))
            {
                AccountInfo.kakaoFriendInvites[uuid] = date;
            }
            else
            {
                AccountInfo.kakaoFriendInvites.Add(uuid, date);
            }

            UIFriendInvite uiFriendInvite = TSingleton<UIManager>.Instance.friendInvite.GetComponent<UIFriendInvite>();
            if (uiFriendInvite != null)
            {
                uiFriendInvite.RefreshUI();
            }
        }
    }

    /// <summary>
    /// Handles the friend ranking list. It rebuilds friendRankings from server rows joined with the
    /// locally held friend info, adds the local user, sorts, and refreshes the ranking UI if it was
    /// asked for.
    /// </summary>
    private void Recv_KakaoFriendRankingList(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        List<object> data = ToList(args, true);

        int result = ToInt32(data[0]);
        if (result == NetResultCode.R_1__PROCESS_SUCCESS)
        {
            // The list is cleared on success even when the rows are null, so the result can be an
            // empty ranking.
            AccountInfo.friendRankings.Clear();
            List<object> rankings = data[1] as List<object>;

            if (rankings != null)
            {
                for (int i = 0; i < rankings.Count; ++i)
                {
                    Dictionary<string, object> rankingRow = rankings[i] as Dictionary<string, object>;
                    FriendRankingInfo info = new FriendRankingInfo();
                    info.uniqueID = ToString(rankingRow["id"]);
                    info.nickname = ToString(rankingRow["nick"]);
                    string kakaoID = ToString(rankingRow["kakaoID"]);
                    info.weight = ToInt64(rankingRow["weight"]);
                    info.weightStack = ToInt64(rankingRow["weightStack"]);
                    info.charTableIndex = ToInt32(rankingRow["fish"]);
                    info.login = ToBoolean(rankingRow["login"]);

                    // Each row's ID must be a key of friendRankingsTmp, or the indexer throws
                    // KeyNotFoundException.
                    info.friendInfo = AccountInfo.friendRankingsTmp[kakaoID];

                    AccountInfo.friendRankings.Add(info);
                }

                // The local user is added as a row built from AccountInfo, with login false, so
                // the player ranks among their friends.
                FriendRankingInfo myInfo = new FriendRankingInfo();
                myInfo.friendInfo = new FriendInfo();
                myInfo.friendInfo.id = AccountInfo.uid;
                myInfo.friendInfo.nickname = AccountInfo.tmpKakaoNickname;
                myInfo.friendInfo.thumbnailImage = AccountInfo.tmpKakaoThumbnailImage;
                myInfo.friendInfo.talkOs = "android";
                myInfo.uniqueID = AccountInfo.uniqueID;
                myInfo.nickname = AccountInfo.nickname;
                myInfo.weightStack = AccountInfo.pawnInfo.weightStack;
                myInfo.charTableIndex = AccountInfo.pawnInfo.tableIndex;
                myInfo.login = false;

                AccountInfo.friendRankings.Add(myInfo);
            }

            // Sorting comes before GetCurrentFriendRanking, which finds the player's position in
            // the sorted list.
            AccountInfo.SortFriendRanking();
            AccountInfo.playerFriendRanking = AccountInfo.GetCurrentFriendRanking();

            if (AccountInfo.showFriendRankingUI)
            {
                if (TSingleton<UIManager>.Instance.rankings.IsVisible())
                {
                    UIRankings uiRankings = TSingleton<UIManager>.Instance.rankings.GetComponent<UIRankings>();
                    if (uiRankings != null)
                    {
                        uiRankings.RefreshUI(UIRankings.RankingTabType.Friend);
                    }
                }
            }
        }

        // Both flags are cleared for success and failure alike, so the next request starts clean.
        AccountInfo.showFriendRankingUI = false;
        AccountInfo.isLoadingFriendRanking = false;
    }

    /// <summary>
    /// Handles a boast reward. It shows a success or failure message, marks the boasted friend,
    /// refreshes the death reward UI and clears the pending boast target.
    /// </summary>
    private void Recv_KakaoBoast(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        EndBlock();

        List<object> data = ToList(args, true);

        int result = ToInt32(data[0]);
        if (result == NetResultCode.R_1__PROCESS_SUCCESS)
        {
            string uniqueID = ToString(data[1]);
            AccountInfo.gold = ToInt32(data[2]);
            int boastReward = ToInt32(data[3]);

            string message = string.Format(Tm.Text("T_UI_REWARD_BOAST_SUCCESS"), boastReward);
            UIManager.Verify(message);
        }
        else
        {
            UIManager.Verify(Tm.Text("T_UI_REWARD_BOAST_SERVER_FAIL"));
        }

        // The friend is found through requestBoastUniqueID, which was set before the request. It
        // is marked as boasted even when the server failed.
        FriendRankingInfo ranking = AccountInfo.friendRankings.Find((item) => {
            return (item.uniqueID == AccountInfo.requestBoastUniqueID);
        });
        if (ranking != null)
        {
            ranking.boast = true;
        }

        UIRewardDead uiRewardDead = TSingleton<UIManager>.Instance.rewardDead.GetComponent<UIRewardDead>();
        uiRewardDead.RefreshUI();

        // Cleared last, because the search above reads it.
        AccountInfo.requestBoastUniqueID = string.Empty;
    }

    /// <summary>
    /// Handles an event code. Success adds the fish, shows the egg or the fish on the reward screen
    /// and logs gold. Known failure codes show specific messages.
    /// </summary>
    private void Recv_EventCode(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        EndBlock();

        List<object> data = ToList(args, true);

        int result = ToInt32(data[0]);
        if (result == NetResultCode.R_1__PROCESS_SUCCESS)
        {
            CouponType couponType = (CouponType)ToInt32(data[1]);
            int fishIndex = ToInt32(data[2]);
            AccountInfo.gold = ToInt32(data[3]);
            int usedGold = ToInt32(data[4]);
            int eggIndex = ToInt32(data[5]);

            AccountInfo.playerFishes.Add(fishIndex);
            AccountInfo.gotEventReward = true;

            if (TSingleton<UIManager>.Instance.settings.IsVisible())
            {
                UISettings uiSettings = TSingleton<UIManager>.Instance.settings.GetComponent<UISettings>();
                if (uiSettings != null)
                {
                    uiSettings.RefreshUI();
                }
            }

            // The egg takes priority on the reward screen. Otherwise the fish received is shown.
            if (eggIndex > 0)
            {
                TableChar tblChar = TableManager.GetTableChar(eggIndex);
                TSingleton<UIManager>.Instance.rewardFish.Show(tblChar);
            }
            else
            {
                TableChar tblChar = TableManager.GetTableChar(fishIndex);
                TSingleton<UIManager>.Instance.rewardFish.Show(tblChar);
            }

            DCCoin.gain(Defines.logGoldGain_EventCode, Defines.logCoinType, usedGold, AccountInfo.gold);
        }
        else if (result == NetResultCode.R_3450__ALREADY_GET_EVENT)
        {
            UIManager.Verify(Tm.Text("T_UI_SETTINGS_EVENT_ALREADY_GOT"));
        }
        else if (result == NetResultCode.R_3451__NOT_USED_CODE_OR_NOTHING)
        {
            UIManager.Verify(Tm.Text("T_UI_SETTINGS_EVENT_USED_OR_NOTHING"));
        }
        else
        {
            UIManager.Verify(Tm.Text("T_UI_SETTINGS_EVENT_ERROR"));
        }
    }

    /// <summary>
    /// Handles an operator notice: text, replay count and duration go to UIManager.ShowGMNotice.
    /// </summary>
    private void Recv_GMNotice(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        List<object> data = ToList(args, true);

        string notice = ToString(data[0]);
        int replayCount = ToInt32(data[1]);
        float duration = ToSingle(data[2]);

        GMNoticeInfo info = new GMNoticeInfo();
        info.notice = notice;
        info.replayCount = replayCount;
        info.duration = duration;

        UIManager.ShowGMNotice(info);
    }

    /// <summary>
    /// Handles the game notice. It is stored only when the reply has at least two elements and both
    /// title and contents are non-empty.
    /// </summary>
    private void Recv_GameNotice(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        List<object> data = ToList(args, true);
        GameNoticeInfo info = new GameNoticeInfo();
        if ( data != null && data.Count > 1)
        {
            info.title = ToString(data[0]);
            info.contents = ToString(data[1]);
            // A notice with an empty part leaves any earlier notice in place.
            if ( info.title.Length > 0 && info.contents.Length > 0 )
            {
                AccountInfo.gameNoticeInfo = info;
            }
            
        }
    }

    /// <summary>
    /// Handles gold for a bite on the map. The amount is at element 1, and the gold effect plays
    /// even for 0.
    /// </summary>
    private void Recv_RewardBiteInMap(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        List<object> data = ToList(args, true);

        int reward = ToInt32(data[1]);

        AccountInfo.IncGold(reward);

        if (TSingleton<PawnManager>.Instance.player != null)
        {
            EffectManager.PlayGetBiteGold(TSingleton<PawnManager>.Instance.player);
        }

        // Only positive rewards are logged.
        if (reward > 0)
        {
            DCCoin.gain(Defines.logGoldGain_Battle, Defines.logCoinType, reward, AccountInfo.gold);
        }
    }

    /// <summary>
    /// Handles the review state. The gold in element 1 is added to the current total, not set as
    /// the total.
    /// </summary>
    private void Recv_ReviewState(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        List<object> data = ToList(args, true);
        AccountInfo.reviewState = (ReviewState)ToInt32(data[0]);
        int newGold = ToInt32(data[1]);
        AccountInfo.IncGold(newGold);
    }

    /// <summary>
    /// Handles a weight change for one pawn. Only the delta is applied, and the weight effect plays
    /// only for the local pawn when it gains.
    /// </summary>
    private void Recv_IncWeight(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        List<object> data = ToList(args, true);
        long deltaWeight = ToInt64(data[0]);
        long realWeight = ToInt64(data[1]);

        string uniqueID = ToString(data[2]);

        Pawn pawn = TSingleton<PawnManager>.Instance.FindByServerID(uniqueID);
        if (pawn == null)
        {
            return;
        }

        pawn.IncWeight(deltaWeight);

        if (pawn.mine && deltaWeight > 0) 
        {
            EffectManager.PlayGetWeight(pawn);
        }
    }

    /// <summary>
    /// Handles a full guild refresh. It loads the player's guild and the guild list, then opens the
    /// list tab when there is no gid and the talk tab when there is.
    /// </summary>
    private void Recv_RefreshGuild(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        EndBlock();

        List<object> data = ToList(args, true);

        int result = ToInt32(data[0]);
        if (!IsResultSuccess(result, string.Empty))
        {
            return;
        }

        Dictionary<string, object> guildInfo = data[1] as Dictionary<string, object>;
        List<object> guildList = data[2] as List<object>;

        // The guild info must be loaded first, because LoadGuildList uses its gid to add the
        // player's own guild.
        LoadGuildInfo(guildInfo);
        LoadGuildList(guildList);
        if (string.IsNullOrEmpty(AccountInfo.guildInfo.gid))
        {
            UIManager.RefreshGuildUI(UIGuild.TabType.List);
        }
        else
        {
            UIManager.RefreshGuildUI(UIGuild.TabType.Talk);
        }
    }

    /// <summary>
    /// Handles pushed guild info. This reply has no result code, so the guild object is element 0.
    /// </summary>
    private void Recv_GuildInfo(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        // 5. 길드 정보 요청
        // Front -> Node.js : 길드 정보 (멤버 정보 포함)
        // { guildInfo : { gid : 길드 아이디, name : 길드 이름, notice : 길드 공지, members : 길드 인원 : [{ uid : uniqueID, nick : 닉네임, auth : 인증 }, ], reserved : 가입 신청 인원 : [{ uid : uniqueID, nick : 닉네임 }, ] } }

        List<object> data = ToList(args, true);

        Dictionary<string, object> guildInfo = data[0] as Dictionary<string, object>;
        LoadGuildInfo(guildInfo);
        UIManager.RefreshGuildUI();
    }

    /// <summary>
    /// Handles guild creation. It loads the new guild, sets gold and logs the fixed creation price.
    /// </summary>
    private void Recv_CreateGuild(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        EndBlock();

        List<object> data = ToList(args, true);

        int result = ToInt32(data[0]);
        if (!IsResultSuccess(result, string.Empty))
        {
            return;
        }

        Dictionary<string, object> guildInfo = data[1] as Dictionary<string, object>;
        LoadGuildInfo(guildInfo);
        AccountInfo.gold = ToInt32(data[2]);

        // The price logged is GlobalData.GUILD_CREATE_PRICE and not a server value, so the two
        // must be kept equal by hand.
        DCCoin.lost(Defines.logGoldLost_Guild, Defines.logCoinType, GlobalData.GUILD_CREATE_PRICE, AccountInfo.gold);
        UIManager.RefreshGuildUI(UIGuild.TabType.Member);
    }

    /// <summary>
    /// Handles joining a guild. It loads the guild and opens the talk tab.
    /// </summary>
    private void Recv_JoinGuild(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        EndBlock();

        List<object> data = ToList(args, true);

        int result = ToInt32(data[0]);
        if (!IsResultSuccess(result, string.Empty))
        {
            return;
        }

        Dictionary<string, object> guildInfo = data[1] as Dictionary<string, object>;
        LoadGuildInfo(guildInfo);

        UIManager.RefreshGuildUI(UIGuild.TabType.Talk);
    }

    /// <summary>
    /// Handles leaving a guild. It clears the guild and chat locally, shows the list tab and asks
    /// for a fresh list.
    /// </summary>
    private void Recv_LeaveGuild(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        EndBlock();

        List<object> data = ToList(args, true);

        int result = ToInt32(data[0]);
        if (!IsResultSuccess(result, string.Empty))
        {
            return;
        }

        AccountInfo.guildInfo.Reset();
        AccountInfo.guildChat.Reset();
        UIManager.RefreshGuildUI(UIGuild.TabType.List);
        // This send is not blocked by Recv_LeaveGuild itself, because EndBlock already ran at the
        // start of the handler.
        Send_GuildList();
    }

    /// <summary>
    /// Handles a ban. The member is removed locally, and when the banned member is the player the
    /// guild info is requested again.
    /// </summary>
    private void Recv_BanGuild(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        EndBlock();

        List<object> data = ToList(args, true);

        int result = ToInt32(data[0]);
        if (!IsResultSuccess(result, string.Empty))
        {
            return;
        }

        string uniqueID = ToString(data[1]);

        AccountInfo.guildInfo.RemoveMember(uniqueID);
        if (uniqueID.Equals(AccountInfo.uniqueID))
        {
            Send_GuildInfo();
        }

        UIManager.RefreshGuildUI();
    }

    /// <summary>
    /// Handles a join request. The guild id is stored as rgid until the request is withdrawn or
    /// handled.
    /// </summary>
    private void Recv_AddReservedGuild(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        EndBlock();

        List<object> data = ToList(args, true);

        int result = ToInt32(data[0]);
        if (!IsResultSuccess(result, string.Empty))
        {
            return;
        }

        string guildID = ToString(data[1]);

        AccountInfo.guildInfo.rgid = guildID;

        UIManager.RefreshGuildUI(UIGuild.TabType.List);
    }

    /// <summary>
    /// Handles a withdrawn join request by clearing rgid.
    /// </summary>
    private void Recv_RemoveReservedGuild(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        EndBlock();

        List<object> data = ToList(args, true);

        int result = ToInt32(data[0]);
        if (!IsResultSuccess(result, string.Empty))
        {
            return;
        }

        AccountInfo.guildInfo.rgid = string.Empty;

        UIManager.RefreshGuildUI(UIGuild.TabType.List);
    }

    /// <summary>
    /// Handles the leader's decision on a join request. It clears rgid and asks for fresh guild
    /// info instead of changing the member list locally.
    /// </summary>
    private void Recv_ProcessReservedGuild(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        EndBlock();

        List<object> data = ToList(args, true);

        int result = ToInt32(data[0]);
        if (!IsResultSuccess(result, string.Empty))
        {
            return;
        }

        AccountInfo.guildInfo.rgid = string.Empty;

        // 목록을 받는다.
        Send_GuildInfo();
    }

    /// <summary>
    /// Handles the guild list. It has no result code, so the list is element 0.
    /// </summary>
    private void Recv_GuildList(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        EndBlock();

        List<object> data = ToList(args, true);

        List<object> guildList = data[0] as List<object>;
        LoadGuildList(guildList);
        UIManager.RefreshGuildUI();
    }

    /// <summary>
    /// Handles an authority change. The member list is not updated locally, only requested again.
    /// </summary>
    private void Recv_ChangeGuildAuth(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        EndBlock();

        List<object> data = ToList(args, true);

        int result = ToInt32(data[0]);
        if (!IsResultSuccess(result, string.Empty))
        {
            return;
        }

        Send_GuildInfo();
    }

    /// <summary>
    /// Handles a guild ad. It stores the date as rd, sets gold, logs the fixed price and asks for a
    /// fresh list.
    /// </summary>
    private void Recv_AdvertiseGuild(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        EndBlock();

        List<object> data = ToList(args, true);

        int result = ToInt32(data[0]);
        if (!IsResultSuccess(result, string.Empty))
        {
            return;
        }

        AccountInfo.guildInfo.rd = System.Convert.ToDateTime(data[1]);
        AccountInfo.gold = ToInt32(data[2]);
        DCCoin.lost(Defines.logGoldLost_Guild, Defines.logCoinType, GlobalData.GUILD_ADVERTISE_PRICE, AccountInfo.gold);

        Send_GuildList();
    }

    /// <summary>
    /// Handles a guild rename. It stores the new name, sets gold and logs the fixed rename price.
    /// </summary>
    private void Recv_ChangeGuildName(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        EndBlock();

        List<object> data = ToList(args, true);

        int result = ToInt32(data[0]);
        if (!IsResultSuccess(result, string.Empty))
        {
            return;
        }

        AccountInfo.guildInfo.name = ToString(data[1]);
        AccountInfo.gold = ToInt32(data[2]);
        DCCoin.lost(Defines.logGoldLost_Guild, Defines.logCoinType, GlobalData.GUILD_CHANGENAME_PRICE, AccountInfo.gold);

        UIManager.RefreshGuildUI();
    }

    /// <summary>
    /// Handles a notice change. Only the notice text is stored.
    /// </summary>
    private void Recv_ChangeGuildNotice(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        EndBlock();

        List<object> data = ToList(args, true);

        int result = ToInt32(data[0]);
        if (!IsResultSuccess(result, string.Empty))
        {
            return;
        }

        AccountInfo.guildInfo.notice = ToString(data[1]);

        UIManager.RefreshGuildUI();
    }

    /// <summary>
    /// Handles an access change. It stores the new access on the guild and on that guild's entry in
    /// the cached list.
    /// </summary>
    private void Recv_ChangeGuildAccess(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        EndBlock();

        List<object> data = ToList(args, true);

        int result = ToInt32(data[0]);
        if (!IsResultSuccess(result, string.Empty))
        {
            return;
        }

        AccountInfo.guildInfo.access = (GuildAccessType)ToInt32(data[1]);
        // The search stops at the first entry whose id matches the player's gid. The list keeps at
        // most one entry per guild.
        for (int i = 0; i < AccountInfo.guildLists.Count; ++i)
        {
            if (!AccountInfo.guildLists[i].id.Equals(AccountInfo.guildInfo.gid))
            {
                continue;
            }

            AccountInfo.guildLists[i].access = AccountInfo.guildInfo.access;
            break;
        }

        UIManager.RefreshGuildUI();
    }

    /// <summary>
    /// Handles the guild chat history. The chat is cleared and every message is added again, so the
    /// history always matches the server.
    /// </summary>
    private void Recv_GuildChatData(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        List<object> data = ToList(args, true);

        // An empty reply leaves the existing chat unchanged.
        if (data.Count <= 0)
        {
            return;
        }

        AccountInfo.guildChat.Reset();

        List<object> guildChatData = data[0] as List<object>;
        Dictionary<string, object> info = null;
        for (int i = 0; i < guildChatData.Count; ++i)
        {
            info = guildChatData[i] as Dictionary<string, object>;
            PushGuildChat(info);
        }

        UIManager.RefreshGuildUI();
    }

    /// <summary>
    /// Handles one new chat message. It is appended to the guild chat, and both the guild UI and
    /// the main UI chat are refreshed.
    /// </summary>
    private void Recv_Chat(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        List<object> data = ToList(args, true);

        Dictionary<string, object> info = data[0] as Dictionary<string, object>;
        ChatInfo chatInfo = PushGuildChat(info);

        UIManager.RefreshGuildUI();

        UIGameMain gameMain = TSingleton<UIManager>.Instance.gameMain.GetComponent<UIGameMain>();
        if (gameMain != null)
        {
            gameMain.RefreshChat();
        }
    }

    private void Recv_CheckPing(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        System.TimeSpan ts = System.DateTime.Now - pingStartTime;
    }

    /// <summary>
    /// The packet being built. It is null between packets, BeginPacket creates it and EndPacket
    /// sends and clears it. Only one packet can be under construction at a time.
    /// </summary>
    private List<object> sendPacket;

    /// <summary>
    /// True while a blocking request waits for its reply. BeginPacket refuses every packet until a
    /// handler calls EndBlock.
    /// </summary>
    private bool block = false;

    /// <summary>
    /// Starts a new packet and returns false when it cannot. Every Send_ method returns without
    /// sending on false, so requests made while blocked are dropped, not queued.
    /// </summary>
    private bool BeginPacket()
    {
        if (block)
        {
            return false;
        }

        // A packet still under construction is never replaced. It is kept for the EndPacket that
        // started it.
        if (sendPacket != null)
        {
            // 에러 처리
            return false;
        }

        sendPacket = new List<object>();
        return true;
    }

    /// <summary>
    /// Appends any value for MiniJSON to serialize. Calls made when no packet is open are ignored.
    /// </summary>
    private void PushPacket(object obj)
    {
        if (sendPacket == null)
        {
            // 에러 처리
            return;
        }

        sendPacket.Add(obj);
    }

    private void PushPacket(Vector3 vec)
    {
        if (sendPacket == null)
        {
            // 에러 처리
            return;
        }

        // Only x and y go on the wire, as a two-element float array. The z value is dropped.
        float[] PositionData = new float[2] { vec.x, vec.y };
        sendPacket.Add(PositionData);
    }

    private void PushPacket(float data)
    {
        if (sendPacket == null)
        {
            // 에러 처리
            return;
        }

        sendPacket.Add(data);
    }

    /// <summary>
    /// Appends a time as ticks since 1 January 1970 UTC. A tick is 100 ns, so this unit is 10,000
    /// times finer than the milliseconds ToDateTime reads. For example, one second after the epoch
    /// is sent as 10,000,000.
    /// </summary>
    private void PushPacket(System.DateTime data)
    {
        if (sendPacket == null)
        {
            // 에러 처리
            return;
        }

        // Converting to UTC first makes a local time and its UTC form give the same number.
        System.DateTime universalTime = data.ToUniversalTime();
        sendPacket.Add(universalTime.Subtract(new System.DateTime(1970, 1, 1)).Ticks);
    }

    /// <summary>
    /// Sends the open packet as one JSON string on the game socket and clears the buffer. When
    /// block is true and the socket is connected, further packets are held back until EndBlock.
    /// </summary>
    private void EndPacket(string eventName, bool block = false, bool encrypt = true)
    {
        if (sendPacket != null)
        {
            string data = MiniJSON.Json.Serialize(sendPacket);
            // The buffer is cleared before sending, so a Send_ method called from inside Send
            // finds it free.
            sendPacket = null;

            // When encryption is on, the JSON is encrypted with the Defines key and IV, and ToList
            // on the receiving side undoes it. Move packets are sent unencrypted and read with
            // decode false.
            if (encrypt)
            {
                data = CryptoNet.encrypt(data, Defines.cipherKey, Defines.cipherIV);
            }

            Send(ServerType.Game, eventName, data);
        }
        else
        {
            // Without an open packet the event is emitted with no argument.
            Send(ServerType.Game, eventName);
        }
        
        // The block starts only if the link is open. A packet dropped by Send therefore leaves no
        // waiting indicator with no reply coming.
        if (block && IsConnected(ServerType.Game))
        {
            BeginBlock();
        }
    }

    /// <summary>
    /// Sets the block and shows the waiting indicator, which the reply handler's EndBlock hides.
    /// </summary>
    private void BeginBlock()
    {
        block = true;
        UIManager.ShowWating();
    }

    /// <summary>
    /// Clears the block and hides the waiting indicator. Reply handlers call it first so the user
    /// can act again even when the reply is a failure.
    /// </summary>
    private void EndBlock()
    {
        block = false;
        UIManager.HideWating();
    }

    // 유저 생성 요청
    public void Send_CreateUser(string nickname, int charTableIndex)
    {
        // Create-user sends are refused while another blocking request is pending.
        if (!BeginPacket())
        {
            return;
        }
        string deviceID = SystemInfo.deviceUniqueIdentifier;
        // Field order: login type, channel id, uid, nickname, char table index, device id. The
        // server reads these by position.
        PushPacket((int)Defines.loginType);
        PushPacket(AccountInfo.channelId);
        PushPacket(AccountInfo.uid);
        PushPacket(nickname);
        PushPacket(charTableIndex);
        PushPacket(deviceID);

        // Blocking, so the create button cannot send twice. Recv_CreateUser clears the block.
        EndPacket("create_user", true, true);
    }

    public void Send_UnlinkKakao()
    {
        if (!BeginPacket())
        {
            return;
        }
        
        // An empty, non-blocking packet: only the event name carries meaning.
        EndPacket("unlink_kakao", false, true);
    }

    // 로그인 요청 후 공격 대상들 정보 받아오기
    // invadeType과 targetUniqueID는 침공을 따라 왔을 때만 사용한다
    public void Send_Login(BattleType invadeType, string targetUniqueID)
    {
        // Login is refused while another blocking request is pending.
        if (!BeginPacket())
        {
            return;
        }

        // Field order: login type, channel id, uid, unique id, device id, invade type, target id.
        // The unique id is empty for a user never created.
        PushPacket((int)Defines.loginType);
        PushPacket(AccountInfo.channelId);
        PushPacket(AccountInfo.uid);
        PushPacket(AccountInfo.uniqueID);
        PushPacket(AccountInfo.deviceID);
        PushPacket((int)invadeType);
        PushPacket(targetUniqueID);

        // Blocking until Recv_Login, so no other blocking request can go out before the login
        // result.
        EndPacket("login", true, true);
    }

    // 한 대 때림
    public void Send_Bump(string defenderID, Vector3 position)
    {
        // Hits are never sent when MainFrame has flagged the client as a cheater.
        if (TMnSingleton<MainFrame>.Instance.cheater)
        {
            return;
        }

        if (!BeginPacket())
        {
            return;
        }

        PushPacket(true);    // 대상자 타입 true = server
        PushPacket(defenderID);    // 대상자 Unique
        // Position goes out as two floats, followed by the current server time in milliseconds.
        PushPacket(position);
        PushPacket(AccountInfo.ServerNowMilli);

        EndPacket("bump", false, true);
    }

    // 한 대 때림(대상자가 Wild)
    public void Send_Bump(int charTableIndex, Vector3 position)
    {
        if (TMnSingleton<MainFrame>.Instance.cheater)
        {
            return;
        }

        if (!BeginPacket())
        {
            return;
        }

        // false marks a client-side target, identified by its char table index instead of a server
        // id.
        PushPacket(false);       // 대상자 타입 false = client
        PushPacket(charTableIndex);   // 대상자 Unique
        PushPacket(position);
        PushPacket(AccountInfo.ServerNowMilli);

        EndPacket("bump", false, true);
    }

    /// <summary>
    /// Asks for a fish change. Recv_ChangeFish applies the result and reloads the map.
    /// </summary>
    public void Send_ChangeFish(int charTableIndex)
    {
        if (!BeginPacket())
        {
            return;
        }

        PushPacket(charTableIndex);

        EndPacket("change_fish", false, true);
    }

    /// <summary>
    /// Reports that the player finished joining the room, then uses every reserved item.
    /// </summary>
    public void Send_CompletedJoinRoom()
    {
        if (!BeginPacket())
        {
            return;
        }
        // Not blocking, so the item sends below are not refused by BeginPacket.
        EndPacket("completed_join_room");

        List<int> reservedItems = LocalInfo.reservedItems;
        for (int i = 0; i < reservedItems.Count; ++i)
        {
            // Zero entries are skipped. They are slots that do not go to Send_UseItem.
            if (reservedItems[i] == 0)
            {
                // 부활 아이템의 경우 여기 0으로 들어있으니 패스
                continue;
            }

            TMnSingleton<NetworkManager>.Instance.Send_UseItem(reservedItems[i]);
        }
    }

    // 이동 등록
    public void Send_Move()
    {
        // Movement is sent only while another pawn is present. An empty map sends nothing.
        if (!TSingleton<PawnManager>.Instance.HasOther())
        {
            return;
        }

        // 주의 : 이동할 때만 호출할 수 있도록 조심하자
        Pawn player = TSingleton<PawnManager>.Instance.player;

        if (player == null)
        {
            // 이런 일이 있으면 안됨
            return;
        }

        // Only server pawns have a target id worth sending. Any other target is sent as an empty
        // string.
        Pawn targetPawn = player.aiMove.GetTargetPawn();

        string targetUniqueID = string.Empty;
        if (targetPawn != null && targetPawn.serverObject == true)
        {
            targetUniqueID = targetPawn.serverID;
        } 

        if (!BeginPacket())
        {
            return;
        }

        // Field order: position, current speed, run speed, angle, turning speed, move destination,
        // target id, move state, server time. Recv_Move reads the same order.
        PushPacket(player.position);
        PushPacket(player.aiMove.curSpeed);
        PushPacket(player.aiMove.runSpeed);
        PushPacket(player.GetAngle());
        PushPacket(player.aiMove.curTurningSpeed);
        PushPacket(player.aiMove.moveDest);
        PushPacket(targetUniqueID);
        PushPacket((int)player.aiMove.moveState);
        PushPacket(AccountInfo.ServerNowMilli);

        // Sent unencrypted and non-blocking, so frequent moves never wait on replies. Recv_Move
        // reads them without decryption.
        EndPacket("move", false, false);
    }

    // 스탯 투자
    public void Send_UseStatPoint(StatType statType, int usePoint)
    {
        if (!BeginPacket())
        {
            return;
        }

        PushPacket((int)statType);
        PushPacket(usePoint);

        // Blocking until Recv_UseStatPoint, so the same stat cannot be sent again before the
        // points left are updated.
        EndPacket("use_stat_point", true, true);
    }

    // 스탯 초기화
    public void Send_ResetStatPoint()
    {
        if (!BeginPacket())
        {
            return;
        }
        // An empty blocking packet. Recv_ResetStatPoint clears the block.
        EndPacket("reset_stat_point", true, true);
    }

    // 자살
    public void Send_Suicide()
    {
        if (!BeginPacket())
        {
            return;
        }

        // An empty, non-blocking request.
        EndPacket("suicide", false, true);
    }

    // 부활 요청
    public void Send_Revival(RevivalType revivalType)
    {
        if (!BeginPacket())
        {
            return;
        }
        // The revival type decides which cost Recv_Revival logs.
        PushPacket((int)revivalType);

        EndPacket("revival", true, true);
    }

    // Linear 전직하는 방식 때문에 필요함
    public void Send_AutoRevival(AutoRevivalState state)
    {
        if (!BeginPacket())
        {
            return;
        }
        PushPacket((int)state);

        // Non-blocking, so a revival state change never waits on a reply.
        EndPacket("auto_revival", false, true);
    }
    
    public void Send_BuyFish()
    {
        if (!BeginPacket())
        {
            return;
        }
        // Blocking until the purchase reply clears it.
        EndPacket("buyfish", true, true);
    }

    public void Send_UseItem(int itemIndex)
    {
        if (!BeginPacket())
        {
            return;
        }

        // Non-blocking, so Send_CompletedJoinRoom can send several items in a row.
        PushPacket(itemIndex);

        EndPacket("use_item", false, true);
    }

    public void Send_UseSkill(int skillIndex, Vector3 pos, float angle, List<string> targets)
    {
        if (!BeginPacket())
        {
            return;
        }

        PushPacket(skillIndex);
        PushPacket(pos);
        PushPacket(angle);
        // The target id list is serialized as a JSON array inside the packet.
        PushPacket(targets);

        EndPacket("use_skill", false, true);
    }

    public void Send_RemoveBuff(AffectType affectType)
    {
        if (!BeginPacket())
        {
            return;
        }

        // Removing a buff is non-blocking. The server confirms with a remove_buff event.
        PushPacket((int)affectType);

        EndPacket("remove_buff", false, true);
    }

    public void Send_PassiveUp(int passiveIndex)
    {
        if (!BeginPacket())
        {
            return;
        }

        PushPacket(passiveIndex);

        // Blocking until Recv_PassiveUp.
        EndPacket("passive_up", true, true);
    }

    public void Send_MyRank()
    {
        if (!BeginPacket())
        {
            return;
        }

        // Non-blocking. A failed reply stores rank 0 in Recv_MyRank.
        EndPacket("my_rank");
    }

    public void Send_RealtimeRank()
    {
        if (!BeginPacket())
        {
            return;
        }

        // Non-blocking, though Recv_RealtimeRank still calls EndBlock.
        EndPacket("realtime_rank");
    }

    public void Send_WeekRank()
    {
        if (!BeginPacket())
        {
            return;
        }
        // Blocking until Recv_WeekRank shows the rankings.
        EndPacket("week_rank", true, true);
    }

    public void Send_RevengeList()
    {
        if (!BeginPacket())
        {
            return;
        }

        // Blocking until Recv_RevengeList.
        EndPacket("revenge_list", true, true);
    }

    public void Send_MailList()
    {
        if (!BeginPacket())
        {
            return;
        }

        // Blocking until Recv_MailList.
        EndPacket("mail_list", true, true);
    }

    // 부수입 받기
    public void Send_MailGetItem(string key)
    {
        if (!BeginPacket())
        {
            return;
        }

        PushPacket(key);

        // Blocking until Recv_MailGetItem, so the same mail's attachments cannot be requested
        // twice at once.
        EndPacket("mail_get_item", true, true);
    }

    public void Send_MailRead(string key)
    {
        if (!BeginPacket())
        {
            return;
        }

        PushPacket(key);

        // Marking a mail as read is non-blocking and has no bound reply handler.
        EndPacket("mail_read", false, true);
    }

    public void Send_MailDelete(string key)
    {
        if (!BeginPacket())
        {
            return;
        }

        PushPacket(key);

        // Blocking until Recv_MailDelete.
        EndPacket("mail_delete", true, true);
    }

    public void Send_JoinMap(int mapTableIndex)
    {
        if (!BeginPacket())
        {
            return;
        }
        {
            // The map table index is the only field. The reply only reports failure.
            PushPacket(mapTableIndex);
        }
        EndPacket("join_map");
    }
    public void Send_GotoStation()
    {
        if (!BeginPacket())
        {
            return;
        }
        // Blocking until Recv_GotoStation.
        EndPacket("goto_station", true, true);
    }

    // 참가 : 해당 맵으로 이동 명령
    // battleType이 BattleType.Drain 일 경우 revengeLogTime이 필요함. 그 외의 타입은 무시됨
    public void Send_Invade(BattleType battleType, string targetUniqueID, System.DateTime revengeLogTime)
    {
        // 참가할 수 없는 상황 판단 
        if (AccountInfo.battleType != BattleType.Peace && AccountInfo.battleType != BattleType.Drain)
        {
            // Invading is refused while a battle that is neither Peace nor Drain is running.
            UIManager.Verify(Tm.Text("NET_FAIL_YOU_ARE_FIGHTING_NOW"));
            return;
        }

        // A target already in the same map is refused before any packet is built.
        if (TSingleton<PawnManager>.Instance.FindByUniqueID(targetUniqueID) != null)
        {
            UIManager.Verify(Tm.Text("NET_FAIL_ALREADY_SAME_MAP"));
            return;
        }

        if (!BeginPacket())
        {
            return;
        }

        PushPacket((int)battleType);
        PushPacket(targetUniqueID);
        // Sent as epoch ticks by the DateTime overload of PushPacket.
        PushPacket(revengeLogTime);

        EndPacket("invade", true, true);
    }

    public void Send_AchieveReward(int index)
    {
        if (!BeginPacket())
        {
            return;
        }

        PushPacket(index);

        // Blocking, and answered by the achieve event that Recv_Achieve handles.
        EndPacket("achieve_reward", true, true);
    }

    public void Send_MarketBuy(string platform, string dataString, string signature)
    {
        if (!BeginPacket())
        {
            return;
        }

        PushPacket(platform);
        PushPacket(dataString);
        PushPacket(signature);

        // Blocking until Recv_MarketBuy. When a login sends several stored receipts, BeginPacket
        // refuses each one after the first until that reply arrives.
        EndPacket("market_buy", true, true);
    }

    public void Send_ChargePoint(int point)
    {
        if (!BeginPacket())
        {
            return;
        }

        PushPacket(point);

        // Non-blocking. Recv_ChargePoint only stores the new gold.
        EndPacket("charge_point", false, true);
    }

    public void Send_KakaoFriendInvite(string uuid, System.DateTime date)
    {
        if (!BeginPacket())
        {
            return;
        }

        PushPacket(uuid);
        // The invite date is sent as epoch ticks.
        PushPacket(date);

        EndPacket("kakao_friend_invite", true, true);
    }
    
    public void Send_KakaoFriendRankingList()
    {
        // The ids are gathered before BeginPacket, so nothing in this step can leave a packet half
        // built.
        List<string> uuidList = new List<string>(AccountInfo.friendRankingsTmp.Count);
        foreach (FriendInfo info in AccountInfo.friendRankingsTmp.Values)
        {
            // Entries with an empty id are left out of the request.
            if (string.IsNullOrEmpty(info.id))
            {
                continue;
            }

            uuidList.Add(info.id);
        }

        if (!BeginPacket())
        {
            return;
        }

        // Sent as an array, so the server receives one JSON list of ids.
        PushPacket(uuidList.ToArray());

        EndPacket("kakao_friend_ranking_list");
    }

    public void Send_KakaoBoast(string uniqueID)
    {
        if (!BeginPacket())
        {
            return;
        }

        PushPacket(uniqueID);

        // Blocking until Recv_KakaoBoast.
        EndPacket("kakao_boast", true, true);
    }

    public void Send_EventCode(string eventCode)
    {
        if (!BeginPacket())
        {
            return;
        }

        PushPacket(eventCode);

        // Blocking until Recv_EventCode.
        EndPacket("event_code", true, true);
    }

    public void Send_GCMToken(string token)
    {
        if (!BeginPacket())
        {
            return;
        }

        PushPacket(token);

        // Non-blocking, and sent on every login that has a stored token.
        EndPacket("gcm_token");
    }

    public void Send_GameNotify(bool off)
    {
        if (!BeginPacket())
        {
            return;
        }

        PushPacket(off);

        // The single flag is the only field.
        EndPacket("game_notify");
    }

    public void Send_Review(ReviewState reviewState)
    {
        if (!BeginPacket())
        {
            return;
        }

        PushPacket((int)reviewState);

        // The review state is sent as its enum number. Recv_ReviewState may answer with gold.
        EndPacket("review_state");
    }

    public void Send_Hk()
    {
        if (!BeginPacket())
        {
            return;
        }

        EndPacket("Hk");
    }

    public void Send_Ping3()
    {
        if (!BeginPacket())
        {
            return;
        }

        EndPacket("ping3");
    }

    public void Send_RefreshGuild()
    {
        if (!BeginPacket())
        {
            return;
        }

        // Blocking until Recv_RefreshGuild.
        EndPacket("refresh_guild", true, true);
    }

    public void Send_GuildInfo()
    {
        if (!BeginPacket())
        {
            return;
        }

        // Non-blocking, because it is also sent from inside other guild reply handlers.
        EndPacket("guild_info");
    }

    public void Send_CreateGuild(string name, GuildAccessType accessType)
    {
        if (!BeginPacket())
        {
            return;
        }

        PushPacket(name);
        PushPacket((int)accessType);

        // Name then access type. Blocking until Recv_CreateGuild.
        EndPacket("create_guild", true, true);
    }

    public void Send_JoinGuild(string guildID)
    {
        if (!BeginPacket())
        {
            return;
        }

        PushPacket(guildID);

        // Blocking until Recv_JoinGuild.
        EndPacket("join_guild", true, true);
    }

    public void Send_LeaveGuild()
    {
        if (!BeginPacket())
        {
            return;
        }

        EndPacket("leave_guild", true, true);
    }

    public void Send_BanGuild(string uniqueID)
    {
        if (!BeginPacket())
        {
            return;
        }

        PushPacket(uniqueID);

        // Blocking until Recv_BanGuild.
        EndPacket("ban_guild", true, true);
    }

    public void Send_AddReservedGuild(string guildID)
    {
        if (!BeginPacket())
        {
            return;
        }

        PushPacket(guildID);

        EndPacket("add_reserved_guild", true, true);
    }

    public void Send_RemoveReservedGuild()
    {
        if (!BeginPacket())
        {
            return;
        }

        EndPacket("remove_reserved_guild", true, true);
    }

    public void Send_ProcessReservedGuild(string uniqueID, bool agree)
    {
        if (!BeginPacket())
        {
            return;
        }

        PushPacket(uniqueID);
        PushPacket(agree);

        // Member id then an agree flag. Blocking until Recv_ProcessReservedGuild.
        EndPacket("process_reserved_guild", true, true);
    }

    public void Send_GuildList()
    {
        if (!BeginPacket())
        {
            return;
        }

        // Blocking until Recv_GuildList clears it.
        EndPacket("guild_list", true, true);
    }

    public void Send_ChangeGuildAuth(string uniqueID, GuildAuthType authType)
    {
        if (!BeginPacket())
        {
            return;
        }

        PushPacket(uniqueID);
        PushPacket((int)authType);

        // Blocking until Recv_ChangeGuildAuth, which then asks for fresh guild info.
        EndPacket("change_guild_auth", true, true);
    }

    public void Send_AdvertiseGuild()
    {
        if (!BeginPacket())
        {
            return;
        }

        // An empty blocking packet, answered by adv_guild.
        EndPacket("adv_guild", true, true);
    }

    public void Send_ChangeGuildName(string name)
    {
        if (!BeginPacket())
        {
            return;
        }

        PushPacket(name);

        // Blocking until Recv_ChangeGuildName.
        EndPacket("change_guild_name", true, true);
    }

    public void Send_ChangeGuildNotice(string name)
    {
        if (!BeginPacket())
        {
            return;
        }

        PushPacket(name);

        // The parameter holds the notice text. Blocking until Recv_ChangeGuildNotice.
        EndPacket("change_guild_notice", true, true);
    }

    public void Send_ChangeGuildAccess(GuildAccessType access)
    {
        if (!BeginPacket())
        {
            return;
        }

        PushPacket((int)access);

        // Blocking until Recv_ChangeGuildAccess.
        EndPacket("change_guild_access", true, true);
    }

    public void Send_Chat(ChatType chatType, string text)
    {
        if (!BeginPacket())
        {
            return;
        }

        PushPacket((int)chatType);
        PushPacket(text);

        // Non-blocking, so chat does not lock the UI. The message returns through the chat event.
        EndPacket("chat");
    }

    public void Send_TutorialIndex(int index)
    {
        if (!BeginPacket())
        {
            return;
        }

        PushPacket(index);

        // Non-blocking, with only the tutorial index.
        EndPacket("tutorial");
    }
    
    public void Send_CheckPing()
    {
        if (!BeginPacket())
        {
            return;
        }

        // The start time is taken only after BeginPacket succeeds, so a refused ping does not
        // overwrite the last stamp.
        pingStartTime = System.DateTime.Now;

        EndPacket("check_ping");
    }

    // 유저 정보(UserInfo) 읽기
    private void ReadPlayerInfo(BestHTTP.SocketIO.Packet packet, Dictionary<string, object> data)
    {
        // 패시브 읽고
        Dictionary<string, object> passivesRow = data["passives"] as Dictionary<string, object>;
        // Passive keys are JSON strings and are parsed into ints. A duplicate key would make
        // Dictionary.Add throw.
        Dictionary<int, int> passives = new Dictionary<int, int>();
        foreach (var pair in passivesRow)
        {
            passives.Add(ToInt32(pair.Key), ToInt32(pair.Value));
        }

        // 저장
        AccountInfo.gold = ToInt32(data["gold"]);
        // The positional arguments of PawnInfo.Set must follow its parameter order: type, last
        // used fish, level, the stat totals and the three stat values, weight, max weight,
        // passives, team.
        AccountInfo.pawnInfo.Set(PawnType.User, 
                                ToInt32(data["lastUseFish"]),
                                 ToInt32(data["level"]),
                                 ToInt32(data["statTotal"]),
                                 ToInt32(data["statLeftPoint"]),
                                 ToInt32(data["statSpeedPoint"]),
                                 ToInt32(data["statAgilityPoint"]),
                                 ToInt32(data["statGrowthPoint"]),
                                 ToInt64(data["weight"]),
                                 ToInt64(data["weightMax"]),
                                 passives,
                                 Team.Ally);
        // Week and stack weights are set after Set, so they are not overwritten.
        AccountInfo.pawnInfo.weightWeek = ToInt64(data["weightWeek"]);
        AccountInfo.pawnInfo.weightStack = ToInt64(data["weightStack"]);

        // Owned fish, achievements, invites, lifetime items and items are all rebuilt as new
        // collections, so nothing from a previous login remains.
        AccountInfo.playerFishes = new List<int>();
        List<object> playerFishes = data["playerFishes"] as List<object>;
        for (int i = 0; i < playerFishes.Count; ++i)
        {
            AccountInfo.playerFishes.Add(ToInt32(playerFishes[i]));
        }

        // The achieves key is optional. Without it the table stays empty and RefreshAchieveState
        // is not called.
        AccountInfo.achieves = new Dictionary<int, AchieveInfo>();
        if (data.ContainsKey("achieves"))
        {
            Dictionary<string, object> achieveRows = data["achieves"] as Dictionary<string, object>;
            foreach (var achieveRow in achieveRows)
            {
                Dictionary<string, object> achieve = achieveRow.Value as Dictionary<string, object>;

                AchieveInfo info = new AchieveInfo();
                int index = ToInt32(achieve["index"]);
                // Entries with an index of 0 or below are skipped. The rest are keyed by the group
                // key of the row.
                if (index <= 0)
                {
                    continue;
                }
                info.Set(index, (AchieveState)ToInt32(achieve["state"]));

                AccountInfo.achieves.Add(ToInt32(achieveRow.Key), info);
            }

            AccountInfo.RefreshAchieveState();
        }

        // The remaining keys are required. A missing one throws KeyNotFoundException and stops the
        // login handler before the UI step.
        AccountInfo.rewardEarnWeightIndex = ToInt32(data["rewardEarnWeightIndex"]);

        AccountInfo.kakaoFriendInviteCount = ToInt32(data["kakaoFriendInviteCount"]);
        AccountInfo.kakaoFriendInvites = new Dictionary<string, System.DateTime>();
        Dictionary<string, object> kakaoFriendInvitesDic = data["kakaoFriendInvites"] as Dictionary<string, object>;
        foreach (var pair in kakaoFriendInvitesDic)
        {
            string dateString = ToString(pair.Value);
            // Invite dates are parsed as date strings with Convert.ToDateTime, not as epoch
            // milliseconds.
            System.DateTime date = System.Convert.ToDateTime(dateString);
            AccountInfo.kakaoFriendInvites.Add(pair.Key, date);
        }

        // gotEventReward is optional and keeps its old value when missing.
        if (data.ContainsKey("gotEventReward"))
        {
            AccountInfo.gotEventReward = ToBoolean(data["gotEventReward"]);
        }
        AccountInfo.gameNotifyOff = ToBoolean(data["gameNotifyOff"]);

        AccountInfo.reviewState = (ReviewState)ToInt32(data["reviewState"]);

        AccountInfo.hasFirstBuy = ToBoolean(data["hasFirstBuy"]);

        List<object> lifeTimeItems = data["lifeTimeItems"] as List<object>;
        AccountInfo.lifeTimeItems = new List<string>();
        for (int i = 0; i < lifeTimeItems.Count; ++i)
        {
            AccountInfo.lifeTimeItems.Add(ToString(lifeTimeItems[i]));
        }

        // Item keys are string ids mapped to counts, rebuilt into a new dictionary.
        Dictionary<string, object> itemsDic = data["items"] as Dictionary<string, object>;
        AccountInfo.items = new Dictionary<int, int>();
        foreach (var pair in itemsDic)
        {
            int itemIndex = ToInt32(pair.Key);
            int count = ToInt32(pair.Value);
            AccountInfo.items.Add(itemIndex, count);
        }
    }

    // 다른 유나의 정보(AnotherUserInfo) 읽기
    // data에는 pawnType이 빠진 배열이 옴
    private void ReadOtherInfo(object data, PawnType pawnType, Team team, out string uniqueID, out string serverID, out string nickname, out PawnInfo pawnInfo, MoveInfo moveInfo, List<BuffInfo> buffInfoList)
    {
        // Reads another user's info by position: id, server id, nickname, five stat and level
        // fields, weights, passives at 10, movement at 11 to 19 and buffs at 20.
        List<object> another = data as List<object>;
        // Passives sit at index 10 as an object whose string keys are parsed to ints.
        Dictionary<string, object> passivesRow = another[10] as Dictionary<string, object>;
        Dictionary<int, int> passives = new Dictionary<int, int>();
        foreach (var pair in passivesRow)
        {
            passives.Add(ToInt32(pair.Key), ToInt32(pair.Value));
        }

        // 저장
        uniqueID = ToString(another[0]);
        serverID = ToString(another[1]);
        nickname = ToString(another[2]);
        pawnInfo = new PawnInfo();
        // The two zeros fill the stat total and points-left fields of PawnInfo.Set, which this
        // layout does not carry for other users.
        pawnInfo.Set(pawnType, 
                    ToInt32(another[3]),
                    ToInt32(another[4]),
                    0,
                    0,
                    ToInt32(another[5]),
                    ToInt32(another[6]),
                    ToInt32(another[7]),
                    ToInt64(another[8]),
                    ToInt64(another[9]),
                    passives,
                    team);

        // The movement fields use the same order as Recv_Move, starting at index 11.
        moveInfo.pos = ToVector3From2(another[11]);
        moveInfo.curSpeed = ToSingle(another[12]);
        moveInfo.runSpeed = ToSingle(another[13]);
        moveInfo.rot = Util.GetQuaternion(another[14]);
        moveInfo.turningSpeed = ToSingle(another[15]);
        moveInfo.targetPos = ToVector3From2(another[16]);
        moveInfo.targetID = ToString(another[17]);
        moveInfo.moveState = (MoveState)ToInt32(another[18]);
        moveInfo.startTime = ToDateTime(another[19]);

        // Each buff row is a table index plus an end time in epoch milliseconds, appended to the
        // caller's list.
        List<object> buffInfoRows = another[20] as List<object>;
        for (int i = 0; i < buffInfoRows.Count; ++i)
        {
            List<object> buffInfoRow = buffInfoRows[i] as List<object>;
            BuffInfo buffInfo = new BuffInfo();
            buffInfo.buffTblIndex = ToInt32(buffInfoRow[0]);
            buffInfo.finishTime = ToDateTime(buffInfoRow[1]);
            buffInfoList.Add(buffInfo);
        }
    }

    // 길드 정보
    private void LoadGuildInfo(Dictionary<string, object> guildInfo)
    {
        // The guild is reset first, so an empty object leaves the player with no guild.
        AccountInfo.guildInfo.Reset();
        if (guildInfo.Count <= 0)
        {
            return;
        }

        // gid and rgid are set to null before being read, so a missing key leaves them null after
        // any values Reset set.
        AccountInfo.guildInfo.gid = null;
        AccountInfo.guildInfo.rgid = null;

        if (guildInfo.ContainsKey("gid"))
        {
            AccountInfo.guildInfo.gid = ToString(guildInfo["gid"]);
        }

        if (guildInfo.ContainsKey("rgid"))
        {
            AccountInfo.guildInfo.rgid = ToString(guildInfo["rgid"]);
        }

        // Name, notice, access, date and the member lists are read only when the player belongs to
        // a guild. With only an rgid, just the request is kept.
        if (!string.IsNullOrEmpty(AccountInfo.guildInfo.gid))
        {
            List<object> members = guildInfo["members"] as List<object>;
            List<object> reserved = guildInfo["reserved"] as List<object>;

            AccountInfo.guildInfo.name = ToString(guildInfo["name"]);
            AccountInfo.guildInfo.notice = ToString(guildInfo["notice"]);
            AccountInfo.guildInfo.access = (GuildAccessType)ToInt32(guildInfo["access"]);
            // rd is parsed as a date string by Convert.ToDateTime.
            AccountInfo.guildInfo.rd = System.Convert.ToDateTime(guildInfo["rd"]);
            for (int i = 0; i < members.Count; ++i)
            {
                Dictionary<string, object> memberInfo = members[i] as Dictionary<string, object>;
                if (memberInfo == null)
                {
                    continue;
                }

                GuildMember member = new GuildMember(); 
                member.uid = ToString(memberInfo["uid"]);
                member.nickname = ToString(memberInfo["nick"]);
                member.auth = (GuildAuthType)ToInt32(memberInfo["auth"]);

                // A missing login value is stored as 0, for members and join requests alike.
                if (memberInfo.ContainsKey("login"))
                {
                    member.login = ToInt32(memberInfo["login"]);
                }
                else
                {
                    // 예전 버전은 login 값이 없었다.
                    member.login = 0;
                }
                
                AccountInfo.guildInfo.members.Add(member);
            }

            for (int i = 0; i < reserved.Count; ++i)
            {
                Dictionary<string, object> reservedInfo = reserved[i] as Dictionary<string, object>;
                if (reservedInfo == null)
                {
                    continue;
                }

                GuildReserved member = new GuildReserved(); 
                member.uid = ToString(reservedInfo["uid"]);
                member.nickname = ToString(reservedInfo["nick"]);
                
                if (reservedInfo.ContainsKey("login"))
                {
                    member.login = ToInt32(reservedInfo["login"]);
                }
                else
                {
                    // 예전 버전은 login 값이 없었다.
                    member.login = 0;
                }

                AccountInfo.guildInfo.reserved.Add(member);
            }
        }
    }

    // 길드 목록
    private void LoadGuildList(List<object> guildList)
    {
        // The cached list is cleared and rebuilt. Non-object rows are skipped.
        AccountInfo.guildLists.Clear();
        for (int i = 0; i < guildList.Count; ++i)
        {
            Dictionary<string, object> listInfo = guildList[i] as Dictionary<string, object>;
            if (listInfo == null)
            {
                continue;
            }

            GuildListInfo info = new GuildListInfo();

            info.id = ToString(listInfo["id"]);
            info.name = ToString(listInfo["name"]);
            info.access = (GuildAccessType)ToInt32(listInfo["access"]);
            // The date is parsed from a string, the same way as the guild object's rd.
            info.rd = System.Convert.ToDateTime(ToString(listInfo["rd"]));
            info.count = ToInt32(listInfo["count"]);

            AccountInfo.guildLists.Add(info);
        }

        // 가입된 길드가 목록에 없을 경우 추가해준다
        // 길드를 생성하면 바로 아이디만 받아오기 때문임
        if (!string.IsNullOrEmpty(AccountInfo.guildInfo.gid))
        {
            // When the player's guild is missing from the list, it is added from the loaded guild
            // info, with its member count as count.
            if (AccountInfo.guildLists.Find((GuildListInfo info) => {
                return info.id.Equals(AccountInfo.guildInfo.gid);
            }) == null)
            {
                GuildListInfo info = new GuildListInfo();
                info.id = AccountInfo.guildInfo.gid;
                info.name = AccountInfo.guildInfo.name;
                info.access = AccountInfo.guildInfo.access;
                info.rd = AccountInfo.guildInfo.rd;
                info.count = AccountInfo.guildInfo.members.Count;

                AccountInfo.guildLists.Add(info);
            }
        }


        // 업데이트 시간 순으로 정렬
        AccountInfo.guildLists.Sort((GuildListInfo a, GuildListInfo b) => {
            // Comparing b with a sorts by rd, latest first.
            return System.DateTime.Compare(b.rd, a.rd);
        });
    }

    /// <summary>
    /// Turns one chat object into a ChatInfo, appends it to the guild chat and returns it. The keys
    /// ct, uid, d and c are required, while n1 and n2 are optional.
    /// </summary>
    private ChatInfo PushGuildChat(Dictionary<string, object> info)
    {
        ChatInfo chatInfo = new ChatInfo();

        chatInfo.chatType = (ChatType)ToInt32(info["ct"]);
        chatInfo.senderID = ToString(info["uid"]);
        if (info.ContainsKey("n1"))
        {
            chatInfo.n1 = ToString(info["n1"]);
        }
        
        if (info.ContainsKey("n2"))
        {
            chatInfo.n2 = ToString(info["n2"]);
        }
        // The date is a string parsed by Convert.ToDateTime, not epoch milliseconds.
        chatInfo.date = System.Convert.ToDateTime(ToString(info["d"]));
        chatInfo.text = ToString(info["c"]);

        // Messages are appended in the order they arrive, so the history reply must list them in
        // the order they should be shown.
        AccountInfo.guildChat.Push(chatInfo);

        return chatInfo;
    }
}

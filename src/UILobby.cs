/*
 * Drives the lobby screen: a login panel, and an account-creation panel where the player picks a
 * starting fish from a scrolling grid and types a nickname. The grid is built once from the
 * initial fish list; the template cell is cloned once per extra fish, each fish model loads
 * asynchronously, and each finished load is attached to the next free cell. OnScrollViewOnClick
 * selects a cell, greys the others and scales it up; the select button checks the nickname and
 * sends the create-user request, connecting first when needed. PlayCharFade later fades the chosen
 * fish out and swaps the lobby for the game screens.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Per-fish data for one grid cell: its table index and row, whether it is owned, and the PawnUI
/// that is null until its model has loaded.
/// </summary>
public class PawnUIInfoEx
{
    public bool possession = false;
    public int charTableIndex;
    public PawnUI pawnUI;
    public TableChar tblChar;
}

public class UILobby : MonoBehaviour
{
    GameObject goLogin;
    GameObject goCreateAccount;
    UIButton btnSelectPawn;
    UILabel lblDesc;
    UIInput inputNickname;
    UIGrid uiGrid;
    GameObject goGridItem;

    /// <summary>
    /// One entry per starting fish, in INIT_USER_FISHES order.
    /// </summary>
    List<PawnUIInfoEx> pawnList;
    Coroutine coroutinScale;

    /// <summary>
    /// totalCount is the number of fish; countCreated counts finished loads and also picks the cell
    /// the next load goes into.
    /// </summary>
    int totalCount;
    int countCreated;
    string nickname;
    bool createdList = false;
    PawnUIInfoEx selectedPawnUIInfo = null;

    /// <summary>
    /// pawnScale is the local scale of a fish model inside its cell; expandScale is the scale the
    /// selected cell grows to.
    /// </summary>
    public float pawnScale = 45.0f;
    public float expandScale = 1.5f;

    void Awake()
    {
        goLogin = Util.FindGameObject(gameObject, "login");
        goCreateAccount = Util.FindGameObject(gameObject, "createAccount");
        lblDesc = Util.GetComponent<UILabel>(goCreateAccount, "nickname/lbl_desc");
        inputNickname = Util.GetComponent<UIInput>(goCreateAccount, "nickname/input_nickname");
        uiGrid = Util.GetComponent<UIGrid>(gameObject, "scrollview/grid");
        // The grid's first child is the cell template and also serves as the first fish's cell.
        goGridItem = uiGrid.GetChild(0).gameObject;

        btnSelectPawn = Util.GetComponent<UIButton>(goCreateAccount, "btn_select_pawn");
        UIEventListener.Get(btnSelectPawn.gameObject).onClick = OnSelectPawn;
    }

    void OnShow(System.Object custom)
    {
        // The argument is unboxed to int and then cast to the lobby state.
        SceneLobbyState state = (SceneLobbyState)(int)custom;

        switch (state)
        {
            // LoadTable and Login both show the login panel, Invade hides both panels, and any
            // other state changes nothing.
            case SceneLobbyState.LoadTable:
                InitUIForLogin();
                break;
            case SceneLobbyState.CreateAccount:
                InitUIForCreateAccount();
                break;
            case SceneLobbyState.Login:
                InitUIForLogin();
                break;
            case SceneLobbyState.Invade:
                goLogin.SetActive(false);
                goCreateAccount.SetActive(false);
                break;
        }
    }

    void CreateScrollList()
    {
        // The guard keeps clones and loads from repeating when the create-account panel is shown
        // again.
        if (createdList == true)
            return;

        pawnList = GetPawnList();
        totalCount = pawnList.Count;

        int league = AccountInfo.pawnInfo.league;
        if (league <= 0)
            league = 1;

        // create
        for (int i = 1; i < pawnList.Count; i++)
        {
            GameObject go = GameObject.Instantiate(goGridItem);
            go.name = string.Format("item_{0}", i);
            uiGrid.AddChild(go.transform);
            go.transform.localScale = Vector3.one;
        }

        // Each load finishes later in OnCompleted, and cells fill in the order those callbacks
        // run, not in list order.
        for (int i = 0; i < pawnList.Count; i++)
        {
            CreatePawn(pawnList[i]);
        }

        createdList = true;
    }

    void CreatePawn(PawnUIInfoEx pawnUIInfo)
    {
        TableChar tblChar = TableManager.GetTableChar(pawnUIInfo.charTableIndex);
        // A fish with no table row is skipped and starts no load.
        if (tblChar == null)
            return;
        
        // pawnUIInfo travels as custom data and returns in result.customData, telling the callback
        // which fish loaded.
        Storage.Load(RscType.Pawn, RscPathType.Resources, tblChar.Resource, OnCompleted, pawnUIInfo);
    }

    void OnCompleted(Storage.Result result)
    {
        PawnUIInfoEx pawnUIInfo = result.customData as PawnUIInfoEx;
        TableChar tblChar = TableManager.GetTableChar(pawnUIInfo.charTableIndex);

        GameObject go = Storage.Create(RscType.Pawn, result.data.rscName);
        if (go == null)
            return;
        // The new model and all its children are moved onto the UI layer.
        Util.ChangeLayersRecursively(go.transform, Defines.layerUI);

        PawnUI pawnUI = go.AddComponent<PawnUI>();
        pawnUI.InitData(tblChar, true);
        pawnUIInfo.pawnUI = pawnUI;

        // countCreated picks the cell, so the nth finished load goes into cell n.
        Transform trans = uiGrid.GetChild(countCreated);
        Util.AttachTo(trans, go.transform);
        // With the default pawnScale of 45 the model's local scale becomes (45, 45, 45).
        go.transform.localScale = Vector3.one * pawnScale;

        UIScrollViewItem item = Util.AddComponent<UIScrollViewItem>(trans.gameObject);
        item.Set(gameObject, pawnUIInfo);

        ++countCreated;
        // Reposition runs once, after the last expected load.
        if (countCreated == totalCount)
            uiGrid.Reposition();
    }

    /// <summary>
    /// Builds one owned entry per id in INIT_USER_FISHES, fetching each table row as well.
    /// </summary>
    List<PawnUIInfoEx> GetPawnList()
    {
        List<PawnUIInfoEx> list = new List<PawnUIInfoEx>();

        for (int i = 0; i < GlobalData.INIT_USER_FISHES.Count; i ++)
        {
            PawnUIInfoEx tmp = new PawnUIInfoEx();
            tmp.charTableIndex = GlobalData.INIT_USER_FISHES[i];
            tmp.possession = true;
            tmp.tblChar = TableManager.GetTableChar(tmp.charTableIndex);
            list.Add(tmp);
        }

        return list;
    }

    public void InitUIForCreateAccount()
    {
        goLogin.SetActive(false);
        goCreateAccount.SetActive(true);
        CreateScrollList();

        if (Defines.loginType == LoginType.Kakao)
        {
            inputNickname.value = AccountInfo.tmpKakaoNickname;
        }
        else
        {
            inputNickname.value = Tm.Text("T_UI_NICNAME_INPUT");
        }
    }

    public void InitUIForLogin()
    {
        goLogin.SetActive(true);
        goCreateAccount.SetActive(false);
    }

    public void SetEnableBtnCreateUser(bool enable)
    {
        Util.SetButtonEnable(btnSelectPawn.gameObject, enable);
    }

    /// <summary>
    /// The checks run in order and stop at the first failure, each writing its own message to the
    /// description label: a fish with a positive table index must be selected, then the space-free
    /// nickname must be non-empty, within nicknameMin to nicknameMax, free of the placeholder and
    /// free of prohibited words.
    /// </summary>
    void OnSelectPawn(GameObject go)
    {
        if (selectedPawnUIInfo == null || selectedPawnUIInfo.charTableIndex <= 0)
        {
            lblDesc.text = Tm.Text("T_UI_NICKNAME_SELECT_FISH");
            return;
        }

        // Spaces are removed before the checks, so they test the name that is sent.
        nickname = inputNickname.value.Replace(" ", string.Empty);
        if (string.IsNullOrEmpty(nickname))
        {
            lblDesc.text = Tm.Text("T_INPUT_NICKNAME");
            return;
        }
        // Length is counted after spaces are removed, so "ab c" counts as 3.
        if (nickname.Length < Defines.nicknameMin)
        {
            lblDesc.text = Tm.Text("T_INPUT_NICKNAME_LESS");
            return;
        }
        if (nickname.Length > Defines.nicknameMax)
        {
            lblDesc.text = Tm.Text("T_INPUT_NICKNAME_OVER");
            return;
        }

        // This test reads the raw input, so the placeholder is matched as typed, spaces included.
        if (inputNickname.value.Contains(Tm.Text("T_UI_NICNAME_INPUT")))
        {
            lblDesc.text = Tm.Text("T_UI_NICNAME_DESC");
            return;
        }

        if (TableManager.HasProhibitedWord(nickname))
        {
            lblDesc.text = Tm.Text("T_INPUT_PROHIBITED_WORD");
            return;
        }

        // Writing the space-free name back makes the field show exactly what is sent.
        inputNickname.value = nickname;

        // The button stays disabled until SetEnableBtnCreateUser(true) is called, so repeated
        // clicks send nothing more.
        SetEnableBtnCreateUser(false);

        // When already connected the request is sent at once; otherwise it is sent from
        // OnConnected after ConnectFront completes.
        if (TMnSingleton<NetworkManager>.Instance.IsConnected(1))
        {
            TMnSingleton<NetworkManager>.Instance.Send_CreateUser(nickname, selectedPawnUIInfo.charTableIndex);
        }
        else
        {
            TMnSingleton<NetworkManager>.Instance.onGameConnected = OnConnected;
            TMnSingleton<NetworkManager>.Instance.ConnectFront();
        }
    }

    /// <summary>
    /// Reads the nickname and selection fields at callback time, so it sends whatever they hold
    /// when the connection completes.
    /// </summary>
    void OnConnected()
    {
        TMnSingleton<NetworkManager>.Instance.Send_CreateUser(nickname, selectedPawnUIInfo.charTableIndex);
    }

    /// <summary>
    /// Makes the clicked fish the selection: white with sorting order 11, every other loaded fish
    /// grey with order 0; then restarts the scale animation and plays a random emotion, followed by
    /// looping idle, if the model has that animation.
    /// </summary>
    void OnScrollViewOnClick(UIScrollViewItem uiScrollViewItem)
    {
        PawnUIInfoEx info = uiScrollViewItem.info as PawnUIInfoEx;
        if (info == null)
            return;

        selectedPawnUIInfo = info;

        List<Transform> children = uiGrid.GetChildList();
        for (int i = 0; i < children.Count; i++)
        {
            UIScrollViewItem scrollViewItem = children[i].GetComponent<UIScrollViewItem>();
            // A slot whose fish has not loaded has no item yet.
            if (scrollViewItem == null)
                continue;
            if (scrollViewItem.info == info)
            {
                info.pawnUI.SetColor(Color.white);
                info.pawnUI.SetSortingOrder(11);
            }
            else
            {
                PawnUIInfoEx pawnUIInfo = scrollViewItem.info as PawnUIInfoEx;
                pawnUIInfo.pawnUI.SetColor(Color.gray);
                pawnUIInfo.pawnUI.SetSortingOrder(0);
            }
        }

        // A running scale coroutine is stopped first so two never set cell scales at once.
        if (coroutinScale != null)
            StopCoroutine(coroutinScale);
        coroutinScale = StartCoroutine(ProcPawnScale(uiScrollViewItem));

        // Random.Range with int bounds excludes the upper bound, so any index of aniName_Emos can
        // be picked and none past the end.
        string aniName = Defines.aniName_Emos[UnityEngine.Random.Range(0, Defines.aniName_Emos.Count)];
        if (info.pawnUI.HasAnimation(aniName))
        {
            info.pawnUI.PlayAnimation(aniName, false);
            info.pawnUI.AddAnimation("idle", true);
        }
    }

    /// <summary>
    /// For one second, each frame lerps the clicked cell toward expandScale and every other cell
    /// toward 1 with t = elapsed / duration. Each step starts from last frame's scale, so the
    /// change is fast at first and slows; e.g. at t = 0.5, scale 1 and expandScale 1.5 the cell
    /// moves to 1.25.
    /// </summary>
    IEnumerator ProcPawnScale(UIScrollViewItem uiScrollViewItem)
    {
        List<Transform> list = uiGrid.GetChildList();

        float duration = 1.0f;
        float elapsedTime = 0.0f;
        float t = 0.0f;
        Transform cur = uiScrollViewItem.gameObject.transform;

        while (elapsedTime < duration)
        {
            t = elapsedTime / duration;

            for (int i = 0; i < list.Count; i ++)
            {
                if (list[i].transform == cur)
                {
                    cur.localScale = Vector3.Lerp(list[i].transform.localScale, Vector3.one * expandScale, t);
                }
                else
                {
                    list[i].transform.localScale = Vector3.Lerp(list[i].transform.localScale, Vector3.one, t);    
                }
            }   

            yield return null;
            elapsedTime += Time.deltaTime;
        }
    }

    public void PlayCharFade()
    {
        StartCoroutine(ProcPlayCharFade());
    }

    /// <summary>
    /// Without a selection nothing happens. Otherwise every other fish is hidden, the selected
    /// fish's alpha drops from 1 toward 0 over one second, and then the lobby hides, station and
    /// game main show, and a 0.5-second fade-in starts.
    /// </summary>
    IEnumerator ProcPlayCharFade()
    {
        if (selectedPawnUIInfo == null)
            yield break;

        List<Transform> list = uiGrid.GetChildList();
        for (int i = 0; i < list.Count; i++)
        {
            UIScrollViewItem item = list[i].GetComponent<UIScrollViewItem>();
            if (item.info == selectedPawnUIInfo)
                continue;

            PawnUIInfoEx info = item.info as PawnUIInfoEx;
            info.pawnUI.gameObject.SetActive(false);
        }

        float duration = 1.0f;
        float elapsedTime = 0.0f;
        while (elapsedTime < duration)
        {
            Color color = Color.white;
            color.a = 1.0f - (elapsedTime / duration);
            selectedPawnUIInfo.pawnUI.SetColor(color);

            yield return null;
            elapsedTime += Time.deltaTime;
        }

        TSingleton<UIManager>.Instance.lobby.Hide();
        TSingleton<UIManager>.Instance.station.Show();
        TSingleton<UIManager>.Instance.gameMain.Show();
        UIManager.Fade(FadeType.In, 0.5f);
    }
}

/*
 * Shows a ranking-change popup for an "up" user and a "down" user, then closes itself after a
 * fixed delay. UIRankingChangeInfo carries each user's nickname, thumbnail and rank. Each
 * UIRankingSet binds one user's widgets and fills them in. On show, UIRankingUp fills both sets
 * and restarts the auto-close timer.
 */
using UnityEngine;
using System.Collections;

public class UIRankingChangeInfo
{
    /// <summary>
    /// The setters are protected, so outside code can change these values only through Set.
    /// </summary>
    public string upNickname { get; protected set; }
    public string upThumbnailImage { get; protected set; }
    public int upRank { get; protected set; }

    public string downNickname { get; protected set; }
    public string downThumbnailImage { get; protected set; }
    public int downRank { get; protected set; }

    public void Set(
        string upNickname, string upThumbnailImage, int upRank,
        string downNickname, string downThumbnailImage, int downRank
    )
    {
        this.upNickname = upNickname;
        this.upThumbnailImage = upThumbnailImage;
        this.upRank = upRank;

        this.downNickname = downNickname;
        this.downThumbnailImage = downThumbnailImage;
        this.downRank = downRank;
    }
}

public class UIRankingSet
{
	public UILabel lblNickname;
	public UILabel lblRanking;
	public UISprite sprProfileEmpty;
	public MnDownloadTexture texProfile;		

	/// <summary>
	/// Children are looked up relative to goParent, so both sets use the same child names under
	/// different parents.
	/// </summary>
	public void Init(GameObject goParent)
	{
        lblNickname = Util.GetComponent<UILabel>(goParent, "lbl_nickname");
        lblRanking = Util.GetComponent<UILabel>(goParent, "spr_arrow/lbl_rank");
        sprProfileEmpty = Util.GetComponent<UISprite>(goParent, "spr_profile_empty");
        texProfile = Util.GetComponent<MnDownloadTexture>(goParent, "tex_profile");
	}

	public void Set(string nickname, string ranking, string profile)
	{
		lblNickname.text = nickname;
		lblRanking.text = ranking;

		// A null or empty profile shows the placeholder sprite and clears the texture; otherwise
		// the placeholder is hidden and the texture refreshes from the profile value.
		if (string.IsNullOrEmpty(profile))
		{
			sprProfileEmpty.gameObject.SetActive(true);
			texProfile.Clear();				
		}
		else
		{
			sprProfileEmpty.gameObject.SetActive(false);
			texProfile.Refresh(profile);
		}
	}
}

public class UIRankingUp : MonoBehaviour 
{
    /// <summary>
    /// Handle of the running auto-close timer.
    /// </summary>
    Coroutine coroutine;

    UIRankingSet uiUp = new UIRankingSet();
    UIRankingSet uiDown = new UIRankingSet();

	void Awake()
    {
        uiUp.Init(Util.FindGameObject(gameObject, "spr_user_up"));
        uiDown.Init(Util.FindGameObject(gameObject, "spr_user_down"));
    }

	void OnShow(object customData)
	{ 
        if (customData == null) return;
        // The cast with as yields null for any other payload type.
        UIRankingChangeInfo info = customData as UIRankingChangeInfo;

        uiUp.Set(info.upNickname, info.upRank.ToString(), info.upThumbnailImage);
        uiDown.Set(info.downNickname, info.downRank.ToString(), info.downThumbnailImage);

        // Stopping the earlier timer gives a repeated show the full delay; for example, with a 3s
        // delay, a second show at 2s closes at 5s rather than at 3s.
        if (coroutine != null) StopCoroutine(coroutine);

        coroutine = StartCoroutine(AutoClose());
	}		

    IEnumerator AutoClose()
    {
        yield return new WaitForSeconds(GlobalData.KAKAO_FRIEND_RANKING_UP_DELAY);

        TSingleton<UIManager>.Instance.rankingUp.Hide(null);
    }
}

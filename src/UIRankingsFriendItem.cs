/*
 * Shows one row of the friend ranking list. SetData reads AccountInfo.friendRankings at the given
 * index and fills in the names, profile picture, league badge, rank, fish icon and weight. It also
 * decides whether the invade button is enabled. The index is stored so OnInvade can look up the
 * same entry later. Awake resolves every child widget by path and must run before SetData.
 */
using System;
using UnityEngine;

public class UIRankingsFriendItem : MonoBehaviour
{
	public UILabel lblNickname;
	public UILabel lblKakaoNickname;
	public UISprite sprImg;
	public MnDownloadTexture texProfile;
	public UISprite sprProfileEmpty;
	public UISprite sprLeague;
	public UILabel lblRanking;
	public UISprite sprFish;
	public UILabel lblWeight;
	public UISprite sprWeightUnit;
	public UIButton btnInvade;
	public UISprite sprGold;
	public UILabel lblGold;
	public UILabel lblDisable;
	public int index;
	private void Awake()
	{
		this.lblNickname = Util.GetComponent<UILabel>(base.gameObject, "lbl_nickname");
		this.lblKakaoNickname = Util.GetComponent<UILabel>(base.gameObject, "lbl_kakaoname");
		this.sprImg = Util.GetComponent<UISprite>(base.gameObject, "spr_img");
		this.texProfile = Util.GetComponent<MnDownloadTexture>(base.gameObject, "spr_img/tex_profile");
		this.sprProfileEmpty = Util.GetComponent<UISprite>(base.gameObject, "spr_img/spr_profile_empty");
		this.sprLeague = Util.GetComponent<UISprite>(base.gameObject, "spr_league");
		this.lblRanking = Util.GetComponent<UILabel>(this.sprLeague.gameObject, "lbl_ranking");
		this.sprFish = Util.GetComponent<UISprite>(base.gameObject, "spr_fish");
		this.lblWeight = Util.GetComponent<UILabel>(this.sprFish.gameObject, "lbl_weight");
		this.sprWeightUnit = Util.GetComponent<UISprite>(this.sprFish.gameObject, "spr_unit");
		this.btnInvade = Util.GetComponent<UIButton>(base.gameObject, "btn_invade");
		UIEventListener.Get(this.btnInvade.gameObject).onClick = new UIEventListener.VoidDelegate(this.OnInvade);
		this.sprGold = Util.GetComponent<UISprite>(base.gameObject, "btn_invade/Sprite");
		this.lblGold = Util.GetComponent<UILabel>(base.gameObject, "btn_invade/lbl_gold");
		this.lblDisable = Util.GetComponent<UILabel>(base.gameObject, "btn_invade/lbl_text");
		// The invade cost is written once; afterwards SetData only changes whether it is visible.
		this.lblGold.text = GlobalData.FRIEND_RANKING_USE_GOLD.ToString();
	}
	private void Start()
	{
	}
	private void OnInvade(GameObject go)
	{
		// The dead check runs before the index check, so a dead player always gets the message.
		if (AccountInfo.dead)
		{
			UIManager.Verify(Tm.Text("T_UI_CANT_GO_COZ_DEAD"), null, false);
			return;
		}
		// Returns quietly if friendRankings has shrunk since SetData and the stored index is no
		// longer valid.
		if (this.index >= AccountInfo.friendRankings.Count)
		{
			return;
		}
		FriendRankingInfo friendRankingInfo = AccountInfo.friendRankings[this.index];
		// The request carries the friend's uniqueID and the local DateTime.Now. The rankings panel
		// is hidden at once, without waiting for a reply.
		TMnSingleton<NetworkManager>.Instance.Send_Invade(BattleType.Friend, friendRankingInfo.uniqueID, DateTime.Now);
		TSingleton<UIManager>.Instance.rankings.Hide(null);
	}
	public void SetData(int index)
	{
		FriendRankingInfo friendRankingInfo = AccountInfo.friendRankings[index];
		this.index = index;
		this.lblNickname.text = friendRankingInfo.nickname;
		this.lblKakaoNickname.text = friendRankingInfo.friendInfo.nickname;
		// The player's own entry gets a green portrait and orange names. Both branches set all
		// three colors, so nothing is left over from an earlier SetData call on this object.
		if (friendRankingInfo.uniqueID == AccountInfo.uniqueID)
		{
			this.sprImg.color = Color.green;
			this.lblNickname.color = new Color(1f, 0.68235296f, 0f);
			this.lblKakaoNickname.color = new Color(1f, 0.6039216f, 0f);
		}
		else
		{
			this.sprImg.color = Color.white;
			this.lblNickname.color = Color.white;
			this.lblKakaoNickname.color = Color.white;
		}
		// With no thumbnail URL, the placeholder sprite is shown and any downloaded texture is
		// cleared.
		if (string.IsNullOrEmpty(friendRankingInfo.friendInfo.thumbnailImage))
		{
			this.sprProfileEmpty.gameObject.SetActive(true);
			this.texProfile.Clear();
		}
		else
		{
			this.sprProfileEmpty.gameObject.SetActive(false);
			this.texProfile.Refresh(friendRankingInfo.friendInfo.thumbnailImage);
		}
		// The league comes from weight, not weightStack. It sets the badge sprite and is also used
		// in the same-league test for invading below.
		int league = TableManager.GetLeague(friendRankingInfo.weight);
		this.sprLeague.spriteName = Defines.sprLeagues[league];
		// The rank is 1-based: index 0 displays as "1".
		this.lblRanking.text = (index + 1).ToString();
		TableChar tableChar = TableManager.GetTableChar(friendRankingInfo.charTableIndex);
		if (tableChar != null)
		{
			this.sprFish.spriteName = tableChar.IconName;
		}
		int unitIndex = 0;
		float unitValue = 0f;
		// The weight is split into a unit index, which picks a sprite from Defines.sprWeights, and
		// a value shown with two decimals, such as "12.50".
		Util.GetWeightUnit(friendRankingInfo.weightStack, ref unitIndex, ref unitValue);
		this.sprWeightUnit.spriteName = Defines.sprWeights[unitIndex];
		this.lblWeight.text = string.Format("{0:0.00}", unitValue);
		string platform = string.Empty;
        platform = "android";
		// Invading is enabled only if four tests pass: the friend's talkOs equals "android", the
		// friend is logged in, the player has at least FRIEND_RANKING_USE_GOLD gold, and both are
		// in the same league. Each test runs only if the one before it passed.
		bool flag = platform.CompareTo(friendRankingInfo.friendInfo.talkOs) == 0;
		if (flag)
		{
			flag = friendRankingInfo.login;
		}
		if (flag)
		{
			flag = (AccountInfo.gold >= GlobalData.FRIEND_RANKING_USE_GOLD);
		}
		if (flag)
		{
			flag = (AccountInfo.pawnInfo.league == league);
		}
		Util.SetButtonEnable(this.btnInvade.gameObject, flag);
		// When invading is disabled, the gold icon and cost are hidden and the disabled text is
		// shown in their place.
		this.sprGold.gameObject.SetActive(flag);
		this.lblGold.gameObject.SetActive(flag);
		this.lblDisable.gameObject.SetActive(!flag);
	}
}

using UnityEngine;
using Mn;
using MnLib;

public class UIRewardDeadItem : MonoBehaviour 
{
	public UILabel lblNickname = null;
	public UISprite sprImg = null;
	public MnDownloadTexture texProfile = null;
	public UISprite sprProfileEmpty = null;
	public UIButton btnBoast = null;
	public UILabel lblRanking = null;
	
	private FriendRankingInfo info = null;

	private void Awake()
	{
		lblNickname = Util.GetComponent<UILabel>( gameObject, "lbl_nickname");
		sprImg = Util.GetComponent<UISprite>( gameObject, "spr_img");
		texProfile = Util.GetComponent<MnDownloadTexture>( gameObject, "spr_img/tex_profile");
		sprProfileEmpty = Util.GetComponent<UISprite>( gameObject, "spr_img/spr_profile_empty");
		btnBoast = Util.GetComponent<UIButton>( gameObject, "btn_boast");
		UIEventListener.Get( btnBoast.gameObject).onClick = OnBoast;

		lblRanking = Util.GetComponent<UILabel>( gameObject, "lbl_ranking");
	}

	private void Start()
	{
	}

	private void OnBoast( GameObject go)
	{
		if ( info == null)
			return;

		if ( info.boast)
			return;
	}

	public void SetData( FriendRankingInfo info, int ranking, bool passed)
	{
		this.info = info;

		lblNickname.text = info.nickname;
		if ( info.uniqueID == AccountInfo.uniqueID)
		{
			sprImg.color = new Color( 0f, 1f, 0f);
			lblNickname.color = new Color( 1f, 174f/255f, 0f);
		}
		else
		{
			sprImg.color = Color.white;
			lblNickname.color = Color.white;
		}

		if ( string.IsNullOrEmpty( info.friendInfo.thumbnailImage))
		{
			sprProfileEmpty.gameObject.SetActive(true);
			texProfile.Clear();
		}
		else
		{
			sprProfileEmpty.gameObject.SetActive(false);
            texProfile.Refresh(info.friendInfo.thumbnailImage);
		}

		string strOs = string.Empty;
        #if UNITY_IPHONE 
		strOs = "ios";
		#else
		strOs = "android";
		#endif

		bool bIsVisible = strOs.CompareTo( info.friendInfo.talkOs) == 0 ? true:false;
		if ( bIsVisible == true)
			bIsVisible = passed;

		btnBoast.gameObject.SetActive( bIsVisible );
		lblRanking.gameObject.SetActive( !passed);


		Util.SetButtonEnable( btnBoast.gameObject, !info.boast);

		if ( !passed)
		{
			lblRanking.text = string.Format( Tm.Text("T_UI_REWARD_DEAD_RANKING"), ranking);
			if ( AccountInfo.uniqueID == info.uniqueID)
			{
				lblRanking.color = new Color( 1f, 174f/255f, 0f);
			}
			else
			{
				lblRanking.color = Color.white;
			}
		}
	}
}

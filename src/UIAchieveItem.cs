/*
 * Fills one achievement row. SetData looks up the row's child widgets and shows the achievement
 * title. It enables the reward button only when the achievement can be rewarded, and shows the
 * reward either as a gold amount or as a fish icon. Tapping the reward button checks the stored
 * state again, then sends a reward request for the stored achievement index.
 */
using UnityEngine;

public class UIAchieveItem : MonoBehaviour {

	GameObject goFish;
	GameObject goGold;
	public UILabel lblTitle;
	public UISprite sprFish;
	
	public UILabel lblGold;
	public UIButton btnReward;
	
	public AchieveInfo achieveInfo;
	
	// Use this for initialization
	void Awake () {
	
	}
	
	
	void Start()
	{
	}

	public void SetData(AchieveInfo achieveInfo)
	{
		this.achieveInfo = achieveInfo;

		var tableAchieve = achieveInfo.tblAchieve;

		// Widgets are looked up on every SetData call. The click handler is assigned rather than
		// added, so reusing the row for another achievement does not stack handlers.
		goFish = Util.FindGameObject(this.gameObject, "spr_back_fish");
		goGold = Util.FindGameObject(this.gameObject, "spr_back_gold");
		lblTitle = Util.GetComponent<UILabel>(this.gameObject, "spr_back_title/Label");
		lblGold = Util.GetComponent<UILabel>(this.gameObject, "spr_back_gold/Label");
		sprFish = Util.GetComponent<UISprite>(this.gameObject,"spr_back_fish/spr_fish");
		btnReward = Util.GetComponent<UIButton>(this.gameObject,"btn_reward");
		UIEventListener.Get(btnReward.gameObject).onClick = OnReward;
		
		lblTitle.text = Tm.Text(tableAchieve.TextKey);
		Util.SetButtonEnable(this.gameObject, "btn_reward", AchieveState.canReward == achieveInfo.state );
		
		if( tableAchieve.GetRewardType() == RewardType.Gold ) {
			goGold.SetActive(true);
			goFish.SetActive(false);
			
			// For a reward value of 500 the label reads X500.
			string gold = string.Format("X{0}", tableAchieve.RewardValue);
			lblGold.text = gold;
		}

		else if( tableAchieve.GetRewardType() == RewardType.Fish ) {
			goGold.SetActive(false);
			goFish.SetActive(true);

			var tableFish = TableManager.GetTableChar(tableAchieve.RewardValue);
			// The fish panel is already active at this point, so a missing fish entry leaves the
			// sprite with whatever name it had before.
			if( tableFish == null ) {
				return;
			}

			sprFish.spriteName = tableFish.IconName;
			sprFish.MakePixelPerfect();
		}
	}
	
	void OnReward(GameObject go)
	{
		if (achieveInfo.state != AchieveState.canReward)
			return;
		
		TMnSingleton<NetworkManager>.Instance.Send_AchieveReward(achieveInfo.index);
	}
}

/*
 * Shows one mail from AccountInfo.mailInfos in a detail popup and lets the player claim its
 * reward. OnShow takes the list index as customData, hides all three layout sections, then turns
 * on exactly one: the rank layout for WeekRank mail, the fish layout when the mail has a fish
 * reward, and otherwise the item grid. The index is kept so that OnGetItem can send the claim
 * request with that mail's key. The claim button shows only when there is something to claim and
 * the mail is not yet marked got.
 */
using UnityEngine;

public class UIMailDetail : MonoBehaviour
{
	UILabel lblTitle;
	UILabel lblDate;
	UILabel lblContent;

	GameObject goBtnGetItem;
	
	/// <summary>
	/// Index into AccountInfo.mailInfos, stored by OnShow; OnGetItem checks it against the list
	/// count again before using it.
	/// </summary>
	int index;

	/// <summary>
	/// Three helper sections, each bound to its child widgets in Awake, and only one of them is
	/// visible for a given mail.
	/// </summary>
	UIMailTypeRank mailTypeRank = new UIMailTypeRank();
	UIMailTypeFish mailTypeFish = new UIMailTypeFish();
	UIMailTypeItem mailTypeItem = new UIMailTypeItem();

	void Awake()
	{
		GameObject go = Util.FindGameObject(gameObject, "background_close");
		UIEventListener.Get(go).onClick = OnClose;
		
		go = Util.FindGameObject(gameObject, "btn_close");	
		UIEventListener.Get(go).onClick = OnClose;

        goBtnGetItem = Util.FindGameObject(gameObject, "btn_get_item");
		UIEventListener.Get(goBtnGetItem).onClick = OnGetItem;

		lblTitle = Util.GetComponent<UILabel>(gameObject, "spr_title/lbl_title");		
		lblDate = Util.GetComponent<UILabel>(gameObject, "lbl_date");
        lblContent = Util.GetComponent<UILabel>(gameObject, "lbl_content");

		// Must run before any OnShow, because OnShow writes straight into the sections' widgets.
		mailTypeRank.Init(gameObject);
		mailTypeFish.Init(gameObject);
		mailTypeItem.Init(gameObject);
	}
		
	void OnShow(object customData)
	{
		// customData must be a boxed int: a null throws NullReferenceException, and any other type
		// throws InvalidCastException.
		index = (int)customData;
		MailInfo info = AccountInfo.mailInfos[index];

		bool showBtn = false;
		// Fetched before the branch but only used when the mail is not WeekRank.
		MailReward fishReward = info.GetFishReward();

		lblTitle.text = info.title;
		// The localized format receives five arguments in this order: year, month, day, hour,
		// minute.
		lblDate.text = string.Format(Tm.Text("T_UI_MAIL_DATE"), info.date.Year, info.date.Month, info.date.Day, info.date.Hour, info.date.Minute);

		// The popup object is reused, so all sections are hidden first; otherwise a section from
		// the previously shown mail could stay visible.
		mailTypeRank.SetVisible(false);
		mailTypeFish.SetVisible(false);
		mailTypeItem.SetVisible(false);

		if (info.mailType == MailType.WeekRank)
		{
			mailTypeRank.SetVisible(true);

			TableWeekRanking tblWeekRanking = TableManager.GetTableWeekRanking(info.rank);

			// Only this branch treats content as a format string, with the nickname as {0}; any
			// braces in the content are read as placeholders.
			lblContent.text = string.Format(info.content, AccountInfo.nickname);

            // Both reward slots start hidden and are turned back on only for a nonzero reward, so
            // with gold 0 and fish 0 showBtn stays false.
            mailTypeRank.sprRewardGold.gameObject.SetActive(false);
            mailTypeRank.sprRewardFish.gameObject.SetActive(false);

			mailTypeRank.sprRankingIcon.spriteName = tblWeekRanking.IconName;
			mailTypeRank.sprRankingIcon.MakePixelPerfect();

			mailTypeRank.lblRank.text = string.Format(Tm.Text("T_UI_MAIL_ORDER"), info.rank);

			if (info.gold > 0)
			{
                mailTypeRank.sprRewardGold.gameObject.SetActive(true);
				mailTypeRank.lblRewardGold.text = info.gold.ToString();
				showBtn = true;
			}

			if (info.fish > 0)
			{
				TableChar tblChar = TableManager.GetTableChar(info.fish);

                mailTypeRank.sprRewardFish.gameObject.SetActive(true);
				mailTypeRank.sprFish.spriteName = tblChar.IconName;
				mailTypeRank.sprFish.MakePixelPerfect();

				mailTypeRank.sprGrade.spriteName = Defines.sprStars[tblChar.Grade];
				mailTypeRank.sprGrade.MakePixelPerfect();

				showBtn = true;
			}
		}
		else if (fishReward != null)
		{
			mailTypeFish.SetVisible(true);

			lblContent.text = info.content;

			{
				TableChar tblChar = TableManager.GetTableChar(fishReward.value);

                mailTypeFish.sprRewardFish.gameObject.SetActive(true);
				mailTypeFish.sprFish.spriteName = tblChar.IconName;
				mailTypeFish.sprFish.MakePixelPerfect();

				mailTypeFish.sprGrade.spriteName = Defines.sprStars[tblChar.Grade];
				mailTypeFish.sprGrade.MakePixelPerfect();

				mailTypeFish.lblFishName.text = tblChar.GetCharName();

				showBtn = true;
			}

		}
		else
		{
			mailTypeItem.SetVisible(true);
			lblContent.text = info.content;

			// Every slot is cleared first, then reward i fills slot i; the slot list must
			// therefore hold at least as many entries as there are rewards.
			for (int i = 0; i < mailTypeItem.items.Count; ++i)
			{
				mailTypeItem.items[i].root.SetActive(false);
			}

			for (int i = 0; i < info.rewards.Count; ++i)
			{
				var ui = mailTypeItem.items[i];
				ui.root.SetActive(true);
				
				switch (info.rewards[i].type)
				{
					case RewardType.Stat:
						ui.sprIcon.spriteName = Defines.sprStat;
						ui.lblCount.text = string.Format("X{0}", info.rewards[i].value);
						break;
					
					case RewardType.Gold:
						ui.sprIcon.spriteName = Defines.sprGold;
						ui.lblCount.text = string.Format("X{0}", info.rewards[i].value);
						break;
					
					// Fish rewards show no icon and always a count of 1; value is not displayed.
					case RewardType.Fish:
						ui.sprIcon.spriteName = string.Empty;
						ui.lblCount.text = string.Format("X{0}", 1);
						break;
						
					// Item rewards display count, whereas Stat and Gold display value; an item
					// with no table entry gets a blank icon.
					case RewardType.Item:
						TableItem tblItem = TableManager.GetTableItem(info.rewards[i].value);
                        if (tblItem != null)
                        {
						    ui.sprIcon.spriteName = tblItem.IconName;
                        }
                        else
                        {
                            ui.sprIcon.spriteName = string.Empty;
                        }
                        ui.lblCount.text = string.Format("X{0}", info.rewards[i].count);
						break;
				}
			}

			// For example, 3 rewards give true and an empty list gives false, whatever the switch
			// did.
			showBtn = (info.rewards.Count > 0);
		}

		// A mail with rewards that is already marked got shows no button.
		goBtnGetItem.SetActive(showBtn && !info.got);
	}

	void OnHide()
	{

	}

	void OnClose(GameObject go)
	{
		TSingleton<UIManager>.Instance.mailDetail.BeginHidingDirection();
	}	

	void OnGetItem(GameObject go)
	{
		if (index >= AccountInfo.mailInfos.Count) return;
		if (AccountInfo.mailInfos[index].got) return;

		// Only the request is sent here; got is not changed locally.
		TMnSingleton<NetworkManager>.Instance.Send_MailGetItem(AccountInfo.mailInfos[index].key);
	}
}

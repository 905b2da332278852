/*
 * Shows a special-event notice for a SpecialEventInfo, making visible only the image child whose
 * name equals the event table's Image. Closing sets tryingClose, so that OnHide chains to the next
 * notice, or else to the attendance popup or the help screen. Opening the contents hides the
 * notice without setting the flag, so no chaining happens. The hide-today toggle stores or removes
 * a per-notice entry stamped with the current ticks.
 */
using UnityEngine;
using System.Collections.Generic;

public class UINotice : MonoBehaviour
{
	UIToggle toggleHideToday;

	SpecialEventInfo info;
	/// <summary>
	/// Set by OnClose, then read and cleared in OnHide, so the chain runs once per close.
	/// </summary>
	bool tryingClose = false;

	/// <summary>
	/// Holds the images a1 and a2 in that order; their object names are compared with the table's
	/// Image.
	/// </summary>
	List<UITexture> uiImages = new List<UITexture>();

	void Awake()
	{
        GameObject go = Util.FindGameObject(gameObject, "background_close");
		UIEventListener.Get(go).onClick = OnClose;

		go = Util.FindGameObject(gameObject, "btn_close");
		UIEventListener.Get(go).onClick = OnClose;

		UITexture tex = null;
		tex = Util.GetComponent<UITexture>(gameObject, "a1");
		uiImages.Add(tex);
		UIEventListener.Get(tex.gameObject).onClick = OnOpenContents;

		tex = Util.GetComponent<UITexture>(gameObject, "a2");
		uiImages.Add(tex);
		UIEventListener.Get(tex.gameObject).onClick = OnOpenContents;

		toggleHideToday = Util.GetComponent<UIToggle>(gameObject, "check_hide_today");
		EventDelegate.Add(toggleHideToday.onChange, OnToggleHideToday);

	}

	void OnShow(object customData)
	{	
		info = (SpecialEventInfo)customData;

		TableSpecialEvent tblSpecialEvent =  TableManager.GetTableSpecialEvent(info.index);
		// With no table entry, image visibility stays as the previous show left it.
		if (tblSpecialEvent != null)
		{
			for (int i = 0; i < uiImages.Count; i++)
			{
				// For example, Image "a2" turns a1 off and a2 on; a name that matches neither
				// hides both.
				if (uiImages[i].name != tblSpecialEvent.Image)
				{
					uiImages[i].gameObject.SetActive(false);
					continue;
				}
				else
				{
					uiImages[i].gameObject.SetActive(true);
				}
			}
		}
	}

	void OnHide()
	{
		if (tryingClose)
		{
			tryingClose = false;
			// The next notice is chosen relative to the one just closed.
			SpecialEventInfo nextNotice = AccountInfo.GetNextNotice(info);
			if (nextNotice != null)
			{
				UIManager.ShowNotice(nextNotice);
			}
			else
			{
				if (AccountInfo.hasAttendanceReward)
				{
					TSingleton<UIManager>.Instance.attendance.Show(null);
					// Cleared after showing, so the attendance popup comes up only once from this
					// path.
					AccountInfo.hasAttendanceReward = false;
				}
                else if (!LocalInfo.HasWatchedTutorial)
                {
                    TSingleton<UIManager>.Instance.help.Show(null);
                }
			}
		}
	}

	void OnToggleHideToday()
	{
		if (UIToggle.current == null) return;
		// Ignores change events fired by any other toggle.
		if (!UIToggle.current.Equals(toggleHideToday)) return;

		if (info == null) return;

		if (toggleHideToday.value)
		{
			// DateTime.Now.Ticks is local time in 100-nanosecond units.
			LocalInfo.PushHideNotice(info.index, System.DateTime.Now.Ticks);
		}
		else
		{
			LocalInfo.PopHideNotice(info.index);
		}
	}

	void OnClose(GameObject go)
	{
		tryingClose = true;
		UIManager.HideNotice();
	}

	void OnOpenContents(GameObject go)
	{
		if (info == null) return;

		UIManager.HideNotice();

		// Uses the table reference held by info rather than the entry looked up in OnShow. None
		// opens the Url only when it is non-empty, InviteFriend opens it without that check, and
		// OpenEvent and FirstBuy show a not-available message.
		switch (info.tblSpecialEvent.SpecialEventType)
		{
			case SpecialEventType.None:
				if (!string.IsNullOrEmpty(info.tblSpecialEvent.Url))
				{
					Application.OpenURL(info.tblSpecialEvent.Url);
				}
				break;

			case SpecialEventType.OpenEvent:
				UIManager.Verify(Tm.Text("T_UI_COMMON_CANT_USE"));
				break;

			case SpecialEventType.FirstBuy:
				UIManager.Verify(Tm.Text("T_UI_COMMON_CANT_USE"));
				break;

			case SpecialEventType.InviteFriend:
				Application.OpenURL(info.tblSpecialEvent.Url);
				break;
		}
	}	
}

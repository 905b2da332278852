/*
 * Shows the player's unfinished achievements in a recycled list view. Each time the panel is shown
 * it rebuilds a filtered copy of the account's achievements. It then gives the list view two
 * callbacks: one reports how many rows there are, and one fills a row from the copy by index.
 * Tapping the back panel asks the UI manager to hide the panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIAchieve : MonoBehaviour {
	public CUIListView listView;
	
	
	List<AchieveInfo> achieves = new List<AchieveInfo>();
	
	void Awake() {
		GameObject goBack = Util.FindGameObject(gameObject, "back_pannel/background_close");
		UIEventListener.Get(goBack).onClick = OnClose;
	}
	
	void OnShow() {
		// Cleared first so that showing the panel again does not append the same achievements
		// twice.
		achieves.Clear();
		foreach( var achieveInfo in AccountInfo.achieves.Values ) {
			if( achieveInfo.state == AchieveState.completed ) {
				continue;
			}

			var tblAchieve = achieveInfo.tblAchieve;
			if( tblAchieve == null ) {
				continue;
			}

			// 조작 못하게 되있어면 리스트에 삽입하지 않는다.
			if( tblAchieve.AchieveType == (int)AchieveType.NoContolNoDamage ) {
				continue;
			}
			achieves.Add(achieveInfo);
		}

		// The callbacks are assigned before Init, so they are in place when the list view starts
		// using them.
		listView.OnUpdateItem = OnUpdateItem;
		listView.OnGetItemCount = OnGetItemCount;
		listView.Init();
		
		RefreshUI();
	}
	
	void OnHide() {	
	}
	
	public void RefreshUI() {

	}	

	public void OnUpdateItem(int index, GameObject go)  
	{
		// Row indexes past the filtered count are left as they are.
		if (index >= OnGetItemCount())
			return;

		UIAchieveItem item = go.GetComponent<UIAchieveItem>();
		item.SetData(achieves[index]);
	}

	public int OnGetItemCount()
	{
		return achieves.Count;
	}
	
	
	void OnClose(GameObject go) {
		TSingleton<UIManager>.Instance.achieve.BeginHidingDirection();
	}
}

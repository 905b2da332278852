/*
 * Shows the collection book as a list of fish groups, each marked by whether the player owns a
 * complete set of it. On show it fetches the group list and feeds the table entry of each owned
 * fish into a SetFishInfo. It then wires the list view callbacks. Closing hides the book and
 * reopens the fish picker.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIBook : MonoBehaviour {
	void Awake()
	{
		// 백판 누르면 닫기
		GameObject goBack = Util.FindGameObject(gameObject, "background_close");
		UIEventListener.Get(goBack).onClick = OnClose;

		// 닫기 버튼
		GameObject goClose = Util.FindGameObject(gameObject, "btn_close");
		UIEventListener.Get(goClose).onClick = OnClose;
	}

	// Use this for initialization
	void Start () {
		
	}
	
	public CUIListView listView;
	List<int> groupList;
	SetFishInfo setFishInfo;

	void OnShow() {
		groupList = TableManager.GetCharGroupList();
		
		setFishInfo = new SetFishInfo();

		TableChar tablechar = null;
		// Owned fish with no table entry are skipped.
		for(int i=0; i<AccountInfo.playerFishes.Count; i++)
		{
			tablechar = TableManager.GetTableChar(AccountInfo.playerFishes[i]);
			if (null == tablechar)
				continue;
			
			setFishInfo.Add(tablechar);
		}
		
		listView.OnUpdateItem = OnUpdateItem;
		listView.OnGetItemCount = OnGetItemCount;
		listView.Init();
	}
	
	void OnHide() {
	}

	public void OnUpdateItem(int index, GameObject go) {
		// Slots past the group count are hidden rather than filled.
		if (index >= OnGetItemCount()) {
			go.SetActive(false);
			return;
		}
		
		UIBookItem item = go.GetComponent<UIBookItem>();
		int group = groupList[index];
		item.SetData(group, setFishInfo.IsCompletedSet(group));
	}
	
	public int OnGetItemCount()
	{
		return groupList.Count;
	}

	void OnClose(GameObject go) {
		TSingleton<UIManager>.Instance.book.BeginHidingDirection();
		
		TSingleton<UIManager>.Instance.pickFish.Show(null);
	}

	public void RefreshUI() {
		listView.Refresh();
	}
}

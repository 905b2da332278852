/*
 * Lists the player's top fishes for choosing. OnShow collects a TableChar for each id in
 * AccountInfo.playerFishes and lets SetFishInfo pick the top ones. It then feeds them to the list
 * view through OnGetItemCount and OnUpdateItem.
 */
using UnityEngine;
using System.Collections.Generic;
using PathologicalGames;
using MnLib;

public class UISelectFish : MonoBehaviour 
{
	public CUIListView listView = null;
	private List< TableChar> topFishes;

	private void Awake()
	{
		GameObject go = Util.FindGameObject(gameObject, "background_close");
		UIEventListener.Get( go).onClick = OnClose;
		
		go = Util.FindGameObject( gameObject, "btn_close");
		UIEventListener.Get( go).onClick = OnClose;
	}

	private void Start()
	{
	}

	private void OnShow()
	{
		SetFishInfo setFishInfo = new SetFishInfo();

		TableChar table = null;
		for ( int i = 0; i < AccountInfo.playerFishes.Count; i++)
		{	
			table = TableManager.GetTableChar( AccountInfo.playerFishes[ i]);
			// Ids with no table entry are skipped.
			if ( table != null)
			{
				setFishInfo.Add( table);
			}
		}

		// topFishes stays null until OnShow runs, so OnGetItemCount and OnUpdateItem depend on it
		// having run first.
		topFishes = setFishInfo.GetTopFishes();

		listView.OnUpdateItem = OnUpdateItem;
		listView.OnGetItemCount = OnGetItemCount;
		listView.Init();
	}

	private void OnHide()
	{
	}

	public void OnUpdateItem( int index, GameObject go)
	{
		// Surplus rows the list view asks for are hidden instead of filled.
		if ( index >= OnGetItemCount())
		{
			go.SetActive( false);
			return;
		}

		UISelectFishItem uIFishItem = go.GetComponent<UISelectFishItem>();
		uIFishItem.SetData( topFishes[index]);
	}

	public int OnGetItemCount()
	{
		return topFishes.Count;
	}

	private void OnClose( GameObject go)
	{
        TSingleton< UIManager>.Instance.selectFish.BeginHidingDirection();
	}

	public void RefreshUI()
	{
		listView.Refresh();
	}
}

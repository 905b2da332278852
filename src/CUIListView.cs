using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// List of rows cloned from the inactive m_Item template under m_ItemList, one per item, each
/// filled by OnUpdateItem(index, row).
/// </summary>
public class CUIListView : MonoBehaviour
{
	public GameObject m_Item;
	public GameObject m_ItemList;

	public Func<int> OnGetItemCount;
	public Action<int, GameObject> OnUpdateItem;

	List<GameObject> rows = new List<GameObject>();

	// Builds every row anew.
	public void Init()
	{
		SetRowCount(0);
		Refresh();
	}

	// Adds or removes rows to match the item count, then fills them all again.
	public void Refresh()
	{
		m_Item.SetActive(false);
		int count = OnGetItemCount == null ? 0 : OnGetItemCount();
		SetRowCount(count);

		for (int i = 0; i < count; ++i)
		{
			if (OnUpdateItem != null)
				OnUpdateItem(i, rows[i]);
		}

		UIGrid uiGrid = m_ItemList.GetComponent<UIGrid>();
		if (uiGrid != null)
			uiGrid.Reposition();

		UITable uiTable = m_ItemList.GetComponent<UITable>();
		if (uiTable != null)
			uiTable.repositionNow = true;
	}

	void SetRowCount(int count)
	{
		while (rows.Count < count)
		{
			GameObject row = Instantiate(m_Item);
			// Rows are named by index so each can be found by path.
			row.name = m_Item.name + rows.Count;
			Util.AttachTo(m_ItemList, row);
			row.SetActive(true);
			rows.Add(row);
		}

		while (rows.Count > count)
		{
			GameObject row = rows[rows.Count - 1];
			rows.RemoveAt(rows.Count - 1);
			// Detached at once, because Destroy waits for the end of the frame and the grid
			// repositions now.
			row.transform.parent = null;
			Destroy(row);
		}
	}
}

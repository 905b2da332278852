// Stand-in for the NGUI add-ons the game uses: UIDraggablePanel2 (recycling list), UIListItem, UIListItemInfo, UITextListExt.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIListItem
{
	public GameObject Target;
}

public class UIListItemInfo : MonoBehaviour
{
	public int Value;
}

// A list of rows made from its first child (the row template), one under another every itemSize;
// rows are kept and reused by the next Init, and each is filled by the Init callback. No scrolling.
public class UIDraggablePanel2 : MonoBehaviour
{
	public delegate void OnUpdatePosition();

	public event OnUpdatePosition onUpdatePosition;
	public float itemSize = 100f;
	List<UIListItem> items = new List<UIListItem>();

	public void Init(int count, Action<UIListItem, int> callback)
	{
		for (int i = 0; i < count; i++)
		{
			if (i == items.Count)
			{
				UIListItem item = new UIListItem();
				item.Target = i == 0 ? transform.GetChild(0).gameObject : UnityEngine.Object.Instantiate<GameObject>(items[0].Target);
				item.Target.transform.SetParent(transform, false);
				items.Add(item);
			}
			items[i].Target.SetActive(true);
			items[i].Target.transform.localPosition = new Vector3(0f, -itemSize * i, 0f);
			callback(items[i], i);
		}
		for (int i = count; i < items.Count; i++)
			items[i].Target.SetActive(false);
	}

	// Back to the first row.
	public void ResetPosition()
	{
		if (onUpdatePosition != null)
			onUpdatePosition();
	}
}

public class UITextListExt : MonoBehaviour
{
	public UILabel textLabel;
	List<string> paragraphs = new List<string>();

	public void Clear()
	{
		paragraphs.Clear();
		Show();
	}

	public void Add(string text)
	{
		paragraphs.Add(text);
		Show();
	}

	// The label shows the paragraphs one under another; without textLabel, the label on this object.
	void Show()
	{
		UILabel label = textLabel != null ? textLabel : GetComponent<UILabel>();
		if (label != null)
			label.text = string.Join("\n", paragraphs);
	}
}

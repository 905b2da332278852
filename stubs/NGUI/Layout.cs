// Stand-in for NGUI's layout helpers: UIGrid, UITable, UICenterOnChild.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f, cellHeight = 200f;
	public bool hideInactive = true;
	bool mReposition;

	public bool repositionNow { set { mReposition |= value; } }

	void Start() { Reposition(); }

	void Update()
	{
		if (mReposition)
			Reposition();
	}

	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (!hideInactive || t.gameObject.activeInHierarchy)
				list.Add(t);
		}
		return list;
	}

	public Transform GetChild(int index)
	{
		List<Transform> list = GetChildList();
		return index < list.Count ? list[index] : null;
	}

	public void AddChild(Transform trans)
	{
		if (trans == null)
			return;
		trans.parent = transform;
		Reposition();
	}

	// Lays the children out from the top left, maxPerLine to a row (or column); 0 means one line.
	public virtual void Reposition()
	{
		mReposition = false;
		int x = 0, y = 0;
		foreach (Transform t in GetChildList())
		{
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal ? new Vector3(cellWidth * x, -cellHeight * y, z) : new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}

public class UITable : UIWidgetContainer
{
	public int columns;
	bool mReposition;

	public bool repositionNow { set { mReposition |= value; } }

	void Start() { Reposition(); }

	void LateUpdate()
	{
		if (mReposition)
			Reposition();
	}

	// Active children in rows of `columns` (0: one row); each column as wide and each row as tall as
	// the largest widget in it, children placed by their centres going right and down.
	void Reposition()
	{
		mReposition = false;
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
			if (transform.GetChild(i).gameObject.activeInHierarchy)
				list.Add(transform.GetChild(i));
		int cols = columns > 0 ? columns : Mathf.Max(list.Count, 1);
		Vector2[] size = new Vector2[list.Count];
		float[] colWidth = new float[cols], rowHeight = new float[list.Count / cols + 1];
		for (int i = 0; i < list.Count; i++)
		{
			foreach (UIWidget w in list[i].gameObject.GetComponentsInChildren<UIWidget>())
				size[i] = new Vector2(Mathf.Max(size[i].x, w.width), Mathf.Max(size[i].y, w.height));
			colWidth[i % cols] = Mathf.Max(colWidth[i % cols], size[i].x);
			rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], size[i].y);
		}
		float xOffset = 0f, yOffset = 0f;
		for (int i = 0; i < list.Count; i++)
		{
			// Sizes come only from the child widgets' width and height, ignoring their offsets and
			// scale, while NGUI's UITable measures each child's combined widget bounds and adds
			// padding.
			list[i].localPosition = new Vector3(xOffset + size[i].x * 0.5f, -yOffset - size[i].y * 0.5f, list[i].localPosition.z);
			xOffset += colWidth[i % cols];
			if ((i + 1) % cols == 0)
			{
				xOffset = 0f;
				yOffset += rowHeight[i / cols];
			}
		}
	}
}

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public OnCenterCallback onCenter;
	bool mStarted;

	public GameObject centeredObject { get; private set; }

	void Start()
	{
		mStarted = true;
		Recenter();
	}

	void OnEnable()
	{
		if (mStarted)
			Recenter();
	}

	// Centres the active child nearest the centre of the scroll view (the parent).
	void Recenter()
	{
		Vector3 center = transform.parent != null ? transform.parent.position : transform.position;
		Transform closest = null;
		float min = float.MaxValue;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			float d = (t.position - center).sqrMagnitude;
			if (t.gameObject.activeInHierarchy && d < min)
			{
				min = d;
				closest = t;
			}
		}
		if (closest != null)
			CenterOn(closest);
	}

	/// <summary>
	/// This only records the target and calls onCenter; NGUI's CenterOn also springs the scroll
	/// view so the target slides to its centre.
	/// </summary>
	public void CenterOn(Transform target)
	{
		centeredObject = target != null ? target.gameObject : null;
		if (onCenter != null)
			onCenter(centeredObject);
	}
}

/*
 * Forwards clicks on its own object to an optional onClick callback; key identifies the item when
 * a scroll list looks it up.
 */
using UnityEngine;
using System;

public class UIScrollItem : MonoBehaviour {
	public string key;
	public Action<GameObject> onClick;


	void Awake() {
		UIEventListener.Get(gameObject).onClick = OnClick;
	}

	void OnClick(GameObject go) {
		if( onClick != null ) {
			onClick(go);
		}
	}

	void OnPress(bool isPressed) {
	}
}

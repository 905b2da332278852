using UnityEngine;

/*
참고)
ScrollView 아이템은 무조건 OnClick만을 처리하기 때문에
MonoBehavior을 상속 받아 따로 처리
*/

public class UIScrollViewItem : MonoBehaviour {
	/// <summary>
	/// Forwards a click to rootObject as OnScrollViewOnClick, passing this item so the receiver can
	/// read info.
	/// </summary>
	public GameObject rootObject;				// 이벤트 받을 컴포넌트를 가진 곳
	public object info;							// 정보

	public void Set(GameObject rootObject, object info) {
		this.rootObject = rootObject;
		this.info = info;
	}

	void OnClick() {
		if( rootObject == null ) {
			return;
		}
		// DontRequireReceiver keeps a root without a handler from logging an error.
		rootObject.SendMessage("OnScrollViewOnClick", this, SendMessageOptions.DontRequireReceiver);
	}
}

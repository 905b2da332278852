/*
 * Scales whichever child a UICenterOnChild on the same object centers. On each centering, every
 * child is reset to unit scale and the centered one gets centerScaleX by centerScaleY. Without
 * that component, nothing is hooked up.
 */
using UnityEngine;

public class UIScrollViewCenterScale : MonoBehaviour {
	public float centerScaleX = 1;
	public float centerScaleY = 1;

	void Start() {
		var uiCenterOnChild = gameObject.GetComponent<UICenterOnChild>();
		if( uiCenterOnChild == null ) {
			return;
		}

		uiCenterOnChild.onCenter += OnCentered;
	}

	private void OnCentered(GameObject centeredObject) {
		var thisTransform = transform;
		int childCount = thisTransform.childCount;
		if( childCount == 0 ) {
			return;
		}

		for( int i=0, cnt=thisTransform.childCount; i<cnt; i++ ) {
			var childTransform = thisTransform.GetChild(i);
			childTransform.localScale = Vector3.one;
		}

		centeredObject.transform.localScale = new Vector3(centerScaleX, centerScaleY, 1);
	}
}

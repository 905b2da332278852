using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// Drag-driven horizontal list where the item nearest itemViewCamera is scaled up as the centre.
/// </summary>
public class UIScrollList : MonoBehaviour {

	public Transform itemRoot;				// itemList가 붙을 위치(zoom transform)
	public Vector3 itemSpacing;												// 대상들 사이의 간격
	public float itemScale = 1f;													// 위치 스케일
	public float itemCenterScale = 1.3f;											// 중앙 위치 스케일
	public float itemScaleTime;												// 스케일 조정시간

	public Camera itemViewCamera;													// 보여지는 대상들 바라보는 카메라(pivot은 원점!)
	public float cameraMoveFactorX = 0.01f;											// 드레그시 카메라 이동비율(델타값 * 비율)

	List<UIScrollItem> itemList = new List<UIScrollItem>();										// 보여지는 대상들 목록
	public Color disableColor = Color.gray;

	public Action<UIScrollItem> onChangedCenter;							// 중앙 대상 바뀌었을때 호출되는 델리게이트
	public Action<UIScrollItem> onCenterSortingOld, onCenterSortingNew;		// 중앙 대상이 바뀌면서 서로 교차하는 값이 될때

	UIScrollItem centerItem, centerItemOld;					// 중앙 대상들
	Coroutine centerCoroutine;					// 중앙 대상 스케일 변경 코루틴

	void OnDrag(Vector2 delta) {
		if( CanMove(delta) == false ) {
			return;
		}

		RefreshCenterItem();

		var pos = itemViewCamera.transform.localPosition;
		pos.x -= delta.x * cameraMoveFactorX;

		// Clamps the camera between the first item and one spacing past the last; the bound uses
		// Count, not Count - 1.
		if( pos.x < 0 ) {
			pos.x = 0;
		}
		if( pos.x > itemList.Count * itemSpacing.x ) {
			pos.x = itemList.Count * itemSpacing.x;
		}

		itemViewCamera.transform.localPosition = pos;
	}

	bool CanMove(Vector2 delta) {
		if( centerItem == null ) {
			return true;
		}		

		// 왼쪽으로 회전
		if( delta.x > 0 ) {
			if( itemList[0] != centerItem ) {
				return true;
			}
		}
		else {
			if( itemList[itemList.Count - 1] != centerItem ) {
				return true;
			}
		}

		return false;
	}

	public void SetCenterItem(string key) {
		// Keys are matched exactly with CompareTo; an item with a null key throws here.
		var result = itemList.Find( item => item.key.CompareTo(key) == 0 );
		if( result == null ) {
			return;
		}

		var cameraPos = itemViewCamera.transform.position;
		cameraPos.x = result.transform.position.x;
		itemViewCamera.transform.position = cameraPos;

		RefreshCenterItem();
	}
	
	// 해당 key의 순위를 반환
	public int GetOrder(string key) {
		// Returns -1 when no item has this key.
		return itemList.FindIndex( item => item.key.CompareTo(key) == 0 );
	}

	public void RefreshCenterItem() {
		var cameraPos = itemViewCamera.transform.position;

		// 카메라에서 가장 가까운 프리뷰 찾기 (회전을 위한 기준아이템)
		var shortestSqrDist = 100000f;			// 지금까지 가장 가까운 거리
		UIScrollItem curItem = null, nextCenterItem = null;
		for( int i=0; i<itemList.Count; i++ ) {
			curItem = itemList[i];
			var toItemPos = curItem.transform.position - cameraPos;
			var sqrDist = toItemPos.sqrMagnitude;

			// 지금까지 가장 가까운 거리보다 현재 대상이 가깝지 않으면
			if( sqrDist >= shortestSqrDist ) {
				continue;
			}

			// 거리가 가장 가까운 대상이 변경됐으면 갱신
			shortestSqrDist = sqrDist;
			nextCenterItem = curItem;
		}

		if( centerItem != nextCenterItem ) {
			// 전의 스케일 코루틴이 항상 돌고 있으면
			if( centerCoroutine != null ) {
				// 강제로 크기 조정
				if( centerItemOld != null ) {
					centerItemOld.transform.localScale = Vector3.one * itemScale;
				}
				if( centerItem != null ) {
					centerItem.transform.localScale = Vector3.one * itemCenterScale;
				}

				// 강제로 앞 뒤 처리
				if( onCenterSortingOld != null ) {
					onCenterSortingOld(centerItemOld);
				}
				if( onCenterSortingNew != null ) {
					onCenterSortingNew(centerItem);
				}

				StopCoroutine( centerCoroutine );
			}

			// 스케일 변경 코루틴 시작
			centerItemOld = centerItem;
			centerItem = nextCenterItem;
			centerCoroutine = StartCoroutine( ProcCenterScale() );

			// 델리게이트 호출
			if( onChangedCenter != null ) {
				onChangedCenter(centerItem);
			}
		}
	}

	IEnumerator ProcCenterScale() {
		float elapsedTime = 0f;
		float t = 0f;
		float beginOld = centerItemOld == null ? 0f : centerItemOld.transform.localScale.x;
		float beginNew = centerItem == null ? 0f : centerItem.transform.localScale.x;
		// With itemScaleTime 0 the loop never runs and the final scales below are set at once.
		while( elapsedTime < itemScaleTime ) {
			t = elapsedTime / itemScaleTime;
			if( centerItemOld != null ) {
				centerItemOld.transform.localScale = Vector3.one * Mathf.Lerp( beginOld, itemScale, t );
				// Sorting callbacks fire on every frame after the halfway point, not once.
				if( t > 0.5f && onCenterSortingOld != null ) {
					onCenterSortingOld(centerItemOld);
				}
			}

			if( centerItem != null ) {
				centerItem.transform.localScale = Vector3.one * Mathf.Lerp( beginNew, itemCenterScale, t );
				if( t > 0.5f && onCenterSortingNew != null ) {
					onCenterSortingNew(centerItem);
				}
			}

			elapsedTime += Time.deltaTime;
			yield return null;
		}
		if( centerItemOld != null ) {
			centerItemOld.transform.localScale = Vector3.one * itemScale;
		}
		if( centerItem != null ) {
			centerItem.transform.localScale = Vector3.one * itemCenterScale;
		}

		centerCoroutine = null;
	}

	public void Push(UIScrollItem item) {
		var itemTransform = item.transform;
		// 캐릭터 생성위치 설정(x축이 itemSpacing * n을 유지하고 있음 - n은 이후의 item 개수)
		Util.AttachTo( itemRoot, itemTransform );
		// Position comes from the count before adding; e.g. the first item sits at zero, the
		// second at itemSpacing.
		itemTransform.localPosition = itemSpacing * itemList.Count;
		itemTransform.localScale = Vector3.one * itemScale;

		itemList.Add( item );
	}
}

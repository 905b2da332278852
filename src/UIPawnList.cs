/*
 * Shows character models in a horizontal row that the user moves through by dragging, which slides
 * a camera along x. Pawns load one by one; each finished load places its model at its index times
 * pawnSpacing and appends it. Once every requested load has arrived, the camera centers on the
 * account's character or on the first pawn. After each drag or centering, the pawn nearest the
 * camera becomes the center pawn. A coroutine then grows it to centerScale while shrinking the
 * previous center to pawnScale, and onChangedCenter is told of the change.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class UIPawnList : MonoBehaviour {

	public Transform pawnParent;								// 카메라 이동의 기준 대상 위치
	public Vector3 pawnSpacing;									// 대상들 사이의 간격
	public Camera pawnCamera;

	List<PawnUI> pawnList = new List<PawnUI>();					// 대상들
	/// <summary>
	/// Number of pawns requested that have a valid table entry. It is compared with pawnList.Count
	/// to tell when all loads have finished.
	/// </summary>
	int totalCount;												// 총 수

	public float pawnScale = 100f;
	public float centerScale = 200;
	public float scaleTime = 0.5f;
	public float moveFactorX = 0.01f;
	public Color disableColor = Color.gray;

	PawnUI centerPawnUI, centerPawnUIOld;
	public Action<PawnUI> onChangedCenter;

	/// <summary>
	/// The running scale coroutine, or null once it has finished. RefreshCenterPawnUI uses it to
	/// tell whether a transition was cut short.
	/// </summary>
	Coroutine centerCoroutine;

	// 초기화 완료 됐는지
	public bool completed {
		get { return totalCount == pawnList.Count; }
	}

	// Use this for initialization
	void Start () {
	
	}

	private void OnHide () {
		
	}

	void OnPress(bool isDown) {
	}

	void OnDrag(Vector2 delta) {
		if( CanMove(delta) == false ) {
			return;
		}

		// The center is recomputed from the camera position before this drag moves the camera, so
		// it reflects where the camera was before this drag.
		RefreshCenterPawnUI();

		var pos = pawnCamera.transform.position;
		// The camera moves against the drag. With moveFactorX 0.01, a 100-pixel drag moves it 0.1
		// units.
		pos.x -= delta.x * moveFactorX * 0.1f;
		pawnCamera.transform.position = pos;
	}

	/// <summary>
	/// Stops dragging past either end. A positive delta moves the camera left and is refused once
	/// the first pawn is centered. A zero or negative delta is refused once the last pawn is
	/// centered. With no center yet, any drag is allowed.
	/// </summary>
	bool CanMove(Vector2 delta) {
		if( centerPawnUI == null ) {
			return true;
		}		

		// 왼쪽으로 회전
		if( delta.x > 0 ) {
			if( pawnList[0] != centerPawnUI ) {
				return true;
			}
		}
		else {
			if( pawnList[ pawnList.Count - 1 ] != centerPawnUI ) {
				return true;
			}
		}

		return false;
	}

	void SetCenterPawnUI(int charTableIndex) {
		// Only the camera's x is moved onto the pawn. The nearest-pawn search that follows then
		// picks this pawn as the center.
		var result = pawnList.Find( item => item.tblChar.Index == charTableIndex );
		if( result == null ) {
			return;
		}

		var pos = pawnCamera.transform.position;
		pos.x = result.transform.position.x;
		pawnCamera.transform.position = pos;

		RefreshCenterPawnUI();
	}

	void RefreshCenterPawnUI() {
		var cameraPos = pawnCamera.transform.position;

		// 카메라에서 가장 가까운 프리뷰 찾기 (회전을 위한 기준프리뷰)
		var shortestSqrDist = 100000f;			// 지금까지 가장 가까운 거리
		PawnUI curPawnUI = null, nextCenterPawnUI = null;
		for( int i=0; i<pawnList.Count; i++ ) {
			curPawnUI = pawnList[i];
			var toPawnPos = curPawnUI.transform.position - cameraPos;
			var sqrDist = toPawnPos.sqrMagnitude;

			// 지금까지 가장 가까운 거리보다 현재 대상이 가깝지 않으면
			if( sqrDist >= shortestSqrDist ) {
				continue;
			}

			// 거리가 가장 가까운 대상이 변경됐으면 갱신
			shortestSqrDist = sqrDist;
			nextCenterPawnUI = curPawnUI;
		}

		// If the center changes while a transition is still running, that transition's final
		// scales and sort orders are applied at once before it is stopped. This way the new
		// coroutine never starts from half-way scales.
		if( centerPawnUI != nextCenterPawnUI ) {
			// 전의 스케일 코루틴이 항상 돌고 있으면
			if( centerCoroutine != null ) {
				// 강제로 크기 조정
				if( centerPawnUIOld != null ) {
					centerPawnUIOld.transform.localScale = Vector3.one * pawnScale;
					centerPawnUIOld.SetSortingOrder(0);
				}
				if( centerPawnUI != null ) {
					centerPawnUI.transform.localScale = Vector3.one * centerScale;
					centerPawnUI.SetSortingOrder(1);
				}

				StopCoroutine( centerCoroutine );
			}

			// 스케일 변경 코루틴 시작
			centerPawnUIOld = centerPawnUI;
			// The new coroutine reads its start scales from these two fields, so they must be
			// assigned before it starts.
			centerPawnUI = nextCenterPawnUI;
			centerCoroutine = StartCoroutine( ProcCenterScale() );

			if( onChangedCenter != null ) {
				onChangedCenter(centerPawnUI);
			}
		}
	}

	IEnumerator ProcCenterScale() {
		float elapsedTime = 0f;
		float t = 0f;
		// Start scales are taken from the current transforms; a null pawn uses 0 and is skipped
		// below.
		float beginOld = centerPawnUIOld == null ? 0f : centerPawnUIOld.transform.localScale.x;
		float beginNew = centerPawnUI == null ? 0f : centerPawnUI.transform.localScale.x;
		while( elapsedTime < scaleTime ) {
			// With scaleTime 0.5 and 0.25 seconds elapsed, t is 0.5, and a pawn growing from 100
			// to 200 is at 150.
			t = elapsedTime / scaleTime;
			if( centerPawnUIOld != null ) {
				centerPawnUIOld.transform.localScale = Vector3.one * Mathf.Lerp( beginOld, pawnScale, t );
				// Sort orders switch once the transition passes halfway and are set again on every
				// later frame.
				if( t > 0.5f ) {
					centerPawnUIOld.SetSortingOrder(0);
				}
			}

			if( centerPawnUI != null ) {
				centerPawnUI.transform.localScale = Vector3.one * Mathf.Lerp( beginNew, centerScale, t );
				if( t > 0.5f ) {
					centerPawnUI.SetSortingOrder(1);
				}
			}

			// The last frame sees t just below 1, so the final scales are set after the loop.
			elapsedTime += Time.deltaTime;
			yield return null;
		}
		if( centerPawnUIOld != null ) {
			centerPawnUIOld.transform.localScale = Vector3.one * pawnScale;
		}
		if( centerPawnUI != null ) {
			centerPawnUI.transform.localScale = Vector3.one * centerScale;
		}

		// Cleared so that a later center change knows no transition is running.
		centerCoroutine = null;
	}

	public void ClearPawns() {
		// Each pawn is detached from its parent before it is destroyed, and the expected count is
		// reset to zero.
		while( pawnList.Count != 0 ) {
			var pawn = pawnList[0];
			pawnList.RemoveAt(0);
			pawn.transform.parent = null;
			Destroy( pawn.gameObject );
		}
		totalCount = 0;
	}

	public void CreatePawns(List<PawnUIInfo> charList, Action<PawnUI> fnChangedCenter) {
		ClearPawns();

		// The callback is replaced, not added to.
		onChangedCenter = fnChangedCenter;

		for( int i=0; i<charList.Count; i++ ) {
			CreatePawn( charList[i] );
		}
	}

	void CreatePawn(PawnUIInfo pawnUIInfo) {
		var tblChar = TableManager.GetTableChar( pawnUIInfo.charTableIndex );
		if( tblChar == null ) {
			return;
		}
		// Counted before the load is requested, so completed stays false until this pawn's load
		// callback appends it.
		++totalCount;

		// The pawn info travels with the request as custom data and is read back in OnCompleted.
		Storage.Load( RscType.Pawn, RscPathType.Resources, tblChar.Resource, OnCompleted, pawnUIInfo );
	}

	void OnCompleted(Storage.Result result) {
		var pawnUIInfo = result.customData as PawnUIInfo;

		var tblChar = TableManager.GetTableChar( pawnUIInfo.charTableIndex );
		// 리소스 생성
		var pawnObject = Storage.Create( RscType.Pawn, result.data.rscName );
		if( pawnObject == null ) {
			return;
		}
		// 프리뷰를 리스트에 추가
		var pawnTransform = pawnObject.transform;
		Util.AttachTo( pawnParent, pawnTransform );
		// 캐릭터 생성위치 설정(x축이 pawnSpacing * n을 유지하고 있음 - n은 pawn 개수)
		pawnTransform.localPosition = pawnSpacing * pawnList.Count;
		pawnTransform.localScale = Vector3.one * pawnScale;

		var pawnUI = pawnObject.AddComponent<PawnUI>();
		pawnUI.InitData( tblChar, pawnUIInfo.possession );
		pawnList.Add( pawnUI );


		// 초기화가 끝났으면
		if( completed ) {
			// 서버에 보고된 캐릭터로 설정
			if( AccountInfo.pawnInfo != null && AccountInfo.pawnInfo.tableIndex > 0 ) {
				// A table index above 0 counts as a chosen character; otherwise the first pawn in
				// the row is centered.
				SetCenterPawnUI( AccountInfo.pawnInfo.tableIndex );
			}
			// 서버에 보고 된 캐릭터가 없으면 0번째
			else if( pawnList.Count > 0 ) {
				SetCenterPawnUI( pawnList[0].tblChar.Index );
			}
			// 캐릭터가 한개도 없으면 회전 초기화만
			else {
				RefreshCenterPawnUI();
			}
		}
	}

	public void RefreshPawnUIState() {
		PawnUI pawnUI = null;
		for( int i=0; i<pawnList.Count; i++ ) {
			pawnUI = pawnList[i];
			// Marks every pawn as owned and restores its full color.
			pawnUI.possession = true;
			pawnUI.SetColor(Color.white);
		}
	}

	/// <summary>
	/// Hides every pawn except the current center; nothing in this class makes them active again.
	/// </summary>
	public void HidePawnUIExceptCenter() {
		for( int i=0; i<pawnList.Count; i++ ) {
			if( pawnList[i] == centerPawnUI ) {
				continue;
			}

			pawnList[i].gameObject.SetActive(false);
		}
	}
}

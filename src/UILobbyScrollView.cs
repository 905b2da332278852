/*
 * Lobby panel with a draggable character list and a loading progress bar. Awake finds the scroll
 * view, slider and label by child path and subscribes to scroll position updates. Update copies
 * Storage.progress into the slider every frame. InitUIForCreateAccount hides the progress widgets
 * and fills the list from the initial character IDs, while InitUIForLogin shows the progress
 * widgets.
 */
using UnityEngine;
using System.Collections.Generic;

public class UILobbyScrollView : MonoBehaviour
{
	public class ItemData
	{
		public TableChar tblChar;
	}

	private UIDraggablePanel2 scrollView;

	private UISlider sliderProgress;

	private UILabel lblState;

	protected GameObject centeredObject;

	private void Awake()
	{
		scrollView = Util.GetComponent<UIDraggablePanel2>(gameObject, "root_fish_list/scrollview");
		sliderProgress = Util.GetComponent<UISlider>(gameObject, "progress");
		lblState = Util.GetComponent<UILabel>(gameObject, "lblState");

		scrollView.onUpdatePosition += OnUpdatePosition;
	}

	private void OnShow()
	{
		SceneLobby sceneLobby = TMnSingleton<SceneManager>.Instance.current as SceneLobby;
		if (sceneLobby == null)
			return;
	}

	private void Update()
	{
		sliderProgress.value = Storage.progress;
	}
	
	void OnDestroy()
	{
		centeredObject = null;
	}

	public void SetStateText(string textKey)
	{
		lblState.text = Tm.Text(textKey);
	}

	public void ShowProgress(bool visible)
	{
		lblState.gameObject.SetActive(visible);
		sliderProgress.gameObject.SetActive(visible);
	}

	/// <summary>
	/// 계정 생성 화면을 위한 셋팅
	/// </summary>
	public void InitUIForCreateAccount()
	{
		ShowProgress(false);

		List<ItemData> items = new List<ItemData>();
		for (int i = 0; i < GlobalData.INIT_USER_FISHES.Count; i++)
		{
			ItemData item = new ItemData();
			item.tblChar = TableManager.GetTableChar(GlobalData.INIT_USER_FISHES[i]);
			items.Add(item);
		}

		// For each data index, the callback writes the character's name into the list item and
		// stores its table index in the item's UIListItemInfo; rows whose character lookup
		// returned null are left unchanged.
		scrollView.Init(items.Count, (listItem, index) =>
		{
			ItemData data = items[index];
			if (data == null)
				return;

			if (data.tblChar == null)
				return;

			// 영역 정보에 맞게 조정
			UIListItemInfo info = Util.GetComponent<UIListItemInfo>(listItem.Target);
			if (info != null)
			{
				// 물고기 이름
				UILabel lbl = Util.GetComponent<UILabel>(listItem.Target, "/lbl_name");
				lbl.text = data.tblChar.GetCharName();

				// 인덱스 정보 셋팅
				info.Value = data.tblChar.Index;
			}
		});

		scrollView.ResetPosition();
	}

	public void InitUIForLogin()
	{
		ShowProgress(true);
	}

	private void OnUpdatePosition()
	{
		OnCenter(centeredObject);
	}

	void OnCenter(GameObject centeredObject)
	{
		this.centeredObject = centeredObject;
	}
}

/*
 * Fills one book page for a fish group. Each grade slot child, named "1" upward, is wrapped in a
 * UIFish; unused leading slots are hidden, and the group's entries are placed in the trailing
 * slots at the anchors chosen by entry count.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIBookItem : MonoBehaviour {
	UILabel lblFishName;

	public GameObject[] goPos4 = new GameObject[4];
	public GameObject[] goPos3 = new GameObject[3];
	public GameObject[] goPos2 = new GameObject[2];
	UIFish[] uiFishes = new UIFish[Defines.charMaxGrade];

	void Awake() {
	}

	void Start() {
	}
	
	/// <summary>
	/// Entries fill the last slots, so with a maximum of 4 and a group of 3, slot 0 is hidden and
	/// slots 1 to 3 are used. The final entry counts as owned only when isCompletedSet is true.
	/// </summary>
	public void SetData(int group, bool isCompletedSet) {
		for (int i = 0; i < Defines.charMaxGrade; i++) {
			uiFishes[i] = new UIFish();
			uiFishes[i].Load(gameObject, (i+1).ToString());
		}
		lblFishName = Util.GetComponent<UILabel>(gameObject, "lbl_fish_name");
		
		List<TableChar> list = TableManager.GetCharTableListByGroup(group);
		
		// unactivate unused fish
		int emptyCnt = Defines.charMaxGrade - list.Count;
		for (int i = 0; i < emptyCnt; i++) {
			uiFishes[i].Show(false);
		}

		if (list.Count > 0) {
			lblFishName.text = list[0].GetCharName();
		}

		GameObject[] poses = GetPositions(list);
		
		UIFish uiFish = null;
		bool possesion = false;
		for (int i = 0; i < list.Count; i++) {
			uiFish = uiFishes[emptyCnt + i];
			possesion = AccountInfo.HasFish(list[i].Index);
			// set Completed
			if (i == list.Count-1) {
				possesion = isCompletedSet;
			}
			uiFish.Show(true);
			uiFish.Init(list[i], possesion);
			uiFish.SetPosition(poses[i].transform.position);
		}
	}
	
	GameObject[] GetPositions(List<TableChar> list) {
		if (list.Count == 4) return goPos4;
		if (list.Count == 3) return goPos3;
		if (list.Count == 2) return goPos2;
		return null;
	}
}

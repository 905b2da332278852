/*
 * Fish detail popup. OnShow receives a TableChar, fills the name, grade, description and skill
 * rows, then blocks the screen while the fish model loads. OnCompleted attaches the model at scale
 * 70 under widgetFish and unblocks the screen. Closing hides the popup and shows the book again.
 */
using UnityEngine;

public class UIFishDetail : MonoBehaviour {
	UILabel lblFishName;
	UISprite sprStar;
	UILabel lblFishDesc;
	
	UISprite sprSkill1;
	UILabel lblSkillDesc1;
	UISprite sprSkill2;
	UILabel lblSkillDesc2;
	
	UIWidget widgetFish;
	
	void Awake () {
		GameObject go = Util.FindGameObject(gameObject, "background_close");
		UIEventListener.Get(go).onClick = OnClose;
		go = Util.FindGameObject(gameObject, "btn_close");
		UIEventListener.Get(go).onClick = OnClose;

		lblFishName = Util.GetComponent<UILabel>(gameObject, "lbl_fish_name");
		sprStar = Util.GetComponent<UISprite>(gameObject, "lbl_fish_name/spr_star");
		lblFishDesc = Util.GetComponent<UILabel>(gameObject, "lbl_fish_desc");
		
		sprSkill1 = Util.GetComponent<UISprite>(gameObject, "spr_skill1");
		lblSkillDesc1 = Util.GetComponent<UILabel>(gameObject, "spr_skill1/lbl_skill_desc");
		
		sprSkill2 = Util.GetComponent<UISprite>(gameObject, "spr_skill2");
		lblSkillDesc2 = Util.GetComponent<UILabel>(gameObject, "spr_skill2/lbl_skill_desc");
		
		widgetFish = Util.GetComponent<UIWidget>(gameObject, "widget_fish");
	}
	
	/// <summary>
	/// customData must be a TableChar. A skill row is hidden only when its index is not positive;
	/// the label shows the skill name.
	/// </summary>
	void OnShow(object customData) {
		TableChar tblChar = customData as TableChar;
		lblFishName.text = tblChar.GetCharName();
		
		sprStar.spriteName = Defines.sprStarsFlat[tblChar.Grade];
		sprStar.MakePixelPerfect();
		
		lblFishDesc.text = tblChar.GetCharDesc();
		
		if (tblChar.NaturalSkill1 > 0) {
			TableSkill tblSkill = TableManager.GetTableSkill(tblChar.NaturalSkill1);
			if (tblSkill != null) {
				sprSkill1.gameObject.SetActive(true);
				sprSkill1.spriteName = tblSkill.IconName;
				lblSkillDesc1.text = tblSkill.GetSkillName();
			}
		} else {
			sprSkill1.gameObject.SetActive(false);
		}
		if (tblChar.NaturalSkill2 > 0) {
			TableSkill tblSkill = TableManager.GetTableSkill(tblChar.NaturalSkill2);
			if (tblSkill != null) {
				sprSkill2.gameObject.SetActive(true);
				sprSkill2.spriteName = tblSkill.IconName;
				lblSkillDesc2.text = tblSkill.GetSkillName();
			}
		} else {
			sprSkill2.gameObject.SetActive(false);
		}
		
		UIManager.BlockScreen(true);
		// The previous model is removed before the new load, so only one fish is displayed.
		NGUITools.DestroyChildren(widgetFish.transform);
		Storage.Load(RscType.Pawn, RscPathType.Resources, tblChar.Resource, OnCompleted, tblChar);
	}
	
	void  OnHide() {
	}
	
	/// <summary>
	/// The screen is unblocked whether or not the model could be created.
	/// </summary>
	void  OnCompleted(Storage.Result result) {
		TableChar tblChar = result.customData as TableChar;

		GameObject go = Storage.Create(RscType.Pawn, result.data.rscName);
		if (go == null) {
			UIManager.BlockScreen(false);
		} else {
			Util.ChangeLayersRecursively(go.transform, Defines.layerUI);
			PawnUI pawnUI = go.AddComponent<PawnUI>();
			pawnUI.InitData(tblChar, true);
			
			Util.AttachTo(widgetFish.transform, go.transform);
			go.transform.localScale = Vector3.one * 70f;
		}

		UIManager.BlockScreen(false);
	}
	
	void OnClose(GameObject go)
	{
		TSingleton<UIManager>.Instance.fishDetail.BeginHidingDirection();
		TSingleton<UIManager>.Instance.book.Show();
	}
}

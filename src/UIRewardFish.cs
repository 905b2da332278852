/*
 * Shows a popup for a fish character received as a TableChar, with grade stars, name, description
 * and up to two natural skills. A comment line differs at the maximum grade. It then loads the
 * character's pawn resource asynchronously and blocks the screen until OnCompleted places the
 * model under widgetFish. Closing starts hiding and, if the pick-fish panel is visible, re-enables
 * its OK button.
 */
using UnityEngine;
using PathologicalGames;
using Mn;
using MnLib;

public class UIRewardFish : MonoBehaviour
{
	private UISprite sprStar = null;
	private UILabel lblFishName = null;
	private UILabel lblComment = null;
	private UILabel lblFishDesc = null;
	private UISprite sprSkill1 = null;
	private UILabel lblSkillDesc1 = null;
	private UISprite sprSkill2 = null;
	private UILabel lblSkillDesc2 = null;
	private UIWidget widgetFish = null;

	private void Awake()
	{
		GameObject go = Util.FindGameObject(gameObject, "background_close");
		UIEventListener.Get( go).onClick = OnClose;

		go = Util.FindGameObject( gameObject, "btn_close");
		UIEventListener.Get( go).onClick = OnClose;

		sprStar = Util.GetComponent<UISprite>( gameObject, "spr_star");
		lblFishName = Util.GetComponent<UILabel>( gameObject, "lbl_fish_name");
		lblComment = Util.GetComponent<UILabel>( gameObject, "lbl_comment");
		lblFishDesc = Util.GetComponent<UILabel>( gameObject, "lbl_fish_desc");
		sprSkill1 = Util.GetComponent<UISprite>( gameObject, "spr_skill1");
		lblSkillDesc1 = Util.GetComponent<UILabel>( gameObject, "spr_skill1/lbl_skill_desc");
		sprSkill2 = Util.GetComponent<UISprite>( gameObject, "spr_skill2");
		lblSkillDesc2 = Util.GetComponent<UILabel>( gameObject, "spr_skill2/lbl_skill_desc");
		widgetFish = Util.GetComponent<UIWidget>( gameObject, "widget_fish");
	}

	private void OnShow( object customData)
	{
        TableChar character = customData as TableChar;

		// Grade indexes Defines.sprStarsFlat directly, so it must lie within that array.
		sprStar.spriteName = Defines.sprStarsFlat[ character.Grade];
		sprStar.MakePixelPerfect();

		lblFishName.text = character.GetCharName();
		if ( character.Grade == Defines.charMaxGrade)
			lblComment.text = Tm.Text( "T_UI_REWARD_FISH_SET");
		else
			lblComment.text = Tm.Text( "T_UI_REWARD_FISH_NORMAL");
		
		lblFishDesc.text = character.GetCharDesc();

		// A skill id above zero with a found table shows that skill; if no table is found, the
		// slot keeps whatever active state it had before.
		if ( character.NaturalSkill1 > 0)
		{
			TableSkill table = TableManager.GetTableSkill( character.NaturalSkill1);
			if ( table != null)
			{
				sprSkill1.gameObject.SetActive(true);
				sprSkill1.spriteName = table.IconName;
				lblSkillDesc1.text = table.GetSkillName();
			}
		}
		else
		{
			sprSkill1.gameObject.SetActive(false);
		}

		if ( character.NaturalSkill2 > 0)
		{
			TableSkill table = TableManager.GetTableSkill( character.NaturalSkill2);
			if ( table != null)
			{
				sprSkill2.gameObject.SetActive(true);
				sprSkill2.spriteName = table.IconName;
				lblSkillDesc2.text = table.GetSkillName();
			}
		}
		else
		{
			sprSkill2.gameObject.SetActive(false);
		}

		// Input stays blocked from here until OnCompleted runs, and both of its exits unblock it.
		UIManager.BlockScreen( true);

		// Removes any model from an earlier showing before the new one is attached.
		NGUITools.DestroyChildren(widgetFish.transform);

        // The character is passed as custom data and comes back in result.customData, so
        // OnCompleted needs no field to find it.
        Storage.Load(RscType.Pawn, RscPathType.Resources, character.Resource, OnCompleted, character);
	}

	private void OnHide()
	{
	}

	private void OnCompleted( Storage.Result result)
	{
        TableChar tblChar = result.customData as TableChar;
		
		GameObject go = Storage.Create( RscType.Pawn, result.data.rscName);
		// If creation fails the screen is unblocked and no model is shown.
		if ( go == null)
		{
			UIManager.BlockScreen( false);
			return;
		}
		
		// Moved to the top UI layer so the UI camera draws the model over the panel.
		Util.ChangeLayersRecursively( go.transform, Defines.layerUITop);
		
		PawnUI pawn = go.AddComponent< PawnUI>();
		pawn.InitData( tblChar, true);
		
		Util.AttachTo( widgetFish.transform, go.transform);
        // Scale is set after attaching, so it is the final local scale under widgetFish.
        go.transform.localScale = Vector3.one * 50f;
		
		UIManager.BlockScreen( false);
	}

	private void OnClose( GameObject go)
	{
		TSingleton<UIManager>.Instance.rewardFish.BeginHidingDirection();

		// The pick-fish OK button is re-enabled only while that panel is still visible.
		if ( TSingleton< UIManager>.Instance.pickFish.IsVisible())
		{
			UIPickFish uiPickFish = TSingleton< UIManager>.Instance.pickFish.GetComponent<UIPickFish>();
			uiPickFish.EnableOkButton();
		}
	}
	
}

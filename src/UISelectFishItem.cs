/*
 * Fills one row of the fish selection list from a TableChar. When its select button is pressed, it
 * sends the character's Index to the station panel and closes the list.
 */
using UnityEngine;
using MnLib;

public class UISelectFishItem : MonoBehaviour
{
	private UISprite sprBack = null;
	private UISprite sprFish = null;
	private UISprite sprStar = null;
	private UILabel lblFishName = null;
	private UILabel lblFishDesc = null;
	private UISprite sprSkill1 = null;
	private UILabel lblSkill1 = null;
	private UISprite sprSkill2 = null;
	private UILabel lblSkill2 = null;

	private TableChar tblChar = null;
	private bool loaded = false;

	private void Awake()
	{

	}

	private void Start()
	{
	}

	/// <summary>
	/// Binds the click handler and finds the child widgets on the first SetData call; the loaded
	/// flag makes later calls return at once, so the handler is not bound twice.
	/// </summary>
	private void LoadObject()
	{
		if ( loaded)
			return;

		GameObject go = null;
		go = Util.FindGameObject( gameObject, "btn_select");
		UIEventListener.Get( go).onClick = OnChoose;
		
		sprBack = Util.GetComponent<UISprite>( gameObject, "spr_back");
		sprFish = Util.GetComponent<UISprite>( gameObject, "spr_fish");
		sprStar = Util.GetComponent<UISprite>( gameObject, "spr_star");
		lblFishName = Util.GetComponent<UILabel>( gameObject, "lbl_fish_name");
		lblFishDesc = Util.GetComponent<UILabel>( gameObject, "lbl_fish_desc");
		sprSkill1 = Util.GetComponent<UISprite>( gameObject, "spr_skill1");
		lblSkill1 = Util.GetComponent<UILabel>( gameObject, "lbl_skill1");
		sprSkill2 = Util.GetComponent<UISprite>( gameObject, "spr_skill2");
		lblSkill2 = Util.GetComponent<UILabel>( gameObject, "lbl_skill2");

		loaded = true;
	}

	public void SetData( TableChar tblChar)
	{
		LoadObject();

		this.tblChar = tblChar;

		// Grade indexes both Defines.sprFishPanels and Defines.sprStars, so it must be valid for
		// each.
		sprBack.spriteName = Defines.sprFishPanels[tblChar.Grade];
		sprFish.spriteName = tblChar.IconName;
		sprStar.spriteName = Defines.sprStars[tblChar.Grade];
		sprFish.MakePixelPerfect();
		sprStar.MakePixelPerfect();

		lblFishName.text = tblChar.GetCharName();
		lblFishDesc.text = tblChar.GetCharDesc();

		// A skill id above zero shows the slot before the lookup, so if no table is found the icon
		// and name keep the values from the row's previous data.
		if ( tblChar.NaturalSkill1 > 0)
		{
			sprSkill1.gameObject.SetActive(true);
			lblSkill1.gameObject.SetActive(true);
			
			TableSkill table = TableManager.GetTableSkill( tblChar.NaturalSkill1);
			if ( table != null)
			{
				sprSkill1.spriteName = table.IconName;
				lblSkill1.text = table.GetSkillName();
			}
		}
		else
		{
			sprSkill1.gameObject.SetActive(false);
			lblSkill1.gameObject.SetActive(false);
		}

		if ( tblChar.NaturalSkill2 > 0)
		{
			sprSkill2.gameObject.SetActive(true);
			lblSkill2.gameObject.SetActive(true);
			
			TableSkill table = TableManager.GetTableSkill( tblChar.NaturalSkill2);
			if ( table != null)
			{
				sprSkill2.spriteName = table.IconName;
				lblSkill2.text = table.GetSkillName();
			}
		}
		else
		{
			sprSkill2.gameObject.SetActive( false);
			lblSkill2.gameObject.SetActive( false);
		}
	}
	
	private void OnChoose( GameObject go)
	{
		// If the station has no UIStation component, only the hide below runs.
		UIStation uiStation = TSingleton< UIManager>.Instance.station.GetComponent<UIStation>();
		if ( uiStation != null)
		{
			// The station refreshes using this row's character Index.
			uiStation.RefreshUI( tblChar.Index);
		}

		TSingleton<UIManager>.Instance.selectFish.BeginHidingDirection();
	}
}

/*
 * Wraps one book slot's sprites. Load must run first, because Init, Show, SetPosition and OnClick
 * all use the sprites it finds. Init tints unowned fish gray and shows the new marker from
 * LocalInfo; a click opens the detail popup and clears that marker.
 */
using UnityEngine;

public class UIFish {
	public UISprite sprBackground;
	public UISprite sprFish;
	public UISprite sprGrade;
	public UISprite sprNew;
	TableChar tblChar;
	public bool possesion;

	/// <summary>
	/// Registers this object's OnClick on the slot background, so calling Load again replaces the
	/// click handler.
	/// </summary>
	public void Load(GameObject parent, string rootName) {
		sprBackground = Util.GetComponent<UISprite>(parent, rootName);
		sprFish = Util.GetComponent<UISprite>(sprBackground.gameObject, "spr_fish");
		sprGrade = Util.GetComponent<UISprite>(sprBackground.gameObject, "spr_star");
		sprNew = Util.GetComponent<UISprite>(sprBackground.gameObject, "spr_new");
		UIEventListener.Get(sprBackground.gameObject).onClick = OnClick;
	}

	public void Init(TableChar tblChar, bool possesion)
	{
		this.tblChar = tblChar;
		this.possesion = possesion;

		// Grade indexes the panel and star sprite tables, so it must be a valid index into both.
		sprBackground.spriteName = Defines.sprFishPanels[tblChar.Grade];
		sprFish.spriteName = tblChar.IconName;
		sprGrade.spriteName = Defines.sprStars[tblChar.Grade];
		sprFish.MakePixelPerfect();
		sprGrade.MakePixelPerfect();

		if (possesion)
		{
			sprBackground.color = Color.white;
			sprFish.color = Color.white;
			sprGrade.color = Color.white;
		}
		else
		{
			sprBackground.color = Color.gray;
			sprFish.color = Color.gray;
			sprGrade.color = Color.gray;
		}

		// new fish
		if (LocalInfo.IsNewFish(tblChar.Index))
		{
			sprNew.gameObject.SetActive(true);
		}
		else
		{
			sprNew.gameObject.SetActive(false);
		}
	}

	public void Show(bool show)
	{
		sprBackground.gameObject.SetActive(show);
	}

	public void SetPosition(Vector3 pos)
	{
		sprBackground.transform.position = pos;
	}
	
	/// <summary>
	/// The new marker is hidden on screen and also popped from LocalInfo, so it stays off the next
	/// time the page is filled.
	/// </summary>
	public void OnClick(GameObject go) {
		TSingleton<UIManager>.Instance.fishDetail.Show(tblChar);

		sprNew.gameObject.SetActive(false);

		// pop new fish
		LocalInfo.PopNewFish(tblChar.Index);
	}
}

/*
 * Holds the widget references for three mail body layouts, each under its own child of a given
 * parent: a rank reward, a fish reward and an item reward. Init must run before SetVisible or any
 * field is used, because it finds root and every widget, looking them up relative to the parent,
 * root or an inner sprite. SetVisible shows or hides a whole layout through its root.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Rank layout: a gold reward, a fish reward with its grade, and a ranking icon with its rank
/// label.
/// </summary>
public class UIMailTypeRank 
{
    public GameObject root;

    public UISprite sprRewardGold;
    public UILabel lblRewardGold;
    public UISprite sprRewardFish;
    public UISprite sprFish;
    public UISprite sprGrade;

    public GameObject goTypeRanking;
    public UISprite sprRankingIcon;
    public UILabel lblRank;

    public void SetVisible(bool visible)
    {
        root.SetActive(visible);
    }

    public void Init(GameObject parent)
    {
        root = Util.FindGameObject(parent, "type_rank");

        sprRewardGold = Util.GetComponent<UISprite>(root, "spr_reward_gold");
        // The gold label is a child of the gold sprite and shows or hides along with it.
        lblRewardGold = Util.GetComponent<UILabel>(sprRewardGold.gameObject, "lbl_gold");
        sprRewardFish = Util.GetComponent<UISprite>(root, "spr_reward_fish");
        sprFish = Util.GetComponent<UISprite>(sprRewardFish.gameObject, "spr_fish");
        sprGrade = Util.GetComponent<UISprite>(sprRewardFish.gameObject, "spr_grade");

        goTypeRanking = Util.FindGameObject(root, "type_ranking");
        sprRankingIcon = Util.GetComponent<UISprite>(goTypeRanking.gameObject, "spr_icon");
        lblRank = Util.GetComponent<UILabel>(goTypeRanking.gameObject, "lbl_rank");
    }
}

/// <summary>
/// Fish layout: a fish reward sprite with grade and a label for the fish name.
/// </summary>
public class UIMailTypeFish
{
    public GameObject root;
    public UISprite sprRewardFish;
    public UISprite sprFish;
    public UISprite sprGrade;
    public UILabel lblFishName;

    public void SetVisible(bool visible)
    {
        root.SetActive(visible);
    }

    public void Init(GameObject parent)
    {
        root = Util.FindGameObject(parent, "type_fish");
        sprRewardFish = Util.GetComponent<UISprite>(root, "spr_reward_fish");
        sprFish = Util.GetComponent<UISprite>(sprRewardFish.gameObject, "spr_fish");
        sprGrade = Util.GetComponent<UISprite>(sprRewardFish.gameObject, "spr_grade");
        lblFishName = Util.GetComponent<UILabel>(root, "lbl_fish_name");
    }
}

/// <summary>
/// Item layout: a grid of item slots, each with an icon and a count label.
/// </summary>
public class UIMailTypeItem
{
    public class UIItem
    {
        public GameObject root;
        public UISprite sprIcon;
        public UILabel lblCount;
    }

    public GameObject root;
    public UIGrid grid;
    public List<UIItem> items = new List<UIItem>();

    public void SetVisible(bool visible)
    {
        root.SetActive(visible);
    }

    public void Init(GameObject parent)
    {
        root = Util.FindGameObject(parent, "type_item");

        grid = Util.GetComponent<UIGrid>(root, "grid");
        // Exactly six slots, item_0 to item_5, are looked up; calling Init again appends another
        // six entries to items.
        for (int i = 0; i < 6; i ++)
        {
            UIItem uiItem = new UIItem();
            uiItem.root = Util.FindGameObject(grid.gameObject, "item_" + i);
            uiItem.sprIcon = Util.GetComponent<UISprite>(uiItem.root, "spr_item");
            uiItem.lblCount = Util.GetComponent<UILabel>(uiItem.root, "lbl_count");
            items.Add(uiItem);
        }
    }
}

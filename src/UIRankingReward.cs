/*
 * Popup without content logic; clicking its background or close button starts the UIManager's
 * rankingReward hide.
 */
using UnityEngine;

public class UIRankingReward : MonoBehaviour 
{
	void Awake()
	{
        GameObject go = Util.FindGameObject(gameObject, "background_close");
		UIEventListener.Get(go).onClick = OnClose;

        go = Util.FindGameObject(gameObject, "btn_close");
		UIEventListener.Get(go).onClick = OnClose;
	}

	void Start()
	{
	}
	
	void OnShow() 
	{ 
	}		
	
	void OnClose(GameObject go)
	{
		TSingleton<UIManager>.Instance.rankingReward.BeginHidingDirection();
	}
}

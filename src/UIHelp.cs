/*
 * Pages through three tutorial textures, tex_1 to tex_3, showing exactly one at a time with left
 * and right buttons. currentPage is the shared state: OnShow redisplays it, the buttons move it,
 * and pressing right on the last page starts hiding the help screen instead. Hiding records that
 * the tutorial was watched.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIHelp : MonoBehaviour
{
    List<UITexture> texList = new List<UITexture>();
    int currentPage;
    int tutorialCount = 3;

    // Use this for initialization
    void Awake()
    {
        for (int i = 0; i < tutorialCount; i++)
        {
            texList.Add(Util.GetComponent<UITexture>(gameObject, string.Format("tex_{0}", i + 1)));
        }

        GameObject go = Util.FindGameObject(gameObject, "btn_right");
        UIEventListener.Get(go).onClick = OnRight;
        go = Util.FindGameObject(gameObject, "btn_left");
        UIEventListener.Get(go).onClick = OnLeft;
    }

    // Use this for initialization
    void Start()
    {
    }

    void OnHide()
    {
        LocalInfo.HasWatchedTutorial = true;
    }

    void OnShow()
    {
        ShowPage(currentPage);
    }

    void OnRight(GameObject go)
    {
        int page = currentPage + 1;
        // From the last page (index 2 of 3) right does not wrap; it starts hiding the screen and
        // keeps currentPage, so reopening shows the last page again.
        if (page >= tutorialCount)
        {
            TSingleton<UIManager>.Instance.help.BeginHidingDirection();
        }
        else
        {
            ShowPage(page);
            currentPage = page;   
        }
    }

    void OnLeft(GameObject go)
    {
        int page = currentPage - 1; 
        // Left on the first page does nothing.
        if (page < 0)
            return;
        
        ShowPage(page);
        currentPage = page;
    }

    void ShowPage(int index)
    {
        for (int i = 0; i < tutorialCount; i ++)
        {
            if (index == i)
            {
                texList[i].gameObject.SetActive(true);                
            }
            else
            {
                texList[i].gameObject.SetActive(false);
            }
        }        
    }
}

/*
 * Runs a scrolling notice banner. OnShow casts its argument to GMNoticeInfo and hands it to
 * ShowGMNotice, which sets the label text and starts ProcFlow, stopping any coroutine still
 * running so only one scroll moves the label. ProcFlow slides the label left once per replay and
 * then hides the backdrop, and OnHide stops the scroll early.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIGMNotice : MonoBehaviour
{
    private UISprite sprBack;
    private UILabel lblGMNotice;
    private Coroutine coroutineNotice;

    private void Awake()
    {
        sprBack = Util.GetComponent<UISprite>(gameObject, "spr_notice");
        lblGMNotice = Util.GetComponent<UILabel>(gameObject, "spr_notice/lbl_gm_notice");
        InitUI();
    }

    private void InitUI()
    {
        sprBack.gameObject.SetActive(false);
    }
    
    private void Start()
    {
    }
    
    private void OnShow(object custom)
    {
        GMNoticeInfo info = custom as GMNoticeInfo;
        ShowGMNotice(info);
    }

    private void OnHide()
    {
        if (coroutineNotice != null)
        {
            StopCoroutine(coroutineNotice);
            coroutineNotice = null;
        }
    }

    public void ShowGMNotice(GMNoticeInfo info)
    {
        if (coroutineNotice != null)
        {
            StopCoroutine(coroutineNotice);
        }

        lblGMNotice.text = info.notice;
        lblGMNotice.UpdateNGUIText();

        coroutineNotice = StartCoroutine(ProcFlow(info.duration, info.replayCount));
    }

    private IEnumerator ProcFlow(float duration, int replayCount)
    {
        // A zero or negative duration returns before the backdrop is shown and before speed
        // divides by duration.
        if (duration <= 0)
        {
            yield break;
        }
        
        int textWidth = lblGMNotice.width;
        int contentWidth = (int)TSingleton<UIManager>.Instance.GetContentWidth();

        // The distance is the view width plus the text width plus an extra 30% of the text width,
        // so the text fully leaves the left edge. For example, contentWidth 1280 and textWidth 400
        // give 1800, and a duration of 10 gives a speed of 180 per second.
        float totalLength = contentWidth + textWidth + textWidth * 0.3f;
        float speed = totalLength / duration;
        sprBack.gameObject.SetActive(true);

        for(int i = 0; i < replayCount; ++i)
        {
            float elapsedTime = 0.0f;

            //텍스트의 위치를 우측 뷰 밖으로
            Vector3 pos = lblGMNotice.gameObject.transform.localPosition;
            pos.x = contentWidth / 2;
            lblGMNotice.gameObject.transform.localPosition = pos;

            while (elapsedTime < duration)
            {
                yield return null;
                pos = lblGMNotice.gameObject.transform.localPosition;
                pos.x -= speed * Time.deltaTime;
                lblGMNotice.gameObject.transform.localPosition = pos;
                elapsedTime += Time.deltaTime;
            }

            // Each pass ends with a 0.5-second pause, and a replayCount of zero or less skips
            // straight to hiding the backdrop.
            yield return new WaitForSeconds(0.5f);
        }

        sprBack.gameObject.SetActive(false);
    }
}

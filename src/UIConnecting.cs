/*
 * OnShow resets the alpha tween to its start, disabled, and starts a coroutine that enables and
 * plays it forward after one second; OnHide stops that coroutine if it is still pending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class UIConnecting : MonoBehaviour
{
    private TweenAlpha tweenAlpha;
    private Coroutine	coroutine;


    private void Awake()
    {
        tweenAlpha = Util.GetComponent<TweenAlpha>(gameObject);
    }


    private void OnShow()
    {
        tweenAlpha.from = 0;
        tweenAlpha.to = 1;
        tweenAlpha.ResetToBeginning();
        // Keeps the alpha at its start value during the one-second delay.
        tweenAlpha.enabled = false;

        coroutine = StartCoroutine(ProcShowCircle());
    }
    

    private void OnHide()
    {
        if(coroutine != null)
        {
            StopCoroutine (coroutine);
            // Cleared so a later OnHide skips stopping a finished coroutine.
            coroutine = null;
        }
    }


    private IEnumerator ProcShowCircle()
    {
        yield return new WaitForSeconds(1.0f);

        tweenAlpha.enabled = true;
        tweenAlpha.PlayForward();
    }
}

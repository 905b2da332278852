/*
 * Fades a full-screen panel's alpha in or out over a set duration. OnShow takes the direction, the
 * duration and an optional completion callback from a CustomClass, then runs UpdateProc.
 */
using UnityEngine;
using System;
using System.Collections;

public class UIScreenFade : MonoBehaviour
{
	private UIPanel uiPanel = null;

	private Coroutine coroutine = null;
	private FadeType fadeType = FadeType.In;
	private float duration = 0f;
	private Action onFinished = null;

	private void Awake()
	{
		uiPanel = Util.GetComponent< UIPanel>( gameObject);
	}

	private void Start()
	{
	}

	public class CustomClass
	{
		public FadeType fadeType = FadeType.In;
		public float duration = 0f;
		public Action fnFinished = null;
	};

	private void OnShow( object custom)
	{
		CustomClass customInfo = custom as CustomClass;
		fadeType = customInfo.fadeType;
		duration = customInfo.duration;
		onFinished = customInfo.fnFinished;

		if ( fadeType == FadeType.In)
		{
			uiPanel.alpha = 1f;
		}
		else
		{
			// Fade-out starts just above zero, so the picture is still seen; the coroutine darkens
			// it to 1.
			uiPanel.alpha = 0.01f;
		}
		
		// Any running fade is stopped first so two coroutines never write the alpha.
		if ( coroutine != null)
			StopCoroutine( coroutine);
		coroutine = StartCoroutine( UpdateProc());
	}

	private void OnHide()
	{
		if ( coroutine != null)
			StopCoroutine( coroutine);
	}

	private IEnumerator UpdateProc()
	{
		float elapsedTime = 0f;
		// Alpha follows elapsed/duration once per frame; fading out over 0.5 s with 0.2 s frames
		// gives 0, 0.4 and 0.8, then the exact end value. A zero duration skips straight to that
		// value.
		while( elapsedTime < duration)
		{
			if ( fadeType == FadeType.Out)
			{
				uiPanel.alpha = elapsedTime / duration;
			}
			else
			{
				uiPanel.alpha = 1f - elapsedTime/duration;
			}

			yield return null;
			
			elapsedTime += Time.deltaTime;
		}

		if ( fadeType == FadeType.Out)
		{
			uiPanel.alpha = 1f;
		}
		else
		{
			uiPanel.alpha = 0f;
		}

		// The callback runs only after the final alpha is set.
		if ( onFinished != null)
		{
			onFinished();
		}
	}
}

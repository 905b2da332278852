/*
 * Plays a scale-and-alpha tween when its panel is shown, and reverses both tweens when hiding
 * begins. When the scale tween finishes after a hide, it finds the owning UIEntity and hides it.
 */
using UnityEngine;

[RequireComponent(typeof(TweenAlpha))]
[RequireComponent(typeof(TweenScale))]
public class UIShowCloseEffect : MonoBehaviour
{
	TweenScale tweenScale;
	TweenAlpha tweenAlpha;
	bool isClosing = false;

	void Awake()
	{
		tweenScale = Util.GetComponent<TweenScale>(gameObject);
		tweenAlpha = Util.GetComponent<TweenAlpha>(gameObject);
        EventDelegate.Add(tweenScale.onFinished, OnFinished);
	}

	void OnShow()
	{
		isClosing = false;
		tweenAlpha.enabled = false;
		tweenScale.enabled = false;

		tweenScale.PlayForward();
		tweenAlpha.PlayReverse();		
	}
	
	void OnBeginHiding()
	{
		isClosing = true;
		tweenScale.PlayReverse();
		tweenAlpha.PlayForward();
	}

	void OnFinished()
	{
		// The opening tween also fires onFinished, so this flag stops that finish from hiding the
		// panel.
		if (isClosing)
		{
			UIEntity uiEntity = UIManager.Instance.FindEntity(gameObject);
			if (uiEntity != null)
			{
				uiEntity.Hide();
			}
			
			isClosing = false;
		}
	}
}

// Stand-in for NGUI's tweens: UITweener, TweenAlpha, TweenScale, TweenTransform (linear, over real time).
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }

	public Style style = Style.Once;
	public float delay, duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	float mFactor, mDirection = 1f, mStartTime;
	bool mStarted;

	protected void Start() { Update(); }

	protected void OnDisable() { mStarted = false; }

	protected void Update()
	{
		if (!mStarted)
		{
			mStarted = true;
			mStartTime = Time.time + delay;
		}
		if (Time.time < mStartTime)
			return;
		mFactor += (duration > 0f ? 1f / duration : 1000f) * mDirection * Time.deltaTime;
		if (style == Style.Loop && mFactor > 1f)
			mFactor -= (int)mFactor;
		else if (style == Style.PingPong && (mFactor > 1f || mFactor < 0f))
		{
			mFactor = mFactor > 1f ? 1f - (mFactor - (int)mFactor) : -mFactor - (int)-mFactor;
			mDirection = -mDirection;
		}
		if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			OnUpdate(mFactor);
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
		else
			OnUpdate(mFactor);
	}

	public void PlayForward() { Play(true); }

	public void PlayReverse() { Play(false); }

	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		enabled = true;
		Update();
	}

	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mDirection < 0f ? 1f : 0f;
		OnUpdate(mFactor);
	}

	protected abstract void OnUpdate(float factor);
}

public class TweenAlpha : UITweener
{
	public float from = 1f, to = 1f;
	UIRect mRect;

	protected override void OnUpdate(float factor)
	{
		if (mRect == null)
			mRect = GetComponent<UIRect>();
		if (mRect == null)
			mRect = gameObject.GetComponentInChildren<UIRect>();
		if (mRect != null)
			mRect.alpha = Mathf.Lerp(from, to, factor);
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one, to = Vector3.one;

	protected override void OnUpdate(float factor) { transform.localScale = from * (1f - factor) + to * factor; }
}

public class TweenTransform : UITweener
{
	public Transform from, to;
	Vector3 mStartPos;
	bool mCached;

	// Moves between the two transforms' positions; without `from`, from where it stood first.
	protected override void OnUpdate(float factor)
	{
		if (to == null)
			return;
		if (!mCached)
		{
			mCached = true;
			mStartPos = transform.position;
		}
		// Only the position moves here; NGUI's TweenTransform also blends rotation and scale
		// between the two transforms.
		transform.position = (from != null ? from.position : mStartPos) * (1f - factor) + to.position * factor;
	}
}

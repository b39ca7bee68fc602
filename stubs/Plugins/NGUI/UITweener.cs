// Stand-in for NGUI's UITweener, TweenAlpha and TweenScale: a tween runs from `from` to `to` over
// `duration` seconds (after `delay`) while it is enabled, then disables itself and runs onFinished.
using UnityEngine;
using System;
using System.Collections.Generic;

public abstract class UITweener : MonoBehaviour
{
	public float delay = 0f;
	public float duration = 1f;
	public bool ignoreTimeScale = true;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	[NonSerialized] bool mStarted;
	[NonSerialized] float mDelayLeft;
	[NonSerialized] float mFactor;
	[NonSerialized] float mDirection = 1f;

	void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!mStarted)
		{
			mStarted = true;
			mDelayLeft = delay;
		}
		if (mDelayLeft > 0f)
		{
			mDelayLeft -= delta;
			return;
		}

		mFactor = Mathf.Clamp01(mFactor + (duration > 0f ? delta / duration : 1f) * mDirection);
		bool finished = mDirection > 0f ? mFactor >= 1f : mFactor <= 0f;
		OnUpdate(mFactor, finished);
		if (!finished) return;

		enabled = false;
		EventDelegate.Execute(onFinished);
	}

	public void PlayForward()
	{
		mDirection = 1f;
		enabled = true;
	}

	// Back to the start of the current direction, shown at once; playing again waits `delay` first.
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mDirection < 0f ? 1f : 0f;
		OnUpdate(mFactor, false);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	[NonSerialized] float mValue = 1f;

	// The alpha of the widget or panel on this object.
	public float value
	{
		get
		{
			UIRect rect = GetComponent<UIRect>();
			return rect != null ? rect.alpha : mValue;
		}
		set
		{
			mValue = value;
			UIRect rect = GetComponent<UIRect>();
			if (rect != null) rect.alpha = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.Lerp(from, to, factor);
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Vector3.Lerp(from, to, factor);
	}
}

// Stand-in for NGUI: UITweener and its tweens (TweenAlpha, TweenPosition, TweenScale).
// A tween is a MonoBehaviour: while enabled, its Update (run by the engine's player loop) moves it along in
// frame time; once at its end (style Once) it disables itself and runs onFinished and callWhenFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public static UITweener current;

	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public Style style = Style.Once;
	/// null: the tween runs linearly; set, the factor goes through the curve.
	public AnimationCurve animationCurve;
	public bool ignoreTimeScale = true;
	public float delay = 0f;
	public float duration = 1f;
	public int tweenGroup = 0;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	public GameObject eventReceiver;
	public string callWhenFinished;

	bool mStarted = false;
	float mStartTime = 0f;
	float mDuration = 0f;
	float mAmountPerDelta = 1000f;
	float mFactor = 0f;
	List<EventDelegate> mTemp;

	public float amountPerDelta
	{
		get
		{
			if (mDuration != duration)
			{
				mDuration = duration;
				mAmountPerDelta = Mathf.Abs(duration > 0f ? 1f / duration : 1000f) * Mathf.Sign(mAmountPerDelta);
			}
			return mAmountPerDelta;
		}
	}

	public float tweenFactor
	{
		get { return mFactor; }
		set { mFactor = Mathf.Clamp01(value); }
	}

	protected virtual void Start() { Update(); }

	protected virtual void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		float time = ignoreTimeScale ? Time.unscaledTime : Time.time;

		if (!mStarted)
		{
			delta = 0f;
			mStarted = true;
			mStartTime = time + delay;
		}
		if (time < mStartTime) return;

		mFactor += (duration == 0f) ? 1f : amountPerDelta * delta;

		if (style == Style.Loop)
		{
			if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mAmountPerDelta = -mAmountPerDelta;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				mAmountPerDelta = -mAmountPerDelta;
			}
		}

		if ((style == Style.Once) && (duration == 0f || mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;

			if (current != this)
			{
				UITweener before = current;
				current = this;

				if (onFinished != null)
				{
					mTemp = onFinished;
					onFinished = new List<EventDelegate>();
					EventDelegate.Execute(mTemp);
					for (int i = 0; i < mTemp.Count; ++i)
					{
						EventDelegate ed = mTemp[i];
						if (ed != null && !ed.oneShot) EventDelegate.Add(onFinished, ed, ed.oneShot);
					}
					mTemp = null;
				}

				if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
					eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);

				current = before;
			}
		}
		else Sample(mFactor, false);
	}

	public void SetOnFinished(EventDelegate.Callback del) { EventDelegate.Set(onFinished, del); }

	public void AddOnFinished(EventDelegate.Callback del) { EventDelegate.Add(onFinished, del); }

	public void RemoveOnFinished(EventDelegate del)
	{
		if (onFinished != null) onFinished.Remove(del);
		if (mTemp != null) mTemp.Remove(del);
	}

	void OnDisable() { mStarted = false; }

	/// Apply the tween at the given point (0 = from, 1 = to).
	public void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		if (animationCurve != null && animationCurve.keys != null && animationCurve.keys.Length > 0) val = animationCurve.Evaluate(val);
		OnUpdate(val, isFinished);
	}

	public void Play() { Play(true); }

	public void PlayForward() { Play(true); }

	public void PlayReverse() { Play(false); }

	public void Play(bool forward)
	{
		mAmountPerDelta = Mathf.Abs(amountPerDelta);
		if (!forward) mAmountPerDelta = -mAmountPerDelta;
		if (!enabled)
		{
			enabled = true;
			mStarted = false;
		}
		Update();
	}

	/// Back to the start of the current direction (from when forward, to when reversed).
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = (amountPerDelta < 0f) ? 1f : 0f;
		Sample(mFactor, false);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	/// Get or add the tween T on the object and start it anew, Once, over the given duration.
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp != null && comp.tweenGroup != 0)
		{
			comp = null;
			T[] comps = go.GetComponents<T>();
			for (int i = 0; i < comps.Length; ++i)
			{
				if (comps[i] != null && comps[i].tweenGroup == 0) { comp = comps[i]; break; }
			}
		}
		if (comp == null) comp = go.AddComponent<T>();

		comp.mStarted = false;
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mAmountPerDelta = Mathf.Abs(comp.amountPerDelta);
		// Unlike NGUI's Begin, which also resets animationCurve to its linear default, this one
		// leaves animationCurve as it was, so a curve set on a reused tween still shapes the new
		// run.
		comp.style = Style.Once;
		comp.eventReceiver = null;
		comp.callWhenFinished = null;
		comp.onFinished.Clear();
		if (comp.mTemp != null) comp.mTemp.Clear();
		comp.enabled = true;
		return comp;
	}
}

/// Tweens the alpha of the widget or panel on its object (or, with none, keeps the value itself).
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	bool mCached = false;
	UIRect mRect;
	float mOwnValue = 1f;

	void Cache()
	{
		mCached = true;
		UIRect[] rs = gameObject != null ? GetComponents<UIRect>() : new UIRect[0];
		mRect = rs.Length > 0 ? rs[0] : null;
	}

	public float value
	{
		get
		{
			if (!mCached) Cache();
			return mRect != null ? mRect.alpha : mOwnValue;
		}
		set
		{
			if (!mCached) Cache();
			if (mRect != null) mRect.alpha = value;
			else mOwnValue = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = UITweener.Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

/// Tweens the local (or world) position of its object.
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;
	public bool worldSpace = false;

	public Vector3 value
	{
		get { return worldSpace ? transform.position : transform.localPosition; }
		set
		{
			if (worldSpace) transform.position = value;
			else transform.localPosition = value;
		}
	}

	/// A tween with nothing set (from and to both the origin, as the on-demand tweens of placeholder objects
	/// are) leaves the object where it is, as NGUI's Reset sets a tween added in the editor.
	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (from == Vector3.zero && to == Vector3.zero)
		{
			from = value;
			to = from;
		}
		value = from * (1f - factor) + to * factor;
	}

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition comp = UITweener.Begin<TweenPosition>(go, duration);
		comp.from = comp.value;
		comp.to = pos;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

/// Tweens the local scale of its object.
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value
	{
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }
}

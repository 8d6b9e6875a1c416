// Stand-in for NGUI: UIPlayTween, which plays the tweens (UITweener) of its active target forward or in
// reverse and, when they are over, runs onFinished and, after a reverse play, deactivates the target (the
// game's windows close that way: their prefabs set "disable when finished" to after reverse, this stand-in's
// default, see the views' view_close). With no tween on the target (placeholders), it is over at once. A tap on
// its part plays it forward (NGUI's trigger, OnClick by default).
using System.Collections.Generic;
using UnityEngine;

public class UIPlayTween : MonoBehaviour
{
	/// What to do with the target when the play ends (NGUI's AnimationOrTween.DisableCondition).
	public enum DisableCondition
	{
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}

	/// What to do when the target is inactive at play time (NGUI's AnimationOrTween.EnableCondition).
	public enum EnableCondition
	{
		DoNothing = 0,
		EnableThenPlay = 1,
		IgnoreDisabledState = 2,
	}

	public static UIPlayTween current;

	public GameObject tweenTarget;
	public int tweenGroup = 0;
	public bool includeChildren = false;
	public bool resetOnPlay = false;
	public bool resetIfDisabled = false;
	public EnableCondition ifDisabledOnPlay = EnableCondition.DoNothing;
	public DisableCondition disableWhenFinished = DisableCondition.DisableAfterReverse;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	UITweener[] mTweens;
	int mActive = 0;
	bool mForward = true;
	int mPlays = 0;

	public void Play(bool forward)
	{
		mActive = 0;
		++mPlays;
		GameObject go = (tweenTarget == null) ? gameObject : tweenTarget;
		if (go == null) return;

		if (!go.activeInHierarchy)
		{
			if (ifDisabledOnPlay != EnableCondition.EnableThenPlay) return;
			NGUITools.SetActive(go, true);
		}

		mForward = forward;
		mTweens = includeChildren ? go.GetComponentsInChildren<UITweener>() : go.GetComponents<UITweener>();

		List<UITweener> playing = new List<UITweener>();
		for (int i = 0; i < mTweens.Length; ++i)
		{
			UITweener tw = mTweens[i];
			if (tw == null || tw.tweenGroup != tweenGroup) continue;
			if (!tw.enabled && resetIfDisabled) tw.ResetToBeginning();
			if (resetOnPlay)
			{
				// start from the beginning of this play's direction
				tw.tweenFactor = forward ? 0f : 1f;
				tw.Sample(tw.tweenFactor, false);
			}
			playing.Add(tw);
		}

		if (playing.Count == 0)
		{
			Finish(go);
			return;
		}

		mActive = playing.Count;
		foreach (UITweener tw in playing)
		{
			EventDelegate.Add(tw.onFinished, OnTweenFinished, true);
		}
		foreach (UITweener tw in playing)
		{
			tw.Play(forward);
		}
	}

	/// <summary>
	/// The tap always plays forward: this stub has no playDirection, which in NGUI can make it
	/// reverse or toggle.
	/// </summary>
	void OnClick() { if (enabled) Play(true); }

	void OnTweenFinished()
	{
		if (--mActive > 0) return;
		mActive = 0;
		Finish((tweenTarget == null) ? gameObject : tweenTarget);
	}

	/// Run onFinished, then (unless a callback played again) deactivate the target if the play's direction says so.
	void Finish(GameObject go)
	{
		int plays = mPlays;
		bool forward = mForward;
		UIPlayTween before = current;
		current = this;
		try
		{
			EventDelegate.Execute(onFinished);
		}
		finally
		{
			current = before;
		}
		if (go == null || plays != mPlays) return;
		if ((disableWhenFinished == DisableCondition.DisableAfterForward && forward) ||
			(disableWhenFinished == DisableCondition.DisableAfterReverse && !forward))
			NGUITools.SetActive(go, false);
	}
}

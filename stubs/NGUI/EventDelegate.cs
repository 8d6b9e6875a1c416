// Stand-in for NGUI: EventDelegate, a callback kept in the widgets' event lists (onChange, onSubmit,
// onFinished, ...) and run by EventDelegate.Execute: a callback set by code, or a script's method named as a prefab sets it.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	public bool oneShot = false;

	Callback mCallback;
	MonoBehaviour mTarget;
	string mMethodName;

	public EventDelegate() { }

	public EventDelegate(Callback call) { mCallback = call; }

	public EventDelegate(MonoBehaviour target, string methodName) { mTarget = target; mMethodName = methodName; }

	public bool isValid { get { return mCallback != null || (mTarget != null && !string.IsNullOrEmpty(mMethodName)); } }

	public bool Execute()
	{
		if (mCallback == null && isValid)
		{
			// The named method is always called with no arguments, whereas NGUI's EventDelegate
			// can also pass it parameters stored on the delegate.
			mTarget.GetType().GetMethod(mMethodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).Invoke(mTarget, null);
			return true;
		}
		if (mCallback == null) return false;
		mCallback();
		return true;
	}

	/// Two delegates are equal when they call the same method on the same object.
	public override bool Equals(object obj)
	{
		if (obj == null) return !isValid;
		Callback cb = obj as Callback;
		if (cb != null) return mCallback != null && mCallback.Equals(cb);
		EventDelegate del = obj as EventDelegate;
		if (del == null) return false;
		return mCallback == null ? del.mCallback == null && del.mTarget == mTarget && del.mMethodName == mMethodName : mCallback.Equals(del.mCallback);
	}

	public override int GetHashCode() { return mCallback != null ? mCallback.GetHashCode() : 0; }

	/// Run every delegate in the list; one-shot delegates are removed once run.
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; )
		{
			EventDelegate del = list[i];
			if (del != null)
			{
				try
				{
					del.Execute();
				}
				catch (Exception ex)
				{
					// NGUI logs a failing callback and goes on with the others
					Debug.LogException(ex);
				}
				if (i >= list.Count) break;
				if (list[i] != del) continue;
				if (del.oneShot)
				{
					list.RemoveAt(i);
					continue;
				}
			}
			++i;
		}
	}

	public static bool IsValid(List<EventDelegate> list)
	{
		if (list == null) return false;
		foreach (EventDelegate del in list) if (del != null && del.isValid) return true;
		return false;
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		EventDelegate del = new EventDelegate(callback);
		list.Clear();
		list.Add(del);
		return del;
	}

	public static void Set(List<EventDelegate> list, EventDelegate del)
	{
		if (list == null) return;
		list.Clear();
		list.Add(del);
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null) return null;
		foreach (EventDelegate d in list) if (d != null && d.Equals(callback)) return d;
		EventDelegate del = new EventDelegate(callback);
		del.oneShot = oneShot;
		list.Add(del);
		return del;
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev) { Add(list, ev, ev.oneShot); }

	public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
	{
		if (list == null) return;
		foreach (EventDelegate d in list) if (d != null && d.Equals(ev)) return;
		// Only the callback is copied, so a delegate that names a script's method is added as an
		// empty, invalid one; NGUI instead copies its target, method name and parameters.
		EventDelegate copy = new EventDelegate(ev.mCallback);
		copy.oneShot = oneShot;
		list.Add(copy);
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return false;
		for (int i = 0; i < list.Count; ++i)
		{
			if (list[i] != null && list[i].Equals(callback))
			{
				list.RemoveAt(i);
				return true;
			}
		}
		return false;
	}

	public static bool Remove(List<EventDelegate> list, EventDelegate ev)
	{
		if (list == null) return false;
		for (int i = 0; i < list.Count; ++i)
		{
			if (list[i] != null && list[i].Equals(ev))
			{
				list.RemoveAt(i);
				return true;
			}
		}
		return false;
	}
}

// Stand-in for NGUI: UIButtonColor (a button's state: normal, hover, pressed, disabled) and UIButton, which
// runs its onClick delegates when the object gets OnClick (see UICamera.Click).
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public enum State
	{
		Normal,
		Hover,
		Pressed,
		Disabled,
	}

	protected State mState = State.Normal;

	public State state
	{
		get { return mState; }
		set { SetState(value, false); }
	}

	public virtual bool isEnabled
	{
		get { return enabled; }
		set { enabled = value; }
	}

	/// <summary>
	/// Only records the state; NGUI's also tweens the button's color to that state's color.
	/// </summary>
	public virtual void SetState(State state, bool instant)
	{
		mState = state;
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (!isEnabled) return;
		SetState(isPressed ? State.Pressed : State.Normal, false);
	}
}

public class UIButton : UIButtonColor
{
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	public override bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			foreach (Collider c in GetComponents<Collider>()) if (c != null && !c.enabled) return false;
			return true;
		}
		set
		{
			foreach (Collider c in GetComponents<Collider>()) c.enabled = value;
			enabled = value;
			SetState(value ? State.Normal : State.Disabled, false);
		}
	}

	protected virtual void OnClick()
	{
		if (current != null || !isEnabled) return;
		current = this;
		try
		{
			EventDelegate.Execute(onClick);
		}
		finally
		{
			current = null;
		}
	}
}

// Stand-in for the NativeEditBox plug-in: a native text field laid over an NGUI UIInput on the same object.
// There is no native keyboard here: the box keeps its text (and hands it to its UIInput, as the native field
// does when its text changes), the rect it is laid over and its "done" callback, which no keyboard ever fires.
using System;
using UnityEngine;

public class NativeEditBox : MonoBehaviour
{
	// set by the game after it changes the text itself, so the change is not taken as the player's input
	public bool bInvalidChange;

	string m_text = string.Empty;
	Transform m_rect_trans;
	Action m_click_done;

	public void SetTextNative(string text)
	{
		m_text = text ?? string.Empty;
		UIInput input = GetComponent<UIInput>();
		if (input != null)
			input.value = m_text;
	}

	public void SetRectNative(Transform trans)
	{
		m_rect_trans = trans;
	}

	public void SetClickDoneEvent(Action callback)
	{
		m_click_done = callback;
	}
}

// Stand-in for NGUI: UIInput, a text field. It keeps its value (cut to characterLimit) and shows it on its
// label (or the default text when empty and not selected); a change runs onChange, Submit() runs onSubmit,
// and being selected (UICamera.selectedObject, or a click) runs onSelect, with UIInput.current set meanwhile.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// No keys are read here: the text changes only when value is set, and onSubmit runs only through
/// Submit.
/// </summary>
public class UIInput : MonoBehaviour
{
	public static UIInput current;
	public static UIInput selection;

	public int characterLimit = 0;
	public bool hideInput = false;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	/// The game's addition: run when the input gets the focus.
	public List<EventDelegate> onSelect = new List<EventDelegate>();

	UILabel mLabel;
	string mValue = "";
	string mDefaultText;

	/// The label that shows the text: the one set, else the first on or under the input.
	public UILabel label
	{
		get
		{
			if (mLabel == null && gameObject != null)
			{
				UILabel[] labels = GetComponentsInChildren<UILabel>(true);
				// (on a placeholder object with no label under it, GetComponent makes one)
				mLabel = labels.Length > 0 ? labels[0] : GetComponent<UILabel>();
				if (mLabel != null && mDefaultText == null) mDefaultText = mLabel.text;
			}
			return mLabel;
		}
		set
		{
			mLabel = value;
			UpdateLabel();
		}
	}

	public string defaultText
	{
		get { return mDefaultText ?? ""; }
		set
		{
			mDefaultText = value;
			UpdateLabel();
		}
	}

	public string value
	{
		get { return mValue; }
		set
		{
			string v = value ?? "";
			if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
			if (mValue == v) return;
			mValue = v;
			UpdateLabel();
			Execute(onChange);
		}
	}

	public bool isSelected
	{
		get { return selection == this; }
		set
		{
			if (!value) { if (isSelected) UICamera.selectedObject = null; }
			else UICamera.selectedObject = gameObject;
		}
	}

	public void SetInputHide(bool hide) { hideInput = hide; }

	/// Give the input the focus, as a tap on it does.
	public void OnClick()
	{
		if (gameObject != null && enabled) isSelected = true;
	}

	void OnSelect(bool isSelected)
	{
		if (isSelected)
		{
			selection = this;
			UpdateLabel();
			Execute(onSelect);
		}
		else if (selection == this)
		{
			selection = null;
			UpdateLabel();
		}
	}

	/// Submit the text, as the return key does.
	public void Submit() { Execute(onSubmit); }

	void Execute(List<EventDelegate> list)
	{
		if (!EventDelegate.IsValid(list)) return;
		UIInput before = current;
		current = this;
		try
		{
			EventDelegate.Execute(list);
		}
		finally
		{
			current = before;
		}
	}

	void UpdateLabel()
	{
		UILabel lb = label;
		if (lb == null) return;
		if (string.IsNullOrEmpty(mValue) && !isSelected) lb.text = defaultText;
		else lb.text = mValue;
	}
}

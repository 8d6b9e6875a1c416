// Stand-in for NGUI: UIEventListener, a component that hands the events an object gets (OnClick, OnSelect,
// sent by UICamera) to delegates: UIEventListener.Get(go).onClick = ...
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);

	public VoidDelegate onClick;
	public BoolDelegate onSelect;

	/// <summary>
	/// Only click and select reach delegates here; NGUI also forwards press, hover and drag.
	/// </summary>
	void OnClick() { if (onClick != null) onClick(gameObject); }

	void OnSelect(bool selected) { if (onSelect != null) onSelect(gameObject, selected); }

	/// The listener on the object, added if it has none.
	public static UIEventListener Get(GameObject go)
	{
		UIEventListener[] ls = go.GetComponents<UIEventListener>();
		return ls.Length > 0 ? ls[0] : go.AddComponent<UIEventListener>();
	}
}

/*
 * Switches a UI subtree between its captured original colors and a grayed, non-clickable look.
 * TryInit records each sprite's and label's color once, the first time any entry point runs. Reset
 * writes those saved colors back and re-enables the collider. SetGray paints sprites black and
 * labels in a fixed gray and disables the collider. Disabling the component always restores the
 * originals.
 */
using System.Collections.Generic;
using UnityEngine;

public class RestoreGrayColor : MonoBehaviour
{
	private struct LabelColor
	{
		public UILabel m_label;

		public Color m_color;
	}

	private struct SpriteColor
	{
		public UIBasicSprite m_sprite;

		public Color m_color;
	}

	public BUTTON_TYPE m_req_type;

	public UIWidget mWidget;

	private BoxCollider m_box;

	private List<SpriteColor> m_sprite_list = new List<SpriteColor>();

	private List<LabelColor> m_label_list = new List<LabelColor>();

	private bool mInit;

	private Color mGrayColor;

	/// <summary>
	/// Runs only once, so widgets added under this transform later are never tracked or recolored.
	/// </summary>
	private void TryInit()
	{
		// Every public entry calls this first, so the original colors are captured before SetGray
		// can overwrite them.
		if (!mInit)
		{
			List<UIBasicSprite> _wgt_list = new List<UIBasicSprite>();
			Util.GetAllWidget<UIBasicSprite>(base.transform, ref _wgt_list);
			foreach (UIBasicSprite item in _wgt_list)
			{
				SpriteColor _obj = default(SpriteColor);
				_obj.m_sprite = item;
				_obj.m_color = item.color;
				m_sprite_list.Add(_obj);
			}
			List<UILabel> _wgt_list2 = new List<UILabel>();
			Util.GetAllWidget<UILabel>(base.transform, ref _wgt_list2);
			foreach (UILabel item2 in _wgt_list2)
			{
				LabelColor _obj = default(LabelColor);
				_obj.m_label = item2;
				_obj.m_color = item2.color;
				m_label_list.Add(_obj);
			}
			// Only the first BoxCollider found among the children is toggled.
			m_box = base.transform.GetComponentInChildren<BoxCollider>();
			mGrayColor = UiUtil.IntToColor("#c7c8c8ff");
			mInit = true;
		}
	}

	public void Reset()
	{
		TryInit();
		foreach (SpriteColor sprite in m_sprite_list)
		{
			sprite.m_sprite.color = sprite.m_color;
		}
		foreach (LabelColor label in m_label_list)
		{
			label.m_label.color = label.m_color;
		}
		if (m_box != null)
		{
			m_box.enabled = true;
		}
	}

	public void SetGray()
	{
		TryInit();
		foreach (SpriteColor sprite in m_sprite_list)
		{
			sprite.m_sprite.color = Color.black;
		}
		foreach (LabelColor label in m_label_list)
		{
			label.m_label.color = mGrayColor;
		}
		if (m_box != null)
		{
			m_box.enabled = false;
		}
	}

	private void OnEnable()
	{
		TryInit();
	}

	private void OnDisable()
	{
		TryInit();
		// Restoring on disable means the object comes back un-grayed the next time it is enabled.
		Reset();
	}
}

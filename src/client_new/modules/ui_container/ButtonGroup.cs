//-----------------------------------------
//            按钮组
// 一组页签按钮，同时只有一个被选中
// 选中的按钮显示子节点select_status，未选中的显示normal_status，文字用对应颜色
//-----------------------------------------

using System.Collections.Generic;
using UnityEngine;

public class ButtonGroup
{
	/// <summary>
	/// Child names that SetButtonStatus toggles; a button lacking either child just skips that
	/// half.
	/// </summary>
	public static string SELECT_STATUS = "select_status";
	public static string NORMAL_STATUS = "normal_status";

	/// <summary>
	/// Buttons in the order added, each at most once; AddButtonInGroup rejects null and duplicates.
	/// </summary>
	List<Transform> m_button_list = new List<Transform>();
	/// <summary>
	/// Set by ClickOnObject and cleared by ResetButton; ClickObjectLabel leaves it alone, so
	/// LastClickObj can differ from what is shown.
	/// </summary>
	Transform m_last_click = null;
	/// <summary>
	/// SetStatus recolors labels only while this is true.
	/// </summary>
	bool m_use_color = false;
	Color m_select_color = Color.white;
	Color m_normal_color = Color.white;

	public void AddButtonInGroup(Transform button)
	{
		if (button != null && !m_button_list.Contains(button))
		{
			m_button_list.Add(button);
		}
	}

	/*
	 * 初始化：全部按钮为未选中
	 * */
	public void InitGroup()
	{
		// Label colors then stay as they are, since SetStatus recolors only when m_use_color is
		// set.
		m_use_color = false;
		ResetButton();
	}

	public void InitGroup(Color select_color, Color normal_color)
	{
		// Turns on label coloring with the given colors, then shows every button unselected.
		m_use_color = true;
		m_select_color = select_color;
		m_normal_color = normal_color;
		ResetButton();
	}

	public void ResetButton()
	{
		m_last_click = null;
		for (int i = 0; i < m_button_list.Count; i++)
		{
			SetStatus(m_button_list[i], false);
		}
	}

	public void ClickOnObject(Transform button)
	{
		// A null button or one outside the group leaves every button unselected, yet it is still
		// stored as the last click.
		m_last_click = button;
		for (int i = 0; i < m_button_list.Count; i++)
		{
			SetStatus(m_button_list[i], m_button_list[i] == button);
		}
	}

	public void ClickOnObject(string button_name)
	{
		// An unknown name gives null, so all buttons turn unselected and the last click becomes
		// null.
		ClickOnObject(FindButton(button_name));
	}

	/*
	 * 只改变按钮的选中显示
	 * */
	public void ClickObjectLabel(string button_name)
	{
		Transform button = FindButton(button_name);
		for (int i = 0; i < m_button_list.Count; i++)
		{
			SetStatus(m_button_list[i], m_button_list[i] == button);
		}
	}

	public Transform LastClickObj()
	{
		return m_last_click;
	}

	Transform FindButton(string button_name)
	{
		// Returns the first button with exactly that name, skipping destroyed entries; null when
		// none matches.
		for (int i = 0; i < m_button_list.Count; i++)
		{
			if (m_button_list[i] != null && m_button_list[i].name == button_name)
			{
				return m_button_list[i];
			}
		}
		return null;
	}

	void SetStatus(Transform button, bool selected)
	{
		if (button == null)
		{
			return;
		}
		SetButtonStatus(button, selected);
		if (m_use_color)
		{
			// Includes inactive labels, so labels under the hidden status child get the right
			// color too.
			UILabel[] labels = button.GetComponentsInChildren<UILabel>(true);
			for (int i = 0; i < labels.Length; i++)
			{
				labels[i].color = selected ? m_select_color : m_normal_color;
			}
		}
	}

	/*
	 * 按钮的选中显示
	 * */
	public static void SetButtonStatus(Transform button, bool selected)
	{
		// Find with a plain name looks only at direct children, so nested status nodes are not
		// found.
		Transform select_status = button.Find(SELECT_STATUS);
		if (select_status != null)
		{
			select_status.gameObject.SetActive(selected);
		}
		Transform normal_status = button.Find(NORMAL_STATUS);
		if (normal_status != null)
		{
			normal_status.gameObject.SetActive(!selected);
		}
	}
}

/// <summary>
/// 挂在按钮组根节点上的按钮组，子节点为按钮
/// </summary>
public class ButtonGroupGameobject : MonoBehaviour
{
	ButtonGroup m_group = null;

	/// <summary>
	/// Built on first use from the direct children present then; later buttons join only through
	/// ClickOnObject(Transform).
	/// </summary>
	ButtonGroup GetGroup()
	{
		if (m_group == null)
		{
			m_group = new ButtonGroup();
			for (int i = 0; i < transform.childCount; i++)
			{
				m_group.AddButtonInGroup(transform.GetChild(i));
			}
			m_group.InitGroup();
		}
		return m_group;
	}

	public void ClickOnObject(Transform button)
	{
		// A button from outside this node's children is added to the group first, so it stays
		// tracked from then on.
		if (button != null && button.parent != transform)
		{
			GetGroup().AddButtonInGroup(button);
		}
		GetGroup().ClickOnObject(button);
	}

	public void ClickOnObject(string button_name)
	{
		GetGroup().ClickOnObject(button_name);
	}
}

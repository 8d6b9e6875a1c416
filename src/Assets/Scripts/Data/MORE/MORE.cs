/*
 * More-menu data: function ids, one menu entry with a badge count and visibility flags, and a
 * multi-device entry.
 */
using UnityEngine;


public enum MORE_FUNCTION_ID
{
    HOW_TO_PLAY = 0,
	/// <summary>
	/// Only 0 and 15 are named; any other id is a plain int.
	/// </summary>
	PRIVACY_POLICY = 15,
};

public struct MoreBrief
{
    public int m_id;
    public string m_desc;
    public string m_icon_name;
    public int m_display_order;
    public string m_plugin_name;
	public bool m_sld_close;
	public bool m_show;
	public bool m_show_subscriptes;
	public int m_subscripts_num;
};

public struct MultiDeviceBrief
{
	public int m_id;
	public int m_num;
	public string m_num_icon;
	public string desc;
};

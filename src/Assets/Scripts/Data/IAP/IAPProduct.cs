/*
 * Store data: IapBrief describes one gem pack with its badges, and IapPromoteBrief describes a
 * promoted offer with bonus rewards, a time window and availability.
 */
using UnityEngine;
using System.Collections.Generic;

public struct IapBrief
{
	public string m_key;
	/// <summary>
	/// The price is a display string, not a number, so it cannot be summed or compared as an
	/// amount.
	/// </summary>
	public string m_price;

	public float m_more_free;

	public string m_icon_name;
	public int m_gems;

	public bool m_is_most_popular;
	public bool m_is_best_value;
	public bool m_is_limited_offer;
};

public struct IapPromoteBrief
{
	public long m_instant_id;
	public long m_project_id;
	public string m_ui_style;
	public string m_ui_theme;
	public int m_gems;
	public int m_flag;
	public string m_name;
	public string m_desc;
	public string m_icon_name;
	public long m_begin_time;
	public long m_end_time;
	public bool m_is_available;
	/// <summary>
	/// A default value leaves m_bonus_list null, so it must be created before rewards are added.
	/// </summary>
	public List<Reward> m_bonus_list;
	public string m_price;
	public string m_product_id;
	public int m_get_gems;
	public int m_present_gems;
	public int m_present_item_value;
};

/*
 * Crafting material data: slot numbers, the matter kinds, and the Matter record for one stack with
 * its cost, upgrade chain and buffs.
 */
using UnityEngine;
using System.Collections.Generic;

public enum MATTER_SLOT
{
	/// <summary>
	/// Slot numbers start at 3, so BASE is 3 and SIXTH_SLOT is 6.
	/// </summary>
	BASE = 3,
	FOUTH_SLOT = 4,
	FIVTH_SLOT = 5,
    SIXTH_SLOT = 6,
};

public enum MATTER_TYPE
{
	MATERIAL = 0,//材料
	SOUL = 1,//灵魂
	PARTS = 2,//部件
	CRYSTAL = 3,//水晶
	SPECIAL_CRYSTAL = 4,//特殊水晶
};


public struct Matter
{
	/// <summary>
	/// Inside Matter this nested enum hides the outer MATTER_TYPE, so the outer one is reached
	/// through global::. It mirrors values 0, 1 and 3 and has no PARTS or SPECIAL_CRYSTAL.
	/// </summary>
	public enum MATTER_TYPE
	{
		MATTER_TYPE_MATERIAL = global::MATTER_TYPE.MATERIAL,
		MATTER_TYPE_SOUL = global::MATTER_TYPE.SOUL,
		MATTER_TYPE_CRYSTAL = global::MATTER_TYPE.CRYSTAL,
	}

	public int m_matter_type;//MATTER_TYPE
	public int m_id;
	public string m_name;
	public string m_desc;
	public int m_num;
	public int m_type;//ITEM_TYPE
	public int m_level;
	public string m_icon_name;
	public string m_quality_icon;
	public int m_display_order;
	public int m_upgrade_id;
	public int m_series_id;
	public List<EquipBuffBrief> m_ebb_list;
	public int m_cost_time;
	public int m_cost_gold;
	public bool m_can_combine;
};

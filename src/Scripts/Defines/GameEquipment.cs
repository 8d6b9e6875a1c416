/*
 * Holds one equipment's table data: text and icons, slot and category, level, cost and time
 * figures, requirement lists with their met flags, and buffs for each quality. Its Lists are
 * references, so copies of this struct share them.
 */
using System.Collections.Generic;

// An equipment of the equipment table (EquipmentModel.GetGameEquipment); m_id -1 for none.
public struct GameEquipment
{
  public int m_id;
  public EquipmentBasic m_baisc;
  public int m_category;
  public int m_pos;
  public int m_require_level;
  public int m_display_order;
  public List<int> m_scroll_type;
  public int m_theme_id;
  public int m_cost_gold;
  public int m_base_time;
  public int m_scroll_id;
  public int m_forge_level;
  public List<Requirement> m_require_list;
  public bool m_is_meeted;
  public bool m_is_mat_meeted;
  public bool m_is_dragon_lv_meeted;
  // buffs of each quality
  public List<List<EquipBuffBrief>> m_buff_list;
  public List<int> m_buff_attr_dic;
  // what the kind of equipment adds (e.g. a SoulEquip)
  public object m_param;
}

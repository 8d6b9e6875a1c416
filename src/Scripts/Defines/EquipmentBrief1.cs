/*
 * Groups a GameEquipment, its Matter list and an EquipCost; copies of this struct share the same
 * list.
 */
using System.Collections.Generic;

// An equipment of a suit that can be forged, and the materials chosen for it.
public struct EquipmentBrief1
{
  public GameEquipment m_ge;
  public List<Matter> m_mat_list;
  public EquipCost m_equip_cost;
}

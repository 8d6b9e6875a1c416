/*
 * Wraps the list of ordinary buffs on a piece of equipment; a default value leaves the list null.
 */
using System.Collections.Generic;

public struct NormalEquip
{
	public List<EquipBuffBrief> m_normal_buff_list;
}

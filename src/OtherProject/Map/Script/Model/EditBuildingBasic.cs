/*
 * Copies of this struct share one m_pos_list, because List is a reference type.
 */
using System.Collections.Generic;

// A building of the edit mode's lists, with the positions it holds (-1 for one not placed yet).
public struct EditBuildingBasic
{
	public BuildingBasic m_building_basic;
	public List<int> m_pos_list;
}

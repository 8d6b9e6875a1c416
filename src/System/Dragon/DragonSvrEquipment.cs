/*
 * A value type for one dragon equipment; its lists stay shared between copies because List is a
 * reference type.
 */
using System.Collections.Generic;

// An equipment the dragon wears, from the server (m_svr_equip_id -1 for none).
public struct DragonSvrEquipment
{
    public long m_svr_equip_id;
    public int m_id;
    public long m_end_time;
    public int m_level;
    public List<Matter> m_crystal_list;
    public List<EquipBuffBrief> m_buff_list;
    public List<EquipBuffBrief> m_mystery_buff_list;
    public GameEquipment m_ge;
}

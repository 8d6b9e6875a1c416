/*
 * Groups one dragon equipment as the server sends it, with m_ge holding its GameEquipment data.
 */
using System.Collections.Generic;

// An equipment of the dragon, as the server keeps it (HeroModel.ParseHeroSvrEquipment)
public struct HeroSvrEquipment
{
    /// <summary>
    /// Server instance id, apart from the table id m_id.
    /// </summary>
    public long m_svr_equip_id;
    public int m_id;
    public long m_end_time;
    public List<Matter> m_crystal_list;
    public List<EquipBuffBrief> m_buff_list;
    public List<EquipBuffBrief> m_mystery_buff_list;
    public GameEquipment m_ge;
}

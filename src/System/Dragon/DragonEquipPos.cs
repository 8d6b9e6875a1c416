// An equipment slot of the dragon: m_status 0 worn, 1 empty, 2 locked.
public struct DragonEquipPos
{
    /// <summary>
    /// Slot position; m_svr_equip_id links it to the DragonSvrEquipment with the same id.
    /// </summary>
    public int m_pos;
    public int m_status;
    public long m_svr_equip_id;
}

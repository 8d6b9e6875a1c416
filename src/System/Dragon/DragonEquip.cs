// A slot of the dragon and the equipment in it.
public struct DragonEquip
{
    /// <summary>
    /// Pairs the slot with the server equipment worn in it.
    /// </summary>
    public DragonEquipPos m_equip_pos;
    public DragonSvrEquipment m_svr_equip;
}

// DragonEquipPos.m_status: E is a slot with an equipment worn (EQUIP_POS_STATUS numbers).
public enum DRAGON_EQUIP_POS_STATUS
{
    /// <summary>
    /// Shares EQUIP_POS_STATUS.DRAGON's number, so status checks compare by cast.
    /// </summary>
    E = EQUIP_POS_STATUS.DRAGON,
}

// Status of the dragon (DragonDetail.m_status) while another player holds it (DRAGON_STATUS numbers).
public enum EHeroStatus
{
    /// <summary>
    /// Values come from DRAGON_STATUS, so m_status can be compared after a cast to EHeroStatus.
    /// </summary>
    CAPTURED = DRAGON_STATUS.BEING_ESCORT,
    CANKILL = DRAGON_STATUS.WAIT_KILL,
    RELEASED = DRAGON_STATUS.WAIT_RELEASE,
}

// DragonTrialBaseInfo.m_cur_status: the monster's mode (DRAGON_STATUS numbers).
public enum DragonTrialType
{
    /// <summary>
    /// DRAGONTRIAL_COMMON carries DRAGON_STATUS.STATUS_NORMAL's number, so m_cur_status casts to it
    /// directly.
    /// </summary>
    DRAGONTRIAL_COMMON = DRAGON_STATUS.STATUS_NORMAL,
}

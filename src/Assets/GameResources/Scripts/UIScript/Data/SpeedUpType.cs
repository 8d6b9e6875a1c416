// Speed up kinds of an action (m_speedup_type: 0 free)
public enum SpeedUpType
{
    /// <summary>
    /// Zero is also the enum default, so an unset value reads as free.
    /// </summary>
    ConditionFree = 0,
    NormalUseGem = 1,
}

// Whether a dragon in the jail can be executed (JailDetail.m_execute_status).
public enum DragonExecuteStatus
{
    /// <summary>
    /// Numbered from 1, so an m_execute_status of 0 matches neither value.
    /// </summary>
    DRAGON_CAN_EXECUTE = 1,
    DRAGON_EXECUTE_FREEDOM = 2,
}

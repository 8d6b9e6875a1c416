// States of a server action (ActionDetail.m_action_status)
public enum SERVER_ACTION_STATUS
{
    /// <summary>
    /// Starts at 1, so the default value 0 has no name.
    /// </summary>
    EXECUTING = 1,
}

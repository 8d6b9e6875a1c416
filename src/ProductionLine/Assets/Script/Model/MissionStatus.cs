// States of an active quest (m_status: doing, done and not collected, collected)
public static class MissionStatus
{
    /// <summary>
    /// Plain ints, compared directly with an active quest's m_status value.
    /// </summary>
    public const int MISSION_STATUS_NOT_FINISH = 0;
    public const int MISSION_STATUS_NOT_COLLECT = 1;
}

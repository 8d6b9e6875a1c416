// EventBrief.m_difficulty
public enum EVENT_DIFFICULTY
{
    /// <summary>
    /// NORMAL is zero, so it is the enum's default value.
    /// </summary>
    NORMAL = 0,
    HARD = 1,
}

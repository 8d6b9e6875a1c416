// Brief types of a buff brief (m_brief_type)
public enum SBuffBriefType
{
    /// <summary>
    /// NORMAL is 0, so an unset brief type reads as NORMAL.
    /// </summary>
    TOP_NAME_BUFF = 2,
    ACTIVITY_SUPPORT = 1,
    IDOL = 3,
    NORMAL = 0,
}

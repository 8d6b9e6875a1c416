// Brief types of a buff brief (m_brief_type)
public enum SBuffBriefType
{
    TOP_NAME_BUFF = 1,
    ACTIVITY_SUPPORT = 2,
    IDOL = 3,
    NORMAL = 0,
}

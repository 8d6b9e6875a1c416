// A player or alliance of a past theme event's ranking (ThemeEventModel)
public struct HistoryThemeEventPlayerInfo
{
    /// <summary>
    /// m_uid and m_sid are longs. rank alone lacks the m_ prefix the other fields use.
    /// </summary>
    public string m_name;
    public string m_al_name;
    public string m_al_short_name;
    public long m_uid;
    public long m_sid;
    public int rank;
    public bool m_is_accurate;
}

/// <summary>
/// Short rank summary holding the top Rank entry, the rank type name and the last refresh time.
/// </summary>
public struct RankBrief
{
    public Rank m_Champion;
    public string m_rank_type_name;
    public long m_last_refresh_time;
}

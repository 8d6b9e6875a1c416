/// <summary>
/// Records one rally entry. The source and the target each carry an alliance nickname, a user name,
/// an aid, a wild type and a kid, alongside an icon, a report id, a time and an int result.
/// </summary>
public struct RallyHistory
{
    public string m_icon_name;
    public string m_source_al_nick_name;
    public string m_source_user_name;
    public int m_source_aid;
    public int m_source_wild_type;
    public string m_target_al_nick_name;
    public string m_target_user_name;
    public int m_target_aid;
    public int m_target_wild_type;
    public long m_reprot_id;
    public long m_time;
    public int m_result;
    public int m_source_kid;
    public int m_target_kid;
}

// The player who holds the dragon captive (PlayerDetail.m_hero_captor_brief, from the dragon's capture_info)
public struct HeroCaptorBrief
{
    /// <summary>
    /// A struct, so reading it from PlayerDetail gives a copy; setting a field on that copy leaves
    /// the stored brief unchanged.
    /// </summary>
    public long m_uid;
    public string m_playr_name;
    public string m_alliance_nickname;
    public int m_sid;
    public int m_ksid;
    public int m_pos_id;
    public long m_join_time;
    public long m_can_kill_time;
    public long m_auto_release_time;
    public bool m_can_kill;
}

/// <summary>
/// One ranking row with position, user id, level, name and alliance fields, plus the
/// rank-kind-specific m_might and m_type.
/// </summary>
public struct Rank
{
    public int m_rank;
    public int m_user_id;
    public int m_user_level;
    public string m_user_name;
    public string m_user_alliance;
    public string m_user_al_nick_name;
    public int m_user_aid;

    // might used in player rank
    public long m_might;

    // type used in alliance rank
    public int m_type;
}

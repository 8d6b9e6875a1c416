/// <summary>
/// A player as shown in a ranking. Force is an int here, unlike the long force fields in
/// PlayerDetail.
/// </summary>
public struct RankPlayerInfo
{
    public string m_user_name;
    public int m_force;
    public int m_level;
    public string m_alliance_name;
    public string m_alliance_nick_name;
    public int m_position;
    public int m_uid;
    public int m_aid;
}

/// <summary>
/// Identifies a player in a dragon report by long uid, alliance nickname, name and m_ksid.
/// </summary>
public struct ReportParamPlayerDragon
{
    public long m_uid;
    public string m_alnick;
    public string m_name;
    public int m_ksid;
}

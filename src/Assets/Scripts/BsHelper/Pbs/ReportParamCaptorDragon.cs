/// <summary>
/// Identifies the captor in a dragon report: alliance nickname, name, dragon level and name, and
/// m_ksid.
/// </summary>
public struct ReportParamCaptorDragon
{
    public string m_alnick;
    public string m_name;
    public int m_dragon_lv;
    public string m_dragon_name;
    public int m_ksid;
}

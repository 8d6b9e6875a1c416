/// <summary>
/// A knight's state in a report: level, added exp, a presence flag, a max-level flag and
/// m_knight_pos.
/// </summary>
public struct ReportKnight
{
    public int m_id;
    public int m_level;
    public string m_name;
    public string m_icon_name;
    public int m_add_exp;
    public bool m_has_knight;
    public bool m_max_level;
    public int m_knight_pos;
}

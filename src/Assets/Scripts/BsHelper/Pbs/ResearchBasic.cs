/// <summary>
/// Minimal research entry: id, category, level, a buff-display flag, name and icon.
/// </summary>
public struct ResearchBasic
{
    public int m_id;
    public int m_category;
    public int m_level;
    public  bool m_need_show_level_buff;
    public string m_name;
    public string m_icon_name;
}

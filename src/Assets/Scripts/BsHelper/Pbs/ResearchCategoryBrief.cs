/// <summary>
/// One research category entry: whether it can be researched, plus the text shown when it cannot.
/// </summary>
public struct ResearchCategoryBrief
{
    public int m_category;
    public string m_desc;
    public bool m_can_research;
    public string m_icon_name;
    public int m_display_order;
    public string m_not_meet_desc;
}

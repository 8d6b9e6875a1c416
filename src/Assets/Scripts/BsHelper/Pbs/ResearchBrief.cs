/// <summary>
/// Summarises one research tree node: level against top level, unlock and researching flags, and
/// the end time and action id used while a research is active.
/// </summary>
public struct ResearchBrief
{
    public int m_id;
    public int m_category;
    public int m_level;
    public int m_top_level;
    public string m_name;
    public string m_short_desc;

    /** unlock is using to produce research tree */
    public bool m_is_unlock;

    public string m_icon_name;
    public int m_display_order;
    public bool m_is_researching;
    public long m_end_time;
    public long m_action_id;
}

/// <summary>
/// Summary row of one report: id, type, unread and total counts, title, time, content, icons,
/// result and an m_init flag.
/// </summary>
public struct ReportBrief
{
    public long m_id;
    public int m_type;
    public int m_unread_num;
    public string m_title;
    public long m_time;
    public string m_icon_name;
    public string m_resource_icon;
    public int m_total_num;
    public string m_content;
    public string m_content_icon_name;
    public int m_result;
    public string m_result_icon;
    public bool m_init;
}

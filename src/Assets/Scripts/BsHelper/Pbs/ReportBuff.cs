/// <summary>
/// One buff shown in a report: id, float bonus, type, name, icon and display order.
/// </summary>
public struct ReportBuff
{
    public int m_id;
    public float m_bouns;
    public int m_type;
    public string m_name;
    public string m_icon_name;
    public int m_display_order;
}

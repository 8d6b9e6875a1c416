/// <summary>
/// Summarises one quest for a list: id, name, int status, recommend order and icon.
/// </summary>
public struct Quest
{
    public int m_id;
    public string m_name;
    public int m_status;
    public int m_recommend_order;
	public string m_icon_name;
}

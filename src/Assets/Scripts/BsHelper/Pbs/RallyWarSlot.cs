/// <summary>
/// One rally war slot: player uid and name, action id, int status and display order.
/// </summary>
public struct RallyWarSlot
{
    public long m_uid;
    public long m_action_id;
    public string m_uname;
    public int m_status;
    public int m_display_order;
}

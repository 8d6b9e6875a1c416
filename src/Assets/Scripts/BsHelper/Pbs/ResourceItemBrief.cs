/// <summary>
/// Overview of one resource: production, owned amount, upkeep, capacity and unlock flag, plus a
/// bonus window from m_bonus_begin_time to m_bonus_end_time marked by m_in_bonus.
/// </summary>
public struct ResourceItemBrief
{
    public int m_id;
    public string m_name;
    public string m_icon_name;
    public int m_production;
    public long m_own;
    public int m_upkeep;
    public int m_capacity;
    public bool m_is_upkeep;
    public long m_bonus_begin_time;
    public long m_bonus_end_time;
    public bool m_in_bonus;
    public bool m_is_unlock;
}

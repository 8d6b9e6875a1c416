/// <summary>
/// Per-building resource summary: upkeep flag and value, own and total production, bonus and
/// capacity.
/// </summary>
public struct ResourceBuildingBrief
{
    public int m_id;
    public bool m_is_upkeep;
    public int m_upkeep;
    public int m_self_production;
    public int m_total_production;
    public float m_total_bonus;
    public int m_total_capacity;
}

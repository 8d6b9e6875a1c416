/// <summary>
/// Breaks down one resource's production: base and final amounts, float bonuses from research,
/// items, hero, lord, knight, VIP and other sources, the total bonus and its amount, the item bonus
/// end time and a limit type.
/// </summary>
public struct ResourceBonusDetail
{
    public Resource m_resource_base;
    public int m_base_production;
    public int m_final_production;
    public float m_research_bonus;
    public float m_item_bonus;
    public long m_item_bonus_end_time;
    public float m_total_bonus;
    public long m_total_bonus_amount;
    public float m_hero_bonus;
    public float m_lord_bonus;
    public int m_limit_type;
    public float m_knight_bonus;
    public float m_vip_bonus;
    public float m_other_bonus;
}

/// <summary>
/// A monster's state in a report: level, defence, total, current and lost hp, a float loss
/// percentage and an elite flag.
/// </summary>
public struct ReportMonster
{
    public int m_wild_id;
    public int m_level;
    public int m_defense;
    public string m_icon_name;
    public int m_total_hp;
    public int m_current_hp;
    public int m_loss_hp;
    public float m_loss_hp_percent;
    public bool m_is_elite_monster;
    
}

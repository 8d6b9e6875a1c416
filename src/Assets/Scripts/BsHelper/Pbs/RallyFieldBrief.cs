/// <summary>
/// Summarises a rally field: march count, troop number, max march size, rally war count and a float
/// defend value.
/// </summary>
public struct RallyFieldBrief
{
    public int m_march_count;
    public int m_troops_num;

    public int m_max_march_size;
    public int m_rally_war_num;
    public float m_troops_defend;
}

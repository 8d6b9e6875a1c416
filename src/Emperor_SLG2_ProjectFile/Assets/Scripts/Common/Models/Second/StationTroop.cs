/// <summary>
/// Aggregates a stationed force: whether a dragon or knight is present, the dragon's owning troop,
/// a chancellor flag, totals and per-troop lists. As a struct, its default leaves the lists null;
/// Init fills the dragon owner, dragon and both lists with new objects.
/// </summary>
public struct StationTroop
{
    public bool m_has_dragon;
    public bool m_has_knight;

    public TroopInfo m_dragon_owner;  //之所以是TroopInfo  里边还有主将的信息
    public DragonBrief m_dragon;  //注意  有可能为空

    public bool m_is_chancellor;

    public long m_troop_total_num;

    public long m_troop_total_force;

    public long m_troop_max_num;

    public KnightBrief m_leader_knight;
    public string m_leader_knight_owner;

    public System.Collections.Generic.List<TroopBrief> m_total_troop_list;

    public System.Collections.Generic.List<TroopInfo> m_detail_troop_list;

    public void Init()
    {
        m_dragon_owner = new TroopInfo();
        m_dragon = new DragonBrief();
        m_total_troop_list = new System.Collections.Generic.List<TroopBrief>();
        m_detail_troop_list = new System.Collections.Generic.List<TroopInfo>();
    }
}

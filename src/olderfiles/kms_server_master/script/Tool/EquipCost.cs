/// <summary>
/// Holds time, gold and gem amounts and a flag, all zeroed by its constructor.
/// </summary>
public struct EquipCost
{
	public int m_cost_time;
	public int m_cost_gold;
	public int m_cost_gem;
	public bool m_is_gold_meeted;
	public EquipCost(bool reset = true)
	{
		m_cost_time = 0;
		m_cost_gold = 0;
		m_cost_gem = 0;
		m_is_gold_meeted = false;
	}
}

/// <summary>
/// A dragon's state in a report: level, added and current exp, a presence flag, and level-up and
/// max-level flags.
/// </summary>
public struct ReportDragon
{
	public int m_id;
	public int m_level;
	public string m_name;
	public string m_icon_name;
	public bool m_has_dragon;
	public int m_add_exp;
	public bool m_max_level;
	public long m_cur_exp;
	public bool m_lv_up;
}

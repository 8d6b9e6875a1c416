// A mine of the gem factory: its table values, and the dig going on in it.
public struct GemMineDetail
{
	/// <summary>
	/// Being a struct, a copy holds its own field values, so changing a copy leaves the stored mine
	/// unchanged.
	/// </summary>
	public int m_id;
	public string m_name;
	public string m_icon_name;
	public int m_rate;
	public int m_min_workers;
	public int m_max_workers;
	public int m_total_time;
	public int m_day;
	public long m_start_time;
	public long m_end_time;
	public int m_digging_wokers;
	public int m_level;
	public int m_status;
}

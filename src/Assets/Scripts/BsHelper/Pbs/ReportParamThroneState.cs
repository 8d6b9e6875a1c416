/// <summary>
/// Throne state report parameter holding a single int time value.
/// </summary>
public struct ReportParamThroneState
{
	public int m_time;
}

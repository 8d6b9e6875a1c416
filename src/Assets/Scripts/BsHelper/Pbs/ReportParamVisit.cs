/// <summary>
/// Visit report outcome: a success flag plus a reward count and an avatar for each side.
/// </summary>
public struct ReportParamVisit
{
	public bool m_visit_result;
	public int m_source_reward_num;
	public int m_source_avatar;
	public int m_target_reward_num;
	public int m_target_avatar;
}

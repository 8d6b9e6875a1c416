// Report types (ReportDetail.m_type) of scout reports
public enum EssageLogType
{
	/// <summary>
	/// Values start at 1; an m_type of 0 matches no member.
	/// </summary>
	MT_SCOUT_DRAGON_2_ALL = 1,
	MT_SCOUT_OTHERS = 2,
}

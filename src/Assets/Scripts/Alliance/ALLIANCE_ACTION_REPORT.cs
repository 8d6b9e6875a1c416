// Tabs of the alliance reports: the actions in and out of the alliance (0 asks for all), as the reports' m_category
// (REPORT_CATEGORY: outgoing 1, incoming 2)
public enum ALLIANCE_ACTION_REPORT
{
	/// <summary>
	/// These numbers stand for report categories, so they must keep the values the reports carry in
	/// m_category.
	/// </summary>
	IN_MSG = 2,
	OUT_MSG = 1,
}

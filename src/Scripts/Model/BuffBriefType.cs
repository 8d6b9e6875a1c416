// BuffInfoBrief.m_brief_type: where a buff comes from (as SBuffBriefType: an item buff is left 0 by ParseBuffInfo,
// MapIdolModel sets 3 for the idols)
public enum BuffBriefType
{
	/// <summary>
	/// The numbers 0 to 3 follow SBuffBriefType and must stay in step with it.
	/// </summary>
	ITEM = 0,
	TAG = 1,
	TITLE = 2,
	MAP_IDOL = 3,
}

// BuffInfoBrief.m_brief_type: where a buff comes from
public enum BuffBriefType
{
	TAG = 1,
	TITLE = 2,
	ITEM = 3,
	MAP_IDOL = 4,
}

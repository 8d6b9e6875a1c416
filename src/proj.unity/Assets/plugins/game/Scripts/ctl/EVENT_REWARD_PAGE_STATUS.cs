// Pages of the event reward window ("page_status")
public enum EVENT_REWARD_PAGE_STATUS
{
	/// <summary>
	/// Alliance pages are 0 and 3, solo pages 1 and 2.
	/// </summary>
	ALLIANCE_ALL = 0,
	SOLO_ALL = 1,
	SOLO_ONE = 2,
	ALLIANCE_ONE = 3,
}

// Pages of the event window ("page_state")
public enum EVENT_PAGE
{
	/// <summary>
	/// EVENT_LIST_PAGE is zero, so it is the default value.
	/// </summary>
	EVENT_LIST_PAGE = 0,
	EVENT_DETAIL_PAGE = 1,
	ALLI_MEMBER_PAGE = 2,
}

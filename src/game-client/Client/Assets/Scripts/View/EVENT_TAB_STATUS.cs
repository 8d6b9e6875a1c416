// Tabs of an event's detail page ("tab_state")
public enum EVENT_TAB_STATUS
{
	/// <summary>
	/// Zero, the detail tab, is the default value.
	/// </summary>
	EVENT_DETAIL_TAB = 0,
	EVENT_HISTORY_TAB = 1,
	EVENT_GOAL_TAB = 2,
	EVENT_RANK_TAB = 3,
}

// Action names of the AllianceListInfo window
public class PluginAllianceListInfo
{
	/// <summary>
	/// Same string as DataAction.ACTION_ALLIANCE_DIPLOMACY_CHANGE.
	/// </summary>
	public const string ACTION_ALLIANCE_DIPLOMACY_CHANGE = "action_alliance_diplomacy_change";

	/// <summary>
	/// One message name for each tab button.
	/// </summary>
	public const string ACTION_ALL_TAB_BTN = "action_all_tab_btn";

	public const string ACTION_FRIENDLY_TAB_BTN = "action_friendly_tab_btn";

	public const string ACTION_HOSTILE_TAB_BTN = "action_hostile_tab_btn";

	public const string ACTION_SEARCH_BTN = "action_search_btn";

	public const string ACTION_ADD_MORE_ITEM = "action_add_more_item";
}

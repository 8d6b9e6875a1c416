/// <summary>
/// data 消息组中的联盟数据变化消息
/// </summary>
public class DataAction
{
	/// <summary>
	/// Same string as PluginAllianceListInfo.ACTION_ALLIANCE_DIPLOMACY_CHANGE, so the data group
	/// and the list window share this action name.
	/// </summary>
	public const string ACTION_ALLIANCE_DIPLOMACY_CHANGE = "action_alliance_diplomacy_change";

	public const string ACTION_ALLIANCE_POS_CHANGE = "action_alliance_pos_change";

	public const string ACTION_ALLIANCE_KICK_MEMBER = "action_alliance_kick_member";
}

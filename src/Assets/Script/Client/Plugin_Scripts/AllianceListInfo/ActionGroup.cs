// Plugin names of the alliance windows' messages.
public class ActionGroup
{
	/// <summary>
	/// A message group rather than a window; DataAction lists its actions.
	/// </summary>
	public const string DATA = "data";

	public const string ALLIANCE_LIST_INFO = "AllianceListInfo";

	/// <summary>
	/// The same plugin HeroSelectEquipCtl opens with MsgHelper.Action("Error", "action_open").
	/// </summary>
	public const string ERROR = "Error";

	public const string ALLIANCE_DETAILS = "AllianceDetails";

	public const string ALLIANCE_MANAGE_POSITION = "AllianceManagePosition";

	public const string PROMPT_INFO = "PromptInfo";
}

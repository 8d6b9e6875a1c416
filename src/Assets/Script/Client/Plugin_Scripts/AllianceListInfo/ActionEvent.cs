// Action names of the alliance windows' messages.
public class ActionEvent
{
	/// <summary>
	/// The same strings other windows pass to MsgHelper.Action, such as "action_close" in
	/// HeroSelectEquipCtl.
	/// </summary>
	public const string CLOSE = "action_close";

	public const string OPEN = "action_open";

	public const string ACTION_KICK_CALLBACK = "action_kick_callback";

	public const string ACTION_CHANGE_POS = "action_change_pos";
}

// Action names of the account windows' messages.
public class ACTION
{
	/// <summary>
	/// Each value is its constant's name in lower case, so a string received in a message matches
	/// the constant of the same name.
	/// </summary>
	public const string ACTION_SET_MASK_WINDOW_DEPTH = "action_set_mask_window_depth";

	public const string ACTION_CLOSE = "action_close";

	public const string ACTION_REGIST_ENTER_CALLBACK = "action_regist_enter_callback";

	public const string ACTION_OPEN = "action_open";

	public const string ACTION_FORGET_ENTER_CALLBACK = "action_forget_enter_callback";

	public const string ACTION_LOGIN_BTN_CALLBACK = "action_login_btn_callback";

	public const string ACTION_LOGIN_CANCEL_CALLBACK = "action_login_cancel_callback";

	/// <summary>
	/// RELOAD is the only value without the action_ prefix, so a match on that prefix alone misses
	/// it.
	/// </summary>
	public const string RELOAD = "reload";

	public const string ACTION_NEW_GAME_BTN_CALLBACK = "action_new_game_btn_callback";

	public const string ACTION_HELP_CALLBACK = "action_help_callback";

	public const string ACTION_BINDING_BTN_CALLBACK = "action_binding_btn_callback";

	/// <summary>
	/// The two ERR callbacks are strings separate from RELOAD and ACTION_CLOSE, so replies from the
	/// error window don't match those actions.
	/// </summary>
	public const string ACTION_ERR_RELOAD_CALLBACK = "action_err_reload_callback";

	public const string ACTION_ERR_QUIT_CALLBACK = "action_err_quit_callback";

	public const string ACTION_CHANGE_ACCOUNT_BTN_CALLBACK = "action_change_account_btn_callback";
}

// Keys of the March window's parameters and its action names.
public class AA
{
	/// <summary>
	/// Lookups match these strings exactly, so changing a value breaks every sender or reader still
	/// using the old text.
	/// </summary>
	public const string PAGE_STATUS = "page_status";

	public const string SWITCH_BACK_PAGE = "switch_back_page";

	public const string ACTION_ID = "action_id";

	public const string DETAIL_CLOSE_CALLBACK = "detail_close_callback";

	public const string OPEN_FROM_TROOP_POP = "open_from_troop_pop";

	/// <summary>
	/// The two ACTION_REFRESH constants are action names, not parameter keys.
	/// </summary>
	public const string ACTION_REFRESH_MARCH_LIST_PAGE = "action_refresh_march_list_page";

	public const string ACTION_REFRESH_MARCH_DETAIL_PAGE = "action_refresh_march_detail_page";

	public const string RE_POS = "re_pos";

	public const string MARCH_LIST = "march_list";

	public const string MARCH_DETAIL = "march_detail";

	public const string IS_SELF_ACTION = "is_self_action";

	public const string BUTTON = "button";

	/// <summary>
	/// ACTION_CALLBACK, CALL_BACK and RIGHT_CALLBACK are three different keys; a value stored under
	/// one is not found under another.
	/// </summary>
	public const string ACTION_CALLBACK = "action_callback";

	public const string CALLBACK_PARAM = "callback_param";

	public const string STATUS = "status";

	public const string CALL_BACK = "call_back";

	public const string ITEM_ID = "item_id";

	public const string RECALL_TYPE = "recall_type";

	public const string BUTTON_NUM = "button_num";

	public const string TITLE = "title";

	public const string CONTENT = "content";

	public const string LEFT_BTN_LB = "left_btn_lb";

	public const string RIGHT_BTN_LB = "right_btn_lb";

	public const string RIGHT_CALLBACK = "right_callback";

	/// <summary>
	/// CALL_BACK_PARAM and CALLBACK_PARAM differ only by an underscore and are separate keys.
	/// </summary>
	public const string CALL_BACK_PARAM = "call_back_param";

	public const string ACTION = "action";

	public const string MARCH_LIST_LOCATION = "march_list_location";

	public const string DETAIL_INFO_TARGET_LOC = "detail_info_target_loc";
}

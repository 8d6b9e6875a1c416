/// <summary>
/// 界面间传递参数（Hashtable）使用的key
/// </summary>
public class DataKey
{
    public const string ADDRESS_LIST = "address_list";
    public const string BUTTON = "button";
    public const string BUTTON_NUM = "button_num";
    /// <summary>
    /// CALLBACK and CALL_BACK are two different keys; a value stored under one is not found under
    /// the other.
    /// </summary>
    public const string CALLBACK = "callback";
    public const string CALL_BACK = "call_back";
    public const string CAN_ADDR_EDIT = "can_addr_edit";
    public const string CENTER_BTN_LB = "center_btn_lb";
    public const string CONTENT = "content";
    public const string HERO_DETAIL = "hero_detail";
    public const string HERO_EQUIP_LIST = "hero_equip_list";
    public const string HERO_SKILL_BRIEF = "hero_skill_brief";
    public const string ITEM = "item";
    public const string ITEM_ID = "item_id";
    public const string ITEM_LIST = "item_list";
    public const string LEFT_BTN_LB = "left_btn_lb";
    public const string OK_CALLBACK = "ok_callback";
    /// <summary>
    /// HeroSelectEquipCtl.action_open unboxes this entry as an int, so the value must be a boxed
    /// int.
    /// </summary>
    public const string POS = "pos";
    public const string QUEST_GUIDE_TYPE = "quest_guide_type";
    /// <summary>
    /// Same string as KnightWindowParam.RE_POS.
    /// </summary>
    public const string RE_POS = "re_pos";
    public const string RIGHT_BTN_LB = "right_btn_lb";
    public const string RIGHT_CALLBACK = "right_callback";
    public const string SKILL_DETAIL = "skill_detail";
    public const string SKILL_TYPE = "skill_type";
    /// <summary>
    /// Carries the help id for HelpInfo; HelpInfoSrcType and HELP_INFO_TYPE list the values used.
    /// </summary>
    public const string SRC_TYPE = "src_type";
    /// <summary>
    /// Its meaning depends on the window: action_wear_btn gives the Error window 0, and
    /// action_check_detail_btn gives ForgePack 1.
    /// </summary>
    public const string STATUS = "status";
    public const string TAB_STATUS = "tab_status";
    public const string TITLE = "title";
    public const string TYPE = "type";
}

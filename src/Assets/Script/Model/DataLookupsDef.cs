/// <summary>
/// 服务器数据的查找名：表名（svr_*）、请求命令和表中的字段名
/// </summary>
public static class DataLookupsDef
{
    #region 表名
    /// <summary>
    /// Every value here is the constant's own name in lower case; a new entry should keep that
    /// pattern, so the name alone tells which server key it reads.
    /// </summary>
    public const string SVR_ACTIVE_QUEST          = "svr_active_quest";
    public const string SVR_ALLIANCE              = "svr_alliance";
    public const string SVR_ALLIANCE_CHAMPION     = "svr_alliance_champion";
    public const string SVR_ALLIANCE_FRIEND       = "svr_alliance_friend";
    public const string SVR_ALLIANCE_HOSTILE      = "svr_alliance_hostile";
    public const string SVR_ALLIANCE_RANK         = "svr_alliance_rank";
    public const string SVR_ALL_TITLE_INFO        = "svr_all_title_info";
    /// <summary>
    /// The _INC and _NEW entries are keys of their own, not suffixes added at run time, so each
    /// needs its own constant beside its base table.
    /// </summary>
    public const string SVR_ALL_TITLE_INFO_INC    = "svr_all_title_info_inc";
    /// <summary>
    /// The AL_ tables keep the short form in the string too, so they are looked up under svr_al_
    /// and not under svr_alliance_.
    /// </summary>
    public const string SVR_AL_ASSIST_LIST        = "svr_al_assist_list";
    public const string SVR_AL_MEMBER_LIST        = "svr_al_member_list";
    public const string SVR_AL_REPORT             = "svr_al_report";
    public const string SVR_AL_REQUEST_LIST       = "svr_al_request_list";
    public const string SVR_AL_STORE              = "svr_al_store";
    public const string SVR_BACKPACK              = "svr_backpack";
    public const string SVR_BAG                   = "svr_bag";
    public const string SVR_BLOG_TIME             = "svr_blog_time";
    public const string SVR_BOOKMARK_LIST         = "svr_bookmark_list";
    public const string SVR_BOUNTY                = "svr_bounty";
    public const string SVR_BUFF                  = "svr_buff";
    /// <summary>
    /// A separate key from SVR_BUFF; reading one of them never returns the rows of the other.
    /// </summary>
    public const string SVR_BUFF_WITHOUT_DRAGON   = "svr_buff_without_dragon";
    public const string SVR_CITY_LIST             = "svr_city_list";
    public const string SVR_CLIENT_SHOW_FLAG      = "svr_client_show_flag";
    public const string SVR_CONN_LOG              = "svr_conn_log";
    public const string SVR_CRYSTAL               = "svr_crystal";
    public const string SVR_DAILY_LOGIN           = "svr_daily_login";
    public const string SVR_DAILY_LOTTERY         = "svr_daily_lottery";
    public const string SVR_DIPLOMACY_LIST        = "svr_diplomacy_list";
    public const string SVR_DRAGON_MONSTER_SKILL  = "svr_dragon_monster_skill";
    public const string SVR_DRAGON_SKILL          = "svr_dragon_skill";
    public const string SVR_EQUIP                 = "svr_equip";
    /// <summary>
    /// The key must match the server's table name letter for letter; renaming the constant is
    /// harmless, but changing its text changes which key is read.
    /// </summary>
    public const string SVR_EQUIP_GRIDE           = "svr_equip_gride";
    public const string SVR_IDOL_DETAIL_INFO      = "svr_idol_detail_info";
    public const string SVR_IDOL_INFO             = "svr_idol_info";
    public const string SVR_KNIGHT_LIST           = "svr_knight_list";
    public const string SVR_LIST                  = "svr_list";
    public const string SVR_LOGIN                 = "svr_login";
    public const string SVR_LORD_SKILL            = "svr_lord_skill";
    public const string SVR_LOTTERY_RESULT        = "svr_lottery_result";
    public const string SVR_MANOR_INFO            = "svr_manor_info";
    public const string SVR_MAP                   = "svr_map";
    public const string SVR_MATERIAL              = "svr_material";
    public const string SVR_MATERIAL_LOTTERY      = "svr_material_lottery";
    public const string SVR_OPERATE_INFO          = "svr_operate_info";
    public const string SVR_PARTS                 = "svr_parts";
    public const string SVR_PLAYER                = "svr_player";
    public const string SVR_PLAYER_CHAMPION       = "svr_player_champion";
    public const string SVR_PLAYER_RANK           = "svr_player_rank";
    public const string SVR_PLAYER_RANK_INFO_LIST = "svr_player_rank_info_list";
    public const string SVR_PRISON_INFO           = "svr_prison_info";
    public const string SVR_QUEST                 = "svr_quest";
    public const string SVR_RANDOM_REWARD_INFO    = "svr_random_reward_info";
    public const string SVR_RANK_INFO             = "svr_rank_info";
    public const string SVR_RECOMMEND_PLAYER      = "svr_recommend_player";
    public const string SVR_RESEARCH              = "svr_research";
    public const string SVR_REWARD_WINDOW         = "svr_reward_window";
    public const string SVR_REWARD_WINDOW_NEW     = "svr_reward_window_new";
    public const string SVR_SCROLLS_NEW           = "svr_scrolls_new";
    public const string SVR_SKILL_SPECIAL         = "svr_skill_special";
    public const string SVR_SOUL                  = "svr_soul";
    public const string SVR_SP_CRYSTAL            = "svr_sp_crystal";
    public const string SVR_TASK                  = "svr_task";
    public const string SVR_THRONE_DETAIL_INFO    = "svr_throne_detail_info";
    public const string SVR_THRONE_INFO_NEW       = "svr_throne_info_new";
    public const string SVR_TIME_QUEST            = "svr_time_quest";
    public const string SVR_TRADE_INFO            = "svr_trade_info";
    public const string SVR_TRIAL                 = "svr_trial";
    public const string SVR_UNLOCK_LORD_IMAGE     = "svr_unlock_lord_image";
    /// <summary>
    /// All of these are const, so each use compiles the string in, and a changed value needs every
    /// user rebuilt.
    /// </summary>
    public const string SVR_WALL_MSG              = "svr_wall_msg";
    #endregion

    #region 请求命令
    /// <summary>
    /// Request commands sit in their own region but are plain strings like the table and field
    /// names; only the region keeps them apart, so a command must not reuse a table's text.
    /// </summary>
    public const string APNS_UPDATE               = "apns_update";
    public const string BASE_NAME_CHANGE          = "base_name_change";
    public const string PLAYER_NAME_CHANGE        = "player_name_change";
    public const string PLAYER_AVATAR_CHANGE      = "player_avatar_change";
    /// <summary>
    /// Shares its stem with the MISTERY_GIFT field below; the command and the field are separate
    /// strings, and each has to match the server.
    /// </summary>
    public const string MISTERY_GIFT_COLLECT      = "mistery_gift_collect";
    #endregion

    #region 字段名
    /// <summary>
    /// These name fields inside a row, not tables; ALLIANCE here is a field and is a different key
    /// from SVR_ALLIANCE.
    /// </summary>
    public const string ALLIANCE                  = "alliance";
    public const string APPFLYER_FLAG             = "appflyer_flag";
    public const string DAILY                     = "daily";
    public const string DRAGON_UNLOCK_FLAG        = "dragon_unlock_flag";
    /// <summary>
    /// END_TIME and LOGIN_TIME are field keys only; the constants carry no unit or format for the
    /// values they name.
    /// </summary>
    public const string END_TIME                  = "end_time";
    public const string GUIDE_FLAG                = "guide_flag";
    public const string GUIDE_REWARD_FLAG         = "guide_reward_flag";
    public const string IAP_PROMOTE_NUM           = "iap_promote_num";
    public const string LOGIN_TIME                = "login_time";
    public const string MISTERY_GIFT              = "mistery_gift";
    public const string NEW_PLAYER_AL_LEAVE_FLAG  = "new_player_al_leave_flag";
    public const string RATING_SWITCH             = "rating_switch";
    public const string REWARD                    = "reward";
    public const string SHOW_BUILD_FLAG           = "show_build_flag";
    /// <summary>
    /// TOP_QUEST_LIST and TOP_QUEST_LIST_TO_CLAIM are two separate fields; neither key is built
    /// from the other.
    /// </summary>
    public const string TOP_QUEST_LIST            = "top_quest_list";
    public const string TOP_QUEST_LIST_TO_CLAIM   = "top_quest_list_to_claim";
    public const string VIP                       = "vip";
    #endregion
}

/// <summary>
/// 请求的公共标记（MdNetParam的request_type）
/// </summary>
public enum CommonNetFlags
{
    /// <summary>
    /// Zero is the enum default, so a request whose request_type is never set carries None.
    /// </summary>
    None = 0,
}

/*
 * Assembles the data shown in the buff screens. It draws on the buff function config returned by
 * GameData.GetBuffFuncInfoDict, the item-effect actions, manor and title ownership, and idol
 * titles. ParseBuffInfo is the shared step that turns one config row into a BuffInfoBrief, marking
 * it active when a matching action has not yet ended. GetBuffBriefList builds the main list,
 * GetBuffDetail expands one entry according to its brief type, and GetPlayerBuffList turns
 * profile-visible buffs into BuffReward values for one display category. The Get...ById helpers
 * each read one config column with a fixed default, and the only state kept between calls is the
 * cached buff type order map.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every member is static, so instances of the component hold no state of their own, and
/// m_buff_type_order_map is shared by all callers.
/// </summary>
public class BuffInfoModel : MonoBehaviour
{
    /// <summary>
    /// Maps buff type id to order. It is filled from GameData.GetBuffTypeList on the first call to
    /// GetBuffEquipAttributeOrderById that finds it empty and is not refreshed after that.
    /// </summary>
    private static Dictionary<int, int> m_buff_type_order_map = new Dictionary<int, int>();

    /// <summary>
    /// Considers only rows whose a1 is 1. The result comes in this order: the TROOPS_COST brief if
    /// it is active, the Hospital_Heal brief if its row passed the filter, the manor tag, owned
    /// titles, idol titles, and then the remaining buffs sorted by display order.
    /// </summary>
    public static List<BuffInfoBrief> GetBuffBriefList()
    {
        List<BuffInfoBrief> buff_brief_list = new List<BuffInfoBrief>();
        // An m_id of -1 marks "not found". The checks after the loop use it, together with
        // m_in_bonus (false by default), to decide whether the two special briefs are added.
        BuffInfoBrief market_guild_brief = new BuffInfoBrief { m_id = -1 };
        BuffInfoBrief troops_cost_brief = new BuffInfoBrief { m_id = -1 };
        Dictionary<int, GameBaseData.BuffFuncInfo> buff_func_info_dict = GameData.GetBuffFuncInfoDict();
        foreach (KeyValuePair<int, GameBaseData.BuffFuncInfo> kv in buff_func_info_dict)
        {
            if (buff_func_info_dict[kv.Key].a1 == 1)    //是否显示
            {
                BuffInfoBrief brief = ParseBuffInfo(buff_func_info_dict[kv.Key], kv.Key);
                if (brief.m_id == (int)BuffId.TROOPS_COST) //守卫驻兵消耗
                {
                    troops_cost_brief = brief;
                    // This brief is listed without a detail view.
                    troops_cost_brief.m_show_detail = false; 
                    continue;
                }
                else if (brief.m_id == (int)BuffId.Hospital_Heal) //医院治疗
                {
                    market_guild_brief = brief;
                    continue;
                }
                //只显示在功能加成界面的buff
                if (brief.m_in_bonus)
                {
                    buff_brief_list.Add(brief);
                }
                else
                {
                    // An inactive buff is listed only when at least one of its function ids
                    // returns items from ItemModel.GetItemsByFunction. The loop stops at the first
                    // hit, so the brief is added once.
                    for (int i = 0; i < brief.m_function_list.Count; ++i)
                    {
                        if (ItemModel.GetItemsByFunction(brief.m_function_list[i], true, false).Count > 0)
                        {
                            buff_brief_list.Add(brief);
                            break;
                        }
                    }
                }
            }
        }
        // Sorts by a2 (m_display_order). List.Sort is unstable, so buffs with equal order may
        // appear in either order.
        buff_brief_list.Sort((x, y) => x.m_display_order.CompareTo(y.m_display_order));
        List<BuffInfoBrief> return_buff_info_brief = new List<BuffInfoBrief>();

        // TROOPS_COST appears only while active, whereas Hospital_Heal appears whenever its row
        // passed the a1 filter, active or not.
        if (troops_cost_brief.m_in_bonus)
        {
            return_buff_info_brief.Add(troops_cost_brief);
        }

        if (market_guild_brief.m_id == (int)BuffId.Hospital_Heal) //医院不启用则不填充让界面隐藏后排前移
        {
            return_buff_info_brief.Add(market_guild_brief);
        }

        return_buff_info_brief.AddRange(GetManorBuff());
        return_buff_info_brief.AddRange(GetTitleBuff());
        return_buff_info_brief.AddRange(MapIdolModel.GetIdolTitleBuff());
        return_buff_info_brief.AddRange(buff_brief_list);
        return return_buff_info_brief;
    }

    /// <summary>
    /// Gives one TAG brief when the stored manor JSON is valid and its "alid" equals the player's
    /// alliance id, and an empty list otherwise. GetBuffDetail calls this again to rebuild the TAG
    /// brief.
    /// </summary>
    private static List<BuffInfoBrief> GetManorBuff()
    {
        List<BuffInfoBrief> town_buff_brief_list = new List<BuffInfoBrief>();
        JSONObject manor_detail = UserData.GetManorJson();

        if (JSONObject.IsValid(manor_detail) && manor_detail["alid"].n1 == AllianceModel.AllianceId())
        {
            BuffInfoBrief brief = new BuffInfoBrief();
            brief.m_name = DocmData.GetLabel(13014);
            brief.m_desc = DocmData.GetLabel(13015);
            brief.m_icon_name = DataUtil.GetIconName(ICON_TYPE.MAP_THRONE_ICON, 0);
            brief.m_brief_type = (int)BuffBriefType.TAG;
            brief.m_id = 0;
            brief.m_in_bonus = false;
            brief.m_show_detail = true;
            brief.m_title_sid = UserData.GetServerId();
            town_buff_brief_list.Add(brief);
        }
        return town_buff_brief_list;
    }

    /// <summary>
    /// Builds one TITLE brief per title that ManorModel.GetUserOwnTitle returns for the current
    /// player, with m_id set to the title id.
    /// </summary>
    public static List<BuffInfoBrief> GetTitleBuff()
    {
        List<Title> title_detail_list = ManorModel.GetUserOwnTitle(PlayerModel.GetSelfPlayerDetail().m_user_id, false);
        List<BuffInfoBrief> title_buff_brief_list = new List<BuffInfoBrief>();
        for (int i = 0; i < title_detail_list.Count; ++i)
        {
            Title title = title_detail_list[i];
            BuffInfoBrief brief = new BuffInfoBrief();
            brief.m_id = title.m_id;
            brief.m_name = DocmData.GetTitleDesc(title.m_title_sid, title.m_name);
            brief.m_icon_name = title.m_no_bg_icon_name;
            brief.m_brief_type = (int)BuffBriefType.TITLE;
            brief.m_desc = title.m_desc;
            brief.m_title_buff_desc = title.m_buff_desc;
            brief.m_show_detail = true;
            brief.m_title_sid = title.m_title_sid;
            title_buff_brief_list.Add(brief);
        }
        return title_buff_brief_list;
    }

    /// <summary>
    /// Each of these lookups reads one config column. Reward type (a3) and category (a4) default to
    /// -1, while display order (a5) and equip attribute (a8) default to 0 when the buff id is
    /// absent.
    /// </summary>
    public static int GetBuffRewardTypeById(int buff_id)
    {
        int reward_type = -1;
        Dictionary<int, GameBaseData.BuffFuncInfo> buff_func_info_dict = GameData.GetBuffFuncInfoDict();
        if (buff_func_info_dict.ContainsKey(buff_id))
        {
            reward_type = buff_func_info_dict[buff_id].a3;
        }
        return reward_type;
    }

    public static int GetBuffRewardCategoryById(int buff_id)
    {
        int reward_category = -1;
        Dictionary<int, GameBaseData.BuffFuncInfo> buff_func_info_dict = GameData.GetBuffFuncInfoDict();
        if (buff_func_info_dict.ContainsKey(buff_id))
        {
            reward_category = buff_func_info_dict[buff_id].a4;
        }
        return reward_category;
    }

    public static int GetBuffDisplayOrderById(int buff_id)
    {
        int reward_order = 0;
        Dictionary<int, GameBaseData.BuffFuncInfo> buff_func_info_dict = GameData.GetBuffFuncInfoDict();
        if (buff_func_info_dict.ContainsKey(buff_id))
        {
            reward_order = buff_func_info_dict[buff_id].a5;
        }
        return reward_order;
    }

    public static int GetBuffEquipAttributeById(int buff_id)
    {
        int attribute = 0;
        Dictionary<int, GameBaseData.BuffFuncInfo> buff_func_info_dict = GameData.GetBuffFuncInfoDict();
        if (buff_func_info_dict.ContainsKey(buff_id))
        {
            attribute = buff_func_info_dict[buff_id].a8;
        }
        return attribute;
    }

    /// <summary>
    /// Builds one filter entry per buff type, all preselected and sorted by the type's order. A
    /// type without a BuffEquipFunc row gets a name containing its id instead of failing.
    /// </summary>
    public static List<FilterItem> GetAllFilterItemList()
    {
        List<FilterItem> filter_item = new List<FilterItem>();
        List<GameBaseData.BuffType> buff_type_list = GameData.GetBuffTypeList();
        for (int i = 0; i < buff_type_list.Count; ++i)
        {
            FilterItem item = new FilterItem();
            GameBaseData.BuffType buff_type = buff_type_list[i];
            item.m_id = buff_type.id;
            DocmBaseData.BuffEquipFunc buff_desc = new DocmBaseData.BuffEquipFunc();
            if (DocmData.TryBuffEquipFuncById(item.m_id, ref buff_desc))
            {
                item.m_name = buff_desc.name;
            }
            else
            {
                item.m_name = "buff_equip_func name : " + item.m_id + " not exist";
            }	
            item.m_order = buff_type_list[i].order;
            item.m_selected = true;
            filter_item.Add(item);
        }
        filter_item.Sort((FilterItem x, FilterItem y) => x.m_order.CompareTo(y.m_order));
        return filter_item;
    }

    /// <summary>
    /// Fills the cache on the first call. If the type list is empty, the cache stays empty and
    /// filling is tried again on the next call. Unknown ids give order 0, and a repeated id in the
    /// type list makes Dictionary.Add throw while filling.
    /// </summary>
    public static int GetBuffEquipAttributeOrderById(int buff_id)
    {
        int order = 0;
        if (m_buff_type_order_map.Count == 0)
        {
            List<GameBaseData.BuffType> buff_type_list = GameData.GetBuffTypeList();
            for (int i = 0; i < buff_type_list.Count; i++)
            {
                m_buff_type_order_map.Add(buff_type_list[i].id, buff_type_list[i].order);
            }
        }
        if (m_buff_type_order_map.ContainsKey(buff_id))
        {
            order = m_buff_type_order_map[buff_id];
        }
        return order;
    }

    /// <summary>
    /// Branches on brief_type, and each branch sets m_brief and fills the buff or item lists. An
    /// unrecognised brief_type gives a detail with empty lists and a default brief.
    /// </summary>
    public static BuffinfoDetail GetBuffDetail(int buff_id, int brief_type, int title_sid)
    {
        BuffinfoDetail detail = new BuffinfoDetail();
        detail.m_item_list = new List<Item>();
        detail.m_buff_list = new List<BuffReward>();
        detail.m_is_show_alliance = false;
        if (brief_type == (int)BuffBriefType.ITEM)
        {
            Dictionary<int, GameBaseData.BuffFuncInfo> buff_func_info_dict = GameData.GetBuffFuncInfoDict();
            if (buff_func_info_dict.ContainsKey(buff_id))
            {
                detail.m_brief = ParseBuffInfo(buff_func_info_dict[buff_id], buff_id);
                // Collects items for every function id of the buff. If buff_id has no config row,
                // m_brief stays default and the item list stays empty.
                for (int i = 0; i < detail.m_brief.m_function_list.Count; ++i)
                {
                    detail.m_item_list.AddRange(ItemModel.GetItemsByFunction(detail.m_brief.m_function_list[i], true, false));
                }
            }
            //查看是否显示出来同盟buff的标志（盟的小图标）
            if (AllianceModel.HasJoin())
            {
                // The alliance marker is set only for a player who has joined an alliance, and
                // only when at least one collected item has m_is_show_alliance.
                for (int i = 0, i_count = detail.m_item_list.Count; i < i_count; ++i)
                {
                    if (detail.m_item_list[i].m_is_show_alliance)
                    {
                        detail.m_is_show_alliance = true;
                        break;
                    }
                }
            }
            
        }
        else if (brief_type == (int)BuffBriefType.TAG)
        {
            // Falls back to a default brief when the manor conditions in GetManorBuff do not hold,
            // but still lists the occupation bonuses.
            List<BuffInfoBrief> buff_brief = GetManorBuff();
            BuffInfoBrief brief = new BuffInfoBrief();
            if (buff_brief.Count > 0)
            {
                brief = buff_brief[0];
            }
            detail.m_brief = brief;
            List<BuffInfoBrief> manor_buff = ManorModel.GetOccupyBounds();           
            foreach (BuffInfoBrief item in manor_buff)
            {
                BuffReward reward = new BuffReward();
                reward.m_id = item.m_id;
                reward.m_type = item.m_bound_type;
                // m_bonus is multiplied by 100, so a bonus of 3 is stored as 300. A buff without a
                // BuffInfo row is named by its id.
                reward.m_val = item.m_bonus * 100;
                DocmBaseData.BuffInfo buff_desc = new DocmBaseData.BuffInfo();
                if (DocmData.TryBuffInfoById(item.m_id, ref buff_desc))
                {
                    reward.m_name = buff_desc.name;
                }
                else
                {
                    reward.m_name = item.m_id.ToString();
                }
                reward.m_icon_name = DataUtil.GetIconName(ICON_TYPE.BUFF_SMALL_ICON, item.m_id);
                detail.m_buff_list.Add(reward);
            }
        }
        else if (brief_type == (int)BuffBriefType.TITLE)
        {
            Title title = ManorModel.GetTitle(buff_id, -1);
            int title_id = title.m_id;
            // For KING, when the player's kingdom id differs from title_sid, the name, description
            // and icon switch to KING_RETURN while m_id keeps the original title id. If
            // KING_RETURN has no TitleDesc row, the name becomes that id's text and the
            // description keeps the default of a fresh TitleDesc.
            if (buff_id == (int)TitleId.KING && UserData.GetKindomId() != title_sid) //国王,但不是真正国王
            {
                DocmBaseData.TitleDesc name_desc = new DocmBaseData.TitleDesc();
                if(!DocmData.TryGetTitleDescById((int)TitleId.KING_RETURN, ref name_desc)) {
                    name_desc.name = ((int)TitleId.KING_RETURN).ToString();
                }

                title.m_desc = name_desc.desc;
                title.m_name = name_desc.name;
                title_id = (int)TitleId.KING_RETURN;
            }
            detail.m_brief = new BuffInfoBrief
            {
                m_name = title.m_name,
                m_icon_name = DataUtil.GetIconName(ICON_TYPE.BUFF_HONOR_TITLE, title_id),
                m_brief_type = (int)BuffBriefType.TITLE,
                m_id = title.m_id,
                m_desc = title.m_desc,
                m_title_buff_desc = title.m_buff_desc,
                m_in_bonus = false
            };
            // Applies the same conversion as the TAG branch to the title's own buff list.
            foreach (BuffInfoBrief item in title.m_buff_list)
            {
                BuffReward reward = new BuffReward();
                reward.m_id = item.m_id;
                reward.m_type = item.m_bound_type;
                reward.m_val = item.m_bonus * 100;
                DocmBaseData.BuffInfo buff_desc = new DocmBaseData.BuffInfo();
                if (DocmData.TryBuffInfoById(item.m_id, ref buff_desc))
                {
                    reward.m_name = buff_desc.name;
                }
                else
                {
                    reward.m_name = item.m_id.ToString();
                }
                reward.m_icon_name = DataUtil.GetIconName(ICON_TYPE.BUFF_SMALL_ICON, item.m_id);
                detail.m_buff_list.Add(reward);
            }
           
        }
        else if (brief_type == (int)BuffBriefType.MAP_IDOL)
        {
            List<BuffInfoBrief> idol_brief_list = MapIdolModel.GetIdolTitleBuff();
            BuffInfoBrief idol_buff_brief = new BuffInfoBrief();
            // Picks the idol brief whose m_id equals buff_id. If none matches, the default brief
            // (m_id 0) is used for the reward lookup.
            foreach (BuffInfoBrief brief in idol_brief_list)
            {
                if (brief.m_id == buff_id)
                {
                    idol_buff_brief = brief;                    
                    break;
                }
            }
            detail.m_brief = idol_buff_brief;
            detail.m_buff_list = MapIdolModel.GetMapIdolBuffRewardList(detail.m_brief.m_id);
        }

        return detail;
    }   

    public static BuffinfoDetail GetTitleBuffDetail(int title_id)
    {
        return new BuffinfoDetail
        {
            m_item_list = new List<Item>(),
            m_is_show_alliance = false
        };
    }

    /// <summary>
    /// Uses buff_order as a BuffInfo id, and a missing row gives an empty string, as in
    /// GetBuffName.
    /// </summary>
    public static string GetBuffDesc(int buff_order)
    {
        DocmBaseData.BuffInfo desc_data = new DocmBaseData.BuffInfo();
        if (DocmData.TryBuffInfoById(buff_order, ref desc_data))
        {
            return desc_data.desc;
        }

        return string.Empty;
    }

    public static string GetBuffName(int buff_id)
    {
        DocmBaseData.BuffInfo name_data = new DocmBaseData.BuffInfo();
        if (DocmData.TryBuffInfoById(buff_id, ref name_data))
        {
            return name_data.name;
        }
        return string.Empty;
    }

    /// <summary>
    /// Copies a0 into a new list, so adding to the brief's function list never changes the config
    /// row. The buff counts as active only when ActionModel has a valid action for this id whose
    /// end time is still after TimerManager.GameTime(). m_time_total is then end minus begin; for
    /// example, begin 1000 and end 4600 give 3600. An inactive brief keeps m_bonus at its default.
    /// </summary>
    public static BuffInfoBrief ParseBuffInfo(GameBaseData.BuffFuncInfo data, int key)
    {
        BuffInfoBrief brief = new BuffInfoBrief();
        brief.m_function_list = new List<int>();
        brief.m_id = key;
        for (int i = 0; i < data.a0.Count; i++)
        {
            brief.m_function_list.Add(data.a0[i]);
        }
        brief.m_display_order = data.a2;
        brief.m_bound_type = data.a3;
        ActionDetail action = ActionModel.GetItemActionByBuffId(brief.m_id);
        if (action.m_action_id != ActionDetail.INVALID_ACTION_ID && action.m_time_end > TimerManager.GameTime())
        {
            brief.m_in_bonus = true;
            brief.m_end_time = action.m_time_end;
            if (null != action.m_param)
            {
                // The bonus comes from the action's m_effect_num, read through an ActionParamItem
                // cast, and stays at its default when the param is null.
                brief.m_bonus = ((ActionParamItem)action.m_param).m_effect_num;
            }
            brief.m_time_total = action.m_time_end - action.m_time_begin;
        } 
        else
        {
            brief.m_in_bonus = false;
            brief.m_end_time = 0L;
            brief.m_time_total = 0L;
        }
        brief.m_icon_name = DataUtil.GetIconName(ICON_TYPE.BUFF_INFO, brief.m_id);
        brief.m_desc = GetBuffDesc(brief.m_id);
        brief.m_name = GetBuffName(brief.m_id);
        brief.m_show_detail = true;
        brief.m_title_sid = UserData.GetServerId();
        return brief;
    }

    /// <summary>
    /// a3 sets m_type, which also decides how DataUtil.GetBuffRewardRealVal turns val into
    /// m_display_val. Rewards are ordered by a5, whereas brief lists sort by a2.
    /// </summary>
    public static BuffReward GetBuffRewardInfo(int id, long val)
    {
        BuffReward reward = new BuffReward();
        reward.m_id = id;
        reward.m_type = GetBuffRewardTypeById(reward.m_id);
        reward.m_val = val;
        reward.m_display_val = DataUtil.GetBuffRewardRealVal(reward.m_type, val);
        reward.m_category = GetBuffRewardCategoryById(reward.m_id);
        reward.m_icon_name = DataUtil.GetIconName(ICON_TYPE.BUFF_INFO, reward.m_id);
        DocmBaseData.BuffInfo item = new DocmBaseData.BuffInfo();
        if (DocmData.TryBuffInfoById(reward.m_id, ref item))
        {
            reward.m_name = item.name;
        }
        else
        {
            reward.m_name = reward.m_id.ToString();
        }
        reward.m_display_order = GetBuffDisplayOrderById(reward.m_id);
        return reward;
    }

    /// <summary>
    /// Maps a PlayerProperty value to its heading label, and any other index gives an empty string.
    /// </summary>
    public static string GetBuffTitleNameByDisplayCategory(int index)
    {
        string title_name;
        switch (index)
        {
            case (int)PlayerProperty.MAIN:
                title_name = DocmData.GetLabel(64007);
                break;
            case (int)PlayerProperty.HUNTING:
                title_name = DocmData.GetLabel(47284);
                break;
            case (int)PlayerProperty.RESOURCE:
                title_name = DocmData.GetLabel(64009);
                break;
            case (int)PlayerProperty.MULTIUSE:
                title_name = DocmData.GetLabel(47290);
                break;
            case (int)PlayerProperty.BATTLE:
                title_name = DocmData.GetLabel(47285);
                break;
            case (int)PlayerProperty.FORTRESS_DEFENSE:
                title_name = DocmData.GetLabel(47286);
                break;
            case (int)PlayerProperty.QUEUE:
                title_name = DocmData.GetLabel(47287);
                break;
            case (int)PlayerProperty.COLLECT:
                title_name = DocmData.GetLabel(47288);
                break;
            case (int)PlayerProperty.PRODUCTION:
                title_name = DocmData.GetLabel(47289);
                break;
            default:
                title_name = string.Empty;
                break;
        }
        return title_name;
    }

    /// <summary>
    /// Walks every config row, not only the a1-visible ones, keeping buffs whose a9 is OPEN and
    /// whose a10 equals type, then sorts the rewards by a5.
    /// </summary>
    public static List<BuffReward> GetPlayerBuffList(int type)
    {
        List<BuffReward> player_buff = new List<BuffReward>();
        List<BuffInfoBrief> brief_list = GetAllBuffBriefList();
        for (int i = 0; i < brief_list.Count; i++)
        {
            if (IsDisplayInProfile(brief_list[i].m_id))
            {
                if (GetBuffRewardDisplayCategoryById(brief_list[i].m_id) == type)
                {
                    if (brief_list[i].m_id == (int)BuffId.TROOP_CAPACITY) //玩家军队上限
                    {
                        int soldier_num = BuffModel.GetTotalBuff(brief_list[i].m_id, true);
                        int extend_num = BuffModel.GetTotalBuff((int)BuffId.ADD_CAP_RATE, true);
                        // Applies ADD_CAP_RATE in units of 1/10000 and truncates toward zero, so
                        // 20000 soldiers with a rate of 5000 give 20000 × 1.5 = 30000.
                        int buff_num = (int)(soldier_num * (1 + extend_num / 10000f));
                        player_buff.Add(GetBuffRewardInfo(brief_list[i].m_id, buff_num));
                    }
                    else if(brief_list[i].m_id == (int)BuffId.MAIN_FOOD_OUTPUT)  //玩家面板食物产量
                    {
                        // Uses the long total for this buff, while the other buffs use the int
                        // total.
                        player_buff.Add(GetBuffRewardInfo(brief_list[i].m_id, BuffModel.GetTotalBuffLong(brief_list[i].m_id, true)));
                    }
                    else
                    {
                       player_buff.Add(GetBuffRewardInfo(brief_list[i].m_id, BuffModel.GetTotalBuff(brief_list[i].m_id, true)));
                    }
                }
            }
        }
        player_buff.Sort((BuffReward x, BuffReward y) => x.m_display_order.CompareTo(y.m_display_order));
        return player_buff;
    }

    public static bool IsDisplayInProfile(int buff_id)
    {
        bool return_value = false;
        Dictionary<int, GameBaseData.BuffFuncInfo> buff_func_info_dict = GameData.GetBuffFuncInfoDict();
        if (buff_func_info_dict.ContainsKey(buff_id))
        {
            return_value = (buff_func_info_dict[buff_id].a9 == (int)DocmBaseData.DisplayType.OPEN ? true : false);
        }
        return return_value;
    }

    public static int GetBuffRewardDisplayCategoryById(int buff_id)
    {
        int reward_category = -1;
        Dictionary<int, GameBaseData.BuffFuncInfo> buff_func_info_dict = GameData.GetBuffFuncInfoDict();
        if (buff_func_info_dict.ContainsKey(buff_id))
        {
            reward_category = buff_func_info_dict[buff_id].a10;
        }
        return reward_category;
    }

    /// <summary>
    /// Unlike GetBuffBriefList, this applies no a1 filter and no special cases: every row becomes a
    /// brief, sorted by a2.
    /// </summary>
    public static List<BuffInfoBrief> GetAllBuffBriefList()
    {
        List<BuffInfoBrief> buff_brief_list = new List<BuffInfoBrief>();
        Dictionary<int, GameBaseData.BuffFuncInfo> buff_func_info_dict = GameData.GetBuffFuncInfoDict();
        foreach (KeyValuePair<int, GameBaseData.BuffFuncInfo> kv in buff_func_info_dict)
        {
            buff_brief_list.Add(ParseBuffInfo(buff_func_info_dict[kv.Key], kv.Key));
        }        
        buff_brief_list.Sort((x, y) => x.m_display_order.CompareTo(y.m_display_order));
        return buff_brief_list;
    }

    /// <summary>
    /// Returns true as soon as one listed BUFF_ACTIVE item-effect action belongs to a buff whose a1
    /// is 1. Otherwise it returns true if any idol title buff exists, and else returns the result
    /// of ActionModel.CountDownBuffActive. Each action's m_buff_id must be a config key, because
    /// the dictionary indexer throws KeyNotFoundException otherwise.
    /// </summary>
    public static bool HasActiveBuff()
    {
        List<ActionDetail> buff_list = ActionModel.GetActionDetailList((int)ActionCategory.ITEM_EFFECT, (int)ItemEffect.BUFF_ACTIVE);
        Dictionary<int, GameBaseData.BuffFuncInfo> buff_func_info_dict = GameData.GetBuffFuncInfoDict();
        for (int i = 0; i < buff_list.Count; ++i)
        {
            ActionDetail item = buff_list[i];
            ActionParamItem param = (ActionParamItem)item.m_param;
            bool show_buff = buff_func_info_dict[param.m_buff_id].a1 == 1;
            if (show_buff)
            {
                return true;
            }
        }
        bool hasIdol = MapIdolModel.GetIdolTitleBuff().Count > 0;
        bool hasCountDown = ActionModel.CountDownBuffActive();
        return hasIdol ? true : hasCountDown;
    }
}

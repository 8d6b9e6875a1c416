/// <summary>
/// Assembles research view data for the UI and for the upgrade request from three sources: static
/// game data (levels, requirements, per-level buffs), text from DocmData, and the player's research
/// levels and running research actions. GetResearchBrief builds a brief and caches it in
/// m_tech_brief_dic. On later calls it reuses the cached static fields and recomputes only level,
/// unlock and researching state. GetResearchBriefList and GetResearchDetail both go through it.
/// GetResearchDetail adds timing, gem cost, a status code and buff increases, and
/// RequestResearchUpgrade turns that detail into a network parameter.
/// </summary>
public class ResearchModel
{
    public static System.Collections.Generic.Dictionary<int, int> m_last_oprate_tech_dic = new System.Collections.Generic.Dictionary<int, int>();

    /// <summary>
    /// Cache of briefs keyed by research id. Only GetResearchBrief writes it and Init empties it.
    /// Entries keep the name, icon, category, top level and display order from when they were first
    /// built.
    /// </summary>
    static System.Collections.Generic.Dictionary<int, ResearchBrief> m_tech_brief_dic = new System.Collections.Generic.Dictionary<int, ResearchBrief>() ;
    /// <summary>
    /// Replaces both static dictionaries with empty ones, so every later GetResearchBrief call
    /// rebuilds its brief from game and docm data instead of reusing cached fields.
    /// </summary>
    public static void Init()
    {
        m_tech_brief_dic = new System.Collections.Generic.Dictionary<int, ResearchBrief>();
        m_last_oprate_tech_dic = new System.Collections.Generic.Dictionary<int, int>();
    }
    /// <summary>
    /// Reads the player's level from the research list JSON, whose keys are research ids as strings
    /// and whose entries hold the level in field l. An invalid list or an absent id gives 0, which
    /// the rest of this class treats as not yet researched.
    /// </summary>
    public static int GetLevel(int id)
    {
        JSONObject research_list = UserData.GetResearchListJson();
        if (JSONObject.IsValid(research_list) && research_list.HasField(id.ToString()))
        {
            return (int)research_list[id.ToString()].l;
        }
        return 0;
    }

    /// <summary>
    /// Returns field a2 of the research record, the same value GetResearchBrief stores as
    /// m_category; an unknown id gives 0.
    /// </summary>
    public static int GetResearchCategory(int id)
    {
        GameBaseData.Research research = new GameBaseData.Research();
        if (GameData.TryGetResearchById(id, ref research))
        {
            return research.a.a2;
        }
        return 0;
    }

    #region ResearchTechCategory
    /// <summary>
    /// Builds one brief per research tree category, in the order GameData gives them, then sorts so
    /// categories that can be researched come first.
    /// </summary>
    public static System.Collections.Generic.List<ResearchCategoryBrief> GetResearchCategoryBriefList()
    {
        System.Collections.Generic.List<System.Int32> category_list = GameData.GetResearchTreeList();
        System.Collections.Generic.List<ResearchCategoryBrief> common_list = new System.Collections.Generic.List<ResearchCategoryBrief>();
        for (int index = 0; index < category_list.Count; index++)
        {
            int category = category_list[index];
            ResearchCategoryBrief brief = new ResearchCategoryBrief();
            brief.m_category = category;
            brief.m_can_research = CanResearchCategory(category, ref brief.m_not_meet_desc);
            if (brief.m_can_research)
            {
                // Researchable categories keep their list index as their order.
                brief.m_display_order = index;
            }
            else
            {
                // Locked categories get a value just below int.MaxValue that still rises with the
                // index, so they sort after every researchable one but keep their relative order.
                // With 5 categories, index 1 gives int.MaxValue - 4 and index 4 gives int.MaxValue
                // - 1.
                brief.m_display_order = int.MaxValue - (category_list.Count - index);
            }

            DocmBaseData.ResearchTree research_tree = new DocmBaseData.ResearchTree();
            // A missing tree record leaves the description empty rather than failing.
            if (!DocmData.TryGetResearchTreeById(brief.m_category, ref research_tree))
            {
                research_tree.name = string.Empty;
            }
            brief.m_desc = research_tree.name;
            brief.m_icon_name = DataUtil.GetIconName(ICON_TYPE.RESEARCH_CATEGORY, brief.m_category);
            common_list.Add(brief);
        }
        common_list.Sort((ResearchCategoryBrief x, ResearchCategoryBrief y) =>
        {
            return x.m_display_order.CompareTo(y.m_display_order);
        });
        return common_list;
    }

    #endregion

    #region ResearchTech
    /// <summary>
    /// Only categories 7 and 8 have a condition here. They need the player's own dragon unlocked;
    /// otherwise msg receives label 64036 and the result is false. msg is cleared first, so a true
    /// result always comes with an empty message.
    /// </summary>
    public static bool CanResearchCategory(int category ,ref string msg )
    {
        msg = string.Empty;
        if (category == 7 || category == 8)
        {
            if (DragonModel.IsSelfDragonUnlock() == false)
            {
                msg = DocmData.GetLabel(64036);
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Returns a brief with m_id -1 when the id is not in game data, which marks an unknown
    /// research to callers.
    /// </summary>
    public static ResearchBrief GetResearchBrief(int id)
    {
        ResearchBrief brief = new ResearchBrief();
        brief.m_id = -1;

        GameBaseData.Research research_data = new GameBaseData.Research();
        if (false == GameData.TryGetResearchById(id, ref research_data))
        {
            return brief;
        }
        // Cached path. Static fields come from the first build, while level, unlock and
        // researching state are recomputed on every call.
        if (m_tech_brief_dic.ContainsKey(id))
        {
            brief = m_tech_brief_dic[id];
            brief.m_level = GetLevel(id);
            // Any level above 0 counts as unlocked. At level 0 the parsed requirement list
            // decides, and only check result 3 means locked.
            if (brief.m_level > 0)
            {
                brief.m_is_unlock = true;
            }
            else
            {
                CheckRequirement requirement = new CheckRequirement();
                requirement = DataUtil.ParseRequireList(research_data.r, brief.m_level, 0);
                brief.m_is_unlock = (requirement.m_check_result == 3) ? false : true;
            }
            brief.m_is_researching = false;
            System.Collections.Generic.List<ActionDetail> action_detail_list = ActionModel.GetActionDetailList((int)GameBaseData.Action.ACTION_TYPE.ACT_RESEARCH);
            // Only the first research action is examined. Its end time is copied into the brief
            // even when it belongs to another research. The researching flag and action id are set
            // only when its research id matches.
            if (action_detail_list.Count > 0)
            {
                ActionDetail curr_detail = action_detail_list[0];
                brief.m_end_time = curr_detail.m_time_end;
                ActionParamResearch param = (ActionParamResearch)curr_detail.m_param;
                if (param.m_id == brief.m_id)
                {
                    brief.m_is_researching = true;
                    brief.m_action_id = curr_detail.m_action_id;
                }
            }

            return brief;
        }

        // Fresh build path, taken on a cache miss.
        brief.m_id = id;

        // info from docm
        DocmBaseData.Research research_info = new DocmBaseData.Research();
        if (DocmData.TryGetResearchById(id, ref research_info))
        {
            brief.m_name = research_info.name;
            brief.m_short_desc = research_info.short_desc;
        }
        // Non-release builds prefix the name with the id, for example 101-Name for id 101.
        if (Const.IS_RELEASE == false) brief.m_name = brief.m_id + "-" + brief.m_name;

        // info from dynamic
        brief.m_level = GetLevel(id);
        // The top level equals the number of level entries in r.r0, so a research with 5 entries
        // maxes out at level 5.
        brief.m_top_level = research_data.r.r0.Count;
        brief.m_display_order = research_data.a.a1;
        brief.m_category = research_data.a.a2;
        brief.m_icon_name = DataUtil.GetIconName(ICON_TYPE.RESEARCH, id);
        if (brief.m_level > 0)
        {
            brief.m_is_unlock = true;
        }
        else
        {
            CheckRequirement requirement = new CheckRequirement();
            requirement = DataUtil.ParseRequireList(research_data.r, brief.m_level, 0);
            brief.m_is_unlock = (requirement.m_check_result == 3) ? false : true;
        }

        brief.m_is_researching = false;
        System.Collections.Generic.List<ActionDetail> actions = ActionModel.GetActionDetailList((int)GameBaseData.Action.ACTION_TYPE.ACT_RESEARCH);
        if (actions.Count > 0)
        {
            ActionDetail curr_detail = actions[0];
            brief.m_end_time = curr_detail.m_time_end;
            ActionParamResearch param = (ActionParamResearch)curr_detail.m_param;
            if (param.m_id == brief.m_id)
            {
                brief.m_is_researching = true;
                brief.m_action_id = curr_detail.m_action_id;
            }
        }


        // Removing before Add keeps the insert from throwing on a duplicate key.
        if (m_tech_brief_dic.ContainsKey(brief.m_id))
        {
            m_tech_brief_dic.Remove(brief.m_id);
        }
        m_tech_brief_dic.Add(brief.m_id, brief);

        return brief;
    }

    /// <summary>
    /// Collects briefs for every research whose category a2 matches and whose a3 flag equals
    /// RESEARCH_IN_USE, then sorts them by display order a1. Each entry goes through
    /// GetResearchBrief, so this call also fills the cache.
    /// </summary>
    public static System.Collections.Generic.List<ResearchBrief> GetResearchBriefList(int category)
    {
        System.Collections.Generic.List<ResearchBrief> common_list = new System.Collections.Generic.List<ResearchBrief>();
        System.Collections.Generic.Dictionary<int, GameBaseData.Research> research_dict = GameData.GetResearchDict();
        foreach (var research_pair in research_dict)
        {
            GameBaseData.Research research = research_pair.Value;
            if (category == research.a.a2 && research.a.a3 == GameBaseData.Research.RESEARCH_IN_USE)
            {
                common_list.Add(GetResearchBrief(research.a.a0));
            }
        }
        common_list.Sort((ResearchBrief x, ResearchBrief y) =>
        {
            return x.m_display_order.CompareTo(y.m_display_order);
        });
        return common_list;
    }
    #endregion

    /// <summary>
    /// True as soon as one in-use research that appears in the player's research list is below its
    /// top level. Researches the player's list does not contain are never considered.
    /// </summary>
    public static bool HasCanResearch()
    {
        JSONObject user_tech_json = UserData.GetResearchListJson();
        System.Collections.Generic.Dictionary<int, GameBaseData.Research> research_dict = GameData.GetResearchDict();
        foreach (var data_pair in research_dict)
        {
            string research_id_str = data_pair.Key.ToString();
            if (user_tech_json.HasField(research_id_str))
            {
                GameBaseData.Research curr_data = research_dict[data_pair.Key];
                JSONObject curr_json = user_tech_json[research_id_str];
                // Example: a level of 3 with 5 entries in r.r0 gives true; a level of 5 does not.
                if ((curr_data.a.a3 == GameBaseData.Research.RESEARCH_IN_USE) && (curr_json.l < curr_data.r.r0.Count))
                {
                    return true;
                }
            }
            
        }
        return false;
    }

    /// <summary>
    /// Rebuilds the whole sorted list for the research's category and returns the id's position in
    /// it. Returns -1 when the id is absent, for example when the research is not in use.
    /// </summary>
    public static int GetIndexInResearchBriefListByID(int research_id)
    {
        System.Collections.Generic.List<ResearchBrief> common_list = GetResearchBriefList(GetResearchCategory(research_id));
        int index = 0;
        for (index = 0; index < common_list.Count; index++)
        {
            if (common_list[index].m_id == research_id)
            {
                return index;
            }
        }
        return -1;
    }

    /// <summary>
    /// Combines GetResearchBrief with timing, cost, status, requirement and buff data for the next
    /// level. An id missing from game data returns a default detail with nothing filled.
    /// </summary>
    public static ResearchDetail GetResearchDetail(int id)
    {
        ResearchDetail detail = new ResearchDetail();
        GameBaseData.Research research_data = new GameBaseData.Research();
        if (false == GameData.TryGetResearchById(id, ref research_data))
        {
            return detail;
        }
        ResearchBrief brief = GetResearchBrief(id);

        detail.m_id = brief.m_id;
        detail.m_category = brief.m_category;
        detail.m_name = brief.m_name;
        // info from docm
        DocmBaseData.Research research_info = new DocmBaseData.Research();
        if (DocmData.TryGetResearchById(id, ref research_info))
        {
            detail.m_short_desc = research_info.short_desc;
            detail.m_desc = research_info.desc;
        }

        // info from dynamic
        detail.m_level = brief.m_level;
        detail.m_top_level = research_data.r.r0.Count;
        // At top level the next level stays at the top, so r0[m_next_level - 1] stays in range:
        // level 3 of 5 reads r0[3], and level 5 of 5 reads r0[4].
        detail.m_next_level = (detail.m_level != detail.m_top_level) ? (detail.m_level + 1) : detail.m_top_level;
        detail.m_basic_upgrade_time = research_data.r.r0[detail.m_next_level - 1].a0;
        // Buff 198 is subtracted directly from the base time and the result is floored at 0; buff
        // 9 then shortens it further in CalcBounsedTime. Example: base 1000 with buff 198 at 100
        // gives 900 before the second step.
        int basic_upgrade_time_buff_percent = detail.m_basic_upgrade_time - BuffModel.GetTotalBuff(198);
        basic_upgrade_time_buff_percent = basic_upgrade_time_buff_percent <= 0 ? 0 : basic_upgrade_time_buff_percent;
        detail.m_upgrade_time = CalcBounsedTime(basic_upgrade_time_buff_percent);
        // While the guide is at stage index 2, both times are forced to 2 regardless of data and
        // buffs.
        if (GuideModel.IsGuideing() && GuideModel.GetCurStageIndex() == 2)
        {
            detail.m_basic_upgrade_time = 2;
            detail.m_upgrade_time = 2;
        }
        detail.m_icon_name = brief.m_icon_name;
        detail.m_action_id = ActionDetail.INVALID_ACTION_ID;

        // check requirement
        CheckRequirement requirement = new CheckRequirement();
        // The parsed requirement fills the requirement list shown to the player and, below,
        // chooses the status code.
        requirement = DataUtil.ParseRequireList(research_data.r, detail.m_level, 0);
        detail.m_requirement = requirement.m_require_list;
        detail.m_is_unlock = brief.m_is_unlock;
            
        // check is researching
        System.Collections.Generic.List<ActionDetail> ListActionDetail = ActionModel.GetActionDetailList((int)GameBaseData.Action.ACTION_TYPE.ACT_RESEARCH);
        bool is_research_this_tech = false;
        // Status 1 marks this research as the one currently running, and it takes precedence over
        // the requirement-based codes.
        if (ListActionDetail.Count > 0)
        {
            ActionDetail curr_detail = ListActionDetail[0];
            detail.m_end_time = curr_detail.m_time_end;
            ActionParamResearch param = (ActionParamResearch)curr_detail.m_param;
            if (param.m_id == detail.m_id)
            {
                detail.m_research_status = 1;
                detail.m_action_id = curr_detail.m_action_id;
                is_research_this_tech = true;
            }
        }
        if (!is_research_this_tech)
        {
            // Requirement result 3 gives status 7 and result 2 gives 6. Results 1 and 0 compute a
            // gem cost and pick status 4 or 3 when another research is running, otherwise 5 or 0.
            // Only result 1 adds the gem value of the required resources. Any other result leaves
            // the status at its default.
            switch (requirement.m_check_result)
            {
                case 3:
                    detail.m_research_status = 7;
                    break;
                case 2:
                    detail.m_research_status = 6;
                    break;
                case 1:
                    // Only time beyond the free instant window is priced, with a floor of 1. An
                    // upgrade time of 300 with a free window of 300 prices 1, not 0.
                    int free_time2 = detail.m_upgrade_time - DataUtil.GetFreeInstantTime();
                    if (free_time2 <= 0)
                    {
                        free_time2 = 1;
                    }
                    detail.m_gem_cost = DataUtil.TimeToGem(free_time2) + DataUtil.ResourceToGem(detail.m_requirement);
                    if (ListActionDetail.Count > 0)
                    {
                        ActionDetail curr_detail = ListActionDetail[0];
                        detail.m_end_time = curr_detail.m_time_end;
                        detail.m_research_status = 4;
                    }
                    else
                    {
                        detail.m_research_status = 5;
                    }
                    break;
                case 0:
                    {
                        int free_time = detail.m_upgrade_time - DataUtil.GetFreeInstantTime();
                        if (free_time <= 0)
                        {
                            free_time = 1;
                        }
                        detail.m_gem_cost = DataUtil.TimeToGem(free_time);
                        if (ListActionDetail.Count > 0)
                        {
                            ActionDetail curr_detail = ListActionDetail[0];
                            detail.m_end_time = curr_detail.m_time_end;
                            detail.m_research_status = 3;
                        }
                        else
                        {
                            detail.m_research_status = 0;
                        }
                        break;
                    }
                default:
                    break;
            }
        }

        // check buff
        int basic_buff = 0;
        int buff_id = 0;
        System.Collections.Generic.List<GameBaseData.BuffDict> research_buff_list = research_data.b.b0;
        GameBaseData.BuffDict last_buff_dict = new GameBaseData.BuffDict();
        detail.m_cur_level_buff_value = 0;
        detail.m_next_level_buff_value = 0;
        // At level 0 there is no previous level, so last_buff_dict stays a fresh BuffDict.
        if (detail.m_level > 0)
        {
            last_buff_dict = research_buff_list[detail.m_level - 1];
        }
        // When a4 is 1, the buff with id a5 is shown as current and next level values.
        // Integer-type buffs are shown as stored; other types are divided by 100, so 250 becomes
        // 2.5.
        detail.m_need_show_level_buff = (research_data.a.a4 == 1);
        if (detail.m_need_show_level_buff)
        {
            buff_id = research_data.a.a5;
            if (detail.m_level > 0)
            {
                basic_buff = last_buff_dict.dict[buff_id].list[GameBaseData.Buff.IDX_TYPE];
                if (basic_buff == GameBaseData.Buff.TYPE_INTEGER)
                {
                    detail.m_cur_level_buff_value = last_buff_dict.dict[buff_id].list[GameBaseData.Buff.IDX_VAL];
                }
                else
                {
                    detail.m_cur_level_buff_value = last_buff_dict.dict[buff_id].list[GameBaseData.Buff.IDX_VAL] / 100.0f;
                }
                detail.m_cur_level_bonus_type = basic_buff;
            }
            // At top level there is no next entry, so the next value stays 0.
            if (detail.m_top_level != detail.m_level)
            {
                GameBaseData.BuffDict buff_dict_1 = research_buff_list[detail.m_level];
                basic_buff = buff_dict_1.dict[buff_id].list[GameBaseData.Buff.IDX_TYPE];
                if (basic_buff == GameBaseData.Buff.TYPE_INTEGER)
                {
                    detail.m_next_level_buff_value = buff_dict_1.dict[buff_id].list[GameBaseData.Buff.IDX_VAL];
                }
                else
                {
                    detail.m_next_level_buff_value = buff_dict_1.dict[buff_id].list[GameBaseData.Buff.IDX_VAL] / 100.0f;
                }
                detail.m_next_level_bonus_type = basic_buff;
            }
        }

        detail.m_buff_list = new System.Collections.Generic.List<BuffReward>();
        // Lists what the next level adds: each buff's next-level value minus the current-level
        // value for the same key. For example, 500 next and 300 now gives 200. Only positive
        // increases are kept.
        if (detail.m_top_level != detail.m_level)
        {
            GameBaseData.BuffDict buff_dict = research_buff_list[detail.m_level];
            foreach (var buff_pair in buff_dict.dict)
            {
                buff_id = buff_pair.Key;
                GameBaseData.Buff curr_buff = buff_dict.dict[buff_id];
                BuffReward info = new BuffReward();
                info.m_id = curr_buff.list[GameBaseData.Buff.IDX_ID];
                info.m_icon_name = DataUtil.GetIconName(ICON_TYPE.BUFF_SMALL_ICON, info.m_id);
                info.m_type = curr_buff.list[GameBaseData.Buff.IDX_TYPE];
                float total_buff = curr_buff.list[GameBaseData.Buff.IDX_VAL];
                if (detail.m_level > 0)
                {
                    GameBaseData.Buff last_buff = last_buff_dict.dict[buff_pair.Key];
                    if (last_buff.list.Count > 0)
                    {
                        total_buff -= last_buff.list[GameBaseData.Buff.IDX_VAL];
                    }
                }
                info.m_val = (int)total_buff;
                if (info.m_val > 0)
                {
                    detail.m_buff_list.Add(info);
                }
            }
        }

        // Rewards are parsed from the b block using the current and top levels.
        detail.m_reward_list = DataUtil.ParseRewardList(research_data.b, detail.m_level, detail.m_top_level);

        return detail;
    }

    /// <summary>
    /// Indexes the research dictionary directly, so an unknown id throws KeyNotFoundException;
    /// level is used as given as an index into b1.
    /// </summary>
    public static System.Collections.Generic.List<Reward> GetResearchReward(int id, int level)
    {
        System.Collections.Generic.Dictionary<int, GameBaseData.Research> research_dict = GameData.GetResearchDict();
        GameBaseData.Research curr_data = research_dict[id];

        System.Collections.Generic.List<Reward> curr_reward = DataUtil.ParseRewardList(curr_data.b.b1[level]);
        return curr_reward;
    }

    /// <summary>
    /// Computes the same per-level buff increase as GetResearchDetail, but for any id and level.
    /// Here the previous-level value is subtracted whenever the previous level's dictionary has
    /// entries.
    /// </summary>
    public static System.Collections.Generic.List<BuffReward> GetResearchBuffReward(int id, int level)
    {
        System.Collections.Generic.List<BuffReward> buff_list = new System.Collections.Generic.List<BuffReward>();
        System.Collections.Generic.Dictionary<int, GameBaseData.Research> research_dict = GameData.GetResearchDict();
        GameBaseData.Research curr_data = research_dict[id];
        
        System.Collections.Generic.List<GameBaseData.BuffDict> research_buff_list = curr_data.b.b0;
        GameBaseData.BuffDict last_buff_dict = new GameBaseData.BuffDict();

        int buff_id = 0;
        int top_level = curr_data.r.r0.Count;
        if (level > 0)
        {
            last_buff_dict = research_buff_list[level - 1];
        }
        if (top_level != level)
        {
            GameBaseData.BuffDict buff_dict = research_buff_list[level];
            foreach (var buff_pair in buff_dict.dict)
            {
                buff_id = buff_pair.Key;
                GameBaseData.Buff curr_buff = buff_dict.dict[buff_id];
                BuffReward info = new BuffReward();
                info.m_id = curr_buff.list[GameBaseData.Buff.IDX_ID];
                info.m_icon_name = DataUtil.GetIconName(ICON_TYPE.BUFF_SMALL_ICON, info.m_id);
                info.m_type = curr_buff.list[GameBaseData.Buff.IDX_TYPE];
                float total_buff = curr_buff.list[GameBaseData.Buff.IDX_VAL];
                if (last_buff_dict.dict.Count > 0)
                {
                    GameBaseData.Buff last_buff = last_buff_dict.dict[buff_pair.Key];
                    total_buff -= last_buff.list[GameBaseData.Buff.IDX_VAL];
                }
                info.m_val = (int)total_buff;
                if (info.m_val > 0)
                {
                    buff_list.Add(info);
                }
            }
        }
        return buff_list;
    }

    /// <summary>
    /// True when any research action exists, whichever research it belongs to.
    /// </summary>
    public static bool HasResearching()
    {
        System.Collections.Generic.List<ActionDetail> research_list = ActionModel.GetActionDetailList((int)GameBaseData.Action.ACTION_TYPE.ACT_RESEARCH);
        return research_list.Count > 0;
    }

    /// <summary>
    /// Builds the upgrade request from GetResearchDetail: type, id and target level first. KEY3
    /// carries the gem cost when upgrade_type is non-zero, or the buffed upgrade time when it is 0;
    /// experience follows.
    /// </summary>
    public static MdNetParam RequestResearchUpgrade(int id, int upgrade_type)
    {
        ResearchDetail detail = GetResearchDetail(id);
        System.Collections.Generic.Dictionary<int, GameBaseData.Research> research_dict = GameData.GetResearchDict();
        GameBaseData.Research research_data = research_dict[id];
        int reduced_time = 0;
        // Experience comes from the unbuffed base time of the next level, not from the buffed time
        // sent as KEY3.
        reduced_time = research_data.r.r0[detail.m_next_level - 1].a0;
        int exp = DataUtil.BuildingTimeToExp(reduced_time);

        MdNetParam param = new MdNetParam(Const.s_server_url, NetCommand.CMD_RESEARCH_UP, 0, false, false, false, false, false);
        param.AddParam(MdNetParam.KEY0, upgrade_type);
        param.AddParam(MdNetParam.KEY1, id);
        param.AddParam(MdNetParam.KEY2, detail.m_next_level);

        if (upgrade_type != 0)
        {
            param.AddParam(MdNetParam.KEY3, detail.m_gem_cost);
        }
        else
        {
            param.AddParam(MdNetParam.KEY3, detail.m_upgrade_time);
        }
        param.AddParam(MdNetParam.KEY4, exp);
        param.AddParam(MdNetParam.KEY5, 0);
        return param;
    }

    /// <summary>
    /// Divides by 1 plus buff 9 read in units of 1/10000 and rounds up. Time 1000 with 2500 gives
    /// 800; time 1001 gives 800.8, so 801. A buff of 0 leaves the time unchanged.
    /// </summary>
    static private int CalcBounsedTime(int time)
    {
        int percent = BuffModel.GetTotalBuff(9);
        return UnityEngine.Mathf.CeilToInt(time / (1.0f + percent / 10000.0f));
    }

    /// <summary>
    /// Returns the category's position in the research tree list; an unknown category gives 0, the
    /// same as the first entry.
    /// </summary>
    public static int GetIndexByResearchCategory(int category)
    {
        System.Collections.Generic.List<System.Int32> category_list = GameData.GetResearchTreeList();
        for (int index = 0; index < category_list.Count; index++)
        {
            if (category == category_list[index])
            {
                return index;
            }
        }
        return 0;
    }
}

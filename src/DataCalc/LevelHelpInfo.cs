/*
 * Builds help data: GetHelpInfo picks a builder by source type, and each builder fills a
 * LevelHelpInfo with titles, a description and rows of per-level text. Builders for buildings,
 * research and skills pass per-level buff tables to StatLevelBonusList. It gathers the buff ids,
 * drops those whose func info has a6 of 0, and sets m_display_type to 0, 1 or 2 by how many
 * remain. LevelHelpInfo is a struct, so helpers take it by ref to write into the caller's copy,
 * and Init must run first because they Add to its lists. Other builders take text from the help
 * table, map tiles, theme events or the caller.
 */
using System.Collections.Generic;

/// <summary>
/// A value type whose list fields are references, so copying the struct copies the scalar fields
/// but leaves both copies sharing the same lists.
/// </summary>
public struct LevelHelpInfo
{
    /// <summary>
    /// Values set in this file: 0 for plain text rows, 1 when one buff id remains after filtering,
    /// 2 when several remain, 4 for gem mine rows; help-table callers pass 2 or 0.
    /// </summary>
    public int m_display_type;      // 显示类型
    public string m_head_title;     // 标题
    public string m_tile_title;     // tile标题
    public string m_content;        // 介绍
    public int m_cur_level;         // 当前等级
    public int m_cur_quality;       // 当前品质
    /// <summary>
    /// Holds the single buff's name for type 1, label 52000 for type 2, or the help entry name when
    /// rows come from the help table.
    /// </summary>
    public string m_single_buff_name;

    /// <summary>
    /// For display type 2, entry j gives the buff id of column j in every m_level_list row's
    /// m_content_list.
    /// </summary>
    public List<int> m_buff_level_id_list;  // buff id列表
    public List<LevelBonus> m_level_list;   // buff 等级列表

    public List<string> m_extra_buff_desc_list;  // 额外buff描述列表

    public LevelBonus m_top_buff_show_title;
    public List<LevelBonus> m_top_buff_show_level_list;
    
    public List<int> m_top_buff_id_list;  // buff id列表
    public List<LevelBonus> m_top_level_list;   // buff 等级列表

    public LevelBonus m_top_buff_factor_title;
    public List<LevelBonus> m_top_buff_factor_level_list; // 需求列表
    /// <summary>
    /// One inner list per gem mine entry, filled only by ParseGemMineHelpInfo.
    /// </summary>
    public List<List<LevelBonus>> m_special_buff_factor_level_list;//专用需求
    /// <summary>
    /// A new or default LevelHelpInfo has null lists, so every builder that Adds to them calls this
    /// first. m_top_buff_factor_title is not created here; StatJailFactorTopLevelExBonusList
    /// assigns it.
    /// </summary>
    public void Init()
    {
        m_level_list = new List<LevelBonus>();
        m_extra_buff_desc_list = new List<string>();
        m_buff_level_id_list = new List<int>();
        //顶级特殊buff用
        m_top_buff_id_list = new List<int>();
        m_top_level_list = new List<LevelBonus>();
        m_top_buff_factor_level_list = new List<LevelBonus>();
        m_top_buff_show_title = new LevelBonus();
        m_top_buff_show_level_list = new List<LevelBonus>();
        //活动单独用
        m_special_buff_factor_level_list = new List<List<LevelBonus>>();
    }
}

public class HelpModel
{
    // 读取数据，需要特殊判断的放在这里处理，不需要特殊判断的放到下面的方法处理
    public static LevelHelpInfo GetHelpInfo(int src_type, long id = 0, int lv = -1, string content = "")
    {
        // id is cast to int, so a long id beyond int range is truncated. lv is only used by the
        // first six builders, and content only by type 1008.
        switch (src_type)
        {
            case 1000:
                {
                    return GetBuildingHelpInfo((int)id, lv);
                }
            case 1001:
                {
                    return GetResearchHelpInfo((int)id, lv);
                }
            case 1002:
                {
                    return GetSkillHelpInfo((int)id, lv);
                }

            case 1006:
                {
                    return GetMonsterSkillHelpInfo((int)id, lv);//注意，这里就是monster的buff，懒得改了
                }

            case 1005:
                {
                    return GetResourceWildHelpInfo((int)id, lv);
                }
            case 1007:
                {
                    return GetDragonSkillHelpInfo((int)id, lv);
                }
            case 1008:
                {
                    return GetTextHelpInfo(content);
                }
            case 56:
                {
                    return GetThroneResearchHelpInfo((int)id, lv);
                }
            case 62:
                {
                    return GetThemeEventHelpInfo((int)id);
                }
            default:
                {
                    // The source type itself is used as the help table key, so an unlisted type
                    // gives a single placeholder row unless that key exists in the help table.
                    return GetNormalHelpInfo(src_type);
                }
        }
    }

    // 统计同类buff数据到列表用于显示
    private static void StatLevelBonusList(ref LevelHelpInfo help, List<GameBaseData.BuffDict> buff_level_json)
    {
        // Collects each distinct UNIQUE_ID across all levels in first-seen order. Later steps
        // index each level's dict by these ids, so the code relies on every dict key matching its
        // buff's UNIQUE_ID.
        List<int> buff_id_list = new List<int>();
        for (int i = 0,imax = buff_level_json.Count; i < imax; i++)
        {
            GameBaseData.BuffDict buff_level_data = buff_level_json[i];
            foreach (KeyValuePair<int, GameBaseData.Buff> kvp in buff_level_data.dict)
            {
                GameBaseData.Buff buff = buff_level_data.dict[kvp.Key];
                int unique_id = buff.list[(int)GameEnum.BuffParam.UNIQUE_ID];

                if (!buff_id_list.Contains(unique_id))
                {
                    buff_id_list.Add(unique_id);
                }
            }
        }

        Dictionary<int, GameBaseData.BuffFuncInfo> buff_func_info_dict = GameData.GetBuffFuncInfoDict();

        // 相同类型buff可叠加显示
        for (int i = buff_id_list.Count - 1; i >= 0; i--)
        {
            // The loop runs from the end so that RemoveAt does not shift entries not yet visited.
            // Ids with no func info entry are kept; only an entry whose a6 is 0 removes an id.
            if(buff_func_info_dict.ContainsKey(buff_id_list[i]))
            {
                if(buff_func_info_dict[buff_id_list[i]].a6 == 0)
                {
                    buff_id_list.RemoveAt(i);
                }
            }
        }

        // Example: levels [{101,102},{101}] with both ids kept give type 2 with two rows. Row "1"
        // has both values and row "2" has 101's value followed by an empty string for 102.
        if (buff_id_list.Count > 1)
        {
            help.m_single_buff_name = DocmData.GetLabel(52000);
            help.m_display_type = 2;

            help.m_buff_level_id_list.AddRange(buff_id_list);

            for (int i = 0, imax = buff_level_json.Count; i < imax; i++)
            {
                GameBaseData.BuffDict buff_data = buff_level_json[i];
                LevelBonus level_bouns = new LevelBonus();
                // Row titles are the 1-based position in buff_level_json, not read from the data.
                level_bouns.m_title = (i + 1).ToString();
                level_bouns.m_content_list = new List<string>();
                for (int j = 0, jmax = buff_id_list.Count; j < jmax; j++)
                {
                    if (!buff_data.dict.ContainsKey(buff_id_list[j]))
                    {
                        // The empty placeholder keeps every row's column count equal to
                        // m_buff_level_id_list so columns stay aligned.
                        level_bouns.m_content_list.Add(string.Empty);
                        continue;
                    }
                    GameBaseData.Buff buff = buff_data.dict[buff_id_list[j]];
                    BuffReward reward = new BuffReward();
                    reward.m_id = buff.list[(int)GameEnum.BuffParam.UNIQUE_ID];
                    reward.m_type = buff.list[(int)GameEnum.BuffParam.DST_TYPE];
                    reward.m_val = buff.list[(int)GameEnum.BuffParam.VALUE];
                    level_bouns.m_content_list.Add(DataUtil.GetBuffNumDesc(reward.m_id, reward.m_type,(int) reward.m_val));
                }

                if (level_bouns.m_content_list.Count > 0)
                {
                    help.m_level_list.Add(level_bouns);
                }
            }
        }
        else if (buff_id_list.Count > 0)
        {
            DocmBaseData.BuffInfo buff_info = new DocmBaseData.BuffInfo();
            // When no buff info is found, the name falls back to the id's digits.
            if (!DocmData.TryBuffInfoById(buff_id_list[0], ref buff_info))
            {
                buff_info.name = buff_id_list[0].ToString();
            }
            help.m_single_buff_name = buff_info.name;

            help.m_display_type = 1;
            help.m_buff_level_id_list.AddRange(buff_id_list);
            for (int i = 0, imax = buff_level_json.Count; i < imax; i++)
            {
                GameBaseData.BuffDict buff_level_data = buff_level_json[i];
                LevelBonus level_bouns = new LevelBonus();//单个资源类型的buff描述
                level_bouns.m_title = (i + 1).ToString();
                level_bouns.m_content_list = new List<string>();
                // A level lacking the buff is skipped, so row titles can jump, for example "1"
                // then "3".
                if (!buff_level_data.dict.ContainsKey(buff_id_list[0]))
                {
                    continue;
                }
                GameBaseData.Buff buff = buff_level_data.dict[buff_id_list[0]];
                int buff_type = buff.list[(int)GameEnum.BuffParam.DST_TYPE];
                int buff_value = buff.list[(int)GameEnum.BuffParam.VALUE];

                level_bouns.m_content_list.Add(DataUtil.GetBuffNumDesc(buff_id_list[0], buff_type, buff_value));
                help.m_level_list.Add(level_bouns);
            }
        }
        else
        {
            // With no buff left, one untitled row holds m_content, so the caller must set
            // m_content before calling. GetBuildingHelpInfo clears this row for its b0 table.
            LevelBonus level_bonus = new LevelBonus();
            level_bonus.m_title = string.Empty;
            level_bonus.m_content_list = new List<string>();
            string desc = help.m_content;
            level_bonus.m_content_list.Add(desc);
            help.m_level_list.Add(level_bonus);

            help.m_display_type = 0;
        }
    }

    // 统计同类buff数据到列表用于显示
    private static void StatTopLevelBonusList(ref LevelHelpInfo help, List<GameBaseData.BuffDict> buff_level_json)
    {
        // Same id gathering and a6 filtering as StatLevelBonusList, but the result goes to the top
        // lists and neither display type nor name is touched.
        List<int> buff_id_list = new List<int>();
        for (int i = 0, imax = buff_level_json.Count; i < imax; i++)
        {
            GameBaseData.BuffDict buff_level_data = buff_level_json[i];
            foreach (KeyValuePair<int, GameBaseData.Buff> kvp in buff_level_data.dict)
            {
                GameBaseData.Buff buff = buff_level_data.dict[kvp.Key];
                int unique_id = buff.list[(int)GameEnum.BuffParam.UNIQUE_ID];

                if (!buff_id_list.Contains(unique_id))
                {
                    buff_id_list.Add(unique_id);
                }
            }
        }

        Dictionary<int, GameBaseData.BuffFuncInfo> buff_func_info_dict = GameData.GetBuffFuncInfoDict();

        // 相同类型buff可叠加显示
        for (int i = buff_id_list.Count - 1; i >= 0; i--)
        {
            if (buff_func_info_dict.ContainsKey(buff_id_list[i]))
            {
                if (buff_func_info_dict[buff_id_list[i]].a6 == 0)
                {
                    buff_id_list.RemoveAt(i);
                }
            }
        }

        // When no id survives, the top lists are left as they were.
        if (buff_id_list.Count > 0)
        {

            help.m_top_buff_id_list.AddRange(buff_id_list);

            for (int i = 0, imax = buff_level_json.Count; i < imax; i++)
            {
                GameBaseData.BuffDict buff_data = buff_level_json[i];
                LevelBonus level_bouns = new LevelBonus();
                level_bouns.m_title = (i + 1).ToString();
                level_bouns.m_content_list = new List<string>();
                for (int j = 0, jmax = buff_id_list.Count; j < jmax; j++)
                {
                    // No ContainsKey check here, so every level must hold every collected id or
                    // the indexer throws KeyNotFoundException.
                    GameBaseData.Buff buff = buff_data.dict[buff_id_list[j]];
                    BuffReward reward = new BuffReward();
                    reward.m_id = buff.list[(int)GameEnum.BuffParam.UNIQUE_ID];
                    reward.m_type = buff.list[(int)GameEnum.BuffParam.DST_TYPE];
                    reward.m_val = buff.list[(int)GameEnum.BuffParam.VALUE];
                    // Only positive values are listed, so a row can have fewer entries than
                    // m_top_buff_id_list and its positions need not match the ids. Rows left empty
                    // are dropped below.
                    if (reward.m_val > 0)
                        level_bouns.m_content_list.Add(DataUtil.GetBuffNumDesc(reward.m_id, reward.m_type, (int)reward.m_val));
                }

                if (level_bouns.m_content_list.Count > 0)
                {
                    help.m_top_level_list.Add(level_bouns);
                }
            }
        }
    }

    /// <summary>
    /// Replaces the factor title each call but appends a fixed row titled "20" to
    /// m_top_buff_factor_level_list, so repeated calls on one struct add duplicate rows.
    /// </summary>
    private static void StatJailFactorTopLevelExBonusList(ref LevelHelpInfo help)
    {
        //j监狱
        help.m_top_buff_factor_title = new LevelBonus();
        help.m_top_buff_factor_title.m_title = DocmData.GetLabel(15059);
        help.m_top_buff_factor_title.m_content_list = new List<string>();
        help.m_top_buff_factor_title.m_content_list.Add(DocmData.GetLabel(16078));
        help.m_top_buff_factor_title.m_content_list.Add(DocmData.GetLabel(16079));

        LevelBonus level_bouns = new LevelBonus();
        level_bouns.m_title = "20";
        level_bouns.m_content_list = new List<string>();
        level_bouns.m_content_list.Add(DocmData.GetLabel(16080));
        level_bouns.m_content_list.Add(DocmData.GetLabel(16081));
        help.m_top_buff_factor_level_list.Add(level_bouns);
    }

    private static void StatForgeShowTopLevelExBonusList(ref LevelHelpInfo help)
    {

        // 锻造界面需要显示对应等级的buff，不是寻常全显示。所以不能用原StatTopLevelBonusList
        help.m_top_buff_show_title = new LevelBonus();
        help.m_top_buff_show_title.m_title = DocmData.GetLabel(15059);
        help.m_top_buff_show_title.m_content_list = new List<string>();
        help.m_top_buff_show_title.m_content_list.Add(DocmData.GetLabel(16083));

        LevelBonus level_bouns = new LevelBonus();
        level_bouns.m_title = "20";
        level_bouns.m_content_list = new List<string>();
        DocmBaseData.BuffInfo buff_info = new DocmBaseData.BuffInfo();
        // When buff 202 has no info, the row shows the text "202" instead of a description.
        if (!DocmData.TryBuffInfoById(202, ref buff_info))
        {
            buff_info.desc = "202";
        }
        level_bouns.m_content_list.Add(buff_info.desc);
        help.m_top_buff_show_level_list.Add(level_bouns);
    }

    // 建筑帮助信息
    private static LevelHelpInfo GetBuildingHelpInfo(int building_id, int level)
    {
        LevelHelpInfo help = new LevelHelpInfo();
        // Init must precede the early return, so a caller always gets non-null lists.
        help.Init();
        help.m_cur_level = level;

        Dictionary<int, GameBaseData.Building> building_dict = GameData.GetBuildingDict();
        Dictionary<int, DocmBaseData.Building> cfg_building_dict = DocmData.GetBuildingDict();
        // Both the game table and the config table must hold the id. Otherwise only m_cur_level is
        // set and every title stays null.
        if (!building_dict.ContainsKey(building_id) ||
            !cfg_building_dict.ContainsKey(building_id))
        {
            return help;
        }

        DocmBaseData.Building buildingJson = cfg_building_dict[building_id];

        help.m_head_title = buildingJson.name;
        help.m_content = cfg_building_dict[building_id].help_info;

        // The tile title is label 52001 with the building name inserted.
        help.m_tile_title = DocmData.GetEscLabel(52001, help.m_head_title);

        BuildingAttribute building_attr = BuildingModel.GetBuildingAttribute(building_id);

        // 城墙特殊处理
        if (building_attr.m_function_type == 7)
        {
            // The function-type test runs before the id tests, so a building of function type 7
            // takes help entry 17 whatever its id. Help-table rows replace m_level_list.
            SetLevelHelpInfoFromHelpTable(ref help, 17, 2);
        }
        else if (building_attr.m_id == 60)
        {
            SetLevelHelpInfoFromHelpTable(ref help, 48, 0);
        }
        else if (building_attr.m_id == 45)
        {
            SetLevelHelpInfoFromHelpTable(ref help, 49, 0);
        }
        else if (building_attr.m_id == 63)
        {
            SetLevelHelpInfoFromHelpTable(ref help, 57, 0);
        }
        else if (building_attr.m_id == 64)
        {
            // Building 64 gets display type 4 rows from the gem mine tables instead of buff
            // tables.
            SetSpecialBuffBounsList(ref help, building_attr.m_id);
        }
        else
        { 
            // 一般处理
            GameBaseData.Building building_data = building_dict[building_id];
            // b0 runs first, and a type 0 result has its m_content row removed. If b3 exists, it
            // is processed next; this overwrites m_display_type and m_single_buff_name and appends
            // rows to the same lists. For example, a b0 with no kept buff followed by a b3 with
            // one gives type 1 with only b3's rows.
            StatLevelBonusList(ref help, building_data.b.b0);
            if (help.m_display_type == 0)
            {
                help.m_level_list.Clear();
            }

            GameBaseData.Building buildingJsonDisplay = building_dict[building_id];
            if (null != buildingJsonDisplay.b.b3)
            {
                GameBaseData.Building build = building_dict[building_id];
                StatLevelBonusList(ref help, build.b.b3);
            }

            GameBaseData.Building building = building_dict[building_id];
            // Every b5 entry becomes one extra description string.
            SetBonusIdList(ref help.m_extra_buff_desc_list, building.b.b5);
        }

        // 顶级Buff
        GameBaseData.Building building1 = building_dict[building_id];
        // Top-level buffs from b4 are processed for every building, including the special ones
        // above.
        StatTopLevelBonusList(ref help, building1.b.b4);

        // Only buildings 59 and 41 get the fixed extra rows.
        if (building_attr.m_id == 59)
        {
            StatJailFactorTopLevelExBonusList(ref help);
        }
        else if (building_attr.m_id == 41)
        {
            StatForgeShowTopLevelExBonusList(ref help);
        }

        return help;
    }

    private static void SetSpecialBuffBounsList(ref LevelHelpInfo info, int building_id)
    {
        switch (building_id)
        {
            case 64:
                ParseGemMineHelpInfo(ref info);
                break;
            default:
                break;
        }
    }

    private static void ParseGemMineHelpInfo(ref LevelHelpInfo info)
    {
        // This path fills only m_special_buff_factor_level_list, so m_level_list stays empty.
        info.m_display_type = 4;
        Dictionary<int, GameBaseData.GemMine> gem_mine_dict = GameData.GetGemMineDict();
        List<List<LevelBonus>> bounes_list = new List<List<LevelBonus>>();
        Dictionary<int, DocmBaseData.GemFactory> cfg_gem_factory_dict = DocmData.GetGemFactoryDict();
        foreach (KeyValuePair<int, GameBaseData.GemMine> kvp in gem_mine_dict)
        {
            GameBaseData.GemMine gemFactory = kvp.Value;
            // Every gem mine key must exist in the config dict, and name_list must have at least
            // as many names as the mine has entries.
            DocmBaseData.GemFactory cfgGemFactory = cfg_gem_factory_dict[kvp.Key];
            List<LevelBonus> bouns_list = new List<LevelBonus>();
            for (int i = 0; i < gemFactory.list.Count; i++)
            {
                LevelBonus level_bouns = new LevelBonus();
                level_bouns.m_title = cfgGemFactory.name_list[i];
                GameBaseData.GemMineBrief brief = gemFactory.list[i];
                //显示 4行 1.研制间隔(按天记： n) 2.产出限制(件：n) 3.宝箱出产几率(%:n) 4.单份产量
                level_bouns.m_content_list = new List<string>();
                // Row order is interval (t divided by seconds per day), output limit g2, rate,
                // then computed yield.
                level_bouns.m_content_list.Add((brief.t / GameConstant.SECONDS_PERDAY).ToString());
                level_bouns.m_content_list.Add(brief.g2.ToString());
                // r is read as hundredths of a percent. For example, r = 2550 shows "25.50"
                // through label 5.
                float rate = brief.r / 100.0f;
                level_bouns.m_content_list.Add(DocmData.GetEscLabel(5, rate.ToString("f2")));
                // The multiply is done in long so that g2 × r cannot overflow int. Example: g2 =
                // 40, r = 2550 gives 40 + 102000 / 10000 = 40 + 10 = 50, because integer division
                // drops the .2.
                long c = brief.g2 + (long)brief.g2 * brief.r / 10000;
                level_bouns.m_content_list.Add(c.ToString());//计算值
                bouns_list.Add(level_bouns);
            }
            bounes_list.Add(bouns_list);
        }
        // Replaces the empty list allocated by Init.
        info.m_special_buff_factor_level_list = bounes_list;
    }

    // 简陋的统一插入相应的加成百分比
    private static void SetBonusIdList(ref List<string> help_desc_list, List<GameBaseData.Building.HelpBonus> buff_id_list_json)
    {
        // Each entry's a0 is the buff id used to pick the reward type, and a1 lists buff types
        // whose totals are summed. For example, a1 = [3, 5] with totals 10 and 20 gives buffval
        // 30.
        for (int i = 0, imax = buff_id_list_json.Count; i < imax; i++)
        {
            GameBaseData.Building.HelpBonus data = buff_id_list_json[i];
            int id = data.a0;
            int type = BuffInfoModel.GetBuffRewardTypeById(id);
            int buffval = 0;

            List<int> type_list = data.a1;
            for (int j = 0,jmax = type_list.Count; j < jmax; j++)
            {
                buffval += BuffModel.GetTotalBuff(type_list[j], true);
            }

            help_desc_list.Add(DataUtil.GetBuffRewardDesc(id, type, buffval));
        }
    }

    // 研究院帮助信息
    private static LevelHelpInfo GetResearchHelpInfo(int id, int level)
    {
        LevelHelpInfo help = new LevelHelpInfo();
        help.Init();
        help.m_cur_level = level;

        Dictionary<int, GameBaseData.Research> research_dict = GameData.GetResearchDict();
        List<DocmBaseData.Research> cfg_research_dict = DocmData.GetResearchDict();
        // id is used both as a key into research_dict and as a position in the config list, so
        // both must hold it. Only an empty config list returns early.
        if (cfg_research_dict.Count <= 0)
        {
            return help;
        }
        GameBaseData.Research research_data = research_dict[id];
        DocmBaseData.Research researchJson = cfg_research_dict[id];
        
        help.m_head_title = researchJson.name;


        help.m_content = cfg_research_dict[id].desc;
        help.m_tile_title = DocmData.GetEscLabel(52001, help.m_head_title);
        // Research 62 takes help entry 18 with type 2, and its research name then replaces the
        // help entry name.
        if (id == 62)
        {
            SetLevelHelpInfoFromHelpTable(ref help, 18, 2);
            help.m_single_buff_name = cfg_research_dict[id].name;
        }
        else
        {
            StatLevelBonusList(ref help, research_data.b.b0);
        }

        return help;
    }

    // 兵种研究院帮助信息
    private static LevelHelpInfo GetThroneResearchHelpInfo(int id, int level)
    {
        LevelHelpInfo help = new LevelHelpInfo();
        help.Init();
        return help;
    }

    // 指挥官技能帮助信息
    private static LevelHelpInfo GetSkillHelpInfo(int id, int level)
    {
        LevelHelpInfo help = new LevelHelpInfo();
        help.Init();
        help.m_cur_level = level;

        Dictionary<int, GameBaseData.Skill> lord_skill_dict = GameData.GetLordSkillDict();
        Dictionary<int, DocmBaseData.LordSkill> cfg_lord_skill_dict = DocmData.GetLordSkillDict();
        // Only the config dict is checked, so lord_skill_dict must also hold the id or the indexer
        // below throws.
        if (!cfg_lord_skill_dict.ContainsKey(id))
        {
            return help;
        }
        GameBaseData.Skill lord_skill_data = lord_skill_dict[id];
        DocmBaseData.LordSkill lordSkillJson = cfg_lord_skill_dict[id];
        
        help.m_head_title = lordSkillJson.name;
        help.m_content = cfg_lord_skill_dict[id].desc;
        help.m_tile_title = DocmData.GetEscLabel(52001, help.m_head_title);
        // StatLevelBonusList overwrites this name for types 1 and 2, so label 52000 stays only
        // when the result is type 0.
        help.m_single_buff_name = DocmData.GetLabel(52000);
        StatLevelBonusList(ref help, lord_skill_data.b.b0);

        return help;
    }

    // 怪物技能帮助信息
    private static LevelHelpInfo GetMonsterSkillHelpInfo(int id, int level)
    {        
        LevelHelpInfo help = new LevelHelpInfo();
        help.Init();
        help.m_cur_level = level;

        Dictionary<int, GameBaseData.Skill> monster_skill_dict = GameData.GetDragonSkillMonsterDict();
        Dictionary<int, DocmBaseData.DragonMonsterSkill> cfg_monster_skill_dict = DocmData.GetDragonMonsterSkillDict();
        // Both tables must hold the id, otherwise the result has only the level set.
        if (!cfg_monster_skill_dict.ContainsKey(id) || !monster_skill_dict.ContainsKey(id))
        {
            return help;
        }
        GameBaseData.Skill monster_skill_data = monster_skill_dict[id];
        DocmBaseData.DragonMonsterSkill monsterSkillJson = cfg_monster_skill_dict[id];
        
        help.m_head_title = monsterSkillJson.name;
        help.m_content = cfg_monster_skill_dict[id].desc;
        help.m_tile_title = DocmData.GetEscLabel(52001, help.m_head_title);
        help.m_single_buff_name = DocmData.GetLabel(52000);
        StatLevelBonusList(ref help, monster_skill_data.b.b0);

        return help;
    }

    // 龙技能帮助信息
    private static LevelHelpInfo GetDragonSkillHelpInfo(int id, int level)
    {        
        LevelHelpInfo help = new LevelHelpInfo();
        help.Init();
        help.m_cur_level = level;

        Dictionary<int, GameBaseData.Skill> dragon_skill_dict = GameData.GetDragonSkillDict();
        Dictionary<int, DocmBaseData.DragonSkill> cfg_dragon_skill_dict = DocmData.GetDragonSkillDict();
        // Both tables must hold the id, otherwise the result has only the level set.
        if (!cfg_dragon_skill_dict.ContainsKey(id) || !dragon_skill_dict.ContainsKey(id))
        {
            return help;
        }
        GameBaseData.Skill dragon_skill_data = dragon_skill_dict[id];
        DocmBaseData.DragonSkill dragonSkillJson = cfg_dragon_skill_dict[id];
        
        help.m_head_title = dragonSkillJson.name;
        help.m_content = cfg_dragon_skill_dict[id].desc;
        help.m_tile_title = DocmData.GetEscLabel(52001, help.m_head_title);
        help.m_single_buff_name = DocmData.GetLabel(52000);
        StatLevelBonusList(ref help, dragon_skill_data.b.b0);

        return help;
    }

    public static bool GetHelpInfoJson(int help_id, ref DocmBaseData.Help.HelpContent hlep)
    {
        // All help entries live under key 0 of the help dict, indexed by help_id. On false, hlep
        // is left as the caller passed it.
        Dictionary<int, DocmBaseData.Help> docm_help = DocmData.GetHelpDict();
        if (docm_help.ContainsKey(0))
        {
            DocmBaseData.Help helpJson = docm_help[0];
            if (helpJson.help_content.ContainsKey(help_id))
            {
                hlep = docm_help[0].help_content[help_id];
                return true;
            }
        }
        return false;
    }

    private static LevelHelpInfo GetNormalHelpInfo(int help_id)
    {
        // Init is not called, so only m_level_list is allocated and the other list fields stay
        // null on this path.
        LevelHelpInfo help = new LevelHelpInfo();
        help.m_level_list = new List<LevelBonus>();
        help.m_display_type = 0;
        DocmBaseData.Help.HelpContent helpJson = new DocmBaseData.Help.HelpContent();
        if (GetHelpInfoJson(help_id, ref helpJson))
        {
            help.m_head_title = helpJson.name;

            for (int i = 0, imax = helpJson.content.Count; i < imax; i++)
            {
                LevelBonus level_bouns = new LevelBonus();

                DocmBaseData.Help.HelpContent.Content data = helpJson.content[i];
                level_bouns.m_title = data.title;

                level_bouns.m_content_list = new List<string>();
                string desc = helpJson.content[i].content;
                level_bouns.m_content_list.Add(desc);

                // Entries whose title and content are both null or empty are dropped.
                if (!string.IsNullOrEmpty(level_bouns.m_title) || !string.IsNullOrEmpty(desc))
                {
                    help.m_level_list.Add(level_bouns);
                }
            }
        }
        else
        {
            LevelBonus level_bouns = new LevelBonus();
            level_bouns.m_content_list = new List<string>();
            // A missing id gives one row with the id followed by a fixed notice, and m_head_title
            // stays null.
            level_bouns.m_content_list.Add(string.Empty + help_id + "doc_help_id not exit");
            help.m_level_list.Add(level_bouns);
        }

        return help;
    }

    private static void SetLevelHelpInfoFromHelpTable(ref LevelHelpInfo help, int help_id, int display_type)
    {
        // Discards any rows already in m_level_list. The display type is set even when the entry
        // is missing, leaving an empty list.
        help.m_level_list = new List<LevelBonus>();
        help.m_display_type = display_type;
        DocmBaseData.Help.HelpContent helpJson = new DocmBaseData.Help.HelpContent();
        if (GetHelpInfoJson(help_id, ref helpJson))
        {
            // The help entry name goes to m_single_buff_name; m_head_title is left unchanged.
            help.m_single_buff_name = helpJson.name;
            for (int i = 0, imax = helpJson.content.Count; i < imax; i++)
            {
                LevelBonus level_bouns = new LevelBonus();

                DocmBaseData.Help.HelpContent.Content data = helpJson.content[i];
                level_bouns.m_title = data.title;

                level_bouns.m_content_list = new List<string>();
                string desc = helpJson.content[i].content;
                level_bouns.m_content_list.Add(desc);
                if (!string.IsNullOrEmpty(level_bouns.m_title) || !string.IsNullOrEmpty(desc))
                {
                    help.m_level_list.Add(level_bouns);
                }
            }
        }
    }

    private static LevelHelpInfo GetResourceWildHelpInfo(int source_id, int level)
    {
        LevelHelpInfo help = new LevelHelpInfo();
        help.Init();
        help.m_display_type = 0;
        help.m_head_title = DocmData.GetLabel(33020);

        LevelBonus level_bouns = new LevelBonus();
        // The single row takes its title and text from MapModel for this tile id and level.
        level_bouns.m_title = MapModel.TileName(source_id);
        level_bouns.m_content_list = new List<string>();
        string desc = MapModel.TileDesc(source_id, level);
        level_bouns.m_content_list.Add(desc);

        help.m_level_list.Add(level_bouns);

        return help;
    }

    private static LevelHelpInfo GetTextHelpInfo(string content)
    {
        LevelHelpInfo help = new LevelHelpInfo();
        help.Init();
        help.m_display_type = 0;
        help.m_head_title = string.Empty;

        LevelBonus level_bouns = new LevelBonus();
        level_bouns.m_title = string.Empty;
        level_bouns.m_content_list = new List<string>();
        // The caller's text becomes the only row unchanged, with empty titles.
        level_bouns.m_content_list.Add(content);

        help.m_level_list.Add(level_bouns);
       
        return help;
    }

    private static LevelHelpInfo GetThemeEventHelpInfo(int id = 0)
    {
        LevelHelpInfo help = new LevelHelpInfo();
        help.Init();
        ThemeEventDetail themeEventDetail = new ThemeEventDetail();
        // Ids 0, 1 and 2 pick the event source and head title. Any other id keeps the newly
        // created ThemeEventDetail and leaves m_head_title null.
        if (id == 0)
        {
            themeEventDetail = ThemeEventModel.GetEventDetail();
            help.m_head_title = DocmData.GetLabel(65059);
        }
        else if (id == 1)
        {
            themeEventDetail = ThemeEventModel.GetAllianceEventDetail();
            help.m_head_title = DocmData.GetLabel(65098);
        }
        else if (id == 2)
        {
            themeEventDetail = ThemeEventModel.GetKvkEventDetail();
            help.m_head_title = DocmData.GetLabel(65139);
        }

        help.m_display_type = 0;

        LevelBonus level_bouns = new LevelBonus();
        level_bouns.m_title = string.Empty;
        level_bouns.m_content_list = new List<string>();
        level_bouns.m_content_list.Add(themeEventDetail.m_basic.m_theme_info);

        help.m_level_list.Add(level_bouns);

        return help;
    }
}

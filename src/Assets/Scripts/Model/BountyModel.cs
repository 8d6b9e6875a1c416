/*
 * Turns the bounty JSON held by UserData into view objects: a star-track BountyDetail, per-goal
 * GoalBrief entries, and pop-up lists of newly finished goal stages and star-track stages. Every
 * public reader fetches UserData.GetBountyJson() afresh. When that JSON is invalid, it logs an
 * error and returns an empty or default result. The class keeps no state besides its two
 * constants. ParseGoalBrief decodes one positional goal array, then fills its text through
 * GetGoalBriefName and the GetGoalBriefDesc overloads, which take templates from DocmData and fill
 * their placeholders per goal type. HasBounty, HasCompleteTask and GetNextRefreshTime read only
 * the top-level flag and timing fields.
 */
using System.Collections.Generic;
using UnityEngine;

public class BountyModel
{
    /// <summary>
    /// Star ceiling that ParseGoalBrief gives every GoalBrief as m_total_star, whatever the goal
    /// JSON holds. It is a mutable public static, so a change affects every goal parsed afterwards.
    /// </summary>
    public static int GOAL_MAX_STAR_NUM = 3;

    /// <summary>
    /// Reward type that ParseReward results are compared with. Rewards of this type are moved to
    /// the front of their reward group by every reward loop here.
    /// </summary>
    private const int REWARD_TYPE_GEM = 1;

    /// <summary>
    /// Reads svr_bounty.json from the directory given by Util.GetProtocolPath() and wraps the text
    /// in a JSONObject. No other method here calls it; they all read UserData.GetBountyJson()
    /// instead.
    /// </summary>
    public static JSONObject FakeLoad()
    {
        string url = Util.GetProtocolPath() + "svr_bounty.json";
        string str = CFileUtil.LoadFile(url);

        return new JSONObject(str);
    }

    /// <summary>
    /// Builds the star-track summary: thresholds and reached flags from goal.s_stage, the current
    /// star count, one reward group per threshold, the sorted goal list and the refresh time. An
    /// invalid bounty JSON returns the object just as Init() left it.
    /// </summary>
    public static BountyDetail GetBountyDetail()
    {
        BountyDetail ret = new BountyDetail();
        ret.Init();

        // Fetched on every call; the result is not kept between calls.
        JSONObject json = UserData.GetBountyJson();
        if (!JSONObject.IsValid(json))
        {
            Debug.LogError("bounty_json in invalid");
            return ret;
        }

        // The refresh timestamp is copied as stored. The no-bounty and non-positive handling lives
        // only in GetNextRefreshTime.
        ret.m_end_time = json["next_refresh_time"].l;

        JSONObject jGoal = json["goal"];
        ret.m_cur_star = (int)jGoal["get_star"].l;

        JSONObject jStageNum = jGoal["s_stage"];
        ret.m_star_list = new List<int>();
        ret.m_status_list = new List<int>();
        ret.m_cur_stage = 0;
        // Each threshold gets status 1 when the current stars reach it, else 0. m_cur_stage
        // becomes one past the last reached index. Example: s_stage [10, 20, 30] with get_star 25
        // gives statuses [1, 1, 0] and m_cur_stage 2.
        for (int i = 0; i < jStageNum.list_count; i++)
        {
            int eachGetStar = (int)jStageNum[i].l;
            ret.m_star_list.Add(eachGetStar);

            if (ret.m_cur_star >= eachGetStar)
            {
                ret.m_status_list.Add(1);
                ret.m_cur_stage = i + 1;
            }
            else
            {
                ret.m_status_list.Add(0);
            }
        }

        // When every threshold is reached, m_cur_stage equals the list length, which is not a
        // valid index, so it is pulled back to the last one. Example: get_star 30 over [10, 20,
        // 30] yields 3, clamped to 2. An empty list leaves it at 0.
        if (ret.m_star_list.Count > 0 && ret.m_cur_stage >= ret.m_star_list.Count)
        {
            ret.m_cur_stage = ret.m_star_list.Count - 1;
        }

        // The last threshold is taken as the total, so s_stage is expected in ascending order. An
        // empty list leaves the total at 0.
        ret.m_total_star = 0;
        if (ret.m_star_list.Count > 0)
        {
            ret.m_total_star = ret.m_star_list[ret.m_star_list.Count - 1];
        }

        // reward holds one group per threshold, in the same order as s_stage. A missing or invalid
        // field leaves m_reward_list empty rather than null.
        JSONObject jRewards = jGoal["reward"];
        ret.m_reward_list = new List<List<Reward>>();
        if (JSONObject.IsValid(jRewards))
        {
            for (int i = 0; i < jRewards.list_count; i++)
            {
                JSONObject jOneReward = jRewards[i];
                List<Reward> lstOneReward = new List<Reward>();
                for (int j = 0; j < jOneReward.list_count; j++)
                {
                    Reward reward = DataUtil.ParseReward(jOneReward[j]);

                    // Gem rewards are inserted at index 0 and others are appended, so gems lead
                    // the group. Several gems end up in reverse of their JSON order. Example:
                    // [wood, gemA, gemB] becomes [gemB, gemA, wood].
                    if (reward.m_type == REWARD_TYPE_GEM)
                    {
                        lstOneReward.Insert(0, reward);
                    }
                    else
                    {
                        lstOneReward.Add(reward);
                    }
                }

                ret.m_reward_list.Add(lstOneReward);
            }
        }

        JSONObject jBase = json["base"];
        // The goal list is parsed again from the same JSON by GetBountyGoalsList, so it arrives
        // already sorted by display order.
        ret.m_goals_list = GetBountyGoalsList();

        // Finished once the star count reaches the final threshold. With no thresholds the total
        // is 0, so any non-negative star count counts as finished.
        ret.m_finish = ret.m_cur_star < ret.m_total_star ? false : true;

        return ret;
    }

    /// <summary>
    /// Decodes one goal from a positional array. [0] is a tuple of current progress, total value,
    /// finished-stage count, start value and current stars. [1] is target type, [2] target id, [3]
    /// target value and [4] goal type. [5] holds per-stage target counts, [6] reward groups, [7]
    /// display order and [8] stars per stage. The id comes from the caller: a base key or a
    /// finish_node entry.
    /// </summary>
    public static GoalBrief ParseGoalBrief(JSONObject goal_json, int id)
    {
        GoalBrief ret = new GoalBrief();

        ret.m_id = id;

        // Every field is read by position, so the array layout must match this order exactly.
        ret.m_cur_progress = (int)goal_json[0][0].l;
        ret.m_total_value = (int)goal_json[0][1].l;
        ret.m_cur_finish_stage = (int)goal_json[0][2].l;

        ret.m_start_value = (int)goal_json[0][3].l;

        ret.m_cur_star = (int)goal_json[0][4].l;
        ret.m_total_star = GOAL_MAX_STAR_NUM;

        ret.m_target_type = (int)goal_json[1].l;
        ret.m_target_id = (int)goal_json[2].l;
        ret.m_target_value = (int)goal_json[3].l;

        // Goal type is stored only; the name and description below are chosen by m_target_type,
        // not by this value.
        ret.m_goal_type = (int)goal_json[4].l;

        ret.m_stage_num_list = new List<int>();
        for (int i = 0; i < goal_json[5].list_count; i++)
        {
            ret.m_stage_num_list.Add((int)goal_json[5][i].l);
        }

        JSONObject jRewards = goal_json[6];
        ret.m_reward_list = new List<List<Reward>>();
        // Same gem-first grouping as in GetBountyDetail, with one group per entry of
        // m_stage_num_list.
        if (JSONObject.IsValid(jRewards))
        {
            for (int i = 0; i < jRewards.list_count; i++)
            {
                JSONObject jOneReward = jRewards[i];
                List<Reward> lstOneReward = new List<Reward>();
                for (int j = 0; j < jOneReward.list_count; j++)
                {
                    Reward reward = DataUtil.ParseReward(jOneReward[j]);

                    if (reward.m_type == REWARD_TYPE_GEM)
                    {
                        lstOneReward.Insert(0, reward);
                    }
                    else
                    {
                        lstOneReward.Add(reward);
                    }
                }

                ret.m_reward_list.Add(lstOneReward);
            }
        }

        // The goal is finished when the finished-stage count has reached the number of stages.
        // Example: with three stages, m_cur_finish_stage 3 is finished and 2 is not.
        ret.m_finish = ret.m_cur_finish_stage < ret.m_stage_num_list.Count ? false : true;

        ret.m_cur_stage_idx = 0;
        ret.m_cur_total_progress = 0;
        // An unfinished goal points at the stage being worked on and takes that stage's target as
        // m_cur_total_progress. Example: stages [5, 10, 20] with finish stage 1 give index 1 and
        // total progress 10. A finished goal points at its last completed stage (3 gives index 2)
        // and keeps total progress 0. A negative finish stage also lands in the else branch.
        if (!ret.m_finish && ret.m_cur_finish_stage >= 0)
        {
            ret.m_cur_stage_idx = ret.m_cur_finish_stage;
            if (ret.m_stage_num_list.Count > ret.m_cur_stage_idx)
            {
                ret.m_cur_total_progress = ret.m_stage_num_list[ret.m_cur_stage_idx];
            }
        }
        else
        {
            ret.m_cur_stage_idx = ret.m_cur_finish_stage - 1;
        }

        // Name and description are built before the display order and star list are read. The
        // description needs only m_stage_num_list, m_cur_stage_idx and the target fields, which
        // are all set by now. m_cur_stage_idx must be a valid index into m_stage_num_list here.
        ret.m_name = GetGoalBriefName(ret);
        ret.m_desc = GetGoalBriefDesc(ret);

        // Display order is the sort key used by GetBountyGoalsList.
        ret.m_display_order = (int)goal_json[7].l;

        // Stars per stage, indexed like m_stage_num_list. GetPopGoalBriefList reads it at the
        // finished stage index.
        JSONObject jStarLst = goal_json[8];
        ret.m_star_list = new List<int>();
        for (int i = 0; i < jStarLst.list_count; i++)
        {
            ret.m_star_list.Add((int)jStarLst[i].l);
        }

        return ret;
    }

    /// <summary>
    /// Parses every goal under base, which is keyed by goal id, and returns them ordered by display
    /// order. Invalid bounty JSON or a missing base gives an empty list.
    /// </summary>
    public static List<GoalBrief> GetBountyGoalsList()
    {
        List<GoalBrief> ret = new List<GoalBrief>();

        JSONObject json = UserData.GetBountyJson();
        if (!JSONObject.IsValid(json))
        {
            Debug.LogError("bounty_json in invalid");
            return ret;
        }

        JSONObject jBase = json["base"];
        if (JSONObject.IsValid(jBase))
        {
            BetterList<string> keys = jBase.keys;
            foreach (string key in keys)
            {
                JSONObject goalJson = jBase[key];
                // Object keys are the goal ids, so each key must be a decimal integer; int.Parse
                // throws FormatException otherwise.
                int goal_id = int.Parse(key);

                GoalBrief goal = ParseGoalBrief(goalJson, goal_id);

                ret.Add(goal);
            }
        }

        // List.Sort is not stable, so goals sharing a display order have no fixed relative order.
        ret.Sort((x, y) => x.m_display_order.CompareTo(y.m_display_order));

        return ret;
    }

    /// <summary>
    /// Chooses which stage's target count to show. By default that is the current stage. With
    /// get_reward_desc it is the stage in m_finish_stage_idx, used for pop-up entries. The goal's
    /// target value is passed as the level argument of the public overload.
    /// </summary>
    private static string GetGoalBriefDesc(GoalBrief gb, bool get_reward_desc = false)
    {
        string ret = string.Empty;

        // This lookup runs even when get_reward_desc is true, so m_cur_stage_idx must be a valid
        // index in both modes.
        int goal_stage_num = gb.m_stage_num_list[gb.m_cur_stage_idx];
        if (get_reward_desc)
        {
            goal_stage_num = gb.m_stage_num_list[gb.m_finish_stage_idx];
        }

        int goal_target_value = gb.m_target_value;
        int goal_type = gb.m_target_type;
        int goal_id = gb.m_target_id;

        return GetGoalBriefDesc(goal_type, goal_id, goal_stage_num, goal_target_value);
    }

    /// <summary>
    /// Produces the goal text. The bounty doc entry for target_type supplies a template. The switch
    /// builds the arguments for DocmData.GetEscLabel as one '&amp;'-joined string, with counts
    /// formatted by Util.LongValueToCommaString. Cases that never call GetEscLabel return the
    /// template unchanged. If the bounty dictionary is null, the switch is skipped and the text
    /// stays empty.
    /// </summary>
    public static string GetGoalBriefDesc(int target_type, int target_id, int target_num, int target_level)
    {
        string ret = string.Empty;
        string iconName = string.Empty;

        // Keyed by target type; each entry carries the desc template used here and the name used
        // by GetGoalBriefName.
        Dictionary<int, DocmBaseData.Bounty> bountyDict = DocmData.GetBountyDict();
        if (bountyDict != null)
        {
            if (bountyDict.ContainsKey(target_type))
            {
                ret = bountyDict[target_type].desc;
            }
            else
            {
                // A missing doc entry becomes a readable placeholder text, and the switch below
                // still runs on it.
                ret = "bounty doc: " + target_type + " not exist.";
            }

            string escStr = string.Empty;

            switch ((GoalType)target_type)
            {
                case GoalType.UPGRADE_BUILDING:
                    {
                        // Building goals name the building from its doc entry and fall back to the
                        // attribute id as text when there is none. Arguments are name, then count.
                        BuildingAttribute building_attri = BuildingModel.GetBuildingAttrByType(target_id);
                        DocmBaseData.Building docmBuilding = new DocmBaseData.Building();
                        if (!DocmData.TryBuildingById(building_attri.m_id, ref docmBuilding))
                        {
                            docmBuilding.name = building_attri.m_id.ToString();
                        }
                        escStr = docmBuilding.name;
                        // Counts are turned to text by Util.LongValueToCommaString before joining
                        // with '&'. Every case that passes a count does the same.
                        ret = DocmData.GetEscLabel(ret, escStr + "&" + Util.LongValueToCommaString((long)target_num));
                        iconName = DataUtil.GetIconName(ICON_TYPE.BUILDING, building_attri.m_icon_id);
                        break;
                    }
                case GoalType.BUILD_NEW_BUILDING:
                    {
                        BuildingAttribute building_attri = BuildingModel.GetBuildingAttrByType(target_id);
                        DocmBaseData.Building docmBuilding = new DocmBaseData.Building();
                        if (!DocmData.TryBuildingById(building_attri.m_id, ref docmBuilding))
                        {
                            docmBuilding.name = building_attri.m_id.ToString();
                        }
                        escStr = docmBuilding.name;
                        // Same as the upgrade case, plus target_level as a third argument: name,
                        // count, level.
                        ret = DocmData.GetEscLabel(ret, escStr + "&" + Util.LongValueToCommaString((long)target_num) + "&" + target_level);
                        iconName = DataUtil.GetIconName(ICON_TYPE.BUILDING, building_attri.m_icon_id);
                        break;
                    }
                case GoalType.FINISH_EQUIPMENT:
                    {
                        iconName = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 73);
                        break;
                    }
                case GoalType.RESEARCH_TECH:
                    {
                        DocmBaseData.Research docmResearch = new DocmBaseData.Research();
                        // Unlike the other lookups, a missing research falls back to an empty
                        // name. The arguments put the count before the name.
                        if (!DocmData.TryGetResearchById(target_id, ref docmResearch))
                        {
                            docmResearch.name = string.Empty;
                        }
                        escStr = docmResearch.name;
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num) + "&" + escStr);
                        iconName = DataUtil.GetIconName(ICON_TYPE.RESEARCH, target_id);
                        break;
                    }
                case GoalType.VIT_GREATER_THAN:
                case GoalType.ARM_EQUAL_SCORE_GREATER_THAN:
                case GoalType.BUILDING_EQUAL_SCORE_GREATER_THAN:
                    {
                        iconName = DataUtil.GetIconName(ICON_TYPE.TIME_QUEST, 0);
                        break;
                    }
                case GoalType.TRAIN_TROOP:
                    {
                        DocmBaseData.Troop docmTroop = new DocmBaseData.Troop();
                        if (!DocmData.TryGetTroopById(target_id, ref docmTroop))
                        {
                            docmTroop.name = target_id.ToString();
                        }
                        escStr = docmTroop.name;
                        ret = DocmData.GetEscLabel(ret, escStr + "&" + Util.LongValueToCommaString((long)target_num));
                        iconName = DataUtil.GetIconName(ICON_TYPE.TROOP, target_id);
                        break;
                    }
                case GoalType.FORGE_ARM:
                    {
                        // The icon comes from the Hospital building, while the text names the
                        // troop given by target_id.
                        BuildingAttribute building_attri = BuildingModel.GetBuildingAttrByType((int)BuildingType.Hospital);
                        iconName = DataUtil.GetIconName(ICON_TYPE.BUILDING, building_attri.m_icon_id);
                        DocmBaseData.Troop docmTroop = new DocmBaseData.Troop();
                        if (!DocmData.TryGetTroopById(target_id, ref docmTroop))
                        {
                            docmTroop.name = target_id.ToString();
                        }
                        escStr = docmTroop.name;
                        ret = DocmData.GetEscLabel(ret, escStr + "&" + Util.LongValueToCommaString((long)target_num));
                        break;
                    }
                case GoalType.DEFENCE_UPGRADE:
                    {
                        DocmBaseData.Fort docmFort = new DocmBaseData.Fort();
                        if (!DocmData.TryFortById(target_id, ref docmFort))
                        {
                            docmFort.name = target_id.ToString();
                        }
                        escStr = docmFort.name;
                        ret = DocmData.GetEscLabel(ret, escStr + "&" + Util.LongValueToCommaString((long)target_num));
                        CityWallBrief cityWallBrief = CityWallModel.GetCityWallBrief(target_id);
                        iconName = cityWallBrief.m_icon_name;
                        break;
                    }
                case GoalType.DEFENCE_MAINTAIN:
                    {
                        DocmBaseData.Fort docmFort = new DocmBaseData.Fort();
                        if (!DocmData.TryFortById(target_id, ref docmFort))
                        {
                            docmFort.name = target_id.ToString();
                        }
                        escStr = docmFort.name;
                        // The fort name is looked up, but only the count goes into the template.
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        CityWallBrief cityWallBrief = CityWallModel.GetCityWallBrief(target_id);
                        iconName = cityWallBrief.m_icon_name;
                        break;
                    }
                case GoalType.KILL_MONSTER:
                    {
                        iconName = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 61);
                        break;
                    }
                case GoalType.KILL_NPCCITY:
                    {
                        iconName = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 62);
                        break;
                    }
                case GoalType.USE_ATTACT:
                case GoalType.USE_DEFENCE:
                case GoalType.USE_TROOPS:
                    {
                        iconName = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 56);
                        break;
                    }
                case GoalType.USE_ITEMS:
                    {
                        DocmBaseData.Item item = new DocmBaseData.Item();
                        // Only the item name fills the template; an unknown item gives an empty
                        // argument.
                        if (DocmData.TryItemById(target_id, ref item))
                        {
                            escStr = item.name;
                        }
                        else
                        {
                            escStr = string.Empty;
                        }

                        ret = DocmData.GetEscLabel(ret, escStr);
                        iconName = DataUtil.GetIconName(ICON_TYPE.ITEM, target_id);
                        break;
                    }
                case GoalType.USE_BUFF_ITEMS:
                    {
                        iconName = DataUtil.GetIconName(ICON_TYPE.REWARD_BIG, 1);
                        break;
                    }
                case GoalType.USING_CRIPPLE_ITEM:
                    {
                        // These item goals take the icon of the first item with the matching
                        // function, so that list must be non-empty when this runs.
                        List<Item> items = ItemModel.GetItemsByFunction((int)ItemFunction.CAST_NETWORK_OPEN, false, false);
                        iconName = ItemModel.GetItemIconName(items[0].m_id);
                        break;
                    }
                case GoalType.USE_REMOVE_DEBUFF_ITEM:
                    {
                        List<Item> items = ItemModel.GetItemsByFunction((int)ItemFunction.CAST_REMOVE_DEBUFF, false, false);
                        iconName = ItemModel.GetItemIconName(items[0].m_id);
                        break;
                    }
                case GoalType.USE_MARCH_ITEM:
                    {
                        List<Item> items = ItemModel.GetItemsByFunction((int)ItemFunction.CAST_QUICK_MOVE, false, false);
                        iconName = ItemModel.GetItemIconName(items[0].m_id);
                        break;
                    }
                case GoalType.ALLIANCE_COMPARISION:
                    {
                        iconName = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_ICON, 1);
                        break;
                    }
                case GoalType.HELP_SCOUT:
                    {
                        iconName = DataUtil.GetIconName(ICON_TYPE.MARCH_TYPE, 2);
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        break;
                    }
                case GoalType.HELP_TRANSPORT:
                    {
                        iconName = DataUtil.GetIconName(ICON_TYPE.MARCH_TYPE, 3);
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        break;
                    }
                case GoalType.HELP_BUILD:
                    {
                        iconName = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 44);
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        break;
                    }
                case GoalType.HELP_ALLIANCE_BUILDING:
                    {
                        iconName = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_ICON, 0);
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        break;
                    }
                case GoalType.HELP_ALLIANCE_TECH:
                    {
                        iconName = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_ICON, 2);
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        break;
                    }
                case GoalType.HELP_ALLIANCE_HELP:
                    {
                        iconName = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 56);
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        break;
                    }
                case GoalType.HELP_ALLIANCE_GIFT:
                    {
                        iconName = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_ICON, 3);
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        break;
                    }
                case GoalType.OCCUPY:
                    {
                        // Map-tile goals take the tile name from MapModel.TileName for target_id
                        // as the only argument.
                        escStr = MapModel.TileName(target_id);
                        ret = DocmData.GetEscLabel(ret, escStr);
                        iconName = DataUtil.GetIconName(ICON_TYPE.WILD, target_id);
                        break;
                    }
                case GoalType.COLLECt:
                    {
                        DocmBaseData.Resource docmResource = new DocmBaseData.Resource();
                        if (!DocmData.TryGetResourceById(target_id, ref docmResource))
                        {
                            docmResource.name = target_id.ToString();
                        }
                        escStr = docmResource.name; ;
                        // The resource name is resolved, but only the count fills the template.
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        iconName = DataUtil.GetIconName(ICON_TYPE.RESOURCE, target_id);
                        break;
                    }
                case GoalType.HELP_ALLIANCE_SECRET_TREASURE:
                    {
                        iconName = DataUtil.GetIconName(ICON_TYPE.MARCH_TYPE, 4);
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        break;
                    }
                case GoalType.WILD_LEVEL_COLLECT:
                    {
                        escStr = MapModel.TileName(target_id);
                        // Arguments are count, tile name and level, in that order.
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num) + "&" + escStr + "&" + target_level);
                        iconName = DataUtil.GetIconName(ICON_TYPE.RESOURCE, target_id);
                        break;
                    }
                case GoalType.REBUILD_POPULATION:
                    {
                        iconName = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 69);
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        break;
                    }
                case GoalType.USE_INSTANT_TRAIN_ITEM:
                    {
                        List<Item> items = ItemModel.GetItemsByFunction((int)ItemFunction.QUICK_TRAIN_TROOP, false, false);
                        iconName = ItemModel.GetItemIconName(items[0].m_id);
                        break;
                    }
                case GoalType.USE_INSTANT_BUILD_ITEM:
                    {
                        List<Item> items = ItemModel.GetItemsByFunction((int)ItemFunction.QUICK_BUILDING_UPGRADE, false, false);
                        iconName = ItemModel.GetItemIconName(items[0].m_id);
                        break;
                    }
                case GoalType.DRAGON_EXP_UP:
                    {
                        // Level-based goals fill the template with target_level. The private
                        // overload supplies it from m_target_value.
                        ret = DocmData.GetEscLabel(ret, target_level.ToString());
                        iconName = DataUtil.GetIconName(ICON_TYPE.DRAGON_BIG, 0);
                        break;
                    }
                case GoalType.HELP_DRAGON_KILL:
                    {
                        iconName = DataUtil.GetIconName(ICON_TYPE.DRAGON_BIG, 0);
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        break;
                    }
                case GoalType.RESOURCE_RESERVE:
                    {
                        iconName = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 63);
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        break;
                    }
                case GoalType.BUILD_BARRACK_NUM:
                    {
                        BuildingAttribute building_attri = BuildingModel.GetBuildingAttrByType((int)BuildingType.Barrack);
                        iconName = DataUtil.GetIconName(ICON_TYPE.BUILDING, building_attri.m_icon_id);
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        break;
                    }
                case GoalType.BUILD_HOSPITAL_NUM:
                    {
                        BuildingAttribute building_attri = BuildingModel.GetBuildingAttrByType((int)BuildingType.Hospital);
                        iconName = DataUtil.GetIconName(ICON_TYPE.BUILDING, building_attri.m_icon_id);
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        break;
                    }
                case GoalType.BUILD_MARKET_NUM:
                    {
                        BuildingAttribute building_attri = BuildingModel.GetBuildingAttrByType((int)BuildingType.MARKET);
                        iconName = DataUtil.GetIconName(ICON_TYPE.BUILDING, building_attri.m_icon_id);
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        break;
                    }
                case GoalType.FORT_KILL_NUM:
                    {
                        ret = DocmData.GetEscLabel(ret, target_level.ToString());
                        iconName = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 63);
                        break;
                    }
                case GoalType.USE_INSTANT_RESEARCH_ITEM:
                    {
                        iconName = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 66);
                        break;
                    }
                case GoalType.USE_RESEARCH_EXP_ITEM:
                    {
                        iconName = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 65);
                        break;
                    }
                case GoalType.HUNT_KILL_NUM:
                    {
                        // The icon comes from the Hunter building. The resource name is resolved,
                        // but only the count fills the template.
                        BuildingAttribute building_attri = BuildingModel.GetBuildingAttrByType((int)BuildingType.HUNTER);
                        DocmBaseData.Resource docmResource = new DocmBaseData.Resource();
                        if (!DocmData.TryGetResourceById(target_id, ref docmResource))
                        {
                            docmResource.name = target_id.ToString();
                        }
                        escStr = docmResource.name;
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        iconName = DataUtil.GetIconName(ICON_TYPE.BUILDING, building_attri.m_icon_id);
                        break;
                    }
                case GoalType.COOK_FOOD_NUM:
                    {
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        BuildingAttribute building_attri = BuildingModel.GetBuildingAttrByType((int)BuildingType.Kitchen);
                        iconName = DataUtil.GetIconName(ICON_TYPE.BUILDING, building_attri.m_icon_id);
                        break;
                    }
                case GoalType.RECRUIT_KNIGHT:
                    {
                        iconName = DataUtil.GetIconName(ICON_TYPE.KNIGHT, 0);
                        break;
                    }
                case GoalType.KNIGHT_LEVEL_UP:
                    {
                        ret = DocmData.GetEscLabel(ret, target_level.ToString());
                        iconName = DataUtil.GetIconName(ICON_TYPE.KNIGHT, 0);
                        break;
                    }
                case GoalType.KNIGHT_SKILL_UP:
                    {
                        iconName = DataUtil.GetIconName(ICON_TYPE.KNIGHT, 0);
                        break;
                    }
                case GoalType.APPOINT_KNIGHT:
                    {
                        escStr = KnightModel.GetKnightPosName(target_id);
                        ret = DocmData.GetEscLabel(ret, escStr);
                        iconName = DataUtil.GetIconName(ICON_TYPE.KNIGHT, 0);
                        break;
                    }
                case GoalType.TRAIN_IN_DRILL_GROUND:
                case GoalType.DRILL_GROUND_NUM:
                    {
                        BuildingAttribute building_attri = BuildingModel.GetBuildingAttrByType((int)BuildingType.DRILL_GROUND);
                        iconName = DataUtil.GetIconName(ICON_TYPE.BUILDING, building_attri.m_icon_id);
                        // Both drill-ground goal types share this branch: the drill-ground
                        // building icon and count-only text.
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        break;
                    }
                case GoalType.COLLECT_FOOD_AMOUNT:
                    {
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        // The five resource-amount goals differ only in which ResType their icon
                        // uses.
                        iconName = DataUtil.GetIconName(ICON_TYPE.RESOURCE, (int)ResType.FOOD);
                        break;
                    }
                case GoalType.COLLECT_WOOD_AMOUNT:
                    {
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        iconName = DataUtil.GetIconName(ICON_TYPE.RESOURCE, (int)ResType.WOOD);
                        break;
                    }
                case GoalType.COLLECT_STONE_AMOUNT:
                    {
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        iconName = DataUtil.GetIconName(ICON_TYPE.RESOURCE, (int)ResType.STONE);
                        break;
                    }
                case GoalType.COLLECT_IRON_AMOUNT:
                    {
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        iconName = DataUtil.GetIconName(ICON_TYPE.RESOURCE, (int)ResType.IRON);
                        break;
                    }
                case GoalType.COLLECT_GEM_AMOUNT:
                    {
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        iconName = DataUtil.GetIconName(ICON_TYPE.RESOURCE, (int)ResType.GEM);
                        break;
                    }
                case GoalType.COLLECT_RESOURCE:
                    {
                        DocmBaseData.Resource docmResource = new DocmBaseData.Resource();
                        if (!DocmData.TryGetResourceById(target_id, ref docmResource))
                        {
                            docmResource.name = target_id.ToString();
                        }
                        escStr = docmResource.name;
                        ret = DocmData.GetEscLabel(ret, escStr + "&" + Util.LongValueToCommaString((long)target_num));
                        iconName = DataUtil.GetIconName(ICON_TYPE.RESOURCE, target_id);
                        break;
                    }
                case GoalType.TRAIN_WOUNDED_TROOPS:
                    {

                        iconName = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 67);
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        break;
                    }
                case GoalType.RECOVER_WOUNDED_TROOPS:
                    {

                        iconName = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 68);
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        break;
                    }
                case GoalType.USE_RESOURCES_AMOUNT:
                    {
                        iconName = DataUtil.GetIconName(ICON_TYPE.RESOURCE, (int)ResType.GEM);
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        break;
                    }
                case GoalType.HELP_ALLIANCE_GIFT_GIVE:
                    {
                        iconName = DataUtil.GetIconName(ICON_TYPE.RESOURCE, (int)ResType.FOOD);
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        break;
                    }
                // Each conversion goal's icon uses the next resource in this chain: food shows
                // wood, wood shows stone, stone shows iron.
                case GoalType.CONVERT_FOOD_AMOUNT:
                    {
                        iconName = DataUtil.GetIconName(ICON_TYPE.RESOURCE, (int)ResType.WOOD);
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        break;
                    }
                case GoalType.CONVERT_WOOD_AMOUNT:
                    {
                        iconName = DataUtil.GetIconName(ICON_TYPE.RESOURCE, (int)ResType.STONE);
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        break;
                    }
                case GoalType.CONVERT_STONE_AMOUNT:
                    {
                        iconName = DataUtil.GetIconName(ICON_TYPE.RESOURCE, (int)ResType.IRON);
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        break;
                    }
                case GoalType.USE_SPEEDUP_ITEM:
                    {
                        // Uses the icon of the first item in shop list 1, so that list must be
                        // non-empty.
                        List<Item> items = ItemModel.GetShopItemList(1);
                        iconName = DataUtil.GetIconName(ICON_TYPE.ITEM, items[0].m_id);
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        break;
                    }
                case GoalType.OCCUPY_HOLY_LAND:
                    {
                        iconName = DataUtil.GetIconName(ICON_TYPE.RESOURCE, (int)ResType.FOOD);
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        break;
                    }
                case GoalType.WAR_HANDBOOK_ACCUMULATE_POINTS:
                    {
                        iconName = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 63);
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        break;
                    }
                case GoalType.WAR_HANDBOOK_TIME_LIMT:
                    {
                        iconName = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 66);
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        break;
                    }
                case GoalType.COLLECT_STORAGE_AMOUNT:
                    {
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        // The icon comes from the CENTER building; the text gets the count only.
                        BuildingAttribute building_attri = BuildingModel.GetBuildingAttrByType((int)BuildingType.CENTER);
                        iconName = DataUtil.GetIconName(ICON_TYPE.BUILDING, building_attri.m_icon_id);
                        break;
                    }
                case GoalType.USE_MOVING_ITEM_TO_CITY:
                    {
                        iconName = DataUtil.GetIconName(ICON_TYPE.REWARD_BIG, 1);
                        break;
                    }
                case GoalType.GET_RESOURCE:
                    {
                        DocmBaseData.Resource docmResource = new DocmBaseData.Resource();
                        if (!DocmData.TryGetResourceById(target_id, ref docmResource))
                        {
                            docmResource.name = target_id.ToString();
                        }
                        escStr = docmResource.name; ;
                        ret = DocmData.GetEscLabel(ret, escStr);
                        iconName = DataUtil.GetIconName(ICON_TYPE.RESOURCE, target_id);
                        break;
                    }
                case GoalType.OCCUPY_ANY_RES_LAND:
                    {
                        iconName = DataUtil.GetIconName(ICON_TYPE.REWARD_BIG, 1);
                        break;
                    }
                case GoalType.UPGRADE_AGE:
                    {
                        BuildingAttribute building_attri = BuildingModel.GetBuildingAttrByType((int)BuildingType.CENTER);

                        DocmBaseData.Age docmAge = new DocmBaseData.Age();
                        // target_num is used as the age id here, not as a count. If the age is not
                        // found, the template stays unfilled.
                        if (DocmData.TryAgeById(target_num, ref docmAge))
                        {
                            ret = DocmData.GetEscLabel(ret, docmAge.name);
                        }

                        iconName = DataUtil.GetIconName(ICON_TYPE.BUILDING, building_attri.m_icon_id);
                        break;
                    }
                case GoalType.SUMMON_WORLD_BOSS:
                    {
                        iconName = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 94);
                        break;
                    }
                case GoalType.ATK_WORLD_BOSS:
                    {
                        iconName = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 99);
                        break;
                    }
                case GoalType.KILL_WORLD_BOSS:
                    {
                        iconName = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 100);
                        break;
                    }
                // Random-reward and kill goals only fill the template with the count; no icon is
                // set.
                case GoalType.RANDOM_GOLD:
                case GoalType.KILL_DARK_MONSTER:
                    {
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        break;
                    }
                case GoalType.RANDOM_HORSE:
                case GoalType.RANDOM_KNIGHT:
                case GoalType.KILL_RANDOM_NPC_CITY:
                    {
                        // These take count and level as the two arguments.
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num) + "&" + target_level.ToString());
                        break;
                    }
                case GoalType.RANDOM_ARMS_QUEST:
                case GoalType.RANDOM_MEDAL:
                    {
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        break;
                    }
                case GoalType.BUILD_ARENA_NUM:
                    {
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        break;
                    }
                case GoalType.KILLTOP_NPC_CITY_LV:
                    {
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        break;
                    }
                case GoalType.KILL_TOP_MONSTER_LV:
                    {
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        break;
                    }
                case GoalType.USE_EQUIP_BOX:
                    {
                        // The level goes through EquipmentModel.GetEquipmentQualityName, so the
                        // second argument is the quality's display name.
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num) + "&" + EquipmentModel.GetEquipmentQualityName(target_level));
                        break;
                    }
                case GoalType.CREATE_ARMY_GROUP:
                    {
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        break;
                    }
                case GoalType.ARENA_WIN_FIGHT_NUM:
                    {
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        break;
                    }
                case GoalType.ARENA_CONTINUE_WIN_FIGHT_NUM:
                    {
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        break;
                    }
                case GoalType.ARENA_ONE_TIME_KILL_NUMBER:
                    {
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        break;
                    }
                case GoalType.ARENA_KILL_NUMBER:
                    {
                        ret = DocmData.GetEscLabel(ret, Util.LongValueToCommaString((long)target_num));
                        break;
                    }
                // Unlisted goal types keep the template as it is and only set the fallback icon.
                default:
                    {
                        iconName = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 101);
                        break;
                    }
            }
        }

        // Outside release builds, the target type is prefixed. Example: type 12 with text "Build"
        // becomes "12: Build"; with a null dictionary it becomes "12: ".
        if (!Const.IS_RELEASE)
        {
            ret = target_type.ToString() + ": " + ret;
        }
        return ret;
    }

    /// <summary>
    /// Looks up the display name for the goal's target type, using the same missing-entry
    /// placeholder as the description.
    /// </summary>
    private static string GetGoalBriefName(GoalBrief gb)
    {
        string ret = string.Empty;
        string iconName = string.Empty;

        Dictionary<int, DocmBaseData.Bounty> bountyDict = DocmData.GetBountyDict();
        if (bountyDict != null)
        {
            if (bountyDict.ContainsKey(gb.m_target_type))
            {
                ret = bountyDict[gb.m_target_type].name;
            }
            else
            {
                ret = "bounty doc: " + gb.m_target_type + " not exist.";
            }
        }

        // Non-release builds prefix the goal id, unlike the description, which uses the target
        // type. Example: id 105 gives "105: " plus the name.
        if (!Const.IS_RELEASE)
        {
            ret = gb.m_id.ToString() + ": " + ret;
        }
        return ret;
    }

    /// <summary>
    /// Builds one pop-up entry per star-track stage listed in finish_bounty, each carrying that
    /// stage's reward group. Current stars, total and thresholds are read from goal in the same way
    /// as GetBountyDetail.
    /// </summary>
    public static List<BountyBrief> GetPopBountyBriefList()
    {
        List<BountyBrief> ret = new List<BountyBrief>();

        JSONObject json = UserData.GetBountyJson();
        if (!JSONObject.IsValid(json))
        {
            Debug.LogError("bounty_json in invalid");
            return ret;
        }

        JSONObject jFinish = json["finish_bounty"];
        JSONObject jGoal = json["goal"];
        int cur_star = (int)jGoal["get_star"].l;

        JSONObject jStageNum = jGoal["s_stage"];
        List<int> stageList = new List<int>();
        for (int i = 0; i < jStageNum.list_count; i++)
        {
            int eachGetStar = (int)jStageNum[i].l;
            stageList.Add(eachGetStar);
        }

        int total_star = 0;
        if (stageList.Count > 0)
        {
            total_star = stageList[stageList.Count - 1];
        }

        JSONObject jRewards = jGoal["reward"];
        // Entries in finish_bounty are 1-based stage numbers, so each must be at least 1; the
        // reward group is read at stage - 1. Example: finish_bounty [2] reads reward[1].
        for (int i = 0; i < jFinish.list_count; ++i)
        {
            BountyBrief bb = new BountyBrief();

            bb.m_cur_star = cur_star;
            bb.m_total_star = total_star;
            bb.m_cur_stage = (int)jFinish[i].l;
            // Every brief gets the same stageList instance, not a copy.
            bb.m_star_list = stageList;

            JSONObject jOneReward = jRewards[bb.m_cur_stage - 1];
            List<Reward> lstOneReward = new List<Reward>();
            for (int j = 0; j < jOneReward.list_count; j++)
            {
                Reward reward = DataUtil.ParseReward(jOneReward[j]);

                if (reward.m_type == REWARD_TYPE_GEM)
                {
                    lstOneReward.Insert(0, reward);
                }
                else
                {
                    lstOneReward.Add(reward);
                }
            }

            bb.m_reward_list = lstOneReward;

            ret.Add(bb);
        }

        return ret;
    }

    /// <summary>
    /// Builds one pop-up GoalBrief per finish_node entry, each a [goal id, stage index] pair. It
    /// parses the matching base entry and tags it with the finished stage's star and description.
    /// Example: [[105, 1]] parses base["105"], takes m_star_list[1] as the star and describes
    /// stage_num_list[1].
    /// </summary>
    public static List<GoalBrief> GetPopGoalBriefList()
    {
        List<GoalBrief> ret = new List<GoalBrief>();

        JSONObject innerRoot = UserData.GetBountyJson();
        if (!JSONObject.IsValid(innerRoot))
        {
            Debug.LogError("bounty_json in invalid");
            return ret;
        }

        JSONObject jFinish = innerRoot["finish_node"];
        JSONObject jBase = innerRoot["base"];

        for (int i = 0; i < jFinish.list_count; ++i)
        {
            int goal_id = (int)jFinish[i][0].l;
            int stage_idx = (int)jFinish[i][1].l;

            // base is keyed by the decimal goal id, so the id is turned back into a string for the
            // lookup.
            JSONObject goalJson = jBase[goal_id.ToString()];
            GoalBrief brief = ParseGoalBrief(goalJson, goal_id);
            // m_finish_stage_idx must be set before the description call, because the
            // get_reward_desc mode reads it.
            brief.m_finish_stage_idx = stage_idx;
            brief.m_finish_stage_star = brief.m_star_list[brief.m_finish_stage_idx];
            brief.m_finish_stage_desc = GetGoalBriefDesc(brief, true);

            ret.Add(brief);
        }

        return ret;
    }

    /// <summary>
    /// True only when the has_bounty flag equals 1 and at least one of finish_node or finish_bounty
    /// holds an entry. Invalid JSON or a missing flag gives false.
    /// </summary>
    public static bool HasCompleteTask()
    {
        bool ret = false;

        JSONObject innerRoot = UserData.GetBountyJson();
        if (!JSONObject.IsValid(innerRoot))
        {
            Debug.LogError("bounty_json in invalid");
            return ret;
        }

        bool has_bounty = false;
        // A missing field leaves has_bounty false, so the method returns false.
        if (innerRoot.HasField("has_bounty"))
        {
            has_bounty = innerRoot["has_bounty"].l == 1 ? true : false;
        }

        if (!has_bounty)
        {
            return false;
        }

        JSONObject jFinish = innerRoot["finish_node"];
        JSONObject jStep = innerRoot["finish_bounty"];

        // Either list alone is enough; an invalid field counts as empty.
        if ((JSONObject.IsValid(jFinish) && jFinish.list_count > 0) ||
            (JSONObject.IsValid(jStep) && jStep.list_count > 0))
        {
            ret = true;
        }

        return ret;
    }

    /// <summary>
    /// Returns the next refresh time, or long.MaxValue when the JSON is invalid, there is no
    /// bounty, or the stored time is zero or negative. That sentinel compares later than any real
    /// timestamp.
    /// </summary>
    public static long GetNextRefreshTime()
    {
        long refresh_time = long.MaxValue;
        JSONObject json = UserData.GetBountyJson();
        if (!JSONObject.IsValid(json))
        {
            Debug.LogError("bounty_json in invalid");
            return refresh_time;
        }

        bool has_bounty = false;
        if (json.HasField("has_bounty"))
        {
            has_bounty = json["has_bounty"].l == 1 ? true : false;
        }

        if (has_bounty)
        {
            refresh_time = json["next_refresh_time"].l;
            if (refresh_time <= 0)
            {
                refresh_time = long.MaxValue;
            }
        }

        return refresh_time;
    }

    /// <summary>
    /// Checks the function-open requirement for the bounty feature first, so a locked feature
    /// returns false without reading the JSON or logging. Otherwise it is true only when has_bounty
    /// equals 1.
    /// </summary>
    public static bool HasBounty()
    {
        if (!FuncOpenModel.IsRequireMeeted((int)FunctionOpenType.BOUNTY))
        {
            return false;
        }

        bool has_bounty = false;

        JSONObject json = UserData.GetBountyJson();
        if (!JSONObject.IsValid(json))
        {
            Debug.LogError("bounty_json in invalid");
            return has_bounty;
        }

        if (json.HasField("has_bounty"))
        {
            has_bounty = json["has_bounty"].l == 1 ? true : false;
        }

        return has_bounty;
    }
}

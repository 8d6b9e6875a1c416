/*
 * Turns the server's quest state and the quest configuration into view data for the quest screens,
 * and builds the request parameters for quest actions. Story quests come from the to-claim list in
 * UserData. They are filtered by whether their prequel is claimed, which IsClaimed reads from the
 * svr_quest table and caches in two statics keyed by that table's sequence number. Single-quest
 * details get a status from CalcStatus, which chains IsAvailable, IsClaimed and IsFinish. Timed
 * quests (daily, alliance, VIP) are parsed from their briefs into lists by status. Counts and
 * flags are derived from those lists, so they rebuild everything on each call. The MdNetParam
 * methods only assemble a request name and keys for the caller.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

using static GameBaseData;
using static DocmBaseData;

public class QuestModel
{
    /// <summary>
    /// These type codes choose which brief GetTimeQuest and GetTimeQuestDetailByIdx read, and they
    /// are sent as KEY0. Any other value yields an empty result.
    /// </summary>
    public const int TYPE_DAILY_QUEST = 1;
    public const int TYPE_ALLIANCE_QUEST = 2;
    public const int TYPE_VIP_QUEST = 6;

    /// <summary>
    /// These values record which list SelectRecommend took its winner from; 0 means no list had a
    /// quest.
    /// </summary>
    private const int QUEST_TYPE_TOP_0 = 0;
    private const int QUEST_TYPE_TOP_1 = 1;
    private const int QUEST_TYPE_TOP_2 = 2;
    private const int QUEST_TYPE_TOP_3 = 3;
    private const int QUEST_TYPE_TOP_4 = 4;
    private const int QUEST_TYPE_TOP_5 = 5;

    /// <summary>
    /// These are the request names passed to MdNetParam with Const.s_server_url.
    /// </summary>
    private const string URL_QUEST_START = "quest_start";
    private const string URL_QUEST_REWARD_COLLECT = "quest_reward_collect";
    private const string URL_REFRESH_TIME_QUEST = "refresh_time_quest";
    private const string URL_QUEST_CLAIM = "quest_claim";

    /// <summary>
    /// These are the parameter keys; each request fills them in order from the first.
    /// </summary>
    private const string KEY0 = "key0";
    private const string KEY1 = "key1";
    private const string KEY2 = "key2";

    public QuestModel()
    {

    }

    /// <summary>
    /// This holds the sequence number of the svr_quest table that m_claimed_hash was built from.
    /// Starting at -1 makes the first read with a sequence number above -1 build the cache.
    /// </summary>
    static float m_claimed_quest_seq = -1;
    /// <summary>
    /// The claimed story-quest ids, each stored with the value true; only the keys are looked up.
    /// </summary>
    static Hashtable m_claimed_hash = new Hashtable();
    /// <summary>
    /// Each to-claim entry is kept only when it is a known quest, its prequel is claimed and its
    /// recommend_order is not -1. The result is trimmed to the lowest eight orders. Unknown ids are
    /// logged and skipped. A missing or invalid to-claim list leaves m_finish_list empty.
    /// </summary>
    public static QuestList GetQuestList()
    {
        QuestList quest_list = new QuestList();
        quest_list.NewList();

        Dictionary<int, GameBaseData.Quest> quest_hash = GameData.GetQuestDict();
        JSONObject top_quest_finish = UserData.GetTopQuestListToClaim();
        if (JSONObject.IsValid(top_quest_finish))
        {
            for (int i = 0; i < top_quest_finish.list_count; i++)
            {
                Quest temp_quest = new Quest();
                // The id of a to-claim entry is read from its n1 field.
                int id = top_quest_finish[i].n1;
                if (!quest_hash.ContainsKey(id))
                {
                    Debug.LogError("finish quest not valid: " + id);
                    continue;
                }
                GameBaseData.Quest quest = quest_hash[id];
                temp_quest.m_id = id;

                DocmBaseData.Quest docm_info = new DocmBaseData.Quest();
                if (DocmData.TryGetQuestById(id, ref docm_info))
                {
                    temp_quest.m_name = docm_info.name;
                }
                else
                {
                    temp_quest.m_name = string.Empty;
                }

                // Status 2 is the same value CalcStatus gives a finished quest that is not yet
                // claimed.
                temp_quest.m_status = 2;

                temp_quest.m_recommend_order = quest.grouping.recommend_order;
                temp_quest.m_icon_name = GetIconName(quest.target.condition_type, quest.target.condition_id);

                // A quest with no prequel (-1) passes here, since IsClaimed treats -1 as claimed.
                if (IsClaimedPreQuest(temp_quest.m_id))
                {
                    if (temp_quest.m_recommend_order != -1)
                        quest_list.m_finish_list.Add(temp_quest);
                }
            }
        }

        // The finish list comes back sorted by recommend order and holds at most eight entries.
        quest_list.m_finish_list = GetTop5Items(quest_list.m_finish_list);
        return quest_list;
    }

    /// <summary>
    /// This sorts the given list in place, ascending by m_recommend_order. With 8 or fewer entries
    /// it returns that same list object; otherwise it returns a new list of the first 8. For
    /// example, ten quests with orders 9,2,7,… give back the eight lowest. List.Sort is not stable,
    /// so equal orders may come out in any order.
    /// </summary>
    private static List<Quest> GetTop5Items(List<Quest> quest_list)
    {
        List<Quest> top5_quest_list = new List<Quest>();
        int num_to_show = 8;
        quest_list.Sort((Quest x, Quest y) => { return x.m_recommend_order.CompareTo(y.m_recommend_order); });
        if (quest_list.Count <= num_to_show)
        {
            top5_quest_list = quest_list;
        }
        else
        {
            for (int i = 0; i < num_to_show; i++)
            {
                top5_quest_list.Add(quest_list[i]);
            }
        }
        
        return top5_quest_list;
    }
    /// <summary>
    /// This applies the same checks as GetQuestList without building anything. It returns true at
    /// the first quest that would appear in its finish list and false when none would.
    /// </summary>
    public static bool HasClaimQuest()
    {
        Dictionary<int, GameBaseData.Quest> quest_hash = GameData.GetQuestDict();
        JSONObject top_quest_finish = UserData.GetTopQuestListToClaim();
        if (JSONObject.IsValid(top_quest_finish))
        {
            for (int i = 0; i < top_quest_finish.list_count; i++)
            {
                int id = top_quest_finish[i].n1;
                if (!quest_hash.ContainsKey(id))
                {
                    Debug.LogError("finish quest not valid: " + id);
                    continue;
                }
                GameBaseData.Quest quest = quest_hash[id];
                if (IsClaimedPreQuest(id))
                {
                    if (quest.grouping.recommend_order != -1)
                        return true;
                }
            }

            return false;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// This scans the army, economy, research, war and other lists in that order for the lowest
    /// m_recommend_order. The strict &lt; keeps the first quest found on a tie: an army quest of
    /// order 3 beats an economy quest of order 3. The winner becomes m_recommended and is removed
    /// from its own list, and the method returns true. When every list is empty, or every order is
    /// int.MaxValue, nothing changes and it returns false.
    /// </summary>
    private static bool SelectRecommend(ref QuestList quest_list)
    {
        int order = int.MaxValue;
        Quest quest = new Quest();
        int type = QUEST_TYPE_TOP_0;
        for (int i = 0; i < quest_list.m_army_list.Count; i++)
        {
            Quest temp = quest_list.m_army_list[i];
            if (temp.m_recommend_order < order)
            {
                order = temp.m_recommend_order;
                quest = temp;
                type = QUEST_TYPE_TOP_1;
            }
        }
        for (int i = 0; i < quest_list.m_economy_list.Count; i++)
        {
            Quest temp = quest_list.m_economy_list[i];
            if (temp.m_recommend_order < order)
            {
                order = temp.m_recommend_order;
                quest = temp;
                type = QUEST_TYPE_TOP_2;
            }
        }
        for (int i = 0; i < quest_list.m_research_list.Count; i++)
        {
            Quest temp = quest_list.m_research_list[i];
            if (temp.m_recommend_order < order)
            {
                order = temp.m_recommend_order;
                quest = temp;
                type = QUEST_TYPE_TOP_3;
            }
        }
        for (int i = 0; i < quest_list.m_war_list.Count; i++)
        {
            Quest temp = quest_list.m_war_list[i];
            if (temp.m_recommend_order < order)
            {
                order = temp.m_recommend_order;
                quest = temp;
                type = QUEST_TYPE_TOP_4;
            }
        }
        for (int i = 0; i < quest_list.m_other_list.Count; i++)
        {
            Quest temp = quest_list.m_other_list[i];
            if (temp.m_recommend_order < order)
            {
                order = temp.m_recommend_order;
                quest = temp;
                type = QUEST_TYPE_TOP_5;
            }
        }
        if (order != int.MaxValue)
        {
            quest_list.m_recommended = quest;
            switch (type)
            {
                case QUEST_TYPE_TOP_1:
                    quest_list.m_army_list.Remove(quest);
                    break;
                case QUEST_TYPE_TOP_2:
                    quest_list.m_economy_list.Remove(quest);
                    break;
                case QUEST_TYPE_TOP_3:
                    quest_list.m_research_list.Remove(quest);
                    break;
                case QUEST_TYPE_TOP_4:
                    quest_list.m_war_list.Remove(quest);
                    break;
                case QUEST_TYPE_TOP_5:
                    quest_list.m_other_list.Remove(quest);
                    break;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// The checks run in this order: not available gives 0, claimed gives 3, on the to-claim list
    /// gives 2, and anything else gives 1. Because the claimed check comes first, a quest that is
    /// both claimed and on the to-claim list reports 3.
    /// </summary>
    private static int CalcStatus(int id)
    {
        if (!IsAvailable(id))
        {
            return 0;
        }

        if (IsClaimed(id))
        {
            return 3;
        }

        if (IsFinish(id))
        {
            return 2;
        }

        return 1;
    }

    /// <summary>
    /// The quest counts as finished while its id is on the to-claim list; here the entry's l field
    /// is compared with the id. A missing or invalid list returns false.
    /// </summary>
    public static bool IsFinish(int quest_id)
    {
        JSONObject topQuestToClaim = UserData.GetTopQuestListToClaim();
        if (JSONObject.IsValid(topQuestToClaim))
        {
            for (int i = 0; i < topQuestToClaim.list_count; i++)
            {
                if (topQuestToClaim[i].l == quest_id)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// An id missing from the config is never available. Otherwise the quest is available once its
    /// prequel is claimed or finished, and a prequel of -1 counts as claimed.
    /// </summary>
    static bool IsAvailable(int quest_id)
    {
        GameBaseData.Quest quest_config = new GameBaseData.Quest();

        if (!GameData.TryGetQuestById(quest_id, ref quest_config))
        {
            return false;
        }
        int pre_quest_id = quest_config.grouping.prequel;
        if (IsClaimed(pre_quest_id) || IsFinish(pre_quest_id))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// This returns false for an id missing from the config, even when that quest has no prequel.
    /// </summary>
    static bool IsClaimedPreQuest(int quest_id)
    {
        GameBaseData.Quest quest_config = new GameBaseData.Quest();
        if (!GameData.TryGetQuestById(quest_id, ref quest_config))
        {
            return false;
        }

        int pre_quest_id = quest_config.grouping.prequel;
        return IsClaimed(pre_quest_id);
    }

    /// <summary>
    /// The claimed ids are rebuilt from svr_quest's top_quest_list only when the table's m_seq_num
    /// exceeds the cached one, so repeated calls between updates are hash lookups. When the table
    /// or the field is missing, the cache is emptied and every id except -1 reads as unclaimed.
    /// </summary>
    public static bool IsClaimed(int id)
    {
        if (id == -1)
        {
            //没有前置的任务可以认为是领取的
            return true;
        }

        DataTable data_table = DataManager.GetTable("svr_quest"); if (data_table != null && data_table.m_data.HasField("top_quest_list"))
        {
            if (m_claimed_quest_seq < data_table.m_seq_num)
            {
                m_claimed_hash.Clear();
                JSONObject temp = data_table.m_data["top_quest_list"];
                for (int i = 0; i < temp.list_count; i++)
                {
                    // Hashtable.Add throws on a key that is already present, so each id may appear
                    // only once in top_quest_list.
                    m_claimed_hash.Add(temp[i].n1, true);
                }
                m_claimed_quest_seq = data_table.m_seq_num;
            }
        }
        else
        {
            m_claimed_hash.Clear();
            return false;
        }

        if (m_claimed_hash.Contains(id))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// An id missing from the config returns a detail with only an empty reward list set, and m_id
    /// is left at its default. When DocmData has no text for the id, the name and descriptions stay
    /// at their defaults.
    /// </summary>
    public static QuestDetail GetQuestDetailById(int quest_id)
    {
        QuestDetail quest_detail = new QuestDetail();
        quest_detail.m_reward_list = new List<Reward>();
        GameBaseData.Quest quest_config = new GameBaseData.Quest();
        if (!GameData.TryGetQuestById(quest_id, ref quest_config))
        {
            return quest_detail;
        }

        quest_detail.m_id = quest_id;
        DocmBaseData.Quest docm_info = new DocmBaseData.Quest();
        if (DocmData.TryGetQuestById(quest_id, ref docm_info))
        {
            quest_detail.m_short_desc = docm_info.short_desc;
            quest_detail.m_desc = docm_info.desc;
            quest_detail.m_name = docm_info.name;
            int char_id = 0;
            // TryParse leaves char_id at 0 when the character field is not a number.
            int.TryParse(docm_info.character, out char_id);
            quest_detail.m_character_id = char_id;
        }

        int relateType = quest_config.target.condition_type;
        quest_detail.m_relate_type = relateType;
        quest_detail.m_relate_id = quest_config.target.condition_id;
        quest_detail.m_icon_name = GetIconName(quest_detail.m_relate_type, quest_detail.m_relate_id);
        quest_detail.m_objective_value = quest_config.target.condition_value;
        // The status comes from CalcStatus, so it is 0 to 3 as set out there.
        quest_detail.m_status = CalcStatus(quest_detail.m_id);
        quest_detail.m_reward_get_type = quest_config.reward.get_type;
        quest_detail.m_reward_list = DataUtil.ParseRewardList(quest_config.reward.reward_list);

        return quest_detail;
    }

    /// <summary>
    /// The config comes from the lord level-up table keyed by level. The level is then used as the
    /// quest id for the text lookup and for CalcStatus.
    /// </summary>
    public static QuestDetail GetLevelUpQuestDetail(int level)
    {
        QuestDetail quest_detail = new QuestDetail();
        quest_detail.m_reward_list = new List<Reward>();
        GameBaseData.Quest quest_config = new GameBaseData.Quest();
        if (!GameData.TryGetLordLevelUpById(level, ref quest_config))
        {
            return quest_detail;
        }

        quest_detail.m_id = level;
        DocmBaseData.Quest docm_info = new DocmBaseData.Quest();
        if (DocmData.TryGetQuestById(level, ref docm_info))
        {
            quest_detail.m_short_desc = docm_info.short_desc;
            quest_detail.m_desc = docm_info.desc;
            quest_detail.m_name = docm_info.name;
            int char_id = 0;
            int.TryParse(docm_info.character, out char_id);
            quest_detail.m_character_id = char_id;
        }

        int relateType = quest_config.target.condition_type;
        quest_detail.m_relate_type = relateType;
        quest_detail.m_relate_id = quest_config.target.condition_id;
        quest_detail.m_icon_name = GetIconName(quest_detail.m_relate_type, quest_detail.m_relate_id);
        quest_detail.m_objective_value = quest_config.target.condition_value;
        quest_detail.m_status = CalcStatus(quest_detail.m_id);
        quest_detail.m_reward_get_type = quest_config.reward.get_type;
        quest_detail.m_reward_list = DataUtil.ParseRewardList(quest_config.reward.reward_list);

        return quest_detail;
    }

    /// <summary>
    /// This builds the detail the same way as GetLevelUpQuestDetail, but takes its config from
    /// TryGetDragpnLevelUpById.
    /// </summary>
    public static QuestDetail GetDragonLevelUpQuestDetail(int level)
    {
        QuestDetail quest_detail = new QuestDetail();
        quest_detail.m_reward_list = new List<Reward>();
        GameBaseData.Quest quest_config = new GameBaseData.Quest();
        if (!GameData.TryGetDragpnLevelUpById(level, ref quest_config))
        {
            return quest_detail;
        }

        quest_detail.m_id = level;
        DocmBaseData.Quest docm_info = new DocmBaseData.Quest();
        if (DocmData.TryGetQuestById(level, ref docm_info))
        {
            quest_detail.m_short_desc = docm_info.short_desc;
            quest_detail.m_desc = docm_info.desc;
            quest_detail.m_name = docm_info.name;
            int char_id = 0;
            int.TryParse(docm_info.character, out char_id);
            quest_detail.m_character_id = char_id;
        }

        int relateType = quest_config.target.condition_type;
        quest_detail.m_relate_type = relateType;
        quest_detail.m_relate_id = quest_config.target.condition_id;
        quest_detail.m_icon_name = GetIconName(quest_detail.m_relate_type, quest_detail.m_relate_id);
        quest_detail.m_objective_value = quest_config.target.condition_value;
        quest_detail.m_status = CalcStatus(quest_detail.m_id);
        quest_detail.m_reward_get_type = quest_config.reward.get_type;
        quest_detail.m_reward_list = DataUtil.ParseRewardList(quest_config.reward.reward_list);

        return quest_detail;
    }
    /// <summary>
    /// The icon name defaults to relate_id as text, which types 2, 3, 5 and 15 keep. Types 0 and 1
    /// take the building's m_icon_id, and type 8 always uses "4". Any other type picks one of three
    /// default names by relate_id % 3, so 7 gives "1". In C# a negative id gives a negative
    /// remainder, so -1 gives "-1".
    /// </summary>
    private static string GetIconName(int relate_type, int relate_id)
    {
        ICON_TYPE icon_type = ICON_TYPE.ICON_MISSING;
        string icon_name = relate_id + string.Empty;
        switch (relate_type)
        {
            case 0:
            case 1:
                icon_type = ICON_TYPE.BUILDING;
                BuildingAttribute attr = BuildingModel.GetBuildingAttribute(relate_id);
                icon_name = attr.m_icon_id;
                break;
            case 2:
                icon_type = ICON_TYPE.RESEARCH;
                break;
            case 3:
                icon_type = ICON_TYPE.RESOURCE;
                break;
            case 5:
                icon_type = ICON_TYPE.TROOP;
                break;
            case 15:
                icon_type = ICON_TYPE.CITY_WALL;
                break;
            case 8:
                icon_type = ICON_TYPE.QUEST_DEFAULT;
                icon_name = 4 + string.Empty;
                break;
            default:
                icon_type = ICON_TYPE.QUEST_DEFAULT;
                icon_name = (relate_id % 3) + string.Empty;
                break;
        }

        return DataUtil.GetIconName(icon_type, icon_name);
    }

    /// <summary>
    /// This returns the short description of the recommended quest when the list from GetQuestList
    /// marks one, and otherwise an empty string.
    /// </summary>
    public static string GetRecommendDesc()
    {
        
        string tip_text = string.Empty;
        QuestList quest_list = GetQuestList();
        if (quest_list.m_has_recommend)
        {
            DocmBaseData.Quest docm_info = new DocmBaseData.Quest();
            if (DocmData.TryGetQuestById(quest_list.m_recommended.m_id, ref docm_info))
            {
                tip_text = docm_info.short_desc;
            }
        }
        return tip_text;
    }

    public static int GetRecommendedBuildingPos()
    {
        int pos = -1;

        return pos;
    }

    #region 限时任务
    /// <summary>
    /// Only the first running quest counts, and its end is begin time plus cost: begin 1000 with
    /// cost 300 gives 1300. When nothing is running, long.MaxValue stands for no end.
    /// </summary>
    public static long GetTimeQuestRunningEndTime(int time_quest_type)
    {
        long end_time = long.MaxValue;

        TimeQuest time_quest = GetTimeQuest(time_quest_type);
        if (time_quest.m_time_quest_list.m_running_list.Count > 0)
        {
            TimeQuestBrief running_quest_detail = time_quest.m_time_quest_list.m_running_list[0];

            end_time = running_quest_detail.m_begin_time + running_quest_detail.m_cost;
        }

        return end_time;
    }

    /// <summary>
    /// The brief is chosen by type, and any other type leaves it null, which returns an initialised
    /// but empty TimeQuest. Nothing is parsed unless the brief has refresh_time. Each quest is
    /// filed into one list by status, and the wait-start list is sorted last.
    /// </summary>
    public static TimeQuest GetTimeQuest(int time_quest_type)
    {
        JSONObject time_quest_data = new JSONObject();
        TimeQuest time_quest = new TimeQuest();
        time_quest.Init();
        if (time_quest_type == TYPE_DAILY_QUEST)
        {
            time_quest_data = UserData.GetDailyQuestBrief();
        }
        else if (time_quest_type == TYPE_ALLIANCE_QUEST)
        {
            time_quest_data = UserData.GetAllianceQuestBrief();
        }
        else if (time_quest_type == TYPE_VIP_QUEST)
        {
            time_quest_data = UserData.GetVipQuestBrief();
        }
        else
        {
            time_quest_data = null;
        }

        if (time_quest_data != null && time_quest_data.HasField("refresh_time"))
        {
            time_quest.m_refresh_time = time_quest_data["refresh_time"].l;

            JSONObject quest_list = time_quest_data["quest_list"];
            if (JSONObject.IsValid(quest_list))
            {
                TimeQuestBrief time_quest_brief = new TimeQuestBrief();
                for (int i = 0; i < quest_list.list_count; i++)
                {
                    JSONObject one_quest = quest_list[i];
                    time_quest_brief.m_idx = i;
                    // The cost, status and level are stored in the JSON as longs and are narrowed
                    // to int here.
                    time_quest_brief.m_cost = (int)one_quest["cost_time"].l;
                    time_quest_brief.m_status = (int)one_quest["status"].l;
                    time_quest_brief.m_level = (int)one_quest["lv"].l;

                    // The reward text comes from GetTimeQuestDetailByIdx, which reads the same
                    // brief again at index i. That index must therefore match this loop's.
                    time_quest_brief.m_reward_str =  GetTimeQuestDetailByIdx(time_quest_type, i).m_reward_str;
                    if (time_quest_type == TYPE_DAILY_QUEST)
                    {
                        DailyQuest daily_quest = new DailyQuest();
                        if (DocmData.TryDailyQuestById(time_quest_brief.m_level, ref daily_quest))
                        {
                            time_quest_brief.m_name = daily_quest.name;
                            time_quest_brief.m_short_desc = daily_quest.short_desc;
                            time_quest_brief.m_desc = daily_quest.desc;
                        }
                        else
                        {
                            // When DocmData has no text for the level, the level number is shown
                            // as the name and both descriptions.
                            string id = time_quest_brief.m_level.ToString();
                            time_quest_brief.m_name = id;
                            time_quest_brief.m_short_desc = id;
                            time_quest_brief.m_desc = id;
                        }
                    }
                    else if (time_quest_type == TYPE_ALLIANCE_QUEST)
                    {
                        AllianceQuest a_quest = new AllianceQuest();
                        if (DocmData.TryAllianceQuestById(time_quest_brief.m_level, ref a_quest))
                        {
                            time_quest_brief.m_name = a_quest.name;
                            time_quest_brief.m_short_desc = a_quest.short_desc;
                            time_quest_brief.m_desc = a_quest.desc;
                        }
                        else
                        {
                            string id = time_quest_brief.m_level.ToString();
                            time_quest_brief.m_name = id;
                            time_quest_brief.m_short_desc = id;
                            time_quest_brief.m_desc = id;
                        }
                    }
                    else if (time_quest_type == TYPE_VIP_QUEST)
                    {
                        VipQuest vip_quest = new VipQuest();
                        if (DocmData.TryGetVipQuestById(time_quest_brief.m_level, ref vip_quest))
                        {
                            time_quest_brief.m_name = vip_quest.name;
                            time_quest_brief.m_short_desc = vip_quest.short_desc;
                            time_quest_brief.m_desc = vip_quest.desc;
                        }
                        else
                        {
                            string id = time_quest_brief.m_level.ToString();

                            time_quest_brief.m_name = id;
                            time_quest_brief.m_short_desc = id;
                            time_quest_brief.m_desc = id;
                        }
                    }
                    // The icon is looked up with level minus one, so level 3 uses index 2.
                    time_quest_brief.m_icon_name = DataUtil.GetIconName(65, time_quest_brief.m_level - 1);
                    time_quest_brief.m_begin_time = one_quest["begin_time"].l;
                    // A status outside these five cases puts the quest in no list.
                    switch (time_quest_brief.m_status)
                    {
                        case (int)TIME_DAILY_QUEST_STATUS.UNKNOW:
                            time_quest_brief.m_is_auto_finish = false;
                            time_quest.m_time_quest_list.m_unknow_list.Add(time_quest_brief);
                            break;
                        case (int)TIME_DAILY_QUEST_STATUS.WAIT_START:
                            time_quest_brief.m_is_auto_finish = false;
                            time_quest.m_time_quest_list.m_waitstart_list.Add(time_quest_brief);
                            break;
                        case (int)TIME_DAILY_QUEST_STATUS.RUNNING:
                            time_quest_brief.m_is_auto_finish = false;
                            time_quest.m_time_quest_list.m_running_list.Add(time_quest_brief);
                            break;
                        case (int)TIME_DAILY_QUEST_STATUS.FINISH:
                            time_quest_brief.m_is_auto_finish = false;
                            time_quest.m_time_quest_list.m_finish_list.Add(time_quest_brief);
                            break;
                        // An auto-finished quest is shown as waiting to start, with
                        // m_is_auto_finish set, so it joins the wait-start list.
                        case (int)TIME_DAILY_QUEST_STATUS.FINISH_AUTO:
                            time_quest_brief.m_status = (int)TIME_DAILY_QUEST_STATUS.WAIT_START;
                            time_quest_brief.m_is_auto_finish = true;
                            time_quest.m_time_quest_list.m_waitstart_list.Add(time_quest_brief);
                            break;
                    }
                }
            }
        }

        if(time_quest.m_time_quest_list.m_waitstart_list.Count > 0)
        {
            time_quest.m_time_quest_list.m_waitstart_list.Sort(SortFunc);
        }

        return time_quest;
    }
    /// <summary>
    /// Comparing b to a on the bool puts true first, so auto-finished quests lead, and ties fall
    /// back to the original index. For example, (idx 0, not auto) and (idx 2, auto) sort as idx 2
    /// first, then idx 0.
    /// </summary>
    public static int SortFunc(TimeQuestBrief a, TimeQuestBrief b)
    {
        if (b.m_is_auto_finish != a.m_is_auto_finish)
        {
            return b.m_is_auto_finish.CompareTo(a.m_is_auto_finish);
        }
        return a.m_idx.CompareTo(b.m_idx);
    }
    /// <summary>
    /// This reads the same brief as GetTimeQuest but needs only quest_list, and idx must be within
    /// that list. An unusable brief gives m_idx -1 and an empty reward list.
    /// </summary>
    public static TimeQuestDetail GetTimeQuestDetailByIdx(int time_quest_type, int idx)
    {
        JSONObject time_quest_data = new JSONObject();
        TimeQuestDetail time_quest_detail = new TimeQuestDetail();
        time_quest_detail.m_is_auto_finish = false;

        if (time_quest_type == TYPE_DAILY_QUEST)
        {
            time_quest_data = UserData.GetDailyQuestBrief();
        }
        else if (time_quest_type == TYPE_ALLIANCE_QUEST)
        {
            time_quest_data = UserData.GetAllianceQuestBrief();
        }
        else if (time_quest_type == TYPE_VIP_QUEST)
        {
            time_quest_data = UserData.GetVipQuestBrief();
        }

        if (time_quest_data != null && time_quest_data.HasField("quest_list"))
        {
            // The quest is picked by its position in quest_list, which is the m_idx that
            // GetTimeQuest records.
            JSONObject one_quest = time_quest_data["quest_list"][idx];

            time_quest_detail.m_idx = idx;
            time_quest_detail.m_cost = (int)one_quest["cost_time"].l;
            time_quest_detail.m_status = (int)one_quest["status"].l;

            time_quest_detail.m_level = (int)one_quest["lv"].l;
            if (time_quest_type == TYPE_DAILY_QUEST)
            {
                DailyQuest daily_quest = new DailyQuest();
                if (DocmData.TryDailyQuestById(time_quest_detail.m_level, ref daily_quest))
                {
                    time_quest_detail.m_name = daily_quest.name;
                    time_quest_detail.m_short_desc = daily_quest.short_desc;
                    time_quest_detail.m_desc = daily_quest.desc;
                }
                else
                {
                    string id = time_quest_detail.m_level.ToString();
                    time_quest_detail.m_name = id;
                    time_quest_detail.m_short_desc = id;
                    time_quest_detail.m_desc = id;
                }
            }
            else if (time_quest_type == TYPE_ALLIANCE_QUEST)
            {
                AllianceQuest a_quest = new AllianceQuest();
                if (DocmData.TryAllianceQuestById(time_quest_detail.m_level, ref a_quest))
                {
                    time_quest_detail.m_name = a_quest.name;
                    time_quest_detail.m_short_desc = a_quest.short_desc;
                    time_quest_detail.m_desc = a_quest.desc;
                }
                else
                {
                    string id = time_quest_detail.m_level.ToString();
                    time_quest_detail.m_name = id;
                    time_quest_detail.m_short_desc = id;
                    time_quest_detail.m_desc = id;
                }
            }
            else if (time_quest_type == TYPE_VIP_QUEST)
            {
                VipQuest vip_quest = new VipQuest();
                if (DocmData.TryGetVipQuestById(time_quest_detail.m_level, ref vip_quest))
                {
                    time_quest_detail.m_name = vip_quest.name;
                    time_quest_detail.m_short_desc = vip_quest.short_desc;
                    time_quest_detail.m_desc = vip_quest.desc;
                }
                else
                {
                    string id = time_quest_detail.m_level.ToString();
                    time_quest_detail.m_name = id;
                    time_quest_detail.m_short_desc = id;
                    time_quest_detail.m_desc = id;
                }
            }
            time_quest_detail.m_icon_name = DataUtil.GetIconName(65, time_quest_detail.m_level - 1);
            time_quest_detail.m_begin_time = one_quest["begin_time"].l;
            // The rewards are parsed from this quest's own reward field, not from the config.
            time_quest_detail.m_reward_list = DataUtil.ParseRewardList(one_quest["reward"]);

            // The first and middle rewards end with "," and every reward after the first starts
            // with a space. So A 1000, B 5 and C 20 give "A * 1,000, B * 5, C * 20". The "n0"
            // format groups thousands and drops decimals.
            for (int i = 0; i < time_quest_detail.m_reward_list.Count; i++)
            {
                Reward temp = time_quest_detail.m_reward_list[i];
                if (i == 0)
                {
                    time_quest_detail.m_reward_str = time_quest_detail.m_reward_str + temp.m_name + " * " + temp.m_num.ToString("n0") + ",";
                }
                else if (i == time_quest_detail.m_reward_list.Count - 1)
                {
                    time_quest_detail.m_reward_str = time_quest_detail.m_reward_str + " " + temp.m_name + " * " + temp.m_num.ToString("n0");
                }
                else
                {
                    time_quest_detail.m_reward_str = time_quest_detail.m_reward_str + " " + temp.m_name + " * " + temp.m_num.ToString("n0") + ",";
                }
            }
        }
        else
        {
            time_quest_detail.m_idx = -1;
            time_quest_detail.m_reward_list = new List<Reward>();
        }

        // The same mapping as in GetTimeQuest keeps a detail and its brief in agreement about
        // status and the auto flag.
        if (time_quest_detail.m_status == (int)TIME_DAILY_QUEST_STATUS.FINISH_AUTO)
        {
            time_quest_detail.m_status = (int)TIME_DAILY_QUEST_STATUS.WAIT_START;
            time_quest_detail.m_is_auto_finish = true;
        }

        return time_quest_detail;
    }

    /// <summary>
    /// For each type, the waiting quests that are not auto-finished are counted only when that type
    /// has no running quest. For example, daily with 2 waiting (1 of them auto) and nothing running
    /// adds 1. Alliance with a running quest adds 0. VIP with 3 waiting and nothing running adds 3,
    /// for a total of 4.
    /// </summary>
    public static int GetCanStartQuestCount()
    {
        int count = 0;

        TimeQuestList d_list = GetTimeQuest(TYPE_DAILY_QUEST).m_time_quest_list;
        TimeQuestList a_list = GetTimeQuest(TYPE_ALLIANCE_QUEST).m_time_quest_list;
        TimeQuestList v_list = GetTimeQuest(TYPE_VIP_QUEST).m_time_quest_list;


        bool is_all_finish = true;

         if (d_list.m_running_list.Count > 0)
         {
             is_all_finish = false;
         }

        if (is_all_finish)
        {
            for (int i = 0; i < d_list.m_waitstart_list.Count; i++)
            {
                TimeQuestBrief brief = d_list.m_waitstart_list[i];
                if (!brief.m_is_auto_finish)
                {
                    count++;
                }
            }
        }

        is_all_finish = true;
        if (a_list.m_running_list.Count > 0)
        {
            is_all_finish = false;
        }


        if (is_all_finish)
        {
            for (int i = 0; i < a_list.m_waitstart_list.Count; i++)
            {
                TimeQuestBrief brief = a_list.m_waitstart_list[i];
                if (!brief.m_is_auto_finish)
                {
                    count++;
                }
            }
        }

        is_all_finish = true;
        if (v_list.m_running_list.Count > 0)
        {
            is_all_finish = false;
        }

        if (is_all_finish)
        {
            for (int i = 0; i < v_list.m_waitstart_list.Count; i++)
            {
                TimeQuestBrief brief = v_list.m_waitstart_list[i];
                if (!brief.m_is_auto_finish)
                {
                    count++;
                }
            }
        }

        return count;
    }
    /// <summary>
    /// This is true when any type has a finished quest, or when the first waiting quest of any type
    /// is auto-finished. Checking only index 0 is enough because SortFunc puts auto-finished quests
    /// first.
    /// </summary>
    public static bool HasCollectQuest()
    {
        bool result = false;

        TimeQuestList d_list = GetTimeQuest(TYPE_DAILY_QUEST).m_time_quest_list;
        TimeQuestList a_list = GetTimeQuest(TYPE_ALLIANCE_QUEST).m_time_quest_list;
        TimeQuestList v_list = GetTimeQuest(TYPE_VIP_QUEST).m_time_quest_list;

        if (d_list.m_finish_list.Count > 0 || a_list.m_finish_list.Count > 0 || v_list.m_finish_list.Count > 0)
        {
            result = true;
        }

        if (d_list.m_waitstart_list.Count > 0)
        {
            TimeQuestBrief temp = d_list.m_waitstart_list[0];
            if (temp.m_is_auto_finish)
            {
                result = true;
            }

        }
        if (a_list.m_waitstart_list.Count > 0)
        {
            TimeQuestBrief temp = a_list.m_waitstart_list[0];
            if (temp.m_is_auto_finish)
            {
                result = true;
            }

        }
        if (v_list.m_waitstart_list.Count > 0)
        {
            TimeQuestBrief temp = v_list.m_waitstart_list[0];
            if (temp.m_is_auto_finish)
            {
                result = true;
            }
        }
        return result;
    }
    /// <summary>
    /// KEY0 is the time-quest type and KEY1 the quest's index in its brief's quest_list.
    /// </summary>
    public static MdNetParam StartTimeQuest(int time_quest_type, int idx)
    {
        MdNetParam md_net_param = new MdNetParam(Const.s_server_url, URL_QUEST_START, 0, false, false, false, false, false);   //0.1版本默认值
        md_net_param.AddParam(KEY0, time_quest_type);
        md_net_param.AddParam(KEY1, idx);

        return md_net_param;
    }
    /// <summary>
    /// 时间任务领取收货
    /// </summary>
    public static MdNetParam CollectTimeQuest(int time_quest_type, int idx)
    {
        // This takes the same keys as StartTimeQuest: type and index.
        MdNetParam md_net_param = new MdNetParam(Const.s_server_url, URL_QUEST_REWARD_COLLECT, 0, false, false, false, false, false);   //0.1版本默认值
        md_net_param.AddParam(KEY0, time_quest_type);
        md_net_param.AddParam(KEY1, idx);

        return md_net_param;
    }
    /// <summary>
    /// KEY1 carries the gems and KEY2 the item id, alongside the type in KEY0.
    /// </summary>
    public static MdNetParam RefreshTimeQuest(int time_quest_type, int gems, int item_id)
    {
        MdNetParam md_net_param = new MdNetParam(Const.s_server_url, URL_REFRESH_TIME_QUEST, 0, false, false, false, false, false);   //0.1版本默认值
        md_net_param.AddParam(KEY0, time_quest_type);
        md_net_param.AddParam(KEY1, gems);
        md_net_param.AddParam(KEY2, item_id);

        return md_net_param;
    }
    #endregion

    /// <summary>
    /// KEY0 is the id of the story quest to claim.
    /// </summary>
    public static MdNetParam TopQuestToClaim(int id)
    {
        MdNetParam md_net_param = new MdNetParam(Const.s_server_url, URL_QUEST_CLAIM, 0, false, false, false, false, false);
        md_net_param.AddParam(KEY0, id);

        return md_net_param;
    }

    public static bool ShowQuestGuide()
    {
        // Any nonzero value of this basic factor turns the guide on.
        if(GameData.GetBasicFactor(32) != 0)
        {
            return true;
        }
        return false;
    }
    public static bool ShowGuideBtn()
    {
        if (GameData.GetBasicFactor(31) != 0)
        {
            return true;
        }
        return false;
    }

    public static bool IsAutoFinishDailyQuest()
    {
        // This is true only when the buff total is exactly 1 and the player's own VIP is active; a
        // total of 2 gives false.
        int item_num = BuffModel.GetTotalBuff(96, true);
        if(item_num == 1 && VipModel.IsSelfVipActive())
        {
            return true;
        }
        return false;
    }

    public static bool IsAutoFinishAllianceQuest()
    {
        // This follows the same rule as IsAutoFinishDailyQuest, but with buff 97.
        int item_num = BuffModel.GetTotalBuff(97, true);
        if (item_num == 1 && VipModel.IsSelfVipActive())
        {
            return true;
        }
        return false;
    }
}

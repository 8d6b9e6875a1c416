/*
 * Turns the active-quest JSON held by UserData into an ActiveQuestInfo with a sorted normal-quest
 * list and a goal list, and builds the server requests that collect their rewards.
 * GetActiveQuestInfo drives the parsing: the normal-quest parser fills the total score through a
 * ref argument and orders its results with CompareQuestItem. HaveQuestNotFinish and
 * GetRewardNotCollectNum re-read and re-parse the whole JSON on every call rather than keeping any
 * cached state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ActiveQuestModel
{
    public ActiveQuestModel() { }

    public static ActiveQuestInfo GetActiveQuestInfo()
    {
        JSONObject json = UserData.GetActiveQuestJson();

        ActiveQuestInfo quest_info = default(ActiveQuestInfo);
        quest_info.m_user_score = (int)json["get_points"].l;
        // The parser resets the ref total to 0 before summing, so m_total_score counts only the
        // scores of NOT_FINISH quests in this parse.
        quest_info.m_normal_list = ParseQuestNormalItemList(json["quest_list"], ref quest_info.m_total_score);
        quest_info.m_goal_list = ParseQuestGoalItemList(json["goal_list"]);
        return quest_info;
    }

    /// <summary>
    /// Orders quests by status group (NOT_COLLECT first, then NOT_FINISH, then the rest) and by
    /// ascending score within the same status. For example, a NOT_FINISH quest worth 5 sorts after
    /// any NOT_COLLECT quest, but before a NOT_FINISH quest worth 8.
    /// </summary>
    static int CompareQuestItem(ActiveQuestNormalItem quest1, ActiveQuestNormalItem quest2)
    {
        if (quest1.m_status == quest2.m_status) {
            if (quest1.m_score < quest2.m_score) {
                return -1;
            }
            else if (quest1.m_score == quest2.m_score) {
                return 0;
            }
            else {
                return 1;
            }
        }
        else if (quest1.m_status == MissionStatus.MISSION_STATUS_NOT_COLLECT) {
            return -1;
        }
        else if (quest2.m_status == MissionStatus.MISSION_STATUS_NOT_COLLECT) {
            return 1;
        }
        else if (quest1.m_status == MissionStatus.MISSION_STATUS_NOT_FINISH) {
            return -1;
        }
        else {
            return 1;
        }
    }

    static List<ActiveQuestNormalItem> ParseQuestNormalItemList(JSONObject data, ref int total_score)
    {
        List<ActiveQuestNormalItem> quest_list = new List<ActiveQuestNormalItem>();
        ActiveQuestNormalItem quest = default(ActiveQuestNormalItem);
        total_score = 0;
        for (int i = 0, size = data.list_count; i < size; i++) {
            // m_idx records the position in the JSON array, so it still points at the source entry
            // after the sort reorders the list.
            quest.m_idx = i;
            quest.m_id = (int)data[i]["id"].l;
            JSONObject mission_mst = null;
            if (mission_mst != null) {
                quest.m_title = mission_mst["name"].str;
                quest.m_status = (int)data[i]["status"].l;
                quest.m_score = (int)data[i]["score"].l;
                quest.m_cur_value = (int)data[i]["cur_value"].l;
                quest.m_target_value = (int)data[i]["target_value"].l;
                quest.m_reward_list = DataUtil.ParseRewardList(data[i]["reward"]);
                if (quest.m_status == MissionStatus.MISSION_STATUS_NOT_FINISH) {
                    total_score += quest.m_score;
                }
                quest_list.Add(quest);
            }
        }
        // Only the normal quests are sorted; the goal list below stays in JSON order.
        quest_list.Sort(CompareQuestItem);
        return quest_list;
    }

    static List<ActiveQuestGoalItem> ParseQuestGoalItemList(JSONObject data)
    {
        List<ActiveQuestGoalItem> goal_list = new List<ActiveQuestGoalItem>();
        ActiveQuestGoalItem goal = default(ActiveQuestGoalItem);
        for (int i = 0, size = data.list_count; i < size; i++) {
            goal.m_id = (int)data[i]["id"].l;
            goal.m_status = (int)data[i]["status"].l;
            goal.m_goal = (int)data[i]["goal"].l;
            goal.m_reward_list = DataUtil.ParseRewardList(data[i]["reward"]);
            goal_list.Add(goal);
        }
        return goal_list;
    }

    /// <summary>
    /// Only builds the request, with the quest id as key0; the caller is responsible for sending
    /// it.
    /// </summary>
    public static MdNetParam RequestActiveQuestCollectItem(int id)
    {
        MdNetParam param = new MdNetParam(Const.s_server_url, "active_quest_collect_item");
        param.AddParam("key0", id);
        return param;
    }

    public static MdNetParam RequestActiveQuestCollectGoal(int id)
    {
        MdNetParam param = new MdNetParam(Const.s_server_url, "active_quest_collect_goal");
        param.AddParam("key0", id);
        return param;
    }

    /// <summary>
    /// Returns true as soon as it finds the first NOT_FINISH quest, and false for an empty list.
    /// </summary>
    public static bool HaveQuestNotFinish()
    {
        ActiveQuestInfo quest_info = GetActiveQuestInfo();
        for (int i = 0; i < quest_info.m_normal_list.Count; i++) {
            if (quest_info.m_normal_list[i].m_status == MissionStatus.MISSION_STATUS_NOT_FINISH) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Counts NOT_COLLECT entries across both lists. For example, two uncollected quests plus one
    /// uncollected goal give 3.
    /// </summary>
    public static int GetRewardNotCollectNum()
    {
        int num = 0;
        ActiveQuestInfo quest_info = GetActiveQuestInfo();
        for (int i = 0; i < quest_info.m_normal_list.Count; i++) {
            if (quest_info.m_normal_list[i].m_status == MissionStatus.MISSION_STATUS_NOT_COLLECT) {
                num++;
            }
        }
        for (int j = 0; j < quest_info.m_goal_list.Count; j++) {
            if (quest_info.m_goal_list[j].m_status == MissionStatus.MISSION_STATUS_NOT_COLLECT) {
                num++;
            }
        }
        return num;
    }
}

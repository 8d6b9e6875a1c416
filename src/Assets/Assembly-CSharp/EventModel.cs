/*
 * Turns the server's event tables held by DataManager into event structs, and builds the network
 * parameters for fetching them. GetEventBriefList is the hub: it rebuilds its list from
 * "svr_event_list" only when the table's sequence number changes. Most queries here read that
 * cached list, so they all see the same objects. CheckEventTipsStatus keeps the previous list
 * between calls to spot events that have just opened; Initialize clears that snapshot. Detail,
 * history and reward-tip reads parse JSON through the private Parse helpers, which fall back to
 * defaults or empty lists on invalid input.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A bracket of ranks or goal points, from m_from to m_to inclusive, and what it pays. It is a
/// class, so GetEventDetail can set m_has_get on the items of a list in place, and GetRankReward
/// hands back the list's own object rather than a copy.
/// </summary>
public class EventReward
{
    public int m_from;
    public int m_to;
    public List<Reward> m_reward_list;
    /// <summary>
    /// GetEventDetail sets this when the player's score has reached m_to; ParseRewardDetail leaves
    /// it false.
    /// </summary>
    public bool m_has_get;
}

/// <summary>
/// One event slot of the event list. It is a struct, so edits to a copy, such as the one
/// CheckEventTipsStatus makes, never reach the cached list.
/// </summary>
public struct EventBrief
{
    public long m_id;
    public int m_event_type;
    public int m_content_type;
    public int m_event_status;
    public string m_name;
    public string m_icon_name;
    public long m_begin_time;
    public long m_end_time;
    public int m_order;
    public bool m_is_send_tips;
    public int m_difficulty;
    /// <summary>
    /// Marks a slot with no live event; GetActiveEventBriefList drops briefs with this id. It is a
    /// static field, not a constant.
    /// </summary>
    public static long INVALID_ID = -1;

};

/// <summary>
/// A reward notice from the user data. Call Init before filling one: a default struct has null
/// lists, and ParseRewardTip adds to m_goal_list.
/// </summary>
public struct EventRewardTipDetail
{
    public long m_id;
    public int m_event_type;
    public int m_reward_type;
    public int m_rank;
    public int m_reached_goal;
    public long m_score;
    public List<int> m_goal_list;
    public List<Reward> m_reward_list;
    public bool m_has_next;
    public long m_mail_id;
    public int m_mail_sender_id;
    public int m_theme_event_type;
    public long m_event_ui;
    public int m_window_option; //0 不弹窗，1 新手引导弹窗，2 只记录不弹窗，3 记录并弹奖励

    /// <summary>
    /// Sets the type fields to -1 and allocates both lists. m_id, m_mail_id, m_event_ui and
    /// m_window_option keep their values, which are zero on a new struct.
    /// </summary>
    public void Init()
    {
        m_event_type = -1;
        m_reward_type = -1;
        m_rank = 0;
        m_reached_goal = 0;
        m_has_next = false;
        m_score = 0;
        m_goal_list = new List<int>();
        m_reward_list = new List<Reward>();
        m_theme_event_type = (int)Const.ThemeEvent.NORMAL;
    }
};

public static class EventModel
{
    // EventBrief.m_event_status of an event that is over (EventStatus.CLOSED)
    public const int STAUS_END = EventStatus.CLOSED;

    // EventBrief.m_event_type of the challenge events
    public enum EventType
    {
        CHALLENGE_TYPE0 = 0,
        CHALLENGE_TYPE1 = 1,
        CHALLENGE_TYPE2 = 2,
    }

    static long last_broadcast_opening_time;
    /// <summary>
    /// The list seen by the last CheckEventTipsStatus call, compared with the current one to find
    /// status changes.
    /// </summary>
    static List<EventBrief> m_last_list_tips = new List<EventBrief>();
    /// <summary>
    /// Set when CheckEventTipsStatus finds an event that has just opened; cleared by Initialize.
    /// </summary>
    static bool m_has_checked = false;

    /// <summary>
    /// Sequence number of the event table the cache was built from. Starting at -1 makes the first
    /// call rebuild, unless the table's own number is also -1.
    /// </summary>
    public static long m_event_brief_seq = -1;
    /// <summary>
    /// The cached brief list. GetEventBriefList returns this object itself, so a caller that
    /// changes it changes what every other query sees until the next rebuild.
    /// </summary>
    static List<EventBrief> m_brief_list = new List<EventBrief>();

    /// <summary>
    /// Order by an event's position in the server list; the ascending sort puts smaller values
    /// first. The order is assigned after parsing, so it replaces any order the server sent.
    /// Example: positions 1, 2 and 3 get 9, 8 and 6, and are listed as 3, 2, 1. The table has 14
    /// entries, and a longer server list makes the lookup throw. Positions 9 to 13 tie at 0, and
    /// List.Sort does not keep their order.
    /// </summary>
    static readonly int[] m_default_orders = new int[]
    {
        10,
        9,
        8,
        6,
        5,
        4,
        3,
        2,
        1,
        0,0,0,0,0
    };

    /// <summary>
    /// Clears the snapshot, so the next CheckEventTipsStatus has nothing to compare with and
    /// reports no opening. Always returns 0.
    /// </summary>
    public static int Initialize()
    {
        m_has_checked = false;
        m_last_list_tips = new List<EventBrief>();
        return 0;
    }

    /// <summary>
    /// Reports an event, matched by event type, that was CLOSED in the previous snapshot and is
    /// STARTED now. The break leaves only the inner loop, so when several match, the last one in
    /// snapshot order wins. With no match it returns a default brief with m_is_send_tips false and
    /// m_id 0 (not INVALID_ID), so callers should test m_is_send_tips.
    /// </summary>
    public static EventBrief CheckEventTipsStatus()
    {
        List<EventBrief> curl = GetEventBriefList();
        EventBrief e;
        e = new EventBrief();
        long curt = TimerManager.GameTime();

        for (int i = 0; i < m_last_list_tips.Count; ++i)
        {
            for (int j = 0; j < curl.Count; ++j)
            {
                if (m_last_list_tips[i].m_event_type == curl[j].m_event_type)
                {
                    if (m_last_list_tips[i].m_event_status == (int)EventStatus.CLOSED &&
                        curl[j].m_event_status == (int)EventStatus.STARTED)
                    {
                        // A previous entry with a zero begin time is skipped once the current
                        // event is more than 30 past its begin time. Example: begin 1000 and now
                        // 1040 gives 1040 > 1030, so no tip; at now 1020 the tip is sent.
                        if (m_last_list_tips[i].m_begin_time==0 &&
                            curt > (curl[j].m_begin_time + 30))  
                        {                            
                            continue;
                        }  
                        // e is a copy, so setting m_is_send_tips here does not mark the cached
                        // brief.
                        e = curl[j];
                        e.m_is_send_tips = true;
                        m_has_checked = true;
                        break;
                    }
                }
            }
        }
        // The snapshot is the same object as the cache. While the table's sequence stays the same,
        // the next call compares the list with itself and finds nothing. When the sequence
        // changes, GetEventBriefList builds a new list, so the old snapshot stays intact for the
        // comparison.
        m_last_list_tips = curl;
        return e;
    }

    /// <summary>
    /// True if any STARTED event ends after the current game time. Placeholders have status -1 and
    /// never count.
    /// </summary>
    public static bool HasGoningEvent()
    {
        long now = TimerManager.GameTime();
        List<EventBrief> list = EventModel.GetEventBriefList();
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].m_event_status == (int)EventStatus.STARTED)
            {
                if (list[i].m_end_time > now)
                {
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Builds one brief per position of "svr_event_list" and caches it by the table's sequence
    /// number; a missing table gives a fresh empty list that is not cached. Each position starts as
    /// a placeholder with INVALID_ID, its position as type and status -1. It is replaced by the
    /// parsed brief only when its end is still ahead.
    /// </summary>
    public static List<EventBrief> GetEventBriefList()
    {
   

        DataTable data = new DataTable();
        data = DataManager.GetTable("svr_event_list");
        if (data == null)
        {
            return new List<EventBrief>();
        }
        // If the sequence is the same as at the last build, the cached list is returned without
        // reparsing.
        if (data.m_seq_num == m_event_brief_seq)
        {
            return m_brief_list;
        }
        m_event_brief_seq = data.m_seq_num;

        // A new list rather than a cleared one, so a snapshot held from the previous build stays
        // untouched. If the data is not valid JSON, the cache becomes this empty list.
        m_brief_list = new List<EventBrief>();
        if (data != null && JSONObject.IsValid(data.m_data))
        {
            JSONObject json = data.m_data;
            for (int i = 0; i < json.list_count; i++)
            {
                EventBrief info = new EventBrief();
                info.m_id = EventBrief.INVALID_ID;
                info.m_event_type = i;
                info.m_event_status = -1;
                info.m_icon_name = DataUtil.GetIconName(IconType.TYPE_EVENT_BRIEF, info.m_event_type);
                info.m_name = GetEventTypeTitle(info.m_event_type);
                JSONObject item = json[i];
                if (JSONObject.IsValid(item))
                {
                    long now = TimerManager.GameTime();
                    JSONObject basic = item["basic"];
                    // An ended event keeps the placeholder, so it stays in the list but has
                    // INVALID_ID and counts as inactive.
                    if (basic["end"].l > now)
                    {
                        info = ParseEventBrief(basic);
                    }
                }
                info.m_order = m_default_orders[i];
                {
                    // Drops every entry of type 0: the placeholder at position 0 and any parsed
                    // event whose type is 0.
                    if(info.m_event_type != 0)
                      m_brief_list.Add(info);
                }
            }
        }
        // Ascending by m_order, so the smallest order comes first.
        m_brief_list.Sort((e_x, e_y) => { return (e_x.m_order.CompareTo(e_y.m_order)); });

        return m_brief_list;
    }

    /// <summary>
    /// top_icon gets the icon of the first sorted entry, placeholder or not, or the generic event
    /// icon when the list is empty. The returned list is new and holds only briefs parsed from the
    /// server.
    /// </summary>
    public static List<EventBrief> GetActiveEventBriefList(ref string top_icon)
    {
        List<EventBrief> list = GetEventBriefList();

        if (list.Count > 0)
        {
            top_icon = list[0].m_icon_name;
        }
        else
        {
            top_icon = DataUtil.GetIconName(IconType.TYPE_EVENT_BRIEF);
        }

        List<EventBrief> active_list = new List<EventBrief>();
        foreach (EventBrief info in list)
        {
            {
                if (info.m_id != EventBrief.INVALID_ID)
                {
                    active_list.Add(info);
                }
            }
        }

        return active_list;
    }

    /// <summary>
    /// Picks the entry with the earliest end time that is still ahead; min_remain_secs holds an
    /// absolute end time, not a remainder. Example: with now 250 and ends 500, 300 and 200, only
    /// 500 and 300 qualify, and 300 wins. If none is ahead the index stays 0, so the first entry is
    /// returned even if it has ended. An empty list gives a default brief.
    /// </summary>
    public static EventBrief GetLastestEventBrief()
    {
        List<EventBrief> list = GetEventBriefList();
        int latest_event_idx = 0;
        long now = TimerManager.GameTime();
        long min_remain_secs = long.MaxValue;
        for (int i = 0; i < list.Count; ++i)
        {
            if (now < list[i].m_end_time && min_remain_secs > list[i].m_end_time)
            {
                latest_event_idx = i;
                min_remain_secs = list[i].m_end_time;
            }
        }

        if (latest_event_idx < list.Count)
        {
            return list[latest_event_idx];
        }
        return new EventBrief();
    }

    /// <summary>
    /// Finds the nearest status change: the time until the end for a STARTED event, or the time
    /// until the begin for a CLOSED one. The smallest positive wait wins. Example: at now 100, A
    /// (started, ends 160) waits 60 and B (closed, begins 130) waits 30, so B is returned. With no
    /// future change it returns a default brief with m_id 0.
    /// </summary>
    public static EventBrief GetLastestStatusChangeEventBrief()
    {
        List<EventBrief> list = GetEventBriefList();
        EventBrief latest_event = new EventBrief();
        long latest_secs = long.MaxValue;
        long now = TimerManager.GameTime();
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i].m_event_status == (int)EventStatus.STARTED)
            {
                long remain_secs = list[i].m_end_time - now;
                if (remain_secs > 0 && remain_secs < latest_secs)
                {
                    latest_secs = remain_secs;
                    latest_event = list[i];
                }
            }
            if (list[i].m_event_status == (int)EventStatus.CLOSED)
            {
                long remain_secs = list[i].m_begin_time - now;
                if (remain_secs > 0 && remain_secs < latest_secs)
                {
                    latest_secs = remain_secs;
                    latest_event = list[i];
                }
            }
        }
        return latest_event;
    }

    /// <summary>
    /// Counts CLOSED entries in the cached list. Placeholders have status -1 and are not counted.
    /// </summary>
    public static int GetNewActiveCount()
    {
        long now = TimerManager.GameTime();
        int count = 0;
        EventBrief info = new EventBrief();
        List<EventBrief> list = GetEventBriefList();
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i].m_event_status == (int)EventStatus.CLOSED)
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Reads one event from "svr_event_list" by the field named after event_type, not by position
    /// as GetEventBriefList does. If that field is absent, only m_basic.m_id is set (to INVALID_ID)
    /// and every list stays null, so callers must check m_id before using the lists.
    /// </summary>
    public static EventDetail GetEventDetail(int event_type)
    {
        EventDetail detail = new EventDetail();
        DataTable data = new DataTable();
        data = DataManager.GetTable("svr_event_list");
        detail.m_basic.m_id = EventBrief.INVALID_ID;
        if (data != null && JSONObject.IsValid(data.m_data))
        {
            JSONObject json = data.m_data;
            if (json.HasField(event_type.ToString()))
            {
                JSONObject item = json[event_type.ToString()];
                long now = TimerManager.GameTime();
                detail.m_basic = ParseEventBrief(item["basic"]);
                // The requested type overrides the parsed one, so m_event_type matches the
                // argument even when basic is missing.
                detail.m_basic.m_event_type = event_type;

                // ParseEventBrief sets the icon only for a valid basic; otherwise the icon is null
                // and is taken from the type here.
                if (string.IsNullOrEmpty(detail.m_basic.m_icon_name))
                {
                    detail.m_basic.m_icon_name = DataUtil.GetIconName(IconType.TYPE_EVENT_BRIEF, event_type);
                }
                if (JSONObject.IsValid(item))
                {
                    detail.m_result = ParseSelfResult(item["result"]["self_result"]);
                    detail.m_score_rule = ParseScoreRule(item["calc_score"]["score_type_list"]); 
                    detail.m_goal_reward = ParseRewardDetail(item["reward"]["goal_reward"]);
                    detail.m_max_goal_point = 0;
                    // m_max_goal_point ends as the largest m_to, and each bracket whose m_to the
                    // score has reached is marked. Example: with tops 100, 300 and 600 and a score
                    // of 350, the first two get m_has_get and the max is 600.
                    for (int i = 0; i < detail.m_goal_reward.Count; i++)
                    {
                        if (detail.m_max_goal_point < detail.m_goal_reward[i].m_to)
                        {
                            detail.m_max_goal_point = detail.m_goal_reward[i].m_to;
                        }

                        if (detail.m_goal_reward[i].m_to <= detail.m_result.m_score)
                        {
                            detail.m_goal_reward[i].m_has_get = true;
                        }
                    }
                    detail.m_rank_reward = ParseRewardDetail(item["reward"]["rank_reward"]);
                    detail.m_al_member = ParseMemberInfo(item["result"]["self_alliance_member"]);
                }
            }
        }
        return detail;
    }

    //obtain needed historyDetails
    //Get svr_event_history_list
   //Parse select	detail by event_type
    public static List<HistoryDetail> GetHistoryDetail(int event_type)
    {
        // Each array element under the type's field is one past run. Every rank result is paired
        // with its reward at the same index, so m_result and m_even_reward always have the same
        // length. A missing table gives an empty list; a missing type logs an error and also gives
        // an empty list.
        List<HistoryDetail> historyDetails = new List<HistoryDetail>();
        DataTable history_data = new DataTable();
        history_data = DataManager.GetTable("svr_event_history_list");

        if (history_data != null && JSONObject.IsValid(history_data.m_data))
        {
            JSONObject detail = history_data.m_data[event_type.ToString()];
            if (JSONObject.IsValid(detail))
            {
                for (int i = 0; i < detail.list_count; i++)
                {
                    HistoryDetail oneHistory = new HistoryDetail();
                    oneHistory.m_result = new List<SelfResult>();
                    oneHistory.m_even_reward = new List<EventReward>();
                    oneHistory.m_event_type = -1;

                    JSONObject base_History = detail[i]["basic"];
                    oneHistory.m_event_type = base_History["event_type"].n1;
                    oneHistory.m_content_type = base_History["type"].n1;
                    oneHistory.m_start_time = base_History["begin"].l;
                    oneHistory.m_end_time = base_History["end"].l;
                    
                    // The start and end strings come from DateTime.ToString, so their format
                    // follows the current culture.
                    System.DateTime dateTime = Util.UnixTimeToDateTime(oneHistory.m_start_time);
                    oneHistory.m_start_str = dateTime.ToString();
                    oneHistory.m_end_str = Util.UnixTimeToDateTime(oneHistory.m_end_time).ToString();

                    //Parse rank rewards
                    JSONObject rank_list = detail[i]["reward"]["rank_reward"];
                    // Stays empty when the rank rewards are missing, so every result then gets an
                    // empty reward from GetRankReward.
                    List<EventReward> rank_rewards = new List<EventReward>();
                    if (JSONObject.IsValid(rank_list))
                    {
                        rank_rewards = ParseRewardDetail(rank_list);
                    }
                    
                    JSONObject result_rank = detail[i]["result"]["rank_result"];
                    //Parse RankResult
                    if (JSONObject.IsValid(result_rank))
                    {
                        for (int j = 0; j < result_rank.list_count; j++)
                        {
                            SelfResult resultPerson = ParseSelfResult(result_rank[j]);
                            oneHistory.m_result.Add(resultPerson);

                            EventReward even_reward = GetRankReward(rank_rewards, resultPerson.m_rank);
                            oneHistory.m_even_reward.Add(even_reward);
                        }
                    }
                    historyDetails.Add(oneHistory);
                }
                
            }
            else
            {
                Debuger.LogError(event_type + " history not exist.");
            }
        }

        return historyDetails;
    }

    //Get one rank Reward of a bound
    public static EventReward GetRankReward(List<EventReward> reward_list,int rank)
    {
        // Returns the list's own object for the first bracket with from <= rank <= to. Example:
        // with brackets 1-1 and 2-5, rank 3 gives the second. No match, such as rank 0 or a rank
        // past the last bracket, gives a new reward with an empty list and from and to of 0.
        EventReward even_reward = new EventReward();
        even_reward.m_reward_list = new List<Reward>();
        for (int i = 0; i < reward_list.Count; i++)
        {
            EventReward bound_reward = reward_list[i];
            if (rank >= bound_reward.m_from && rank <= bound_reward.m_to)
            {
                return bound_reward;
            }
        }
        return even_reward;
    }

    //check whether all goal egde rewards have been taken
    public static bool HasGetAllGoalRewards(List<EventReward> reward_list)
    {
        // True only when every bracket has m_has_get; an empty list gives true.
        EventReward even_reward = new EventReward();
        for (int i = 0; i < reward_list.Count; i++)
        {
            even_reward = reward_list[i];
            if (!even_reward.m_has_get)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// An invalid basic gives a brief with only INVALID_ID set, and its name and icon stay null.
    /// Otherwise every field comes from the JSON, with the name taken from the type's title and the
    /// icon from the type.
    /// </summary>
    private static EventBrief ParseEventBrief(JSONObject basic)
    {
        EventBrief info = new EventBrief();
        info.m_id = EventBrief.INVALID_ID;
        if (JSONObject.IsValid(basic))
        {
            info.m_id = basic["id"].l;
            info.m_event_type = (int)basic["event_type"].l;
            info.m_content_type = (int)basic["type"].l;
            info.m_name = GetEventTypeTitle(info.m_event_type);
            info.m_event_status = (int)basic["status"].l;
            info.m_begin_time = basic["begin"].l;
            info.m_end_time = basic["end"].l;
            info.m_order = basic["order"].n1;
            info.m_difficulty = basic["difficulty"].n1;

            info.m_icon_name = DataUtil.GetIconName(IconType.TYPE_EVENT_BRIEF, info.m_event_type);
        }

        return info;
    }

    /// <summary>
    /// Each entry is an array: the first item is the deed type, and an optional second item scales
    /// the points by that number over 10000. If the type is not in the data tables, the name falls
    /// back to the type's number and the points to 1. Example: 5 points with factor 15000 gives 5 *
    /// 15000 / 10000 = 7.5. A factor of 0 or less, or no factor, keeps the base points.
    /// </summary>
    private static List<EventScoreRule> ParseScoreRule(JSONObject data)
    {
        List<EventScoreRule> rule_list = new List<EventScoreRule>();

        if (JSONObject.IsValid(data))
        {
            for (int i = 0; i < data.list_count; i++)
            {
                {

                    EventScoreRule info = new EventScoreRule();
                    info.m_type = (int)data[i][0].l;
                    DocmBaseData.Event docm_data = new DocmBaseData.Event();
                    if (!DocmData.TryEventById((int)data[i][0].l, ref docm_data))
                    {
                        docm_data.name = data[i][0].l.ToString();
                    }
                    info.m_desc = docm_data.name;

                    GameBaseData.Event game_data = new GameBaseData.Event();
                    if (!GameData.TryGetEventById((int)data[i][0].l, ref game_data))
                    {
                        game_data.point = 1;
                    }
                    info.m_score = game_data.point;
                    if (data[i].list_count >= 2 && (int)data[i][1].l > 0)
                    { info.m_score = info.m_score * (int)data[i][1].l / 10000.0f; }
                    rule_list.Add(info);
                }
            }
        }

        return rule_list;
    }

    /// <summary>
    /// Keeps the server's bracket order; m_has_get starts false.
    /// </summary>
    private static List<EventReward> ParseRewardDetail(JSONObject reward_list)
    {
        List<EventReward> list = new List<EventReward>();
        if (JSONObject.IsValid(reward_list))
        {
            for (int i = 0; i < reward_list.list_count; i++)
            {
                JSONObject item = reward_list[i];
                EventReward detail = new EventReward();
                int from = item["from"].n1;
                int to = item["to"].n1;
                detail.m_reward_list = DataUtil.ParseRewardList(item["reward"]);
                detail.m_from = from;
                detail.m_to = to;
                list.Add(detail);
            }
        }
        return list;
    }

    /// <summary>
    /// Skips members with a score of 0. Sorts the rest by score, highest first, then by name
    /// ascending with string.CompareTo, which compares by the current culture.
    /// </summary>
    private static List<AlMemberInfo> ParseMemberInfo(JSONObject member_list)
    {
        List<AlMemberInfo> info_list = new List<AlMemberInfo>();
        if (JSONObject.IsValid(member_list))
        {
            for (int i = 0; i < member_list.list_count; i++)
            {
                JSONObject member = member_list[i];
                AlMemberInfo info = new AlMemberInfo();
                info.m_id = member["uid"].l;
                info.m_score = member["score"].l;
                info.m_name = member["name"].str;
                info.m_pos = member["alpos"].n1;
                info.m_exist = (member["exist"].n1 == 1);
                
                if(info.m_score != 0)
                {
                    info_list.Add(info);
                }
            }

            info_list.Sort((x, y) => 
                {
                    if (x.m_score != y.m_score)
                    {
                        return (y.m_score.CompareTo(x.m_score));
                    }
                    else
                    {
                        return (x.m_name.CompareTo(y.m_name));
                    }
                });
        }
        return info_list;
    }

    /// <summary>
    /// Reads the result without checking that it is valid. The world name falls back to the server
    /// id as text when DocmData has no such world.
    /// </summary>
    private static SelfResult ParseSelfResult(JSONObject result)
    {
        SelfResult self_result = new SelfResult();
        {
            JSONObject member = result;
            self_result.m_id = (int)member["id"].l;
            self_result.m_name = member["name"].str;
            self_result.m_score = member["score"].l;
            self_result.m_rank = (int)member["rank"].l;
            self_result.m_sid = (int)member["sid"].l;
            self_result.m_al_short_name = member["al_short_name"].str;
            
            DocmBaseData.World world_data = new DocmBaseData.World();
            if (!DocmData.TryGetWorldById(self_result.m_sid, ref world_data))
            {
                world_data.svr_name = self_result.m_sid.ToString();
            }
            self_result.m_world_name = world_data.svr_name;
        }
        return self_result;
    }

    public static int GetIntervalTime()
    {
        return Const.REQUEST_EVENT_UPDATE_INTERVAL;
    }

    /// <summary>
    /// Looks up the name in the cached brief list. A type not in that list gives an empty string;
    /// type 0 is never in it, because the list drops it.
    /// </summary>
    public static string GetEventName(int event_type)
    {
        string name = string.Empty;
        List<EventBrief> list = EventModel.GetEventBriefList();
        for (int i = 0; i < list.Count; ++i)
        {
            EventBrief info = list[i];
            if (info.m_event_type == event_type)
            {
                name = list[i].m_name;
                break;
            }
        }
        return name;
    }

    /// <summary>
    /// Only the three challenge types have a title; any other type gives an empty string.
    /// </summary>
    public static string GetEventTypeTitle(int event_type)
    {
        string title = string.Empty;
        switch (event_type)
        {
            case (int)EventType.CHALLENGE_TYPE2:
                title = DocmData.GetLabel(14063);
                break;
            case (int)EventType.CHALLENGE_TYPE1:
                title = DocmData.GetLabel(14005);
                break;
            case (int)EventType.CHALLENGE_TYPE0:
                title = DocmData.GetLabel(14096);
                break;
        }
        return title;
    }

    /// <summary>
    /// One tip per element of the user data's tip array, in array order; an invalid or empty array
    /// gives an empty list.
    /// </summary>
    public static List<EventRewardTipDetail> GetEventRewardTipList()
    {
        List<EventRewardTipDetail> detail_list = new List<EventRewardTipDetail>();
        
        JSONObject json = UserData.GetEventRewardTipsJson();
        if (JSONObject.IsValid(json) && json.list_count > 0)
        {
            for (int i = 0, max = json.list_count; i < max; i++)
            {
                detail_list.Add(ParseRewardTip(json[i]));
            }
        }

        return detail_list;
    }

    /// <summary>
    /// Init runs first so the lists exist and unset types stay -1. The one "num" value fills both
    /// m_rank and m_reached_goal. Theme tasks are flagged as theme events, and only they read
    /// event_ui. The mail id and sender stay 0 when there is no mail field.
    /// </summary>
    private static EventRewardTipDetail ParseRewardTip(JSONObject tip_json)
    {
        EventRewardTipDetail detail = new EventRewardTipDetail();
        detail.Init();
        if (JSONObject.IsValid(tip_json))
        {
            detail.m_id = tip_json["event_id"].l;
            detail.m_event_type = (int)tip_json["event_type"].l;
            detail.m_reward_type = (int)tip_json["reward_type"].l;
            detail.m_rank = (int)tip_json["num"].l;
            detail.m_reached_goal = detail.m_rank;
            detail.m_score = tip_json["score_get"].l;
            if(detail.m_event_type == (int)Const.EventListType.THEME_TASK_1 || detail.m_event_type == (int)Const.EventListType.THEME_TASK_2)
            {
                detail.m_theme_event_type = (int)Const.ThemeEvent.THEME_EVENT;
            }
            detail.m_window_option = tip_json["window_option"].n1; //0 do not pop; 1 pop wow guide; 2 notRemind; 3 notRemind + pop
            if(detail.m_theme_event_type == (int)Const.ThemeEvent.THEME_EVENT)
            {
                detail.m_event_ui = tip_json["event_ui"].l;
            }
            JSONObject goal_list_json = tip_json["score_list"];
            for (int i = 0, max = goal_list_json.list_count; i < max; i++)
            {
                detail.m_goal_list.Add((int)goal_list_json[i].l);
            }

            detail.m_reward_list = DataUtil.ParseRewardList(tip_json["reward"]);

            if (tip_json.HasField("mail"))
            {
                detail.m_mail_id = tip_json["mail"]["id"].l;
                detail.m_mail_sender_id = tip_json["mail"]["suid"].n1;
            }
        }

        return detail;
    }

    /// <summary>
    /// Same as CanPopEventRewardTip, plus the requirement that the current scene is one of the two
    /// main city scenes.
    /// </summary>
    public static bool CanPopEventRewardTipInOption()
    {
        return  (SceneManager.GetCurSceneType() == (uint)Const.SceneType.SCENE_TYPE_MAIN_CITY
                || SceneManager.GetCurSceneType() == (uint)Const.SceneType.SCENE_TYPE_WOW_MAIN_CITY   ) //in main city
                && (MdUtil.CanPopWindow() && BroadcastModel.broatcast_open == false)//no window poped
                && BroadcastModel.broatcast_receive == true;//event pop list is not empty
    }

    public static bool CanPopEventRewardTip()
    {
        return MdUtil.CanPopWindow() && BroadcastModel.broatcast_open == false//no window poped
                && BroadcastModel.broatcast_receive == true;//event pop list is not empty
    }

    //Request svr_all_event_list
    public static MdNetParam RequestAllEventInfo()
    {
        // This request carries the user's event info as key0. The per-type requests below send the
        // type as key0 and that info as key1, so the keys hold different values in the two kinds
        // of request.
        string score_list = UserData.GetEventInfo();
        MdNetParam param = new MdNetParam(
                Const.s_server_url,
                "all_event_get",
                10);
        param.AddParam("key0", score_list);

        return param;
    }




    //Request select svr_event_history_list
    public static MdNetParam RequestEventHistory(int type)
    {
        string score_list = UserData.GetEventInfo();

        MdNetParam param = new MdNetParam(
               Const.s_server_url,
               "event_history_info_get",
               10);
        param.AddParam("key0", type);
        param.AddParam("key1", score_list);
        return param;
    }

    //request  svr_event_list
    public static MdNetParam RequestEventInfo(int type)
    {
        string score_list = UserData.GetEventInfo();
        MdNetParam param = new MdNetParam(
               Const.s_server_url,
               "event_info_get",
               10);
        param.AddParam("key0", type);
        param.AddParam("key1", score_list);

        return param;
    }
}

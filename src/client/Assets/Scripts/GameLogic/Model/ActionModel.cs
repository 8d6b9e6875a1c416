/*
 * Keeps the player's timed actions from four server tables (self, other, own alliance, other
 * alliance) as cached ActionDetail lists and answers queries over them. Every read goes through
 * GetActionDetailListByRelation, which first calls CheckAndUpdate. When a table's sequence number
 * has grown, CheckAndUpdate rebuilds the list through ParseActionDetailList and ParseActionDetail;
 * otherwise UpdateFakeActionStatus moves expired entries to a locally guessed status.
 * CheckActionChanged compares a fresh list with the snapshot in s_last_action_detail and
 * broadcasts messages for new or changed actions. The remaining methods derive labels, icons,
 * button kinds and MdNetParam requests (speed-up, cancel, recall) from the cached entries, and
 * Clear resets all of the shared static state.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using static DocmBaseData;
using System.Collections;

/// <summary>
/// All state and members are static, so every caller shares one cache per relation and one
/// change-detection snapshot.
/// </summary>
public class ActionModel
{
    // the action types and statuses of the server (ACTION_TYPE, ACTION_STATUS.MARCH)
    public const int ACTION_TYPE_OCCUPY_FIXED = (int)ACTION_TYPE.OCCUPY;
    public const int ACTION_TYPE_OCCUPY_FIXED_AGENCY = (int)ACTION_TYPE.CAMP;
    public const int ACTION_STATUS_ARRIVED = ACTION_STATUS.MARCH.CAMPING;
    public const int EVENT_TYPE_TROOP = (int)ACTION_TYPE.TROOP_TRAIN;
    public const int EVENT_ID_NORMAL = 0;

    public class ActionType
    {
        public const int THRONE_RECALLING = 27;
        public const int THRONE_DRAGON_RECALLING = 28;
    }

    public enum RallyWarSide
    {
        ATTACKER = 0,
    }

    // ids of ICON_TYPE.ICON_MISSING
    public enum IconID
    {
        FreeSpeedUp = 1,
    }

    /// <summary>
    /// Each list holds the last parsed result for one relation. GetActionDetailListByRelation hands
    /// out the list object itself, so writes by callers or by UpdateActionDetail change the cache
    /// directly. Clear and UpdateFakeActionStatus assign new list objects, so a reference obtained
    /// earlier keeps its old contents.
    /// </summary>
    private static List<ActionDetail> m_self_list = new List<ActionDetail>();
    private static List<ActionDetail> m_other_list = new List<ActionDetail>();
    private static List<ActionDetail> m_self_alliance_list = new List<ActionDetail>();
    private static List<ActionDetail> m_other_alliance_list = new List<ActionDetail>();

    /// <summary>
    /// Holds the actions seen by the previous CheckActionChanged call, keyed by action id.
    /// CheckNewAction uses it to tell which actions are new, and the change loop uses it to tell
    /// which actions vanished or changed.
    /// </summary>
    private static Dictionary<long, ActionDetail> s_last_action_detail = new Dictionary<long, ActionDetail>();

    /// <summary>
    /// Added to the client sequence in GetClientActionId and incremented on each call, so repeated
    /// calls before the sequence advances still give distinct ids. ResetClientActionId steps it
    /// back by one, and Clear sets it to zero.
    /// </summary>
    private static long m_client_action_offset = 0;

    /// <summary>
    /// Returned unchanged by GetBuildActionJsonStr. Its "basic" array has 19 entries, so if it is
    /// passed to ParseActionDetail, the count test there fills the server and kingdom ids from the
    /// player's own kingdom.
    /// </summary>
    private static string m_build_action_json_str = "{\"action_id\":{\"basic\":[6120328396838,1425,0,0,0,0,0,1483349467,60,1483349527,1,0,0,0,0,0,0,2,1],\"can_recall\":0,\"map\":[1,1],\"name_info\":{\"source\":[\"Lord_13L\",\"\",\"\",\"\"],\"target\":[\"\",\"\",\"\",\"\"]},\"param\":{\"id\":14,\"pos\":20008,\"target_lv\":1},\"seq\":9999999}}";
    /// <summary>
    /// A relation's table is parsed again only when its m_seq_num is greater than the value stored
    /// here. Setting one of these to 0, as Clear does, forces that table to be parsed on its next
    /// read.
    /// </summary>
    public static long m_last_seq_self = 0;
    public static long m_last_seq_other = 0;
    public static long m_last_seq_self_alliance = 0;
    public static long m_last_seq_other_alliance = 0;

    /// <summary>
    /// Assigns new empty lists and zeroes every stored sequence, so the next read of each relation
    /// parses its server table again whatever that table's sequence is.
    /// </summary>
    public static void Clear()
    {
        m_self_list = new List<ActionDetail>();
        m_other_list = new List<ActionDetail>();
        m_self_alliance_list = new List<ActionDetail>();
        m_other_alliance_list = new List<ActionDetail>();

        s_last_action_detail.Clear();

        m_last_seq_self = 0;
        m_last_seq_other = 0;
        m_last_seq_self_alliance = 0;
        m_last_seq_other_alliance = 0;

        m_client_action_offset = 0;
    }

    /// <summary>
    /// Builds an id from the user id shifted into the high 32 bits plus a base, the client sequence
    /// and the local offset. Example: user_id 5, client_seq 7, offset 0 gives 4000000000 +
    /// 21474836480 + 7 = 25474836487. A second call before the sequence moves gives 25474836488.
    /// </summary>
    public static long GetClientActionId()
    {
        long client_seq = UserData.GetClientSeq();
        long user_id = UserData.GetUserId();
        long new_id = 4000000000 + (user_id << 32) + client_seq + m_client_action_offset;
        m_client_action_offset++;
        return new_id;
    }

    public static void ResetClientActionId(NetParam param)
    {
        // Reverses one increment of GetClientActionId, so the next call returns the same id again
        // as long as the client sequence has not changed.
        m_client_action_offset--;
    }

    public static string GetBuildActionJsonStr()
    {
        return m_build_action_json_str;
    }

	/// <summary>
	/// Must be given the complete current action list. Any previously seen action that is missing
	/// from it counts as changed. Actions are deduplicated by id, with the first occurrence kept.
	/// New ones raise a category bubble, and old ones are checked for changes that require map
	/// refreshes or tips. Only at the end does the deduplicated dictionary become the new snapshot.
	/// </summary>
	public static void CheckActionChanged(List<ActionDetail> action_list)
	{
        bool need_fetch_map = false;
        bool need_show_tip = false;
        int new_action_status = 0;

        Dictionary<long, ActionDetail> act_dict = new Dictionary<long, ActionDetail>();

        for (int i = 0; i < action_list.Count; i++)
        {
            // A repeated id is skipped entirely, so a later copy of that action is neither flagged
            // as new nor stored in the snapshot.
            if (!act_dict.ContainsKey(action_list[i].m_action_id))
            {
                act_dict.Add(action_list[i].m_action_id, action_list[i]);
                // CheckNewAction compares against the previous snapshot and ORs one bit per
                // qualifying category into new_action_status.
                CheckNewAction(action_list[i], ref new_action_status);
            }
        }
        if (new_action_status != 0)
        {
            //bubble
            int cateory = 1;
            // Picks the first j from 1 to 3 for which MainModel.IsStatusFit accepts the bit
            // EnumToBit(j), whose values are 1, 2 and 4. If none is accepted, the default category
            // of 1 is sent.
            for (int j = 1; j < 4; j++)
            {
                if (MainModel.IsStatusFit(new_action_status, EnumToBit(j)))
                {
                    cateory = j;
                    break;
                }
            }
            // The key is spelled "cateory", and listeners of this message read the value under
            // that exact key.
            Hashtable hb = new Hashtable();
            hb.Add("cateory", cateory);
            MsgManager.Broadcast(MsgHelper.Action("Main", "action_click_task"), hb);
        }

        // The loop walks the previous snapshot, so actions that appeared only in this round never
        // reach the status check. Actions that disappeared always count as changed.
        foreach (var item in s_last_action_detail)
        {
            ActionDetail old_task = item.Value;
            CheckCastleUpgradeFinish(old_task, act_dict);
            // Returns true when the action is gone or when its status, end time, troop count or
            // help availability differs from the previous snapshot.
            if (CheckActionStatusChange(old_task, act_dict))
            {
                // March actions affect two tiles, so both the source and target cities are
                // refreshed and one map fetch is requested after the loop.
                if (IsMarchType(old_task.m_action_type))
                {
                    MapModel.Fresh(old_task.m_source_city_id);
                    MapModel.Fresh(old_task.m_target_city_id);
                    need_fetch_map = true;
                }

                // ParseActionDetail gives type 11 an ActionParamItem, which is why this cast
                // holds. For buff 45 the tile refreshed is the current city coordinate, not the
                // action's own cities.
                if (old_task.m_action_type == 11)
                {
                    if (((ActionParamItem)old_task.m_param).m_buff_id == 45)
                    {
                        need_fetch_map = true;
                        MapModel.Fresh(CityModel.GetCurrCoord());
                    }
                }
                need_show_tip = true;

                // ParseActionDetail gives type 18 an ActionParamEquip. Its m_game_id is broadcast
                // as the bag id, the same value IsBagEquipSmelting matches against.
                if (old_task.m_action_type == 18)
                {
                    ActionParamEquip param = (ActionParamEquip)(old_task.m_param);
                    Hashtable ht = new Hashtable();
                    ht.Add("equip_bag_id", param.m_game_id);
                    ht.Add("cmd", "");
                    MsgManager.Broadcast("system:equipment_pacakge_changed", ht);
                }
            }
        }

        // Sent at most once per call, however many march actions changed.
        if (need_fetch_map)
        {
            MsgManager.Broadcast("system:action_logic_get_map", new Hashtable());
        }

        if (need_show_tip)
        {
            MsgManager.Broadcast("system:action_action_status_change", new Hashtable());
        }

        // Must run last, because the loops above read the previous snapshot through
        // s_last_action_detail and CheckNewAction.
        s_last_action_detail = act_dict;
	}

    static void CheckCastleUpgradeFinish(ActionDetail old_task, Dictionary<long, ActionDetail> hash)
    {
    }

    /// <summary>
    /// An action counts as new only when all three hold: its id was absent from the previous
    /// snapshot, MainModel targets its category, and the current user started it.
    /// </summary>
    static void CheckNewAction(ActionDetail ad, ref int status)
    {
        if (!s_last_action_detail.ContainsKey(ad.m_action_id) 
            && MainModel.IsTargetCateory(ad.m_action_category) 
            && ad.m_source_user_id == UserData.GetUserId())
        {
            status = status | EnumToBit(ad.m_action_category);
        }
    }

    /// <summary>
    /// Returns 2 to the power of (pow - 1), computed in float and then rounded. For pow 1, 2 and 3
    /// the results are 1, 2 and 4. For pow 0 the result is 0.5, which Mathf.RoundToInt rounds to 0,
    /// so category 0 sets no bit.
    /// </summary>
    static int EnumToBit(int pow)
    {
        return (int)Mathf.RoundToInt(Mathf.Pow(2, pow - 1));
    }

    /// <summary>
    /// With the default relation COUNT, the method searches all relations concatenated from SELF up
    /// to COUNT and returns the first entry whose id matches. When nothing matches, it returns a
    /// fresh ActionDetail carrying INVALID_ACTION_ID, so callers test that id rather than null.
    /// Each call also runs CheckAndUpdate, which may parse tables again.
    /// </summary>
    public static ActionDetail GetActionDetail(long action_id, int action_relation = MainModel.ENUM_ACTION_RELATION.COUNT)
    {
        ActionDetail ad = new ActionDetail();
        ad.m_action_id = ActionDetail.INVALID_ACTION_ID;
        List<ActionDetail> action_list = new List<ActionDetail>();
        if (action_relation == MainModel.ENUM_ACTION_RELATION.COUNT)
        {
            // Walks the relation constants as consecutive integers from SELF up to but not
            // including COUNT.
            for (int i = MainModel.ENUM_ACTION_RELATION.SELF; i < MainModel.ENUM_ACTION_RELATION.COUNT; i++)
            {
                List<ActionDetail> tmp_list = GetActionDetailListByRelation(i);
                action_list.AddRange(tmp_list);
            }
        }
        else
        {
            action_list = GetActionDetailListByRelation(action_relation);
        }
        for (int i = 0; i < action_list.Count; i++)
        {
            if (action_list[i].m_action_id == action_id)
            {
                return action_list[i];
            }
        }

        return ad;
    }

    /// <summary>
    /// The loop has no break, so when several march actions share the tile and status, the match
    /// latest in the concatenated order is returned. When none matches, the result carries
    /// INVALID_ACTION_ID.
    /// </summary>
    public static ActionDetail GetMapTaskDetail(int tile_coord, int action_status)
    {
        ActionDetail ans = new ActionDetail();
        ans.m_action_id = ActionDetail.INVALID_ACTION_ID;
        List<ActionDetail> all = GetAllActionDetail();
        foreach (ActionDetail ad in all)
        {
            if (IsMarchType(ad.m_action_type) && ad.m_target_city_id == tile_coord && ad.m_action_status == action_status)
            {
                ans = ad;
            }
        }
        return ans;
    }

    /// <summary>
    /// Replaces every cached entry with the same id in all relation lists. The change lasts only
    /// until that relation's table sequence advances, because parsing clears and rebuilds the list.
    /// </summary>
    public static void UpdateActionDetail(ActionDetail action)
    {
        for (int i = 0; i < MainModel.ENUM_ACTION_RELATION.COUNT; i++)
        {
            List<ActionDetail> tmp_list = GetActionDetailListByRelation(i);
            for (int j = 0; j < tmp_list.Count; j++)
            {
                if (action.m_action_id == tmp_list[j].m_action_id)
                {
                    tmp_list[j] = action;
                }
            }
        }
    }

    /// <summary>
    /// Returns a new list holding the entries of all relations in relation order. Each relation is
    /// refreshed through CheckAndUpdate before it is copied in.
    /// </summary>
    public static List<ActionDetail> GetAllActionDetail()
    {
        List<ActionDetail> all = new List<ActionDetail>();
        for (int i = MainModel.ENUM_ACTION_RELATION.SELF; i < MainModel.ENUM_ACTION_RELATION.COUNT; i++)
        {
            List<ActionDetail> tmp_list = GetActionDetailListByRelation(i);
            all.AddRange(tmp_list);
        }
        return all;
    }

    /// <summary>
    /// A linear scan of the given list. It returns false for an empty list.
    /// </summary>
    public static bool CheckActionExist(long id, List<ActionDetail> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].m_action_id == id)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The same existence test as the list version, done as a dictionary key lookup.
    /// </summary>
    public static bool CheckActionExist(ActionDetail old_task, Dictionary<long, ActionDetail> hash)
    {
        if (hash.ContainsKey(old_task.m_action_id))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The checks run in order. A missing id returns true, and a different status or end time
    /// returns true. Otherwise types 9 and 40 compare the march troop totals, and all other types
    /// compare CanHelp on the old and new entries. Example: same status and end time, type 9,
    /// m_total_num 500 before and 300 now, gives true.
    /// </summary>
    public static bool CheckActionStatusChange(ActionDetail old_task, Dictionary<long, ActionDetail> hash)
    {
        if (hash.ContainsKey(old_task.m_action_id))
        {
            if (hash[old_task.m_action_id].m_action_status == old_task.m_action_status
                && hash[old_task.m_action_id].m_time_end == old_task.m_time_end)
            {

            }
            else
            {
                return true;
            }
            // These casts rely on ParseActionDetail having parsed types 9 and 40 through
            // ParseParamMarch.
            if (old_task.m_action_type == 9
                || old_task.m_action_type == 40)
            {
                ActionParamMarch old_param = (ActionParamMarch)old_task.m_param;
                ActionParamMarch new_param = (ActionParamMarch)hash[old_task.m_action_id].m_param;
                if (old_param.m_total_num != new_param.m_total_num)
                {
                    return true;
                }
                return false;
            }
            else
            {
                // CanHelp also reads alliance membership and the help list, so a change to either
                // one counts as a change even when the action itself is unchanged.
                if (CanHelp(hash[old_task.m_action_id]) != CanHelp(old_task))
                {
                    return true;
                }
                return false;
            }
        }
        else
        {
            return true;
        }
        return true;
    }

    /// <summary>
    /// Returns true only when a self action carrying buff 45 exists now and its id is absent from
    /// old_list. It is false when no such action exists or when it was already present.
    /// </summary>
    public static bool CheckPeacetimeNew(List<ActionDetail> old_list)
    {
        ActionDetail ad = GetItemActionByBuffId(45);
        if (ad.m_action_id == ActionDetail.INVALID_ACTION_ID)
        {
            return false;
        }
        for (int i = 0; i < old_list.Count; i++)
        {
            if (old_list[i].m_action_id == ad.m_action_id)
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Keeps the cached order of the chosen relation, which after parsing is descending display
    /// order.
    /// </summary>
    public static List<ActionDetail> GetMarchList(int action_relation = MainModel.ENUM_ACTION_RELATION.SELF)
    {
        List<ActionDetail> rt_list = new List<ActionDetail>();
        List<ActionDetail> total_list = GetActionDetailListByRelation(action_relation);
        for (int i = 0, imax = total_list.Count; i < imax; i++)
        {
            ActionDetail ad = total_list[i];
            if (IsMarchType(ad.m_action_type))
            {
                rt_list.Add(ad);
            }
        }
        return rt_list;
    }

    /// <summary>
    /// Same filter as GetMarchList, but the result is sorted by m_time_begin, newest first.
    /// Example: begin times 100, 300 and 200 come out as 300, 200, 100.
    /// </summary>
    public static List<ActionDetail> GetPositiveMarchList(int action_relation = MainModel.ENUM_ACTION_RELATION.OTHER)
    {
        List<ActionDetail> rt_list = new List<ActionDetail>();
        List<ActionDetail> total_list = GetActionDetailListByRelation(action_relation);
        for (int i = 0, imax = total_list.Count; i < imax; i++)
        {
            ActionDetail ad = total_list[i];
            if (IsMarchType(ad.m_action_type))
            {
                rt_list.Add(ad);
            }
        }
        rt_list.Sort((ActionDetail x, ActionDetail y) =>
            {
                return y.m_time_begin.CompareTo(x.m_time_begin);
            });
        return rt_list;
    }

    /// <summary>
    /// Counts the self march actions without building a list.
    /// </summary>
    public static int GetMarchListNum()
    {
        int count = 0;
        List<ActionDetail> total_list = GetActionDetailListByRelation(MainModel.ENUM_ACTION_RELATION.SELF);
        for (int i = 0, imax = total_list.Count; i < imax; i++)
        {
            if (IsMarchType(total_list[i].m_action_type))
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Counts self actions of type 31. GetMaxMarcheNum adds this count to the march limit.
    /// </summary>
    public static int GetTradeListNum()
    {
        int count = 0;
        List<ActionDetail> total_list = GetActionDetailListByRelation(MainModel.ENUM_ACTION_RELATION.SELF);
        for (int i = 0, imax = total_list.Count; i < imax; i++)
        {
            if (total_list[i].m_action_type == 31)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Counts self actions of types 8 and 35. GetMaxMarcheNum adds this count to the march limit.
    /// </summary>
    public static int GetTransportListNum()
    {
        int count = 0;
        List<ActionDetail> total_list = GetActionDetailListByRelation(MainModel.ENUM_ACTION_RELATION.SELF);
        for (int i = 0, imax = total_list.Count; i < imax; i++)
        {
            ActionDetail ad = total_list[i];
            if (ad.m_action_type == 8
                || ad.m_action_type == 35)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Uses IsBuildType, whose type set matches the ParseParamBuild case in ParseActionDetail, so
    /// every returned entry carries an ActionParamBuild.
    /// </summary>
    public static List<ActionDetail> GetBuildList()
    {
        List<ActionDetail> ans = new List<ActionDetail>();
        List<ActionDetail> total_list = GetActionDetailListByRelation(MainModel.ENUM_ACTION_RELATION.SELF);
        for (int i = 0, imax = total_list.Count; i < imax; i++)
        {
            ActionDetail ad = total_list[i];
            if (IsBuildType(ad.m_action_type))
            {
                ans.Add(ad);
            }
        }
        return ans;
    }

    /// <summary>
    /// Searches self actions only. It keeps entries that match both the type and the status.
    /// </summary>
    public static List<ActionDetail> GetActionDetailListByStatus(int type, int status)
    {
        List<ActionDetail> ans = new List<ActionDetail>();
        List<ActionDetail> src = GetActionDetailList(type, MainModel.ENUM_ACTION_RELATION.SELF);
        foreach (ActionDetail item in src)
        {
            if (item.m_action_status == status)
            {
                ans.Add(item);
            }
        }
        return ans;
    }
    /// <summary>
    /// Searches self actions only. It matches m_action_category, the value read from basic index
    /// 18.
    /// </summary>
    public static List<ActionDetail> GetFullActionDetailListByCategory(int action_category)
    {
        List<ActionDetail> src = GetActionDetailListByRelation(MainModel.ENUM_ACTION_RELATION.SELF);
        List<ActionDetail> ans = new List<ActionDetail>();
        foreach (ActionDetail item in src)
        {
            if (item.m_action_category == action_category)
            {
                ans.Add(item);
            }
        }
        return ans;

    }
    /// <summary>
    /// Estimates the load so far as elapsed time multiplied by m_new_load_rate divided by 3600000,
    /// plus the resources and gems already carried, capped at m_load_total_num. Example: elapsed
    /// 1800000, rate 100, carried 50 gives floor(50 + 50) = 100, unless the cap is lower. The
    /// action's m_param must be an ActionParamMarch.
    /// </summary>
    public static int GetCurLoadingRes(ActionDetail ad)
    {
        long ctime = TimerManager.GameTime();
        ActionParamMarch amp = (ActionParamMarch)ad.m_param;
        int total_res = 0;
        for (int i = 0; i < amp.m_resource_list.Count; i++)
        {
            total_res += (int)amp.m_resource_list[i].m_own;
        }
        total_res += amp.m_gem;
        int cur_loading = Mathf.FloorToInt(((long)(ctime - ad.m_time_begin) * amp.m_new_load_rate / 3600000f) + total_res);
        if (cur_loading > ad.m_load_total_num)
        {
            cur_loading = ad.m_load_total_num;
        }
        return cur_loading;
    }
    /// <summary>
    /// Filters the chosen relation by exact action type. An unknown type gives an empty list.
    /// </summary>
    public static List<ActionDetail> GetActionDetailList(int type, int action_relation = MainModel.ENUM_ACTION_RELATION.SELF)
    {
        List<ActionDetail> src = GetActionDetailListByRelation(action_relation);
        List<ActionDetail> ans = new List<ActionDetail>();
        foreach (ActionDetail item in src)
        {
            if (item.m_action_type == type)
            {
                ans.Add(item);
            }
        }
        return ans;
    }

    /// <summary>
    /// Returns the earliest m_time_end among the self actions with the given type and status, or 0
    /// when there are none. Example: end times 500 and 300 give 300.
    /// </summary>
    public static long GetSlotAvailableEndTime(int type, int status)
    {
        List<ActionDetail> src = GetActionDetailListByStatus(type, status);
        long ans = System.Int64.MaxValue;
        foreach (ActionDetail item in src)
        {
            if (item.m_time_end < ans)
            {
                ans = item.m_time_end;
            }
        }
        return ans != System.Int64.MaxValue ? ans : 0;
    }

    /// <summary>
    /// Refreshes the relation first and then returns the cached list object itself, not a copy. An
    /// unrecognised relation returns a new empty list.
    /// </summary>
    public static List<ActionDetail> GetActionDetailListByRelation(int action_relation = MainModel.ENUM_ACTION_RELATION.SELF)
    {
        List<ActionDetail> action_list = new List<ActionDetail>();
        CheckAndUpdate(action_relation);
        switch (action_relation)
        {
            case MainModel.ENUM_ACTION_RELATION.SELF:
                action_list = m_self_list;
                break;
            case MainModel.ENUM_ACTION_RELATION.OTHER:
                action_list = m_other_list;
                break;
            case MainModel.ENUM_ACTION_RELATION.SELF_ALLIANCE:
                action_list = m_self_alliance_list;
                break;
            case MainModel.ENUM_ACTION_RELATION.OTHER_ALLIANCE:
                action_list = m_other_alliance_list;
                break;
        }
        return action_list;
    }

    /// <summary>
    /// Each relation reads its own server table. A missing table, or one whose sequence is not
    /// newer than the stored one, leads to the local status advance instead of a parse. The stored
    /// sequence is updated before parsing, so the same table is parsed only once.
    /// </summary>
    public static void CheckAndUpdate(int action_relation)
    {
        DataTable action_dt = null;
        switch (action_relation)
        {
            case MainModel.ENUM_ACTION_RELATION.SELF:
                action_dt = DataManager.GetTable("svr_action_list");
                if (action_dt != null && action_dt.m_seq_num > m_last_seq_self)
                {
                    m_last_seq_self = action_dt.m_seq_num;
                    ParseActionDetailList(action_dt.m_data, ref m_self_list);
                }
                else
                {
                    m_self_list = UpdateFakeActionStatus(m_self_list);
                }
                break;
            case MainModel.ENUM_ACTION_RELATION.OTHER:
                action_dt = DataManager.GetTable("svr_p_action_list");

                if (action_dt != null && action_dt.m_seq_num > m_last_seq_other)
                {
                    m_last_seq_other = action_dt.m_seq_num;
                    ParseActionDetailList(action_dt.m_data, ref m_other_list);
                }
                else
                {
                    m_other_list = UpdateFakeActionStatus(m_other_list);
                }
                break;
            case MainModel.ENUM_ACTION_RELATION.SELF_ALLIANCE:
                action_dt = DataManager.GetTable("svr_al_action_list");
                if (action_dt != null && action_dt.m_seq_num > m_last_seq_self_alliance)
                {
                    m_last_seq_self_alliance = action_dt.m_seq_num;
                    ParseActionDetailList(action_dt.m_data, ref m_self_alliance_list);
                }
                else
                {
                    m_self_alliance_list = UpdateFakeActionStatus(m_self_alliance_list);
                }
                break;
            case MainModel.ENUM_ACTION_RELATION.OTHER_ALLIANCE:
                action_dt = DataManager.GetTable("svr_al_p_action_list");
                if (action_dt != null && action_dt.m_seq_num > m_last_seq_other_alliance)
                {
                    m_last_seq_other_alliance = action_dt.m_seq_num;
                    ParseActionDetailList(action_dt.m_data, ref m_other_alliance_list);
                }
                else
                {
                    m_other_alliance_list = UpdateFakeActionStatus(m_other_alliance_list);
                }
                break;
        }
    }

    /// <summary>
    /// Stands in for the server until the next table arrives: entries whose end time has passed get
    /// a locally assumed next status. Each call builds a new list, and the cache field is then
    /// reassigned to it. The rules are idempotent for one step. Example: type 9 with status 0
    /// becomes 5 on the first read after its end time, and stays 5 on later reads.
    /// </summary>
    private static List<ActionDetail> UpdateFakeActionStatus(List<ActionDetail> action_list)
    {
        List<ActionDetail> new_list = new List<ActionDetail>();
        long now_time = TimerManager.GameTime();
        for (int i = 0, imax = action_list.Count; i < imax; i++)
        {
            ActionDetail action_detail = action_list[i];
            if (now_time >= action_detail.m_time_end)
            {
                // Status 0 actions of types not listed below keep status 0 even after their end
                // time.
                if (action_detail.m_action_status == 0)
                {
                    switch (action_detail.m_action_type)
                    {
                        case 12:
                        case 24:
                        case 39:
                        case 40:
                        case 43:
                            action_detail.m_action_status = 1;
                            break;
                        case 13:
                            action_detail.m_action_status = 6;
                            break;
                        case 8:
                            action_detail.m_action_status = 7;
                            break;
                        case 35:
                            action_detail.m_action_status = 7;
                            break;
                        case 9:
                        case 17:
                        case 25:
                        case 26:
                        case 41:
                        case 42:
                            action_detail.m_action_status = 5;
                            break;
                        case 22:
                            action_detail.m_action_status = 1;
                            break;
                        case 23:
                            action_detail.m_action_status = 6;
                            break;
                    }
                }
                else if (action_detail.m_action_type == 17)
                {
                    if (action_detail.m_action_status == 5)
                    {
                        action_detail.m_action_status = 13;
                    }
                }
                else if (action_detail.m_action_status == 4
                    || action_detail.m_action_status == 3)
                {
                    action_detail.m_action_status = 100;
                }
            }
            new_list.Add(action_detail);
        }
        return new_list;
    }

    /// <summary>
    /// True only for types 24 and 40 while their status is 1.
    /// </summary>
    public static bool IsRallyWarAttackerFighting(ActionDetail ad)
    {
        return (ad.m_action_type == 24
                || ad.m_action_type == 40)
            && ad.m_action_status == 1;
    }

    /// <summary>
    /// This set equals the march case list in ParseActionDetail, so every type accepted here has an
    /// ActionParamMarch as m_param. GetCurLoadingRes, GetActionDesc and CheckActionStatusChange
    /// rely on that when they cast.
    /// </summary>
    public static bool IsMarchType(int action_type)
    {
        bool is_march_type;
        switch (action_type)
        {
            case 8:
            case 9:
            case 10:
            case 12:
            case 13:
            case 17:
            case 22:
            case 23:
            case 24:
            case 25:
            case 26:
            case 31:
            case 35:
            case 37:
            case 38:
            case 39:
            case 40:
            case 41:
            case 42:
            case 43:
                is_march_type = true;
                break;
            default:
                is_march_type = false;
                break;
        }
        return is_march_type;
    }

    /// <summary>
    /// Matches the types that ParseActionDetail parses with ParseParamBuild, and those that
    /// GetActionIcon maps to icon 0.
    /// </summary>
    public static bool IsBuildType(int action_type)
    {
        bool is_build_type;
        switch (action_type)
        {
            case 1:
            case 2:
            case 20:
                is_build_type = true;
                break;
            default:
                is_build_type = false;
                break;
        }
        return is_build_type;
    }

    /// <summary>
    /// Covers status 1, 5, 6, 7 and 100, which UpdateFakeActionStatus can assign. Status 13, which
    /// it also assigns, is handled by an earlier status branch in GetMarchActionType.
    /// </summary>
    public static bool IsMarchFakeStatus(int status)
    {
        bool is_march_fake_status;
        switch (status)
        {
            case 1:
            case 5:
            case 6:
            case 7:
            case 100:
                is_march_fake_status = true;
                break;
            default:
                is_march_fake_status = false;
                break;
        }
        return is_march_fake_status;
    }

    /// <summary>
    /// Clears the target list in place through ref, so an invalid JSON object leaves the relation
    /// empty rather than stale. Entries whose parsing yields INVALID_ACTION_ID are dropped. The
    /// rest get display orders and are sorted with the highest first. List.Sort is not stable, so
    /// entries with equal orders may come out in any order.
    /// </summary>
    private static void ParseActionDetailList(JSONObject action_json_list, ref List<ActionDetail> action_list)
    {
        action_list.Clear();
        if (JSONObject.IsValid(action_json_list) == false)
        {
            return;
        }
        BetterList<string> key_list = action_json_list.keys;
        int key_count = action_json_list.keys_count;
        for (int i = 0; i < key_count; i++)
        {
            ActionDetail ad = ParseActionDetail(action_json_list[key_list[i]]);
            if (ad.m_action_id != ActionDetail.INVALID_ACTION_ID)
            {
                UpdtActionDisplayOrder(ref ad);
                action_list.Add(ad);
            }
        }

        action_list.Sort((ActionDetail x, ActionDetail y) =>
            {
                return y.m_display_order.CompareTo(x.m_display_order);
            }
        );
    }

    /// <summary>
    /// Adds a per-type bonus to whatever m_display_order the entry already holds: 110 for types 1,
    /// 2 and 20, 100 for 3, 90 for 18, 80 for 23 and 22, 60 for 21, 50 for 4 and 5, 40 for 6, and
    /// 70 otherwise. Types that allow a free speed-up get a further 300 or 200. Example: type 1
    /// with 100 left and a free time of 300 gets 110 + 300 = 410.
    /// </summary>
    private static void UpdtActionDisplayOrder(ref ActionDetail ad)
    {
        long now_time = TimerManager.GameTime();
        int free_time = DataUtil.GetFreeInstantTime();

        //计算活动优先级
        if (ad.m_action_type == 1
             || ad.m_action_type == 2
             || ad.m_action_type == 20)
        {
            ad.m_display_order = ad.m_display_order + 110;
        }
        else if (ad.m_action_type == 3)
        {
            ad.m_display_order = ad.m_display_order + 100;
        }
        else if (ad.m_action_type == 18)
        {
            ad.m_display_order = ad.m_display_order + 90;
        }
        else if (ad.m_action_type == 23 || ad.m_action_type == 22)
        {
            ad.m_display_order = ad.m_display_order + 80;
        }
        else if (ad.m_action_type == 21 || ad.m_action_type == 22)
        {
            ad.m_display_order = ad.m_display_order + 60;
        }
        else if (ad.m_action_type == 4 || ad.m_action_type == 5)
        {
            ad.m_display_order = ad.m_display_order + 50;
        }
        else if (ad.m_action_type == 6)
        {
            ad.m_display_order = ad.m_display_order + 40;
        }
        else
        {
            ad.m_display_order = ad.m_display_order + 70;
        }
        //计算该活动是否可以免费加速
        if (ActionCanFreeSpeedUp(ad.m_action_type))
        {
            // The remaining-time test here is strict (<), while CanFree uses <=, so an action with
            // exactly the free time left gets no 300 bonus.
            if ((ad.m_time_end - now_time) < free_time)
            {
                ad.m_display_order = ad.m_display_order + 300;
            }
            else if (ad.m_total_can_help == 0 && AllianceModel.HasJoin() == true && ad.m_source_alliance_id == 0)
            {
                ad.m_display_order = ad.m_display_order + 200;
            }
        }
    }

    /// <summary>
    /// 该类型的事件是否可以免费加速
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static bool ActionCanFreeSpeedUp(int type)
    {
        // This type set is the same as the first group in GetActionButtonType, which sends those
        // types to GetActionType's free and help checks.
        bool can_free_speed_up;
        switch (type)
        {
            case 1:
            case 2:
            case 3:
            case 18:
            case 20:
            case 36:
                can_free_speed_up = true;
                break;
            default:
                can_free_speed_up = false;
                break;
        }
        return can_free_speed_up;
    }

    /// <summary>
    /// Reads the "basic" array by position. Index 14 is not read, and indexes 19 to 22 are read
    /// only when there are more than 22 entries; otherwise all four server and kingdom ids become
    /// the player's own kingdom id. The "param" object is parsed according to action type. If the
    /// input is invalid, the result keeps INVALID_ACTION_ID, which callers use as the skip signal.
    /// </summary>
    public static ActionDetail ParseActionDetail(JSONObject action_json)
    {
        ActionDetail action_detail = new ActionDetail();
        action_detail.m_action_id = ActionDetail.INVALID_ACTION_ID;

        if (JSONObject.IsValid(action_json) == false)
        {
            return action_detail;
        }

        JSONObject bf = action_json["basic"];
        action_detail.m_action_id = bf[0].l;
        action_detail.m_source_user_id = bf[1].l;
        action_detail.m_source_city_id = (int)bf[2].l;
        action_detail.m_source_crood = CityModel.IdToCoord(action_detail.m_source_city_id);
        action_detail.m_source_alliance_id = (int)bf[3].l;
        action_detail.m_target_user_id = bf[4].l;
        action_detail.m_target_city_id = (int)bf[5].l;
        action_detail.m_target_crood = CityModel.IdToCoord(action_detail.m_target_city_id);
        action_detail.m_target_alliance_id = (int)bf[6].l;
        action_detail.m_time_begin = bf[7].l;
        action_detail.m_time_cost = bf[8].l;
        action_detail.m_time_end = bf[9].l;
        action_detail.m_action_type = (int)bf[10].l;
        action_detail.m_action_status = (int)bf[11].l;
        action_detail.m_total_can_help = (int)bf[12].l;
        action_detail.m_cur_get_help = (int)bf[13].l;
        action_detail.m_main_class = (int)bf[15].l;
        // The request builders send this copy of the type as the second-class argument.
        action_detail.m_second_class = action_detail.m_action_type;
        action_detail.m_source_player_icon_name = DataUtil.GetIconName(ICON_TYPE.PLAYER, (int)bf[16].l);
        action_detail.m_svr_id = (int)bf[17].l;
        action_detail.m_action_category = (int)bf[18].l;
        // Requires at least 23 entries, which is enough for index 22 to exist.
        if (bf.list_count > 22)
        {
            action_detail.m_source_sid = (int)bf[19].l;
            action_detail.m_target_sid = (int)bf[20].l;
            action_detail.m_source_kid = (int)bf[21].l;
            action_detail.m_target_kid = (int)bf[22].l;
        }
        else
        {
            int kid = PlayerModel.GetSelfPlayerDetail().m_kindom_id;
            action_detail.m_source_sid = kid;
            action_detail.m_target_sid = kid;
            action_detail.m_source_kid = kid;
            action_detail.m_target_kid = kid;
        }


        JSONObject name_info = action_json["name_info"];
        action_detail.m_source_user_name = name_info["source"][0].str;
        action_detail.m_source_city_name = name_info["source"][1].str;
        action_detail.m_source_alliance_name = name_info["source"][2].str;
        action_detail.m_source_alliance_nickname = name_info["source"][3].str;
        action_detail.m_target_user_name = name_info["target"][0].str;
        action_detail.m_target_city_name = name_info["target"][1].str;
        action_detail.m_target_alliance_name = name_info["target"][2].str;
        action_detail.m_target_alliance_nickname = name_info["target"][3].str;

        // Raises m_time_cost so that it is never shorter than the scheduled span. Example: begin
        // 100, end 190 and cost 60 give a cost of 90. A longer cost is kept as it is.
        if ((action_detail.m_time_end - action_detail.m_time_begin) > action_detail.m_time_cost)
        {
            action_detail.m_time_cost = action_detail.m_time_end - action_detail.m_time_begin;
        }

        JSONObject param_json = action_json["param"];
        switch (action_detail.m_action_type)
        {
            case 1:
            case 2:
            case 20:
                action_detail.m_param = ParseParamBuild(param_json);
                break;
            case 3:
                action_detail.m_param = ParseParamResearch(param_json);
                break;
            case 11:
                action_detail.m_param = ParseParamItem(param_json);
                break;
            case 6:
            case 19:
                action_detail.m_param = ParseParamHeal(param_json);
                break;
            case 4:
            case 5:
                action_detail.m_param = ParseParamTrain(param_json);
                break;
            case 8:
            case 9:
            case 10:
            case 12:
            case 13:
            case 17:
            case 22:
            case 23:
            case 24:
            case 25:
            case 26:
            case 31:
            case 35:
            case 37:
            case 38:
            case 39:
            case 40:
            case 41:
            case 42:
            case 43:
                {//注意这里用大括号就是想缩小变量使用范围和生命周期
                    // The march type is set before ParseParamMarch, which also writes
                    // m_load_total_num back into action_detail through ref.
                    action_detail.m_march_type = ActionTypeToMarchType(action_detail.m_action_type);
                    ActionParamMarch amp = ParseParamMarch(ref action_detail, action_json, param_json);
                    action_detail.m_param = amp;
                }
                break;
            case 18:
                action_detail.m_param = ParseParamEquip(param_json);
                break;
            default:
                break;
        }

        //城池大小
        if (action_json.HasField("map"))
        {
            action_detail.m_source_city_size = (int)action_json["map"][0].l;
            action_detail.m_target_city_size = (int)action_json["map"][1].l;
        }

        if (action_json.HasField("can_recall"))
        {
            // Only the exact value 1 means true. Without the field, m_can_recall keeps its
            // default.
            action_detail.m_can_recall = action_json["can_recall"].l == 1 ? true : false;
        }

        return action_detail;
    }

    /// <summary>
    /// Every type accepted by IsMarchType has a case here, so only other types reach the default,
    /// which logs an error and returns 17.
    /// </summary>
    static int ActionTypeToMarchType(int action_type)
    {
        switch (action_type)
        {
            case 12:
            case 39:
            case 43:
                return 0;
            case 10:
                return 1;
            case 13:
                return 4;
            case 8:
                return 2;
            case 35:
                return 2;
            case 9:
                return 3;
            case 22:
                return 5;
            case 23:
                return 6;
            case 24:
            case 40:
                return 7;
            case 25:
            case 41:
                return 8;
            case 26:
            case 42:
                return 9;
            case 31:
                return 10;
            case 38:
                return 11;
            case 37:
                return 12;
            case 17:
                return 13;
            default:
                UnityEngine.Debug.LogError("Cann't translate!");
                return 17;
        }
    }

    /// <summary>
    /// Reads "pos", "id" and "target_lv". It is used for types 1, 2 and 20.
    /// </summary>
    static ActionParamBuild ParseParamBuild(JSONObject param_json)
    {
        return new ActionParamBuild
        {
            m_place_id = (int)param_json["pos"].l,
            m_id = (int)param_json["id"].l,
            m_target_level = (int)param_json["target_lv"].l
        };
    }

    /// <summary>
    /// Reads "id" and "target_lv". It is used for type 3.
    /// </summary>
    static ActionParamResearch ParseParamResearch(JSONObject param_json)
    {
        return new ActionParamResearch
        {
            m_id = (int)param_json["id"].l,
            m_target_level = (int)param_json["target_lv"].l
        };
    }

    /// <summary>
    /// Reads "id" and "num". It is used for types 4 and 5.
    /// </summary>
    static ActionParamTroop ParseParamTrain(JSONObject param_json)
    {
        return new ActionParamTroop
        {
            m_id = (int)param_json["id"].l,
            m_num = (int)param_json["num"].l
        };
    }

    /// <summary>
    /// Reads the same keys as ParseParamTrain. It is used for types 6 and 19.
    /// </summary>
    static ActionParamTroop ParseParamHeal(JSONObject param_json)
    {
        return new ActionParamTroop
        {
            m_id = (int)param_json["id"].l,
            m_num = (int)param_json["num"].l
        };
    }

    /// <summary>
    /// The buffer keys map to the buff fields, and "item_id" maps to m_id. GetItemActionByBuffId,
    /// GetItemActionByItemFunc and GetItemActionByItemId match on these fields.
    /// </summary>
    static ActionParamItem ParseParamItem(JSONObject param_json)
    {
        return new ActionParamItem
        {
            m_buff_id = (int)param_json["buffer_id"].l,
            m_effect_num = (int)param_json["buffer_num"].l,
            m_effect_time = (int)param_json["buffer_time"].l,
            m_id = (int)param_json["item_id"].l
        };
    }

    /// <summary>
    /// Troops, buffs and resources are always read. Each other field is read only when present, and
    /// several fall back to 0. Rally sides are parsed when their keys exist. The road list, the
    /// load cap and, for status 1, the dragon attack result follow. Through ref, ad receives
    /// m_load_total_num.
    /// </summary>
    static ActionParamMarch ParseParamMarch(ref ActionDetail ad, JSONObject action_json, JSONObject param_json)
    {
        ActionParamMarch apmarch = new ActionParamMarch();
        apmarch.m_total_force = 0;
        apmarch.m_troop_list = DataUtil.ParseTroopList(param_json["troop"]);
        apmarch.m_buff_list = DataUtil.ParseBuffList(param_json["battle_buff"]);

        if (action_json.HasField("rally_attacker"))
        {
            apmarch.m_attacker = ParseParamRallyWar(action_json["rally_attacker"]);
            // The rally troop lists come from "total_troop" inside the rally object, not from the
            // march's own "troop".
            apmarch.m_attacker.m_troop_list = DataUtil.ParseTroopList(action_json["rally_attacker"]["total_troop"]);
        }
        if (action_json.HasField("rally_defender"))
        {
            apmarch.m_defender = ParseParamRallyWar(action_json["rally_defender"]);
            apmarch.m_defender.m_troop_list = DataUtil.ParseTroopList(action_json["rally_defender"]["total_troop"]);
        }

        apmarch.m_resource_list = DataUtil.ParseResourceList(param_json["resource"]);
        apmarch.m_total_num = 0;
        if (param_json.HasField("gem"))
        {
            apmarch.m_gem = param_json["gem"].n1;
        }
        if (param_json.HasField("scout_level"))
        {
            apmarch.m_socut_level = (int)param_json["scout_level"].l;
        }
        else
        {
            apmarch.m_socut_level = 0;
        }
        apmarch.m_has_knight = DataUtil.ParseKnight(ref apmarch.m_knight, param_json["knight"]);
        apmarch.m_has_dragon = DataUtil.ParseDragon(ref apmarch.m_dragon, param_json["dragon"]);
        if (param_json.HasField("load_time"))
        {
            apmarch.m_load_time = (int)param_json["load_time"].l;
        }
        else
        {
            apmarch.m_load_time = 0;
        }

        if (param_json.HasField("load_rate"))
        {
            apmarch.m_load_rate = (int)param_json["load_rate"].l;
        }
        else
        {
            apmarch.m_load_rate = 0;
        }

        if (param_json.HasField("new_load_rate"))
        {
            apmarch.m_new_load_rate = param_json["new_load_rate"].l;
        }
        else
        {
            apmarch.m_new_load_rate = 0;
        }

        if (param_json.HasField("target_wild_type"))
        {
            apmarch.m_target_wild_type = (int)param_json["target_wild_type"].l;
        }
        if (param_json.HasField("side"))
        {
            apmarch.m_side = (int)param_json["side"].n;
        }
        if (param_json.HasField("force"))
        {
            apmarch.m_total_force = param_json["force"].l;
        }
        if (param_json.HasField("troop_num"))
        {
            apmarch.m_total_num = (int)param_json["troop_num"].n;
        }
        if (param_json.HasField("captured_dragon"))
        {
            apmarch.m_has_captured_dragon = param_json["captured_dragon"].l == 1;
        }
        // Type 37 is always flagged as carrying a captured dragon, whatever the "captured_dragon"
        // field says.
        if (ad.m_action_type == 37)
        {
            apmarch.m_has_captured_dragon = true;
        }

        if (param_json.HasField("has_win"))
        {
            apmarch.m_source_has_win = param_json["has_win"].l == 1;
        }

        apmarch.m_road_list = new List<MarchRoad>();

        if (param_json.HasField("road_list"))
        {
            // "road_list" holds JSON text inside a string, so it is parsed a second time. Each
            // entry is read as [x, y, type].
            JSONObject road_array = new JSONObject(param_json["road_list"].str);
            for (int i = 0, imax = road_array.list_count; i < imax; i++)
            {
                JSONObject road = road_array[i];
                MarchRoad mr = new MarchRoad();
                mr.m_x = (float)road[0].n;
                mr.m_y = (float)road[1].n;
                mr.m_type = road[2].n1;
                apmarch.m_road_list.Add(mr);
            }
        }

        long total_res = 0;
        for (int i = 0; i < apmarch.m_resource_list.Count; i++)
        {
            total_res += apmarch.m_resource_list[i].m_own;
        }
        total_res += apmarch.m_gem;
        // Sets the load cap used by GetCurLoadingRes. Example: new_load_rate 200, load_time
        // 1800000, resources 100 + 50 and gem 10 give floor(100 + 160) = 260.
        ad.m_load_total_num = Mathf.FloorToInt((apmarch.m_new_load_rate * apmarch.m_load_time / 3600000f) + (int)total_res);

        apmarch.m_has_attack_result = false;
        apmarch.m_dragon_attack_reward_list = new List<Reward>();
        // For status 1, m_has_attack_result is always true. When "dragon_attack" is missing or
        // invalid, the result fields are set to zero or false instead.
        if (ad.m_action_status == 1)
        {
            JSONObject da_json = param_json["dragon_attack"];
            if (JSONObject.IsValid(da_json))
            {
                apmarch.m_has_attack_result = true;
                apmarch.m_additional_attack_type = da_json[0].n1;
                apmarch.m_has_monster_dead = da_json[1].l == 1L;
                apmarch.m_target_blood_cost = da_json[2].l;
                apmarch.m_dragon_get_exp = da_json[3].n1;
                apmarch.m_dragon_attack_reward_list = DataUtil.ParseRewardList(da_json[4]);
                // DragonModel.CanLevelUp describes the local player's dragon, so it is consulted
                // only for actions the current user started.
                if (ad.m_source_user_id == UserData.GetUserId())
                {
                    apmarch.m_has_dragon_level_up = DragonModel.CanLevelUp();
                }
                else
                {
                    apmarch.m_has_dragon_level_up = false;
                }
            }
            else
            {
                apmarch.m_has_attack_result = true;
                apmarch.m_additional_attack_type = 0;
                apmarch.m_has_monster_dead = false;
                apmarch.m_target_blood_cost = 0;
                apmarch.m_dragon_get_exp = 0;
                apmarch.m_has_dragon_level_up = false;
            }
        }

        return apmarch;
    }

    /// <summary>
    /// Always builds GameData.GetBasicFactor(64) slots, padding beyond the server's list. The slot
    /// rules are: a slot with an action id gives status 0 and order 0, an empty uid gives status 2
    /// and order 2, the current user gives status 1 and order 1, another user gives status 1 and
    /// order 3, and a padding slot gives status 3 and order 5. Once the reinforce count reaches the
    /// limit, every slot without status 0 becomes status 4 with order 6.
    /// </summary>
    static ParamRallyWar ParseParamRallyWar(JSONObject param_json)
    {
        ParamRallyWar rally_war = new ParamRallyWar(false);
        rally_war.m_reinforce_troop_num = (int)param_json["reinforce_troop_num"].n;
        rally_war.m_reinforce_troop_force = param_json["reinforce_troop_force"].l;
        rally_war.m_total_troop_num = (int)param_json["total_troop_num"].n;
        rally_war.m_total_troop_force = param_json["total_troop_force"].l;

        if (param_json.HasField("reinforce_troop_limit"))
        {
            rally_war.m_reinforce_troop_limit = (int)param_json["reinforce_troop_limit"].l;
        }

        JSONObject slot_array = param_json["slot"];
        // GetBasicFactor is called again on every pass of this loop.
        for (int j = 0; j < GameData.GetBasicFactor(64); j++)
        {
            RallyWarSlot rws = new RallyWarSlot();
            if (j < slot_array.list_count)
            {
                JSONObject slot = slot_array[j];
                rws.m_uid = slot[0].l;
                rws.m_action_id = slot[1].l;
                rws.m_uname = slot[2].str;
                if (rws.m_action_id > 0)
                {
                    rws.m_status = 0;
                    rws.m_display_order = 0;
                }
                else
                {
                    rws.m_status = rws.m_uid == 0 ? 2 : 1;
                    if (rws.m_uid == UserData.GetUserId())
                    {
                        rws.m_display_order = 1;
                    }
                    else if (rws.m_uid > 0)
                    {
                        rws.m_display_order = 3;
                    }
                    else
                    {
                        rws.m_display_order = 2;
                    }
                }
            }
            else
            {
                rws.m_status = 3;
                rws.m_display_order = 5;
            }

            if ((rally_war.m_reinforce_troop_num >= rally_war.m_reinforce_troop_limit) && rws.m_status != 0)
            {
                rws.m_status = 4;
                rws.m_display_order = 6;
            }

            rally_war.m_slot_list.Add(rws);
        }

        return rally_war;
    }

    /// <summary>
    /// Consumes the result: after a successful read it empties the "svr_compute_res" table, so a
    /// second call returns 0 until a new result is stored. It also returns 0 when the field is
    /// absent.
    /// </summary>
    public static long GetNewActionId()
    {
        JSONObject svr_compute_res = UserData.GetNewActionIdJson();
        if (JSONObject.IsValid(svr_compute_res) && svr_compute_res.HasField("new_action_id"))
        {
            long new_action_id = svr_compute_res["new_action_id"].l;
            DataManager.SetTable("svr_compute_res", new JSONObject(JSONObject.Type.OBJECT));
            DataManager.ClearLocalTableTotalList("svr_compute_res");
            return new_action_id;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// The "material" string is split on ':' and each piece is looked up as a matter id. A piece
    /// that fails to parse becomes 0 through TryParse, so an empty string still yields one lookup
    /// of id 0. The key "is_mistery" is read as spelled.
    /// </summary>
    static ActionParamEquip ParseParamEquip(JSONObject param_json)
    {
        ActionParamEquip aped = new ActionParamEquip();
        aped.m_svr_id = param_json["id"].l;
        aped.m_game_id = (int)param_json["eid"].l;
        aped.m_material_list = param_json["material"].str;
        aped.m_soul_id = (int)param_json["soul"].l;
        aped.m_parts_list = param_json["part"].str;
        aped.m_is_mystery = (int)param_json["is_mistery"].l > 0 ? true : false;

        aped.m_mat_list = new List<Matter>();
        string[] cur_mat_list = aped.m_material_list.Split(':');
        int i;
        foreach (string cur_mat in cur_mat_list)
        {     
            int.TryParse(cur_mat, out i);
            Matter mat = MatterModel.GetMatterById(0, i);
            aped.m_mat_list.Add(mat);
        }

        return aped;
    }

    /// <summary>
    /// The second key carries the cached second class, or -1 when the id is not found in any
    /// relation.
    /// </summary>
    public static MdNetParam RequestFreeSpeedUp(long action_id)
    {
        MdNetParam cmd = new MdNetParam(Const.s_server_url, "free_speed_up");
        cmd.AddParam("key0", action_id);
        int second_class = -1;
        ActionDetail ad = GetActionDetail(action_id);
        if (ad.m_action_id != ActionDetail.INVALID_ACTION_ID)
        {
            second_class = ad.m_second_class;
        }
        cmd.AddParam("key1", second_class);
        return cmd;
    }

    /// <summary>
    /// Sends the id and gem cost. The third key carries the second class, or -1 when the action is
    /// not cached.
    /// </summary>
    public static MdNetParam RequestGemSpeedUp(long id, int gem_cost)
    {
        MdNetParam cmd = new MdNetParam(Const.s_server_url, "gem_speed_up");
        cmd.AddParam("key0", id);
        cmd.AddParam("key1", gem_cost);
        int second_class = -1;
        ActionDetail ad = GetActionDetail(id);
        if (ad.m_action_id != ActionDetail.INVALID_ACTION_ID)
        {
            second_class = ad.m_second_class;
        }
        cmd.AddParam("key2", second_class);
        return cmd;
    }

    /// <summary>
    /// Passes its arguments straight through without looking up the action.
    /// </summary>
    public static MdNetParam RequestReinforceSpeedUp(long id, long rallywar_id, int item_id, int gem_cost = 0)
    {
        MdNetParam cmd = new MdNetParam(Const.s_server_url, "reinforce_speedup");
        cmd.AddParam("key0", id);
        cmd.AddParam("key1", rallywar_id);
        cmd.AddParam("key2", item_id);
        cmd.AddParam("key3", gem_cost);
        return cmd;
    }

    /// <summary>
    /// Passes its arguments straight through without looking up the action.
    /// </summary>
    public static MdNetParam RequestThroneReinforceSpeedUp(long id, int item_id, int gem_cost = 0)
    {
        MdNetParam cmd = new MdNetParam(Const.s_server_url, "throne_reinforce_speedup");
        cmd.AddParam("key0", id);
        cmd.AddParam("key1", item_id);
        cmd.AddParam("key2", gem_cost);
        return cmd;
    }

    /// <summary>
    /// Like RequestFreeSpeedUp, sends -1 as the second class when the id is unknown.
    /// </summary>
    public static MdNetParam RequestCancel(long id)
    {
        MdNetParam cmd = new MdNetParam(Const.s_server_url, "action_cancel");
        cmd.AddParam("key0", id);
        int second_class = -1;
        ActionDetail ad = GetActionDetail(id);
        if (ad.m_action_id != ActionDetail.INVALID_ACTION_ID)
        {
            second_class = ad.m_second_class;
        }
        cmd.AddParam("key1", second_class);
        return cmd;
    }

    /// <summary>
    /// Looks the action up in self actions only. Types 41 and 42 use their own commands and ignore
    /// item_id, price and is_king_dismiss. Any other type, including an id that is not found, gets
    /// the general recall with all four keys.
    /// </summary>
    public static MdNetParam RequestReCall(long id, int item_id = -1, int price = 0, int is_king_dismiss = 0)
    {
        ActionDetail ad = GetActionDetail(id, MainModel.ENUM_ACTION_RELATION.SELF);

        if (ad.m_action_type == 41)
        {
            MdNetParam cmd = new MdNetParam(Const.s_server_url, "throne_recall_reinforce");
            cmd.AddParam("key0", id);
            return cmd;
        }

        if (ad.m_action_type == 42)
        {
            MdNetParam cmd = new MdNetParam(Const.s_server_url, "throne_recall_knight_dragon");
            cmd.AddParam("key0", id);
            return cmd;
        }

        {
            MdNetParam cmd = new MdNetParam(Const.s_server_url, "action_recall");
            cmd.AddParam("key0", id);
            cmd.AddParam("key1", item_id);
            cmd.AddParam("key2", price);
            cmd.AddParam("key3", is_king_dismiss);
            return cmd;
        }
    }

    /// <summary>
    /// Checks self actions only. The default type 0 matches only actions whose type is 0.
    /// </summary>
    public static bool HasAction(int action_type = 0)
    {
        List<ActionDetail> list = GetActionDetailList(action_type, MainModel.ENUM_ACTION_RELATION.SELF);
        return list.Count >= 1;
    }

    /// <summary>
    /// 该Buff计时是否正在生效
    /// </summary>
    /// <param name="buff_id"></param>
    /// <returns></returns>
    public static ActionDetail GetItemActionByBuffId(int buff_id)
    {
        // Buff 246 is a special case: it returns the first self action of type 49, if there is
        // one. Any other buff id returns the first type 11 action whose item param carries that
        // buff. With no match, the result carries INVALID_ACTION_ID.
        ActionDetail ad = new ActionDetail();
        ad.m_action_id = ActionDetail.INVALID_ACTION_ID;
        List<ActionDetail> ad_list = new List<ActionDetail>();
        if (buff_id != 246)
        {
            ad_list = GetActionDetailList(11);
            for (int i = 0; i < ad_list.Count; i++)
            {
                ActionParamItem apbuild = (ActionParamItem)ad_list[i].m_param;
                if (apbuild.m_buff_id == buff_id)
                {
                    return ad_list[i];
                }
            }
        }
        else
        {
            ad_list = GetActionDetailList(49);
            if (ad_list.Count > 0)
            {
                return ad_list[0];
            }
        }



        return ad;
    }

    /// <summary>
    /// Looks only at the first cached type 49 action and reports whether its end time is still
    /// ahead of the game time.
    /// </summary>
    public static bool CountDownBuffActive()
    {
        List<ActionDetail> ad_list = GetActionDetailList(49);
        if (ad_list.Count > 0)
        {
            if (TimerManager.GameTime() < ad_list[0].m_time_end)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Item actions with item id 0 are skipped before the ItemModel lookup. The first action whose
    /// item's function type matches is returned.
    /// </summary>
    public static ActionDetail GetItemActionByItemFunc(int item_func)
    {
        ActionDetail ad = new ActionDetail();
        ad.m_action_id = ActionDetail.INVALID_ACTION_ID;
        List<ActionDetail> ad_list = GetActionDetailList(11);
        for (int i = 0; i < ad_list.Count; i++)
        {
            ActionParamItem pi = (ActionParamItem)ad_list[i].m_param;
            if (pi.m_id != 0 && ItemModel.GetItemById(pi.m_id).m_function_type == item_func)
            {
                return ad_list[i];
            }
        }
        return ad;
    }

    /// <summary>
    /// 该Buff计时是否正在生效
    /// </summary>
    /// <param name="item_id"></param>
    /// <returns></returns>
    public static ActionDetail GetItemActionByItemId(int item_id)
    {
        ActionDetail ad = new ActionDetail();
        ad.m_action_id = ActionDetail.INVALID_ACTION_ID;
        List<ActionDetail> ad_list = GetActionDetailList(11);
        for (int i = 0; i < ad_list.Count; i++)
        {
            ActionParamItem apbuild = (ActionParamItem)ad_list[i].m_param;
            if (apbuild.m_id != 0 && apbuild.m_id == item_id)
            {
                return ad_list[i];
            }
        }
        return ad;
    }

    /// <summary>
    /// Compares against m_game_id, which ParseParamEquip reads from "eid".
    /// </summary>
    public static bool IsBagEquipSmelting(int bag_idx)
    {
        List<ActionDetail> ad_list = GetActionDetailList(18);
        for (int i = 0; i < ad_list.Count; i++)
        {
            ActionParamEquip apbuild = (ActionParamEquip)ad_list[i].m_param;
            if (apbuild.m_game_id == bag_idx)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Non-march types are described first, each with its own label and arguments joined by
    /// '&amp;'. Everything else is labelled by status. Unmatched cases return "Action....".
    /// Example: type 1, target level 5, building id 7 with no building data gives
    /// GetEscLabel(10026, "5&amp;7").
    /// </summary>
    public static string GetActionDesc(ActionDetail action)
    {
        string act_name = "Action....";
        DocmBaseData.Building building_data = new DocmBaseData.Building();
        if (action.m_action_type == 1)
        {
            ActionParamBuild apbuild = (ActionParamBuild)action.m_param;
            if (DocmData.TryBuildingById(apbuild.m_id, ref building_data) == false)
            {
                building_data.name = apbuild.m_id.ToString();
            }
            string bd_name = building_data.name;
            act_name = DocmData.GetEscLabel(10026, apbuild.m_target_level.ToString() + "&" + bd_name);
            return act_name;
        }

        if (action.m_action_type == 36)
        {
            act_name = DocmData.GetLabel(10106);
            return act_name;
        }

        if (action.m_action_type == 2)
        {
            ActionParamBuild apbuild = (ActionParamBuild)action.m_param;
            if (DocmData.TryBuildingById(apbuild.m_id, ref building_data) == false)
            {
                building_data.name = apbuild.m_id.ToString();
            }
            string bd_name = building_data.name;
            act_name = DocmData.GetEscLabel(10027, apbuild.m_target_level.ToString() + "&" + bd_name);
            return act_name;
        }

        if (action.m_action_type == 20)
        {
            ActionParamBuild apbuild = (ActionParamBuild)action.m_param;
            if (DocmData.TryBuildingById(apbuild.m_id, ref building_data) == false)
            {
                building_data.name = apbuild.m_id.ToString();
            }
            string bd_name = building_data.name;
            act_name = DocmData.GetEscLabel(10065, bd_name);
            return act_name;
        }

        if (action.m_action_type == 3)
        {
            ActionParamResearch aprs = (ActionParamResearch)action.m_param;
            DocmBaseData.Research docm_rs = new DocmBaseData.Research();
            if (DocmData.TryGetResearchById(aprs.m_id, ref docm_rs) == false)
            {
                docm_rs.name = "";
            }
            string rs_name = docm_rs.name;
            act_name = DocmData.GetEscLabel(10048, aprs.m_target_level.ToString() + "&" + rs_name);
            return act_name;
        }

        if (action.m_action_type == 18)
        {
            ActionParamEquip apes = (ActionParamEquip)action.m_param;
            string eq_name = "";
            DocmBaseData.Equipment equipment = new DocmBaseData.Equipment();
            if (DocmData.TryEquipmentById(apes.m_game_id, ref equipment))
            {
                eq_name = equipment.name;
            }
            act_name = DocmData.GetEscLabel(10056, eq_name);

            return act_name;
        }

        if (action.m_action_type == 4)
        {
            ActionParamTroop aptp = (ActionParamTroop)action.m_param;
            DocmBaseData.Troop troop = new DocmBaseData.Troop();
            if (DocmData.TryGetTroopById(aptp.m_id, ref troop) == false)
            {
                troop.name = aptp.m_id.ToString();
            }            
            act_name = DocmData.GetEscLabel(10028, Util.LongValueToCommaString(aptp.m_num) + "&" + troop.name);
            return act_name;
        }

        if (action.m_action_type == 5)
        {
            ActionParamTroop aptp = (ActionParamTroop)action.m_param;
            DocmBaseData.Fort fort = new DocmBaseData.Fort();
            if (DocmData.TryFortById(aptp.m_id, ref fort) == false)
            {
                fort.name = aptp.m_id.ToString();
            }
            act_name = DocmData.GetEscLabel(10107, Util.LongValueToCommaString(aptp.m_num) + "&" + fort.name);
            return act_name;
        }

        if (action.m_action_type == 19)
        {
            ActionParamTroop aptp = (ActionParamTroop)action.m_param;
            DocmBaseData.Fort fort = new DocmBaseData.Fort();
            if (DocmData.TryFortById(aptp.m_id, ref fort) == false)
            {
                fort.name = aptp.m_id.ToString();
            }
            act_name = DocmData.GetEscLabel(10108, Util.LongValueToCommaString(aptp.m_num) + "&" + fort.name);
            return act_name;
        }

        if (action.m_action_type == 6)
        {
            ActionParamTroop aptp = (ActionParamTroop)action.m_param;
            DocmBaseData.Troop hp_troop = new DocmBaseData.Troop();
            if (DocmData.TryGetTroopById(aptp.m_id, ref hp_troop) == false)
            {
                hp_troop.name = aptp.m_id.ToString();
            }
            act_name = DocmData.GetEscLabel(10029, Util.LongValueToCommaString(aptp.m_num) + "&" + hp_troop.name);
            return act_name;
        }

        // Types with status 0 that are not listed in this switch keep the "Action...." text.
        if (action.m_action_status == 0)
        {
            switch (action.m_action_type)
            {
                case 9:
                case 41:
                    act_name = DocmData.GetEscLabel(10036, action.m_target_crood.m_x + "&" + action.m_target_crood.m_y);
                    break;
                case 17:
                    act_name = DocmData.GetEscLabel(10115, action.m_target_crood.m_x + "&" + action.m_target_crood.m_y);
                    break;
                case 12:
                case 39:
                case 43:
                    act_name = DocmData.GetEscLabel(10033, action.m_target_crood.m_x + "&" + action.m_target_crood.m_y);
                    break;
                case 13:
                    act_name = DocmData.GetEscLabel(10032, action.m_target_crood.m_x + "&" + action.m_target_crood.m_y);
                    break;
                case 10:
                    act_name = DocmData.GetEscLabel(10031, action.m_target_crood.m_x + "&" + action.m_target_crood.m_y);
                    break;
                case 8:
                    act_name = DocmData.GetEscLabel(10035, action.m_target_crood.m_x + "&" + action.m_target_crood.m_y);
                    break;
                case 35:
                    act_name = DocmData.GetEscLabel(10035, action.m_target_crood.m_x + "&" + action.m_target_crood.m_y);
                    break;
                case 24:
                case 40:
                    act_name = DocmData.GetEscLabel(10067, action.m_target_crood.m_x + "&" + action.m_target_crood.m_y);
                    break;
                case 25:
                    act_name = DocmData.GetEscLabel(10036, action.m_target_crood.m_x + "&" + action.m_target_crood.m_y);
                    break;
                case 22:
                    act_name = DocmData.GetEscLabel(10033, action.m_target_crood.m_x + "&" + action.m_target_crood.m_y);
                    break;
                case 23:
                    act_name = DocmData.GetEscLabel(10032, action.m_target_crood.m_x + "&" + action.m_target_crood.m_y);
                    break;
                case 26:
                case 42:
                    act_name = DocmData.GetEscLabel(10036, action.m_target_crood.m_x + "&" + action.m_target_crood.m_y);
                    break;
            }
        }
        else if (action.m_action_status == 6)
        {
            act_name = DocmData.GetLabel(10045);
        }
        else if (action.m_action_status == 100)
        {
            act_name = DocmData.GetLabel(10054);
        }
        else if (action.m_action_status == 1)
        {
            act_name = DocmData.GetLabel(10051);
        }
        else if (action.m_action_status == 7)
        {
            act_name = DocmData.GetLabel(10046);
        }
        else if (action.m_action_status == 5)
        {
            act_name = DocmData.GetLabel(10047);
        }
        else if (action.m_action_status == 13)
        {
            act_name = DocmData.GetEscLabel(10116, action.m_target_crood.m_x + "&" + action.m_target_crood.m_y);
        }
        else if (action.m_action_status == 14)
        {
            ActionParamMarch amp = (ActionParamMarch)action.m_param;
            act_name = DocmData.GetEscLabel(10117, action.m_target_crood.m_x + "&" + action.m_target_crood.m_y + "&" + amp.m_total_num);
        }
        else if (action.m_action_status == 2)
        {
            if (action.m_action_type == 37)
            {
                act_name = DocmData.GetEscLabel(10109, action.m_target_crood.m_x + "&" + action.m_target_crood.m_y);
            }
            else
            {
                act_name = DocmData.GetEscLabel(10037, action.m_target_crood.m_x + "&" + action.m_target_crood.m_y);
            }
        }
        else if (action.m_action_status == 3)
        {
            // Types 26 and 42 pick their label by whether the march carries a dragon. Other types
            // show coordinates plus the troop total.
            if (action.m_action_type == 26
                || action.m_action_type == 42)
            {
                ActionParamMarch amp = (ActionParamMarch)action.m_param;
                if (amp.m_has_dragon)
                {
                    act_name = DocmData.GetEscLabel(10104, action.m_target_crood.m_x + "&" + action.m_target_crood.m_y);
                }
                else
                {
                    act_name = DocmData.GetEscLabel(10105, action.m_target_crood.m_x + "&" + action.m_target_crood.m_y);
                }
            }
            else
            {
                ActionParamMarch amp = (ActionParamMarch)action.m_param;
                act_name = DocmData.GetEscLabel(10034, action.m_target_crood.m_x + "&" + action.m_target_crood.m_y + "&" + amp.m_total_num);
            }
            
        }
        else if (action.m_action_status == 4)
        {
            ActionParamMarch amp = (ActionParamMarch)action.m_param;
            act_name = DocmData.GetEscLabel(10052, MapModel.TileName(amp.m_target_wild_type));
        }
        else if (action.m_action_status == 8)
        {
            act_name = DocmData.GetEscLabel(10066, action.m_target_crood.m_x + "&" + action.m_target_crood.m_y);
        }
        else if (action.m_action_status == 9)
        {
            act_name = DocmData.GetEscLabel(10079, action.m_target_crood.m_x + "&" + action.m_target_crood.m_y);
        }

        return act_name;
    }

    /// <summary>
    /// Searches relations the same way as GetActionDetail, but matches type 31 entries on
    /// m_trade_idx of their march param. Without a match it returns an entry carrying
    /// INVALID_ACTION_ID.
    /// </summary>
    public static ActionDetail GetTradeActionDetail(int trade_idx, int action_relation = MainModel.ENUM_ACTION_RELATION.COUNT)
    {
        ActionDetail ad = new ActionDetail();
        ad.m_action_id = ActionDetail.INVALID_ACTION_ID;
        List<ActionDetail> action_list = new List<ActionDetail>();
        if (action_relation == MainModel.ENUM_ACTION_RELATION.COUNT)
        {
            for (int i = MainModel.ENUM_ACTION_RELATION.SELF; i < MainModel.ENUM_ACTION_RELATION.COUNT; i++)
            {
                List<ActionDetail> tmp_list = GetActionDetailListByRelation(i);
                action_list.AddRange(tmp_list);
            }
        }
        else
        {
            action_list = GetActionDetailListByRelation(action_relation);
        }

        for (int i = 0; i < action_list.Count; i++)
        {
            if (action_list[i].m_action_type == 31)
            {
                ActionParamMarch apmarch = (ActionParamMarch)action_list[i].m_param;
                if (apmarch.m_trade_idx == trade_idx)
                {
                    return action_list[i];
                }
            }
        }

        return ad;
    }

    /// <summary>
    /// A type that is neither listed nor a march type logs an error and falls back to icon 0.
    /// </summary>
    public static string GetActionIcon(ActionDetail ad)
    {
        string icon_name;
        switch (ad.m_action_type)
        {
            case 1:
            case 2:
            case 20:
                icon_name = DataUtil.GetIconName(ICON_TYPE.ACTION_ICON, 0);
                break;
            case 18:
                icon_name = DataUtil.GetIconName(ICON_TYPE.ACTION_ICON, 5);
                break;
            case 3:
                icon_name = DataUtil.GetIconName(ICON_TYPE.ACTION_ICON, 1);
                break;
            case 4:
                icon_name = DataUtil.GetIconName(ICON_TYPE.ACTION_ICON, 2);
                break;
            case 6:
            case 19:
                icon_name = DataUtil.GetIconName(ICON_TYPE.ACTION_ICON, 3);
                break;
            case 5:
                icon_name = DataUtil.GetIconName(ICON_TYPE.ACTION_ICON, 4);
                break;
            case 36:
                icon_name = DataUtil.GetIconName(ICON_TYPE.ACTION_ICON, 8);
                break;
            default:
                if (IsMarchType(ad.m_action_type))
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.ACTION_ICON, 6);
                }
                else
                {
                    UnityEngine.Debug.LogError("no action type icon : " + ad.m_action_type);
                    icon_name = DataUtil.GetIconName(ICON_TYPE.ACTION_ICON, 0);
                }
                break;
        }
        return icon_name;
    }

    /// <summary>
    /// Routes build, research and equipment types to GetActionType, training and healing types to
    /// GetTrainActionType, and most march types to GetMarchActionType. March types 31, 37 and 38
    /// are not listed and return 2.
    /// </summary>
    public static int GetActionButtonType(ActionDetail action)
    {
        int action_butoon_type;
        switch (action.m_action_type)
        {
            case 1:
            case 2:
            case 3:
            case 18:
            case 20:
            case 36:
                action_butoon_type = GetActionType(action);
                break;
            case 4:
            case 5:
            case 6:
            case 19:
                action_butoon_type = GetTrainActionType(action);
                break;
            case 8:
            case 9:
            case 10:
            case 12:
            case 13:
            case 17:
            case 22:
            case 23:
            case 24:
            case 25:
            case 26:
            case 35:
            case 39:
            case 40:
            case 41:
            case 42:
            case 43:
                action_butoon_type = GetMarchActionType(action);
                break;
            default:
                action_butoon_type = 2;
                break;
        }
        return action_butoon_type;
    }

    /// <summary>
    /// During the guide, help is never offered. Any type except 3 is free once its remaining time
    /// is at most the free time. Outside the guide the priority is free (0), then help (1), then 2.
    /// Example: 200 left with a free time of 300 gives 0.
    /// </summary>
    private static int GetActionType(ActionDetail action)
    {
        int action_type = 2;
        if (GuideModel.IsGuideing())
        {
            if (action.m_action_type != 3 && (action.m_time_end - TimerManager.GameTime()) <= DataUtil.GetFreeInstantTime())
            {
                action_type = 0;
            }
            else
            {
                action_type = 2;
            }
            return action_type;
        }

        if (CanFree(action))
        {
            action_type = 0;
        }
        else if (CanHelp(action))
        {
            action_type = 1;
        }
        else
        {
            action_type = 2;
        }
        return action_type;
    }

    /// <summary>
    /// Training and healing actions never get the free option, only help (1) or none (2).
    /// </summary>
    private static int GetTrainActionType(ActionDetail action)
    {
        int action_type;
        if (CanHelp(action))
        {
            action_type = 1;
        }
        else
        {
            action_type = 2;
        }
        return action_type;
    }

    /// <summary>
    /// Inclusive of the limit, and true for actions that have already expired, since their
    /// remaining time is then negative.
    /// </summary>
    private static bool CanFree(ActionDetail action)
    {
        return (action.m_time_end - TimerManager.GameTime()) <= DataUtil.GetFreeInstantTime();
    }

    /// <summary>
    /// Requires all of these: the player has joined an alliance, help is not yet used, no source
    /// alliance id is set, the type is not 36, and the action is not already in MainModel's help
    /// list.
    /// </summary>
    public static bool CanHelp(ActionDetail action)
    {
        return AllianceModel.HasJoin() && action.m_total_can_help == 0
            && action.m_source_alliance_id == 0 && action.m_action_type != 36 && MainModel.IsActionInHelpList(action.m_action_id) == false;
    }

    /// <summary>
    /// Order matters: types 24 and 40 are decided first by status 2 alone. For the other types the
    /// status groups are checked in turn: 3, 4, 13 and 14 give 5; 8 and 9 give 3; local fake
    /// statuses give 4; anything else gives 2.
    /// </summary>
    private static int GetMarchActionType(ActionDetail action)
    {
        int action_type;
        if (action.m_action_type == 24
            || action.m_action_type == 40)
        {
            if (action.m_action_status == 2)
            {
                action_type = 2;
            }
            else
            {
                action_type = 3;
            }


        }
        else if (action.m_action_status == 3
            || action.m_action_status == 4
            || action.m_action_status == 13
            || action.m_action_status == 14)
        {
            action_type = 5;
        }
        else if (action.m_action_status == 8
            || action.m_action_status == 9)
        {
            action_type = 3;
        }
        else if (ActionModel.IsRallyWarAttackerFighting(action))
        {
            action_type = 4;
        }
        else if (ActionModel.IsMarchFakeStatus(action.m_action_status))
        {
            action_type = 4;
        }
        else
        {
            action_type = 2;
        }

        return action_type;
    }

    /// <summary>
    /// 但前出征队列上限
    /// </summary>
    /// <returns></returns>
    public static int GetMaxMarcheNum()
    {
        int num = 0;
        //自身商路开启支数
        num += GetTradeListNum();
        //自身运输开启支数
        num += GetTransportListNum();

        num += BuffModel.GetTotalBuff(44, true);
        return num;
    }

}

/*
 * Turns the player's prison records, which UserData holds as a JSON array, into JailBrief and
 * JailDetail objects, and builds the request that asks the server for a map tile's prison info.
 * Every reader re-reads the JSON on each call, so results follow whatever UserData holds at that
 * moment. Both parsers call UpdateActionTime to derive a start/end/duration window from the raw
 * timestamps according to the dragon's status. The list readers sort by that start time, and
 * GetMaxLevelDragon and GetNearestEndTime build on the sorted list.
 */
using System.Collections.Generic;

public class JailModel
{
    /// <summary>
    /// 监狱简要信息列表
    /// </summary>
    /// <returns>JailBrief列表</returns>
    public static List<JailBrief> GetJailBriefList()
    {
        // Only entries whose parsed uid is greater than zero are kept, so entries that
        // ParseJailBrief could not fill in do not reach the list.
        List<JailBrief> jail_list = new List<JailBrief>();
        JSONObject user_jail_json = UserData.GetPrisonJson();
        if (JSONObject.IsValid(user_jail_json))
        {
            for (int i = 0; i < user_jail_json.list_count; i++)
            {
                JailBrief jail_brief = ParseJailBrief(user_jail_json[i]);
                if (jail_brief.m_uid > 0)
                {
                    jail_list.Add(jail_brief);
                }
            }
            // Sorted ascending by the window's start time, so the earliest capture comes first.
            // For DS_JAIL and DS_SLAUGHTER the start is join_time, and for DS_OWN it is the begin
            // time of the linked action. Other statuses keep whatever a fresh JailActionTime
            // holds.
            jail_list.Sort((x, y) => { return x.m_jail_action_time.m_start_time.CompareTo(y.m_jail_action_time.m_start_time); });
        }
        return jail_list;
    }

    /// <summary>
    /// 获取监狱中指定UID对象的简要信息
    /// </summary>
    /// <param name="target_uid">监狱对象的UID</param>
    /// <returns>JailBrief</returns>
    public static JailBrief GetJailBrief(int target_uid)
    {
        // If nothing matches, or the prison JSON is invalid, the caller gets a freshly constructed
        // JailBrief and not null, so callers cannot detect a miss by checking for null.
        JailBrief jail_brief = new JailBrief();
        JSONObject user_jail_json = UserData.GetPrisonJson();

        if (JSONObject.IsValid(user_jail_json))
        {
            for (int i = 0; i < user_jail_json.list_count; i++)
            {
                // Returns at the first entry whose uid, read as a long, equals the widened int
                // target.
                if (user_jail_json[i]["uid"].l == target_uid)
                {
                    return ParseJailBrief(user_jail_json[i]);
                }
            }
        }

        return jail_brief;
    }

    /// <summary>
    /// 转换成brief类
    /// </summary>
    /// <param name="jail_data">jail data</param>
    /// <returns>JailBrief</returns>
    public static JailBrief ParseJailBrief(JSONObject jail_data)
    {
        JailBrief jail_brief = new JailBrief();
        // A null element and an invalid element both produce an unfilled JailBrief.
        if (null != jail_data && JSONObject.IsValid(jail_data))
        {
            jail_brief.m_uid = jail_data["uid"].l;
            jail_brief.m_alliance_nickname = jail_data["al_nick"].str;
            jail_brief.m_playr_name = jail_data["uname"].str;
            // Numeric fields are read as long through .l and narrowed with an unchecked (int)
            // cast, so any value outside int range would wrap.
            jail_brief.m_dragon_icon_id = (int)jail_data["dragon_avatar"].l;
            jail_brief.m_dragon_icon_name = DataUtil.GetIconName(ICON_TYPE.DRAGON_BIG, jail_brief.m_dragon_icon_id);
            jail_brief.m_dragon_small_icon_name = DataUtil.GetIconName(ICON_TYPE.DRAGON_BIG, jail_brief.m_dragon_icon_id);
            jail_brief.m_dragon_name = jail_data["dragon_name"].str;
            jail_brief.m_dragon_level = (int)jail_data["dragon_lv"].l;
            jail_brief.m_dragon_status = (int)jail_data["dragon_status"].l;

            // The timestamp object must be fully filled before the next statement passes it to
            // UpdateActionTime, because the window is derived from these values together with
            // dragon_status.
            JailTimeStamp time_stamp = new JailTimeStamp();
            jail_brief.m_jail_time_stamp = time_stamp;
            jail_brief.m_jail_time_stamp.m_action_id = jail_data["action_id"].l;
            jail_brief.m_jail_time_stamp.m_join_time = (int)jail_data["join_time"].l;
            jail_brief.m_jail_time_stamp.m_can_kill_time = (int)jail_data["can_kill_time"].l;
            jail_brief.m_jail_time_stamp.m_auto_release_time = (int)jail_data["auto_release_time"].l;

            //refresh status time
            jail_brief.m_jail_action_time = UpdateActionTime(jail_brief.m_jail_time_stamp, jail_brief.m_dragon_status);
            jail_brief.m_kid = jail_data["ksid"].n1;
        }
        return jail_brief;
    }

    /// <summary>
    /// 判断是否已经抓到过龙
    /// </summary>
    /// <returns>是否已经抓到过龙</returns>
    public static bool HasCapturedDragon()
    {
        // Returns true as soon as the prison array has any entry, whatever that entry's uid or
        // status. Unlike GetJailBriefList, it applies no uid > 0 filter.
        JSONObject jail_json = UserData.GetPrisonJson();
        if (JSONObject.IsValid(jail_json) && jail_json.list_count > 0)
            return true;
        return false;
    }

    /// <summary>
    /// 世界地图过来的监狱详细信息
    /// </summary>
    public static List<JailBrief> GetWorldMapPrisonBriefList()
    {
        List<JailBrief> jail_list = new List<JailBrief>();
        // The world-map response nests the array under "prison". Both the outer object and that
        // field must be valid, otherwise an empty list is returned. Filtering and ordering are the
        // same as in GetJailBriefList.
        JSONObject json = UserData.GetWorldMapPrisonInfoJson();
        if (JSONObject.IsValid(json))
        {
            JSONObject user_jail_json = json["prison"];
            if (JSONObject.IsValid(user_jail_json))
            {
                for (int i = 0; i < user_jail_json.list_count; i++)
                {
                    JailBrief jail_brief = ParseJailBrief(user_jail_json[i]);
                    if (jail_brief.m_uid > 0)
                    {
                        jail_list.Add(jail_brief);
                    }
                }
                jail_list.Sort((x, y) => { return x.m_jail_action_time.m_start_time.CompareTo(y.m_jail_action_time.m_start_time); });
            }
        }
        return jail_list;
    }

    /// <summary>
    /// 获取监狱指定UID对象的详细信息
    /// </summary>
    /// <param name="uid">被指定的监狱对象的UID</param>
    /// <returns>JailDetail</returns>
    public static JailDetail GetJailDetail(long uid)
    {
        // Unlike GetJailBrief, the scan does not stop at the first match, so when several entries
        // share the uid the last one wins. With no match, a fresh JailDetail is returned.
        JailDetail jail_detail = new JailDetail();
        JSONObject user_jail_json = UserData.GetPrisonJson();

        if (JSONObject.IsValid(user_jail_json))
        {
            for (int i = 0; i < user_jail_json.list_count; i++)
            {
                JSONObject target_dragon_json = user_jail_json[i];
                if (JSONObject.IsValid(target_dragon_json) && target_dragon_json["uid"].l == uid)
                {
                    jail_detail = ParseJailDetail(target_dragon_json);
                }
            }
        }
        return jail_detail;
    }

    /// <summary>
    /// 转换JailDetail类
    /// </summary>
    /// <param name="jail_data">jail data</param>
    /// <returns>JailDetail</returns>
    private static JailDetail ParseJailDetail(JSONObject jail_data)
    {
        JailDetail jail_detail = new JailDetail();
        if (null != jail_data && JSONObject.IsValid(jail_data))
        {
            // can_kill goes into m_execute_status. All remaining fields mirror ParseJailBrief key
            // for key, so a change to a JSON key has to be made in both parsers.
            jail_detail.m_execute_status = (int)jail_data["can_kill"].l;
            jail_detail.m_uid = jail_data["uid"].l;
            jail_detail.m_alliance_nickname = jail_data["al_nick"].str;
            jail_detail.m_playr_name = jail_data["uname"].str;
            jail_detail.m_dragon_icon_id = (int)jail_data["dragon_avatar"].l;
            jail_detail.m_dragon_icon_name = DataUtil.GetIconName(ICON_TYPE.DRAGON_BIG, jail_detail.m_dragon_icon_id);
            jail_detail.m_dragon_small_icon_name = DataUtil.GetIconName(ICON_TYPE.DRAGON_BIG, jail_detail.m_dragon_icon_id);
            jail_detail.m_dragon_name = jail_data["dragon_name"].str;
            jail_detail.m_dragon_level = (int)jail_data["dragon_lv"].l;
            jail_detail.m_dragon_status = (int)jail_data["dragon_status"].l;

            JailTimeStamp time_stamp = new JailTimeStamp();
            jail_detail.m_jail_time_stamp = time_stamp;
            jail_detail.m_jail_time_stamp.m_action_id = jail_data["action_id"].l;
            jail_detail.m_jail_time_stamp.m_join_time = (int)jail_data["join_time"].l;
            jail_detail.m_jail_time_stamp.m_can_kill_time = (int)jail_data["can_kill_time"].l;
            jail_detail.m_jail_time_stamp.m_auto_release_time = (int)jail_data["auto_release_time"].l;

            //refresh status time
            jail_detail.m_jail_action_time = UpdateActionTime(jail_detail.m_jail_time_stamp, jail_detail.m_dragon_status);
            jail_detail.m_kid = jail_data["ksid"].n1;
        }
        return jail_detail;
    }

    /// <summary>
    /// 获取监狱中等级最高的龙
    /// </summary>
    /// <returns>JailBrief</returns>
    public static JailBrief GetMaxLevelDragon()
    {
        // Starts from an empty JailBrief and replaces it only when a dragon has a strictly higher
        // level. Because the list is sorted by start time, a tie keeps the earlier-started dragon.
        JailBrief jail_brief = new JailBrief();
        List<JailBrief> JailList = GetJailBriefList();
        foreach (JailBrief jail in JailList)
        {
            if (jail_brief.m_dragon_level < jail.m_dragon_level)
            {
                jail_brief = jail;
            }
        }
        return jail_brief;
    }

    /// <summary>
    /// 更新时间
    /// </summary>
    /// <param name="time_stamp">JailTimeStamp</param>
    public static JailActionTime UpdateActionTime(JailTimeStamp time_stamp, int dragon_status)
    {
        // For any status other than the three handled below, the window is returned exactly as
        // constructed.
        JailActionTime action_time = new JailActionTime();

        switch (dragon_status)
        {
            case (int)DRAGON_STATUS.DS_OWN:
                {
                    // For an owned dragon, the window comes from the jail rally action looked up
                    // by action_id, not from the prison timestamps. The action's times are
                    // narrowed to int.
                    ActionDetail ad = ActionModel.GetActionDetail(time_stamp.m_action_id, (int)GameConstDefine.ACTION_CLASS.JAIL_RALLY);
                    action_time.m_start_time = (int)ad.m_time_begin;
                    action_time.m_end_time = (int)ad.m_time_end;
                    action_time.m_cost_time = (int)ad.m_time_cost;
                    break;
                }

            case (int)DRAGON_STATUS.DS_JAIL:
                {
                    // 监狱中
                    action_time.m_start_time = time_stamp.m_join_time;
                    // Counts down to when execution becomes possible. For example, join_time 1000
                    // and can_kill_time 4600 give start 1000, end 4600 and cost 3600.
                    action_time.m_end_time = time_stamp.m_can_kill_time;
                    action_time.m_cost_time = time_stamp.m_can_kill_time - time_stamp.m_join_time;
                    break;
                }
            case (int)DRAGON_STATUS.DS_SLAUGHTER:
                {
                    // 可以处决
                    action_time.m_start_time = time_stamp.m_join_time;
                    // The window now runs to automatic release but is still measured from join
                    // time: join 1000 and auto_release 8200 give end 8200 and cost 7200.
                    action_time.m_end_time = time_stamp.m_auto_release_time;
                    action_time.m_cost_time = time_stamp.m_auto_release_time - time_stamp.m_join_time;
                    break;
                }
        }
        return action_time;
    }

    /// <summary>
    /// 获取监狱中最近要结束的时间
    /// </summary>
    public static long GetNearestEndTime()
    {
        // Only end times strictly later than the current game time count. For example, game time
        // 5000 with ends 4600, 8200 and 6000 returns 6000. With no future end time the result is
        // long.MaxValue, which callers must read as "nothing pending".
        List<JailBrief> jail_list = GetJailBriefList();
        long game_time = TimerManager.GameTime();
        long min_end_time = long.MaxValue;
        foreach (JailBrief jail in jail_list)
        {
            long end_time = jail.m_jail_action_time.m_end_time;
            if (end_time - game_time > 0 && end_time < min_end_time)
                min_end_time = end_time;
        }
        return min_end_time;
    }

    /// <summary>
    /// 请求获取监狱信息
    /// </summary>
    /// <param name="map_tile_base">地图对象</param>
    /// <returns>MdNetParam</returns>
    public static MdNetParam RequestPrisonInfo(MapTileBase map_tile_base)
    {
        // Only builds the parameters; it does not send them. key0, key1 and key2 carry the tile's
        // owner id, tile id and server id, in that order.
        MdNetParam md_net_param = new MdNetParam(Const.s_server_url, "prison_info", (int)GameConstDefine.NET_TYPE.NET_BUILD);
        md_net_param.AddParam("key0", map_tile_base.m_owner_id);
        md_net_param.AddParam("key1", map_tile_base.m_tile_id);
        md_net_param.AddParam("key2", map_tile_base.m_server_id);
        return md_net_param;
    }
}

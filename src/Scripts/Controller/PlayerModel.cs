/*
 * Keeps the local player's state. It parses server player JSON into PlayerDetail and caches the
 * player's own detail, reparsing only when the svr_player table's sequence number moves forward.
 * Level-up eligibility and experience progress are worked out from the lord experience list, whose
 * entries hold a cumulative threshold a0. It builds network requests for player info and for
 * collecting the level-up reward. It also tracks a help-bubble flag whose clearing is sent to the
 * server and retried after failure. Clear must run before the first read, because it creates the
 * initial empty PlayerDetail and resets the sequence counters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
// using Debuger = SimpleDebuger;  (Debuger is the global SimpleDebuger now)

public class HeroUpgradeTipHelper : MonoBehaviour
{
}

/// <summary>
/// All members are static, so there is a single shared player state for the whole program.
/// </summary>
public class PlayerModel
{
    /// <summary>
    /// Sequence number of the svr_player table at the time it was last parsed into m_user_update.
    /// </summary>
    public static long m_user_update_seq;
    static PlayerDetail m_user_update;
    static int m_age_update_seq;
    static int m_age;
    /// <summary>
    /// Help-bubble state: 0 or 1 as read from the server's "has_help_bubble" field, or 2 while a
    /// local clear is waiting for the server to confirm.
    /// </summary>
    static int s_hlep_bubble_status;
    static bool m_upgrade_showing = false;

    /// <summary>
    /// Resetting the sequence numbers to 0 makes the next GetSelfPlayerDetail reparse the table.
    /// Each call adds another HeroUpgradeTipHelper component to the manager object.
    /// </summary>
    public static void Clear()
    {
        m_user_update_seq = 0;
        m_age_update_seq = 0;
        m_age = 0;
        m_upgrade_showing = false;
        m_user_update = new PlayerDetail();
        HeroUpgradeTipHelper helper = Manager.GetManagerObj().AddComponent<HeroUpgradeTipHelper>();
    }

    /// <summary>
    /// Reparses only when the table's sequence number is higher than the one last parsed; for
    /// example, a stored 5 against a table at 6 reparses and stores 6. When the table is absent,
    /// the previously cached detail is returned.
    /// </summary>
    public static PlayerDetail GetSelfPlayerDetail()
    {
        DataTable player_table = DataManager.GetTable("svr_player");
        if (player_table != null && m_user_update_seq < player_table.m_seq_num)
        {
            m_user_update = ParsePlayerDetail(player_table.m_data);
            m_user_update_seq = player_table.m_seq_num;
        }
        return m_user_update;
    }

    /// <summary>
    /// Reads "age" as a number when the table's sequence number is ahead of m_age_update_seq;
    /// otherwise it returns the last value read.
    /// </summary>
    public static int Age()
    {
        DataTable player_table = DataManager.GetTable("svr_player");
        if (player_table != null && m_age_update_seq < player_table.m_seq_num)
        {
            if (player_table.m_data.HasField("age"))
            {
                m_age = (int)player_table.m_data["age"].n;
            }
        }

        return m_age;
    }

    /// <summary>
    /// Uses the first element of svr_player_info_list; a missing table or an empty list returns a
    /// new, unfilled PlayerDetail.
    /// </summary>
    public static PlayerDetail GetOtherPlayerDetail()
    {
        PlayerDetail player_detail = new PlayerDetail();
        DataTable player_table = DataManager.GetTable("svr_player_info_list");
        if (player_table != null)
        {
            JSONObject player_json = player_table.m_data;
            if (player_json.list_count > 0)
            {
                player_detail = ParsePlayerDetail(player_json[0]);
            }
        }
        return player_detail;
    }

    //request_player_detail
    public static MdNetParam RequestPlayerDetail(int user_id)
    {
        // Builds a player_info_get request with the target user id as key0; the caller is
        // responsible for sending it.
        MdNetParam req_player_detail = new MdNetParam(
            Const.s_server_url, "player_info_get", 23, false, false, false, false, false);
        req_player_detail.AddParam("key0", user_id);
        return req_player_detail;
    }

    /// <summary>
    /// If experience has reached the last list entry's a0, levelling is allowed only below the top
    /// index: with 31 entries, level 29 gives true and level 30 gives false. Otherwise experience
    /// is compared with m_level_up_exp, the next level's threshold set in ParsePlayerDetail, and a
    /// level of 0 is never eligible.
    /// </summary>
    public static bool CanLevelUp()
    {
        PlayerDetail player_detail = PlayerModel.GetSelfPlayerDetail();
        List<GameBaseData.LordExp> lord_exp = GameData.GetLordExpList();
        if (lord_exp.Count > 0)
        {
            if (player_detail.m_exp >= lord_exp[lord_exp.Count - 1].a0)
            {
                if (player_detail.m_level < lord_exp.Count - 1)
                {
                    return true;
                }
                return false;
            }
        }
        if (player_detail.m_exp >= player_detail.m_level_up_exp && player_detail.m_level > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True only when one level-up is possible and experience also reaches the threshold of level +
    /// 2; for example, at level 10 it checks entry 12.
    /// </summary>
    public static bool CanLevelUpMoreTimes()
    {
        if (CanLevelUp())
        {
            PlayerDetail player_detail = PlayerModel.GetSelfPlayerDetail();
            GameBaseData.LordExp next_lord_exp = default(GameBaseData.LordExp);
            if (GameData.TryGetLordExpById(player_detail.m_level + 2, ref next_lord_exp))
            {
                if (player_detail.m_exp >= next_lord_exp.a0)
                    return true;
            }
        }
        return false;
    }

    //get_level_up_reward
    public static List<Reward> GetLevelUpReward()
    {
        // The reward list belongs to the level-up quest for the current level; it returns null,
        // with a log, when that quest has no reward list.
        int player_level = PlayerModel.GetSelfPlayerDetail().m_level;
        QuestDetail quest_detail = QuestModel.GetLevelUpQuestDetail(player_level);
        if (quest_detail.m_reward_list == null)
        {
            Debuger.LogError("level up quest not exist: " + player_level);
            return null;
        }
        return quest_detail.m_reward_list;
    }

    //get_player_icon_list
    public static List<SelectIconItem> GetPlayerIconList()
    {
        // The icon range defaults to 0 to 0 when the basic range entry is missing; list[0] is the
        // minimum and list[1] the maximum.
        int min_icon_id = 0;
        int max_icon_id_ = 0;
        GameBaseData.BasicRange icon_id_range = default(GameBaseData.BasicRange);
        if (GameData.TryGetBasicRangeById((int)GameBaseData.BasicId.BASIC_ICON_ID_ES, ref icon_id_range))
        {
            min_icon_id = icon_id_range.list[0];
            max_icon_id_ = icon_id_range.list[1];
        }
        List<SelectIconItem> ret = new List<SelectIconItem>();
        ret.AddRange(DataUtil.GetIconListByType(41, min_icon_id, max_icon_id_));

        // Unlocked lord images are appended after the standard icon range.
        JSONObject unlock_lord_image_json = UserData.GetUnlockLordImage();
        ret.AddRange(ParseUnlockLordIamge(unlock_lord_image_json));
        return ret;
    }

    /// <summary>
    /// An invalid JSON array gives an empty list. Each element's "id" becomes the icon id and the
    /// player icon name, and elements without "id" are still added.
    /// </summary>
    public static List<SelectIconItem> ParseUnlockLordIamge(JSONObject unlock_lord_image_json)
    {
        List<SelectIconItem> icon_list = new List<SelectIconItem>();
        SelectIconItem item = new SelectIconItem();
        if (JSONObject.IsValid(unlock_lord_image_json))
        {
            for (int i = 0, size = unlock_lord_image_json.list_count; i < size; ++i)
            {
                JSONObject json = unlock_lord_image_json[i];
                if (json.HasField("id"))
                {
                    item.m_id = (int)json["id"].l;
                    item.m_icon_name = DataUtil.GetIconName(ICON_TYPE.PLAYER, item.m_id);
                }
                icon_list.Add(item);
            }
        }
        return icon_list;
    }

    //request_collect_level_up_reward
    public static MdNetParam RequestCollectLevelUpReward()
    {
        // The level sent is the current level, read when the request is built rather than when it
        // is sent.
        MdNetParam req_collect_reward = new MdNetParam(Const.s_server_url, "lord_level_up", 0, false, false, false, false, false);
        int player_level = GetSelfPlayerDetail().m_level;
        req_collect_reward.AddParam("key0", player_level);
        return req_collect_reward;
    }

    /// <summary>
    /// Invalid input returns a default-constructed PlayerDetail. Level-dependent fields are
    /// computed from the lord experience list while parsing, so the result depends on GameData
    /// being loaded.
    /// </summary>
    public static PlayerDetail ParsePlayerDetail(JSONObject data)
    {
        PlayerDetail player_detail = new PlayerDetail();
        if (JSONObject.IsValid(data))
        {
            player_detail.m_svr_id = (int)data["sid"].l;
            player_detail.m_user_id = (int)data["uid"].l;
            player_detail.m_kindom_id = (int)data["ksid"].l;
            player_detail.m_csid = (int)data["csid"].l;
            player_detail.m_user_name = data["uname"].str;
            player_detail.m_alliance_name = data["alname"].str;
            player_detail.m_alliance_nick_name = data["al_nick_name"].str;
            player_detail.m_alliance_id = (int)data["aid"].l;
            player_detail.m_alliance_position_id = (int)data["alpos"].l;
            player_detail.m_last_online_time = data["utime"].l;
            // Online means the last update time is less than 300 behind the game clock: utime 1000
            // counts as online at game time 1250 but not at 1300.
            player_detail.m_is_on_line = ((player_detail.m_last_online_time + 300L) > TimerManager.GameTime());
            player_detail.m_status = (int)data["status"].l;
            player_detail.m_exp = (int)data["exp"].l;
            player_detail.m_level = (int)data["level"].l;
            GameBaseData.LordExp level_up_exp = default(GameBaseData.LordExp);
            // Holds the next level's cumulative threshold; it stays 0 when no entry exists for
            // level + 1.
            if (GameData.TryGetLordExpById(player_detail.m_level + 1, ref level_up_exp))
            {
                player_detail.m_level_up_exp = (int)level_up_exp.a0;
            }
            player_detail.m_force = data["force"].l;
            player_detail.m_force_got = data["force_got"].l;
            player_detail.m_force_kill = data["force_kill"].l;
            player_detail.m_beg_alliance_id = (int)data["req_al"].l;
            // Daily loyalty comes from a basic factor, not from the player JSON; the other loyalty
            // values are al_stat elements 1 to 4, and element 0 is not read.
            player_detail.m_daily_loyalty = GameData.GetBasicFactor((int)GameBaseData.BasicId.DAILY_ALLIANCE_LOYAL);
            player_detail.m_today_loyalty = (int)data["al_stat"][1].l;
            player_detail.m_cur_loyalty = (int)data["al_stat"][2].l;
            player_detail.m_total_loyalty = (int)data["al_stat"][3].l;
            player_detail.m_cost_loyalty = (int)data["al_stat"][4].l;
            player_detail.m_vip_point = (int)data["vip_point"].l;
            player_detail.m_real_vip_level = (int)data["vip_level"].l;
            player_detail.m_vip_stage = (int)data["vip_stage"].l;
            int cur_stage_max_level = VipModel.GetStageMaxLevel(player_detail.m_vip_stage);
            // The VIP level is capped at the stage maximum: real level 12 with a stage maximum of
            // 10 gives 10, and real level 8 gives 8.
            player_detail.m_vip_level = (cur_stage_max_level <= player_detail.m_real_vip_level) ? cur_stage_max_level : player_detail.m_real_vip_level;
            player_detail.m_vip_end_time = data["vip_etime"].l;
            player_detail.m_player_icon_id = (int)data["avatar"].l;
            player_detail.m_player_icon_name = DataUtil.GetIconName(ICON_TYPE.PLAYER, player_detail.m_player_icon_id);
            player_detail.m_city_pos = (int)data["city_pos"].l;
            player_detail.m_age = (int)data["age"].n;

            if (data.HasField("reinforce"))
            {
                // The reinforce array order is queue count, queue limit, count, limit; the fields
                // are left unset when "reinforce" is absent.
                player_detail.m_reinforce_queue_num = data["reinforce"][0].n1;
                player_detail.m_reinforce_queue_limit = data["reinforce"][1].n1;
                player_detail.m_reinfoce_num = data["reinforce"][2].n1;
                player_detail.m_reinforce_limit = data["reinforce"][3].n1;
            }

            player_detail.m_purple_coin_num = (int)data["doubloon"].l;
            player_detail.m_can_invite = (int)data["can_invite"].l == 1;

            // new hand alliance
            player_detail.m_newhand_alliance_status = 0;
            // The status stays 0 when the server omits the field.
            if (data.HasField("new_al_status"))
            {
                player_detail.m_newhand_alliance_status = data["new_al_status"].n1;
            }

            // True only when the field exists and equals 1.
            if (data.HasField("has_dragon") && (int)data["has_dragon"].l == 1)
            {
                player_detail.m_has_dragon = true;
            }
            else
            {
                player_detail.m_has_dragon = false;
            }

            // A captor brief is always attached, so callers can read it without a null check even
            // when there is no dragon or no capture.
            HeroCaptorBrief captor_brief = new HeroCaptorBrief();
            player_detail.m_hero_captor_brief = captor_brief;
            if (data.HasField("has_dragon") && (int)data["has_dragon"].l == 1 && data.HasField("has_dragon"))
            {
                if (JSONObject.IsValid(data["dragon"]))
                {
                    JSONObject dragon = data["dragon"];
                    player_detail.m_hero_name = dragon["name"].str;
                    player_detail.m_hero_lv = (int)dragon["lv"].l;
                    player_detail.m_hero_icon_id = (int)dragon["avatar"].l;
                    player_detail.m_hero_status = (int)dragon["status"].l;
                    player_detail.m_hero_icon_name = DataUtil.GetIconName(ICON_TYPE.DRAGON_SMALL, player_detail.m_hero_icon_id);
                    player_detail.m_hero_icon_name_big = DataUtil.GetIconName(ICON_TYPE.DRAGON_BIG, player_detail.m_hero_icon_id);
                    player_detail.m_equip_json = dragon["equip"];
                    // Capture info is read only for the captured, waiting-for-water and drowned
                    // states.
                    if (player_detail.m_hero_status == (int)DRAGON_STATUS.CAPTURED
                        || player_detail.m_hero_status == (int)DRAGON_STATUS.WAITING_FOR_WATER
                        || player_detail.m_hero_status == (int)DRAGON_STATUS.DROWN)
                    {
                        // Read only when capture_info is present, valid and non-empty; otherwise
                        // the brief keeps its default values.
                        if (dragon.HasField("capture_info") && JSONObject.IsValid(dragon["capture_info"]) && dragon["capture_info"].list_count > 0)
                        {
                            player_detail.m_hero_captor_brief.m_uid = dragon["capture_info"]["uid"].l;
                            player_detail.m_hero_captor_brief.m_alliance_nickname = dragon["capture_info"]["al_nick"].str;
                            player_detail.m_hero_captor_brief.m_playr_name = dragon["capture_info"]["uname"].str;
                            player_detail.m_hero_captor_brief.m_join_time = dragon["capture_info"]["join_time"].l;
                            player_detail.m_hero_captor_brief.m_can_kill_time = dragon["capture_info"]["can_kill_time"].l;
                            player_detail.m_hero_captor_brief.m_auto_release_time = dragon["capture_info"]["auto_release_time"].l;
                            player_detail.m_hero_captor_brief.m_pos_id = (int)dragon["capture_info"]["pos"].l;
                            // A missing sid is taken to mean the captor is on the current server.
                            if (dragon["capture_info"].HasField("sid"))
                            {
                                player_detail.m_hero_captor_brief.m_sid = (int)dragon["capture_info"]["sid"].l;
                            }
                            else
                            {
                                player_detail.m_hero_captor_brief.m_sid = UserData.GetServerId();
                            }
                            // The server flag is inverted here: 0 gives true and any other value
                            // gives false.
                            player_detail.m_hero_captor_brief.m_can_kill = (int)dragon["capture_info"]["can_kill"].l == 0 ? true : false;
                            // For a drowned dragon that cannot be killed, the can-kill time is
                            // replaced by the join time.
                            if (player_detail.m_hero_status == (int)DRAGON_STATUS.DROWN && player_detail.m_hero_captor_brief.m_can_kill == false)
                            {
                                player_detail.m_hero_captor_brief.m_can_kill_time = player_detail.m_hero_captor_brief.m_join_time;
                            }
                        }
                    }
                }
            }

            List<GameBaseData.LordExp> lord_exp_list = new List<GameBaseData.LordExp>();
            lord_exp_list = GameData.GetLordExpList();
            // The top level is the last index of the list; for example, 31 entries give a top
            // level of 30.
            player_detail.m_top_level = lord_exp_list.Count - 1;
            player_detail.m_total_point = 0;
            GameBaseData.LordExp cur_lord_exp = default(GameBaseData.LordExp);
            // Total points come from the current level entry's a1 and stay 0 when there is no such
            // entry.
            if (GameData.TryGetLordExpById(player_detail.m_level, ref cur_lord_exp))
            {
                player_detail.m_total_point = cur_lord_exp.a1;
            }

            player_detail.m_remain_point = UserData.GetLordRemainPoint();
            // At level 0 the progress fields below are left unset.
            if (player_detail.m_level == 0)
            {
                Debuger.LogError("GetSelfHeroDetail: error hero level");
            }
            else
            {
                if (player_detail.m_level < player_detail.m_top_level)
                {
                    GameBaseData.LordExp next_level_exp = default(GameBaseData.LordExp);
                    GameBaseData.LordExp cur_level_exp = default(GameBaseData.LordExp);
                    if (GameData.TryGetLordExpById(player_detail.m_level + 1, ref next_level_exp) &&
                    GameData.TryGetLordExpById(player_detail.m_level, ref cur_level_exp))
                    {
                        // Example: level 5 has a0 1000, level 6 has a0 1600 and exp is 1300,
                        // giving m_next_level_exp 600 and m_cur_level_exp 300.
                        player_detail.m_next_level_exp = (int)(next_level_exp.a0 - cur_level_exp.a0);
                        // 当前等级已获得的经验 = 玩家经验 - 当前等级需要的累计经验,所以要减去
                        player_detail.m_cur_level_exp = (int)(player_detail.m_exp - cur_level_exp.a0);
                    }
                }
                else
                {
                    // At or past the top level, both fields get the last threshold, so current
                    // progress equals what is needed (a full ratio).
                    if (lord_exp_list.Count > 0)
                    {
                        GameBaseData.LordExp last_lord_exp = lord_exp_list[(lord_exp_list.Count - 1)];
                        player_detail.m_next_level_exp = (int)last_lord_exp.a0;
                        player_detail.m_cur_level_exp = (int)lord_exp_list[(lord_exp_list.Count - 1)].a0;
                    }
                }
            }

            JSONObject key_json = new JSONObject();
            Dictionary<int, List<long>> stat_data = new Dictionary<int, List<long>>();
            // Each child of "key" becomes a List<long> stored under its position index (0, 1,
            // ...), not under its key name.
            if (data.HasField("key"))
            {
                key_json = data["key"];
                if (JSONObject.IsValid(key_json))
                {
                    for (int i = 0, size = key_json.keys_count; i < size; ++i)
                    {
                        JSONObject line_data = key_json[i];
                        List<long> line_list = new List<long>();
                        for (int j = 0; j < line_data.list_count; ++j)
                        {
                            line_list.Add(line_data[j].l);
                        }
                        stat_data.Add(i, line_list);
                    }
                }
            }
            player_detail.m_stat_data = stat_data;
        }
        return player_detail;
    }

    public static bool HasRemainPoint()
    {
        return UserData.GetLordRemainPoint() > 0;
    }

    public static long GetDragonStatusUpdateTime()
    {
        // Gives -1 unless the dragon is waiting for water (can-kill time) or drowned (auto-release
        // time).
        long dragon_update_time = -1L;
        PlayerDetail player_detail = GetSelfPlayerDetail();
        if (player_detail.m_hero_status == (int)DRAGON_STATUS.WAITING_FOR_WATER)
        {
            dragon_update_time = player_detail.m_hero_captor_brief.m_can_kill_time;
        }
        else if (player_detail.m_hero_status == (int)DRAGON_STATUS.DROWN)
        {
            dragon_update_time = player_detail.m_hero_captor_brief.m_auto_release_time;
        }
        long energe_recovery_time = UserData.GetEnergyRecoveryTime();
        // A positive energy recovery time wins when it is earlier or no dragon time exists: dragon
        // 500 and energy 400 give 400, while dragon -1 and energy 0 stay -1.
        if (energe_recovery_time > 0 && (dragon_update_time == -1 || dragon_update_time > energe_recovery_time))
        {
            dragon_update_time = energe_recovery_time;
        }
        return dragon_update_time;
    }

    public static bool HasHelpBubble()
    {
        // While a local clear is pending (2), this returns false without reading the table, so
        // stale server data cannot bring the bubble back.
        if (s_hlep_bubble_status == 2)
        {
            return false;
        }
        DataTable stat_table = DataManager.GetTable("svr_stat");
        JSONObject data = stat_table != null ? stat_table.m_data : null;
        if (stat_table != null && JSONObject.IsValid(data))
        {
            if (data.HasField("has_help_bubble"))
            {
                // The server value is stored, so ClearHelpBubble acts only after this has seen a
                // 1.
                s_hlep_bubble_status = data["has_help_bubble"].n1;
                bool has = (s_hlep_bubble_status ==1);
                return has;
            }
        }

        return false;
    }

    /// <summary>
    /// Acts only when the bubble is showing: it marks the clear as pending, broadcasts a city list
    /// update, then starts the server request.
    /// </summary>
    public static void ClearHelpBubble()
    {
        if (s_hlep_bubble_status == 1)
        {
            s_hlep_bubble_status = 2;
            MsgManager.Broadcast(MsgHelper.Action("data", "action_svr_city_list_update"), null);
            ClearHelpBubbleCallback();
        }
    }

    private static void ClearHelpBubbleCallback()
    {
        // Stops the retry loop once the status is no longer 2, for example after a successful
        // request has set it to 0.
        if (s_hlep_bubble_status != 2)
        {
            return;
        }

        MdNetParam req_param = new MdNetParam(
            Const.s_server_url, "clear_help_bubble", 0, false, false, false, false, false);

        req_param.m_suc_callback = (NetParam arg1) =>
        {
            // Setting 0 lets HasHelpBubble read the server flag again.
            s_hlep_bubble_status = 0;
        };

        req_param.m_fail_callback = (NetParam arg1) =>
        {
            // On failure a retry is scheduled for 3 later on the game clock, and this repeats
            // until a request succeeds.
            TimerInfo timer = new TimerInfo(TimerManager.GameTime() + 3, null, -1, null);
            timer.m_call_back = (Hashtable arg) =>
            {
                ClearHelpBubbleCallback();
            };
            TimerManager.AddTimer(timer);
        };

        NetProtocol.AsyncRequest(req_param);
    }

    public static bool UpgradeShowing
    {
        get
        {
            return m_upgrade_showing;
        }
        set
        {
            m_upgrade_showing = value;
        }
    }
}

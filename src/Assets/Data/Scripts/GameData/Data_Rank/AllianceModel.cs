/*
 * Static data layer for the alliance screens. Its Get* and Is* methods read the JSON that
 * UserData, DataManager and the config tables (GameData, DocmData) currently hold and turn it into
 * view objects such as AllianceDetail, AllianceBrief, PlayerBrief, AllianceGift, AllianceStoreItem
 * and AllianceResourceHelp. Its Request* methods only build and return an MdNetParam naming a
 * server interface and its key0..keyN arguments; none of them sends anything, so a Get* method
 * shows only data already received. The one piece of state kept here is m_gift_dic, which
 * GetAllianceGiftList fills and reuses across calls and CleanGiftDic empties. RequestHelpFriend
 * and RequestHelpAllFriend also rewrite local tables ahead of the reply and register those tables
 * with the request for cleanup.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// 联盟联系类
/// 负责所有与联盟相关的数据
/// </summary>
public class AllianceModel
{
    /// <summary>
    /// Cache of parsed gifts keyed by gift id. GetAllianceGiftList returns the cached object
    /// whenever a gift's status is unchanged and rebuilds it otherwise, so callers may receive the
    /// same AllianceGift instance across calls. CleanGiftDic is the only place that empties it.
    /// </summary>
    static Dictionary<long, AllianceGift> m_gift_dic = new Dictionary<long, AllianceGift>();

    #region Base
    /// <summary>
    /// 初始化联盟数据联系类
    /// </summary>
    public static int Initialize()
    {
        // Nothing is prepared here; the method always returns 0.
        return 0;
    }

    /// <summary>
    /// 判断是否加入了联盟
    /// </summary>
    public static bool HasJoin()
    {
        // Any id of 0 or below counts as not being in an alliance, the same rule IsValidId
        // applies.
        return UserData.GetAllianceId() > 0;
    }

    /// <summary>
    /// 判断联盟ID是否合法
    /// </summary>
    public static bool IsValidId(int id)
    {
        return id > 0;
    }

    /// <summary>
    /// 获取自己联盟ID
    /// </summary>
    public static int AllianceId()
    {
        return UserData.GetAllianceId();
    }

    /// <summary>
    /// 判断是否首次加入联盟
    /// </summary>
    public static bool IsFirstJoin()
    {
        return UserData.IsFirstJoinAlliance();
    }

    /// <summary>
    /// 获取联盟标题类型
    /// </summary>
    public static int GetAllianceTitleType()
    {
        // Derives the title type from the manor type: the throne case 20 is mapped to 0. The
        // province case 111 and the no-match case -1 pass through unchanged.
        int type = GetAllianceManorType();
        switch (type)
        {
            case 20:
                type = 0;
                break;
            default:
                break;
        }
        return type;
    }

    public static int GetAllianceManorType()
    {
        // Stays -1 when the alliance JSON is invalid or when throne_pos matches neither the fixed
        // throne position nor any province position.
        int type = -1;
        JSONObject alliance_json = UserData.GetAllianceJson();
        if (JSONObject.IsValid(alliance_json))
        {
            int throne_pos = (int)alliance_json["throne_pos"].l;

            // The fixed position is checked before the province list, so it wins even if that list
            // also contains it.
            if (throne_pos == 2500600)
            {
                return 20;
            }
            else
            {
                // Linear scan over Const.MAP_PROVINCE_POS_LIST; the first equal entry returns 111
                // and the rest of the list is not examined.
                for (int i = 0, icnt = Const.MAP_PROVINCE_POS_LIST.Count; i < icnt; ++i)
                {
                    int pos = Const.MAP_PROVINCE_POS_LIST[i];
                    if (Const.MAP_PROVINCE_POS_LIST[i] == throne_pos)
                    {
                        return 111;
                    }
                }

            }
        }
        return type;
    }

    /// <summary>
    /// 根据联盟职务获取职务上限
    /// </summary>
    public static int GetAlliancePosNumLimit(int pos, bool for_newhand = false)
    {
        int id;
        // Maps an alliance position to the basic-factor id that holds its member cap, so the
        // limits come from config and not from code. Example: position 5 reads factor 73.
        switch (pos)
        {
            case 6:
                id = 72;
                break;
            case 5:
                id = 73;
                break;
            case 4:
                id = 74;
                break;
            case 3:
                id = 75;
                break;
            // Position 1 reads factor 76 normally and factor 93 when for_newhand is set. Factor 93
            // is also the member limit GetSelfAlliance and ParseAllianceBrief use for newhand
            // alliances.
            case 1:
                {
                    id = 76;
                    if (for_newhand)
                    {
                        id = 93;
                    }
                    break;
                }
            default:
                // Positions 2 and anything else fall here, and -1 is passed to GetBasicFactor as
                // the factor id.
                id = -1;
                break;
        }
        return GameData.GetBasicFactor(id);
    }

    /// <summary>
    /// 根据联盟职务获取当前职务人数
    /// </summary>
    public static int GetAlliancePosNum(int pos)
    {
        // Counts the cached members whose alpos equals pos; the count is 0 when the member list is
        // invalid or empty.
        int num = 0;
        JSONObject d = UserData.GetAllianceMemberList();
        if (JSONObject.IsValid(d))
        {
            for (int i = 0, icnt = d.list_count; i < icnt; ++i)
            {
                JSONObject member = d[i];
                if ((int)member["alpos"].l == pos)
                {
                    ++num;
                }
            }
        }
        return num;
    }
    #endregion

    #region Infomation
    /// <summary>
    /// 取本联盟信息
    /// </summary>
    public static AllianceDetail GetSelfAlliance()
    {
        AllianceDetail data = new AllianceDetail();
        // m_id -1 marks "no data". It is what the caller gets back when the alliance JSON is
        // invalid or the gift config is missing, because both early exits leave it unchanged.
        data.m_id = -1;
        JSONObject data_basic = UserData.GetAllianceJson();
        JSONObject data_throne = UserData.GetManorJson();
        GameBaseData.AllianceGift gift_data = new GameBaseData.AllianceGift();
        // The gift config supplies the cumulative point thresholds used for the gift level below.
        // Without it the whole detail is abandoned, even if the alliance JSON itself is valid.
        bool gift_result = GameData.TryGetAllianceGift(ref gift_data);
        if (JSONObject.IsValid(data_basic))
        {
            if (!gift_result)
            {
                return data;
            }

            // The "base" array is positional: 0 id, 1 name, 2 owner id, 3 owner name, 4
            // description, 5 notice, 6 member count, 7 force, 8 join policy, 9 language. Further
            // on come 10 gift points, 11 loyalty, 12 flag, 13 nickname, 14 server id and an
            // optional 15 newhand flag.
            data.m_id = (int)data_basic["base"][0].l;
            data.m_name = data_basic["base"][1].str;
            data.m_owner_id = (int)data_basic["base"][2].l;
            data.m_owner_name = data_basic["base"][3].str;
            data.m_desc = DataUtil.ReFormatString(data_basic["base"][4].str);
            // An empty description, after ReFormatString, is replaced by the config label 28203 so
            // the UI never shows a blank text. The notice gets the same treatment with label
            // 28218.
            if (string.IsNullOrEmpty(data.m_desc))
            {
                data.m_desc = DocmData.GetLabel(28203);
            }
            data.m_notice = DataUtil.ReFormatString(data_basic["base"][5].str);
            if (string.IsNullOrEmpty(data.m_notice))
            {
                data.m_notice = DocmData.GetLabel(28218);
            }
            data.m_member_num = (int)data_basic["base"][6].l;
            data.m_force = data_basic["base"][7].l;
            // A join policy of 0 means applicants need approval. RequestChangeJoinPolicy writes
            // the inverse mapping, sending 0 when need_verify is true.
            data.m_need_verify = data_basic["base"][8].l == 0;
            data.m_language_id = (int)data_basic["base"][9].l;
            data.m_apply_num = (int)data_basic["al_join_req_num"].l;
            // Unlike the other counts, the helpable count is not stored in the alliance JSON. It
            // is computed live from the action list by GetCanHelpNum.
            data.m_can_help_num = GetCanHelpNum();
            data.m_msg_wall_num = (int)data_basic["wall_msg_num"].l;
            data.m_assistance_num = (int)data_basic["can_assist_num"].l;
            // The throne position comes from the separate manor JSON, not from the alliance JSON.
            data.m_throne_pos = data_throne["pos"].n1;
            List<Title> king_list = ManorModel.GetKingList(data.m_owner_id);
            // Status is 2 when ManorModel reports at least one king title for the owner and 0
            // otherwise; no other value is set here.
            data.m_throne_status = king_list.Count > 0 ? 2 : 0;
            // If the manor's alliance id equals this alliance, the throne server is the map server
            // currently in use. Otherwise it falls back to the first king title's server. With
            // neither, m_throne_sid keeps its default.
            if (data_throne["alid"].n1 == data.m_id)
            {
                data.m_throne_sid = MapModel.GetMapSvrId();
            }
            else if (king_list.Count > 0)
            {
                data.m_throne_sid = king_list[0].m_title_sid;
            }
            data.m_al_star = 0;
            if (data_basic.HasField("al_star"))
            {
                data.m_al_star = (int)data_basic["al_star"].l;
            }
            // A missing hive_pos field and a stored 0 are treated alike: both become the fixed
            // default position 2500600.
            data.m_hive_pos = !data_basic.HasField("hive_pos") ? 0 : (int)data_basic["hive_pos"].l;
            if (data.m_hive_pos == 0)
            {
                data.m_hive_pos = 2500600;
            }
            // Without a hive_svr field, the player's own server id is assumed.
            data.m_hive_svr = !data_basic.HasField("hive_svr") ? UserData.GetServerId() : (int)data_basic["hive_svr"].l;
            // Setting the hive is allowed only when hive_status is present and equals 1.
            data.m_can_set_hive = data_basic.HasField("hive_status") && (int)data_basic["hive_status"].l == 1;
            data.m_cur_loyalty = data_basic["base"][11].l;
            long cur_gift_cnt = data_basic["base"][10].l;
            // Assumed true until the threshold loop below finds a threshold not yet reached.
            data.m_is_top_gift_level = true;

            data.m_for_newhand = false;
            // Index 15 is read only when the array is long enough, so older base arrays without it
            // are parsed as ordinary alliances.
            if (data_basic["base"].list_count > 15)
            {
                data.m_for_newhand = data_basic["base"][15].l == 1;
            }
            // Newhand alliances drop their language, since -1 is shown through label 19 by
            // GetLanguageDesc, and take member limit factor 93 instead of factor 7.
            if (data.m_for_newhand)
            {
                data.m_language_id = -1;
                data.m_member_limit = GameData.GetBasicFactor(93);
            }
            else
            {
                data.m_member_limit = GameData.GetBasicFactor(7);
            }

            data.m_flag_id = (int)data_basic["base"][12].l;
            data.m_flag_small_icon_name = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_FLAG_SMALL, data.m_flag_id);
            data.m_flag_big_icon_name = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_FLAG_BIG, data.m_flag_id);
            data.m_nick_name = data_basic["base"][13].str;
            data.m_sid = data_basic["base"][14].n1; //联盟的服务器id
            // a0 holds cumulative point thresholds. The level is the index of the first threshold
            // not yet reached, and both progress values are made relative to the previous
            // threshold. Example: a0 = [100, 300, 600] and 350 points gives level 2, 50 of 300
            // points. With 40 points it gives level 0, 40 of 100. With 600 or more it gives level
            // 3, which is a0.Count, and m_is_top_gift_level stays true.
            data.m_gift_level = gift_data.a0.Count;
            for (int i = 0, icnt = gift_data.a0.Count; i < icnt; i++)
            {
                if (cur_gift_cnt < gift_data.a0[i])
                {
                    data.m_gift_level = i;
                    data.m_gift_level_up_point = gift_data.a0[i];
                    data.m_gift_cur_level_point = cur_gift_cnt; 
                    if(i>0)
                    {
                        data.m_gift_cur_level_point = data.m_gift_cur_level_point - gift_data.a0[i - 1];
                        data.m_gift_level_up_point = data.m_gift_level_up_point - gift_data.a0[i - 1];
                    }
                    data.m_is_top_gift_level = false;
                    break;
                }
            }
            data.m_gift_num = (int)data_basic["al_gift_can_open_num"].l;
        }
        return data;
    }

    /// <summary>
    /// 获取联盟可帮助人数
    /// </summary>
    public static int GetCanHelpNum()
    {
        // Counts actions of relation 2 that accept help and are not yet fully helped, excluding
        // the player's own. The help badge number therefore never counts one's own requests.
        List<ActionDetail> action_list = ActionModel.GetActionDetailListByRelation(2);
        int num = 0;
        for (int i = 0; i < action_list.Count; ++i)
        {
            ActionDetail action = action_list[i];
            // m_total_can_help of 0 means the action takes no help at all; the second test drops
            // actions already at their help cap.
            if (action.m_total_can_help > 0 && action.m_cur_get_help < action.m_total_can_help)
            {
                if (action.m_source_user_id != UserData.GetUserId())
                {
                    ++num;
                }
            }
        }
        return num;
    }

    public static List<ActionDetail> GetAcitonDetailHelpList()
    {
        // Same filter as GetCanHelpNum except that the player's own actions are kept, so the list
        // can show them as well.
        List<ActionDetail> origion_list = new List<ActionDetail>();
        List<ActionDetail> action_list = ActionModel.GetActionDetailListByRelation(2);

        for (int i = 0, icnt = action_list.Count; i < icnt; ++i)
        {
            ActionDetail action = action_list[i];

            if (action.m_total_can_help > 0 && action.m_cur_get_help < action.m_total_can_help)
            {
                origion_list.Add(action);
            }
        }

        int self_id = UserData.GetUserId();
        //comparison
        origion_list.Sort((ActionDetail x, ActionDetail y) =>
        {
            // Sort rule: the player's own actions come first, then everything by newest
            // m_time_begin. Example: own action begun at 50 and others begun at 80 and 70 sort as
            // own(50), 80, 70.
            if (x.m_source_user_id != y.m_source_user_id)
            {
                if (x.m_source_user_id == UserData.GetUserId())
                {
                    return -1;
                }
                else if (y.m_source_user_id == UserData.GetUserId())
                {
                    return 1;
                }
                else
                {
                    return y.m_time_begin.CompareTo(x.m_time_begin);
                }
            }
            else
            {
                return y.m_time_begin.CompareTo(x.m_time_begin);
            }
        });

        return origion_list;
    }

    /// <summary>
    /// 获取本联盟摘要
    /// </summary>
    public static AllianceBrief GetSelfAllianceBrief()
    {
        // Lighter sibling of GetSelfAlliance. It follows the same rules for "no data" (m_id -1),
        // for an empty description, for the join policy and for newhand alliances, but fills only
        // the fields an AllianceBrief carries.
        AllianceBrief data = new AllianceBrief();
        data.m_id = -1;
        JSONObject data_basic = UserData.GetAllianceJson();

        GameBaseData.AllianceGift gift_data = new GameBaseData.AllianceGift();
        bool gift_result = GameData.TryGetAllianceGift(ref gift_data);
        if (JSONObject.IsValid(data_basic))
        {
            if (!gift_result)
            {
                return data;
            }

            data.m_id = (int)data_basic["base"][0].l;
            data.m_name = data_basic["base"][1].str;
            data.m_owner_id = (int)data_basic["base"][2].l;
            data.m_owner_name = data_basic["base"][3].str;
            data.m_desc = DataUtil.ReFormatString(data_basic["base"][4].str);
            if (string.IsNullOrEmpty(data.m_desc))
            {
                data.m_desc = DocmData.GetLabel(28203);
            }
            data.m_member_num = (int)data_basic["base"][6].l;
            data.m_force = data_basic["base"][7].l;
            data.m_need_verify = data_basic["base"][8].l == 0;
            data.m_language_id = (int)data_basic["base"][9].l;
            data.m_al_star = 0;
            if (data_basic.HasField("al_star"))
            {
                data.m_al_star = (int)data_basic["al_star"].l;
            }
            long cur_gift_cnt = data_basic["base"][11].l;
            data.m_for_newhand = false;
            if (data_basic["base"].list_count > 15)
            {
                data.m_for_newhand = data_basic["base"][15].l == 1;
            }

            if (data.m_for_newhand)
            {
                data.m_language_id = -1;
                data.m_member_limit = GameData.GetBasicFactor(93);
                data.m_member_limit = 999;
            }
            else
            {
                data.m_member_limit = GameData.GetBasicFactor(7);
            }

            // The flag is read only when the base array has at least 14 entries; otherwise the
            // flag fields keep their defaults.
            if (data_basic["base"].list_count >= 14)
            {
                data.m_flag_id = (int)data_basic["base"][13].l;
                data.m_flag_small_icon_name = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_FLAG_SMALL, data.m_flag_id);
                data.m_flag_big_icon_name = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_FLAG_BIG, data.m_flag_id);
            }
            data.m_nick_name = data_basic["base"][14].str;
            // The gift level comes from the shared threshold search in GetGiftLevelByPoint instead
            // of the inline loop used by GetSelfAlliance.
            data.m_gift_level = GetGiftLevelByPoint(cur_gift_cnt);
        }
        return data;
    }

    /// <summary>
    /// 自己是否有权限管理本联盟
    /// </summary>
    public static bool CanManageAlliance()
    {
        // Positions 6 and 5 may manage the alliance. The id is read from the player detail, not
        // from the member list.
        int position = PlayerModel.GetSelfPlayerDetail().m_alliance_position_id;
        return position == 6 || position == 5;
    }

    public static bool IsAllianceChampions()
    {
        int position = PlayerModel.GetSelfPlayerDetail().m_alliance_position_id;
        // Only position 6 passes, the same top position that CanManageAlliance accepts together
        // with 5.
        return position == 6;
    }

    /// <summary>
    /// 获取另个联盟之关系
    /// </summary>
    public static int GetAllianceRelation(int aid)
    {
        // Returns the type of the first relation entry whose alid equals aid. It returns 0 when
        // the JSON is invalid or no entry matches, and 0 is also the value GetAllianceRelationDesc
        // labels with 28128.
        int status = 0;
        JSONObject data = UserData.GetAllianceRelationJson();
        if (JSONObject.IsValid(data))
        {
            for (int i = 0, icnt = data.list_count; i < icnt; ++i)
            {
                if (data[i]["alid"].l == aid)
                {
                    return (int)data[i]["type"].l;
                }
            }
        }
        return status;
    }

    /// <summary>
    /// 获取本联盟宿敌详情
    /// </summary>
    public static List<AllianceBrief> GetAllianceBriefHostiliyList(string match = "")
    {
        List<AllianceBrief> list = new List<AllianceBrief>();
        JSONObject json = UserData.GetAllianceHostiliyJson();
        // The match is lower-cased once and compared against lower-cased name and nickname. An
        // empty match is contained in every string, so the default "" returns the whole list.
        match = match.ToLower();
        if (JSONObject.IsValid(json))
        {
            json = json["list"];
            for (int i = 0, icnt = json.list_count; i < icnt; ++i)
            {
                string name = json[i]["alname"].str.ToLower();
                string nick = json[i]["al_nick"].str.ToLower();
                if (name.Contains(match) || nick.Contains(match))
                {
                    AllianceBrief brief = ParseAllianceBrief(json[i]);
                    // The rank is the 1-based position in the server list, taken before filtering
                    // and before the sort by force below. Example: if only entries 2 and 5 match,
                    // they keep ranks 2 and 5 whatever order the force sort puts them in.
                    brief.m_rank = i + 1;
                    list.Add(brief);
                }

            }
        }

        // Strongest first by m_force; the rank fields are not renumbered after this.
        list.Sort((AllianceBrief x, AllianceBrief y) =>
        {
            return y.m_force.CompareTo(x.m_force);
        });

        return list;
    }

    /// <summary>
    /// 获取本联盟友盟详情
    /// </summary>
    public static List<AllianceBrief> GetAllianceBriefFriendlyList(string match = "")
    {
        // Same filtering, ranking and force ordering as the hostility list, but reading the
        // friendly-alliance JSON.
        List<AllianceBrief> list = new List<AllianceBrief>();
        JSONObject json = UserData.GetAllianceFriendlyJson();
        match = match.ToLower();
        if (JSONObject.IsValid(json))
        {
            json = json["list"];
            for (int i = 0, icnt = json.list_count; i < icnt; ++i)
            {
                string name = json[i]["alname"].str.ToLower();
                string nick = json[i]["al_nick"].str.ToLower();
                if (name.Contains(match) || nick.Contains(match))
                {
                    AllianceBrief brief = ParseAllianceBrief(json[i]);
                    brief.m_rank = i + 1;
                    list.Add(brief);
                }

            }
        }

        list.Sort((AllianceBrief x, AllianceBrief y) =>
        {
            return y.m_force.CompareTo(x.m_force);
        });
        return list;
    }

    /// <summary>
    /// 请求新的一条关系
    /// </summary>
    public static MdNetParam RequestSetRelation(int aid, int relation, int owner_id)
    {
        // Arguments are sent positionally: key0 target alliance, key1 relation type, key2 owner
        // id. The relation values are the ones GetAllianceRelation later reads back.
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_diplomacy_set", 14, false, false, false, false, false);
        net_param.AddParam("key0", aid);
        net_param.AddParam("key1", relation);
        net_param.AddParam("key2", owner_id);
        return net_param;
    }

    /// <summary>
    /// 请求刷新联盟关系

    /// </summary>
    public static MdNetParam RequestGetRelation(int relation)
    {
        // Asks for the relation list of one relation type; the reply is what the hostility and
        // friendly readers parse.
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_diplomacy_get", 14, false, false, false, false, false);
        net_param.AddParam("key0", relation);
        return net_param;
    }

    /// <summary>
    /// 获取帮助剩余次数
    /// </summary>
    public static int GetCanHelpCnt()
    {
        // Counts ids in can_help_action_list that resolve to a real action and do not belong to
        // the player. Ids that ActionModel cannot resolve come back with INVALID_ACTION_ID and are
        // skipped.
        int c_cnt = 0;
        int user_id = UserData.GetUserId();
        JSONObject data = UserData.GetAllianceJson();
        if (JSONObject.IsValid(data) && data.HasField("can_help_action_list"))
        {
            JSONObject action_ids = data["can_help_action_list"];
            for (int i = 0, icnt = action_ids.list_count; i < icnt; ++i)
            {
                ActionDetail action = ActionModel.GetActionDetail(action_ids[i].l, 4);
                if (action.m_action_id != ActionDetail.INVALID_ACTION_ID)
                {
                    if (action.m_source_user_id != user_id)
                    {
                        ++c_cnt;
                    }
                }
            }
        }
        return c_cnt;
    }


    /// <summary>
    /// 请求自助帮助一个行动

    /// </summary>
    public static MdNetParam RequestHelpSelf(long action_id)
    {
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_help_request", 14);
        net_param.AddParam("key0", action_id);
        return net_param;
    }

    /// <summary>
    /// 请求帮助盟友的一个行动

    /// </summary>
    public static MdNetParam RequestHelpFriend(long action_id)
    {
        // Besides building the request, this updates the local tables ahead of the server reply so
        // the UI reflects the help at once. The edited tables are keyed to this request's
        // m_seq_num and registered at the end for cleanup.
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_help", 14, false, false, false, false, true);
        net_param.AddParam("key0", action_id);

        DataTable table_action = DataManager.GetLocalTable("svr_al_action_list", true, 2, net_param.m_seq_num);
        List<string> tables = new List<string>();
        int help_num = 0;
        if (table_action != null && table_action.m_data != null)
        {
            JSONObject table_actions = table_action.m_data;
            // Field 12 of the action's "basic" array is cleared to 0 when it was non-zero, and
            // that counts as one help given. A missing action or a field already at 0 leaves
            // help_num at 0.
            if(table_actions.HasField(action_id.ToString()) && table_actions[action_id.ToString()]["basic"][12].n1 != 0)
            {
                table_actions[action_id.ToString()]["basic"].SetField(12, new JSONObject(0));
                ++help_num;
            }

            // The sequence marker is reset to 0 after writing the table.
            ActionModel.m_last_seq_self_alliance = 0L;
            DataManager.SetLocalTable("svr_al_action_list", table_actions, net_param.m_seq_num, 2);
            tables.Add("svr_al_action_list");
        }


        DataTable table_player = DataManager.GetLocalTable("svr_player", true, 0, net_param.m_seq_num);
        if (table_player != null && table_player.m_data != null)
        {
            JSONObject player = table_player.m_data;
            PlayerDetail detail = PlayerModel.GetSelfPlayerDetail();
            // The loyalty gained today is raised by factor 1 per help and capped at the daily
            // maximum. Example: if factor 1 were 10, with today's loyalty 95, daily cap 100 and
            // one help, 105 is clamped to 100 and written to al_stat index 1.
            int max_today_gain = GameData.GetBasicFactor(1) * help_num + detail.m_today_loyalty;
            if(max_today_gain > detail.m_daily_loyalty)
            {
                max_today_gain = detail.m_daily_loyalty;
            }
            player["al_stat"].SetField(1, new JSONObject(max_today_gain));

            // The player update sequence is reset before the edited player table is stored.
            PlayerModel.m_user_update_seq = 0L;// clear
            DataManager.SetLocalTable("svr_player", player, net_param.m_seq_num, 0);
            tables.Add("svr_player");
        }

        // Lists the local tables edited above so the request can clear them through its callback.
        net_param.SetCleanLocalTableCallBack(tables);

        return net_param;
    }
    /// <summary>
    /// 请求帮助盟友的全部行动

    /// </summary>
    public static MdNetParam RequestHelpAllFriend()
    {
        // Optimistic update for helping every ally at once. It follows the same steps as
        // RequestHelpFriend but walks every action in the local table.
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_help_all", 14, false, false, false, false, true);
        DataTable table_action = DataManager.GetLocalTable("svr_al_action_list", true, 2, net_param.m_seq_num);
        List<string> tables = new List<string>();
        int help_num = 0;
        if (table_action != null && table_action.m_data != null)
        {
            JSONObject table_actions = table_action.m_data;
            for(int i = 0; i < table_actions.keys_count; ++i)
            {
                JSONObject action_detail = table_actions[table_actions.keys_at(i)];
                // Basic index 1 holds the action owner's id; the player's own actions are skipped.
                // Only actions whose field 12 is still non-zero are cleared and counted, so
                // help_num equals the number of actions actually changed.
                if(action_detail["basic"][1].n1 != UserData.GetUserId() && action_detail["basic"][12].n1 != 0)
                {
                    action_detail["basic"].SetField(12, new JSONObject(0));
                    ++help_num;
                }
            }

            ActionModel.m_last_seq_self_alliance = 0L;
            DataManager.SetLocalTable("svr_al_action_list", table_actions, net_param.m_seq_num, 2);
        }

        DataTable table_player = DataManager.GetLocalTable("svr_player", true, 0, net_param.m_seq_num);
        if (table_player != null && table_player.m_data != null)
        {
            JSONObject player = table_player.m_data;
            PlayerDetail detail = PlayerModel.GetSelfPlayerDetail();
            // Same capped loyalty update as in RequestHelpFriend, now scaled by the number of
            // actions helped; many helps still cannot exceed m_daily_loyalty.
            int max_today_gain = GameData.GetBasicFactor(1) * help_num + detail.m_today_loyalty;
            if (max_today_gain > detail.m_daily_loyalty)
            {
                max_today_gain = detail.m_daily_loyalty;
            }
            player["al_stat"].SetField(1, new JSONObject(max_today_gain));

            PlayerModel.m_user_update_seq = 0L;// clear
            DataManager.SetLocalTable("svr_player", player, net_param.m_seq_num, 0);
            tables.Add("svr_player");
        }

        net_param.SetCleanLocalTableCallBack(tables);

        return net_param;
    }

    /// <summary>
    /// 获取联盟推荐列表
    /// </summary>
    public static List<AllianceBrief> GetAllianceBriefRecommendedList()
    {
        // Parses every recommended alliance in server order, without filtering, ranks or sorting.
        List<AllianceBrief> list = new List<AllianceBrief>();
        JSONObject json = UserData.GetAllianceRecommendJson();
        if (JSONObject.IsValid(json))
        {
            json = json["list"];
            for (int i = 0, icnt = json.list_count; i < icnt; ++i)
            {
                AllianceBrief brief = ParseAllianceBrief(json[i]);
                list.Add(brief);
            }
        }
        return list;
    }

    /// <summary>
    /// 获取联盟自荐资料
    /// </summary>
    public static AllianceBrief GetAllianceBriefRecommended(int alliance_id)
    {
        AllianceBrief brief = new AllianceBrief();

        JSONObject json = UserData.GetAllianceRecommendJson();
        if (JSONObject.IsValid(json))
        {
            json = json["list"];
            for (int i = 0, icnt = json.list_count; i < icnt; ++i)
            {
                // Looks up one alliance by aid. Because the loop does not stop, a duplicate aid
                // later in the list wins; with no match a default AllianceBrief is returned.
                if (json[i]["aid"].l == alliance_id)
                {
                    brief = ParseAllianceBrief(json[i]);
                }

            }
        }

        return brief;
    }

    /// <summary>
    /// 请求联盟推荐
    /// </summary>
    public static MdNetParam RequestRecommend()
    {
        // Newhand status 2 selects the newhand recommendation interface. Both variants go to the
        // rank URL rather than the game server URL.
        bool for_newhand = PlayerModel.GetSelfPlayerDetail().m_newhand_alliance_status == 2;
        //if new_player add to newhand alliacne
        string url_interface = !for_newhand ? "al_recommend_get" : "new_al_recommend_get";
        MdNetParam net_param = new MdNetParam(Const.m_rank_url, url_interface, 14);
        return net_param;
    }

    /// <summary>
    /// 请求创建联盟
    /// </summary>
    public static MdNetParam RequestCreate(string name, string nickname, string desc, int language_id)
    {
        // The key order differs from the parameter order: key1 is the description, key2 the
        // language and key3 the nickname.
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_create", 14);
        net_param.AddParam("key0", name);
        net_param.AddParam("key1", desc);
        net_param.AddParam("key2", language_id);
        net_param.AddParam("key3", nickname);
        return net_param;
    }

    /// <summary>
    /// 请求加入联盟
    /// </summary>
    public static MdNetParam RequestJoin(int alliance_id, bool invited)
    {
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_join", 14);
        net_param.AddParam("key0", alliance_id);
        // The invited flag is sent as 1 or 0.
        net_param.AddParam("key1", invited ? 1 : 0);
        return net_param;
    }

    /// <summary>
    /// 请求联盟邀请
    /// </summary>
    public static MdNetParam RequestInvite(int uid, bool is_invite_list = false)
    {
        // The third MdNetParam argument is 28 when the invite comes from the invite list and 0
        // otherwise. The same flag is sent as key1.
        int message_priority = 0;
        if (is_invite_list)
        {
            message_priority = 28;
        }
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_invite", message_priority);
        net_param.AddParam("key0", uid);
        net_param.AddParam("key1", is_invite_list ? 1 : 0);
        return net_param;
    }

    /// <summary>
    /// 请求联盟邀请全部
    /// </summary>
    public static MdNetParam RequestAllInvite()
    {
        // Builds a colon-separated uid list of players not yet invited. Example: uids 101, 205 and
        // 330, with 205 already invited, give "101:330". When everyone is invited the string stays
        // empty and is still sent.
        List<AllianceInviteBrief> invite_list = GetAllianceInviteBriefList();
        string uid_arr = string.Empty;
        bool first = true;

        for (int i = 0; i < invite_list.Count; ++i)
        {
            //已经发送过邀请和有联盟的不邀请
            if (!invite_list[i].m_invited)
            {
                // The first uid is written without a separator and every later one is prefixed
                // with a colon, so the string never starts or ends with ':'.
                if (first)
                {
                    uid_arr = invite_list[i].m_uid.ToString();
                }
                else
                {
                    uid_arr = uid_arr + ":" + invite_list[i].m_uid.ToString();
                }
                first = false;
            }
        }

        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_invite", 28);
        net_param.AddParam("key0", uid_arr);
        net_param.AddParam("key1", 1);
        return net_param;
    }

    /// <summary>
    /// 请求联盟推荐玩家
    /// </summary>
    public static MdNetParam RequestInviteRecommend()
    {
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "recommend_player_get", 28);
        return net_param;
    }

    /// <summary>
    /// 是否可以进行联盟邀请
    /// </summary>
    public static bool CanAllianceInvite()
    {
        // Builds the full AllianceDetail just to read its star level, and allows invites when that
        // level reaches basic factor 92.
        AllianceDetail al_detail = GetSelfAlliance();
        if (al_detail.m_al_star >= GameData.GetBasicFactor(92))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 获取被邀请玩家更新时间

    /// </summary>
    public static long GetAllianceInviteRefreshTime()
    {
        // Returns the updt_time stored with the invite list, or 0 when the JSON or the field is
        // missing.
        JSONObject json = UserData.GetAllianceInviteJson();
        if (JSONObject.IsValid(json) && json.HasField("updt_time"))
        {
            long time_out = (long)json["updt_time"].l;
            return time_out;
        }
        return 0L;
    }

    /// <summary>
    /// 获取被邀请玩家列表
    /// </summary>
    public static List<AllianceInviteBrief> GetAllianceInviteBriefList()
    {
        // Parses every entry of the invite list in server order; an invalid JSON or a missing
        // "list" field yields an empty list.
        List<AllianceInviteBrief> list = new List<AllianceInviteBrief>();
        JSONObject json = UserData.GetAllianceInviteJson();
        if (JSONObject.IsValid(json) && json.HasField("list"))
        {
            JSONObject data = json["list"];
            for (int i = 0; i < data.list_count; ++i)
            {
                list.Add(ParseAllianceInviteBrief(data.list_at(i)));
            }
        }
        return list;
    }

    /// <summary>
    /// 获取被邀请者信息
    /// </summary>
    public static AllianceInviteBrief GetAllianceInviteBrief(int uid)
    {
        List<AllianceInviteBrief> list = GetAllianceInviteBriefList();
        for (int i = 0; i < list.Count; ++i)
        {
            // The first entry with a matching uid is returned; when none matches, a new default
            // AllianceInviteBrief is returned instead of null.
            if (list[i].m_uid == uid)
            {
                return list[i];
            }
        }
        return new AllianceInviteBrief();
    }

    private static AllianceInviteBrief ParseAllianceInviteBrief(JSONObject data)
    {
        AllianceInviteBrief brief = new AllianceInviteBrief();
        brief.m_sid = (int)data["sid"].l;
        brief.m_uid = (int)data["uid"].l;
        brief.m_player_name = data["uname"].str;
        brief.m_force = (int)data["force"].l;
        brief.m_player_icon_name = DataUtil.GetIconName(ICON_TYPE.PLAYER, (int)data["avatar"].l);
        brief.m_hero_level = (int)data["lord_lv"].l;
        brief.m_city_level = (int)data["castle_lv"].l;
        // Entries without an "invited" field keep the default m_invited. Such entries are
        // therefore counted by GetCanInviteCount and included by RequestAllInvite.
        if (data.HasField("invited"))
        {
            brief.m_invited = ((int)data["invited"].l == 1);
        }
        return brief;
    }

    /// <summary>
    /// 获取联盟当日剩余可邀请人数
    /// </summary>
    public static int GetInviteNum()
    {
        // Reads the remaining daily count straight from the svr_stat table rather than from
        // UserData. A missing table, invalid data or missing field all give 0.
        DataTable table = DataManager.GetTable("svr_stat");
        JSONObject data = table != null ? table.m_data : null;
        if (table != null && JSONObject.IsValid(data) && data.HasField("recommend_player_num"))
        {
            return (int)data["recommend_player_num"].l;
        }
        return 0;
    }

    /// <summary>
    /// 获取可以邀请的人数
    /// </summary>
    public static int GetCanInviteCount()
    {
        // Counts invite-list entries still marked as not invited, the same entries
        // RequestAllInvite would send.
        List<AllianceInviteBrief> list = GetAllianceInviteBriefList();
        int can_invite_count = 0;
        for (int i = 0; i < list.Count; ++i)
        {
            if (!list[i].m_invited)
            {
                ++can_invite_count;
            }
        }
        return can_invite_count;
    }

    /// <summary>
    /// 获取联盟搜索列表缓存
    /// </summary>
    public static List<AllianceBrief> GetAllianceBrieSearchfList(int page_no)
    {
        List<AllianceBrief> list = new List<AllianceBrief>();
        JSONObject json = UserData.GetAllianceSearchJson();
        if (JSONObject.IsValid(json))
        {
            json = json["list"];
            for (int i = 0, icnt = json.list_count; i < icnt; ++i)
            {
                AllianceBrief brief = ParseAllianceBrief(json[i]);
                // The rank continues across pages. Example: if Const.MAIL_NUM_PER_PAGE were 10,
                // page 3 would give ranks 21, 22 and so on.
                brief.m_rank = (page_no - 1) * Const.MAIL_NUM_PER_PAGE + i + 1;
                list.Add(brief);
            }
        }
        return list;
    }

    public static int GetSearchListTotalPage()
    {
        // Defaults to 1 page when no search result is cached, so paging code always has at least
        // one page.
        int total_page = 1;
        JSONObject json = UserData.GetAllianceSearchJson();
        if (JSONObject.IsValid(json))
        {
            total_page = (int)json["total_page_num"].l;
        }
        return total_page;
    }

    /// <summary>
    /// 获取联盟搜索缓存
    /// </summary>
    public static AllianceBrief GetAllianceBriefSearch(int alliance_id)
    {
        AllianceBrief brief = new AllianceBrief();
        JSONObject json = UserData.GetAllianceSearchJson();
        if (JSONObject.IsValid(json))
        {
            json = json["list"];
            for (int i = 0, icnt = json.list_count; i < icnt; ++i)
            {
                // Same lookup as GetAllianceBriefRecommended but over the search cache: the last
                // matching aid wins, and a default brief is returned when none matches.
                if (json[i]["aid"].l == alliance_id)
                {
                    brief = ParseAllianceBrief(json[i]);
                }

            }
        }
        return brief;
    }


    /// <summary>
    /// 请求联盟搜索
    /// </summary>
    public static MdNetParam RequestSearch(int fliter_type = 2, int page = 1, string match = "")
    {
        // The search goes to the rank URL. The match text is sent as key1 only when non-empty, and
        // the page is stored on m_cur_page instead of being sent as a key.
        MdNetParam net_param = new MdNetParam(Const.m_rank_url, "al_list_get", 14);
        net_param.AddParam("key0", fliter_type);
        if (!string.IsNullOrEmpty(match))
        {
            net_param.AddParam("key1", match);
        }
        net_param.m_cur_page = page;
        return net_param;
    }

    /// <summary>
    /// 获取首次加入联盟赠送金币
    /// </summary>
    public static int GetFirstJoinFreeGems()
    {
        // The first-join reward amount is read from basic factor 5.
        return GameData.GetBasicFactor(5);
    }
    #endregion

    #region member
    /// <summary>
    /// 根据ID获取联盟成员信息
    /// </summary>
    public static PlayerBrief GetAllianceMemberById(int user_id)
    {
        // Returns the first cached member with the given uid, or a new default PlayerBrief when
        // none matches or the list is invalid.
        PlayerBrief detail = new PlayerBrief();
        JSONObject member_list = UserData.GetAllianceMemberList();
        if (JSONObject.IsValid(member_list))
        {
            for (int i = 0; i < member_list.list_count; i++)
            {
                JSONObject data = member_list[i];
                if ((int)data["uid"].l == user_id)
                {
                    detail = ParsePlayerBrief(data);
                    break;
                }
            }
        }
        return detail;
    }

    /// <summary>
    /// brief to detail //temporary use
    /// </summary>
    public static PlayerDetail PbToPd(PlayerBrief pb)
    {
        // Copies the listed PlayerBrief fields into a new PlayerDetail; every field not listed
        // keeps PlayerDetail's default value.
        PlayerDetail pd = new PlayerDetail()
        {
            m_user_id = pb.m_user_id,
            m_alliance_id = pb.m_alliance_id,
            m_alliance_position_id = pb.m_alliance_position_id,
            m_user_name = pb.m_user_name,
            m_city_pos = pb.m_city_pos,
            m_force = pb.m_force,
            m_force_kill = pb.m_force_kill,
            m_level = pb.m_level,
            m_svr_id = pb.m_svr_id,
            m_last_online_time = pb.m_last_online_time,
            m_player_icon_id = pb.m_player_icon_id,
            m_player_icon_name = pb.m_player_icon_name,
            m_is_on_line = pb.m_is_on_line,
            m_beg_alliance_id = pb.m_beg_alliance_id,
            m_cur_loyalty = pb.m_cur_loyalty,
            m_total_loyalty = pb.m_total_loyalty,
            m_cost_loyalty = pb.m_cost_loyalty
        };
        return pd;
    }

    private static PlayerBrief ParsePlayerBrief(JSONObject data)
    {
        // With invalid JSON every field keeps the PlayerBrief default. Member entries and apply
        // entries are both parsed here, so they share one layout.
        PlayerBrief detail = new PlayerBrief();
        if (JSONObject.IsValid(data))
        {
            detail.m_svr_id = data["sid"].n1;
            detail.m_user_id = (int)data["uid"].l;
            detail.m_user_name = data["uname"].str;
            detail.m_alliance_id = (int)data["aid"].l;
            detail.m_alliance_position_id = (int)data["alpos"].l;
            detail.m_last_online_time = (long)data["utime"].l;
            // A member counts as online when utime lies less than 300 before the current game
            // time. Example: utime 1000 is online at game time 1299 and offline at 1300.
            detail.m_is_on_line = detail.m_last_online_time + 300L > TimerManager.GameTime();
            detail.m_level = (int)data["level"].l;
            detail.m_force = data["force"].l;
            detail.m_force_kill = data["force_kill"].l;
            detail.m_beg_alliance_id = (int)data["req_al"].l;
            detail.m_player_icon_id = (int)data["avatar"].l;
            detail.m_player_icon_name = DataUtil.GetIconName(ICON_TYPE.PLAYER, detail.m_player_icon_id);
            detail.m_city_pos = (int)data["city_pos"].l;
            // The al_stat array holds loyalty at indices 2, 3 and 4, the current, total and spent
            // values. Index 1 is the daily gain that the help requests rewrite.
            detail.m_cur_loyalty = (int)data["al_stat"][2].l;
            detail.m_total_loyalty = (int)data["al_stat"][3].l;
            detail.m_cost_loyalty = (int)data["al_stat"][4].l;
            // ksid is optional; without it m_kingdom_id keeps its default value.
            if(data.HasField("ksid"))
            {
                detail.m_kingdom_id = data["ksid"].n1;
            }
        }
        return detail;
    }

    /// <summary>
    /// 获取自己联盟成员列表
    /// </summary>
    public static List<PlayerBrief> GetAllianceMemberList(int fliter_type = 0, string match = "")
    {
        List<PlayerBrief> list = new List<PlayerBrief>();
        JSONObject json = UserData.GetAllianceMemberList();
        if (JSONObject.IsValid(json))
        {
            for (int i = 0, icnt = json.list_count; i < icnt; i++)
            {
                JSONObject data = json[i];
                string member_name = data["uname"].str;

                //刷选 匹配关键字的数据
                if (Util.CompareStringCaseInsensitive(member_name, match))
                {
                    PlayerBrief detail = ParsePlayerBrief(data);
                    list.Add(detail);
                }
            }
        }

        //排序。
        //0:默认, 职务 -> 战力 -> 忠诚
        //1:按忠诚排序
        //2:战力排序
        switch (fliter_type)
        {
            // Mode 0 sorts by position, then force, then current loyalty, all descending, so the
            // highest position number comes first.
            case 0:
                list.Sort((PlayerBrief x, PlayerBrief y) =>
                {
                    int cmd1 = y.m_alliance_position_id.CompareTo(x.m_alliance_position_id);
                    if (cmd1 != 0) return cmd1;
                    int cmd2 = y.m_force.CompareTo(x.m_force);
                    if (cmd2 != 0) return cmd2;
                    return y.m_cur_loyalty.CompareTo(x.m_cur_loyalty);

                });
                break;
            // Mode 1 puts loyalty first and then falls back to position and force, all descending.
            case 1:
                list.Sort((PlayerBrief x, PlayerBrief y) =>
                {
                    int cmd1 = y.m_cur_loyalty.CompareTo(x.m_cur_loyalty);
                    if (cmd1 != 0) return cmd1;
                    int cmd2 = y.m_alliance_position_id.CompareTo(x.m_alliance_position_id);
                    if (cmd2 != 0) return cmd2;
                    return y.m_force.CompareTo(x.m_force);

                });
                break;
            // Mode 2 puts force first and then falls back to position and loyalty, all descending.
            case 2:
                list.Sort((PlayerBrief x, PlayerBrief y) =>
                {
                    int cmd1 = y.m_force.CompareTo(x.m_force);
                    if (cmd1 != 0) return cmd1;
                    int cmd2 = y.m_alliance_position_id.CompareTo(x.m_alliance_position_id);
                    if (cmd2 != 0) return cmd2;
                    return y.m_cur_loyalty.CompareTo(x.m_cur_loyalty);

                });
                break;
            // Any other mode leaves the members in the order the filter loop produced.
            default:
                break;
        }

        return list;
    }

    /// <summary>
    /// 获取联盟成员dictionary
    /// </summary>
    public static Dictionary<int, System.Collections.Generic.List<PlayerBrief>> GetAllianceMemberPosDic(bool for_newhand_alliance)
    {
        // Starts from the pre-filled position map so empty positions still appear with empty
        // lists. Members are then grouped by position id in the default mode-0 order, and a
        // position not pre-filled gets its list created on first use.
        Dictionary<int, System.Collections.Generic.List<PlayerBrief>> dic = GetAllianceMemberPosDicNull(for_newhand_alliance);
        List<PlayerBrief> list = GetAllianceMemberList();

        foreach (PlayerBrief detail in list)
        {
            if (!dic.ContainsKey(detail.m_alliance_position_id))
            {
                List<PlayerBrief> new_list = new List<PlayerBrief>();
                dic.Add(detail.m_alliance_position_id, new_list);
            }
            dic[detail.m_alliance_position_id].Add(detail);
        }
        return dic;
    }

    // 获取空的职位字典数据
    public static Dictionary<int, System.Collections.Generic.List<PlayerBrief>> GetAllianceMemberPosDicNull(bool for_newhand_alliance)
    {
        Dictionary<int, System.Collections.Generic.List<PlayerBrief>> dic =
            new Dictionary<int, System.Collections.Generic.List<PlayerBrief>>();
        // Pre-fills positions 6, 5, 4, 3 and 1. Position 2 is always skipped, and a newhand
        // alliance keeps only 6 and 1.
        for (int i = 6; i > 0; i--)
        {
            if (i == 2)
            {
                continue;
            }

            if (for_newhand_alliance && i != 1 && i != 6)
            {
                continue;
            }

            List<PlayerBrief> new_list = new List<PlayerBrief>();
            dic.Add(i, new_list);
        }
        return dic;
    }

    /// <summary>
    /// 获取本联盟与自己同区的成员
    /// </summary>
    public static List<PlayerBrief> GetAllianceMemberExceptOtherSvr()
    {
        List<PlayerBrief> list = new List<PlayerBrief>();
        JSONObject json = UserData.GetAllianceMemberList();
        // Compares each member's parsed kingdom id with the player's own m_kindom_id. Members
        // missing ksid keep the default and match only if the player's value equals it.
        int k = PlayerModel.GetSelfPlayerDetail().m_kindom_id;
        if (JSONObject.IsValid(json))
        {
            for (int i = 0, icnt = json.list_count; i < icnt; i++)
            {
                JSONObject data = json[i];
                PlayerBrief detail = ParsePlayerBrief(data);
                if(detail.m_kingdom_id == k)
                {
                    list.Add(detail);
                }
            }
        }
        
        return list;
    }

    /// <summary>
    /// 请求刷新成员
    /// </summary>
    public static MdNetParam RequestMembers( int aid = -1 )
    {
        // -1 is the "own alliance" sentinel and is replaced by AllianceId() before the request is
        // built.
        if( aid == -1 )
        {
            aid = AllianceId();
        }

        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_member_get", 14);
        net_param.AddParam("key0", aid);
        return net_param;
    }

    /// <summary>
    /// 请求踢出成员
    /// </summary>
    public static MdNetParam RequestKick(int user_id)
    {
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_kick", 14);
        net_param.AddParam("key0", user_id);
        return net_param;
    }

    /// <summary>
    /// 请求修改成员职务
    /// </summary>
    public static MdNetParam RequestMemberPosition(int user_id, int form_position, int target_position)
    {
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_pos_change", 14);
        net_param.AddParam("key0", user_id);
        net_param.AddParam("key1", form_position);

        // server数据矫正

        if (target_position == 2)
        {
            // Target position 2 is not sent as such: it becomes 1 when 2 <= from, otherwise 3.
            // Example: moving from position 3 to 2 sends 1, from 1 to 2 sends 3. This matches
            // position 2 being left out of the position map.
            target_position = target_position <= form_position ? target_position - 1 : target_position + 1;
        }

        net_param.AddParam("key2", target_position);
        return net_param;
    }
    #endregion

    #region message wall
    /// <summary>
    /// 获取联盟留言板留言列表
    /// </summary>
    public static List<AllianceWallMsg> GetWallMsgList()
    {
        // Each wall message is a positional array: 0 id, 1 time, 3 position, 4 user id, 5 name, 6
        // content, 7 avatar. Optional entries follow: 8 a pinned flag and 9 a translation object.
        // Index 2 is not read.
        List<AllianceWallMsg> list = new List<AllianceWallMsg>();
        JSONObject json = UserData.GetAllianceWallMsgList();
        if (JSONObject.IsValid(json))
        {
            for (int i = 0, icnt = json.list_count; i < icnt; ++i)
            {
                JSONObject data = json[i];
                AllianceWallMsg pick = new AllianceWallMsg();
                pick.m_msg_id = (long)data[0].l;
                pick.m_time = (long)data[1].l;
                pick.m_position = (int)data[3].l;
                pick.m_user_id = (int)data[4].l;
                pick.m_name = data[5].str;
                pick.m_content = data[6].str;
                pick.m_player_icon_name = DataUtil.GetIconName(ICON_TYPE.PLAYER, (int)data[7].l);
                // The translation defaults to empty and the pinned flag to false, so shorter
                // arrays still produce a complete message.
                pick.m_translate_content = string.Empty;
                pick.m_is_top = false;
                if (data.list_count > 8)
                {
                    pick.m_is_top = (int)data[8].l == 1;
                }
                if (data.list_count > 9)
                {
                    // The translation object holds raw_lang plus one string per language id, keyed
                    // by the id's decimal text. Only the player's own language is picked;
                    // otherwise m_translate_content stays empty.
                    JSONObject translate_data = data[9];
                    pick.m_raw_language = (int)translate_data["raw_lang"].l;
                    int language_id = UserData.GetLanguageId();
                    if (translate_data.HasField(language_id.ToString()))
                    {
                        pick.m_translate_content = translate_data[language_id.ToString()].str;
                    }
                }
                list.Add(pick);
            }
        }
        return list;
    }

    /// <summary>
    /// 获取置顶留言数量
    /// </summary>
    public static int GetWallMsgTopNum()
    {
        int num = 0;
        JSONObject json = UserData.GetAllianceWallMsgList();
        if (JSONObject.IsValid(json))
        {
            for (int i = 0, icnt = json.list_count; i < icnt; ++i)
            {
                JSONObject data = json[i];
                // Counts messages whose optional index 8 equals 1, using the same rule
                // GetWallMsgList applies to m_is_top.
                if (data.list_count > 8 && (int)data[8].l == 1)
                {
                    ++num;
                }
            }
        }
        return num;
    }


    /// <summary>
    /// 请求添加留言消息
    /// </summary>
    public static MdNetParam RequestMessageWallAdd(string content)
    {
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_wall_msg_add", 14);
        net_param.AddParam("key0", content);
        return net_param;
    }

    /// <summary>
    /// 请求获取留言消息
    /// </summary>
    public static MdNetParam RequestMessageWallGet()
    {
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_wall_msg_get", 14);
        return net_param;
    }

    /// <summary>
    /// 请求移除留言消息
    /// </summary>
    public static MdNetParam RequestMessageWallDelete(long message_id)
    {
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_wall_msg_del", 14);
        net_param.AddParam("key0", message_id);
        return net_param;
    }

    /// <summary>
    /// 请求置顶消息
    /// </summary>
    public static MdNetParam RequestMessageWallTop(long message_id)
    {
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_wall_msg_top", 14);
        net_param.AddParam("key0", message_id);
        // Pinning and unpinning share one interface and differ only in key1: 1 pins, 0 unpins.
        net_param.AddParam("key1", 1);
        return net_param;
    }

    /// <summary>
    /// 请求取消置顶消息
    /// </summary>
    public static MdNetParam RequestMessageWallUntop(long message_id)
    {
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_wall_msg_top", 14);
        net_param.AddParam("key0", message_id);
        net_param.AddParam("key1", 0);
        return net_param;
    }
    #endregion

    #region apply
    /// <summary>
    /// 获取联盟请求列表
    /// </summary>
    public static List<PlayerBrief> GetAllianceApplyList()
    {
        // Applicants come as player entries and are parsed with ParsePlayerBrief, in server order
        // and without sorting.
        List<PlayerBrief> list = new List<PlayerBrief>();
        JSONObject json = UserData.GetAllianceApplyList();
        if (JSONObject.IsValid(json))
        {
            for (int i = 0, icnt = json.list_count; i < icnt; i++)
            {
                JSONObject data = json[i];
                PlayerBrief detail = ParsePlayerBrief(data);
                list.Add(detail);
            }
        }
        return list;
    }

    /// <summary>
    /// 请求刷新联盟请求列表
    /// </summary>
    public static MdNetParam RequestGetApply()
    {
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_request_get", 14);
        return net_param;
    }

    /// <summary>
    /// 请求通过入盟请求
    /// </summary>
    public static MdNetParam RequestAcceptJoin(System.Collections.Generic.List<int> user_id_list)
    {
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_allow_join", 14);
        string user_id_str = string.Empty;
        // Joins the ids as ":12:34" and drops the leading colon, giving "12:34". The list must
        // hold at least one id, because Substring(1) on an empty string throws.
        foreach (int user_id in user_id_list)
        {
            user_id_str = user_id_str + ":" + user_id;
        }
        user_id_str = user_id_str.Substring(1);
        net_param.AddParam("key0", user_id_str);
        return net_param;
    }

    /// <summary>
    /// 请求拒绝入盟请求
    /// </summary>
    public static MdNetParam RequestRejectJoin(System.Collections.Generic.List<int> user_id_list)
    {
        // Same colon-joined id format and non-empty precondition as RequestAcceptJoin.
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_reject_join", 14);
        string user_id_str = string.Empty;
        foreach (int user_id in user_id_list)
        {
            user_id_str = user_id_str + ":" + user_id;
        }
        user_id_str = user_id_str.Substring(1);
        net_param.AddParam("key0", user_id_str);
        return net_param;
    }
    #endregion

    #region report
    /// <summary>
    /// 获取联盟报告列表总页数
    /// </summary>
    public static int GetReportDetailListTotalPage()
    {
        // Defaults to 1 page when no report list is cached.
        int total_page = 1;
        JSONObject json = UserData.GetAllianceReportList();
        if (JSONObject.IsValid(json))
        {
            total_page = (int)json["total_page_num"].l;
        }
        return total_page;
    }
    /// <summary>
    /// 获取联盟报告列表
    /// </summary>
    public static List<ReportDetail> GetReportDetailList()
    {
        List<ReportDetail> list = new List<ReportDetail>();
        JSONObject json = UserData.GetAllianceReportList();
        if (JSONObject.IsValid(json))
        {
            json = json["list"];
            for (int i = 0, icnt = json.list_count; i < icnt; i++)
            {
                JSONObject data = json[i];
                // Only reports whose type, base index 2, is one of 0, 1, 5, 6, 16, 17, 18, 21 or
                // 22 are listed; the rest are dropped before parsing.
                int radar = (int)data["base"][2].l;
                if (radar == 1 || radar == 0 ||
                    radar == 5 || radar == 6 || radar == 21 ||
                    radar == 16 || radar == 18 ||
                    radar == 17 || radar == 22)
                {
                    ReportDetail detail = new ReportDetail();
                    // The list variant passes true to ParseReportDetail while GetReportDetail
                    // passes false. The parse result is ignored here, so every matching entry is
                    // added.
                    ReportModel.ParseReportDetail(json[i], ref detail, true, -1);
                    list.Add(detail);
                }
            }
        }
        return list;
    }

    public static ReportDetail GetReportDetail(long id)
    {
        ReportDetail detail = new ReportDetail();

        JSONObject json = UserData.GetAllianceReportList();
        if (JSONObject.IsValid(json))
        {
            json = json["list"];
            for (int i = 0, icnt = json.list_count; i < icnt; i++)
            {
                JSONObject data = json[i];
                // Matches on base index 0; the last matching id wins. A failed parse is only
                // logged, and the partly filled detail is still returned.
                if (data["base"][0].l == id)
                {
                    bool result = ReportModel.ParseReportDetail(data, ref detail, false, -1);
                    if (!result)
                    {
                        UnityEngine.Debug.LogError("Report id error!");
                    }
                }
            }
        }

        return detail;
    }

    /// <summary>
    /// 请求联盟战报列表
    /// </summary>
    public static MdNetParam RequestReport(int type = 0, int page_no = 1)
    {
        // Type and page mirror RequestSearch: the type is sent as key0 and the page stored on
        // m_cur_page.
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_report_get", 14);
        net_param.AddParam("key0", type);
        net_param.m_cur_page = page_no;
        return net_param;
    }
    #endregion

    #region gift
    public static List<AllianceGift> GetAllianceGiftList()
    {
        List<AllianceGift> list = new List<AllianceGift>();
        JSONObject json = UserData.GetAllianceJson();
        if (JSONObject.IsValid(json))
        {
            // Each gift is a positional array: 0 id, 1 pack id, 2 end time, 3 status, 4 points, 5
            // rewards. doc_gift_data is reused across iterations, and a failed lookup overwrites
            // its name and description.
            JSONObject gift_json = json["al_gift_list"];
            DocmBaseData.AllianceGift doc_gift_data = new DocmBaseData.AllianceGift();
            for (int i = 0, icnt = gift_json.list_count; i < icnt; i++)
            {
                JSONObject data = gift_json[i];
                long gift_id = data[0].l;
                int al_status = (int)data[3].l;
                AllianceGift gift;

                if (m_gift_dic.ContainsKey(gift_id))
                {
                    // An unchanged status returns the cached object as it is, so its other fields
                    // are not re-read from the new JSON.
                    if (m_gift_dic[gift_id].m_al_status == al_status)
                    {
                        gift = m_gift_dic[gift_id];
                    }
                    else
                    {
                        gift = new AllianceGift();
                        gift.m_gift_id = gift_id;
                        gift.m_pkg_id = (int)data[1].l;
                        gift.m_end_time = data[2].l;
                        gift.m_al_status = (int)data[3].l;
                        // Status 3 marks the gift expired and status 1 opened; any other status
                        // counts as still collectable.
                        gift.m_is_expire = gift.m_al_status == 3;
                        gift.m_opened = gift.m_al_status == 1;
                        gift.m_point = (int)data[4].l;
                        gift.m_reward_list = DataUtil.ParseRewardList(data[5]);
                        // An empty reward list gets one default Reward so code reading the first
                        // reward always finds an element.
                        if (gift.m_reward_list.Count == 0)
                        {
                            gift.m_reward_list.Add(new Reward());
                        }
                        Dictionary<int, GameBaseData.AllianceGiftPack> dict = GameData.GetAllianceGiftPackDict();
                        // Pack config supplies the icon and the first source entry. An unknown
                        // pack id falls back to item icon 0 and source 0.
                        if (dict.ContainsKey(gift.m_pkg_id))
                        {
                            gift.m_icon_name = DataUtil.GetIconName(ICON_TYPE.ITEM, dict[gift.m_pkg_id].icon_id);
                            gift.m_source = dict[gift.m_pkg_id].source[0];
                        }
                        else
                        {
                            gift.m_icon_name = DataUtil.GetIconName(ICON_TYPE.ITEM, 0);
                            gift.m_source = 0;
                        }

                        // When the doc table has no entry, the pack id's text is used for both
                        // name and description so the UI still shows something.
                        if (!DocmData.TryAllianceGiftById(gift.m_pkg_id, ref doc_gift_data))
                        {
                            doc_gift_data.desc = gift.m_pkg_id.ToString();
                            doc_gift_data.name = gift.m_pkg_id.ToString();
                        }
                        gift.m_desc = doc_gift_data.desc;
                        gift.m_type_desc = doc_gift_data.name;

                        // Replaces the stale cache entry for this gift id with the rebuilt object.
                        if(m_gift_dic.ContainsKey(gift_id))
                        {
                            m_gift_dic.Remove(gift_id);
                        }
                        m_gift_dic.Add(gift_id, gift);
                    }
                }
                else
                {
                    // First sighting of a gift: the object is built from the same fields as in the
                    // rebuild branch and then cached.
                    gift = new AllianceGift();
                    gift.m_gift_id = gift_id;
                    gift.m_pkg_id = (int)data[1].l;
                    gift.m_end_time = data[2].l;
                    gift.m_al_status = (int)data[3].l;
                    gift.m_is_expire = gift.m_al_status == 3;
                    gift.m_opened = gift.m_al_status == 1;
                    gift.m_point = (int)data[4].l;
                    gift.m_reward_list = DataUtil.ParseRewardList(data[5]);
                    if (gift.m_reward_list.Count == 0)
                    {
                        gift.m_reward_list.Add(new Reward());
                    }
                    Dictionary<int, GameBaseData.AllianceGiftPack> dict = GameData.GetAllianceGiftPackDict();
                    if (dict.ContainsKey(gift.m_pkg_id))
                    {
                        gift.m_icon_name = DataUtil.GetIconName(ICON_TYPE.ITEM, dict[gift.m_pkg_id].icon_id);
                        gift.m_source = dict[gift.m_pkg_id].source[0];
                    }
                    else
                    {
                        gift.m_icon_name = DataUtil.GetIconName(ICON_TYPE.ITEM, 0);
                        gift.m_source = 0;
                    }

                    if (!DocmData.TryAllianceGiftById(gift.m_pkg_id, ref doc_gift_data))
                    {
                        doc_gift_data.desc = gift.m_pkg_id.ToString();
                        doc_gift_data.name = gift.m_pkg_id.ToString();
                    }
                    gift.m_desc = doc_gift_data.desc;
                    gift.m_type_desc = doc_gift_data.name;

                    if (m_gift_dic.ContainsKey(gift_id))
                    {
                        m_gift_dic.Remove(gift_id);
                    }
                    m_gift_dic.Add(gift_id, gift);
                }               

                list.Add(gift);
            }
            //排序：有效的在前，过期和已拆的在后
            list.Sort((AllianceGift x, AllianceGift y) =>
            {
                // Collectable gifts come before expired or opened ones. Among collectable gifts
                // the later end time comes first; among the others the earlier end time comes
                // first. Equal end times fall back to ascending gift id, so the order is fully
                // defined.
                bool xa = x.m_is_expire || x.m_opened;
                bool ya = y.m_is_expire || y.m_opened;
                if (xa == true && ya != true)
                    return 1;
                if (!xa && ya)
                    return -1;
                int ret = x.m_end_time.CompareTo(y.m_end_time);
                if (!xa)
                    ret = -ret;
                if (ret == 0)
                    ret = x.m_gift_id.CompareTo(y.m_gift_id);
                return ret;
            });
        }
        return list;
    }

    /// <summary>
    /// 清空本地无用数据
    /// </summary>
    public static void CleanGiftDic()
    {
        // Drops every cached gift, so the next GetAllianceGiftList rebuilds all entries from JSON.
        m_gift_dic.Clear();
    }
    /// <summary>
    /// 请求移除联盟礼包
    /// </summary>
    public static MdNetParam RequestClearGift(long gift_id)
    {
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_gift_clear", 14);
        net_param.AddParam("key0", gift_id);
        return net_param;
    }


    /// <summary>
    /// 请求移除所有联盟礼包
    /// </summary>
    public static MdNetParam RequestClearAllGift()
    {
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_gift_clear_all", 14);
        return net_param;
    }


    /// <summary>
    /// 领取联盟礼包
    /// </summary>
    public static MdNetParam RequestCollectGift(long gift_id)
    {
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_gift_open", 14);
        net_param.AddParam("key0", gift_id);
        return net_param;
    }

    /// <summary>
    /// 请求刷新联盟礼包
    /// </summary>
    public static MdNetParam RequestGetAlGift()
    {
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_gift_get", 14);
        return net_param;
    }

    #endregion

    #region other
    /// <summary>
    /// 获取联盟摘要
    /// </summary>
    public static AllianceBrief ParseAllianceBrief(JSONObject json)
    {
        // Parses one alliance entry from list-type JSON (search, recommend, hostility, friendly,
        // other alliance). The keys differ from the positional "base" array of the player's own
        // alliance. Invalid JSON yields a default brief.
        AllianceBrief data = new AllianceBrief();
        if (JSONObject.IsValid(json))
        {
            data.m_id = (int)json["aid"].l;
            data.m_name = json["alname"].str;
            data.m_owner_id = (int)json["oid"].l;
            data.m_owner_name = json["oname"].str;
            data.m_member_num = (int)json["member"].l;
            data.m_need_verify = (int)json["policy"].l == 0;
            data.m_force = json["force"].l;
            data.m_force_kill = json["force_kill"].l;
            data.m_desc = DataUtil.ReFormatString(json["desc"].str);
            // m_kid is taken from the entry's sid field.
            data.m_kid = (int)json["sid"].l;
            if (string.IsNullOrEmpty(data.m_desc))
            {
                data.m_desc = DocmData.GetLabel(28203);
            }
            data.m_language_id = (int)json["lang"].l;
            // The gift level is derived from gift_point through the shared threshold search.
            data.m_gift_level = GetGiftLevelByPoint(json["gift_point"].l);
            // The relation is looked up in the player's relation list for every parsed brief, a
            // linear scan each time.
            data.m_relation = GetAllianceRelation(data.m_id);
            data.m_nick_name = json["al_nick"].str;
            data.m_al_star = 0;
            if (json.HasField("al_star"))
            {
                data.m_al_star = (int)json["al_star"].l;
            }

            data.m_for_newhand = false;
            // Same newhand rule as for the player's own alliance, but read from the new_player_al
            // field.
            if (json.HasField("new_player_al"))
            {
                data.m_for_newhand = json["new_player_al"].l == 1;
            }
            if (data.m_for_newhand)
            {
                data.m_language_id = -1;
                data.m_member_limit = GameData.GetBasicFactor(93);
            }
            else
            {
                data.m_member_limit = GameData.GetBasicFactor(7);
            }

            // The flag fields are filled only when a flag field is present.
            if (json.HasField("flag"))
            {
                data.m_flag_id = (int)json["flag"].l;
                data.m_flag_small_icon_name = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_FLAG_SMALL, data.m_flag_id);
                data.m_flag_big_icon_name = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_FLAG_BIG, data.m_flag_id);
            }
        }
        return data;
    }

    /// <summary>
    /// 根据积分取当前等级
    /// </summary>
    public static int GetGiftLevelByPoint(long total_point)
    {
        // Returns the index of the first cumulative threshold the points have not reached.
        // Example: a0 = [100, 300, 600] gives 0 for 50 points, 2 for 300 and 3 for 600 or more.
        // Without gift config it returns 1.
        GameBaseData.AllianceGift al_gift_data = new GameBaseData.AllianceGift();
        if (GameData.TryGetAllianceGift(ref al_gift_data))
        {
            for (int i = 0, icnt = al_gift_data.a0.Count; i < icnt; i++)
            {
                if (total_point < al_gift_data.a0[i])
                {
                    return i;
                }
            }
            return al_gift_data.a0.Count;
        }
        return 1;
    }
    #endregion

    #region store
    /// <summary>
    /// 获取基础道具（城建、 材料、加速）列表

    /// </summary>
    public static List<AllianceStoreItem> GetStoreBasicItemList()
    {
        // Basic items of type 2 are always listed, unlimited and sorted by display order. Limited
        // items from the store JSON are then put in front.
        List<AllianceStoreItem> list = new List<AllianceStoreItem>();

        List<Item> basic_list = ItemModel.GetItemListByType(2);
        for (int i = 0, icnt = basic_list.Count; i < icnt; i++)
        {
            Item item_data = basic_list[i];
            AllianceStoreItem item = new AllianceStoreItem();
            item.m_id = item_data.m_id;
            item.m_name = item_data.m_name;
            item.m_desc = item_data.m_desc;
            item.m_is_limit = false;
            item.m_price = item_data.m_loyalty_price;
            item.m_display_order = item_data.m_alliancestore_order;
            item.m_icon_name = item_data.m_icon_name;
            list.Add(item);
        }
        list.Sort((AllianceStoreItem x, AllianceStoreItem y) =>
        {
            return x.m_display_order.CompareTo(y.m_display_order);
        });
        JSONObject al_store = UserData.GetAllianceStoreJson();
        if (JSONObject.IsValid(al_store))
        {
            JSONObject limit_json = al_store["limit_item"];
            for (int i = 0, icnt = limit_json.list_count; i < icnt; i++)
            {
                int num = (int)limit_json[i][1].l;
                // Limited entries with a count of 0 or less are skipped.
                if (num > 0)
                {
                    int item_id = (int)limit_json[i][0].l;
                    // Item name, description, price and icon come from local item data; the store
                    // JSON supplies only the id, the stock at index 1 and the end time at index 3.
                    Item item_data = ItemModel.GetItemById(item_id);
                    AllianceStoreItem item = new AllianceStoreItem();
                    item.m_id = item_id;
                    item.m_is_limit = true;
                    item.m_total_supply = num;
                    item.m_end_time = limit_json[i][3].l;
                    item.m_name = item_data.m_name;
                    item.m_desc = item_data.m_desc;
                    item.m_price = item_data.m_loyalty_price;
                    item.m_icon_name = item_data.m_icon_name;
                    // Each limited item is inserted at index 0, so limited items end up in reverse
                    // server order ahead of the sorted basic items. Example: server order A, B
                    // gives B, A, then the basic items.
                    list.Insert(0, item);
                }
            }
        }
        return list;
    }

    /// <summary>
    /// 获取联盟道具（城建、 材料、加速）列表

    /// </summary>
    public static List<AllianceStoreItem> GetStoreAllianceItemList()
    {
        // Alliance items are item type 4, routed through the shared store-list builder.
        return GetStoreItemList(4);
    }

    /// <summary>
    /// Lists only items that are both of the given type and stocked, count above 0, in the store
    /// JSON, sorted by display order. The lookup dictionary uses Add, so GetItemListByType must not
    /// return duplicate ids.
    /// </summary>
    private static List<AllianceStoreItem> GetStoreItemList(int item_type)
    {
        List<AllianceStoreItem> list = new List<AllianceStoreItem>();
        JSONObject json = UserData.GetAllianceStoreJson();
        if (JSONObject.IsValid(json))
        {
            List<Item> shop_list = ItemModel.GetItemListByType(item_type);
            Dictionary<int, Item> item_dic = new Dictionary<int, Item>();
            foreach (var item in shop_list)
            {
                item_dic.Add(item.m_id, item);
            }
            JSONObject al_store_list = json["store_item"];
            for (int i = 0, icnt = al_store_list.list_count; i < icnt; i++)
            {
                int item_id = (int)al_store_list[i][0].l;
                int num = (int)al_store_list[i][1].l;
                // Store entries naming an item of another type or an unknown item are ignored, as
                // are entries with no stock.
                if (item_dic.ContainsKey(item_id) && num > 0)
                {
                    Item item_data = item_dic[item_id];
                    AllianceStoreItem item = new AllianceStoreItem();
                    item.m_id = item_id;
                    item.m_is_limit = true;
                    item.m_total_supply = num;
                    item.m_name = item_data.m_name;
                    item.m_desc = item_data.m_desc;
                    item.m_price = item_data.m_loyalty_price;
                    item.m_display_order = item_data.m_alliancestore_order;
                    item.m_icon_name = item_data.m_icon_name;
                    list.Add(item);
                }
            }
        }
        list.Sort((AllianceStoreItem x, AllianceStoreItem y) =>
        {
            return x.m_display_order.CompareTo(y.m_display_order);
        });
        return list;
    }

    /// <summary>
    /// 获取联盟商城数据
    /// </summary>
    public static List<AllianceStoreItem> GetStoreCatalogList(int category)
    {
        // Starts from every local shop item of the category that is of type 4, with zero stars and
        // no supply set. It then overlays the server's stock and star data onto the matching
        // entries through id2index.
        List<AllianceStoreItem> list = new List<AllianceStoreItem>();
        // 获取本地配置
        List<Item> shop_list = ItemModel.GetShopItemList(category);
        Dictionary<int, int> id2index = new Dictionary<int, int>();
        for (int i = 0, icnt = shop_list.Count; i < icnt; i++)
        {
            if (!ItemModel.IsType(shop_list[i].m_type, 4))
            {
                continue;
            }

            Item data = shop_list[i];
            AllianceStoreItem item = new AllianceStoreItem();
            item.m_id = data.m_id;
            item.m_name = data.m_name;
            item.m_desc = data.m_desc;
            item.m_price = data.m_loyalty_price;
            item.m_display_order = data.m_alliancestore_order;
            item.m_icon_name = data.m_icon_name;
            item.m_star_num = 0;
            item.m_self_star = false;
            // id2index records each item's slot before the sort at the end. Sorting only
            // afterwards keeps those indices valid, and Add requires the item ids to be unique.
            id2index.Add(item.m_id, list.Count);
            list.Add(item);
        }
        // 获取限制数据
        JSONObject json = UserData.GetAllianceStoreJson();
        if (JSONObject.IsValid(json))
        {
            // 自己已经标记的道具
            JSONObject marked = json["marked_item"];
            // The items the player marked are collected first, so each store entry can test them
            // in constant time.
            HashSet<int> star_have = new HashSet<int>();
            for (int i = 0, icnt = marked.list_count; i < icnt; ++i)
            {
                star_have.Add((int)marked[i].l);
            }

            JSONObject list_json = json["store_item"];
            for (int i = 0, icnt = list_json.list_count; i < icnt; i++)
            {
                int item_id = (int)list_json[i][0].l;
                if (id2index.ContainsKey(item_id))
                {
                    int index = id2index[item_id];
                    AllianceStoreItem item = list[index];
                    // The store entry supplies stock at index 1 and star count at index 2; items
                    // the server does not list keep supply unset and 0 stars.
                    item.m_total_supply = (int)list_json[i][1].l;
                    item.m_star_num = (int)list_json[i][2].l;
                    item.m_self_star = star_have.Contains(item.m_id);
                    // The updated item is written back into its slot, which matters when
                    // AllianceStoreItem is a value type.
                    list[index] = item;
                }
            }
        }
        list.Sort((AllianceStoreItem x, AllianceStoreItem y) =>
        {
            return x.m_display_order.CompareTo(y.m_display_order);
        });
        return list;
    }

    /// <summary>
    /// 获取联盟商城购买记录
    /// </summary>
    public static List<AllianceShopPurchaseHistory> GetPurchaseHistoryList()
    {
        // Each purchase is a positional array: 1 item id, 2 count, 3 buyer name, 4 time. Unknown
        // item ids get an empty item name, and the result is sorted newest first.
        List<AllianceShopPurchaseHistory> list = new List<AllianceShopPurchaseHistory>();
        JSONObject json = UserData.GetAllianceStoreJson();
        if (JSONObject.IsValid(json))
        {
            JSONObject if_json = json["purchase_list"];
            DocmBaseData.Item doc_item_data = new DocmBaseData.Item();
            for (int i = 0, icnt = if_json.list_count; i < icnt; i++)
            {
                AllianceShopPurchaseHistory history = new AllianceShopPurchaseHistory();
                history.m_user_name = if_json[i][3].str;
                if (!DocmData.TryItemById((int)if_json[i][1].l, ref doc_item_data))
                {
                    doc_item_data.name = string.Empty;
                }
                history.m_item_name = doc_item_data.name;
                history.m_time = (long)if_json[i][4].l;
                history.m_num = (int)if_json[i][2].l;
                list.Add(history);
            }
        }
        list.Sort((AllianceShopPurchaseHistory x, AllianceShopPurchaseHistory y) =>
        {
            return y.m_time.CompareTo(x.m_time);
        });
        return list;
    }

    /// <summary>
    /// 请求联盟商城兑换道具
    /// </summary>
    public static MdNetParam RequestShopCatalogItemExchange(int item_id, int num)
    {
        // Exchange and buy send the same arguments, item id and count, and differ only in the
        // interface name.
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_item_exchange", 14);
        net_param.AddParam("key0", item_id);
        net_param.AddParam("key1", num);
        return net_param;
    }
    /// <summary>
    /// 请求联盟商城购买道具
    /// </summary>
    public static MdNetParam RequestShopCatalogItemBuy(int item_id, int num)
    {
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_item_buy", 14);
        net_param.AddParam("key0", item_id);
        net_param.AddParam("key1", num);
        return net_param;
    }
    /// <summary>
    /// 请求联盟商城标记道具
    /// </summary>
    public static MdNetParam RequestShopCatalogItemMark(int item_id)
    {
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_item_mark", 14);
        net_param.AddParam("key0", item_id);
        return net_param;
    }
    /// <summary>
    /// 请求联盟商城取消标记道具
    /// </summary>
    public static MdNetParam RequestShopCatalogItemUnmark(int item_id)
    {
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_item_unmark", 14);
        net_param.AddParam("key0", item_id);
        return net_param;
    }

    /// <summary>
    /// 请求联盟商城清除全部标记道具
    /// </summary>
    public static MdNetParam RequestShopCatalogItemClearMark(int item_id)
    {
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_item_mark_clear", 14);
        net_param.AddParam("key0", item_id);
        return net_param;
    }
    #endregion

    #region alliance resource help
    /// <summary>
    /// 获取其他玩家请求的资源信息
    /// </summary>
    public static List<AllianceResourceHelp> GetAssistResource()
    {
        // Lists other players' resource requests, newest first by m_time. The player's own request
        // is dropped once it is older than basic factor 104 relative to the current game time.
        List<AllianceResourceHelp> list = new List<AllianceResourceHelp>();
        JSONObject json = UserData.GetAllianceAssistanceJson();
        if (JSONObject.IsValid(json))
        {
            int uid = UserData.GetUserId();
            Coord my_coord = CityModel.IdToCoord(UserData.GetCityId());
            long expire_time = GameData.GetBasicFactor(104);
            for (int i = 0, icnt = json.list_count; i < icnt; i++)
            {
                JSONObject data = json[i];
                AllianceResourceHelp alliance_resource_help = new AllianceResourceHelp();
                // Each request is a positional array: 0 id, 1 type, 2 user id, 3 name, 5 city
                // position, 7 time, 8 lacking resources. Optional entries follow: 9 needed
                // resources and 10 server id.
                alliance_resource_help.m_id = data[0].l;
                alliance_resource_help.m_type = (int)data[1].l;
                alliance_resource_help.m_user_id = (int)data[2].l;
                alliance_resource_help.m_name = data[3].str;
                alliance_resource_help.m_city_pos = (int)data[5].l;
                alliance_resource_help.m_time = data[7].l;
                // Only the player's own entries expire here. Example: if factor 104 were 3600, an
                // own request made 4000 before the current game time would be skipped, while other
                // players' requests are kept at any age.
                if (alliance_resource_help.m_user_id == uid && TimerManager.GameTime() - alliance_resource_help.m_time > expire_time)
                {
                    continue;
                }
                alliance_resource_help.m_lack_resource_list = new List<int>();
                // The distance from the player's city to the requester's city is rounded up to a
                // whole number. Example: a distance of 12.3 becomes 13.
                alliance_resource_help.m_distance = (int)Mathf.CeilToInt((MarchSelectModel.GetDistance(my_coord, CityModel.IdToCoord(alliance_resource_help.m_city_pos))));
                for (int j = 0, jcnt = data[8].list_count; j < jcnt; ++j)
                {
                    alliance_resource_help.m_lack_resource_list.Add((int)data[8][j].l);
                }
                alliance_resource_help.m_need_resource_list = new List<int>();
                JSONObject json_need;

                //to adapt old data
                if (data.list_count > 9)
                {
                    json_need = data[9];
                }
                else
                {
                    json_need = data[8];
                }

                for (int j = 0, jcnt = json_need.list_count; j < jcnt; ++j)
                {
                    alliance_resource_help.m_need_resource_list.Add((int)json_need[j].l);
                }
                // Without index 10 the request is assumed to be on the player's own server.
                if (data.list_count > 10)
                {
                    alliance_resource_help.m_sid = data[10].n1;
                }
                else
                {
                    alliance_resource_help.m_sid = UserData.GetServerId();
                }
                list.Add(alliance_resource_help);
            }
            list.Sort((AllianceResourceHelp x, AllianceResourceHelp y) =>
            {
                return y.m_time.CompareTo(x.m_time);
            });
        }
        return list;
    }

    /// <summary>
    /// 获取自己请求的资源信息
    /// </summary>
    public static AllianceResourceHelp GetSelfAssistResource()
    {
        // m_id -1 marks that the player has no request. The first entry owned by the player is
        // parsed with the same layout and fallbacks as GetAssistResource, but without the expiry
        // check.
        AllianceResourceHelp alliance_resource_help = new AllianceResourceHelp();
        alliance_resource_help.m_id = -1;
        JSONObject json = UserData.GetAllianceAssistanceJson();
        if (JSONObject.IsValid(json))
        {
            int uid = UserData.GetUserId();
            Coord my_coord = CityModel.IdToCoord(UserData.GetCityId());
            for (int i = 0, icnt = json.list_count; i < icnt; i++)
            {
                JSONObject data = json[i];
                if ((int)data[2].l == uid)
                {
                    alliance_resource_help.m_id = (int)data[0].l;
                    alliance_resource_help.m_type = (int)data[1].l;
                    alliance_resource_help.m_user_id = (int)data[2].l;
                    alliance_resource_help.m_name = data[3].str;
                    alliance_resource_help.m_city_pos = (int)data[5].l;
                    alliance_resource_help.m_time = data[7].l;
                    alliance_resource_help.m_lack_resource_list = new List<int>();
                    alliance_resource_help.m_distance = (int)Mathf.CeilToInt((MarchSelectModel.GetDistance(my_coord, CityModel.IdToCoord(alliance_resource_help.m_city_pos))));
                    for (int j = 0, jcnt = data[8].list_count; j < jcnt; ++j)
                    {
                        alliance_resource_help.m_lack_resource_list.Add((int)data[8][j].l);
                    }
                    alliance_resource_help.m_need_resource_list = new List<int>();
                    JSONObject json_need;

                    //to adapt old data
                    if (data.list_count > 9)
                    {
                        json_need = data[9];
                    }
                    else
                    {
                        json_need = data[8];
                    }

                    for (int j = 0, jcnt = json_need.list_count; j < jcnt; ++j)
                    {
                        alliance_resource_help.m_need_resource_list.Add((int)json_need[j].l);
                    }
                    if (data.list_count > 10)
                    {
                        alliance_resource_help.m_sid = data[10].n1;
                    }
                    else
                    {
                        alliance_resource_help.m_sid = UserData.GetServerId();
                    }
                    break;
                }
            }
        }
        return alliance_resource_help;
    }

    /// <summary>
    /// 请求刷新联盟互助资源请求
    /// </summary>
    public static MdNetParam RequestAssistGet()
    {
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_assist_get", 14);
        return net_param;
    }

    /// <summary>
    /// 请求删除一条资源互助请求
    /// </summary>
    public static MdNetParam RequestAssistDelete(long id)
    {
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_assist_del", 14);
        net_param.AddParam("key0", id);
        return net_param;
    }

    /// <summary>
    /// 发送资源给对方
    /// </summary>
    public static MdNetParam RequestResourceShare(int food, int wood, int stone, int ore, int gold)
    {
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_assist_send", 14);
        // key0 3 marks a resource share, key0 1 a resource request. The amounts are sent in the
        // order gold, food, wood, stone, ore, not in parameter order. Example: food 100, wood 200,
        // stone 0, ore 0, gold 50 gives "50:100:200:0:0".
        net_param.AddParam("key0", 3);
        net_param.AddParam("key1", gold + ":" + food + ":" + wood + ":" + stone + ":" + ore);
        net_param.AddParam("key2", CityModel.GetCurrId());
        net_param.AddParam("key3", string.Empty);
        return net_param;
    }

    /// <summary>
    /// 发送资源请求
    /// </summary>
    public static MdNetParam RequestResourceNeed(List<int> res_list)
    {
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_assist_send", 14);
        net_param.AddParam("key0", 1);
        string param1 = string.Empty;
        // Joins the resource ids with colons and no leading separator. Example: [1, 3] gives
        // "1:3". An empty list sends an empty string.
        for (int i = 0; i < res_list.Count; ++i)
        {
            if(i == 0)
            {
                param1 += res_list[i];
            }
            else
            {
                param1 += (":" + res_list[i]);
            }
        }
        net_param.AddParam("key1", param1);
        net_param.AddParam("key2", CityModel.GetCurrId());
        net_param.AddParam("key3", string.Empty);
        return net_param;
    }
    #endregion

    #region modify

    public static MdNetParam RequestChangeJoinPolicy(bool need_verify)
    {
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_policy_change", 14);
        // Inverse of the parsing rule: requiring approval sends 0, open joining sends 1.
        net_param.AddParam("key0", need_verify ? 0 : 1);
        return net_param;
    }

    public static MdNetParam RequestChangeDescription(string brief)
    {
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_desc_change", 14);
        // The text is sent through DataUtil.FormatString; readers apply DataUtil.ReFormatString
        // when displaying it.
        net_param.AddParam("key0", DataUtil.FormatString(brief));
        return net_param;
    }

    public static MdNetParam RequestChangeNotice(string notice)
    {
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_notice_change", 14);
        net_param.AddParam("key0", DataUtil.FormatString(notice));
        return net_param;
    }

    public static MdNetParam RequestChangeLanguage(int language_id)
    {
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_lang_change", 14);
        net_param.AddParam("key0", language_id);
        return net_param;
    }

    public static MdNetParam RequestChangeAlNickName(string al_nick_name)
    {
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_nick_change", 14);
        net_param.AddParam("key0", al_nick_name);
        // The expected price goes with the request: a nickname change uses GetChangeNamePrice(1)
        // and a name change GetChangeNamePrice(0).
        net_param.AddParam("key1", GetChangeNamePrice(1));
        return net_param;
    }

    public static MdNetParam RequestChangeAlName(string al_name)
    {
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_name_change", 14);
        net_param.AddParam("key0", al_name);
        net_param.AddParam("key1", GetChangeNamePrice(0));
        return net_param;
    }

    public static MdNetParam RequestLeave()
    {
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_leave", 14);
        return net_param;
    }

    public static AllianceBrief GetOtherAllianceBrief()
    {
        AllianceBrief alliance = new AllianceBrief();
        // Parses the cached "other alliance" JSON with the list-entry parser; a default brief is
        // returned when the JSON is invalid.
        JSONObject json = UserData.GetOtherAllianceBriefJson();
        if (JSONObject.IsValid(json))
        {
            alliance = ParseAllianceBrief(json);
        }
        return alliance;
    }

    public static MdNetParam RequestAllianceInfo(int alliance_id)
    {
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_info_get", 14);
        net_param.AddParam("key0", alliance_id);
        return net_param;
    }
    #endregion

    #region alliance flag icon
    public static List<SelectIconItem> GetAllianceFlagIconList()
    {
        int min = 0;
        int max = 0;
        GameBaseData.BasicRange range = new GameBaseData.BasicRange();
        // The flag id range comes from basic range 4. Without that entry min and max stay 0, and
        // icon type 43 is queried with that range.
        if (GameData.TryGetBasicRangeById(4, ref range))
        {
            min = range.list[0];
            max = range.list[1];
        }
        return DataUtil.GetIconListByType(43, min, max);
    }

    public static SelectIconItem GetAllianceFlagIconById(int id)
    {
        SelectIconItem icon_detail = new SelectIconItem();
        List<SelectIconItem> list = GetAllianceFlagIconList();
        // The loop does not stop at the first match, so the last icon with the id wins. With no
        // match a new default SelectIconItem is returned.
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].m_id == id)
            {
                icon_detail = list[i];
            }
        }
        return icon_detail;
    }

    public static MdNetParam RequestChangeAllianceFlagIcon(int new_icon_id, int type, int gem_cost, int item_id)
    {
        // Unlike most requests here, the third MdNetParam argument is 0. The key order is icon id,
        // type, gem cost, item id.
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_avatar_change", 0);
        net_param.AddParam("key0", new_icon_id);
        net_param.AddParam("key1", type);
        net_param.AddParam("key2", gem_cost);
        net_param.AddParam("key3", item_id);
        return net_param;
    }
    #endregion

    #region first request(show news)
    /// <summary>
    /// 联盟资源发送
    /// </summary>
    public static void ShareResource(int type)
    {
        // Posts a local alliance chat entry announcing a resource share or request and notifies
        // listeners of the new tick times. Type 1 uses label 31025 and type 3 label 31024; other
        // types keep whatever content Chat.Init left.
        Chat chat = new Chat();
        chat.Init();
        chat.m_type = (int)CHAT_TYPE.ALLIANCE_TYPE;
        PlayerDetail data = PlayerModel.GetSelfPlayerDetail();
        chat.m_user_name = data.m_user_name;
        chat.m_user_id = data.m_user_id;
        chat.m_alliance_name = data.m_alliance_name;
        chat.m_player_icon_id = data.m_player_icon_id;
        chat.m_vip_level = data.m_vip_level;
        chat.m_is_vip_active = VipModel.IsVipActive(data);
        chat.m_is_self = true;
        chat.m_is_wispher = false;
        chat.m_wispher_name = string.Empty;
        if (type == 1)
        {
            chat.m_content = DocmData.GetLabel(31025);
        }
        else if (type == 3)
        {
            chat.m_content = DocmData.GetLabel(31024);
        }

        chat.m_time = TimerManager.GameTime();
        // The tick time is one past the current alliance tick so this message orders after
        // everything already received.
        chat.m_tick_time = ChatModel.GetAllianceTickTime() + 1L;

        chat.m_is_share_report = false;
        chat.m_report_id = 0L;
        chat.m_share_assistance_type = type;
        // The message is handed to ChatModel first; the broadcast afterwards reports the world and
        // alliance tick times read at that moment.
        ChatModel.SendMessage(chat);
        Hashtable table = new Hashtable();
        table.Add("world_time", ChatModel.GetWorldTickTime());
        table.Add("alliance_time", ChatModel.GetAllianceTickTime());
        MsgManager.Broadcast("data:action_chat_time_update", table);
    }
    /// <summary>
    /// 获取修改名字单价
    /// </summary>
    public static int GetChangeNamePrice(int type)
    {
        // The price factor id is the type plus 52: type 0 (name) reads factor 52 and type 1
        // (nickname) factor 53.
        int change_id = type + 52;
        return GameData.GetBasicFactor(change_id);
    }
    #endregion

    #region others

    /// <summary>
    /// 设置联盟星级
    /// </summary>
    public static void SetAllianceStar(Transform trans, int star)
    {
        // Star levels outside 1 to 3 hide the whole star root and log an error instead of drawing
        // anything.
        if (star > 3 || star < 1)
        {
            Util.SetActive(trans, false);
            UnityEngine.Debug.LogError("star level error! can not be : " + star);
            return;
        }
        Util.SetActive(trans, true);
        // Walks the three child nodes "[0]star_root" to "[2]star_root". In the first star slots
        // the "no_star" child is hidden, in the others the "star" child. Example: star 2 hides
        // "no_star" in slots 0 and 1 and "star" in slot 2.
        for (int num = 0; num <= 2; num++)
        {
            Transform heart_trans = Util.GetTrans(trans, "[" + num + "]" + "star_root");
            Transform show_trans = num <= star - 1 ? Util.GetTrans(heart_trans, "no_star") : Util.GetTrans(heart_trans, "star");

            Util.SetActive(show_trans, false);
        }
    }

    public static string GetLanguageDesc(int id)
    {
        // Language -1, the value newhand alliances are given, is shown as label 19. Ids unknown to
        // the alliance-language table return an empty string.
        if (id == -1)
        {
            return DocmData.GetLabel(19);
        }
        else
        {
            DocmBaseData.AllianceLanguage language_data = new DocmBaseData.AllianceLanguage();
            if (DocmData.TryAllianceLanguageById(id, ref language_data))
            {
                return language_data.name;
            }
        }
        return string.Empty;
    }

    public static string GetLanguageShortDesc(int id)
    {
        // Same rules as GetLanguageDesc but returns the table's desc field instead of its name.
        if (id == -1)
        {
            return DocmData.GetLabel(19);
        }
        else
        {
            DocmBaseData.AllianceLanguage language_data = new DocmBaseData.AllianceLanguage();
            if (DocmData.TryAllianceLanguageById(id, ref language_data))
            {
                return language_data.desc;
            }
        }
        return string.Empty;
    }

    public static List<string> GetLanguageDescList()
    {
        List<string> list = new List<string>();
        // Reads the general language table, not the alliance-language table, and lists
        // descriptions in the dictionary's enumeration order.
        Dictionary<int, DocmBaseData.Language> dict = DocmData.GetLanguageDict();
        foreach (var item in dict)
        {
            list.Add(item.Value.desc);
        }
        return list;
    }

    public static string GetAllianceRelationDesc(int relation)
    {
        string str = string.Empty;
        // Maps relation types to labels: 3 to 28126, 1 to 28127, 0 to 28128 and 2 to 28202. Any
        // other value returns an empty string.
        switch (relation)
        {
            case 3:
                str = DocmData.GetLabel(28126);
                break;
            case 1:
                str = DocmData.GetLabel(28127);
                break;
            case 0:
                str = DocmData.GetLabel(28128);
                break;
            case 2:
                str = DocmData.GetLabel(28202);
                break;
            default:
                break;
        }
        return str;
    }
    #endregion

    #region hive
    public static MdNetParam RequestSetHivePos(int k, int x, int y)
    {
        // Convenience overload: converts the x, y map coordinate to a position id with
        // CityModel.CoordToId and forwards it with the same k.
        return RequestSetHivePos(k, CityModel.CoordToId(new Coord(x, y)));
    }
    public static MdNetParam RequestSetHivePos(int k, int hive_pos)
    {
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_set_hive_pos", 14);
        net_param.AddParam("key0", k);
        net_param.AddParam("key1", hive_pos);
        return net_param;
    }

    public static MdNetParam RequestShowHivePos(bool show = true)
    {
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "al_hive_pos_show", 14);
        // Showing sends 1 and hiding sends 0.
        net_param.AddParam("key0", show ? 1 : 0);
        return net_param;
    }

    #endregion
}

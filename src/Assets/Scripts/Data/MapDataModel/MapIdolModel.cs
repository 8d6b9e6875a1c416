/*
 * Reads the map idol data held in UserData and turns it into view objects for the idol screens.
 * The summary list from GetMapIdolJson drives the open check and the alliance title buffs.
 * Per-position detail from GetMapIdolDetailJson, reached through GetIdolJson, feeds the brief, the
 * participant list and the rank results, with ParseIdolRank reading each rank row. Idol ids are
 * indexes into Const.MAP_IDOL_POS_LIST, and names come from DocmData, falling back to "name:" plus
 * the id when no guardian entry exists.
 */
using System.Collections.Generic;

public class MapIdolModel {
    public MapIdolModel() {
    }

    public static bool IsIdolFunctionOpen() {
        JSONObject map_idolinfo_json = UserData.GetMapIdolJson();
        if (JSONObject.IsValid(map_idolinfo_json)) {
            JSONObject match = map_idolinfo_json;
            // The function counts as open only when the summary JSON is valid and holds at least
            // one entry, so an empty list means closed.
            if (match != null && match.list_count > 0) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The id is the position's index in Const.MAP_IDOL_POS_LIST: if the list held positions 501,
    /// 802 and 1203, position 802 would give 1. A position not in the list also returns 0, the same
    /// result as the first listed position.
    /// </summary>
    public static int MapPosToIdolId(int map_pos) {
        for (int i = 0, j = Const.MAP_IDOL_POS_LIST.Count; i < j; i++) {
            if (Const.MAP_IDOL_POS_LIST[i] == map_pos) {
                return i;
            }
        }
        return 0;
    }

    public static MapIdolBiref GetMapIdolBiref(int map_pos) {
        // When there is no detail JSON for the position, the brief comes back with every field at
        // its default, m_id included.
        MapIdolBiref result = new MapIdolBiref();
        JSONObject idol_json = GetIdolJson(map_pos);
        if (JSONObject.IsValid(idol_json)) {
            result.m_id = MapPosToIdolId(map_pos);
            DocmBaseData.Guardian guardian = new DocmBaseData.Guardian();
            if (!DocmData.TryGuardianById(result.m_id, ref guardian)) {
                guardian.name = "name:" + result.m_id.ToString();
            }
            result.m_name = guardian.name;
            result.m_status = idol_json["status"].n1;
            result.m_end_time = idol_json["end_time"].l;
            // The owner fields are read from the nested "alliance" object of the detail, not from
            // its top level.
            result.m_owner_alliance_id = idol_json["alliance"]["alid"].n1;
            result.m_owner_alliance_nick_name = idol_json["alliance"]["al_nick"].str;
            result.m_owner_alliance_name = idol_json["alliance"]["al_name"].str;
            result.m_owner_kid = idol_json["alliance"]["ksid"].n1;
        }
        return result;
    }

    public static List<BuffReward> GetMapIdolBuffRewardList(int id) {
        List<BuffReward> buff_rew_list = new List<BuffReward>();
        Dictionary<int, GameBaseData.Guardian> guar_dict = GameData.GetGuardianDict();
        // An id with no guardian entry yields an empty list rather than null.
        if (guar_dict.ContainsKey(id)) {
            Dictionary<int, GameBaseData.Buff> buff_list = guar_dict[id].b;
            foreach (KeyValuePair<int, GameBaseData.Buff> item in buff_list) {
                GameBaseData.Buff buff = item.Value;
                // Indexes 0 and 1 of each buff's list are read, so every buff must carry at least
                // two values or this line throws.
                BuffReward buff_rew = BuffInfoModel.GetBuffRewardInfo(buff.list[0], buff.list[1]);
                buff_rew.m_icon_name = DataUtil.GetIconName(ICON_TYPE.BUFF_SMALL_ICON, buff_rew.m_id);
                buff_rew_list.Add(buff_rew);
            }
        }
        // Sorting by display order, lowest first, happens after all buffs are collected, so the
        // dictionary's iteration order never reaches the caller.
        buff_rew_list.Sort((x, y) => x.m_display_order.CompareTo(y.m_display_order));
        return buff_rew_list;
    }

    public static List<MapIdolRank> GetParticipantsList(int map_pos) {
        List<MapIdolRank> participants_list = new List<MapIdolRank>();
        JSONObject idol_json = GetIdolJson(map_pos);
        if (JSONObject.IsValid(idol_json)) {
            // Whenever the detail is valid, the player's own self_rank row goes first, at index 0.
            JSONObject self_json = idol_json["self_rank"];
            participants_list.Add(ParseIdolRank(self_json));
            JSONObject rank_list_json = idol_json["rank"];
            for (int i = 0, j = rank_list_json.list_count; i < j; i++) {
                JSONObject rank_json = rank_list_json[i];
                MapIdolRank rank = ParseIdolRank(rank_json);
                // Rows for the player's own alliance are skipped, so that alliance appears only
                // through the self_rank entry at the top.
                if (UserData.GetAllianceId() != rank.m_alliance_id) {
                    participants_list.Add(rank);
                }
            }
        }
        return participants_list;
    }

    static MapIdolRank ParseIdolRank(JSONObject rank_json) {
        MapIdolRank rank = new MapIdolRank();
        // Invalid input gives a MapIdolRank with default fields instead of null, so a missing
        // self_rank still adds a row.
        if (JSONObject.IsValid(rank_json)) {
            rank.m_rank = rank_json["rank"].n1;
            rank.m_alliance_id = rank_json["alid"].n1;
            rank.m_point = rank_json["point"].n1;
            rank.m_alliance_nick_name = rank_json["al_nick"].str;
            rank.m_alliance_name = rank_json["al_name"].str;
            rank.m_ksid = rank_json["ksid"].n1;
        }
        return rank;
    }

    public static List<MapIdolRank> GetRankResultList(int map_pos) {
        List<MapIdolRank> participants_list = new List<MapIdolRank>();
        JSONObject idol_json = GetIdolJson(map_pos);
        if (JSONObject.IsValid(idol_json)) {
            JSONObject self_json = idol_json["self_rank"];
            participants_list.Add(ParseIdolRank(self_json));
            JSONObject rank_list_json = idol_json["rank"];
            // Unlike GetParticipantsList, every rank row is kept here, so the player's alliance
            // can appear both at index 0 and in its ranked place.
            for (int i = 0, j = rank_list_json.list_count; i < j; i++) {
                JSONObject rank_json = rank_list_json[i];
                MapIdolRank rank = ParseIdolRank(rank_json);
                participants_list.Add(rank);
            }
        }
        return participants_list;
    }

    /// <summary>
    /// The detail object is keyed by map position written as a decimal string, so position 802 is
    /// looked up under "802". A missing key returns null, and every caller checks the result with
    /// JSONObject.IsValid before reading it.
    /// </summary>
    static JSONObject GetIdolJson(int map_pos) {
        JSONObject json = UserData.GetMapIdolDetailJson();
        if (JSONObject.IsValid(json) && json.HasField(map_pos.ToString())) {
            return json[map_pos.ToString()];
        }
        return null;
    }

    public static List<BuffInfoBrief> GetIdolTitleBuff() {
        List<BuffInfoBrief> idol_info_list = new List<BuffInfoBrief>();
        JSONObject json = UserData.GetMapIdolJson();
        // Only summary entries whose "alid" equals this alliance id produce a buff brief.
        int id = AllianceModel.AllianceId();
        if (JSONObject.IsValid(json)) {
            for (int i = 0, j = json.list_count; i < j; i++) {
                if (json[i]["alid"].n1 == id) {
                    // The summary stores a map position, which is converted to an idol id before
                    // the guardian lookup and the icon.
                    int idol_id = MapPosToIdolId(json[i]["pos"].n1);
                    BuffInfoBrief brief = new BuffInfoBrief();
                    DocmBaseData.Guardian guardian = new DocmBaseData.Guardian();
                    if (!DocmData.TryGuardianById(idol_id, ref guardian)) {
                        guardian.name = "name:" + idol_id.ToString();
                        guardian.buff_desc = "buff+desc:" + idol_id.ToString();
                    }
                    brief.m_name = DocmData.GetEscLabel(13016, guardian.name);
                    brief.m_desc = guardian.buff_desc;
                    brief.m_icon_name = DataUtil.GetIconName(ICON_TYPE.MAP_IDOL, idol_id);
                    brief.m_brief_type = 3;
                    brief.m_id = idol_id;
                    brief.m_time_total = json[i]["buff_total_time"].l;
                    brief.m_end_time = json[i]["buff_end_time"].l;
                    brief.m_in_bonus = true;
                    brief.m_show_detail = true;
                    brief.m_title_sid = UserData.GetServerId();
                    // Expired buffs are dropped: an entry is kept only while its buff_end_time is
                    // later than the current game time.
                    if (brief.m_end_time > TimerManager.GameTime()) {
                        idol_info_list.Add(brief);
                    }
                }
            }
        }
        return idol_info_list;
    }

    public static MdNetParam RequestIdolInfo(int map_pos) {
        // This only builds the request: key0 carries the idol's map position and key1 the map
        // server id from MapModel.
        MdNetParam request = new MdNetParam(Const.s_server_url, "get_idol_info", 0);
        request.AddParam("key0", map_pos);
        request.AddParam("key1", MapModel.GetMapSvrId());
        return request;
    }

    /// <summary>
    /// This uses the same "name:" plus id fallback as the brief and the title buffs, so an id
    /// without guardian data still gets a label.
    /// </summary>
    public static string GetIdolName(int id) {
        DocmBaseData.Guardian guard = new DocmBaseData.Guardian();
        if (DocmData.TryGuardianById(id, ref guard)) {
            return guard.name;
        }

        return "name:" + id.ToString();
    }
}

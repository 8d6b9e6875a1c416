/*
 * Caches and reads the state of strategic map holdings and the titles attached to them, and builds
 * the server requests that act on them. Title data flows from the user's JSON stores through
 * ParseTitle into two static lists, one for the player's own server and one for the server
 * currently shown on the map, and into a dictionary keyed by the occupying player. The Update and
 * Parse methods must run after their JSON has been stored, because the getters only read these
 * caches and return empty results before that. Throne owner, alliance, tax, buffs, rank and
 * stationed troops are read straight from the throne info JSON under the fixed key 2500600 on
 * every call. The Request methods only assemble MdNetParam objects and leave sending them to the
 * caller.
 */
using System.Collections.Generic;
using static DocmBaseData;

//包括城堡、领地等战略要地的数据
public class ManorModel
{
    //官号的数据
    static List<Title> m_title_list = new List<Title>(); //名号列表
    //跨服官号列表
    static List<Title> m_other_svr_title_list = new List<Title>();
    /// <summary>
    /// Maps an occupying player id to every title that player holds, across all servers present in
    /// the title JSON. ParseTitleOwner rebuilds it, UpdateTitleOwner patches it, and both keep each
    /// list sorted by the same composite key.
    /// </summary>
    static Dictionary<int, List<Title>> m_user_title_dic = new Dictionary<int, List<Title>>(); //名号持有者拥有的名号



    public static string GetManorName(MapTileBase mtb) {
        // Passes the tile's own server id, so the name comes from that tile's server rather than
        // the player's.
        return GetManorName(mtb.m_tile_type, mtb.m_tile_id, mtb.m_server_id.ToString());
    }

    
    //拿到城堡数据
    public static ManorTileNeedData GetManorTileNeedData(int tile_id = 2500600) {
        // Starts from the default value, so when the throne info JSON is not valid every field
        // stays zero or null and callers get an empty record instead of an exception.
        ManorTileNeedData _data = default(ManorTileNeedData);

        JSONObject _json = UserData.GetThroneInfoJson();
        if (JSONObject.IsValid(_json)) {
            // The type is fixed at 20 here. That makes GetManorName read the throne name of the
            // player's own server, and GetStationTroop take its cap from THRONE_TROOP.
            _data.m_type = 20;
            _data.m_manor_name = GetManorName(20, tile_id, UserData.GetServerId().ToString());
            _data.m_owner_data = GetManorOwnerData(_json[tile_id.ToString()]["owner"]);
            _data.m_al_brief = GetManorAlliance(_json[tile_id.ToString()]["al_info"]);
            // The coordinate is decoded from the owner's city_pos, so this line must stay after
            // the owner is parsed.
            _data.m_player_coord = Util.IntToCoord(_data.m_owner_data.m_city_pos);
            _data.m_title_list = GetTitleList((int)ActivityType.ACTIVITY_NONE);
            _data.m_status = _json[tile_id.ToString()]["status"].n1;
            _data.m_status_end_time = _json[tile_id.ToString()]["end_time"].n1;
            // Needs the alliance id parsed above. GetStationTroop reads its data under key 2500600
            // whatever tile_id was passed in.
            _data.m_station_troop = GetStationTroop(_data.m_type, _data.m_al_brief.m_id);
        }

        return _data;
    }

    //城堡数据是否可用
    public static bool ManorDataIsVaild() {
        JSONObject _json = UserData.GetThroneInfoJson();
        // Availability here means only that key 2500600 is present; nothing under it is checked.
        if (_json.HasField(2500600.ToString())) {
            return true;
        } else {
            return false;
        }
    }

    //从json到类的转换
    public static ManorOwnerData GetManorOwnerData(JSONObject data) {
        // uid is read as a long and narrowed to int. city_pos is the packed position that
        // Util.IntToCoord later turns into a Coord.
        return new ManorOwnerData() {
                m_id = (int)data["uid"].l,
                m_name = data["name"].str,
                m_avatar = data["avatar"].n1,
                m_vip_level = data["vip_level"].n1,
                m_city_pos = data["city_pos"].n1,
                m_sid = data["sid"].n1
            };
    }

    //从json到类的转换
    public static AllianceBrief GetManorAlliance(JSONObject data) {
        // Both flag icon names come from the same flag number, one with the big and one with the
        // small alliance flag icon type.
        return new AllianceBrief() {
                m_id = (int)data["alid"].l,
                m_nick_name = data["al_nick"].str,
                m_name = data["al_name"].str,
                m_force = data["al_force"].l,
                m_member_num = data["member"].n1,
                m_flag_big_icon_name = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_FLAG_BIG, data["flag"].n1),
                m_flag_small_icon_name = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_FLAG_SMALL, data["flag"].n1),
                m_kid = data["sid"].n1
            };
    }

    public static string GetManorName(int type, int pos, string svr_id) {
        // Stays empty for any type other than 20 or 111, and for 111 when no world matches.
        string mName = string.Empty;
        Dictionary<int, World> wDict = DocmData.GetWorldDict();
        if (type == 20) {
            // svr_id is parsed and used directly as the world dictionary key. A non-numeric id
            // throws FormatException, and an id not in the dictionary throws KeyNotFoundException.
            World tWorld = wDict[int.Parse(svr_id)];
            mName = tWorld.throne_name;
        }
        else if (type == 111) {
            // Scans every world and keeps the last one whose text contains "province_" followed by
            // pos, so with several matches the dictionary's enumeration order decides.
            foreach (KeyValuePair<int, World> j in wDict) {
                if (j.Value.ToString().Contains("province_" + pos)) {
                    mName = j.Value.ToString();
                }
            }
        }
        return mName;
    }

    public static long GetThroneReinforceLimit() {
        // Returns how many more troops may still be sent as reinforcement: limit minus troops
        // already there. For example, limit 500000 with 120000 present gives 380000. Returns 0
        // when the manor JSON lacks the limit field.
        JSONObject throneJson = UserData.GetManorJson();
        if (throneJson.HasField("reinforce_troop_limit")) {
            long limit = throneJson["reinforce_troop_limit"].n1;
            long num = throneJson["reinforce_troop_num"].n1;
            return limit - num;
        }
        return 0;
    }

    public static int GetThroneReinforceQueueLimit() {
        // Same subtraction as GetThroneReinforceLimit, but it counts reinforcements rather than
        // troops. For example, limit 5 with 2 used gives 3, and a missing field gives 0.
        JSONObject throneJson = UserData.GetManorJson();
        if (throneJson.HasField("reinforce_limit")) {
            int limit = (int)throneJson["reinforce_limit"].n1;
            int num = (int)throneJson["reinforce_num"].n1;
            return limit - num;
        }
        return 0;
    }

    public static int GetThroneOccupyAllianceId() {
        // Returns -1 when no alliance id is stored, so callers can tell "none" apart from a real
        // id.
        JSONObject throneJson = UserData.GetManorJson();
        if (throneJson.HasField("alid")) {
            int alid = (int)throneJson["alid"].n1;
            return alid;
        }
        return -1;
    }
    //官号部分 =========================================

    //动态加载
    public static List<Title> GetTitleList(MapTileBase mtb) {
        List<Title> titleList = new List<Title>();

        int allianceId = 0;
        // Tile type 20 maps to 0 and every other tile type to -1. The value is then the type
        // filter for GetTitleList(int), where anything other than ACTIVITY_NONE keeps only titles
        // whose m_type equals it.
        switch (mtb.m_tile_type)
        {
            case 20:
            allianceId = 0;
            break;
            default:
            allianceId = -1;
            break;
        }

        titleList = GetTitleList(allianceId);
        return titleList;
    }

    //动态加载
    public static List<Title> GetLoyolaTitleList(int type) {
        List<Title> titleList = new List<Title>();
        List<Title> rawTitleList = GetTitleList(type);
        for (int i = 0; i < rawTitleList.Count; i++) {
            Title tmpTitle = rawTitleList[i];
            // Keeps titles whose first buff has a positive bonus and leaves out title id 1. The
            // type filter in GetTitleList already drops id 1 unless type is ACTIVITY_NONE.
            if (tmpTitle.m_buff_list[0].m_bonus > 0) {
                if (rawTitleList[i].m_id != 1) {
                    titleList.Add(rawTitleList[i]);
                }
            }
        }
        return titleList;
    }

    public static List<Title> GetTraitorTitleList(int type) {
        List<Title> titleList = new List<Title>();
        List<Title> rawTitleList = GetTitleList(type);
        for (int i = 0; i < rawTitleList.Count; i++) {
            // Counterpart of GetLoyolaTitleList: keeps titles whose first buff bonus is negative.
            // Titles with a zero bonus land in neither list, and title id 1 is kept here when type
            // is ACTIVITY_NONE.
            if (rawTitleList[i].m_buff_list[0].m_bonus < 0) {
                titleList.Add(rawTitleList[i]);
            }
        }
        return titleList;
    }

    public static List<Title> GetTitleList(int type, bool force = false) {
        // The own-server cache is used when the map shows the player's server or when force is
        // set. Otherwise the list filled by UpdateOtherSvrTitleList is used.
        if (MapModel.GetMapSvrId() == UserData.GetServerId() || force) {//当前服
            if (type == (int)ActivityType.ACTIVITY_NONE) {
                // ACTIVITY_NONE returns the cached list itself, not a copy. A caller that adds,
                // removes or reorders entries changes the cache for every other reader.
                return m_title_list;
            }
            else {
                // Any other type builds a new list of titles with that m_type, always leaving out
                // title id 1.
                List<Title> tmp_list = new List<Title>();
                for (int i = 0; i < m_title_list.Count; i++) {
                    if (m_title_list[i].m_type == type) {
                        if (m_title_list[i].m_id != 1) {
                            tmp_list.Add(m_title_list[i]);
                        }
                    }
                }
                return tmp_list;
            }
        }
        else {//跨服
            if (type == (int)ActivityType.ACTIVITY_NONE) {
                return m_other_svr_title_list;
            }
            else {
                List<Title> tmp_other_list = new List<Title>();
                for (int i = 0; i < m_other_svr_title_list.Count; i++) {
                    if (m_other_svr_title_list[i].m_type == type) {
                        if (m_other_svr_title_list[i].m_id != 1) {
                            tmp_other_list.Add(m_other_svr_title_list[i]);
                        }
                    }
                }
                return tmp_other_list;
            }
        }
    }

    public static List<Title> UpdateOtherSvrTitleList() {
        if (m_other_svr_title_list == null)
            m_other_svr_title_list = new List<Title>();
        // Clearing reuses the same list object, so lists already handed out for ACTIVITY_NONE see
        // the new contents.
        m_other_svr_title_list.Clear();

        Dictionary<int, GameBaseData.Title> wp_dict = GameData.GetTitleDict();
        JSONObject jsonObj = UserData.GetThroneInfoJson();
        JSONObject titleObj = null;
        // If the throne info, key 2500600 or title_info is missing, titleObj stays null and
        // ParseTitle marks every title as unoccupied.
        if (JSONObject.IsValid(jsonObj)) {
            if (jsonObj.HasField(2500600.ToString())) {
                if (jsonObj[2500600.ToString()].HasField("title_info")) {
                    titleObj = jsonObj[2500600.ToString()]["title_info"];
                }
            }
        }

        // Produces one Title per entry in the static title table, so the list always holds every
        // configured title, held or not. Each is tagged with the server currently shown on the
        // map.
        foreach (KeyValuePair<int, GameBaseData.Title> id in wp_dict) {
            m_other_svr_title_list.Add(ParseTitle(id.Key, titleObj, MapModel.GetMapSvrId()));
        }

        // Sorting by id makes the order independent of how the dictionary enumerates.
        m_other_svr_title_list.Sort((x, y) => {
            return x.m_id.CompareTo(y.m_id);
        });
        return m_other_svr_title_list;
    }

    //现手段只能获得当前服的官位信息
    public static List<Title> UpdateTitleList() {
        if (m_title_list == null)
            m_title_list = new List<Title>();
        m_title_list.Clear();

        Dictionary<int, GameBaseData.Title> wp_dict = GameData.GetTitleDict();
        // Occupancy comes from the title JSON under the player's own server id. ParseTitle treats
        // an invalid per-server object as having no owners.
        JSONObject jsonObj = UserData.GetTitleJson();

        int sid = UserData.GetServerId();
        foreach (KeyValuePair<int, GameBaseData.Title> id in wp_dict) {
            m_title_list.Add(ParseTitle(id.Key, jsonObj[sid.ToString()], sid));
        }

        m_title_list.Sort((x, y) => {
            return x.m_id.CompareTo(y.m_id);
        });

        return m_title_list;
    }

    public static List<Title> UpdateTitleInc() {
        if (m_title_list == null)
            m_title_list = new List<Title>();
        JSONObject incJsonObj = UserData.GetTitleIncJson();

        // The increment is looked up by the player's own server id from PlayerModel, not by the
        // server shown on the map.
        int svrId = PlayerModel.GetSelfPlayerDetail().m_svr_id;
        // Applies changes on top of m_title_list, so UpdateTitleList must have filled it first.
        // Titles whose id is not already there are dropped rather than added.
        if (JSONObject.IsValid(incJsonObj)) {
            JSONObject incJson = incJsonObj[svrId.ToString()];

            if (JSONObject.IsValid(incJson)) {
                for (int i = 0, max = incJson.list_count; i < max; i++) {
                    // Each increment row starts with the title id. ParseTitle receives the whole
                    // increment array and finds the row with that id again.
                    Title tmpTitle = ParseTitle(incJson[i][0].n1, incJson, svrId);
                    for(int j = 0; j < m_title_list.Count; j++) {
                        if (m_title_list[j].m_id == tmpTitle.m_id) {
                            // Replaces the entry in place, so holders of the cached list see the
                            // update. Only the first entry with that id is replaced.
                            m_title_list[j] = tmpTitle;
                            break;
                        }
                    }
                }
            }
        }

        m_title_list.Sort((x, y) => {
            return x.m_id.CompareTo(y.m_id);
        });

        return m_title_list;
    }

    public static List<Title> ParseTitleOwner() {
        // The owner dictionary is rebuilt from scratch, so afterwards it reflects only the current
        // title JSON.
        m_user_title_dic.Clear();
        List<Title> titleList = new List<Title>();
        List<Title> currSvrTitleList = new List<Title>();

        JSONObject jsonObj = UserData.GetTitleJson();
        // Walks every server key in the title JSON. Each key must be numeric, because int.Parse
        // below throws otherwise.
        for (int i = 0, max = jsonObj.keys_count; i < max; i++) {
            string svrId = jsonObj.keys[i];
            JSONObject titleJson = jsonObj[svrId];
            for (int j = 0, m = titleJson.list_count; j < m; j++) {
                Title title = ParseTitle(titleJson[j][0].n1, titleJson, int.Parse(svrId));
                titleList.Add(title);
                // m_sid comes from position 7 of the owner row, or from the local player's kingdom
                // id when the row is shorter. Matching titles are collected for the return value,
                // while the dictionary keeps titles from every server.
                if (title.m_sid == MapModel.GetMapSvrId()) {
                    currSvrTitleList.Add(title);
                }
            }
        }

        for (int i = 0; i < titleList.Count; i++) {
            Title ttData = titleList[i];
            // Only titles whose occupier id is above 0 enter the dictionary. Each is appended to
            // that player's list, and the list is created on first sight.
            if (ttData.m_has_occupy) {
                if (m_user_title_dic.ContainsKey(titleList[i].m_occupy_player_id)) {
                    m_user_title_dic[titleList[i].m_occupy_player_id].Add(titleList[i]);
                } else {
                    List<Title> temp_list = new List<Title>();
                    temp_list.Add(titleList[i]);
                    m_user_title_dic.Add(titleList[i].m_occupy_player_id, temp_list);
                }
            }
        }

        foreach (KeyValuePair<int, List<Title>> pair in m_user_title_dic) {
            m_user_title_dic[pair.Key].Sort((x, y) => {
                // The sort key weights type by 10000, id by 100, display order by 10, and adds
                // awarded time divided by 1e9. For example, type 2, id 5, display order 1 and
                // awarded time 1.5e9 give 20000+500+10+1.5 = 20511.5.
                return (x.m_type * 10000 + x.m_id * 100 + x.display_order * 10 + x.m_awarded_time / 1e9).CompareTo(y.m_type * 10000 + y.m_id * 100 + y.display_order * 10 + y.m_awarded_time / 1e9);
            });
        }
        return currSvrTitleList;
    }

    public static List<Title> UpdateTitleOwner() {
        // Merges the increment JSON into the existing owner dictionary without clearing it, unlike
        // ParseTitleOwner.
        JSONObject jsonObj = UserData.GetTitleIncJson();
        List<Title> titleList = new List<Title>();
        List<Title> tmpTitleList = new List<Title>();

        for (int i = 0, max = jsonObj.keys_count; i < max; i++) {
            string svrID = jsonObj.keys[i];
            JSONObject titleJson = jsonObj[svrID];
            for (int j = 0, m = titleJson.list_count; j < m; j++) {
                Title title = ParseTitle(titleJson[j][0].n1, titleJson, int.Parse(svrID));
                // Both lists receive the same titles: tmpTitleList drives the merge below and
                // titleList is returned.
                tmpTitleList.Add(title);
                titleList.Add(title);
            }
        }
        foreach (KeyValuePair<int, List<Title>> pair in m_user_title_dic)//删除过时的增量
        {
            // A held title that matches an incoming one by both m_title_sid and m_id is removed
            // from whichever player holds it, so a title that changed hands leaves its old owner.
            // Walking backward keeps indexes valid after Remove. A player left with no titles
            // keeps an empty list in the dictionary.
            for (int i = pair.Value.Count - 1; i >= 0; i--) {
                for (int j = 0; j < tmpTitleList.Count; j++) {
                    if (tmpTitleList[j].m_title_sid == pair.Value[i].m_title_sid && tmpTitleList[j].m_id == pair.Value[i].m_id) {
                        pair.Value.Remove(pair.Value[i]);
                        break;
                    }
                }
            }
        }
        // Incoming titles that now have an occupier are added to that player's list. Incoming
        // unowned titles simply drop out of the dictionary.
        for (int i = 0; i < tmpTitleList.Count; i++) {
            Title ttData = tmpTitleList[i];
            if (ttData.m_has_occupy) {
                if (m_user_title_dic.ContainsKey(tmpTitleList[i].m_occupy_player_id)) {
                    m_user_title_dic[tmpTitleList[i].m_occupy_player_id].Add(tmpTitleList[i]);
                } else {
                    List<Title> temp_list = new List<Title>();
                    temp_list.Add(tmpTitleList[i]);
                    m_user_title_dic.Add(tmpTitleList[i].m_occupy_player_id, temp_list);
                }
            }
        }
        // Reapplies the composite sort from ParseTitleOwner, since the additions were appended at
        // the end.
        foreach (KeyValuePair<int, List<Title>> pair in m_user_title_dic) {
            m_user_title_dic[pair.Key].Sort((x, y) => {
                return (x.m_type * 10000 + x.m_id * 100 + x.display_order * 10 + x.m_awarded_time / 1e9).CompareTo(y.m_type * 10000 + y.m_id * 100 + y.display_order * 10 + y.m_awarded_time / 1e9);
            });
        }
        return titleList;
    }

    //合服
    public static void MergeCurrServerList(List<Title> title_list) {
        for (int i = 0; i < title_list.Count; i++) {
        }
    }

    public static string GetTitleBuffListString(Title title) {
        // Builds one display string from all buffs of the title, using labels from
        // DocmData.GetEscLabel.
        string str = string.Empty;
        for (int i = 0; i < title.m_buff_list.Count; i ++) {
            BuffInfoBrief buffInfo = title.m_buff_list[i];
            string tmpStr = string.Empty;
            DocmBaseData.BuffInfo dbBuffInfo;
            dbBuffInfo = default(DocmBaseData.BuffInfo);
            // When no buff description exists, the buff id as text is used for both label keys.
            if (!DocmData.TryBuffInfoById(buffInfo.m_id, ref dbBuffInfo)) {
                dbBuffInfo.reward = buffInfo.m_id.ToString();
                dbBuffInfo.all_rewards = buffInfo.m_id.ToString();
            }
            // Positive bonuses are formatted with the reward label; zero and negative bonuses use
            // the all_rewards label.
            if (buffInfo.m_bonus > 0) {
                tmpStr = DocmData.GetEscLabel(dbBuffInfo.reward, buffInfo.m_bonus.ToString());
            }
            else {
                tmpStr = DocmData.GetEscLabel(dbBuffInfo.all_rewards, buffInfo.m_bonus.ToString());
            }
            // From the second buff on, the text so far is joined to the new part with "&" and
            // wrapped in label 60051 again. Three buffs therefore nest as label(label(b1&b2)&b3).
            if (i> 0) {
                str = DocmData.GetEscLabel(60051, str + "&" + tmpStr);
            }
            else {
                str = tmpStr;
            }
        }
        return str;
    }

    public static Title GetTitle(int id, int server_id = -1)//-1为当前服
    {
        // Searches the list GetTitleList picks for the current map context. Returns a new, empty
        // Title when no id matches.
        List<Title> title_list = GetTitleList((int)ActivityType.ACTIVITY_NONE);
        Title title = new Title();
        for (int i = 0; i < title_list.Count; i++) {
            if (title_list[i].m_id == id) {
                title = title_list[i];
                break;
            }
        }
        return title;
    }

    public static Title ParseTitle(int id, JSONObject user_json, int server_id)//user_json传null表示此用户不持有名号
    {
        Title title = new Title();
        title.m_id = -1;
        Dictionary<int, GameBaseData.Title> wp_dict = GameData.GetTitleDict();
        title.m_id = id;
        // Display order defaults to 1. Only the special case below lowers it to 0, which sorts
        // earlier in the owner dictionary.
        title.display_order = 1;
        int gDataId = id;
        title.m_has_occupy = false;
        // A null or invalid user_json leaves the title unoccupied. Otherwise the first row whose
        // position 0 equals id supplies the owner fields.
        if (JSONObject.IsValid(user_json)) {
            for (int i = 0; i < user_json.list_count; i++) {
                if ((int)user_json[i][0].l == id) {
                    ParseTitleOwnerInfo(user_json[i], server_id, ref title);
                    break;
                }
            }
        }

        // Title id 1 whose m_kid differs from m_title_sid takes its name, description and icons
        // from description id 100 and gets display order 0. Its type, duration and buffs still
        // come from id 1's table entry.
        if (title.m_id == 1 && title.m_kid != title.m_title_sid) {
            gDataId = 100;
            title.display_order = 0;
        }

        DocmBaseData.TitleDesc gTitleDesc;
        gTitleDesc = default(DocmBaseData.TitleDesc);
        // A missing description uses the id as the name and leaves description and buff text at
        // their defaults.
        if (!DocmData.TryGetTitleDescById(gDataId, ref gTitleDesc)) {
            gTitleDesc.name = id.ToString();
        }
        title.m_name = gTitleDesc.name;
        title.m_desc = gTitleDesc.desc;
        title.m_buff_desc = gTitleDesc.buff_desc;
        title.m_no_bg_icon_name = DataUtil.GetIconName(ICON_TYPE.BUFF_HONOR_TITLE, gDataId);
        title.m_icon_name = DataUtil.GetIconName(ICON_TYPE.HONOR_TITLE, gDataId);
        // wp_dict[id] throws KeyNotFoundException when id is not in the static title table, so ids
        // coming from server rows must exist there.
        title.m_type = wp_dict[id].type;
        title.m_duration_time = wp_dict[id].time;

        Dictionary<int, GameBaseData.Buff> wp_buff_dict = wp_dict[id].buff;
        title.m_buff_list = new List<BuffInfoBrief>();

        // Buffs come from the static table, not from the owner row, so every holder of a title
        // shows the same buffs.
        foreach (KeyValuePair<int, GameBaseData.Buff> buff in wp_buff_dict) {
            BuffInfoBrief temp_buff = ParseBuffInfo(buff.Value);
            title.m_buff_list.Add(temp_buff);
        }
        return title;
    }

    public static List<Title> GetUserOwnTitle(int uid, bool force_self_svr = false) {
        List<Title> user_title_list = new List<Title>();
        // Non-positive ids return an empty list. Otherwise the cached list itself is returned, so
        // edits by a caller change the dictionary.
        if (uid <= 0)
            return user_title_list;

        if (m_user_title_dic.ContainsKey(uid))
            user_title_list = m_user_title_dic[uid];
        return user_title_list;
    }

    public static List<Title> GetUserOwnTitleInCurrServer(int uid) {
        List<Title> user_title_list = new List<Title>();
        if (uid <= 0)
            return user_title_list;

        //清除非当前服号
        if (m_user_title_dic.ContainsKey(uid))
            user_title_list = new List<Title>(m_user_title_dic[uid]);
        // A copy is made before filtering so the cached per-player list stays intact. Titles are
        // kept only when m_title_sid equals the map server id, and the loop walks backward so
        // RemoveAt skips nothing.
        int count = user_title_list.Count;
        for (int i = count - 1; i >= 0; i--) {
            if (user_title_list[i].m_title_sid != MapModel.GetMapSvrId())
                user_title_list.RemoveAt(i);
        }
        return user_title_list;
    }

    public static bool CheckPlayerTitleChange(int uid, int title_id) {
        // Returns whether the first title held by uid has id title_id: a player holding title 7
        // gives true for 7 and false for 3. When uid holds nothing, the result is true only for
        // title_id -1.
        List<Title> title_list = GetTitleList((int)ActivityType.ACTIVITY_NONE);
        for (int i = 0; i < title_list.Count; i++) {
            if (title_list[i].m_occupy_player_id == uid) {
                return title_list[i].m_id == title_id;
            }
        }
        return title_id == -1;
    }

    #region private
    static void ParseTitleOwnerInfo(JSONObject user_json, int sid, ref Title title) {
        // The owner row is positional: 1 player id, 2 alliance id, 3 alliance nick, 4 player name.
        // Then come the optional entries 5 awarded time, 6 m_owner_cid, 7 m_sid and 8 m_kid.
        title.m_occupy_player_id = (int)user_json[1].l;
        // A zero or negative player id leaves the title unoccupied, even though the remaining
        // fields are still filled.
        if (title.m_occupy_player_id > 0)
            title.m_has_occupy = true;
        title.m_oocupy_alliance_id = (int)user_json[2].l;
        title.m_occupy_al_nick = user_json[3].str;
        title.m_occupy_player_name = user_json[4].str;
        if (user_json.list_count > 5)
            title.m_awarded_time = user_json[5].l;
        if (user_json.list_count > 6)
            title.m_owner_cid = user_json[6].n1;
        // m_title_sid is the server key the row was read under, while m_sid comes from the row
        // itself when present.
        title.m_title_sid = sid;
        // Rows with 8 or fewer entries fall back to the local player's kingdom id for m_sid, and
        // rows with 9 or fewer do the same for m_kid.
        if (user_json.list_count > 7)
            title.m_sid = user_json[7].n1;
        else
            title.m_sid = PlayerModel.GetSelfPlayerDetail().m_kindom_id;
        if (user_json.list_count > 8)
            title.m_kid = user_json[8].n1;
        else
            title.m_kid = PlayerModel.GetSelfPlayerDetail().m_kindom_id;
    }

    //奖励解析
    static BuffInfoBrief ParseBuffInfo(JSONObject data) {
        // Row position 0 is the buff id and position 1 the bonus. For buffs whose reward type is
        // 1, the bonus is divided by 100 with integer division, so 1250 becomes 12.
        BuffInfoBrief buff_info = new BuffInfoBrief();
        buff_info.m_id = data[0].n1;
        buff_info.m_bonus = data[1].n1;
        buff_info.m_bound_type = BuffInfoModel.GetBuffRewardTypeById(buff_info.m_id);
        if(buff_info.m_bound_type == 1)
            buff_info.m_bonus = buff_info.m_bonus / 100;
        return buff_info;
    }

    //奖励解析
    static BuffInfoBrief ParseBuffInfo(GameBaseData.Buff data) {
        // Same rule for buffs from the static table, whose list values are cast to int first.
        BuffInfoBrief buff_info = new BuffInfoBrief();
        buff_info.m_id = (int)data.list[0];
        buff_info.m_bonus = (int)data.list[1];
        buff_info.m_bound_type = BuffInfoModel.GetBuffRewardTypeById(buff_info.m_id);
        if (buff_info.m_bound_type == 1)
            buff_info.m_bonus = buff_info.m_bonus / 100;
        return buff_info;
    }
    #endregion

    /********************th赋税信息部分分割线*****************************/
    public static TaxData GetTaxData() {
        TaxData taxData = new TaxData();

        JSONObject _json = UserData.GetThroneInfoJson();

        GameBaseData.ThroneTax gThroneTax;
        gThroneTax = default(GameBaseData.ThroneTax);
        // If the tax table is not available, returns a TaxData with default fields and no level
        // list.
        if (!GameData.TryGetThroneTax(ref gThroneTax)) {
            return taxData;
        }


        // The throne info tax is used only while its status is above 0; otherwise the table's
        // default tax is used. Both are shifted down by one, so a server value of 3 becomes index
        // 2, and RequestSetTax adds the 1 back.
        if (JSONObject.IsValid(_json) && _json[2500600.ToString()]["status"].n1 > 0) {
            taxData.m_cur_tax = _json[2500600.ToString()]["tax"].n1;
            taxData.m_cur_tax = taxData.m_cur_tax - 1;
        }
        else {
            taxData.m_cur_tax = gThroneTax.default_tax;
            taxData.m_cur_tax = taxData.m_cur_tax - 1;
        }

        List<float> tmpList = new List<float>();
        // Levels are read from a[1] through a[3] as percentages, so 500 gives 5.0. a[0] is not
        // used, and the array needs at least four entries.
        float a = gThroneTax.a[1] / 100f;
        tmpList.Add(a);
        float b = gThroneTax.a[2] / 100f;
        tmpList.Add(b);
        float c = gThroneTax.a[3] / 100f;
        tmpList.Add(c);

        taxData.m_tax_level_list = tmpList;


        return taxData;
    }
    /******************th赋税信息部分分割线*********************************/


    //城堡的占领效果==========下面为圣地战部分==================
    public static List<BuffInfoBrief> GetOccupyBounds() {
        List<BuffInfoBrief> bounds = new List<BuffInfoBrief>();


        //先尝试从玩家的城堡信息里找
        JSONObject throneJson = UserData.GetThroneInfoJson();

        // The throne buff list wins whenever the field exists, even if it is empty, and the method
        // returns right away. Only otherwise does it fall back to the manor JSON.
        if (JSONObject.IsValid(throneJson)) {
            if (throneJson.HasField(2500600.ToString())) {
                throneJson = throneJson[2500600.ToString()];
                if (throneJson.HasField("buff")) {
                    for (int i = 0, max = throneJson["buff"].list_count; i < max; i++) {
                        int a = throneJson["buff"][i][0].n1;
                        int b = throneJson["buff"][i][1].n1;

                        BuffInfoBrief bf = ParseBuffInfo(throneJson["buff"][i]);
                        bounds.Add(bf);

                    }
                    return bounds;
                }
            }
        }

        //再尝试从玩家的圣坛信息里找
        JSONObject manorJson = UserData.GetManorJson();

        if (JSONObject.IsValid(manorJson)) {
            for (int i = 0, max = manorJson["buff"].list_count; i < max; i++) {
                int a = manorJson["buff"][i][0].n1;
                int b = manorJson["buff"][i][1].n1;

                // Each manor buff row is parsed with the same id, bonus and divide-by-100 rules as
                // throne buffs.
                BuffInfoBrief bf = ParseBuffInfo(manorJson["buff"][i]);
                bounds.Add(bf);
            }

        }



        return bounds;
    }


    //玩家的称号信息
    public static List<Title> GetTargetUserTitleList(int target_id = 0) {
        List<Title> titleList = new List<Title>();

        // A target id of 0 means the local player. The cached list itself is returned, not a copy.
        target_id = (target_id != 0) ? target_id : UserData.GetUserId();

        if (m_user_title_dic.ContainsKey(target_id))
            titleList = m_user_title_dic[target_id];

        return titleList;
    }

    //城主、主宰的排名
    public static List<ManorRank> GetManorRankList() {
        List<ManorRank> rankList = new List<ManorRank>();

        JSONObject _json = UserData.GetThroneInfoJson();

        if (JSONObject.IsValid(_json)) {
            if (_json.HasField(2500600.ToString())) {
                _json = _json[2500600.ToString()];
                if (_json.HasField("rank_info")) {
                    // Each rank row is positional: 0 alliance id, 1 nick, 2 name, 3 accumulated
                    // time, 4 start time.
                    for (int i = 0, max = _json["rank_info"].list_count; i < max; i++) {
                        ManorRank manorRank = new ManorRank();
                        manorRank.m_aid = _json["rank_info"][i][0].n1;
                        manorRank.m_al_nick_name = _json["rank_info"][i][1].str;
                        manorRank.m_al_name = _json["rank_info"][i][2].str;
                        manorRank.m_total_time = _json["rank_info"][i][3].l;
                        manorRank.m_start_time = _json["rank_info"][i][4].l;
                        rankList.Add(manorRank);
                    }

                    rankList.Sort((x, y) => {
                        // Sorts descending by time. A positive start time adds the time elapsed
                        // since it: total 100 with start 900 at game time 1000 gives 200, while
                        // start 0 leaves 100.
                        long xTime = x.m_start_time <= 0 ? x.m_total_time : x.m_total_time + TimerManager.GameTime() - x.m_start_time;
                        long yTime = y.m_start_time <= 0 ? y.m_total_time : y.m_total_time + TimerManager.GameTime() - y.m_start_time;
                        return yTime.CompareTo(xTime);
                    });

                }
            }
        }

        return rankList;
        
    }

    /********************地图部城堡部分分割线*****************************/
    public static Coord GetPlayerCoord(int tile_id) {
        JSONObject _json = UserData.GetThroneInfoJson();

        if (JSONObject.IsValid(_json)) {
            // Falls through to a default Coord when the throne info is invalid, the tile has no
            // owner, or the owner uid is not positive.
            JSONObject dataJson = _json[tile_id.ToString()];
            if (dataJson.HasField("owner")) {
                JSONObject ownerJson = dataJson["owner"];
                if (ownerJson.HasField("uid")) {
                    long uid = ownerJson["uid"].l;
                    if (uid > 0) {
                        // city_pos is read as a long here and narrowed to int before decoding.
                        return Util.IntToCoord((int)ownerJson["city_pos"].l);

                    }
                }
            }
        }

        return new Coord();
    }
    /******************地图部城堡部分分割线*********************************/

    
    /******************驻扎部队分割线*******************************/
    public static ActionDetail GetThroneAssignAction(long action_id) {
        ActionDetail actionDetail = ActionModel.GetActionDetail(action_id, ActionType.ACTION_TYPE_THRONE_CITY);
        // When ActionModel does not know the action, falls back to the main assignment parsed from
        // throne info, whatever action_id was given.
        if (actionDetail.m_action_id == ActionDetail.INVALID_ACTION_ID) {
            ManorTileNeedData ndata = GetManorTileNeedData();
            actionDetail = ndata.m_station_troop.m_dragon_owner.m_action;
        }
        return actionDetail;
    }

    public static ActionDetail GetThroneReinforceAction(long action_id) {
        ActionDetail actionDetail = ActionModel.GetActionDetail(action_id, ActionType.ACTION_TYPE_THRONE_CITY);
        if (actionDetail.m_action_id == ActionDetail.INVALID_ACTION_ID) {
            // Falls back to the reinforcement whose id matches. If none matches, the invalid
            // action from ActionModel is returned.
            ManorTileNeedData ndata = GetManorTileNeedData();

            for (int i = 0, max = ndata.m_station_troop.m_detail_troop_list.Count; i < max; i++) {
                if (ndata.m_station_troop.m_detail_troop_list[i].m_action_id == action_id) {
                    actionDetail = ndata.m_station_troop.m_detail_troop_list[i].m_action;
                    break;
                }
            }
        }
        return actionDetail;
    }

    public static StationTroop GetStationTroop(int type, int al_id) {
        StationTroop stationTroop = new StationTroop();
        stationTroop.Init();

        // The troop is returned even when the data under key 2500600 is not valid; in that case
        // only Init has filled it.
        JSONObject _json = UserData.GetThroneInfoJson();

        _json = _json[2500600.ToString()];

        if (JSONObject.IsValid(_json)) {
            JSONObject assginJson = _json["main_assign"];
            // An absent or empty main_assign leaves no main assignment. The action id is set to
            // INVALID_ACTION_ID, which GetThroneAssignAction then returns.
            if (JSONObject.IsValid(assginJson) && assginJson.keys_count != 0) {
                stationTroop.m_dragon_owner.m_action = ActionModel.ParseActionDetail(assginJson);
                stationTroop.m_dragon_owner.m_owner_uid = (int)stationTroop.m_dragon_owner.m_action.m_source_user_id;
                stationTroop.m_dragon_owner.m_owner_name = stationTroop.m_dragon_owner.m_action.m_source_user_name;
                stationTroop.m_dragon_owner.m_is_self = (stationTroop.m_dragon_owner.m_owner_uid == UserData.GetUserId());
                stationTroop.m_dragon_owner.m_action_id = stationTroop.m_dragon_owner.m_action.m_action_id;
                // The action parameter is cast to ActionParamMarch; any other parameter type
                // throws InvalidCastException.
                ActionParamMarch pm = (ActionParamMarch)stationTroop.m_dragon_owner.m_action.m_param;
                stationTroop.m_dragon_owner.m_troop_list = pm.m_troop_list;
                stationTroop.m_dragon_owner.m_troop_total_num = pm.m_total_num;
                stationTroop.m_has_dragon = pm.m_has_dragon;
                if (stationTroop.m_has_dragon) {
                    stationTroop.m_dragon = pm.m_dragon;
                    stationTroop.m_dragon.m_icon_name = DataUtil.GetIconName(ICON_TYPE.DRAGON_BIG, 0);
                }

                KnightBrief knight;
                knight = new KnightBrief();

                stationTroop.m_leader_knight = knight;
                stationTroop.m_leader_knight_owner = stationTroop.m_dragon_owner.m_owner_name;
                stationTroop.m_leader_knight = pm.m_knight;

                // The knight counts as present only when its level is above 0.
                if (pm.m_knight.m_level > 0) {
                    stationTroop.m_has_knight = true;
                }
                else {
                    stationTroop.m_has_knight = false;
                }
                
            }
            else {
                stationTroop.m_dragon_owner.m_action = new ActionDetail();
                stationTroop.m_dragon_owner.m_action.m_action_id = stationTroop.m_dragon_owner.m_action_id = ActionDetail.INVALID_ACTION_ID;
                stationTroop.m_has_dragon = false;
                stationTroop.m_has_knight = false;
            }
            // True only when the local player's alliance counts as champions and is the al_id
            // passed in.
            stationTroop.m_is_chancellor = (AllianceModel.IsAllianceChampions() && al_id == UserData.GetAllianceId());
            stationTroop.m_troop_total_num = (long)_json["troop_total_num"].l;
            stationTroop.m_troop_total_force = (long)_json["troop_total_force"].l;

            // Type 111 takes the troop cap from CITADEL_TROOP, 20 from THRONE_TROOP, and any other
            // type asks GetBasicFactor for -1.
            switch (type) {
                case 111:
                stationTroop.m_troop_max_num = GameData.GetBasicFactor((int)BASIC_FACTOR.CITADEL_TROOP);
                break;
                case 20:
                stationTroop.m_troop_max_num = GameData.GetBasicFactor((int)BASIC_FACTOR.THRONE_TROOP);
                break;
                default:
                stationTroop.m_troop_max_num = GameData.GetBasicFactor(-1);
                break;
            }

            stationTroop.m_total_troop_list = ParseTroopList(_json["total_troop"]);

            JSONObject detail = _json["reinforce_detail"];
            for (int i = 0; i < detail.list_count; i++) {
                TroopInfo troop = ParseTroopInfo(detail[i]);
                stationTroop.m_detail_troop_list.Add(troop);
            }

            // Reinforcements are ordered by action id, highest first.
            stationTroop.m_detail_troop_list.Sort((x, y) => {
                return y.m_action_id.CompareTo(x.m_action_id);
            });
        }

        return stationTroop;
    }

    public static bool NeedShowManorTroop(MapTileBase mtb) {
        bool ret = false;

        // Shows troops only when the tile's alliance id is positive and equals the player's, so
        // two alliance-less ids of 0 never match.
        if (mtb.m_alliance_id > 0 && mtb.m_alliance_id == UserData.GetAllianceId()) {
            ret = true;
        }

        return ret;
    }

    static List<TroopBrief> ParseTroopList(JSONObject data) {
        List<TroopBrief> list = new List<TroopBrief>();

        List<GameBaseData.Troop> listTroop = GameData.GetTroopList();

        // Position i in the count array is the troop id, and listTroop[i] must be that troop's
        // static entry. Non-positive counts are skipped, so [0,120,0,5] yields troop 1 with 120
        // and troop 3 with 5.
        for (int i = 0; i < data.list_count; i++) {
            int num = (int)data[i].l;

            if (num > 0) {
                TroopBrief troopBf = new TroopBrief();
                troopBf.m_id = i;
                troopBf.m_icon_name = DataUtil.GetIconName(ICON_TYPE.TROOP, troopBf.m_id);
                DocmBaseData.Troop gTroop;
                gTroop = default(DocmBaseData.Troop);
                if (!DocmData.TryGetTroopById(troopBf.m_id, ref gTroop)) {
                    gTroop.name = troopBf.m_id.ToString();
                }
                troopBf.m_name = gTroop.name;

                troopBf.m_tier = listTroop[i].a.a6;
                troopBf.m_ethnicity = listTroop[i].a.a23;
                troopBf.m_category = listTroop[i].a.a5;

                troopBf.m_own = (int)data[i].l;

                list.Add(troopBf);
            }
        }

        return list;
    }

    public static TroopInfo GetTroopInfo(int owner_uid) {
        // Reads the manor troop JSON rather than throne info. The first detail owned by owner_uid
        // wins; otherwise an empty TroopInfo is returned.
        JSONObject _json = UserData.GetManorTroopJson();

        if (JSONObject.IsValid(_json)) {
            JSONObject detail = _json["detail"];
            for (int i = 0; i < detail.list_count; i++) {
                TroopInfo title_info = ParseTroopInfo(detail[i]);
                if (title_info.m_owner_uid == owner_uid) {
                    return title_info;
                }
            }
        }
        return new TroopInfo();
    }

    static TroopInfo ParseTroopInfo(JSONObject detail_json) {
        TroopInfo title = new TroopInfo();
        // Each detail row is a full action record, and its march parameter supplies the troop list
        // and total.
        title.m_action = ActionModel.ParseActionDetail(detail_json);
        ActionParamMarch pm = (ActionParamMarch)title.m_action.m_param;
        title.m_troop_list = pm.m_troop_list;
        title.m_owner_uid = (int)title.m_action.m_source_user_id;
        title.m_owner_name = title.m_action.m_source_user_name;
        title.m_is_self = (title.m_owner_uid == UserData.GetUserId());
        title.m_troop_total_num = pm.m_total_num;
        title.m_action_id = title.m_action.m_action_id;

        return title;
    }

    public static TitleSpace GetTitileSpace(int type) {
        TitleSpace tmpSpace = new TitleSpace();
        // Counts over the list GetTitleList picks for that type: 8 titles of which 3 have an
        // occupier id above 0 give m_sum 8 and m_used 3.
        List<Title> gTitleList = GetTitleList(type);

        tmpSpace.m_sum = gTitleList.Count;

        int used = 0;

        foreach (Title tTitle in gTitleList) {
            if (tTitle.m_occupy_player_id > 0) {
                used = used + 1;
            }
        }
        tmpSpace.m_used = used;

        return tmpSpace;
    }

    

    /*****************驻扎部队分割线********************/


    //阿斯兰帝国的皇帝头上为皇帝、高级枪，低级枪是主宰、圣地攻占者是太阳神，为了预防血脉压制，判断皇帝、主宰、太阳神放在title｜主宰界面里
    public static bool IsKing(int uid, bool force = true) {
        // force defaults to true, so the own-server title list is read even while another server
        // is shown.
        List<Title> titles = GetTitleList((int)ActivityType.ACTIVITY_NONE, force);
        for (int i = 0; i < titles.Count; i++) {
            Title t = titles[i];
            if (t.m_id == 1) {
                if (titles[i].m_occupy_player_id == uid) {
                    return true;
                }
            }
            return false;
        }
        return false;
    }

    public static List<Title> GetKingList(int uid) {
        List<Title> titles = new List<Title>();
        if (m_user_title_dic.ContainsKey(uid))
            titles = m_user_title_dic[uid];

        List<Title> kingTitles = new List<Title>();

        // Collects the player's title id 1 entries from the owner dictionary, in reverse of their
        // order in the cached list.
        for (int i = titles.Count - 1; i >= 0; i--) {
            if (titles[i].m_id == 1) {
                kingTitles.Add(titles[i]);
            }
        }
        return kingTitles;
    }

    public static int SortTitle(Title title) {
        // Ordering weight for a title: 40 for the throne type, 20 for the citadel type, 0 for any
        // other.
        int ret = 0;
        switch (title.m_type) {
            case (int)ActivityType.ACTIVITY_THRONE:
                ret = 40;
                break;
            case (int)ActivityType.ACTIVITY_CITADEL:
                ret = 20;
                break;
        }
        return ret;
    }

    //遣返主宰出征的龙的协议
    public static MdNetParam RequestDismissDragon(long action_id) {
        // Each request names a server command, and the action to act on is sent as key0.
        MdNetParam md = new MdNetParam(Const.s_server_url, "throne_dismiss_knight_dragon", 0, false, false, false, false, false);
        md.AddParam("key0", action_id);
        return md;
    }

    //遣返主宰增援的部队
    public static MdNetParam RequestDismissReinforce(long action_id) {
        MdNetParam md = new MdNetParam(Const.s_server_url, "throne_dismiss_reinforce", 0, false, false, false, false, false);
        md.AddParam("key0", action_id);
        return md;
    }

    //召回所有部队
    public static MdNetParam RequestRecallAll() {
        MdNetParam md = new MdNetParam(Const.s_server_url, "throne_dismiss_all", 0, false, false, false, false, false);
        return md;
    }

    //召回主宰出征的龙的协议
    public static MdNetParam RequestRecallDragon(long action_id) {
        MdNetParam md = new MdNetParam(Const.s_server_url, "throne_recall_knight_dragon", 0, false, false, false, false, false);
        md.AddParam("key0", action_id);
        return md;
    }

    //召回主宰增援的部队
    public static MdNetParam RequestRecallReinforce(long action_id) {
        MdNetParam md = new MdNetParam(Const.s_server_url, "throne_recall_reinforce", 0, false, false, false, false, false);
        md.AddParam("key0", action_id);
        return md;
    }

    //驻扎出征的龙的协议
    public static MdNetParam RequestDragonAssign(MapTileBase mtb) {
        // key0 is the arrival time to the tile from MapModel, and key1 the tile index computed
        // from its coordinate.
        MdNetParam md = new MdNetParam(Const.s_server_url, "dragon_assign", 0, false, false, false, false, false);
        md.AddParam("key0", MapModel.GetTileArriveTime(mtb.m_tile_coord));
        int mTileIndex = CityModel.CoordToId(mtb.m_tile_coord);
        md.AddParam("key1", mTileIndex);

        return md;
    }

    //册封官号
    public static MdNetParam RequestDub(int targer_uid, int title_id) {
        // key0 is the target player id and key1 the title id; RequestDismissDub uses the same
        // layout.
        MdNetParam md = new MdNetParam(Const.s_server_url, "throne_dub_title", 0, false, false, false, false, false);
        md.AddParam("key0", targer_uid);
        md.AddParam("key1", title_id);
        return md;
    }

    //撤销册封
    public static MdNetParam RequestDismissDub(int targer_uid, int title_id) {
        MdNetParam md = new MdNetParam(Const.s_server_url, "throne_dismiss_title", 0, false, false, false, false, false);
        md.AddParam("key0", targer_uid);
        md.AddParam("key1", title_id);
        return md;
    }

    //放弃城堡
    public static MdNetParam ReqeustAbandonManor(int pos, int sid) {
        MdNetParam md = new MdNetParam(Const.s_server_url, "throne_abandon", 0, false, false, false, false, false);
        md.AddParam("key0", pos);
        // op_sid names the server the abandon applies to.
        md.AddParam("op_sid", sid);
        return md;
    }

    public static MdNetParam RequestManorInfo(MapTileBase mtb) {
        return RequestManorInfo(mtb.m_tile_id);
    }
    public static MdNetParam RequestManorInfo(int tile_id) {
        // Asks for the tile's info on the server currently shown on the map. The three-argument
        // overload lets the caller name the server instead.
        MdNetParam md = new MdNetParam(Const.s_server_url, "get_throne_info", 19, false, false, false, false, false);

        md.AddParam("key0", tile_id);
        md.AddParam("key1", MapModel.GetMapSvrId());

        return md;
    }

    public static MdNetParam RequestManorInfo(int pos, int svr_id) {
        MdNetParam md = new MdNetParam(Const.s_server_url, "get_throne_info", 19, false, false, false, false, false);

        md.AddParam("key0", pos);
        md.AddParam("key1", svr_id);

        return md;
    }

    public static MdNetParam RequestSetTax(int tex) {
        MdNetParam md = new MdNetParam(Const.s_server_url, "throne_tax_set", 19, false, false, false, false, false);
        // Adds 1 to turn the zero-based index from GetTaxData back into the server's one-based
        // value, so index 2 is sent as 3.
        tex = tex + 1;
        md.AddParam("key0", tex);
        md.AddParam("op_sid", MapModel.GetMapSvrId());
        return md;
    }
}

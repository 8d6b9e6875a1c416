/*
 * Reads bookmarks from the cached user JSON, where each entry is [sid, pos, type, name, time]. It
 * also builds the add, update and delete requests for the server. The player's own castle is never
 * stored but is synthesised by FakeSelfBookmark. That pseudo-bookmark is put first in the
 * all-types list and is reported as marked by HasMarked. Positions are city ids, converted to
 * coordinates through CityModel.
 */
using System;
using System.Collections.Generic;
using CountryInfo = GameBaseData.CountryInfo;

public class BookmarkModel {

    /// <summary>
    /// A type of 0 means every type. Results are sorted newest first, so times 100, 300 and 200
    /// come out as 300, 200, 100. The own-castle entry is inserted after sorting so that it always
    /// stays at index 0.
    /// </summary>
    public static List<BookmarkBrief> GetBookmarkList(int type) {
        List<BookmarkBrief> list = new List<BookmarkBrief>();

        JSONObject bookmark_json = UserData.GetBookmarkJson();
        if (JSONObject.IsValid (bookmark_json)) {//[[sid, pos, type, name, time],[...]]
            for (int i  = 0, size = bookmark_json.list_count; i < size; ++ i) {
                JSONObject bk = bookmark_json [i];
                int next_type = (int)bk [2].l;
                if (next_type == type || type == 0) {
                    BookmarkBrief bb = new BookmarkBrief();
                    bb.m_id = bk [0].l;
                    bb.m_sid = (int)bk [0].l;//一定要强制转成int型
                    bb.m_pos = (int)bk [1].l;
                    bb.m_coord = CityModel.IdToCoord(bb.m_pos);
                    bb.m_type = next_type;
                    bb.m_name = bk [3].str;
                    bb.m_time = bk [4].l;
                    bb.m_editable = true;
                    bb.m_icon_name = DataUtil.GetIconName(ICON_TYPE.BOOKMARK_FLAG, bb.m_type);
                    list.Add(bb);
                }
            }
        }

        list.Sort(delegate(BookmarkBrief x, BookmarkBrief y) { //按照添加时间排序
            return y.m_time.CompareTo(x.m_time);
        });

        if (type == 0) { //显示所有
            list.Insert(0, FakeSelfBookmark());
        }

        return list;
    }

    /// <summary>
    /// Returns whatever HasMarked filled in. The found or not-found flag is not passed on to the
    /// caller.
    /// </summary>
    public static BookmarkBrief GetBookmark(int sid, int pos) {
        BookmarkBrief bb = new BookmarkBrief();
        HasMarked(sid, pos, out bb);
        return bb;
    }

    // the index of the bookmark (sid, pos) among those selected, the two lists read as pairs; -1 when not selected
    public static int GetSelectIndex(List<int> select_sid_list, List<int> select_pos_list, int sid, int pos) {
        // Stops at the shorter of the two lists, so an entry without a partner in the other list
        // is never matched.
        for (int i = 0; i < select_sid_list.Count && i < select_pos_list.Count; i++) {
            if (select_sid_list[i] == sid && select_pos_list[i] == pos) {
                return i;
            }
        }
        return -1;
    }

    public static bool HasMarked(int sid, int pos, out BookmarkBrief bb) {
        // The own castle is matched before the JSON is read, so it is reported as marked even
        // though the server list does not contain it.
        if (pos == CityModel.GetCurrId()) { //在本地服中收藏自己的城堡
            if (sid == PlayerModel.GetSelfPlayerDetail().m_svr_id) {
                bb = FakeSelfBookmark();
                return true;
            }
        }
        JSONObject bk_json = UserData.GetBookmarkJson();
        bb = new BookmarkBrief();
        if (JSONObject.IsValid (bk_json)) {//[[sid, pos, type, name, time],[...]]
            for (int i = 0, size = bk_json.list_count; i < size; ++ i) {
                JSONObject bk = bk_json [i];
                bb.m_pos = (int)bk [1].l;
                bb.m_sid = (int)bk [0].l;
                // Both fields must match, because the same position can be bookmarked on different
                // servers.
                if (bb.m_pos == pos && bb.m_sid == sid) {
                    bb.m_id = bk [0].l;
                    bb.m_coord = CityModel.IdToCoord(bb.m_pos);
                    bb.m_type = (int)bk [2].l;
                    bb.m_name = bk [3].str;
                    bb.m_editable = true;
                    bb.m_icon_name = DataUtil.GetIconName(ICON_TYPE.BOOKMARK_FLAG, bb.m_type);
                    return true;
                }
            }
        }
        return false;
    }

    private static BookmarkBrief FakeSelfBookmark() {
        // The id of -1 and the non-editable flag keep this entry apart from real bookmarks. Type
        // 101 also selects its flag icon.
        return new BookmarkBrief() {
            m_id = -1,
            m_sid = PlayerModel.GetSelfPlayerDetail().m_svr_id,
            m_pos = CityModel.GetCurrId(),
            m_coord = CityModel.GetCurrCoord(),
            m_type = 101,
            m_name = UserData.GetUserName(),
            m_editable = false,
            m_icon_name = DataUtil.GetIconName(ICON_TYPE.BOOKMARK_FLAG, 101)
        };
    }

    /// <summary>
    /// Uses the same parameter layout as RequestAdd and differs only in the action name. Both only
    /// build the request and do not send it.
    /// </summary>
    public static MdNetParam RequestChange(int pos, int type, string name, int sid) {
        MdNetParam n = new MdNetParam(Const.s_server_url, "bookmark_updt", 13);
        n.AddParam("key0", pos);
        n.AddParam("key1", name);
        n.AddParam("key2", type);
        n.AddParam("key3", sid);
        return n;
    }

    public static MdNetParam RequestAdd(int pos, int type, string name, int sid) {
        MdNetParam n = new MdNetParam(Const.s_server_url, "bookmark_add", 13);
        n.AddParam("key0", pos);
        n.AddParam("key1", name);
        n.AddParam("key2", type);
        n.AddParam("key3", sid);
        return n;
    }

    /// <summary>
        /// 删除书签
        /// </summary>
        public static MdNetParam RequestDelete (List<int> pos_list, List<int> sid_list) {
        // The position and server lists are sent as two parallel comma-separated strings, so both
        // lists must be in the same order.
        MdNetParam n = new MdNetParam(Const.s_server_url, "bookmark_del", 13);
        string pos = string.Empty;
        foreach (var p in pos_list) {
            pos = pos + "," + p;
        }
        if (!string.IsNullOrEmpty(pos)) {
            // Strips the leading comma: positions [12, 34] build ",12,34", which becomes "12,34".
            // An empty list sends an empty string.
            pos = pos.Substring(1);
        }
        n.AddParam("key0", pos);

        string sid = string.Empty;
        foreach (var s in sid_list) {
            sid = sid + "," + s;
        }
        if (!string.IsNullOrEmpty(sid)) {
            sid = sid.Substring(1);
        }
        n.AddParam("key1", sid);
        return n;
    }
}

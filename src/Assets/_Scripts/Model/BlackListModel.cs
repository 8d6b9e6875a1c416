/*
 * Keeps an in-memory set of blocked uids built from the cached black list JSON, answers membership
 * checks from it, and builds the add and remove requests. The set changes only through
 * UpdateBlackHashSet, so IsInBlackList returns stale results until that method runs again after
 * the cached list changes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BlackListModel{


    private static HashSet<int> s_black_list_set = new HashSet<int>();

	public static void Init () {
        UpdateBlackHashSet();
	}
        
    public static bool IsInBlackList (int uid) {
        return s_black_list_set.Contains(uid);
    }

    /// <summary>
    /// Clears the set first, so uids removed from the JSON also disappear. Entries that are invalid
    /// or have a uid of 0 or less are skipped.
    /// </summary>
    public static void UpdateBlackHashSet () {
        s_black_list_set.Clear();
        JSONObject black_list = UserData.GetBlackListJson();
        JSONObject next = null;
        int next_id = 0;
        if (JSONObject.IsValid(black_list)) {
            for (int i = 0; i < black_list.list_count; ++i) {
                next = black_list [i];
                if (JSONObject.IsValid(next)) {
                    next_id = (int)next [0].l;
                    if (next_id > 0) {
                        s_black_list_set.Add(next_id);
                    }
                }
            }
        }  
    }

    public static List<BlackListBrief> GetBlackListBriefList () {
        List<BlackListBrief> list = new List<BlackListBrief>();

        JSONObject black_list = UserData.GetBlackListJson();
        if (JSONObject.IsValid(black_list)) {
            for (int i = 0; i < black_list.list_count; ++i) {
                BlackListBrief next = ParseBlackListBrief(black_list [i]);
                if (next.m_uid > 0) {
                    list.Add(next);
                }
            }
        }     
        return list;
    }

    /// <summary>
    /// An entry is read as [uid, add time, player name, icon id]. An invalid entry yields a default
    /// brief with uid 0, which GetBlackListBriefList then drops.
    /// </summary>
    private static BlackListBrief ParseBlackListBrief (JSONObject json) {
        BlackListBrief block_list_brief = new BlackListBrief();
        if (JSONObject.IsValid(json)) {
            block_list_brief.m_uid = (int)json [0].l;
            block_list_brief.m_add_time = (long)json [1].l;
            block_list_brief.m_player_name = json [2].str;
            block_list_brief.m_player_icon_name = DataUtil.GetIconName(ICON_TYPE.PLAYER, (int)json [3].l);
        }
        return block_list_brief;
    }

    /// <summary>
    /// Only builds the request parameters and does not send them. A null or empty name is sent as
    /// an empty string.
    /// </summary>
    public static MdNetParam RequestInsertBlackList (long uid, string player_name, int player_icon_id) {
        MdNetParam n = new MdNetParam(Const.s_server_url, "blackuser_add", 0);
        n.AddParam("key0", uid);
        n.AddParam("key1", !string.IsNullOrEmpty(player_name)?player_name:string.Empty);
        n.AddParam("key2", player_icon_id);
        return n;
    }

    public static MdNetParam RequestRemoveBlackList (long uid) {
        MdNetParam n = new MdNetParam(Const.s_server_url, "blackuser_del", 0);
        n.AddParam("key0", uid);
        return n;
    }
        
}

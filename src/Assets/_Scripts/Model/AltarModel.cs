/*
 * Builds read-only views of the altar execution feature from cached user JSON and static game
 * tables. GetAltarDetail joins the active kill-buff record from UserData with the buff table of
 * building 42 to produce one AltarDetail. IsExecuteActive is derived from that detail. The two
 * history lists read the "kill" and "killed" arrays of one shared history record, and each array
 * has its own parser. Every method rebuilds its result on each call and holds no state between
 * calls.
 */
using UnityEngine;
using System.Collections.Generic;
using CountryInfo = GameBaseData.CountryInfo;

public class AltarModel {

    /// <summary>
    /// Returns an empty AltarDetail when the buff record is invalid, so callers get zero times and
    /// no buff list. Otherwise, the buff list is built from the table first and the server bonuses
    /// are layered on top of it.
    /// </summary>
    public static AltarDetail GetAltarDetail () {
        AltarDetail altar_detail = new AltarDetail();

        JSONObject ab = UserData.GetAltarKillBuffJson();
        if (JSONObject.IsValid(ab)) {
            altar_detail.m_start_time = (int)ab ["begintime"].l;

            altar_detail.m_end_time = (int)ab ["endtime"].l;

			// Duration in the same units as the two timestamps. For example, a begin time of 1000
			// and an end time of 4600 give 3600.
			altar_detail.m_cost_time = altar_detail.m_end_time - altar_detail.m_start_time;

            altar_detail.m_dragon_level_coefficient = GameData.GetBasicFactor(140) / 100f;


            // Dragon fields are only set when both keys are present, so a record that has only one
            // of them leaves both at their defaults.
            if (ab.HasField("dragon_lv") && ab.HasField("dragon_name")) {

                altar_detail.m_dragon_level = (int)ab ["dragon_lv"].l;
                altar_detail.m_dragon_name = ab ["dragon_name"].str;
            } 


            GameBaseData.Building building = default(GameBaseData.Building);
            if (GameData.TryGetBuildingById(42, ref building)) {
                // The table is indexed from zero, so max level 5 reads index 4. A max level of 0
                // would give -1, which is clamped to index 0.
                int rank = BuildingModel.GetMaxLevel(42) - 1;
                if (rank < 0) {
                    rank = 0;
                }
                GameBaseData.BuffDict buff_dict = building.b.b3[rank];  // [buff等级],(buff_id,buff_info)
                altar_detail.buff_brief_list = new List<AltarBuffBrief>();
                foreach(var kv in buff_dict.dict) {
                    AltarBuffBrief ab_brief = ParseAltarBuffBrief(kv.Value);
                    altar_detail.buff_brief_list.Add(ab_brief);
                }

                JSONObject ab_detail = ab ["detail"];
                // Each detail entry is [buff_id, raw_bonus]. The raw bonus is divided by 100, so
                // 1500 becomes 15. The inner loop has no break, so every brief with that id is
                // updated.
                for (int i = 0; i < ab_detail.list_count; ++i) {
                    int buff_id = (int)ab_detail [i][0].l;
                    for (int j = 0; j < altar_detail.buff_brief_list.Count; ++j) {
                        AltarBuffBrief next = altar_detail.buff_brief_list [j];
                        if (next.m_id == buff_id) {
                            next.m_bonus = (int)ab_detail [i][1].l / 100f;
                            // The updated copy is written back into slot j by removing and
                            // reinserting it at the same index, which keeps the list's order and
                            // count unchanged.
                            altar_detail.buff_brief_list.RemoveAt(j);
                            altar_detail.buff_brief_list.Insert(j, next);
                        }
                    }
                }
            }
        }

        return altar_detail;
    }

    /// <summary>
    /// Rebuilds the whole detail on every call. This returns true only while the end time lies
    /// after the current game time: an end of 1000 with a current time of 900 leaves 100 seconds,
    /// so it returns true. With no valid record the end time is 0, so the result depends on the
    /// game time being positive.
    /// </summary>
    public static bool IsExecuteActive () {
        AltarDetail ad = GetAltarDetail();
        long second = ad.m_end_time - TimerManager.GameTime();
        if (second > 0) {
            return true;
        }
        return false;
    }
        
    /// <summary>
    /// Reads positions 0, 1 and 3 of the buff entry (id, bonus and bound type). Position 2 is not
    /// used.
    /// </summary>
    private static AltarBuffBrief ParseAltarBuffBrief (GameBaseData.Buff buff_json) {
        AltarBuffBrief ab_brief = new AltarBuffBrief();
        ab_brief.m_id = buff_json.list[0];
        ab_brief.m_bonus = buff_json.list[1];
        ab_brief.m_bound_type = buff_json.list[3];
        // Only bound type 1 is scaled, so a raw 250 becomes 2.5. Every other type keeps its raw
        // table value.
        if (ab_brief.m_bound_type == 1) {
            ab_brief.m_bonus = ab_brief.m_bonus / 100f;
        }
        ab_brief.m_icon_name = DataUtil.GetIconName(ICON_TYPE.BUFF_INFO, ab_brief.m_id);
        ab_brief.m_name = BuffInfoModel.GetBuffName(ab_brief.m_id);
        return ab_brief;
    }

    /// <summary>
    /// Returns an empty list when the history record or its "kill" array is missing. Entries keep
    /// their server order.
    /// </summary>
    public static List<AltarExecuteHistory> GetAltarExecuteHistoryList () {
        List<AltarExecuteHistory> list = new List<AltarExecuteHistory>();
        JSONObject ab = UserData.GetAltarKillHistoryJson();
        if (JSONObject.IsValid(ab)) {
            JSONObject kill_list = ab ["kill"];
            if (JSONObject.IsValid(kill_list)) {
                for (int i = 0; i < kill_list.list_count; ++i) {
                    AltarExecuteHistory ae_h = ParseAltarExecuteHistory(kill_list [i]);
                    list.Add(ae_h);
                }
            }
        }
        return list;
    }

    public static List<AltarExecuteHistory> GetAltarBeExecuteHistoryList () {
        List<AltarExecuteHistory> list = new List<AltarExecuteHistory>();
        JSONObject ab = UserData.GetAltarKillHistoryJson();
        if (JSONObject.IsValid(ab)) {
            JSONObject killed_list = ab ["killed"];
            if (JSONObject.IsValid(killed_list)) {
                for (int i = 0; i < killed_list.list_count; ++i) {
                    AltarExecuteHistory ae_h = ParseAltarBeExecuteHistory(killed_list [i]);
                    list.Add(ae_h);
                }
            }
        }
        return list;
    }

    /// <summary>
    /// The "owner" array is read as [uid, alliance nickname, player name, optional kingdom id].
    /// "bekilled_dragon" is read as [dragon id, name, level], and the dragon id picks both the big
    /// and the small icon.
    /// </summary>
    public static AltarExecuteHistory ParseAltarExecuteHistory (JSONObject kill_json) {
        AltarExecuteHistory ae_h = new AltarExecuteHistory();
		JSONObject owner = kill_json ["owner"];
		ae_h.m_uid = owner[0].l;
		ae_h.m_alliance_nickname = owner[1].str;
		ae_h.m_player_name = owner[2].str;
        // When the owner array has only three entries, the player's own kingdom id is used in
        // place of the missing one.
        if (owner.list_count > 3) {
            ae_h.m_kid = owner[3].n1;
        } else {
            ae_h.m_kid = PlayerModel.GetSelfPlayerDetail().m_kindom_id;
        }

        JSONObject bekilled_dragon = kill_json ["bekilled_dragon"];
        ae_h.m_dragon_icon_name = DataUtil.GetIconName(ICON_TYPE.DRAGON_BIG, (int)bekilled_dragon[0].l);
        ae_h.m_dragon_small_icon_name = DataUtil.GetIconName(ICON_TYPE.DRAGON_SMALL, (int)bekilled_dragon[0].l);
        ae_h.m_dragon_name = bekilled_dragon[1].str;
        ae_h.m_dragon_level = (int)bekilled_dragon[2].l;

        ae_h.m_execute_time = (int)kill_json ["kill_time"].l;

        return ae_h;
    }

    /// <summary>
    /// Mirrors ParseAltarExecuteHistory but reads the "killer" array, so the uid, names and kingdom
    /// describe the player who executed our dragon.
    /// </summary>
    public static AltarExecuteHistory ParseAltarBeExecuteHistory (JSONObject kill_json) {
        AltarExecuteHistory aeb_h = new AltarExecuteHistory();
        JSONObject killer = kill_json ["killer"];
        aeb_h.m_uid = killer[0].l;
		aeb_h.m_alliance_nickname = killer[1].str;
		aeb_h.m_player_name = killer[2].str;

        if (killer.list_count > 3) {
            aeb_h.m_kid = killer[3].n1;
        } else {
            aeb_h.m_kid = PlayerModel.GetSelfPlayerDetail().m_kindom_id;
        }

        JSONObject bekilled_dragon = kill_json ["bekilled_dragon"];
        aeb_h.m_dragon_icon_name = DataUtil.GetIconName(ICON_TYPE.DRAGON_BIG, (int)bekilled_dragon[0].l);
        aeb_h.m_dragon_small_icon_name = DataUtil.GetIconName(ICON_TYPE.DRAGON_SMALL, (int)bekilled_dragon[0].l);
        aeb_h.m_dragon_name = bekilled_dragon[1].str;
        aeb_h.m_dragon_level = (int)bekilled_dragon[2].l;


        aeb_h.m_execute_time = (int)kill_json ["kill_time"].l;

        return aeb_h;
    }
}

/*
 * Derives VIP data from the VIP config, whose brief list has one entry per level: a[0] is the
 * point threshold, a[1] the stage and a[2] the unlock item. GetVipBriefList builds a view of each
 * level. The other helpers scan the same list and return fallback values when the config is
 * unavailable.
 */
using UnityEngine;
using System.Collections.Generic;

public class VipModel
{
	//状态判定时间
	public static bool IsSelfVipActive()
	{
		return IsVipActive(PlayerModel.GetSelfPlayerDetail());
	}

	public static bool IsVipActive(PlayerDetail pd)
	{
		// The comparison is strict, so a VIP whose end time equals the current game time is
		// already inactive.
		return pd.m_vip_end_time > TimerManager.GameTime();
	}

	public static List<VipBrief> GetVipBriefList()
	{
		List<VipBrief> returnMap = new List<VipBrief>();
		GameBaseData.Vip oVip = new GameBaseData.Vip();
		if (!GameData.TryGetVip(ref oVip)) {
			// Returns null, not an empty list, when the VIP config is unavailable.
			return null;
		}

		int iSelfLevel = PlayerModel.GetSelfPlayerDetail().m_vip_level;
		List<int> lastIds = new List<int>();
		for (int i = 0, imax = oVip.brief.Count; i < imax; i++) {
			GameBaseData.Vip.VipDetail md = oVip.brief[i];
			VipBrief detail = new VipBrief();
			detail.m_level = i + 1;
			// Each level's needed points are the next level's threshold, and the top level reuses
			// its own: thresholds 0, 100 and 300 give 100, 300 and 300.
			if (detail.m_level == imax) {
				detail.m_need_point = md.a[0];
			} else {
				detail.m_need_point = oVip.brief[i + 1].a[0];
			}
			List<BuffReward> rewardList = new List<BuffReward>();
			for (int j = 0; j < md.b.Count; j++) {
				GameBaseData.BuffDict buffDict = md.b[j];
				rewardList.AddRange(DataUtil.ParseBuffRewardList(buffDict));
			}
			List<BuffReward> topRewardList = new List<BuffReward>();
			List<int> newIds = new List<int>();
			// Buff ids that the previous level lacks move to topRewardList, are shown first and
			// are counted in m_top_buff_num. Level 1 has none, and the backward walk reverses
			// their order.
			for (int j = rewardList.Count - 1;j >= 0;j --){
				newIds.Add(rewardList[j].m_id);
				if (i > 0) {
					if (!lastIds.Contains(rewardList[j].m_id)) {
						topRewardList.Add (rewardList[j]);
						rewardList.RemoveAt(j);
					}
				}
			}
			lastIds = newIds;

			detail.m_vip_bonus = topRewardList;
			detail.m_top_buff_num = topRewardList.Count;
			detail.m_vip_bonus.AddRange (rewardList);
			// Status is 0 above the player's level, 1 at it and 2 below it.
			if (iSelfLevel < detail.m_level) {
				detail.m_status = 0;
			} else if (iSelfLevel == detail.m_level) {
				detail.m_status = 1;
			} else {
				detail.m_status = 2;
			}
			detail.m_stage = md.a[1];
			detail.m_unlock_item = md.a[2];
			returnMap.Add ( detail );
		}	
		return returnMap;
	}

	public static int VipPointToLevel(int point){
		int level = 0;
		GameBaseData.Vip oVip = new GameBaseData.Vip();
		if (!GameData.TryGetVip(ref oVip)) {
			return 0;
		}
		for (int i = 0, imax = oVip.brief.Count; i < imax; i++) {
			// Counts thresholds until one exceeds the points: thresholds 0, 100 and 300 with 150
			// points give level 2.
			if (point < oVip.brief [i].a [0]) {
				break;
			}
			level += 1;
		}
		return level;
	}

	public static VipBrief GetVipBrief(int level)
	{
		return GetVipBriefList()[level-1];
	}

	public static int GetVipMaxLevel()
	{
		GameBaseData.Vip oVip = new GameBaseData.Vip();
		if (!GameData.TryGetVip(ref oVip)) {
			return 0;
		}
		return oVip.brief.Count;
	}

    public static int GetVipMaxStage()
    {
        GameBaseData.Vip oVip = new GameBaseData.Vip();
        if (!GameData.TryGetVip(ref oVip))
        {
            return 1;
        }
        return oVip.brief[oVip.brief.Count - 1].a[1];
    }

    public static int GetStageMaxLevel(int stage)
	{
		GameBaseData.Vip oVip = new GameBaseData.Vip();
		if (!GameData.TryGetVip(ref oVip)) {
			return 1;
		}
		// Scanning from the top returns the stage's highest level; an unknown stage gives 1.
		for (int i = oVip.brief.Count - 1; i >= 0; i--) {
			if (oVip.brief [i].a [1] == stage) {
				return i + 1;
			}
		}
        return 1;
	}

	public static int GetStageMaxPoint(int stage)
	{
		GameBaseData.Vip oVip = new GameBaseData.Vip();
		if (!GameData.TryGetVip(ref oVip)) {
			return 0;
		}
		for (int i = oVip.brief.Count - 1; i >= 0; i--) {
			GameBaseData.Vip.VipDetail detail = oVip.brief [i];
			if (detail.a [1] == stage) {
				return detail.a[0];
			}
		}
        return 0;
	}

	public static int GetStageMinLevel(int stage)
	{
		int level = 1;
		// Builds the full brief list to find the stage's first level, and keeps 1 when nothing
		// matches or the list is null.
		List<VipBrief> list = GetVipBriefList ();
		if (list != null) {
			for (int i = 0, imax = list.Count; i < imax; i++) {
				VipBrief brief = list [i];
				if (brief.m_stage == stage) {
					level = list [i].m_level;
					break;
				}
			}
		}
		return level;
	}

	public static VipGain GetVipGain(){
		VipGain returnMap;
		returnMap = new VipGain ();
		JSONObject jSelfVipInfo = UserData.GetDailyLoginJson();
		// The fields stay at their defaults when the daily login JSON is invalid.
		if (JSONObject.IsValid(jSelfVipInfo)) {
			returnMap.m_login_days = (int)jSelfVipInfo ["con_login_days"].l;
			returnMap.m_today_point = (int)jSelfVipInfo ["today_vip_point"].l;
			returnMap.m_tomorrow_point = (int)jSelfVipInfo ["tomorrow_vip_point"].l;
			returnMap.m_total_point = PlayerModel.GetSelfPlayerDetail().m_vip_point;
		}
		return returnMap;
	}

    public static MdNetParam UnlockVipStage(int item_id, int gem_cost)
    {
        MdNetParam netParam = new MdNetParam(Const.s_server_url, "unlock_vip_stage");
        netParam.AddParam("key0", item_id);
        netParam.AddParam("key1", gem_cost);

        return netParam;
    }
}

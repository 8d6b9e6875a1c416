/*
 * Keeps a static first-in, first-out queue of reward briefs. Producers fill it with
 * AddRewardShowBrief, and RewardShowHelper drains it from the front. Init attaches that helper to
 * the manager object and empties the queue. The other methods build briefs, or a summary Matter,
 * from reward-show JSON held in UserData or passed in.
 */
using UnityEngine;
using System.Collections.Generic;

public class RewardShowModel
{
	private static List<RewardShowBrief> m_reward_show_brief_list = new List<RewardShowBrief>();

	public static void Init()
	{
		GameObject manager_obj = Manager.GetManagerObj();
		manager_obj.AddComponent<RewardShowHelper>();
		m_reward_show_brief_list.Clear();
	}

	public static bool HasRewardShowBrief()
	{
		return m_reward_show_brief_list.Count > 0;
	}

	/// <summary>
	/// Indexing an empty list throws, so callers check HasRewardShowBrief first, as
	/// RewardShowHelper does.
	/// </summary>
	public static RewardShowBrief TopRewardShowBrief()
	{
		return m_reward_show_brief_list[0];
	}

	public static void PopRewardShowBrief()
	{
		m_reward_show_brief_list.RemoveAt(0);
	}

	public static void AddRewardShowBrief(RewardShowBrief rsb)
	{
		m_reward_show_brief_list.Add(rsb);	
	}

	/// <summary>
	/// The loop has no break, so when several entries share the type the last one wins. With no
	/// match the brief keeps its Init values, and m_is_valid is set only on a match.
	/// </summary>
	public static RewardShowBrief GetRewardShowBriefByType(int type)
	{
		JSONObject reward_list_json = UserData.GetRewardShowNewJson();

		RewardShowBrief reward_brief = new RewardShowBrief();
		reward_brief.Init();
		if(JSONObject.IsValid(reward_list_json))
		{
			for(int i = 0, count = reward_list_json.list_count;i < count;i++)
			{
				JSONObject one_reward = reward_list_json[i];
				if(one_reward["type"].n1 == type)
				{
					// save brief info
					reward_brief.m_is_valid = true;
					reward_brief.m_show_type = (int)one_reward["type"].n;
					reward_brief.m_reward_list = DataUtil.ParseRewardList(one_reward["reward"]);
				}
			}
		}

		return reward_brief;
	}

	public static RewardShowBrief ParseRewardShowBrief(JSONObject reward_show)
	{
		RewardShowBrief brief = new RewardShowBrief();
		brief.m_show_type = (int)reward_show["type"].n;
		brief.m_get_type = (int)reward_show["get_type"].n;
		brief.m_reward_list = new List<Reward>();
		
		for(int i=0; i<reward_show["reward"].list_count; ++i)
		{
			Reward one_reward = DataUtil.ParseReward(reward_show["reward"][i]);
			// Equipment levels come from info.equip at the same index as the reward, so the two
			// arrays are read in parallel.
			if(one_reward.m_type == (int)Reward.TYPE.EQUIPMENT && reward_show["info"].HasField("equip"))
			{
				one_reward.m_level = reward_show["info"]["equip"][i].n1;
			}
			brief.m_reward_list.Add(one_reward);
		}

		return brief;
	}

	public static RewardShowBrief GetOpenChestRewardBrief(int chest_id)
	{
		JSONObject reward_list_json = UserData.GetRewardShowNewJson();
		RewardShowBrief brief = new RewardShowBrief();
		// Stops at the first entry that is either a featured chest or carries the given chest id,
		// then narrows reward_list_json to that entry. The featured test runs first, so such an
		// entry is taken before its info.chest is read.
		for (int i = 0; i < reward_list_json.list_count; ++i)
		{
			if (reward_list_json[i]["type"].n1 == (int)(RewardShowBrief.REWARD_SHOW_TYPE.CHEST_FEATURED))
			{
				reward_list_json = reward_list_json[i];
				break;
			}
			if (chest_id == reward_list_json[i]["info"]["chest"]["id"].n1)
			{
				reward_list_json = reward_list_json[i];
				break;
			}
		}
		brief.m_show_type = reward_list_json["type"].n1;
		brief.m_get_type = reward_list_json["get_type"].n1;
		if(brief.m_get_type == (int)(RewardShowBrief.GET_TYPE.CHEST))
		{
			// Featured chests are looked up by the lord_image id and always count as one chest.
			if (brief.m_show_type == (int)(RewardShowBrief.REWARD_SHOW_TYPE.CHEST_FEATURED))
			{
				brief.m_chest = ItemModel.GetChestById(reward_list_json["info"]["lord_image"]["id"].n1);
				brief.m_chest_num = 1;
			}
			else
			{
				brief.m_chest = ItemModel.GetChestById(reward_list_json["info"]["chest"]["id"].n1);
				brief.m_chest_num = reward_list_json["info"]["chest"]["num"].n1;
			}
			brief.m_reward_list = new List<Reward>();
			for(int i = 0; i < reward_list_json["reward"].list_count; ++i)
			{
				brief.m_reward_list.Add(DataUtil.ParseReward(reward_list_json["reward"][i]));
			}
		}
		return brief;
	}

	/// <summary>
	/// Looks up the matter by the first reward's type and id, then sets its count to the sum over
	/// all rewards; e.g. nums 3 and 5 give 8. An empty list returns a fresh Matter with id -1.
	/// </summary>
	public static Matter GetMatterByRewardShowBrief(RewardShowBrief show_brief)
	{
		Matter rlt_matter = new Matter();
		rlt_matter.m_id = -1;
		if (show_brief.m_reward_list.Count > 0)
		{
			Reward first_reward = show_brief.m_reward_list[0];
			int matter_type = GetMatterTypeByReward(first_reward);
			rlt_matter = MatterModel.GetMatterById(matter_type, (int)first_reward.m_id);
			int total = 0;
			foreach(Reward r in show_brief.m_reward_list)
			{
				total += r.m_num;
			}
			rlt_matter.m_num = total;
		}
		return rlt_matter;
	}

	private static int GetMatterTypeByReward(Reward reward)
	{
		// Reward types outside the listed cases map to -1.
		int ret = -1;
		switch (reward.m_type)
		{
		case 24:
			ret = 3;
			break;
		case 25:
			ret = 0;
			break;
		case 32:
			ret = 1;
			break;
		case 33:
			ret = 2;
			break;
		case 35:
			ret = 4;
			break;
		}
		return ret;
	}
}

/*
 * Builds lottery view data for the client from the daily lottery JSON cached in UserData, and
 * builds the request objects for the lottery server actions. Each public getter re-reads that JSON
 * on every call, so its result is a fresh snapshot rather than shared state. The JSON is split
 * into three optional sections, "common_info", "normal_info" and "campain_info", and each fills
 * only its own fields. Owned spin items are compared with thresholds taken from GameData basic
 * factors to mark each spin mode as LACK or ENOUGH.
 */
using MiniJSON;
using System.Collections.Generic;
using UnityEngine;

public class LotteryModel
{
	#region PUBLIC

	/// <summary>
	/// Returns a new LotteryInfo on every call. Each missing section leaves its fields at their
	/// defaults, so callers cannot tell an absent section from zero values.
	/// </summary>
	public static LotteryInfo GetLotteryInfo()
	{
		LotteryInfo lotteryInfo = new LotteryInfo();
		JSONObject lotteryJson = UserData.GetDailyLotteryJson();

		// m_need_show is false only when the JSON is null or invalid. A valid object with none of
		// the three sections still reports true.
		if (lotteryJson != null && JSONObject.IsValid(lotteryJson))
		{
			lotteryInfo.m_need_show = true;

			if (lotteryJson.HasField("common_info"))
			{
				JSONObject commonInfo = lotteryJson["common_info"];
				lotteryInfo.m_type = (int)commonInfo["lottery_type"].l;
				lotteryInfo.m_show_list = DataUtil.ParseRewardList(commonInfo["show_list"]);
				lotteryInfo.m_result_list = DataUtil.ParseRewardList(commonInfo["result_list"]);
				lotteryInfo.m_result = (int)commonInfo["result_idx"].l;
			}
			// The spin item count is read once here and compared against every threshold below.
			int itemCount = ItemModel.GetItemOwn((int)ItemType.EVENT_LOTTERY_SPIN);
			if (lotteryJson.HasField("normal_info"))
			{

				JSONObject normalInfo = lotteryJson["normal_info"];

				lotteryInfo.m_big_list = ParseBigItemList(normalInfo["big_reward"]);
				lotteryInfo.m_chest_show_list = DataUtil.ParseRewardList(normalInfo["chest_show_list"]);
				lotteryInfo.m_chest_result = (int)normalInfo["chest_result_idx"].l;
				lotteryInfo.m_chest_big_list = ParseChestBigFLag(normalInfo["chest_big_prize"]);

				// The test is strict less-than, so owning exactly the required count gives ENOUGH.
				// For example, owning 5 with a requirement of 6 gives LACK, and owning 6 gives
				// ENOUGH.
				lotteryInfo.m_normal_is_enough = itemCount < GetNormalRequireCount() ? REQUIRE_STATUS.LACK : REQUIRE_STATUS.ENOUGH;
			}

			if (lotteryJson.HasField("campain_info"))
			{
				// The count is reset before ParseLotteryEventGoals increments it through ref.
				// Otherwise a value left in the field would be added to.
				lotteryInfo.m_prize_count = 0;
				JSONObject eventInfo = lotteryJson["campain_info"];
				lotteryInfo.m_start_time = eventInfo["start_time"].l;
				lotteryInfo.m_end_time = eventInfo["end_time"].l;
				lotteryInfo.m_user_score = (int)eventInfo["lucky_point"].l;
				// Goal statuses are judged against the raw lucky points, before the cap below is
				// applied.
				lotteryInfo.m_goal_list = ParseLotteryEventGoals(eventInfo["lucky_point_goal"], eventInfo["claimed_goal"], lotteryInfo.m_user_score, ref lotteryInfo.m_prize_count);
				if (lotteryInfo.m_goal_list.Count == 0)
				{
					lotteryInfo.m_max_score = 0;
				}
				else
				{
					// The last goal's point value becomes the cap. An empty goal list gives a cap
					// of 0.
					lotteryInfo.m_max_score = lotteryInfo.m_goal_list[lotteryInfo.m_goal_list.Count - 1].m_score;
				}


				// For example, 1200 lucky points against a last goal of 1000 are stored as 1000.
				// With no goals, any positive score is clamped to 0.
				if (lotteryInfo.m_user_score > lotteryInfo.m_max_score)
				{
					lotteryInfo.m_user_score = lotteryInfo.m_max_score;
				}

				// A single campaign spin uses the same threshold as a normal spin. A crazy spin
				// needs ten times that count.
				lotteryInfo.m_activity_is_once_enough = itemCount < GetOnceRequireCount() ? REQUIRE_STATUS.LACK : REQUIRE_STATUS.ENOUGH;
				lotteryInfo.m_activity_is_crazy_enough = itemCount < GetCrazyRequireCount() ? REQUIRE_STATUS.LACK : REQUIRE_STATUS.ENOUGH;

			}

		}
		else
		{
			lotteryInfo.m_need_show = false;
		}

		return lotteryInfo;
	}

	/// <summary>
	/// Reads only the type, the end time and the count of reached but unclaimed goals. Type 1
	/// zeroes the count and end time and skips the campaign section entirely.
	/// </summary>
	public static LotteryInfo GetMainIconInfo()
	{
		LotteryInfo lotteryInfo = new LotteryInfo();
		JSONObject lotteryJson = UserData.GetDailyLotteryJson();

		if (lotteryJson != null && JSONObject.IsValid(lotteryJson))
		{
			if (lotteryJson.HasField("common_info"))
			{
				JSONObject commonInfo = lotteryJson["common_info"];
				lotteryInfo.m_type = (int)commonInfo["lottery_type"].l;
			}

			if (lotteryInfo.m_type == 1)
			{
				lotteryInfo.m_prize_count = 0;
				lotteryInfo.m_end_time = 0;
			}
			else if (lotteryJson.HasField("campain_info"))
			{
				JSONObject eventInfo = lotteryJson["campain_info"];
				lotteryInfo.m_end_time = eventInfo["end_time"].l;
				// The goal list this returns is thrown away. Only the count written through ref is
				// kept.
				ParseLotteryEventGoals(eventInfo["lucky_point_goal"], eventInfo["claimed_goal"], lotteryInfo.m_user_score, ref lotteryInfo.m_prize_count);


			}

		}

		return lotteryInfo;
	}

	/// <summary>
	/// Returns an empty list, never null, when the JSON or its "normal_info" section is missing.
	/// </summary>
	public static List<LotteryNormalBigItem> GetBigItemList()
	{
		List<LotteryNormalBigItem> bigList = new List<LotteryNormalBigItem>();
		JSONObject lotteryJson = UserData.GetDailyLotteryJson();
		if (lotteryJson != null && JSONObject.IsValid(lotteryJson) && lotteryJson.HasField("normal_info"))
		{
			JSONObject normalInfo = lotteryJson["normal_info"];
			bigList = ParseBigItemList(normalInfo["big_reward"]);
		}

		return bigList;
	}

	/// <summary>
	/// Returns the uncapped lucky_point value, unlike GetLotteryInfo, which clamps it to the last
	/// goal. Returns 0 when the JSON or campaign section is missing.
	/// </summary>
	public static int GetLuckyPoint()
	{
		JSONObject lotteryJson = UserData.GetDailyLotteryJson();
		if (lotteryJson != null && JSONObject.IsValid(lotteryJson) )
		{
			if (lotteryJson.HasField("campain_info"))
			{


				JSONObject eventInfo = lotteryJson["campain_info"];
				int user_score = (int)eventInfo["lucky_point"].l;
				return user_score;


			}

		}
		return 0;
	}
	/// <summary>
	/// The normal and single-spin requirements read the same basic factor, and the crazy
	/// requirement multiplies it by ten. Changing factor 43 therefore moves all three together.
	/// </summary>
	public static int GetNormalRequireCount()
	{
		return (GameData.GetBasicFactor(43));
	}

	public static int GetOnceRequireCount()
	{
		return GameData.GetBasicFactor(43);
	}

	public static int GetCrazyRequireCount()
	{
		return GameData.GetBasicFactor(43) * 10;
	}

	/// <summary>
	/// The chest-opening cost comes from a separate factor, so it is independent of the spin
	/// thresholds.
	/// </summary>
	public static int GetOpenallChestCost()
	{
		return GameData.GetBasicFactor(42);
	}

	#endregion // PUBLIC

	#region PRIVATE

	/// <summary>
	/// Goal ids are list positions. Status 0 means not reached, 1 means reached but unclaimed
	/// (counted into finished_count), and 2 means claimed. For example, 250 points against goals of
	/// 100, 200 and 300 with claimed {0} gives 2, 1, 0 and adds 1 to the count. If either input is
	/// invalid, the result is an empty list and the count is untouched.
	/// </summary>
	static List<LotteryEventGoal> ParseLotteryEventGoals(JSONObject json_data, JSONObject claim_json_data, int user_score, ref int finished_count)
	{
		List<LotteryEventGoal> goalList = new List<LotteryEventGoal>();
		if (JSONObject.IsValid(json_data) && JSONObject.IsValid(claim_json_data))
		{
			HashSet<int> claimSet = new HashSet<int>();
			// "claimed_goal" holds the indices of goals already claimed, and the set makes each
			// lookup below constant time.
			for (int i = 0, count = claim_json_data.list_count; i < count; i++)
			{
				claimSet.Add((int)claim_json_data[i].l);
			}

			for (int i = 0; i < json_data.list_count; i++)
			{
				LotteryEventGoal goal = new LotteryEventGoal();
				goal.m_id = i;
				// Goals are counted with list_count but fetched by the string key of their index,
				// "0", "1" and so on.
				goal.m_score = (int)json_data[i.ToString()]["point"].l;
				goal.m_reward_list = DataUtil.ParseRewardList(json_data[i.ToString()]["reward_list"]);

				int claimStatus;
				if (user_score >= goal.m_score)
				{
					if (claimSet.Contains(i))
					{
						claimStatus = 2;
					}
					else
					{
						claimStatus = 1;
						finished_count++;
					}
				}
				else
				{
					claimStatus = 0;
				}
				goal.m_claim_status = claimStatus;
				goalList.Add(goal);
			}
		}
		return goalList;
	}



	static List<Reward> ParseShowList(JSONObject json_data)
	{
		List<Reward> rewardList = new List<Reward>();
		return rewardList;
	}

	static List<Reward> ParseResultList(JSONObject json_data)
	{
		List<Reward> rewardList = new List<Reward>();
		return rewardList;
	}

	static List<Reward> ParseChestShowList(JSONObject json_data)
	{
		List<Reward> rewardList = new List<Reward>();
		return rewardList;
	}

	/// <summary>
	/// Each entry is a positional array. Elements 0 to 2 form the reward, 3 is the collected flag,
	/// 4 is the sid, 5 is the uid and 6 is the uname. Collect status is 0 if uncollected, 1 if the
	/// current user collected it, and 2 if someone else did.
	/// </summary>
	static List<LotteryNormalBigItem> ParseBigItemList(JSONObject json_data)
	{
		List<LotteryNormalBigItem> itemList = new List<LotteryNormalBigItem>();
		for (int i = 0; i < json_data.list_count; i++)
		{
			LotteryNormalBigItem bigItem = new LotteryNormalBigItem();
			JSONObject bigJson = json_data[i];

			// The first three elements are copied into a new array because DataUtil.ParseReward
			// takes the reward as one array.
			JSONObject rewardJson = new JSONObject(JSONObject.Type.ARRAY);
			rewardJson.Add(bigJson[0]);
			rewardJson.Add(bigJson[1]);
			rewardJson.Add(bigJson[2]);
			bigItem.m_reward = DataUtil.ParseReward(rewardJson);
			bool is_collected = (int)(bigJson[3].l) == 1;
			bigItem.m_sid = (int)bigJson[4].l;
			bigItem.m_uid = (int)bigJson[5].l;
			bigItem.m_uname = bigJson[6].str;

			if (!is_collected)
			{
				bigItem.m_collect_status = 0;
			}
			else
			{
				bigItem.m_collect_status = (bigItem.m_uid == UserData.GetUserId()) ? 1 : 2;
			}

			itemList.Add(bigItem);
		}

		return itemList;
	}

	static List<Reward> ParseRewardList(JSONObject reward_json_list, int type)
	{
		int normal_idx = 0;
		if (JSONObject.IsValid(reward_json_list))
		{
			if (type != 2)
			{
				JSONObject normal_reward_json = new JSONObject(JSONObject.Type.ARRAY);
				for (int i = 0; i < reward_json_list.list_count; i++)
				{
					int index = 0;
					if (i % 4 == 2)
					{
						index = 12 + i / 4;
					}
					else
					{
						index = normal_idx;
						normal_idx++;
					}
					normal_reward_json.Add(reward_json_list[index]);
				}

				return DataUtil.ParseRewardList(normal_reward_json);
			}
			else
			{
				return DataUtil.ParseRewardList(reward_json_list);
			}
		}

		return null;
	}

	/// <summary>
	/// Copies each element as an int, keeping server order. Invalid input gives an empty list.
	/// </summary>
	static List<int> ParseChestBigFLag(JSONObject big_json_list)
	{
		List<int> flagList = new List<int>();

		if (JSONObject.IsValid(big_json_list))
		{
			for (int i = 0; i < big_json_list.list_count; i++)
			{
				flagList.Add((int)big_json_list[i].l);
			}
		}

		return flagList;
	}

	#endregion // PRIVATE

	#region NET

	/// <summary>
	/// Only builds the request parameters and sends nothing. The arguments are carried positionally
	/// as key0 to key3, so their order must match the server's expectation.
	/// </summary>
	public static MdNetParam RequestLotterySpin(int type, int times, int item_id, int item_num)
	{
		MdNetParam mnp = new MdNetParam(Const.s_server_url, "lottery_spin", 0, false, false, false, false, false);
		mnp.AddParam("key0", type);
		mnp.AddParam("key1", times);
		mnp.AddParam("key2", item_id);
		mnp.AddParam("key3", item_num);
		return mnp;
	}

	public static MdNetParam RequestLotteryOpenChest(int open_num, int gem_cost, int item_id, int item_count)
	{
		MdNetParam mnp = new MdNetParam(Const.s_server_url, "lottery_open_chest", 0, false, false, false, false, false);
		mnp.AddParam("key0", open_num);
		mnp.AddParam("key1", gem_cost);
		mnp.AddParam("key2", item_id);
		mnp.AddParam("key3", item_count);
		return mnp;
	}

	public static MdNetParam RequestLotteryEventClaim(int goal_idx)
	{
		MdNetParam mnp = new MdNetParam(Const.s_server_url, "lottery_event_claim", 0, false, false, false, false, false);
		mnp.AddParam("key0", goal_idx);
		return mnp;
	}

	#endregion // NET
}

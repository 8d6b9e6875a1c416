/*
 * Turns config rows and server JSON into the UI's view structs (Reward, BuffReward, Requirement,
 * TroopSize, Resource), checks upgrade requirements against what the player holds, and fills NGUI
 * rows. Most parsers exist twice, once for GameBaseData int lists and once for JSONObject arrays.
 * Both forms feed the same per-type switches, which take names from DocmData and build icon names
 * as "type-id" strings. Requirement lists fold into a bitmask of unmet types that
 * GetRequireCheckResult rates 0 to 3. SetRequireDetail lays out its sections through
 * SetRequireListValues and SetUpgradeRewardsListValues. All members are static; the only shared
 * state is s_item_list, which TimeToGem fills on first use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class DataUtil
{
	// 需求类型（Requirement.m_type）
	public const int REQ_ITEM = 0;
	/// <summary>
	/// These match the case labels 0, 3 and 6 of the ParseRequire switches, which use the raw
	/// numbers, so changing a constant here does not change parsing.
	/// </summary>
	public const int REQ_RESOURCE = 3;
	public const int REQ_POPULATION = 6;

	// 需求检查结果（GetRequireCheckResult）：0 全部满足，3 前置条件不满足
	public const int REQ_CAN_TRAIN = 0;
	/// <summary>
	/// IsRequireMeeted and CheckForceRequire compare with the literal 3, not with this constant.
	/// </summary>
	public const int REQ_TRAINED = 3;

	// 参数名
	public const string TYPE = "type";

	// 表中图标类型
	public static class eTableIconType
	{
		/// <summary>
		/// DRAGON_MONSTER_SKILL maps to ICON_TYPE.MONSTER_SKILL, the icon type the type-36
		/// requirement case uses.
		/// </summary>
		public const ICON_TYPE HERO_SKILL = ICON_TYPE.HERO_SKILL;
		public const ICON_TYPE DRAGON_SKILL = ICON_TYPE.DRAGON_SKILL;
		public const ICON_TYPE DRAGON_MONSTER_SKILL = ICON_TYPE.MONSTER_SKILL;
	}

	// ICON_MISSING 类型中的图标id
	public enum MISSING_NAME
	{
		TRIANGLE_RED = 141,
		TRIANGLE_GREEN = 142,
	}

	/// <summary>
	/// Unwraps the row list and defers to the List overload, which reads its Count, so that list
	/// must not be null.
	/// </summary>
	public static List<Reward> ParseRewardList(GameBaseData.RewardList data)
	{
		return DataUtil.ParseRewardList(data.list);
	}

	/// <summary>
	/// Parses each row and keeps those with m_id &gt;= 0. A row with fewer than three numbers comes
	/// back from ParseReward as the default Reward, whose m_id is 0, so it is kept as a type-0,
	/// id-0 entry; only negative ids are dropped. Output order follows input order.
	/// </summary>
	public static List<Reward> ParseRewardList(List<GameBaseData.Reward> data)
	{
		List<Reward> list = new List<Reward>();
		for (int i = 0; i < data.Count; i++)
		{
			Reward item = DataUtil.ParseReward(data[i]);
			if (item.m_id >= 0L)
			{
				list.Add(item);
			}
		}
		return list;
	}

	/// <summary>
	/// Lists the bonus rewards of one level. level is a zero-based index into data.b1 and must be
	/// non-negative and inside it. level &gt;= max returns an empty list without touching b1, e.g.
	/// level 10 with max 10. Rows are filtered by m_id &gt;= 0 as in the List overload.
	/// </summary>
	public static List<Reward> ParseRewardList(GameBaseData.Research.Bonus data, int level, int max)
	{
		List<Reward> list = new List<Reward>();
		if (level < max)
		{
			for (int i = 0; i < data.b1[level].list.Count; i++)
			{
				Reward item = DataUtil.ParseReward(data.b1[level].list[i]);
				if (item.m_id >= 0L)
				{
					list.Add(item);
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Same as the research overload, for the building bonus table.
	/// </summary>
	public static List<Reward> ParseRewardList(GameBaseData.Building.Bonus data, int level, int max)
	{
		List<Reward> list = new List<Reward>();
		if (level < max)
		{
			for (int i = 0; i < data.b1[level].list.Count; i++)
			{
				Reward item = DataUtil.ParseReward(data.b1[level].list[i]);
				if (item.m_id >= 0L)
				{
					list.Add(item);
				}
			}
		}
		return list;
	}

	/// <summary>
	/// A row is [type, id, num] with an optional rate at index 3 and an optional price at index 4.
	/// A null list, or one with fewer than three numbers, returns the default Reward. Example: [3,
	/// 2, 500] gives type 3, id 2, num 500, and rate and price 0.
	/// </summary>
	public static Reward ParseReward(GameBaseData.Reward data)
	{
		Reward result = default(Reward);
		if (data.list != null && data.list.Count >= 3)
		{
			result.m_type = data.list[0];
			result.m_id = data.list[1];
			result.m_num = data.list[2];
			result.m_level = 0;
			if (data.list.Count > 3)
			{
				result.m_rate = data.list[3];
			}
			if (data.list.Count > 4)
			{
				result.m_price = data.list[4];
			}
			// The full overload builds a new Reward from these five values and quality 1, so the
			// fields set above, m_level included, are replaced by what that overload sets.
			result = DataUtil.ParseReward(result.m_type, result.m_id, result.m_num, result.m_rate, result.m_price, 1);
		}
		return result;
	}

	/// <summary>
	/// Gives the gain between two levels: for each buff of the next level, its value minus the
	/// value under the same key at the current level. Levels are 1-based (entry level - 1), and 0
	/// means none. Example: next has key 5 with value 300 and current has key 5 with 200, so m_val
	/// is 100. Keys found only at the current level are ignored. next_level must be at least 1,
	/// since otherwise nextDict stays default and its dict cannot be enumerated.
	/// </summary>
	public static List<BuffReward> ParseBuffRewardMinus(List<GameBaseData.BuffDict> buff_data, int cur_level, int next_level)
	{
		List<BuffReward> list = new List<BuffReward>();
		GameBaseData.BuffDict nextDict = default(GameBaseData.BuffDict);
		GameBaseData.BuffDict curDict = default(GameBaseData.BuffDict);
		int key;
		if (next_level > 0)
		{
			nextDict = buff_data[next_level - 1];
		}
		if (cur_level > 0)
		{
			curDict = buff_data[cur_level - 1];
		}
		using (Dictionary<int, GameBaseData.Buff>.Enumerator enumerator = nextDict.dict.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				KeyValuePair<int, GameBaseData.Buff> keyValuePair = enumerator.Current;
				BuffReward item = default(BuffReward);
				key = keyValuePair.Key;
				GameBaseData.Buff value = keyValuePair.Value;
				// Index 0 of a buff row is the buff id, 1 its value and 3 its type; index 2 is not
				// read.
				item.m_id = value.list[0];
				item.m_icon_name = DataUtil.GetIconName(ICON_TYPE.BUFF_SMALL_ICON, item.m_id);
				item.m_type = value.list[3];
				item.m_val = value.list[1];
				DocmBaseData.BuffInfo buffInfo = default(DocmBaseData.BuffInfo);
				// Without an info entry, the id as text becomes the name.
				if (DocmData.TryBuffInfoById(item.m_id, ref buffInfo))
				{
					item.m_name = buffInfo.name;
				}
				else
				{
					item.m_name = item.m_id.ToString();
				}
				// curDict.dict is null when cur_level is 0, which counts as a base of zero. A
				// current entry with fewer than two numbers also leaves the full next value.
				if (curDict.dict != null && curDict.dict.ContainsKey(key))
				{
					GameBaseData.Buff buff = curDict.dict[key];
					if (buff.list != null && buff.list.Count >= 2)
					{
						item.m_val -= buff.list[1];
					}
				}
				// Derived after the subtraction, so it shows the difference in the display units
				// of GetBuffRewardRealVal.
				item.m_display_val = DataUtil.GetBuffRewardRealVal(item.m_type, item.m_val);
				item.m_category = BuffInfoModel.GetBuffRewardCategoryById(item.m_id);
				list.Add(item);
			}
		}
		return list;
	}

	/// <summary>
	/// Lists every buff of one level with its absolute value, in the dictionary's enumeration order
	/// with no sort.
	/// </summary>
	public static List<BuffReward> ParseBuffRewardList(GameBaseData.BuffDict buff_dic)
	{
		List<BuffReward> list = new List<BuffReward>();
		using (Dictionary<int, GameBaseData.Buff>.Enumerator enumerator = buff_dic.dict.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				KeyValuePair<int, GameBaseData.Buff> keyValuePair = enumerator.Current;
				GameBaseData.Buff value = keyValuePair.Value;
				BuffReward item = default(BuffReward);
				item.m_id = value.list[0];
				item.m_icon_name = DataUtil.GetIconName(ICON_TYPE.BUFF_SMALL_ICON, item.m_id);
				DocmBaseData.BuffInfo buffInfo = default(DocmBaseData.BuffInfo);
				if (DocmData.TryBuffInfoById(item.m_id, ref buffInfo))
				{
					item.m_name = buffInfo.name;
				}
				else
				{
					item.m_name = item.m_id.ToString();
				}
				item.m_type = value.list[3];
				item.m_val = value.list[1];
				item.m_display_val = DataUtil.GetBuffRewardRealVal(item.m_type, item.m_val);
				item.m_category = BuffInfoModel.GetBuffRewardCategoryById(item.m_id);
				list.Add(item);
			}
		}
		return list;
	}

	/// <summary>
	/// level is a zero-based index here, unlike the 1-based levels of ParseBuffRewardMinus. A
	/// negative level still reads entry 0 for the buff ids but sets every value to 0. For example,
	/// level -1 lists the first entry's buffs, each with m_val 0 and display value 0.
	/// </summary>
	public static List<BuffReward> ParseBuffRewardListByLevel(List<GameBaseData.BuffDict> buff_data, int level)
	{
		List<BuffReward> list = new List<BuffReward>();
		GameBaseData.BuffDict dict = default(GameBaseData.BuffDict);
		if (level >= 0)
		{
			dict = buff_data[level];
		}
		else
		{
			dict = buff_data[0];
		}
		using (Dictionary<int, GameBaseData.Buff>.Enumerator enumerator = dict.dict.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				KeyValuePair<int, GameBaseData.Buff> keyValuePair = enumerator.Current;
				BuffReward item = default(BuffReward);
				GameBaseData.Buff value = keyValuePair.Value;
				item.m_id = value.list[0];
				item.m_icon_name = DataUtil.GetIconName(ICON_TYPE.BUFF_SMALL_ICON, item.m_id);
				item.m_type = value.list[3];
				item.m_val = ((level < 0) ? 0L : value.list[1]);
				DocmBaseData.BuffInfo buffInfo = default(DocmBaseData.BuffInfo);
				if (DocmData.TryBuffInfoById(item.m_id, ref buffInfo))
				{
					item.m_name = buffInfo.name;
				}
				else
				{
					item.m_name = item.m_id.ToString();
				}
				item.m_display_val = DataUtil.GetBuffRewardRealVal(item.m_type, item.m_val);
				item.m_category = BuffInfoModel.GetBuffRewardCategoryById(item.m_id);
				list.Add(item);
			}
		}
		return list;
	}

	/// <summary>
	/// Reads a plain list instead of a keyed dict, so the output keeps list order; fields are read
	/// as in the other buff parsers.
	/// </summary>
	public static List<BuffReward> ParseCrystalBuffRewardList(GameBaseData.BuffList buff_list_data)
	{
		List<BuffReward> list = new List<BuffReward>();
		for (int i = 0; i < buff_list_data.list.Count; i++)
		{
			BuffReward item = default(BuffReward);
			GameBaseData.Buff buff = buff_list_data.list[i];
			item.m_id = buff.list[0];
			item.m_icon_name = DataUtil.GetIconName(ICON_TYPE.BUFF_SMALL_ICON, item.m_id);
			item.m_type = buff.list[3];
			DocmBaseData.BuffInfo buffInfo = default(DocmBaseData.BuffInfo);
			if (DocmData.TryBuffInfoById(item.m_id, ref buffInfo))
			{
				item.m_name = buffInfo.name;
			}
			else
			{
				item.m_name = item.m_id.ToString();
			}
			item.m_val = buff.list[1];
			item.m_display_val = DataUtil.GetBuffRewardRealVal(item.m_type, item.m_val);
			item.m_category = BuffInfoModel.GetBuffRewardCategoryById(item.m_id);
			list.Add(item);
		}
		return list;
	}

	/// <summary>
	/// True unless the rating is 3, so rows rated 1 or 2 (resources, items) still count as met;
	/// only an unmet type in the force mask fails.
	/// </summary>
	public static bool IsRequireMeeted(GameBaseData.Requirements data, int level = 0, float resource_reduction = 0f)
	{
		return DataUtil.ParseRequireList(data, level, resource_reduction).m_check_result != 3;
	}

	/// <summary>
	/// Parses the rows of one zero-based level, first from r0 (the a1 list of the level entry) and
	/// then from r1. Every row goes into m_require_list, and the bit 1 &lt;&lt; type of each unmet
	/// row is ORed into m_lack_classify. A negative level, null lists or too few levels give an
	/// empty list and check result 0. resource_reduction is passed to every row.
	/// </summary>
	public static CheckRequirement ParseRequireList(GameBaseData.Requirements data, int level = 0, float resource_reduction = 0f)
	{
		ulong num = 0UL;
		List<Requirement> list = new List<Requirement>();
		CheckRequirement result = default(CheckRequirement);
		Requirement item = default(Requirement);
		if (level >= 0)
		{
			List<GameBaseData.Requirement> requirementList = data.r0;
			if (requirementList != null && requirementList.Count > level)
			{
				GameBaseData.Requirement requirement = requirementList[level];
				// Only the r0 entry supplies the time (a0) and the gem cap (a2); both stay 0
				// otherwise.
				result.m_time = requirement.a0;
				result.m_max_gem_cost = requirement.a2;
				List<GameBaseData.Reward> rewards = requirement.a1;
				for (int i = 0; i < rewards.Count; i++)
				{
					GameBaseData.Reward reward = rewards[i];
					item = DataUtil.ParseRequire(reward.list, resource_reduction);
					if (!item.m_meeted)
					{
						// One bit per type, so two unmet rows of one type set a single bit; e.g.
						// an unmet item (type 0) and an unmet resource (type 3) give 1 | 8 = 9. C#
						// masks a ulong shift count to six bits, so a type of 64 or more would
						// wrap onto a lower bit.
						num |= 1UL << item.m_type;
					}
					list.Add(item);
				}
			}
			List<GameBaseData.RewardList> rewardLists = data.r1;
			if (rewardLists != null && rewardLists.Count > level)
			{
				GameBaseData.RewardList rewardList = rewardLists[level];
				for (int j = 0; j < rewardList.list.Count; j++)
				{
					item = DataUtil.ParseRequire(rewardList.list[j].list, resource_reduction);
					if (!item.m_meeted)
					{
						num |= 1UL << item.m_type;
					}
					list.Add(item);
				}
			}
		}
		result.m_require_list = list;
		result.m_lack_classify = num;
		result.m_check_result = 0;
		// The final value comes only from GetRequireCheckResult on the bitmask.
		result.m_check_result = DataUtil.GetRequireCheckResult(result.m_lack_classify);
		return result;
	}

	/// <summary>
	/// Looks only at r1 rows, with no resource reduction. Each unmet row's bit is rated alone
	/// rather than accumulated, and the first one rated 3 returns false. Returns true when none is,
	/// which includes a negative level or missing rows.
	/// </summary>
	public static bool CheckForceRequire(GameBaseData.Requirements data, int level = 0)
	{
		ulong num = 0UL;
		Requirement item = default(Requirement);
		if (level >= 0)
		{
			List<GameBaseData.RewardList> rewardLists = data.r1;
			if (rewardLists != null && rewardLists.Count > level)
			{
				GameBaseData.RewardList rewardList = rewardLists[level];
				for (int i = 0; i < rewardList.list.Count; i++)
				{
					item = DataUtil.ParseRequire(rewardList.list[i], 0f);
					if (!item.m_meeted)
					{
						num = 1UL << item.m_type;
						if (DataUtil.GetRequireCheckResult(num) == 3)
						{
							return false;
						}
					}
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Unwraps the number list for the List&lt;int&gt; overload.
	/// </summary>
	public static Requirement ParseRequire(GameBaseData.Reward data, float resource_reduction = 0f)
	{
		return DataUtil.ParseRequire(data.list, resource_reduction);
	}

	/// <summary>
	/// A row is [type, id, required] and needs at least three numbers. Each case sets m_own to what
	/// the player has for that type (a count, level or points), plus a name and icon; m_meeted is
	/// then own &gt;= required. A type with no case keeps own 0 and a null name and icon, so any
	/// positive requirement of that type is unmet. The JSONObject overload repeats this switch, so
	/// a change to one type's handling belongs in both.
	/// </summary>
	public static Requirement ParseRequire(List<int> data, float resource_reduction = 0f)
	{
		long num = 0L;
		Requirement result = default(Requirement);
		int materialId = 0;
		result.m_type = data[0];
		result.m_id = data[1];
		result.m_require = data[2];
		result.m_is_the_limit = false;
		switch (result.m_type)
		{
		// Own is the item count from ItemModel. A missing item name becomes empty, and the icon is
		// a fixed ICON_MISSING entry.
		case 0:
			{
				num = ItemModel.GetItemOwn(result.m_id);
				DocmBaseData.Item item = default(DocmBaseData.Item);
				if (DocmData.TryItemById(result.m_id, ref item))
				{
					result.m_name = item.name;
				}
				else
				{
					result.m_name = string.Empty;
				}
				result.m_icon_name = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 19);
				break;
			}
		// The reduction is only stored here, for GetRequireResourceIdList; m_require itself stays
		// unreduced, unlike type 43.
		case 3:
			{
				result.m_reduce_resource = resource_reduction;
				num = ResourceModel.GetTotalResourceById(result.m_id);
				DocmBaseData.Resource resource = default(DocmBaseData.Resource);
				if (!DocmData.TryGetResourceById(result.m_id, ref resource))
				{
					resource.name = string.Empty;
				}
				result.m_name = resource.name;
				result.m_icon_name = DataUtil.GetIconName(ICON_TYPE.RESOURCE_MIN_ICON, result.m_id);
				break;
			}
		// Own is fixed at 0, so this row is met only when the required number is 0 or less.
		case 6:
			num = 0L;
			result.m_name = DocmData.GetLabel(30);
			result.m_icon_name = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 20);
			break;
		// Own is BuildingModel.GetMaxLevel for this building id, compared with the required
		// number.
		case 7:
			{
				num = BuildingModel.GetMaxLevel(result.m_id);
				DocmBaseData.Building building = default(DocmBaseData.Building);
				if (!DocmData.TryBuildingById(result.m_id, ref building))
				{
					building.name = string.Empty;
				}
				result.m_name = building.name;
				result.m_icon_name = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 16);
				break;
			}
		// Own is the research level; the icon comes from the research's category, not its id.
		case 8:
			{
				num = ResearchModel.GetLevel(result.m_id);
				DocmBaseData.Research research = default(DocmBaseData.Research);
				if (!DocmData.TryGetResearchById(result.m_id, ref research))
				{
					research.name = string.Empty;
				}
				result.m_name = research.name;
				result.m_icon_name = DataUtil.GetIconName(ICON_TYPE.RESEARCH_CATEGORY_MIN, ResearchModel.GetResearchCategory(result.m_id));
				break;
			}
		// The name starts as a text built from the id and is replaced only when the skill table
		// has the id.
		case 21:
			{
				num = UserData.GetDragonSkillPoint(result.m_id);
				DocmBaseData.DragonSkill dragonSkill = default(DocmBaseData.DragonSkill);
				result.m_name = "dragon_skill_" + result.m_id;
				if (DocmData.TryDragonSkillById(result.m_id, ref dragonSkill))
				{
					result.m_name = dragonSkill.name;
				}
				result.m_icon_name = DataUtil.GetIconName(ICON_TYPE.DRAGON_SKILL, result.m_id);
				break;
			}
		// Own is counted by the row id, but the name and icon use the id at b[0] of the EquipData
		// row. If that row is missing, materialId stays 0 and the name and icon are looked up for
		// 0.
		case 25:
			{
				num = UserData.GetUserMaterialNum(result.m_id);
				EquipData.Matter matter = default(EquipData.Matter);
				if (EquipData.TryMaterialById(result.m_id, ref matter))
				{
					materialId = matter.b[0];
				}
				DocmBaseData.EquipmentMaterial equipmentMaterial = default(DocmBaseData.EquipmentMaterial);
				if (!DocmData.TryEquipmentMaterialById(materialId, ref equipmentMaterial))
				{
					equipmentMaterial.name = "Material name : " + materialId.ToString() + " not exist";
				}
				result.m_name = equipmentMaterial.name;
				result.m_icon_name = DataUtil.GetIconName(ICON_TYPE.EQUIPMENT_MATERIAL, materialId);
				break;
			}
		// The id is a type here: GetBuildingAttrByType maps it to a building, whose id gives both
		// own and the name.
		case 31:
			{
				BuildingAttribute buildingAttrByType = BuildingModel.GetBuildingAttrByType(result.m_id);
				num = BuildingModel.GetMaxLevel(buildingAttrByType.m_id);
				DocmBaseData.Building building = default(DocmBaseData.Building);
				if (!DocmData.TryBuildingById(buildingAttrByType.m_id, ref building))
				{
					building.name = string.Empty;
				}
				result.m_name = building.name;
				result.m_icon_name = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 16);
				break;
			}
		case 36:
			{
				num = UserData.GetMonsterSkillPoint(result.m_id);
				DocmBaseData.DragonMonsterSkill dragonMonsterSkill = default(DocmBaseData.DragonMonsterSkill);
				result.m_name = "monster_skill_" + result.m_id;
				if (DocmData.TryDragonMonsterSkillById(result.m_id, ref dragonMonsterSkill))
				{
					result.m_name = dragonMonsterSkill.name;
				}
				result.m_icon_name = DataUtil.GetIconName(ICON_TYPE.MONSTER_SKILL, result.m_id);
				break;
			}
		// Own is the player's age from PlayerModel. A missing age name falls back to the id as
		// text, and no icon is set.
		case 38:
			{
				num = PlayerModel.Age();
				DocmBaseData.Age age = default(DocmBaseData.Age);
				if (!DocmData.TryAgeById(result.m_id, ref age))
				{
					age.name = result.m_id.ToString();
				}
				result.m_name = age.name;
				break;
			}
		// Own is long.MaxValue, so this row is always met; no name or icon is set.
		case 39:
			num = long.MaxValue;
			break;
		case 42:
			{
				num = UserData.GetHeroSkillPoint(result.m_id);
				DocmBaseData.LordSkill lordSkill = default(DocmBaseData.LordSkill);
				result.m_name = "hero_skill_" + result.m_id;
				if (DocmData.TryLordSkillById(result.m_id, ref lordSkill))
				{
					result.m_name = lordSkill.name;
				}
				result.m_icon_name = DataUtil.GetIconName(ICON_TYPE.HERO_SKILL, result.m_id);
				break;
			}
		// m_throne_research_resource_require keeps the raw third number and is what m_meeted
		// tests. m_require is the shown amount, ceil(raw / (1 + reduction)); e.g. 1000 with
		// reduction 0.25 shows 800. Own is fixed at 0, so a positive raw amount is never met.
		case 43:
			{
				result.m_throne_research_resource_require = data[2];
				result.m_require = Mathf.CeilToInt((float)result.m_require / (1f + resource_reduction));
				num = 0L;
				DocmBaseData.Resource resource = default(DocmBaseData.Resource);
				if (!DocmData.TryGetResourceById(result.m_id, ref resource))
				{
					resource.name = string.Empty;
				}
				result.m_name = resource.name;
				result.m_icon_name = DataUtil.GetIconName(ICON_TYPE.RESOURCE_MIN_ICON, result.m_id);
				break;
			}
		// Own is the level from the player's dragon brief; the name is a formatted label carrying
		// the required number.
		case 45:
			{
				DragonBrief selfDragonBrief = DragonModel.GetSelfDragonBrief();
				num = selfDragonBrief.m_level;
				result.m_name = DocmData.GetEscLabel(49280, result.m_require.ToString());
				result.m_icon_name = DataUtil.GetIconName(219, 0);
				break;
			}
		// Types 46 to 48 compare points already assigned with the required number. They are named
		// by fixed labels and get no icon.
		case 46:
			num = UserData.GetAssignedDragonSkillPoint();
			result.m_name = DocmData.GetLabel(64032);
			break;
		case 47:
			num = UserData.GetAssignedLordSkillPoint();
			result.m_name = DocmData.GetLabel(64034);
			break;
		case 48:
			num = UserData.GetAssignedMonsterSkillPoint();
			result.m_name = DocmData.GetLabel(64033);
			break;
		// Count, name and icon all come from MatterModel, with a first argument of 0.
		case 50:
			num = MatterModel.GetMatterNumByType(0, result.m_id);
			result.m_name = MatterModel.GetMatterName(0, result.m_id);
			result.m_icon_name = MatterModel.GetMatterIcon(0, result.m_id, 0);
			break;
		}
		// Own is set once after the switch. Type 43 compares with the unreduced raw amount; every
		// other type compares with m_require.
		result.m_own = num;
		if (result.m_type == 43)
		{
			result.m_meeted = (result.m_own >= result.m_throne_research_resource_require);
		}
		else
		{
			result.m_meeted = (result.m_own >= result.m_require);
		}
		return result;
	}

	/// <summary>
	/// Invalid JSON gives an empty list. Entries are kept when the parsed m_id is &gt;= 0, which
	/// includes the id 0 of an invalid entry's default Reward.
	/// </summary>
	public static List<Reward> ParseRewardList(JSONObject data)
	{
		List<Reward> list = new List<Reward>();
		if (JSONObject.IsValid(data))
		{
			for (int i = 0; i < data.list_count; i++)
			{
				Reward item = DataUtil.ParseReward(data[i]);
				if (item.m_id >= 0L)
				{
					list.Add(item);
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Reads a JSON array [type, id, num, rate?, price?] through .l, narrowing every field except
	/// the id to int by cast. Invalid input returns the default Reward.
	/// </summary>
	public static Reward ParseReward(JSONObject data)
	{
		Reward result = default(Reward);
		if (JSONObject.IsValid(data))
		{
			result.m_type = (int)data[0].l;
			result.m_id = data[1].l;
			result.m_num = (int)data[2].l;
			result.m_level = 0;
			if (data.list_count > 3)
			{
				result.m_rate = (int)data[3].l;
			}
			if (data.list_count > 4)
			{
				result.m_price = (int)data[4].l;
			}
			result = DataUtil.ParseReward(result.m_type, result.m_id, result.m_num, result.m_rate, result.m_price, 1);
		}
		return result;
	}

	/// <summary>
	/// Fills the display fields of one reward by type: icon, big icon, name, description and
	/// m_dispaly_order. quality is used only by type 23, where it is replaced by the level digit.
	/// Types without a case take the default branch. Types 3 and 4 index lists by id, so they need
	/// an id inside the list.
	/// </summary>
	public static Reward ParseReward(int type, long id, int num, int rate = 0, int price = 0, int quality = 1)
	{
		Reward result = default(Reward);
		result.m_type = type;
		result.m_id = id;
		result.m_num = num;
		result.m_rate = rate;
		result.m_price = price;
		switch (result.m_type)
		{
		// Item rewards take their icon, name and description from ItemModel, and the id is the
		// sort order.
		case 0:
			{
				result.m_icon_name = ItemModel.GetItemIconName((int)result.m_id);
				result.m_big_icon_name = result.m_icon_name;
				DocmBaseData.Item itemDesc = ItemModel.GetItemDesc((int)result.m_id);
				result.m_name = itemDesc.name;
				result.m_desc = itemDesc.desc;
				result.m_dispaly_order = (int)result.m_id;
				break;
			}
		// The final icons are the REWARD icon for type 1 and REWARD_BIG 1; the RESOURCE icon id 5
		// survives only as the sort order. The name comes from the rewards dictionary under the
		// key "1".
		case 1:
			{
				int resourceIconId = 5;
				result.m_icon_name = DataUtil.GetIconName(ICON_TYPE.RESOURCE, resourceIconId);
				result.m_big_icon_name = result.m_icon_name;
				result.m_dispaly_order = resourceIconId;
				Dictionary<string, string> dictionary = new Dictionary<string, string>();
				dictionary = DocmData.GetRewardsDict();
				result.m_name = dictionary[result.m_type.ToString()];
				result.m_icon_name = DataUtil.GetIconName(ICON_TYPE.REWARD, result.m_type);
				result.m_big_icon_name = DataUtil.GetIconName(ICON_TYPE.REWARD_BIG, 1);
				result.m_desc = DocmData.GetLabel(11000);
				break;
			}
		case 3:
			{
				// The resource id is a direct index into DocmData's resource list and doubles as
				// the sort order; the name is also used as the description.
				result.m_icon_name = DataUtil.GetIconName(ICON_TYPE.RESOURCE, (int)result.m_id);
				result.m_big_icon_name = result.m_icon_name;
				List<DocmBaseData.Resource> resourceList = DocmData.GetResourceList();
				DocmBaseData.Resource resource = resourceList[(int)result.m_id];
				result.m_name = resource.name;
				result.m_desc = resource.name;
				result.m_dispaly_order = (int)result.m_id;
				break;
			}
		case 4:
			{
				// The troop id indexes DocmData's troop list directly, like the resource case.
				result.m_icon_name = DataUtil.GetIconName(ICON_TYPE.TROOP, (int)result.m_id);
				result.m_big_icon_name = result.m_icon_name;
				List<DocmBaseData.Troop> troopList = DocmData.GetTroopList();
				DocmBaseData.Troop troop = troopList[(int)result.m_id];
				result.m_name = troop.name;
				result.m_desc = troop.desc;
				result.m_dispaly_order = (int)result.m_id;
				break;
			}
		case 7:
			{
				// The id goes through GetBuildingAttribute. The icon uses the attribute's icon id,
				// and the name uses its building id, with an empty name when missing.
				BuildingAttribute buildingAttribute = BuildingModel.GetBuildingAttribute((int)result.m_id);
				result.m_icon_name = DataUtil.GetIconName(ICON_TYPE.BUILDING, buildingAttribute.m_icon_id);
				result.m_big_icon_name = result.m_icon_name;
				DocmBaseData.Building building = default(DocmBaseData.Building);
				if (!DocmData.TryBuildingById(buildingAttribute.m_id, ref building))
				{
					building.name = string.Empty;
				}
				result.m_name = building.name;
				result.m_desc = result.m_name;
				result.m_dispaly_order = (int)result.m_id;
				break;
			}
		case 10:
			{
				// Uses the pack icon when the alliance gift pack dict has the id, otherwise the
				// ITEM icon 0. Missing gift texts fall back to "name" and "desc" followed by the
				// id.
				Dictionary<int, GameBaseData.AllianceGiftPack> allianceGiftPackDict = GameData.GetAllianceGiftPackDict();
				int key = (int)result.m_id;
				if (allianceGiftPackDict.ContainsKey(key))
				{
					GameBaseData.AllianceGiftPack allianceGiftPack = allianceGiftPackDict[key];
					result.m_icon_name = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_GIFTS, allianceGiftPack.icon_id);
				}
				else
				{
					result.m_icon_name = DataUtil.GetIconName(ICON_TYPE.ITEM, 0);
				}
				result.m_big_icon_name = result.m_icon_name;
				DocmBaseData.AllianceGift allianceGift = default(DocmBaseData.AllianceGift);
				if (!DocmData.TryAllianceGiftById((int)result.m_id, ref allianceGift))
				{
					allianceGift.name = "name" + result.m_id.ToString();
					allianceGift.desc = "desc" + result.m_id.ToString();
				}
				result.m_name = allianceGift.name;
				result.m_desc = allianceGift.desc;
				result.m_dispaly_order = (int)result.m_id;
				break;
			}
		case 23:
			{
				// Equipment rewards pack a level into the last decimal digit: id / 10 is the
				// equipment and id % 10 the level. Example: 1203 gives equipment 120 at level 3;
				// when found, m_id, id and quality become 120, 120 and 3. When not found, m_id
				// keeps the packed 1203 and only the base fields are set.
				long equipmentId = result.m_id / 10L;
				long level = result.m_id % 10L;
				EquipData.Equipment equipment = default(EquipData.Equipment);
				bool found = EquipData.TryEquipmentById(equipmentId, ref equipment);
				if (found)
				{
					id = (result.m_id = equipmentId);
					quality = (int)level;
					int iconId = equipment.b.a2;
					result.m_dispaly_order = equipment.b.a3;
					DocmBaseData.Equipment docmEquipment = default(DocmBaseData.Equipment);
					if (!DocmData.TryEquipmentById((int)id, ref docmEquipment))
					{
						docmEquipment.name = "equip name : " + id.ToString() + " not exist";
						docmEquipment.desc = "equip desc : " + id.ToString() + " not exist";
					}
					result.m_name = docmEquipment.name;
					result.m_desc = docmEquipment.desc;
					// The icon is named from b.a2 as text, and the quality icon from the level
					// through icon type 75.
					result.m_icon_name = DataUtil.GetIconName(ICON_TYPE.EQUIPMENT, iconId.ToString());
					result.m_big_icon_name = result.m_icon_name;
					result.m_level = (int)level;
					result.m_quality_icon = DataUtil.GetIconName(75, quality);
				}
				break;
			}
		case 24:
			{
				EquipData.Matter matter = default(EquipData.Matter);
				bool found = EquipData.TryCrystalById((int)result.m_id, ref matter);
				if (found)
				{
					// Crystal row layout: b[0] is the crystal id, b[1] the level and b[3] the sort
					// order. The icon name has three parts, e.g. id 4 at level 2 gives "35-4-2".
					int crystalId = matter.b[0];
					int crystalLevel = matter.b[1];
					result.m_icon_name = DataUtil.GetCrystalIconName(35, crystalId, crystalLevel);
					result.m_big_icon_name = result.m_icon_name;
					result.m_quality_icon = DataUtil.GetIconName(75, crystalLevel);
					result.m_dispaly_order = matter.b[3];
					DocmBaseData.EquipmentCrystal equipmentCrystal = default(DocmBaseData.EquipmentCrystal);
					if (!DocmData.TryEquipmentCrystalById(crystalId, ref equipmentCrystal))
					{
						equipmentCrystal.name = "Crystal name : " + crystalId.ToString() + " not exist";
						equipmentCrystal.desc = "Crystal desc : " + crystalId.ToString() + " not exist";
					}
					result.m_name = equipmentCrystal.name;
					result.m_desc = equipmentCrystal.desc;
					result.m_level = crystalLevel;
				}
				break;
			}
		case 25:
			{
				EquipData.Matter matter = default(EquipData.Matter);
				bool found = EquipData.TryMaterialById((int)result.m_id, ref matter);
				if (found)
				{
					// Material rows use the same b[] layout as crystals, with a two-part icon name
					// built from the material id.
					int materialId = matter.b[0];
					int materialLevel = matter.b[1];
					result.m_icon_name = DataUtil.GetIconName(36, materialId);
					result.m_big_icon_name = result.m_icon_name;
					DocmBaseData.EquipmentMaterial equipmentMaterial = default(DocmBaseData.EquipmentMaterial);
					if (!DocmData.TryEquipmentMaterialById(materialId, ref equipmentMaterial))
					{
						equipmentMaterial.name = "Material name : " + materialId.ToString() + " not exist";
						equipmentMaterial.desc = "Material desc : " + materialId.ToString() + " not exist";
					}
					result.m_name = equipmentMaterial.name;
					result.m_desc = equipmentMaterial.desc;
					result.m_dispaly_order = matter.b[3];
					result.m_level = materialLevel;
					result.m_quality_icon = DataUtil.GetIconName(75, materialLevel);
				}
				break;
			}
		case 35:
			{
				// Special crystals read the same b[] layout as case 24, with icon type 82.
				EquipData.Matter matter = default(EquipData.Matter);
				bool found = EquipData.TrySpecialCrystalById((int)result.m_id, ref matter);
				if (found)
				{
					int crystalId = matter.b[0];
					int crystalLevel = matter.b[1];
					result.m_icon_name = DataUtil.GetCrystalIconName(82, crystalId, crystalLevel);
					result.m_big_icon_name = result.m_icon_name;
					result.m_quality_icon = DataUtil.GetIconName(75, crystalLevel);
					DocmBaseData.EquipmentSpecialCrystal equipmentSpecialCrystal = default(DocmBaseData.EquipmentSpecialCrystal);
					if (!DocmData.TryEquipmentSpecialCrystalById(crystalId, ref equipmentSpecialCrystal))
					{
						equipmentSpecialCrystal.name = "Special Crystal name : " + result.m_type + " not exist";
						equipmentSpecialCrystal.desc = "Special Crystal desc : " + result.m_type + " not exist";
					}
					result.m_name = equipmentSpecialCrystal.name;
					result.m_desc = equipmentSpecialCrystal.desc;
					result.m_dispaly_order = matter.b[3];
					result.m_level = crystalLevel;
				}
				break;
			}
		case 51:
			{
				// Icon, name and description come from the scroll brief, with the name wrapped in
				// a formatted label.
				ScrollsBrief srollsBriefById = EquipmentModel.GetSrollsBriefById((int)result.m_id);
				result.m_icon_name = srollsBriefById.m_icon_name;
				result.m_big_icon_name = srollsBriefById.m_icon_name;
				result.m_name = DocmData.GetEscLabel(49336, srollsBriefById.m_name);
				result.m_desc = srollsBriefById.m_desc;
				break;
			}
		case 53:
			result.m_icon_name = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 120);
			result.m_big_icon_name = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 120);
			result.m_name = DocmData.GetLabel(65051);
			result.m_desc = DocmData.GetLabel(65050);
			break;
		case 54:
			// Only the id and a PLAYER icon are set; the name and description stay null.
			result.m_id = id;
			result.m_icon_name = DataUtil.GetIconName(ICON_TYPE.PLAYER, (int)id);
			break;
		case 55:
			{
				// The icon comes from the DECORATION set. The name and description come from the
				// building table when the id is present, and stay null otherwise.
				result.m_icon_name = DataUtil.GetIconName(ICON_TYPE.DECORATION, (int)result.m_id);
				DocmBaseData.Building building = default(DocmBaseData.Building);
				if (DocmData.TryBuildingById((int)result.m_id, ref building))
				{
					result.m_name = building.name;
					result.m_desc = building.desc;
				}
				break;
			}
		// Uses the rewards dictionary keyed by the type number as text; its indexer throws
		// KeyNotFoundException for a type with no key. The name doubles as the description.
		default:
			{
				Dictionary<string, string> dictionary = new Dictionary<string, string>();
				dictionary = DocmData.GetRewardsDict();
				result.m_icon_name = DataUtil.GetIconName(ICON_TYPE.REWARD, result.m_type);
				result.m_big_icon_name = result.m_icon_name;
				result.m_name = dictionary[result.m_type.ToString()];
				result.m_desc = result.m_name;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// JSON form of the table version: levels are 1-based, buffs are matched by key and the current
	/// value is subtracted. next_level must be at least 1, since nextJson stays null otherwise and
	/// its keys are read. An invalid curJson or a missing key counts as zero.
	/// </summary>
	public static List<BuffReward> ParseBuffRewardMinus(JSONObject buff_json, int cur_level, int next_level)
	{
		List<BuffReward> list = new List<BuffReward>();
		JSONObject nextJson = null;
		JSONObject curJson = null;
		if (next_level > 0)
		{
			nextJson = buff_json[next_level - 1];
		}
		if (cur_level > 0)
		{
			curJson = buff_json[cur_level - 1];
		}
		string key = string.Empty;
		BetterList<string> keys = nextJson.keys;
		// count is read once before the loop, and the keys and count come from the same object.
		for (int i = 0, count = nextJson.keys_count; i < count; i++)
		{
			BuffReward item = default(BuffReward);
			key = keys[i];
			JSONObject buffJson = nextJson[key];
			item.m_id = (int)buffJson[0].l;
			item.m_icon_name = DataUtil.GetIconName(ICON_TYPE.BUFF_SMALL_ICON, item.m_id);
			item.m_type = (int)buffJson[3].l;
			item.m_val = (int)buffJson[1].l;
			DocmBaseData.BuffInfo buffInfo = default(DocmBaseData.BuffInfo);
			if (DocmData.TryBuffInfoById(item.m_id, ref buffInfo))
			{
				item.m_name = buffInfo.name;
			}
			else
			{
				item.m_name = item.m_id.ToString();
			}
			if (JSONObject.IsValid(curJson))
			{
				JSONObject curBuffJson = curJson[key];
				if (JSONObject.IsValid(curBuffJson))
				{
					item.m_val -= (int)curBuffJson[1].l;
				}
			}
			item.m_display_val = DataUtil.GetBuffRewardRealVal(item.m_type, item.m_val);
			item.m_category = BuffInfoModel.GetBuffRewardCategoryById(item.m_id);
			list.Add(item);
		}
		return list;
	}

	/// <summary>
	/// buff_list_json must be a keyed object; entries are visited in the order of its keys list.
	/// </summary>
	public static List<BuffReward> ParseBuffRewardList(JSONObject buff_list_json)
	{
		List<BuffReward> list = new List<BuffReward>();
		string key = string.Empty;
		BetterList<string> keys = buff_list_json.keys;
		for (int i = 0, count = buff_list_json.keys_count; i < count; i++)
		{
			key = keys[i];
			JSONObject buffJson = buff_list_json[key];
			BuffReward item = default(BuffReward);
			item.m_id = (int)buffJson[0].l;
			item.m_icon_name = DataUtil.GetIconName(ICON_TYPE.BUFF_SMALL_ICON, item.m_id);
			DocmBaseData.BuffInfo buffInfo = default(DocmBaseData.BuffInfo);
			if (DocmData.TryBuffInfoById(item.m_id, ref buffInfo))
			{
				item.m_name = buffInfo.name;
			}
			else
			{
				item.m_name = item.m_id.ToString();
			}
			item.m_type = (int)buffJson[3].l;
			item.m_val = (int)buffJson[1].l;
			item.m_display_val = DataUtil.GetBuffRewardRealVal(item.m_type, item.m_val);
			item.m_category = BuffInfoModel.GetBuffRewardCategoryById(item.m_id);
			list.Add(item);
		}
		return list;
	}

	/// <summary>
	/// Unlike the table version, invalid input or an invalid level entry returns an empty list
	/// instead of failing. The level rules match: zero-based, and a negative level reads entry 0
	/// with every value 0.
	/// </summary>
	public static List<BuffReward> ParseBuffRewardListByLevel(JSONObject buff_json, int level)
	{
		List<BuffReward> list = new List<BuffReward>();
		if (!JSONObject.IsValid(buff_json))
		{
			return list;
		}
		JSONObject jsonObject;
		if (level >= 0)
		{
			jsonObject = buff_json[level];
		}
		else
		{
			jsonObject = buff_json[0];
		}
		if (!JSONObject.IsValid(jsonObject))
		{
			return list;
		}
		string key = string.Empty;
		BetterList<string> keys = jsonObject.keys;
		for (int i = 0, count = jsonObject.keys_count; i < count; i++)
		{
			BuffReward item = default(BuffReward);
			key = keys[i];
			JSONObject buffJson = jsonObject[key];
			item.m_id = (int)buffJson[0].l;
			item.m_icon_name = DataUtil.GetIconName(ICON_TYPE.BUFF_SMALL_ICON, item.m_id);
			item.m_type = (int)buffJson[3].l;
			item.m_val = ((level < 0) ? 0 : ((int)buffJson[1].l));
			DocmBaseData.BuffInfo buffInfo = default(DocmBaseData.BuffInfo);
			if (DocmData.TryBuffInfoById(item.m_id, ref buffInfo))
			{
				item.m_name = buffInfo.name;
			}
			else
			{
				item.m_name = item.m_id.ToString();
			}
			item.m_display_val = DataUtil.GetBuffRewardRealVal(item.m_type, item.m_val);
			item.m_category = BuffInfoModel.GetBuffRewardCategoryById(item.m_id);
			list.Add(item);
		}
		return list;
	}

	/// <summary>
	/// Walks a JSON array in order; each element uses index 0 for the id, 1 for the value and 3 for
	/// the type.
	/// </summary>
	public static List<BuffReward> ParseCrystalBuffRewardList(JSONObject buff_list_json)
	{
		List<BuffReward> list = new List<BuffReward>();
		for (int i = 0; i < buff_list_json.list_count; i++)
		{
			BuffReward item = default(BuffReward);
			JSONObject jsonObject = buff_list_json[i];
			item.m_id = (int)jsonObject[0].l;
			item.m_icon_name = DataUtil.GetIconName(ICON_TYPE.BUFF_SMALL_ICON, item.m_id);
			item.m_type = (int)jsonObject[3].l;
			DocmBaseData.BuffInfo buffInfo = default(DocmBaseData.BuffInfo);
			if (DocmData.TryBuffInfoById(item.m_id, ref buffInfo))
			{
				item.m_name = buffInfo.name;
			}
			else
			{
				item.m_name = item.m_id.ToString();
			}
			item.m_val = (int)jsonObject[1].l;
			item.m_display_val = DataUtil.GetBuffRewardRealVal(item.m_type, item.m_val);
			item.m_category = BuffInfoModel.GetBuffRewardCategoryById(item.m_id);
			list.Add(item);
		}
		return list;
	}

	/// <summary>
	/// Fills rk and returns true only when element 1 is positive; otherwise rk stays as passed in
	/// and false is returned. Elements 0 and 1 go to KnightModel.GetKnightBrief.
	/// </summary>
	public static bool ParseKnight(ref KnightBrief rk, JSONObject knight_json)
	{
		if (JSONObject.IsValid(knight_json))
		{
			int num = (int)knight_json[1].l;
			if (num > 0)
			{
				rk = KnightModel.GetKnightBrief((int)knight_json[0].l, num);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Same rule as ParseKnight: element 1 must be positive. Element 0 is read as a string and
	/// element 2 as a number, and all three go to DragonModel.GetDragonBrief.
	/// </summary>
	public static bool ParseDragon(ref DragonBrief rk, JSONObject hero_json)
	{
		if (JSONObject.IsValid(hero_json))
		{
			int num = (int)hero_json[1].l;
			if (num > 0)
			{
				rk = DragonModel.GetDragonBrief(hero_json[0].str, (int)hero_json[2].l, num);
				return true;
			}
		}
		return false;
	}

	public static bool IsRequireMeeted(JSONObject data, int level = 0, float resource_reduction = 0f)
	{
		return DataUtil.ParseRequireList(data, level, resource_reduction).m_check_result != 3;
	}

	/// <summary>
	/// JSON form of the table version. r0[level] is an object with the a0 time (0 when absent), the
	/// a2 gem cap (left 0 when absent) and the row list a1; r1[level] is itself the row list. Bits
	/// of unmet types are ORed as before. Invalid data or a negative level give an empty list rated
	/// 0.
	/// </summary>
	public static CheckRequirement ParseRequireList(JSONObject data, int level = 0, float resource_reduction = 0f)
	{
		ulong num = 0UL;
		List<Requirement> list = new List<Requirement>();
		CheckRequirement result = default(CheckRequirement);
		Requirement item = default(Requirement);
		if (JSONObject.IsValid(data) && level >= 0)
		{
			JSONObject jsonObject = data["r0"];
			if (JSONObject.IsValid(jsonObject) && jsonObject.list_count > level)
			{
				JSONObject levelJson = jsonObject[level];
				result.m_time = ((!levelJson.HasField("a0")) ? 0 : ((int)levelJson["a0"].l));
				if (levelJson.HasField("a2"))
				{
					result.m_max_gem_cost = (int)levelJson["a2"].l;
				}
				JSONObject requireJson = levelJson["a1"];
				for (int i = 0; i < requireJson.list_count; i++)
				{
					item = DataUtil.ParseRequire(requireJson.list_at(i), resource_reduction);
					if (!item.m_meeted)
					{
						num |= 1UL << item.m_type;
					}
					list.Add(item);
				}
			}
			jsonObject = data["r1"];
			if (JSONObject.IsValid(jsonObject) && jsonObject.list_count > level)
			{
				JSONObject forceJson = jsonObject[level];
				for (int j = 0; j < forceJson.list_count; j++)
				{
					item = DataUtil.ParseRequire(forceJson.list_at(j), resource_reduction);
					if (!item.m_meeted)
					{
						num |= 1UL << item.m_type;
					}
					list.Add(item);
				}
			}
		}
		result.m_require_list = list;
		result.m_lack_classify = num;
		result.m_check_result = 0;
		result.m_check_result = DataUtil.GetRequireCheckResult(result.m_lack_classify);
		return result;
	}

	/// <summary>
	/// JSON form of the table version: only r1[level] rows are read, with no reduction, and the
	/// first unmet row rated 3 on its own returns false.
	/// </summary>
	public static bool CheckForceRequire(JSONObject data, int level = 0)
	{
		ulong num = 0UL;
		Requirement item = default(Requirement);
		if (JSONObject.IsValid(data) && level >= 0)
		{
			JSONObject jsonObject = data["r1"];
			if (JSONObject.IsValid(jsonObject) && jsonObject.list_count > level)
			{
				JSONObject levelJson = jsonObject[level];
				for (int i = 0; i < levelJson.list_count; i++)
				{
					item = DataUtil.ParseRequire(levelJson.list_at(i), 0f);
					if (!item.m_meeted)
					{
						num = 1UL << item.m_type;
						if (DataUtil.GetRequireCheckResult(num) == 3)
						{
							return false;
						}
					}
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Same accumulation as ParseRequireList, but without levels: "c" is the object holding a0, a1
	/// and a2, and "d" is the row list itself. Invalid data gives an empty list rated 0.
	/// </summary>
	public static CheckRequirement ParseEquipRequireList(JSONObject data, float resource_reduction = 0f)
	{
		ulong num = 0UL;
		List<Requirement> list = new List<Requirement>();
		CheckRequirement result = default(CheckRequirement);
		Requirement item = default(Requirement);
		if (JSONObject.IsValid(data))
		{
			JSONObject jsonObject = data["c"];
			if (JSONObject.IsValid(jsonObject))
			{
				result.m_time = ((!jsonObject.HasField("a0")) ? 0 : ((int)jsonObject["a0"].l));
				if (jsonObject.HasField("a2"))
				{
					result.m_max_gem_cost = (int)jsonObject["a2"].l;
				}
				JSONObject requireJson = jsonObject["a1"];
				for (int i = 0; i < requireJson.list_count; i++)
				{
					item = DataUtil.ParseRequire(requireJson.list_at(i), resource_reduction);
					if (!item.m_meeted)
					{
						num |= 1UL << item.m_type;
					}
					list.Add(item);
				}
			}
			jsonObject = data["d"];
			if (JSONObject.IsValid(jsonObject))
			{
				for (int j = 0; j < jsonObject.list_count; j++)
				{
					item = DataUtil.ParseRequire(jsonObject.list_at(j), resource_reduction);
					if (!item.m_meeted)
					{
						num |= 1UL << item.m_type;
					}
					list.Add(item);
				}
			}
		}
		result.m_require_list = list;
		result.m_lack_classify = num;
		result.m_check_result = 0;
		result.m_check_result = DataUtil.GetRequireCheckResult(result.m_lack_classify);
		return result;
	}

	/// <summary>
	/// Rates a bitmask of unmet requirement types. The checks run in rising order and each hit
	/// overwrites num, so the highest wins. Bit 3 (value 8, type 3) or bit 43 (type 43) gives 1,
	/// bit 0 (type 0) gives 2, and any bit that is also in forceMask gives 3. Example: mask 9
	/// (types 0 and 3) gives 2 unless one of those bits is in forceMask. An empty mask, or bits
	/// outside all of these, give 0.
	/// </summary>
	public static int GetRequireCheckResult(ulong lack_classify)
	{
		int num = 0;
		ulong forceMask = 498974270161792UL;
		if ((lack_classify & 8UL) != 0UL)
		{
			num = 1;
		}
		if ((lack_classify & 8796093022208UL) != 0UL)
		{
			num = 1;
		}
		if ((lack_classify & 1UL) != 0UL)
		{
			num = 2;
		}
		if ((lack_classify & forceMask) != 0UL)
		{
			num = 3;
		}
		return num;
	}

	/// <summary>
	/// JSON form of the List&lt;int&gt; overload, with the same cases. Type, id and required are
	/// read as long and narrowed to int, and type 43 keeps the raw third value as a long.
	/// </summary>
	public static Requirement ParseRequire(JSONObject data, float resource_reduction = 0f)
	{
		long num = 0L;
		Requirement result = default(Requirement);
		int materialId = 0;
		result.m_type = (int)data[0].l;
		result.m_id = (int)data[1].l;
		result.m_require = (int)data[2].l;
		result.m_is_the_limit = false;
		switch (result.m_type)
		{
		case 0:
			{
				num = ItemModel.GetItemOwn(result.m_id);
				DocmBaseData.Item item = default(DocmBaseData.Item);
				if (DocmData.TryItemById(result.m_id, ref item))
				{
					result.m_name = item.name;
				}
				else
				{
					result.m_name = string.Empty;
				}
				result.m_icon_name = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 19);
				break;
			}
		case 3:
			{
				result.m_reduce_resource = resource_reduction;
				num = ResourceModel.GetTotalResourceById(result.m_id);
				DocmBaseData.Resource resource = default(DocmBaseData.Resource);
				if (!DocmData.TryGetResourceById(result.m_id, ref resource))
				{
					resource.name = string.Empty;
				}
				result.m_name = resource.name;
				result.m_icon_name = DataUtil.GetIconName(ICON_TYPE.RESOURCE_MIN_ICON, result.m_id);
				break;
			}
		case 6:
			num = 0L;
			result.m_name = DocmData.GetLabel(30);
			result.m_icon_name = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 20);
			break;
		case 7:
			{
				num = BuildingModel.GetMaxLevel(result.m_id);
				DocmBaseData.Building building = default(DocmBaseData.Building);
				if (!DocmData.TryBuildingById(result.m_id, ref building))
				{
					building.name = string.Empty;
				}
				result.m_name = building.name;
				result.m_icon_name = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 16);
				break;
			}
		case 8:
			{
				num = ResearchModel.GetLevel(result.m_id);
				DocmBaseData.Research research = default(DocmBaseData.Research);
				if (!DocmData.TryGetResearchById(result.m_id, ref research))
				{
					research.name = string.Empty;
				}
				result.m_name = research.name;
				result.m_icon_name = DataUtil.GetIconName(ICON_TYPE.RESEARCH_CATEGORY_MIN, ResearchModel.GetResearchCategory(result.m_id));
				break;
			}
		case 21:
			{
				num = UserData.GetDragonSkillPoint(result.m_id);
				DocmBaseData.DragonSkill dragonSkill = default(DocmBaseData.DragonSkill);
				result.m_name = "dragon_skill_" + result.m_id;
				if (DocmData.TryDragonSkillById(result.m_id, ref dragonSkill))
				{
					result.m_name = dragonSkill.name;
				}
				result.m_icon_name = DataUtil.GetIconName(ICON_TYPE.DRAGON_SKILL, result.m_id);
				break;
			}
		case 25:
			{
				num = UserData.GetUserMaterialNum(result.m_id);
				EquipData.Matter matter = default(EquipData.Matter);
				if (EquipData.TryMaterialById(result.m_id, ref matter))
				{
					materialId = matter.b[0];
				}
				DocmBaseData.EquipmentMaterial equipmentMaterial = default(DocmBaseData.EquipmentMaterial);
				if (!DocmData.TryEquipmentMaterialById(materialId, ref equipmentMaterial))
				{
					equipmentMaterial.name = "Material name : " + materialId.ToString() + " not exist";
				}
				result.m_name = equipmentMaterial.name;
				result.m_icon_name = DataUtil.GetIconName(ICON_TYPE.EQUIPMENT_MATERIAL, materialId);
				break;
			}
		case 31:
			{
				BuildingAttribute buildingAttrByType = BuildingModel.GetBuildingAttrByType(result.m_id);
				num = BuildingModel.GetMaxLevel(buildingAttrByType.m_id);
				DocmBaseData.Building building = default(DocmBaseData.Building);
				if (!DocmData.TryBuildingById(buildingAttrByType.m_id, ref building))
				{
					building.name = string.Empty;
				}
				result.m_name = building.name;
				result.m_icon_name = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 16);
				break;
			}
		case 36:
			{
				num = UserData.GetMonsterSkillPoint(result.m_id);
				DocmBaseData.DragonMonsterSkill dragonMonsterSkill = default(DocmBaseData.DragonMonsterSkill);
				result.m_name = "monster_skill_" + result.m_id;
				if (DocmData.TryDragonMonsterSkillById(result.m_id, ref dragonMonsterSkill))
				{
					result.m_name = dragonMonsterSkill.name;
				}
				result.m_icon_name = DataUtil.GetIconName(ICON_TYPE.MONSTER_SKILL, result.m_id);
				break;
			}
		case 38:
			{
				num = PlayerModel.Age();
				DocmBaseData.Age age = default(DocmBaseData.Age);
				if (!DocmData.TryAgeById(result.m_id, ref age))
				{
					age.name = result.m_id.ToString();
				}
				result.m_name = age.name;
				break;
			}
		case 39:
			num = long.MaxValue;
			break;
		case 42:
			{
				num = UserData.GetHeroSkillPoint(result.m_id);
				DocmBaseData.LordSkill lordSkill = default(DocmBaseData.LordSkill);
				result.m_name = "hero_skill_" + result.m_id;
				if (DocmData.TryLordSkillById(result.m_id, ref lordSkill))
				{
					result.m_name = lordSkill.name;
				}
				result.m_icon_name = DataUtil.GetIconName(ICON_TYPE.HERO_SKILL, result.m_id);
				break;
			}
		case 43:
			{
				// The raw amount comes straight from the JSON long, while m_require is the reduced
				// amount, as in the List<int> overload.
				result.m_throne_research_resource_require = data[2].l;
				result.m_require = Mathf.CeilToInt((float)result.m_require / (1f + resource_reduction));
				num = 0L;
				DocmBaseData.Resource resource = default(DocmBaseData.Resource);
				if (!DocmData.TryGetResourceById(result.m_id, ref resource))
				{
					resource.name = string.Empty;
				}
				result.m_name = resource.name;
				result.m_icon_name = DataUtil.GetIconName(ICON_TYPE.RESOURCE_MIN_ICON, result.m_id);
				break;
			}
		case 45:
			{
				DragonBrief selfDragonBrief = DragonModel.GetSelfDragonBrief();
				num = selfDragonBrief.m_level;
				result.m_name = DocmData.GetEscLabel(49280, result.m_require.ToString());
				result.m_icon_name = DataUtil.GetIconName(219, 0);
				break;
			}
		case 46:
			num = UserData.GetAssignedDragonSkillPoint();
			result.m_name = DocmData.GetLabel(64032);
			break;
		case 47:
			num = UserData.GetAssignedLordSkillPoint();
			result.m_name = DocmData.GetLabel(64034);
			break;
		case 48:
			num = UserData.GetAssignedMonsterSkillPoint();
			result.m_name = DocmData.GetLabel(64033);
			break;
		case 50:
			num = MatterModel.GetMatterNumByType(0, result.m_id);
			result.m_name = MatterModel.GetMatterName(0, result.m_id);
			result.m_icon_name = MatterModel.GetMatterIcon(0, result.m_id, 0);
			break;
		}
		result.m_own = num;
		if (result.m_type == 43)
		{
			result.m_meeted = (result.m_own >= result.m_throne_research_resource_require);
		}
		else
		{
			result.m_meeted = (result.m_own >= result.m_require);
		}
		return result;
	}

	/// <summary>
	/// Fills one row per requirement. When the counts differ it logs an error and changes nothing.
	/// Otherwise it sorts req_list in place, so the caller's list is reordered. Then, for each row,
	/// it picks the icon or text tab, the limit, met or lack status tab, the texts for the type and
	/// the guide tab. With show_guide false, no guide button is shown.
	/// </summary>
	public static void SetRequireListValues(List<Transform> req_tran_list, List<Requirement> req_list, bool show_guide = true)
	{
		if (req_tran_list.Count != req_list.Count)
		{
			Debug.LogError("SetRequireListValues Count Error");
			return;
		}
		// The sort order comes from GetRequireDisplayOrder; List.Sort is not stable, so rows with
		// equal keys may swap.
		req_list.Sort(delegate(Requirement x, Requirement y)
		{
			int orderX = DataUtil.GetRequireDisplayOrder(x);
			int orderY = DataUtil.GetRequireDisplayOrder(y);
			return orderX.CompareTo(orderY);
		});
		TabGroup tabGroup = new TabGroup();
		for (int i = 0, count = req_list.Count; i < count; i++)
		{
			UITransform uitransform = new UITransform(req_tran_list[i]);
			Requirement requirement = req_list[i];
			// Prepends type, id and own through Util.AddParam to the row's current name; each call
			// adds them again.
			req_tran_list[i].name = Util.AddParam(requirement.m_type) + Util.AddParam(requirement.m_id) + Util.AddParam(requirement.m_own) + req_tran_list[i].name;
			UITransform statusRoot = null;
			UITransform typeDesc = null;
			UITransform typeTabRoot = uitransform["type_tab_root"];
			// One TabGroup is reused for all three tab sets; DelAll clears the previous set before
			// each new one is added.
			tabGroup.DelAll();
			tabGroup.AddTab(typeTabRoot["type_icon_status_root"].transform);
			tabGroup.AddTab(typeTabRoot["type_desc_status_root"].transform);
			// Type 9 shows text only; all other types show an icon with text.
			if (requirement.m_type == 9)
			{
				tabGroup.SetTab(typeTabRoot["type_desc_status_root"].transform);
				typeTabRoot["type_desc_status_root"]["desc"].text = requirement.m_name;
				typeDesc = typeTabRoot["type_desc_status_root"]["desc"];
			}
			else
			{
				tabGroup.SetTab(typeTabRoot["type_icon_status_root"].transform);
				typeDesc = typeTabRoot["type_icon_status_root"]["desc"];
				// Release builds show only the name. Other builds prefix the id, using the mapped
				// building id for type 31.
				if (Const.IS_RELEASE)
				{
					typeTabRoot["type_icon_status_root"]["desc"].text = requirement.m_name;
				}
				else if (requirement.m_type == 31)
				{
					BuildingAttribute buildingAttrByType = BuildingModel.GetBuildingAttrByType(requirement.m_id);
					typeTabRoot["type_icon_status_root"]["desc"].text = buildingAttrByType.m_id.ToString() + ":" + requirement.m_name;
				}
				else
				{
					typeTabRoot["type_icon_status_root"]["desc"].text = requirement.m_id.ToString() + ":" + requirement.m_name;
				}
				// Type 8 shows a fixed ICON_MISSING icon instead of its category icon.
				if (requirement.m_type == 8)
				{
					typeTabRoot["type_icon_status_root"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 17);
				}
				else
				{
					typeTabRoot["type_icon_status_root"]["icon"].icon = requirement.m_icon_name;
				}
				typeTabRoot["type_icon_status_root"]["icon"].limit_tex_size = 50f;
			}
			UITransform ownTabRoot = uitransform["own_tab_root"];
			tabGroup.DelAll();
			tabGroup.AddTab(ownTabRoot["meeted_status_root"].transform);
			tabGroup.AddTab(ownTabRoot["limit_status_root"].transform);
			tabGroup.AddTab(ownTabRoot["lack_status_root"].transform);
			LabelStyle labelStyle = ownTabRoot["meeted_status_root"]["desc"].labelStyle;
			// Limit takes priority over met, then lack. ParseRequire always sets m_is_the_limit to
			// false.
			if (requirement.m_is_the_limit)
			{
				statusRoot = ownTabRoot["limit_status_root"];
				labelStyle = ownTabRoot["limit_status_root"]["desc"].labelStyle;
			}
			else if (requirement.m_meeted)
			{
				statusRoot = ownTabRoot["meeted_status_root"];
				labelStyle = ownTabRoot["meeted_status_root"]["desc"].labelStyle;
			}
			else
			{
				statusRoot = ownTabRoot["lack_status_root"];
				labelStyle = ownTabRoot["lack_status_root"]["desc"].labelStyle;
			}
			tabGroup.SetTab(statusRoot.transform);
			// Texts by type: type 9 puts label 89 before the required number formatted through
			// label 6, and formats own the same way. Types 3 and 43 show comma-grouped amounts
			// after label 89 and hide the type text. Types 7, 8, 31 and 40 use label 6 without
			// label 89, take the status label style and hide the own number. Any other type shows
			// plain numbers, with label 89 before the required one.
			switch (requirement.m_type)
			{
			case 9:
				typeDesc.active = true;
				typeDesc["desc"].labelStyle = LabelStyle.Brown24B;
				uitransform["need_desc"].labelStyle = LabelStyle.Brown24N;
				uitransform["need_desc"].text = DocmData.GetLabel(89) + DocmData.GetEscLabel(6, requirement.m_require.ToString());
				statusRoot["desc"].text = DocmData.GetEscLabel(6, requirement.m_own.ToString());
				break;
			case 3:
			case 43:
				typeDesc.active = false;
				typeDesc["desc"].labelStyle = LabelStyle.Brown24B;
				uitransform["need_desc"].labelStyle = LabelStyle.Brown24N;
				uitransform["need_desc"].text = DocmData.GetLabel(89) + Util.LongValueToCommaString(requirement.m_require);
				statusRoot["desc"].text = Util.LongValueToCommaString(requirement.m_own);
				break;
			case 7:
			case 8:
			case 31:
			case 40:
				typeDesc.active = true;
				typeDesc["desc"].labelStyle = labelStyle;
				uitransform["need_desc"].labelStyle = labelStyle;
				uitransform["need_desc"].text = DocmData.GetEscLabel(6, requirement.m_require.ToString());
				statusRoot["desc"].text = DocmData.GetEscLabel(6, requirement.m_own.ToString());
				statusRoot["desc"].active = false;
				break;
			default:
				typeDesc.active = true;
				typeDesc["desc"].labelStyle = LabelStyle.Brown24B;
				uitransform["need_desc"].labelStyle = LabelStyle.Brown24N;
				uitransform["need_desc"].text = DocmData.GetLabel(89) + requirement.m_require.ToString();
				statusRoot["desc"].text = requirement.m_own.ToString();
				break;
			}
			UITransform guideTabRoot = uitransform["guide_tab_root"];
			tabGroup.DelAll();
			tabGroup.AddTab(guideTabRoot["have_guide_status_root"].transform);
			tabGroup.AddTab(guideTabRoot["no_guide_status_root"].transform);
			// Met or limit rows show the met status; unmet rows show either a guide button or the
			// no-guide state.
			if (requirement.m_meeted || requirement.m_is_the_limit)
			{
				guideTabRoot["meeted_status"].SetTab();
			}
			else
			{
				guideTabRoot["guide_status"].SetTab();
				bool canGuide = true;
				if (requirement.m_type == 0)
				{
					Item itemById = ItemModel.GetItemById(requirement.m_id);
					if (!itemById.m_is_show)
					{
						canGuide = false;
					}
				}
				// A guide is shown only for unmet types 8, 3, 0, 31 and 40, only when show_guide
				// is true, and for items only when the item's m_is_show is set. Types 3 and 0 get
				// label 45; the others get label 88.
				if (show_guide && canGuide && (requirement.m_type == 8 || requirement.m_type == 3 || requirement.m_type == 0 || requirement.m_type == 31 || requirement.m_type == 40))
				{
					tabGroup.SetTab(guideTabRoot["have_guide_status_root"].transform);
					if (requirement.m_type == 3 || requirement.m_type == 0)
					{
						guideTabRoot["have_guide_status_root"]["desc"].text = DocmData.GetLabel(45);
					}
					else if (requirement.m_type == 7)
					{
						guideTabRoot["have_guide_status_root"]["desc"].text = DocmData.GetLabel(16031);
					}
					else
					{
						guideTabRoot["have_guide_status_root"]["desc"].text = DocmData.GetLabel(88);
					}
				}
				else
				{
					tabGroup.SetTab(guideTabRoot["no_guide_status_root"].transform);
				}
			}
			// Row layout: the own tab sits 25.5 to the right of the type tab, and need_desc sits
			// right after the own tab; this runs after the texts are set.
			UiUtil.SetWidgetLeftRight(uitransform["type_tab_root"].transform, uitransform["own_tab_root"].transform, 25.5f, true);
			UiUtil.SetWidgetLeftRight(uitransform["own_tab_root"].transform, uitransform["need_desc"].transform, 0f, true);
			UITransform background = uitransform["bg"];
			// Rows without a bg child skip the depth setup; the depth uses the row index.
			if (background != null)
			{
				UiUtil.SetShadowItemDepth(background.transform, i);
			}
		}
	}

	/// <summary>
	/// Stacks the building description, then the requirement, reward and top-buff sections, each
	/// placed under the previous one, starting from last_info_root. At the top level (m_top_level
	/// equals m_level) only the description shows. Rewards list buffs first, then rewards, in one
	/// pool of rows. bd.m_requirement is sorted in place by SetRequireListValues.
	/// </summary>
	public static void SetRequireDetail(BuildingDetail bd, Transform trans_root, bool is_drop_down = false, Transform last_info_root = null)
	{
		TransContainer transContainer = new TransContainer(trans_root);
		ObjInstantian require_instantian = new ObjInstantian();
		require_instantian.Init(transContainer["require_info_root"]["require_list_root"].transform, 68f, 0f, 1, false);
		ObjInstantian reward_instantian = new ObjInstantian();
		reward_instantian.Init(transContainer["reward_info_root"]["reward_list_root"].transform, 68f, 0f, 1, false);
		ObjInstantian buff_instantian = new ObjInstantian();
		buff_instantian.Init(transContainer["top_buff_info_root"]["top_buff_list_root"].transform, 68f, 0f, 1, false);
		transContainer["building_desc_root"]["building_desc"].text = bd.m_desc;
		UiUtil.SetBackgroundHeight(transContainer["building_desc_root"]["building_desc"].transform, transContainer["building_desc_root"]["desc_bg"].transform, 24, 4f);
		UiUtil.SetWidgetUpDown(last_info_root, transContainer["building_desc_root"].transform, -2f, true);
		last_info_root = transContainer["building_desc_root"].transform;
		if (bd.m_top_level == bd.m_level)
		{
			transContainer["require_info_root"].active = false;
			transContainer["reward_info_root"].active = false;
			transContainer["top_buff_info_root"].active = false;
		}
		else
		{
			transContainer["require_info_root"].active = true;
			transContainer["reward_info_root"].active = true;
			List<Transform> requireList = new List<Transform>();
			// Makes exactly as many rows as there are requirements, which satisfies the count
			// check of SetRequireListValues.
			require_instantian.Instantiate(bd.m_requirement.Count, ref requireList, true);
			DataUtil.SetRequireListValues(requireList, bd.m_requirement, true);
			UiUtil.SetWidgetUpDown(transContainer["require_info_root"]["require_title"].transform, transContainer["require_info_root"]["require_list_root"].transform, 0f, true);
			UiUtil.SetWidgetUpDown(last_info_root, transContainer["require_info_root"].transform, 0f, true);
			last_info_root = transContainer["require_info_root"].transform;
			// One row per buff plus one per reward, the size SetUpgradeRewardsListValues indexes
			// up to.
			int count = bd.m_buff_list.Count + bd.m_reward_list.Count;
			List<Transform> rewardList = new List<Transform>();
			reward_instantian.Instantiate(count, ref rewardList, true);
			DataUtil.SetUpgradeRewardsListValues(rewardList, bd.m_buff_list, bd.m_reward_list);
			UiUtil.SetWidgetUpDown(transContainer["reward_info_root"]["reward_title"].transform, transContainer["reward_info_root"]["reward_list_root"].transform, 0f, true);
			UiUtil.SetWidgetUpDown(last_info_root, transContainer["reward_info_root"].transform, 0f, true);
			last_info_root = transContainer["reward_info_root"].transform;
			// The top-buff section shows only when there are top buffs. It is given an empty
			// reward list, so all its rows are buffs.
			if (bd.m_top_buff_list.Count > 0)
			{
				transContainer["top_buff_info_root"].active = true;
				List<Transform> buffList = new List<Transform>();
				buff_instantian.Instantiate(bd.m_top_buff_list.Count, ref buffList, true);
				DataUtil.SetUpgradeRewardsListValues(buffList, bd.m_top_buff_list, new List<Reward>());
				UiUtil.SetWidgetUpDown(transContainer["top_buff_info_root"]["top_buff_title"].transform, transContainer["top_buff_info_root"]["top_buff_list_root"].transform, 0f, true);
				UiUtil.SetWidgetUpDown(last_info_root, transContainer["top_buff_info_root"].transform, 0f, true);
				last_info_root = transContainer["top_buff_info_root"].transform;
			}
			else
			{
				transContainer["top_buff_info_root"].active = false;
			}
		}
	}

	/// <summary>
	/// A larger score sorts earlier, since the method returns -score and the sort is ascending.
	/// Unmet rows add 10000, so they come before met rows. Type weights: 40 → 9000, 43 → 8000, 9 →
	/// 7000, 8 → 6000, 7 and 31 → 5000, 0 → 3000, 3 → 1000, others 0. Where the id is subtracted,
	/// smaller ids come first. Example: an unmet resource with id 2 scores 10998, and a met item
	/// with id 5 scores 2995. Ids of 1000 or more can cross bands: item id 2500 scores 500, below
	/// resource id 0 at 1000.
	/// </summary>
	private static int GetRequireDisplayOrder(Requirement req)
	{
		int num = 0;
		if (!req.m_meeted)
		{
			num = 10000;
		}
		switch (req.m_type)
		{
		case 0:
			num += 3000 - req.m_id;
			break;
		case 3:
			num += 1000 - req.m_id;
			break;
		case 7:
		case 31:
			num += 5000 - req.m_id;
			break;
		case 8:
			num += 6000;
			break;
		case 9:
			num += 7000;
			break;
		case 40:
			num += 9000 - req.m_id;
			break;
		case 43:
			num += 8000 - req.m_id;
			break;
		}
		return -num;
	}

	/// <summary>
	/// Maps each resource id to the total amount needed for num batches, but only when that total
	/// exceeds what is owned; the value is the full amount, not the shortfall. With need_buff the
	/// amount is divided by (1 + m_reduce_resource) and rounded up. Example: require 500, num 3,
	/// reduction 0.5, own 900 gives 1500 / 1.5 = 1000 &gt; 900, so {id: 1000}. Two type-3 rows with
	/// the same id make Dictionary.Add throw ArgumentException.
	/// </summary>
	public static Dictionary<int, long> GetRequireResourceIdList(List<Requirement> req_list, int num = 1, bool need_buff = false)
	{
		Dictionary<int, long> dictionary = new Dictionary<int, long>();
		using (List<Requirement>.Enumerator enumerator = req_list.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Requirement requirement = enumerator.Current;
				if (requirement.m_type == 3)
				{
					long required = requirement.m_require * num;
					if (need_buff)
					{
						required = Mathf.CeilToInt((float)required / (requirement.m_reduce_resource + 1f));
					}
					if (required > requirement.m_own)
					{
						dictionary.Add(requirement.m_id, required);
					}
				}
			}
		}
		return dictionary;
	}

	/// <summary>
	/// reward_tran_list needs at least buffs + rewards rows. Buffs fill rows 0 to b-1, and rewards
	/// continue at row b, with j restarting at 0. Reward rows get depth i + num, above every buff
	/// row; e.g. 2 buffs and 3 rewards put the rewards in rows 2 to 4 with depths 7 to 9.
	/// </summary>
	public static void SetUpgradeRewardsListValues(List<Transform> reward_tran_list, List<BuffReward> buff_list, List<Reward> reward_list)
	{
		int num = buff_list.Count + reward_list.Count;
		int i = 0;
		for (i = 0; i < buff_list.Count; i++)
		{
			UITransform uitransform = new UITransform(reward_tran_list[i]);
			uitransform["icon"].icon = buff_list[i].m_icon_name;
			uitransform["icon"].clearReward();
			uitransform["icon"].limit_tex_size = 50f;
			if (Const.IS_RELEASE)
			{
				uitransform["desc"].text = DataUtil.GetBuffRewardDesc(buff_list[i]);
			}
			else
			{
				uitransform["desc"].text = buff_list[i].m_id + ":" + DataUtil.GetBuffRewardDesc(buff_list[i]);
			}
			UiUtil.SetShadowItemDepth(uitransform["bg"].transform, i);
		}
		int j = 0;
		while (i < num)
		{
			UITransform rewardTransform = new UITransform(reward_tran_list[i]);
			rewardTransform["icon"].icon = reward_list[j].m_icon_name;
			rewardTransform["icon"].clearReward();
			rewardTransform["icon"].limit_tex_size = 50f;
			if (Const.IS_RELEASE)
			{
				// The name and the comma-grouped count go to label 26 as one parameter string
				// joined by '&', as with the other GetEscLabel calls here.
				rewardTransform["desc"].text = DocmData.GetEscLabel(26, reward_list[j].m_name + "&" + Util.LongValueToCommaString(reward_list[j].m_num));
			}
			else
			{
				rewardTransform["desc"].text = reward_list[j].m_type + ":" + DocmData.GetEscLabel(26, reward_list[j].m_name + "&" + Util.LongValueToCommaString(reward_list[j].m_num));
			}
			UiUtil.SetShadowItemDepth(rewardTransform["bg"].transform, i + num);
			i++;
			j++;
		}
	}

	/// <summary>
	/// Prices a duration in gems using speed-up items. While s_item_list is empty, it is built from
	/// items of function 10001: each reward of type 19 adds an entry with the reward num as the
	/// time and the item's price. The list is then sorted by time, ascending. Once it holds entries
	/// it is never rebuilt. If no item qualifies, it stays empty, the build repeats on each call
	/// and the result is 0.
	/// </summary>
	public static int TimeToGem(int time)
	{
		if (DataUtil.s_item_list.Count == 0)
		{
			List<Item> itemsByFunction = ItemModel.GetItemsByFunction(10001, false, false);
			using (List<Item>.Enumerator enumerator = itemsByFunction.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Item item = enumerator.Current;
					using (List<Reward>.Enumerator rewardEnumerator = item.m_reward_list.GetEnumerator())
					{
						while (rewardEnumerator.MoveNext())
						{
							Reward reward = rewardEnumerator.Current;
							if (reward.m_type == 19)
							{
								DataUtil.s_item_list.Add(new DataUtil.SpeedUpItem(reward.m_num, item.m_price));
							}
						}
					}
				}
			}
			DataUtil.s_item_list.Sort(delegate(DataUtil.SpeedUpItem x, DataUtil.SpeedUpItem y)
			{
				return x.m_time.CompareTo(y.m_time);
			});
		}
		int result = DataUtil.TimeOptimizeGem(time, DataUtil.s_item_list.Count - 1);
		return result;
	}

	/// <summary>
	/// Works greedily from the longest item at idx: it uses that item as many times as fits. For
	/// the remainder it pays the smaller of two costs: the shorter items (found by recursion) or
	/// one more of this item. Example with items (60, 1) and (3600, 20) and time 3700: one 3600
	/// costs 20. The remaining 100 uses one 60 for 1, and the last 40 costs 1 more, so min(2, 20)
	/// adds 2, for a total of 22. Returns 0 for time &lt;= 0 or idx out of range. Every m_time must
	/// be positive, or the loop never ends.
	/// </summary>
	private static int TimeOptimizeGem(int time, int idx)
	{
		int num = 0;
		if (time > 0 && idx >= 0 && idx < DataUtil.s_item_list.Count)
		{
			DataUtil.SpeedUpItem speedUpItem = DataUtil.s_item_list[idx];
			while (time >= speedUpItem.m_time)
			{
				time -= speedUpItem.m_time;
				num += speedUpItem.m_price;
			}
			if (time > 0)
			{
				if (idx > 0)
				{
					num += Mathf.Min(DataUtil.TimeOptimizeGem(time, idx - 1), speedUpItem.m_price);
				}
				else
				{
					num += speedUpItem.m_price;
				}
			}
		}
		return num;
	}

	/// <summary>
	/// Sums the required amounts of type-3 rows, ignoring what is owned, and converts the sum
	/// through basic factor 18.
	/// </summary>
	public static int ResourceToGem(List<Requirement> req_list)
	{
		int result = 0;
		int i = 0;
		long num = 0L;
		while (i < req_list.Count)
		{
			Requirement requirement = req_list[i];
			if (requirement.m_type == 3)
			{
				num += requirement.m_require;
			}
			i++;
		}
		result = Mathf.CeilToInt((float)(num / GameData.GetBasicFactor(18)));
		return result;
	}

	/// <summary>
	/// Same conversion as ResourceToGem, for a single amount.
	/// </summary>
	public static int SingleResourceToGem(int count)
	{
		return Mathf.CeilToInt((float)(count / GameData.GetBasicFactor(18)));
	}

	/// <summary>
	/// Rounds up time / factor 16, e.g. 125 with a factor of 60 gives 3; returns 0 when UserData
	/// reports the exp cap.
	/// </summary>
	public static int BuildingTimeToExp(int time)
	{
		int num = Mathf.CeilToInt((float)time / (float)GameData.GetBasicFactor(16));
		if (UserData.IsUpperLimitExp())
		{
			num = 0;
		}
		return num;
	}

	/// <summary>
	/// Like BuildingTimeToExp, but uses factor 17 and rounds to nearest; Mathf.RoundToInt sends .5
	/// ties to the even number, e.g. 2.5 gives 2.
	/// </summary>
	public static int TrainTimeToExp(int time)
	{
		int num = Mathf.RoundToInt((float)time / (float)GameData.GetBasicFactor(17));
		if (UserData.IsUpperLimitExp())
		{
			num = 0;
		}
		return num;
	}

	/// <summary>
	/// Folds the series into the id as series * 1000 + id, e.g. series 2 and id 15 give 2015; ids
	/// of 1000 or more would overlap the next series.
	/// </summary>
	public static string GetSeriesIconName(ICON_TYPE icon_type, int series, int id)
	{
		return DataUtil.GetIconName((int)icon_type, series * 1000 + id);
	}

	public static string GetIconName(ICON_TYPE icon_type, int id)
	{
		return DataUtil.GetIconName((int)icon_type, id);
	}

	public static string GetIconName(ICON_TYPE icon_type, string name)
	{
		return DataUtil.GetIconName((int)icon_type, name);
	}

	public static List<SelectIconItem> GetIconListByType(ICON_TYPE icon_type, int icon_id_min, int icon_id_max)
	{
		return DataUtil.GetIconListByType((int)icon_type, icon_id_min, icon_id_max);
	}

	/// <summary>
	/// The range is inclusive at both ends; a min greater than the max gives an empty list.
	/// </summary>
	public static List<SelectIconItem> GetIconListByType(int icon_type, int icon_id_min, int icon_id_max)
	{
		List<SelectIconItem> list = new List<SelectIconItem>();
		for (int i = icon_id_min; i <= icon_id_max; i++)
		{
			SelectIconItem item = default(SelectIconItem);
			item.m_id = i;
			item.m_icon_name = DataUtil.GetIconName(icon_type, item.m_id);
			list.Add(item);
		}
		return list;
	}

	public static string GetIconName(int icon_type, string name)
	{
		// Every icon name is "<type>-<name>", e.g. type 35 with name "7" gives "35-7". The leading
		// empty string makes the + a string concatenation.
		return string.Empty + icon_type + "-" + name;
	}

	public static string GetIconName(int icon_type, int id = 0)
	{
		// The id is turned into text and joined the same way.
		return DataUtil.GetIconName(icon_type, id + string.Empty);
	}

	public static string GetCrystalIconName(int icon_type, int id, int level)
	{
		// Three-part name, e.g. 35, 4 and 2 give "35-4-2".
		return string.Concat(new object[]
		{
			string.Empty,
			icon_type,
			"-",
			id,
			"-",
			level
		});
	}

	public static string GetEquipIconName(int icon_type, int pos, int suite, int lv_ui)
	{
		// Four-part name in the form type-pos-suite-lv_ui.
		return string.Concat(new object[]
		{
			string.Empty,
			icon_type,
			"-",
			pos,
			"-",
			suite,
			"-",
			lv_ui
		});
	}

	/// <summary>
	/// Reads an array of counts indexed by troop id, up to the shorter of the array and the troop
	/// table; only positive counts make entries. Stats come from fixed fields of the table row, and
	/// the result is sorted by the row's display order a16. Series 0 uses TROOP icons; any other
	/// series uses EVIL_TROOP with the id series * 1000 + id. Invalid JSON, a non-array or a null
	/// table give an empty list.
	/// </summary>
	public static List<TroopSize> ParseTroopList(JSONObject json_list, int series = 0)
	{
		List<TroopSize> list = new List<TroopSize>();
		List<GameBaseData.Troop> troopList = GameData.GetTroopList();
		if (troopList != null && JSONObject.IsValid(json_list))
		{
			if (json_list.type == JSONObject.Type.ARRAY)
			{
				int count = Mathf.Min(json_list.list_count, troopList.Count);
				for (int i = 0; i < count; i++)
				{
					int troopNum = (int)json_list[i].l;
					if (troopNum > 0)
					{
						TroopSize item = default(TroopSize);
						item.m_id = i;
						item.m_num = troopNum;
						GameBaseData.Troop troop = troopList[i];
						item.m_force = troop.a.a9;
						item.m_tier = troop.a.a6;
						item.m_ethnicity = troop.a.a23;
						item.m_category = troop.a.a5;
						if (series == 0)
						{
							item.m_icon_name = DataUtil.GetIconName(ICON_TYPE.TROOP, item.m_id);
						}
						else
						{
							item.m_icon_name = DataUtil.GetIconName(ICON_TYPE.EVIL_TROOP, series * 1000 + item.m_id);
						}
						DocmBaseData.Troop docmTroop = default(DocmBaseData.Troop);
						if (!DocmData.TryGetTroopById(item.m_id, ref docmTroop))
						{
							docmTroop.name = item.m_id.ToString();
						}
						item.m_name = docmTroop.name;
						item.m_display_order = troop.a.a16;
						list.Add(item);
					}
				}
			}
		}
		list.Sort(delegate(TroopSize x, TroopSize y)
		{
			return x.m_display_order.CompareTo(y.m_display_order);
		});
		return list;
	}

	/// <summary>
	/// Same as ParseTroopList, but for the fort table and always with CITY_WALL icons.
	/// </summary>
	public static List<TroopSize> ParseCitywallList(JSONObject json_list)
	{
		List<TroopSize> list = new List<TroopSize>();
		List<GameBaseData.Fort> fortList = GameData.GetFortList();
		if (fortList != null && JSONObject.IsValid(json_list))
		{
			if (json_list.type == JSONObject.Type.ARRAY)
			{
				int count = Mathf.Min(json_list.list_count, fortList.Count);
				for (int i = 0; i < count; i++)
				{
					int fortNum = (int)json_list[i].l;
					if (fortNum > 0)
					{
						TroopSize item = default(TroopSize);
						item.m_id = i;
						item.m_num = fortNum;
						GameBaseData.Fort fort = fortList[i];
						item.m_force = fort.a.a9;
						item.m_icon_name = DataUtil.GetIconName(ICON_TYPE.CITY_WALL, item.m_id);
						item.m_tier = fort.a.a6;
						item.m_ethnicity = fort.a.a23;
						item.m_category = fort.a.a5;
						DocmBaseData.Fort docmFort = default(DocmBaseData.Fort);
						if (!DocmData.TryFortById(item.m_id, ref docmFort))
						{
							docmFort.name = item.m_id.ToString();
						}
						item.m_name = docmFort.name;
						item.m_display_order = fort.a.a16;
						list.Add(item);
					}
				}
			}
		}
		list.Sort(delegate(TroopSize x, TroopSize y)
		{
			return x.m_display_order.CompareTo(y.m_display_order);
		});
		return list;
	}

	/// <summary>
	/// Adds the counts of all entries; an empty list gives 0.
	/// </summary>
	public static int GetTotalTroopNum(List<TroopSize> ts_list)
	{
		int num = 0;
		for (int i = 0; i < ts_list.Count; i++)
		{
			num += ts_list[i].m_num;
		}
		return num;
	}

	/// <summary>
	/// Each count is weighted by TrainModel's load for the troop id.
	/// </summary>
	public static int GetTotalTroopLoad(List<TroopSize> ts_list)
	{
		int num = 0;
		for (int i = 0; i < ts_list.Count; i++)
		{
			TroopSize troopSize = ts_list[i];
			int troopLoad = TrainModel.GetTroopLoad(troopSize.m_id);
			num += ts_list[i].m_num * troopLoad;
		}
		return num;
	}

	/// <summary>
	/// Each count is weighted by the entry's own m_force.
	/// </summary>
	public static long GetTotalTroopForce(List<TroopSize> ts_list)
	{
		long num = 0L;
		using (List<TroopSize>.Enumerator enumerator = ts_list.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				TroopSize troopSize = enumerator.Current;
				num += troopSize.m_num * troopSize.m_force;
			}
		}
		return num;
	}

	/// <summary>
	/// Index i of the array is the resource id. It also indexes DocmData's resource list, which
	/// must be at least as long as the array.
	/// </summary>
	public static List<Resource> ParseResourceList(JSONObject json_list)
	{
		List<Resource> list = new List<Resource>();
		List<DocmBaseData.Resource> resourceList = DocmData.GetResourceList();
		if (resourceList != null && JSONObject.IsValid(json_list))
		{
			if (json_list.type == JSONObject.Type.ARRAY)
			{
				int list_count = json_list.list_count;
				for (int i = 0; i < list_count; i++)
				{
					Resource item = default(Resource);
					item.m_id = i;
					item.m_name = resourceList[i].name;
					item.m_own = json_list[i].l;
					item.m_icon_name = DataUtil.GetIconName(ICON_TYPE.RESOURCE_MIN_ICON, item.m_id);
					list.Add(item);
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Same as ParseResourceList, but with RESOURCE icons in place of RESOURCE_MIN_ICON.
	/// </summary>
	public static List<Resource> ParseScoutResourceList(JSONObject json_list)
	{
		List<Resource> list = new List<Resource>();
		List<DocmBaseData.Resource> resourceList = DocmData.GetResourceList();
		if (JSONObject.IsValid(json_list))
		{
			if (json_list.type == JSONObject.Type.ARRAY)
			{
				int list_count = json_list.list_count;
				for (int i = 0; i < list_count; i++)
				{
					Resource item = default(Resource);
					item.m_id = i;
					item.m_name = resourceList[i].name;
					item.m_own = json_list[i].l;
					item.m_icon_name = DataUtil.GetIconName(ICON_TYPE.RESOURCE, item.m_id);
					list.Add(item);
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Reads an object whose values are [id, level] pairs; the keys themselves are ignored. The
	/// result is sorted by id, then by level from high to low; e.g. (5,3), (2,1), (5,7) gives
	/// (2,1), (5,7), (5,3).
	/// </summary>
	public static List<BuildingBasic> ParseBuildingBasicList(JSONObject json_list)
	{
		List<BuildingBasic> list = new List<BuildingBasic>();
		Dictionary<int, GameBaseData.Building> buildingDict = GameData.GetBuildingDict();
		Dictionary<int, DocmBaseData.Building> docmBuildingDict = DocmData.GetBuildingDict();
		if (buildingDict != null && docmBuildingDict != null && JSONObject.IsValid(json_list))
		{
			if (json_list.type == JSONObject.Type.OBJECT)
			{
				int list_count = json_list.list_count;
				BetterList<string> keys = json_list.keys;
				for (int i = 0; i < list_count; i++)
				{
					BuildingBasic item = default(BuildingBasic);
					JSONObject jsonObject = json_list[keys[i]];
					item.m_id = (int)jsonObject[0].l;
					item.m_level = (int)jsonObject[1].l;
					item.m_name = BuildingModel.GetBuildingName(item.m_id);
					item.m_icon_name = BuildingModel.GetBuildingIcon(item.m_id);
					list.Add(item);
				}
			}
		}
		list.Sort(delegate(BuildingBasic x, BuildingBasic y)
		{
			int compare = x.m_id.CompareTo(y.m_id);
			if (compare == 0)
			{
				compare = y.m_level.CompareTo(x.m_level);
			}
			return compare;
		});
		return list;
	}

	/// <summary>
	/// Each element is [buff id, bound]. json_list must be valid, and the result is sorted by
	/// BuffInfoModel's display order.
	/// </summary>
	public static List<BuffBasic> ParseBuffList(JSONObject json_list)
	{
		List<BuffBasic> list = new List<BuffBasic>();
		for (int i = 0; i < json_list.list_count; i++)
		{
			JSONObject json = json_list[i];
			BuffBasic item = default(BuffBasic);
			item.m_buff_id = (int)json[0].l;
			item.m_buff_bound = (int)json[1].l;
			item.m_buff_name = BuffInfoModel.GetBuffName(item.m_buff_id);
			item.m_buff_bound_type = BuffInfoModel.GetBuffRewardTypeById(item.m_buff_id);
			item.m_display_order = BuffInfoModel.GetBuffDisplayOrderById(item.m_buff_id);
			list.Add(item);
		}
		list.Sort(delegate(BuffBasic x, BuffBasic y)
		{
			return x.m_display_order.CompareTo(y.m_display_order);
		});
		return list;
	}

	/// <summary>
	/// Reads an array of levels indexed by research id, up to the shortest of the array, the text
	/// list and the dict. The dict is indexed by position i, so it needs the keys 0 to n-1. An
	/// entry is kept only when its level is above 0, a6 is 1 and category a2 is not 1.
	/// </summary>
	public static List<ResearchBasic> ParseResearchBasicList(JSONObject json_list)
	{
		List<ResearchBasic> list = new List<ResearchBasic>();
		Dictionary<int, GameBaseData.Research> researchDict = GameData.GetResearchDict();
		List<DocmBaseData.Research> researchList = DocmData.GetResearchDict();
		if (researchDict != null && researchList != null && JSONObject.IsValid(json_list))
		{
			if (json_list.type == JSONObject.Type.ARRAY)
			{
				int num = json_list.list_count;
				num = Mathf.Min(num, researchList.Count);
				num = Mathf.Min(num, researchDict.Count);
				for (int i = 0; i < num; i++)
				{
					ResearchBasic researchBasic = default(ResearchBasic);
					researchBasic.m_id = i;
					GameBaseData.Research research = researchDict[researchBasic.m_id];
					researchBasic.m_category = research.a.a2;
					researchBasic.m_need_show_level_buff = (research.a.a6 == 1);
					researchBasic.m_level = (int)json_list[i].l;
					if (researchBasic.m_level > 0 && researchBasic.m_need_show_level_buff && researchBasic.m_category != 1)
					{
						researchBasic.m_name = researchList[researchBasic.m_id].name;
						researchBasic.m_icon_name = DataUtil.GetIconName(ICON_TYPE.RESEARCH, researchBasic.m_id);
						list.Add(researchBasic);
					}
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Swaps quotes and Environment.NewLine for placeholder tokens, and ReFormatString reverses it.
	/// Where NewLine is "\r\n", a lone "\n" is left as is. Text that already holds a token comes
	/// back changed by the reverse step.
	/// </summary>
	public static string FormatString(string str)
	{
		str = str.Replace("\"", "$QUOTATION$");
		str = str.Replace(Environment.NewLine, "$RETURN$");
		return str;
	}

	public static string ReFormatString(string str)
	{
		str = str.Replace("$QUOTATION$", "\"");
		str = str.Replace("$RETURN$", Environment.NewLine);
		return str;
	}

	/// <summary>
	/// Formats a buff value by type: 0 as a comma-grouped count, 2 as "-" plus the value in seconds
	/// as H:M:S, and anything else as value / 100, e.g. 1550 gives 15.5. The text goes into the
	/// buff's num_desc label, or into the id as text when the buff has no entry.
	/// </summary>
	public static string GetBuffRewardNum(BuffReward br)
	{
		string result = string.Empty;
		if (br.m_type == 0)
		{
			DocmBaseData.BuffInfo buffInfo = default(DocmBaseData.BuffInfo);
			if (!DocmData.TryBuffInfoById(br.m_id, ref buffInfo))
			{
				buffInfo.num_desc = br.m_id.ToString();
			}
			result = DocmData.GetEscLabel(buffInfo.num_desc, Util.LongValueToCommaString(br.m_val));
		}
		else if (br.m_type == 2)
		{
			result = "-" + Util.SecToHMS((int)br.m_val);
		}
		else
		{
			float num = (float)br.m_val / 100f;
			DocmBaseData.BuffInfo buffInfo = default(DocmBaseData.BuffInfo);
			if (!DocmData.TryBuffInfoById(br.m_id, ref buffInfo))
			{
				buffInfo.num_desc = br.m_id.ToString();
			}
			result = DocmData.GetEscLabel(buffInfo.num_desc, num.ToString());
		}
		return result;
	}

	/// <summary>
	/// Same three formats as GetBuffRewardNum, but through the buff's reward label, and type 2 has
	/// no leading minus.
	/// </summary>
	public static string GetBuffRewardDesc(BuffReward br)
	{
		DocmBaseData.BuffInfo buffInfo = default(DocmBaseData.BuffInfo);
		if (!DocmData.TryBuffInfoById(br.m_id, ref buffInfo))
		{
			buffInfo.reward = br.m_id.ToString();
		}
		string key = buffInfo.reward;
		string result;
		if (br.m_type == 0)
		{
			result = DocmData.GetEscLabel(key, Util.LongValueToCommaString(br.m_val));
		}
		else if (br.m_type == 2)
		{
			result = DocmData.GetEscLabel(key, Util.SecToHMS((int)br.m_val));
		}
		else
		{
			float num = (float)br.m_val / 100f;
			result = DocmData.GetEscLabel(key, num.ToString());
		}
		return result;
	}

	/// <summary>
	/// Returns the raw reward label text, not a formatted value; returns the id as text when the
	/// buff is missing.
	/// </summary>
	public static string GetBuffRewardDesc(int buff_id)
	{
		DocmBaseData.BuffInfo buffInfo = default(DocmBaseData.BuffInfo);
		string result;
		if (DocmData.TryBuffInfoById(buff_id, ref buffInfo))
		{
			result = buffInfo.reward;
		}
		else
		{
			result = buff_id.ToString();
		}
		return result;
	}

	/// <summary>
	/// Takes the parts separately; type 0 uses plain ToString here, without comma grouping.
	/// </summary>
	public static string GetBuffRewardDesc(int id, int type, int val)
	{
		DocmBaseData.BuffInfo buffInfo = default(DocmBaseData.BuffInfo);
		if (!DocmData.TryBuffInfoById(id, ref buffInfo))
		{
			buffInfo.reward = id.ToString();
		}
		string key = buffInfo.reward;
		string result;
		if (type == 0)
		{
			result = DocmData.GetEscLabel(key, val.ToString());
		}
		else if (type == 2)
		{
			result = DocmData.GetEscLabel(key, Util.SecToHMS(val));
		}
		else
		{
			result = DocmData.GetEscLabel(key, ((float)val / 100f).ToString());
		}
		return result;
	}

	/// <summary>
	/// Type 0 keeps the value, type 2 negates it (300 gives -300), and anything else divides by 100
	/// (1550 gives 15.5).
	/// </summary>
	public static float GetBuffRewardRealVal(int type, long val)
	{
		if (type == 0)
		{
			return (float)val;
		}
		if (type == 2)
		{
			return (float)(val * -1L);
		}
		return (float)val * 1f / 100f;
	}

	/// <summary>
	/// Picks a label by magnitude band: 1–9, 10–19, 20–99, 100–999 and so on, up to 1000000 and
	/// above. Zero or a negative number gives an empty string.
	/// </summary>
	public static string GetTroopNumDesc(int troop_num)
	{
		if (troop_num >= 1 && troop_num <= 9)
		{
			return DocmData.GetLabel(23024);
		}
		if (troop_num >= 10 && troop_num <= 19)
		{
			return DocmData.GetLabel(23025);
		}
		if (troop_num >= 20 && troop_num <= 99)
		{
			return DocmData.GetLabel(23026);
		}
		if (troop_num >= 100 && troop_num <= 999)
		{
			return DocmData.GetLabel(23023);
		}
		if (troop_num >= 1000 && troop_num <= 9999)
		{
			return DocmData.GetLabel(23022);
		}
		if (troop_num >= 10000 && troop_num <= 99999)
		{
			return DocmData.GetLabel(23027);
		}
		if (troop_num >= 100000 && troop_num <= 999999)
		{
			return DocmData.GetLabel(23028);
		}
		if (troop_num >= 1000000)
		{
			return DocmData.GetLabel(23029);
		}
		return string.Empty;
	}

	/// <summary>
	/// True when a and b share any bit, e.g. 6 and 3 share the bit 2.
	/// </summary>
	public static bool CheckIntAndRes(int a, int b)
	{
		int num = a & b;
		return num != 0;
	}

	/// <summary>
	/// True when src has every bit of target; a target of 0 is always contained.
	/// </summary>
	public static bool CheckIntContain(int src, int target)
	{
		return (src & target) == target;
	}

	/// <summary>
	/// Formats through the num_desc label, but val 0 returns "0" without a label. Type 0 is
	/// comma-grouped and type 2 is H:M:S. Any other type is val / 100, built from its integer and
	/// fraction parts: 1507 gives "15" and 0.07, split at '.', so "15.07".
	/// </summary>
	public static string GetBuffNumDesc(int id, int type, int val)
	{
		string result = string.Empty;
		DocmBaseData.BuffInfo buffInfo = default(DocmBaseData.BuffInfo);
		if (!DocmData.TryBuffInfoById(id, ref buffInfo))
		{
			buffInfo.num_desc = id.ToString();
		}
		string key = buffInfo.num_desc;
		if (val == 0)
		{
			return "0";
		}
		if (type == 0)
		{
			result = DocmData.GetEscLabel(key, Util.LongValueToCommaString(val));
		}
		else if (type == 2)
		{
			result = DocmData.GetEscLabel(key, Util.SecToHMS(val));
		}
		else
		{
			int num = val / 100;
			string text = Util.LongValueToCommaString(num);
			if (val % 100 != 0)
			{
				string[] parts = ((float)(val % 100) / 100f).ToString().Split(new char[]
				{
					'.'
				});
				text = text + "." + parts[1];
			}
			result = DocmData.GetEscLabel(key, text);
		}
		return result;
	}

	public static void SetRedTipInfo(Transform label_tran, Transform bg_tran)
	{
		// Widens the background to the label width + 20, but never below its own height, so short
		// text gets at least a square. IS_ART selects a UITexture background; otherwise a UISprite
		// is used.
		UILabel label = label_tran.GetComponent<UILabel>();
		if (Const.IS_ART)
		{
			UITexture texture = bg_tran.GetComponent<UITexture>();
			texture.type = UIBasicSprite.Type.Sliced;
			texture.width = Mathf.Max(texture.height, label.width + 20);
		}
		else
		{
			UISprite sprite = bg_tran.GetComponent<UISprite>();
			sprite.type = UIBasicSprite.Type.Sliced;
			sprite.width = Mathf.Max(sprite.height, label.width + 20);
		}
	}

	/// <summary>
	/// Same as SetRedTipInfo, with the padding passed in.
	/// </summary>
	public static void SetLabelBG(Transform label_tran, Transform bg_tran, int offset)
	{
		UILabel label = label_tran.GetComponent<UILabel>();
		if (Const.IS_ART)
		{
			UITexture texture = bg_tran.GetComponent<UITexture>();
			texture.type = UIBasicSprite.Type.Sliced;
			texture.width = Mathf.Max(texture.height, label.width + offset);
		}
		else
		{
			UISprite sprite = bg_tran.GetComponent<UISprite>();
			sprite.type = UIBasicSprite.Type.Sliced;
			sprite.width = Mathf.Max(sprite.height, label.width + offset);
		}
	}

	/// <summary>
	/// Places the first sprite and the first label side by side, 4 apart. It then moves inner_tran
	/// so its content bounds are centred at x 0 of the parent. The bounds are relative to
	/// inner_tran, so the result does not depend on its old x.
	/// </summary>
	public static void SetBtnInnerInfo(Transform inner_tran)
	{
		Transform spriteTransform = inner_tran.GetComponentInChildren<UIBasicSprite>(true).transform;
		Transform labelTransform = inner_tran.GetComponentInChildren<UILabel>(true).transform;
		UiUtil.SetWidgetLeftRight(spriteTransform, labelTransform, 4f, true);
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(inner_tran, true);
		Vector3 localPosition = inner_tran.localPosition;
		localPosition.x = -bounds.center.x;
		inner_tran.localPosition = localPosition;
	}

	public static int GetConsumeRemind()
	{
		return GameData.GetBasicFactor(82);
	}

	/// <summary>
	/// Adds the total of buff 91 to basic factor 37.
	/// </summary>
	public static int GetFreeInstantTime()
	{
		int totalBuff = BuffModel.GetTotalBuff(91, true);
		return totalBuff + GameData.GetBasicFactor(37);
	}

	/// <summary>
	/// Sorts descending by tier*100 - category*10 - ethnicity: higher tier first, then lower
	/// category, then lower ethnicity. This holds as long as category*10 + ethnicity stays under
	/// 100 and ethnicity under 10. Example: tier 3, category 0, ethnicity 5 scores 295 and comes
	/// before tier 3, category 1, ethnicity 2, which scores 288.
	/// </summary>
	public static void SortTroop(ref List<TroopSize> troop_list)
	{
		troop_list.Sort(delegate(TroopSize x, TroopSize y)
		{
			int orderY = y.m_tier * 100 - y.m_category * 10 - y.m_ethnicity;
			int orderX = x.m_tier * 100 - x.m_category * 10 - x.m_ethnicity;
			return orderY.CompareTo(orderX);
		});
	}

	/// <summary>
	/// Sorts descending by tier*1000 - display order: higher tier first, then smaller display
	/// order, while display orders stay under 1000.
	/// </summary>
	public static void SortTrap(ref List<TroopSize> troop_list)
	{
		troop_list.Sort(delegate(TroopSize x, TroopSize y)
		{
			int orderY = y.m_tier * 1000 - y.m_display_order;
			int orderX = x.m_tier * 1000 - x.m_display_order;
			return orderY.CompareTo(orderX);
		});
	}

	/// <summary>
	/// Only names from another kingdom than the player's own carry the kingdom id. With an
	/// alliance, the name goes through label 139 (kingdom&amp;alliance&amp;name) or label 76
	/// (alliance&amp;name). Without an alliance, a name from the player's own kingdom is returned
	/// unchanged.
	/// </summary>
	public static string GetFullUserName(string name, int kindom_id, string al_name = "", bool has_al = false)
	{
		if (has_al)
		{
			if (kindom_id != PlayerModel.GetSelfPlayerDetail().m_kindom_id)
			{
				name = DocmData.GetEscLabel(139, string.Concat(new string[]
				{
					kindom_id.ToString(),
					"&",
					al_name,
					"&",
					name
				}));
			}
			else
			{
				name = DocmData.GetEscLabel(76, al_name + "&" + name);
			}
		}
		else if (kindom_id != PlayerModel.GetSelfPlayerDetail().m_kindom_id)
		{
			name = DocmData.GetEscLabel(142, kindom_id.ToString() + "&" + name);
		}
		return name;
	}

	/// <summary>
	/// Speed-up items for TimeToGem, sorted by m_time ascending so the last entry covers the
	/// longest time; filled once and shared by every call.
	/// </summary>
	private static List<DataUtil.SpeedUpItem> s_item_list = new List<DataUtil.SpeedUpItem>();

	/// <summary>
	/// One speed-up item: the time it covers and its gem price, as read by TimeToGem.
	/// </summary>
	public struct SpeedUpItem
	{
		public SpeedUpItem(int time, int price)
		{
			this.m_time = time;
			this.m_price = price;
		}

		public int m_time;

		public int m_price;
	}
}

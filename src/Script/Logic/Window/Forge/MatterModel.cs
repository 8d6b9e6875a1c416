/*
 * Builds Matter objects for the five forge matter types by joining three sources: definitions from
 * EquipData, the player's owned counts from UserData, and names and descriptions from DocmData.
 * GetMatterDict and GetOwnJson pick the source for a type. GetOwnDict turns the owned JSON into an
 * id-to-count map, and ParseMatter reads fixed slots of a definition's b and c lists into one
 * Matter. The list methods parse every owned entry with a positive count and a known definition,
 * apply an optional predicate and sort the result. Nothing is cached, so every call rebuilds the
 * dictionaries from the current data.
 */
using System.Collections.Generic;
using UnityEngine;

/*
 * 锻造材料（材料、灵魂、部件、水晶、特殊水晶）
 * 定义读 EquipData 的 equip_* 表：b = [基础id, 等级, 系列/部位, 排序]，c = [升级后id, 合成耗时, 合成金币]，buff = 属性
 * 拥有数量读 svr_material / svr_soul / svr_parts / svr_crystal / svr_sp_crystal
 * 材料 id = 基础id * 10 + 等级（EquipmentModel.LevelTypelToId）
 * */
public class MatterModel
{
	// 背包/镶嵌界面的水晶筛选需要重置
	public static bool need_reset_crystal_pack_filter = false;
	public static bool need_reset_crystal_inlay_filter = false;

	/// <summary>
	/// These are slot indices into a definition's b and c lists. They are always read through
	/// GetListValue, so a short list yields 0 instead of throwing.
	/// </summary>
	const int B_BASE_ID = 0;
	const int B_LEVEL = 1;
	const int B_SERIES = 2;
	const int B_ORDER = 3;
	const int C_UPGRADE_ID = 0;
	const int C_COST_TIME = 1;
	const int C_COST_GOLD = 2;

	/// <summary>
	/// An unknown type yields a new empty dictionary, so lookups simply miss and GetMatterById
	/// returns its -1 marker.
	/// </summary>
	static Dictionary<int, EquipData.Matter> GetMatterDict(int matter_type)
	{
		switch (matter_type)
		{
			case (int)MATTER_TYPE.MATERIAL:
				return EquipData.GetMaterialDict();
			case (int)MATTER_TYPE.SOUL:
				return EquipData.GetSoulDict();
			case (int)MATTER_TYPE.PARTS:
				return EquipData.GetPartsDict();
			case (int)MATTER_TYPE.CRYSTAL:
				return EquipData.GetCrystalDict();
			case (int)MATTER_TYPE.SPECIAL_CRYSTAL:
				return EquipData.GetSpecialCrystalDict();
		}
		return new Dictionary<int, EquipData.Matter>();
	}

	/// <summary>
	/// An unknown type yields null here.
	/// </summary>
	static JSONObject GetOwnJson(int matter_type)
	{
		switch (matter_type)
		{
			case (int)MATTER_TYPE.MATERIAL:
				return UserData.GetMaterialJson();
			case (int)MATTER_TYPE.SOUL:
				return UserData.GetSoulJson();
			case (int)MATTER_TYPE.PARTS:
				return UserData.GetPartsJson();
			case (int)MATTER_TYPE.CRYSTAL:
				return UserData.GetCrystalJson();
			case (int)MATTER_TYPE.SPECIAL_CRYSTAL:
				return UserData.GetSpecialCrystalJson();
		}
		return null;
	}

	// 拥有数量：{"id": 数量} 或 [[id, 数量], ...]
	static Dictionary<int, int> GetOwnDict(int matter_type)
	{
		Dictionary<int, int> own_dict = new Dictionary<int, int>();
		JSONObject json = GetOwnJson(matter_type);
		if (!JSONObject.IsValid(json))
			return own_dict;
		// The object form is keyed by id strings; keys that are not integers are skipped. For
		// example, {"1013": 5} gives {1013: 5}.
		if (json.IsObject())
		{
			BetterList<string> keys = json.keys;
			for (int i = 0; i < keys.size; ++i)
			{
				int id;
				if (int.TryParse(keys[i], out id))
					own_dict[id] = (int)json[keys[i]].l;
			}
		}
		else if (json.IsArray())
		{
			// In the array form, pairs with fewer than two entries are skipped and a repeated id
			// keeps its last count. For example, [[1013,5],[1013,2]] gives {1013: 2}.
			for (int i = 0, len = json.list_count; i < len; ++i)
			{
				JSONObject item = json[i];
				if (item.list_count >= 2)
					own_dict[(int)item[0].l] = (int)item[1].l;
			}
		}
		return own_dict;
	}

	/// <summary>
	/// Returns 0 for a null list or an index outside it.
	/// </summary>
	static int GetListValue(List<int> list, int idx)
	{
		if (list == null || idx < 0 || idx >= list.Count)
			return 0;
		return list[idx];
	}

	static Matter ParseMatter(int matter_type, int id, EquipData.Matter data, int num)
	{
		Matter matter = new Matter();
		matter.m_matter_type = matter_type;
		matter.m_id = id;
		matter.m_num = num;
		int base_id = GetListValue(data.b, B_BASE_ID);
		// m_type holds the base id rather than a separate kind, and the list filters below match
		// on it.
		matter.m_type = base_id;
		matter.m_level = GetListValue(data.b, B_LEVEL);
		matter.m_series_id = GetListValue(data.b, B_SERIES);
		matter.m_display_order = GetListValue(data.b, B_ORDER);
		matter.m_upgrade_id = GetListValue(data.c, C_UPGRADE_ID);
		matter.m_cost_time = GetListValue(data.c, C_COST_TIME);
		matter.m_cost_gold = GetListValue(data.c, C_COST_GOLD);
		// A matter counts as combinable only when its definition names a positive upgrade id.
		matter.m_can_combine = matter.m_upgrade_id > 0;
		matter.m_name = GetBaseName(matter_type, base_id, out matter.m_desc);
		matter.m_icon_name = GetMatterIcon(matter_type, base_id, matter.m_level);
		// The quality icon is chosen by level alone, so the same level shows the same frame across
		// all types.
		matter.m_quality_icon = DataUtil.GetIconName(ICON_TYPE.EQUIPMENT_QUALITY, matter.m_level);
		matter.m_ebb_list = ParseBuffList(data.buff);
		return matter;
	}

	/// <summary>
	/// Each buff holds a single value, so the minimum and maximum are equal. A null dict gives an
	/// empty list rather than null.
	/// </summary>
	static List<EquipBuffBrief> ParseBuffList(GameBaseData.BuffDict buff_dict)
	{
		List<EquipBuffBrief> list = new List<EquipBuffBrief>();
		if (buff_dict.dict == null)
			return list;
		foreach (KeyValuePair<int, GameBaseData.Buff> pair in buff_dict.dict)
		{
			EquipBuffBrief ebb = new EquipBuffBrief();
			ebb.m_id = pair.Key;
			List<int> buff = pair.Value.list;
			int val = GetListValue(buff, GameBaseData.Buff.IDX_VAL);
			ebb.m_min_num = val;
			ebb.m_max_num = val;
			ebb.m_type = GetListValue(buff, GameBaseData.Buff.IDX_TYPE);
			ebb.m_name = BuffInfoModel.GetBuffName(ebb.m_id);
			ebb.m_buff_equip_attr = BuffInfoModel.GetBuffEquipAttributeById(ebb.m_id);
			list.Add(ebb);
		}
		return list;
	}

	/// <summary>
	/// When the document lookup fails, both the name and desc are empty. Parts never set desc, so
	/// it stays empty for them.
	/// </summary>
	static string GetBaseName(int matter_type, int base_id, out string desc)
	{
		desc = string.Empty;
		switch (matter_type)
		{
			case (int)MATTER_TYPE.MATERIAL:
				{
					DocmBaseData.EquipmentMaterial doc = new DocmBaseData.EquipmentMaterial();
					if (DocmData.TryEquipmentMaterialById(base_id, ref doc))
					{
						desc = doc.desc;
						return doc.name;
					}
					break;
				}
			case (int)MATTER_TYPE.SOUL:
				{
					DocmBaseData.EquipmentSubSeries doc = new DocmBaseData.EquipmentSubSeries();
					if (DocmData.TryEquipmentSubSeriesById(base_id, ref doc))
					{
						desc = doc.desc;
						return doc.name;
					}
					break;
				}
			case (int)MATTER_TYPE.PARTS:
				{
					DocmBaseData.EquipmentParts doc = new DocmBaseData.EquipmentParts();
					if (DocmData.TryEquipmentPartsById(base_id, ref doc))
						return doc.name;
					break;
				}
			case (int)MATTER_TYPE.CRYSTAL:
				{
					DocmBaseData.EquipmentCrystal doc = new DocmBaseData.EquipmentCrystal();
					if (DocmData.TryEquipmentCrystalById(base_id, ref doc))
					{
						desc = doc.desc;
						return doc.name;
					}
					break;
				}
			case (int)MATTER_TYPE.SPECIAL_CRYSTAL:
				{
					DocmBaseData.EquipmentSpecialCrystal doc = new DocmBaseData.EquipmentSpecialCrystal();
					if (DocmData.TryEquipmentSpecialCrystalById(base_id, ref doc))
					{
						desc = doc.desc;
						return doc.name;
					}
					break;
				}
		}
		return string.Empty;
	}

	/// <summary>
	/// 按 id 取材料，不存在时 m_id 为 -1
	/// </summary>
	public static Matter GetMatterById(int matter_type, int id)
	{
		EquipData.Matter data;
		if (!GetMatterDict(matter_type).TryGetValue(id, out data))
		{
			Matter none = new Matter();
			none.m_id = -1;
			none.m_matter_type = matter_type;
			none.m_ebb_list = new List<EquipBuffBrief>();
			return none;
		}
		return ParseMatter(matter_type, id, data, GetMatterNumById(matter_type, id));
	}

	public static int GetMatterNumById(int matter_type, int id)
	{
		int num;
		// The whole owned dictionary is rebuilt for this single lookup.
		return GetOwnDict(matter_type).TryGetValue(id, out num) ? num : 0;
	}

	// 某种材料各等级的总数（base_id * 10 + 等级）
	public static int GetMatterNumByType(int matter_type, long base_id)
	{
		int total = 0;
		foreach (KeyValuePair<int, int> pair in GetOwnDict(matter_type))
		{
			// This uses integer division on the id. With owned {1013: 5, 1014: 2, 1023: 1} and
			// base 101, the result is 5 + 2 = 7.
			if (pair.Key / 10 == base_id)
				total += pair.Value;
		}
		return total;
	}

	public static string GetMatterName(int matter_type, long base_id)
	{
		string desc;
		// The base id is cast to int before the lookup, and the description is discarded.
		return GetBaseName(matter_type, (int)base_id, out desc);
	}

	public static string GetMatterIcon(int matter_type, long base_id, int level)
	{
		switch (matter_type)
		{
			case (int)MATTER_TYPE.CRYSTAL:
				// 水晶图标类型 35，特殊水晶 82（与 DataUtil 解析奖励时一致）
				return DataUtil.GetCrystalIconName(35, (int)base_id, level);
			case (int)MATTER_TYPE.SPECIAL_CRYSTAL:
				return DataUtil.GetCrystalIconName(82, (int)base_id, level);
			default:
				// Other types use the base id alone, so every level of a material shares one icon.
				return DataUtil.GetIconName(ICON_TYPE.EQUIPMENT_MATERIAL, (int)base_id);
		}
	}

	static void SortMatterList(List<Matter> list)
	{
		// Sorts by display order ascending, then level descending, then id ascending. With equal
		// orders, a level-5 matter comes before a level-3 one.
		list.Sort(delegate (Matter a, Matter b)
		{
			if (a.m_display_order != b.m_display_order)
				return a.m_display_order.CompareTo(b.m_display_order);
			if (a.m_level != b.m_level)
				return b.m_level.CompareTo(a.m_level);
			return a.m_id.CompareTo(b.m_id);
		});
	}

	// 拥有的某类材料（数量 > 0），match 为空时全部
	static List<Matter> GetOwnMatterList(int matter_type, System.Predicate<Matter> match)
	{
		List<Matter> list = new List<Matter>();
		Dictionary<int, EquipData.Matter> dict = GetMatterDict(matter_type);
		foreach (KeyValuePair<int, int> pair in GetOwnDict(matter_type))
		{
			EquipData.Matter data;
			// Entries with zero or negative counts are skipped, and so are ids the definition
			// table lacks. Dictionary order does not matter because the list is sorted afterwards.
			if (pair.Value <= 0 || !dict.TryGetValue(pair.Key, out data))
				continue;
			Matter matter = ParseMatter(matter_type, pair.Key, data, pair.Value);
			if (match == null || match(matter))
				list.Add(matter);
		}
		SortMatterList(list);
		return list;
	}

	public static List<Matter> GetMatterList(int matter_type)
	{
		return GetOwnMatterList(matter_type, null);
	}

	// 某种基础材料（各等级）的拥有列表
	public static List<Matter> GetMatterListByType(int matter_type, int base_id)
	{
		// Matches on the base id slot, so every level of that base is returned.
		return GetOwnMatterList(matter_type, delegate (Matter m) { return m.m_type == base_id; });
	}

	// 某个装备部位的灵魂
	public static List<Matter> GetSoulMatterListByPos(int pos)
	{
		// The position is compared with the series slot of the definition's b list.
		return GetOwnMatterList((int)MATTER_TYPE.SOUL, delegate (Matter m) { return m.m_series_id == pos; });
	}

	// 带某种属性的部件
	public static List<Matter> GetPartsMatterListByBuff(int buff_type)
	{
		// This matches the buff id itself, not the equipment attribute that FilterMatterList
		// compares.
		return GetOwnMatterList((int)MATTER_TYPE.PARTS, delegate (Matter m)
		{
			for (int i = 0; i < m.m_ebb_list.Count; ++i)
			{
				if (m.m_ebb_list[i].m_id == buff_type)
					return true;
			}
			return false;
		});
	}

	// 按属性筛选：保留带有任一选中属性的材料（没有属性的材料保留）
	public static List<Matter> FilterMatterList(List<Matter> matter_list, List<FilterItem> filter_list)
	{
		// With nothing to filter, the same list instance is returned, not a copy.
		if (matter_list == null || filter_list == null || filter_list.Count == 0)
			return matter_list;
		HashSet<int> selected = new HashSet<int>();
		for (int i = 0; i < filter_list.Count; ++i)
		{
			if (filter_list[i].m_selected)
				selected.Add(filter_list[i].m_id);
		}
		List<Matter> ret = new List<Matter>();
		for (int i = 0; i < matter_list.Count; ++i)
		{
			List<EquipBuffBrief> ebb_list = matter_list[i].m_ebb_list;
			// If filters are given but none is selected, only matters without buffs survive. For
			// example, with selected {3}, attributes [1,3] are kept, [2] is dropped and an empty
			// list is kept.
			bool keep = ebb_list == null || ebb_list.Count == 0;
			for (int j = 0; !keep && j < ebb_list.Count; ++j)
			{
				keep = selected.Contains(ebb_list[j].m_buff_equip_attr);
			}
			if (keep)
				ret.Add(matter_list[i]);
		}
		return ret;
	}

	// 能拆下该等级水晶的道具：拆卸道具 LV3 ~ LV6，等级不低于水晶等级（最低 LV3）
	public static List<Item> GetRemoveCrystalItem(int crystal_level)
	{
		int[] item_ids = new int[] { ItemId.REMOVE_CRYSTAL_0003, ItemId.REMOVE_CRYSTAL_0004, ItemId.REMOVE_CRYSTAL_0005, ItemId.REMOVE_CRYSTAL_0006 };
		List<Item> list = new List<Item>();
		for (int i = 0; i < item_ids.Length; ++i)
		{
			// The items stand for levels 3 to 6 in array order. A crystal of level 5 gets the LV5
			// and LV6 items, one of level 3 or below gets all four, and one above 6 gets an empty
			// list.
			int item_level = 3 + i;
			if (item_level < crystal_level)
				continue;
			list.Add(ItemModel.GetItemById(item_ids[i]));
		}
		return list;
	}
}

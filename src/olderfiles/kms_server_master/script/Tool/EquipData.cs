/*
 * Turns named equipment tables held by DataManager into typed dictionaries on first use and serves
 * lookups from them. Every static accessor calls InitBaseData on the single shared instance with
 * its table name. That call parses the raw table through BaseDataUtil into the matching dictionary
 * and records the name in m_has_init_set, so later calls skip the work. Each nested struct reads
 * itself from a JSONObject in TryParse and writes the same shape back in ToString, Equipment.B as
 * a positional array and the rest as keyed objects. Init clears every dictionary and the set, so
 * the next accessor call parses its table again.
 */
using System;
using System.Collections.Generic;

public class EquipData
{
	public struct Equipment : BaseData
	{
		/// <summary>
		/// Read by position rather than by key from a nine-slot array: for [1,2,3,4,[5,6],7,8,9,10]
		/// it gets a0=1 through a3=4, a4=[5,6], and a5=7 through a8=10.
		/// </summary>
		public struct B : BaseData
		{
			public int a0;
			public int a1;
			public int a2;
			public int a3;
			public List<int> a4;
			public int a5;
			public int a6;
			public int a7;
			public int a8;

			public bool TryParse(JSONObject json)
			{
				// Only arrays are accepted; null or object input returns false before any field is
				// touched.
				if (json != null && json.IsArray())
				{
					a0 = json[0].AsInt();
					a1 = json[1].AsInt();
					a2 = json[2].AsInt();
					a3 = json[3].AsInt();
					// Slot 4 is the only list slot; if it fails, a0 to a3 already hold the new
					// values while a5 to a8 keep their old ones.
					if (!BaseDataUtil.TryParse(json[4], out a4))
						return false;
					a5 = json[5].AsInt();
					a6 = json[6].AsInt();
					a7 = json[7].AsInt();
					a8 = json[8].AsInt();
					return true;
				}
				return false;
			}
			public override string ToString()
			{
				// Writes the slots in the same order TryParse reads them, so the output parses
				// back to the same values.
				JSONObject j = new JSONObject(JSONObject.Type.ARRAY);
				j.AddField(a0);
				j.AddField(a1);
				j.AddField(a2);
				j.AddField(a3);
				j.AddField(BaseDataUtil.ToJson(a4));
				j.AddField(a5);
				j.AddField(a6);
				j.AddField(a7);
				j.AddField(a8);
				return j.ToString();
			}
		}
		public B b;
		public GameBaseData.BuffList c;
		public List<GameBaseData.BuffDict> buff;

		/// <summary>
		/// All three of b, c and buff are required; a failure on any of them returns false, and
		/// fields parsed before it stay overwritten.
		/// </summary>
		public bool TryParse(JSONObject json)
		{
			if (json != null && json.IsTable())
			{
				if (!BaseDataUtil.TryParse(json["b"], out b))
					return false;
				if (!BaseDataUtil.TryParse(json["c"], out c))
					return false;
				if (!BaseDataUtil.TryParse(json["buff"], out buff))
					return false;
				return true;
			}
			return false;
		}
		public override string ToString()
		{
			JSONObject j = new JSONObject(JSONObject.Type.OBJECT);
			j.AddField("b", BaseDataUtil.ToJson(b));
			j.AddField("c", BaseDataUtil.ToJson(c));
			j.AddField("buff", BaseDataUtil.ToJson(buff));
			return j.ToString();
		}
	}
	/// <summary>
	/// Only b is required; c and buff are optional, and when absent they keep their current values,
	/// which on a freshly created struct are null and a BuffDict with a null dict.
	/// </summary>
	public struct Matter : BaseData
	{
		public List<int> b;
		public List<int> c;
		public GameBaseData.BuffDict buff;

		public bool TryParse(JSONObject json)
		{
			if (json != null && json.IsTable())
			{
				if (!BaseDataUtil.TryParse(json["b"], out b))
				{
					return false;
				}
				if (json.HasField("c") && !BaseDataUtil.TryParse(json["c"], out c))
				{
					return false;
				}
				if (json.HasField("buff") && !BaseDataUtil.TryParse(json["buff"], out buff))
				{
					return false;
				}
				return true;
			}
			return false;
		}
		public override string ToString()
		{
			JSONObject j = new JSONObject(JSONObject.Type.OBJECT);
			j.AddField("b", BaseDataUtil.ToJson(b));
			// c and buff are written only when set, so a row like {"b":[1,2]} round-trips without
			// gaining empty c or buff fields.
			if (c != null) j.AddField("c", BaseDataUtil.ToJson(c));
			if (buff.dict != null) j.AddField("buff", BaseDataUtil.ToJson(buff));
			return j.ToString();
		}
	}
	/// <summary>
	/// p must parse as a list, while t is read with AsInt and has no presence check.
	/// </summary>
	public struct CraftNew : BaseData
	{
		public List<int> p;
		public int t;
		public bool TryParse(JSONObject json)
		{
			if (json != null && json.IsTable())
			{
				if (!BaseDataUtil.TryParse(json["p"], out p))
				{
					return false;
				}
				t = json["t"].AsInt();
				return true;
			}
			return false;
		}
		public override string ToString()
		{
			JSONObject j = new JSONObject(JSONObject.Type.OBJECT);
			j.AddField("p", BaseDataUtil.ToJson(p));
			j.AddField("t", t);
			return j.ToString();
		}
	}
	public struct Scroll : BaseData
	{
		public int a1;
		public int a2;
		public int a3;
		public List<int> a4;
		public int a5;
		public int a6;
		public int a7;

		/// <summary>
		/// The integer fields are read with AsInt without presence checks; a4 is the only field
		/// whose failure makes the whole parse return false.
		/// </summary>
		public bool TryParse(JSONObject json)
		{
			if (json != null && json.IsTable())
			{
				a1 = json["a1"].AsInt();
				a2 = json["a2"].AsInt();
				a3 = json["a3"].AsInt();
				if (!BaseDataUtil.TryParse(json["a4"], out a4))
				{
					return false;
				}
				a5 = json["a5"].AsInt();
				a6 = json["a6"].AsInt();
				a7 = json["a7"].AsInt();
				return true;
			}
			return false;
		}
		public override string ToString()
		{
			JSONObject j = new JSONObject(JSONObject.Type.OBJECT);
			j.AddField("a1", a1);
			j.AddField("a2", a2);
			j.AddField("a3", a3);
			j.AddField("a4", BaseDataUtil.ToJson(a4));
			j.AddField("a5", a5);
			j.AddField("a6", a6);
			j.AddField("a7", a7);
			return j.ToString();
		}
	}
	// 卷轴类型表
	public struct ScrollTheme : BaseData
	{
		public int a1;
		public int a2;
		public List<int> a3;
		public int a4;
		public int a5;

		public bool TryParse(JSONObject json)
		{
			if (json != null && json.IsTable())
			{
				a1 = json["a1"].AsInt();
				a2 = json["a2"].AsInt();
				// On failure the raw a3 value is logged before returning false, so the bad row can
				// be found in the log.
				if (!BaseDataUtil.TryParse(json["a3"], out a3))
				{
					UnityEngine.Debug.LogError("ScrollTheme : " + json["a3"]);
					return false;
				}
				a4 = json["a4"].AsInt();
				// a5 is optional and keeps its current value when missing, zero on a fresh struct;
				// ToString always writes it, so a row without a5 comes back with a5 set to 0.
				if (json.HasField("a5"))
				{
					a5 = json["a5"].AsInt();
				}
				return true;
			}
			return false;
		}
		public override string ToString()
		{
			JSONObject j = new JSONObject(JSONObject.Type.OBJECT);
			j.AddField("a1", a1);
			j.AddField("a2", a2);
			j.AddField("a3", BaseDataUtil.ToJson(a3));
			j.AddField("a4", a4);
			j.AddField("a5", a5);
			return j.ToString();
		}
	}
	// 卷轴类型表
	public struct ScrollType : BaseData
	{
		public int a1;
		public int a2;
		public int a3;
		public List<int> a4;
		public List<int> a5;
		public int a6;

		/// <summary>
		/// a4 and a5 must both parse as lists, and each failure logs its raw value; a6 is optional
		/// in the same way as ScrollTheme's a5 and is always written by ToString.
		/// </summary>
		public bool TryParse(JSONObject json)
		{
			if (json != null && json.IsTable())
			{
				a1 = json["a1"].AsInt();
				a2 = json["a2"].AsInt();
				a3 = json["a3"].AsInt();
				if (!BaseDataUtil.TryParse(json["a4"], out a4))
				{
					UnityEngine.Debug.LogError("ScrollType : " + json["a4"]);
					return false;
				}
				if (!BaseDataUtil.TryParse(json["a5"], out a5))
				{
					UnityEngine.Debug.LogError("ScrollType : " + json["a5"]);
					return false;
				}
				if (json.HasField("a6"))
				{
					a6 = json["a6"].AsInt();
				}
				return true;
			}
			return false;
		}
		public override string ToString()
		{
			JSONObject j = new JSONObject(JSONObject.Type.OBJECT);
			j.AddField("a1", a1);
			j.AddField("a2", a2);
			j.AddField("a3", a3);
			j.AddField("a4", BaseDataUtil.ToJson(a4));
			j.AddField("a5", BaseDataUtil.ToJson(a5));
			j.AddField("a6", a6);
			return j.ToString();
		}
	}
	/// <summary>
	/// Names of tables already parsed; InitBaseData returns true at once for any name in here, so
	/// each table is parsed at most once until Init clears the set.
	/// </summary>
	public HashSet<string> m_has_init_set = new HashSet<string>();
	/// <summary>
	/// Each dictionary stays null until InitBaseData parses its table, which is why every accessor
	/// calls InitBaseData before touching one.
	/// </summary>
	private Dictionary<long, Equipment> equip_equipment;
	private Dictionary<int, Matter> equip_soul;
	private Dictionary<int, Matter> equip_parts;
	private Dictionary<int, Matter> equip_material;
	private Dictionary<int, Matter> equip_crystal;
	private Dictionary<int, Matter> equip_special_crystal;
	private Dictionary<string, CraftNew> equip_craft_new;
	private Dictionary<int, Scroll> equip_scroll;
	private Dictionary<int, ScrollTheme> equip_scroll_theme;
	private Dictionary<int, ScrollType> equip_scroll_type;
	public EquipData() { }

	/// <summary>
	/// The one instance that all static accessors share; its dictionaries act as the cache.
	/// </summary>
	private static EquipData data = new EquipData();

	/// <summary>
	/// Resets the cache, so the next accessor for any table goes back to DataManager.GetTable and
	/// parses again.
	/// </summary>
	public static void Init()
	{
		data.equip_equipment = null;
		data.equip_soul = null;
		data.equip_parts = null;
		data.equip_material = null;
		data.equip_crystal = null;
		data.equip_special_crystal = null;
		data.equip_craft_new = null;
		data.equip_scroll = null;
		data.equip_scroll_theme = null;
		data.equip_scroll_type = null;
		data.m_has_init_set.Clear();
	}

	/// <summary>
	/// Serializes all ten dictionaries under their table names, in whatever state they are in at
	/// the time of the call.
	/// </summary>
	public string ToJson()
	{
		JSONObject j = new JSONObject(JSONObject.Type.OBJECT);
		j.AddField("equip_equipment", BaseDataUtil.ToJson(equip_equipment));
		j.AddField("equip_soul", BaseDataUtil.ToJson(equip_soul));
		j.AddField("equip_parts", BaseDataUtil.ToJson(equip_parts));
		j.AddField("equip_material", BaseDataUtil.ToJson(equip_material));
		j.AddField("equip_crystal", BaseDataUtil.ToJson(equip_crystal));
		j.AddField("equip_special_crystal", BaseDataUtil.ToJson(equip_special_crystal));
		j.AddField("equip_craft_new", BaseDataUtil.ToJson(equip_craft_new));
		j.AddField("equip_scroll", BaseDataUtil.ToJson(equip_scroll));
		j.AddField("equip_scroll_theme", BaseDataUtil.ToJson(equip_scroll_theme));
		j.AddField("equip_scroll_type", BaseDataUtil.ToJson(equip_scroll_type));
		return j.ToString();
	}

	/// <summary>
	/// The table name selects both the source table and the target dictionary; an unknown name
	/// falls into default and returns false with nothing logged or recorded.
	/// </summary>
	public bool InitBaseData(string table_name)
	{
		if (m_has_init_set.Contains(table_name))
			return true;

		DataTable table_data = DataManager.GetTable(table_name);
		// A missing table, or one without m_data, returns false before any parsing, so the name is
		// not recorded and the next call tries again.
		if (table_data == null || table_data.m_data == null)
			return false;

		bool succ = false;
        UnityEngine.Debug.LogWarning("befin : "+ table_name);
        switch (table_name)
		{
			case "equip_equipment":
				succ = BaseDataUtil.TryParse(table_data.m_data, out equip_equipment);
				break;
			case "equip_soul":
				succ = BaseDataUtil.TryParse(table_data.m_data, out equip_soul);
				break;
			case "equip_parts":
				succ = BaseDataUtil.TryParse(table_data.m_data, out equip_parts);
				break;
			case "equip_material":
				succ = BaseDataUtil.TryParse(table_data.m_data, out equip_material);
				break;
			case "equip_crystal":
				succ = BaseDataUtil.TryParse(table_data.m_data, out equip_crystal);
				break;
			case "equip_special_crystal":
				succ = BaseDataUtil.TryParse(table_data.m_data, out equip_special_crystal);
				break;
			case "equip_craft_new":
				succ = BaseDataUtil.TryParse(table_data.m_data, out equip_craft_new);
				break;
			case "equip_scroll":
				succ = BaseDataUtil.TryParse(table_data.m_data, out equip_scroll);
				break;
			case "equip_scroll_theme":
				succ = BaseDataUtil.TryParse(table_data.m_data, out equip_scroll_theme);
				break;
			case "equip_scroll_type":
				succ = BaseDataUtil.TryParse(table_data.m_data, out equip_scroll_type);
				break;
			default:
				return false;
		}
		if (succ)
		{
			// DataManager.SetTable is called only after a successful parse, and the name is
			// recorded at that point; a failed parse logs the name and leaves it unrecorded, so a
			// later call retries.
			DataManager.SetTable(table_name, null, null, null);
			m_has_init_set.Add(table_name);
		}
        else
            UnityEngine.Debug.LogError("faild : "+ table_name);
        return succ;
	}
	/// <summary>
	/// Returns true and copies the row into doc_data only when the table loads and the id exists;
	/// otherwise doc_data is left as the caller passed it. The other Try…ById methods follow the
	/// same pattern.
	/// </summary>
	public static bool TryEquipmentById(long id, ref Equipment doc_data)
	{
		if (!data.InitBaseData("equip_equipment"))
			return false;

		if (data.equip_equipment.ContainsKey(id))
		{
			doc_data = data.equip_equipment[id];
			return true;
		}

		return false;
	}
	/// <summary>
	/// Never returns null: on a failed load it logs and hands back a new empty dictionary. On
	/// success it returns the cached dictionary itself, so any change the caller makes alters what
	/// every later lookup sees. The other Get…Dict methods behave the same way.
	/// </summary>
	public static Dictionary<long, Equipment> GetEquipmentDict()
	{
        if (data.InitBaseData("equip_equipment"))
		{
			return data.equip_equipment;
		}

		UnityEngine.Debug.LogError("GetEquipmentDict Fail!");
		return new Dictionary<long, Equipment>();
	}


	public static bool TrySoulById(int id, ref Matter doc_data)
	{
		if (!data.InitBaseData("equip_soul"))
			return false;

		if (data.equip_soul.ContainsKey(id))
		{
			doc_data = data.equip_soul[id];
			return true;
		}

		return false;
	}
	public static Dictionary<int, Matter> GetSoulDict()
	{
		if (data.InitBaseData("equip_soul"))
		{
			return data.equip_soul;
		}

		UnityEngine.Debug.LogError("GetSoulDict Fail!");
		return new Dictionary<int, Matter>();
	}


	public static bool TryPartsById(int id, ref Matter doc_data)
	{
		if (!data.InitBaseData("equip_parts"))
			return false;

		if (data.equip_parts.ContainsKey(id))
		{
			doc_data = data.equip_parts[id];
			return true;
		}

		return false;
	}
	public static Dictionary<int, Matter> GetPartsDict()
	{
		if (data.InitBaseData("equip_parts"))
		{
			return data.equip_parts;
		}

		UnityEngine.Debug.LogError("GetPartsDict Fail!");
		return new Dictionary<int, Matter>();
	}

	public static bool TryMaterialById(int id, ref Matter doc_data)
	{
		if (!data.InitBaseData("equip_material"))
			return false;

		if (data.equip_material.ContainsKey(id))
		{
			doc_data = data.equip_material[id];
			return true;
		}

		return false;
	}
	public static Dictionary<int, Matter> GetMaterialDict()
	{
		if (data.InitBaseData("equip_material"))
		{
			return data.equip_material;
		}

		UnityEngine.Debug.LogError("GetMaterialDict Fail!");
		return new Dictionary<int, Matter>();
	}

	public static bool TryCrystalById(int id, ref Matter doc_data)
	{
		if (!data.InitBaseData("equip_crystal"))
			return false;

		if (data.equip_crystal.ContainsKey(id))
		{
			doc_data = data.equip_crystal[id];
			return true;
		}

		return false;
	}
	public static Dictionary<int, Matter> GetCrystalDict()
	{
		if (data.InitBaseData("equip_crystal"))
		{
			return data.equip_crystal;
		}

		UnityEngine.Debug.LogError("GetCrystalDict Fail!");
		return new Dictionary<int, Matter>();
	}


	// 专属晶石
	public static bool TrySpecialCrystalById(int id, ref Matter doc_data)
	{
		if (!data.InitBaseData("equip_special_crystal"))
			return false;

		if (data.equip_special_crystal.ContainsKey(id))
		{
			doc_data = data.equip_special_crystal[id];
			return true;
		}

		return false;
	}
	public static Dictionary<int, Matter> GetSpecialCrystalDict()
	{
		if (data.InitBaseData("equip_special_crystal"))
		{
			return data.equip_special_crystal;
		}

		UnityEngine.Debug.LogError("GetSpecialCrystalDict Fail!");
		return new Dictionary<int, Matter>();
	}

	/// <summary>
	/// Rows of this table are keyed by string, unlike the int or long keys of the other tables.
	/// </summary>
	public static bool TryCraftNewById(string id, ref CraftNew doc_data)
	{
		if (!data.InitBaseData("equip_craft_new"))
			return false;

		if (data.equip_craft_new.ContainsKey(id))
		{
			doc_data = data.equip_craft_new[id];
			return true;
		}

		return false;
	}
	public static Dictionary<string, CraftNew> GetCraftNewDict()
	{
		if (data.InitBaseData("equip_craft_new"))
		{
			return data.equip_craft_new;
		}

		UnityEngine.Debug.LogError("GetCraftNewDict Fail!");
		return new Dictionary<string, CraftNew>();
	}

	// 卷轴
	public static bool TryScrollById(int id, ref Scroll doc_data)
	{
		if (!data.InitBaseData("equip_scroll"))
			return false;

		if (data.equip_scroll.ContainsKey(id))
		{
			doc_data = data.equip_scroll[id];
			return true;
		}

		return false;
	}
	// 卷轴
	public static Dictionary<int, Scroll> GetScrollDict()
	{
		if (data.InitBaseData("equip_scroll"))
		{
			return data.equip_scroll;
		}

		UnityEngine.Debug.LogError("GetScrollDict Fail!");
		return new Dictionary<int, Scroll>();
	}
	
	// 卷轴类型
	public static bool TryScrollThemeById(int id, ref ScrollTheme doc_data)
	{
		if (!data.InitBaseData("equip_scroll_theme"))
			return false;

		if (data.equip_scroll_theme.ContainsKey(id))
		{
			doc_data = data.equip_scroll_theme[id];
			return true;
		}

		return false;
	}
	// 卷轴类型
	public static Dictionary<int, ScrollTheme> GetScrollThemeDict()
	{
		if (data.InitBaseData("equip_scroll_theme"))
		{
			return data.equip_scroll_theme;
		}

		UnityEngine.Debug.LogError("GetScrollThemeDict Fail!");
		return new Dictionary<int, ScrollTheme>();
	}
	
	// 卷轴品质
	public static bool TryScrollTypeById(int id, ref ScrollType doc_data)
	{
		if (!data.InitBaseData("equip_scroll_type"))
			return false;

		if (data.equip_scroll_type.ContainsKey(id))
		{
			doc_data = data.equip_scroll_type[id];
			return true;
		}

		return false;
	}
	// 卷轴品质
	public static Dictionary<int, ScrollType> GetScrollTypeDict()
	{
		if (data.InitBaseData("equip_scroll_type"))
		{
			return data.equip_scroll_type;
		}

		// A failed load yields a fresh empty dictionary on each call rather than a cached one, and
		// since the name stays unrecorded, the table is tried again on the next call.
		UnityEngine.Debug.LogError("GetScrollTypeDict Fail!");
		return new Dictionary<int, ScrollType>();
	}
}

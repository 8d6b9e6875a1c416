// ==================================
// 基础数据定义文件.
// ==================================
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Data;

public class DocmBaseData
{
	/// <summary>
	/// Names of the tables that InitBaseData has already parsed. A name in this set makes
	/// InitBaseData return true at once without reading DataManager again. Init clears the set, so
	/// every table is parsed again on its next request. Names are stored exactly as they were
	/// passed in; for example the gift table is recorded as "doc_alliance_gift_new", not under its
	/// field name.
	/// </summary>
	public HashSet<string> m_has_init_set = new HashSet<string>();

	// 建筑区域类型（BuildingAttribute.m_area_type）
	public class AREA_ID
	{
		/// <summary>
		/// ALL is 0 and the specific areas run from 1 to 6. A new area type needs a value that none
		/// of these constants uses, or a comparison against it would match the wrong area.
		/// </summary>
		public const int ALL = 0;          // 全部区域
		public const int LIVE = 1;         // 居住区
		public const int PRODUCE = 2;      // 生产区
		public const int DECORATION = 3;   // 装饰
		public const int LAND_DEC = 4;     // 陆地装饰
		public const int WATER_DEC = 5;    // 水面装饰
		public const int FREE_MAP = 6;     // 自由地图
	}

	// 显示开关
	public enum DisplayType
	{
		/// <summary>
		/// OPEN is the only member. A DisplayType left at its default of 0 therefore matches no
		/// named value.
		/// </summary>
		OPEN = 1,
	}

/// <summary>
/// Account holds one string read from the "name" key of a table row. ToString writes the same key
/// back. This is the simplest form of the parse and serialize pair that every row struct below
/// repeats.
/// </summary>
public struct Account : BaseData{
	public string name;


	/// <summary>
	/// Returns false and leaves the fields untouched when the row is null or is not a table.
	/// Otherwise it assigns every field and returns true, whatever values the keys hold. Because
	/// Account is a struct, only the instance the method is called on is filled, so callers must
	/// keep using that same variable.
	/// </summary>
	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			name = json["name"].AsString();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Builds a new JSON object using the same key that TryParse reads. Passing the result back
	/// through TryParse therefore restores the same name.
	/// </summary>
	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("name", name);
		return json.ToString();
	}
}

/// <summary>
/// Age has the same single "name" layout as Account, so the two parse and serialize the same way.
/// </summary>
public struct Age : BaseData{
	public string name;


	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			name = json["name"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("name", name);
		return json.ToString();
	}
}

/// <summary>
/// Every field of AllianceGift is a string, id included. InitBaseData loads it from the table named
/// "doc_alliance_gift_new" and stores the rows in a dictionary keyed by string.
/// </summary>
public struct AllianceGift : BaseData{
	public string desc;
	public string id;
	public string name;


	/// <summary>
	/// Reads desc, id and name in turn. Any non-null table is accepted, so a row that lacks one of
	/// these keys still returns true.
	/// </summary>
	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			desc = json["desc"].AsString();
			id = json["id"].AsString();
			name = json["name"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("desc", desc);
		json.AddField("id", id);
		json.AddField("name", name);
		return json.ToString();
	}
}

/// <summary>
/// AllianceLanguage is the only row struct here with an integer id. Its rows are kept in a list
/// rather than a dictionary.
/// </summary>
public struct AllianceLanguage : BaseData{
	public int id;
	public string desc;
	public string name;


	/// <summary>
	/// id is read with AsInt while desc and name are read with AsString. Changing the id field's
	/// type would also require changing this call and the matching AddField in ToString.
	/// </summary>
	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			id = json["id"].AsInt();
			desc = json["desc"].AsString();
			name = json["name"].AsString();
			return true;
		}
		return false;
	}

	/// <summary>
	/// id goes back out as a number. The output therefore keeps the numeric form that TryParse read
	/// with AsInt.
	/// </summary>
	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("id", id);
		json.AddField("desc", desc);
		json.AddField("name", name);
		return json.ToString();
	}
}

/// <summary>
/// AlliancePosition carries only a name string, read from and written to the "name" key.
/// </summary>
public struct AlliancePosition : BaseData{
	public string name;


	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			name = json["name"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("name", name);
		return json.ToString();
	}
}

/// <summary>
/// AllianceQuest carries both a long desc and a short_desc, and each is kept under its own key.
/// </summary>
public struct AllianceQuest : BaseData{
	public string desc;
	public string name;
	public string short_desc;


	/// <summary>
	/// All three text fields are plain strings. A missing key does not make the parse fail, because
	/// success depends only on the row being a table.
	/// </summary>
	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			desc = json["desc"].AsString();
			name = json["name"].AsString();
			short_desc = json["short_desc"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("desc", desc);
		json.AddField("name", name);
		json.AddField("short_desc", short_desc);
		return json.ToString();
	}
}

/// <summary>
/// Bounty pairs a desc with a name.
/// </summary>
public struct Bounty : BaseData{
	public string desc;
	public string name;


	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			desc = json["desc"].AsString();
			name = json["name"].AsString();
			return true;
		}
		return false;
	}

	/// <summary>
	/// The keys written here match the two keys TryParse reads, so the output can be parsed again.
	/// </summary>
	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("desc", desc);
		json.AddField("name", name);
		return json.ToString();
	}
}

/// <summary>
/// BuffEquipFunc stores its id as a string alongside desc and name.
/// </summary>
public struct BuffEquipFunc : BaseData{
	public string desc;
	public string id;
	public string name;


	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			desc = json["desc"].AsString();
			id = json["id"].AsString();
			name = json["name"].AsString();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Fields are written in the order id, desc, name. TryParse reads them by key, not by position,
	/// so a change of order has no effect on parsing.
	/// </summary>
	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("id", id);
		json.AddField("desc", desc);
		json.AddField("name", name);
		return json.ToString();
	}
}

/// <summary>
/// BuffInfo holds six strings. all_rewards, num_desc and reward are kept as raw text; this struct
/// does not split them further.
/// </summary>
public struct BuffInfo : BaseData{
	public string all_rewards;
	public string desc;
	public string id;
	public string name;
	public string num_desc;
	public string reward;


	/// <summary>
	/// desc is read before all_rewards. Since each value is looked up by key, the order of these
	/// assignments makes no difference.
	/// </summary>
	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			desc = json["desc"].AsString();
			all_rewards = json["all_rewards"].AsString();
			id = json["id"].AsString();
			name = json["name"].AsString();
			num_desc = json["num_desc"].AsString();
			reward = json["reward"].AsString();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Writes all six keys in alphabetical order.
	/// </summary>
	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("all_rewards", all_rewards);
		json.AddField("desc", desc);
		json.AddField("id", id);
		json.AddField("name", name);
		json.AddField("num_desc", num_desc);
		json.AddField("reward", reward);
		return json.ToString();
	}
}

/// <summary>
/// Building is one of two row structs with a nested list, level_desc. Its id is private, so it can
/// be filled by TryParse and written by ToString but cannot be read from outside the struct.
/// </summary>
public struct Building : BaseData{
	public string building_details;
	public string desc;
	private string id;
	public List<string> level_desc;
	public string name;
	public string short_desc;
	public string help_info;

	/// <summary>
	/// The six string fields are assigned first and the level_desc list is parsed last. If the list
	/// fails, the method returns false, but the strings already set on this instance keep their new
	/// values.
	/// </summary>
	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			building_details = json["building_details"].AsString();
			desc = json["desc"].AsString();
			id = json["id"].AsString();
			name = json["name"].AsString();
			short_desc = json["short_desc"].AsString();
            help_info = json["help_info"].AsString();
			// The out type List<string> selects the BaseDataUtil.TryParse overload that produces a
			// list of strings from the "level_desc" entry.
			if(!BaseDataUtil.TryParse(json["level_desc"], out level_desc))
			{
				return false;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// level_desc is turned into JSON through BaseDataUtil.ToJson rather than added as a plain
	/// string, so it stays a nested value that TryParse can read back.
	/// </summary>
	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("building_details", building_details);
		json.AddField("desc", desc);
		json.AddField("id", id);
		json.AddField("level_desc", BaseDataUtil.ToJson(level_desc));
		json.AddField("name", name);
		json.AddField("short_desc", short_desc);
        json.AddField("help_info", help_info);
		return json.ToString();
	}
}

/// <summary>
/// Chat pairs a character field with the content text.
/// </summary>
public struct Chat : BaseData{
	public string character;
	public string content;


	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			character = json["character"].AsString();
			content = json["content"].AsString();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Writes the same two keys, character and content, that TryParse reads.
	/// </summary>
	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("character", character);
		json.AddField("content", content);
		return json.ToString();
	}
}

/// <summary>
/// DailyQuest has the same desc, name and short_desc layout as AllianceQuest.
/// </summary>
public struct DailyQuest : BaseData{
	public string desc;
	public string name;
	public string short_desc;


	/// <summary>
	/// Any table is accepted. The three strings are taken straight from their keys.
	/// </summary>
	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			desc = json["desc"].AsString();
			name = json["name"].AsString();
			short_desc = json["short_desc"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("desc", desc);
		json.AddField("name", name);
		json.AddField("short_desc", short_desc);
		return json.ToString();
	}
}

/// <summary>
/// DecorationSeries uses the desc, name and short_desc layout.
/// </summary>
public struct DecorationSeries : BaseData{
	public string desc;
	public string name;
	public string short_desc;


	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			desc = json["desc"].AsString();
			name = json["name"].AsString();
			short_desc = json["short_desc"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("desc", desc);
		json.AddField("name", name);
		json.AddField("short_desc", short_desc);
		return json.ToString();
	}
}

/// <summary>
/// DragonMonsterSkill keeps a string id next to its desc and name.
/// </summary>
public struct DragonMonsterSkill : BaseData{
	public string desc;
	public string id;
	public string name;


	/// <summary>
	/// Same three-key parse as DragonSkill. The two structs are separate types but read identical
	/// keys.
	/// </summary>
	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			desc = json["desc"].AsString();
			id = json["id"].AsString();
			name = json["name"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("desc", desc);
		json.AddField("id", id);
		json.AddField("name", name);
		return json.ToString();
	}
}

/// <summary>
/// DragonSkill keeps a string id, desc and name.
/// </summary>
public struct DragonSkill : BaseData{
	public string desc;
	public string id;
	public string name;


	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			desc = json["desc"].AsString();
			id = json["id"].AsString();
			name = json["name"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("desc", desc);
		json.AddField("id", id);
		json.AddField("name", name);
		return json.ToString();
	}
}

/// <summary>
/// EquipmentCrystal has only a desc and a name.
/// </summary>
public struct EquipmentCrystal : BaseData{
	public string desc;
	public string name;


	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			desc = json["desc"].AsString();
			name = json["name"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("desc", desc);
		json.AddField("name", name);
		return json.ToString();
	}
}

/// <summary>
/// EquipmentMaterial has only a desc and a name, with the same keys as EquipmentCrystal.
/// </summary>
public struct EquipmentMaterial : BaseData{
	public string desc;
	public string name;


	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			desc = json["desc"].AsString();
			name = json["name"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("desc", desc);
		json.AddField("name", name);
		return json.ToString();
	}
}

/// <summary>
/// EquipmentParts carries just a name.
/// </summary>
public struct EquipmentParts : BaseData{
	public string name;


	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			name = json["name"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("name", name);
		return json.ToString();
	}
}

/// <summary>
/// EquipmentSpecialCrystal uses the desc and name layout.
/// </summary>
public struct EquipmentSpecialCrystal : BaseData{
	public string desc;
	public string name;


	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			desc = json["desc"].AsString();
			name = json["name"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("desc", desc);
		json.AddField("name", name);
		return json.ToString();
	}
}

/// <summary>
/// EquipmentSubSeries uses the desc and name layout.
/// </summary>
public struct EquipmentSubSeries : BaseData{
	public string desc;
	public string name;


	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			desc = json["desc"].AsString();
			name = json["name"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("desc", desc);
		json.AddField("name", name);
		return json.ToString();
	}
}

/// <summary>
/// Equipment uses the desc and name layout.
/// </summary>
public struct Equipment : BaseData{
	public string desc;
	public string name;


	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			desc = json["desc"].AsString();
			name = json["name"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("desc", desc);
		json.AddField("name", name);
		return json.ToString();
	}
}

/// <summary>
/// ErrInfo stores its text under the key "info" instead of "name" or "desc".
/// </summary>
public struct ErrInfo : BaseData{
	public string info;


	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			info = json["info"].AsString();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Writes the single "info" key back, matching TryParse.
	/// </summary>
	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("info", info);
		return json.ToString();
	}
}

/// <summary>
/// Event carries only a name.
/// </summary>
public struct Event : BaseData{
	public string name;


	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			name = json["name"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("name", name);
		return json.ToString();
	}
}

/// <summary>
/// Fort keeps a string id with desc and name. Its rows are loaded into a list, not a dictionary.
/// </summary>
public struct Fort : BaseData{
	public string desc;
	public string id;
	public string name;


	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			desc = json["desc"].AsString();
			id = json["id"].AsString();
			name = json["name"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("desc", desc);
		json.AddField("id", id);
		json.AddField("name", name);
		return json.ToString();
	}
}

/// <summary>
/// Guardian stores buff_desc in place of a plain desc.
/// </summary>
public struct Guardian : BaseData{
	public string buff_desc;
	public string name;


	/// <summary>
	/// buff_desc and name are read from keys of the same names.
	/// </summary>
	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			buff_desc = json["buff_desc"].AsString();
			name = json["name"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("buff_desc", buff_desc);
		json.AddField("name", name);
		return json.ToString();
	}
}

/// <summary>
/// Guider carries only a name.
/// </summary>
public struct Guider : BaseData{
	public string name;


	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			name = json["name"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("name", name);
		return json.ToString();
	}
}

/// <summary>
/// Help is the one struct here with two levels of nesting: Help holds int-keyed HelpContent
/// entries, and each HelpContent holds a list of Content items. Parsing runs from the outside in,
/// and any inner failure makes the whole row fail.
/// </summary>
public struct Help : BaseData{
	public Dictionary<int, DocmBaseData.Help.HelpContent> help_content;

	/// <summary>
	/// HelpContent is one help entry. It has a list of Content sections, a link string and a name.
	/// </summary>
	public struct HelpContent : BaseData{
	public List<HelpContent.Content> content;
	public string link;
	public string name;


	/// <summary>
	/// The content list is parsed first. If it fails, the method returns false before link and name
	/// are read, so those two keep whatever values they had.
	/// </summary>
	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			// The out type List<Content> makes BaseDataUtil build a list with one parsed Content
			// per element of the "content" entry.
			if(!BaseDataUtil.TryParse<DocmBaseData.Help.HelpContent.Content>(json["content"], out content))
			{
				return false;
			}
			link = json["link"].AsString();
			name = json["name"].AsString();
			return true;
		}
		return false;
	}

	/// <summary>
	/// The content list is serialized through BaseDataUtil.ToJson. It therefore stays a nested
	/// array rather than being flattened into strings.
	/// </summary>
	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("content", BaseDataUtil.ToJson<DocmBaseData.Help.HelpContent.Content>(content));
		json.AddField("link", link);
		json.AddField("name", name);
		return json.ToString();
	}

	/// <summary>
	/// Content is one titled section of help text. It is the innermost level of the Help structure.
	/// </summary>
	public struct Content : BaseData{
		public string content;
		public string title;


	/// <summary>
	/// title and content are plain strings read from keys of the same names.
	/// </summary>
	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			content = json["content"].AsString();
			title = json["title"].AsString();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Writes the content and title keys back, matching TryParse.
	/// </summary>
	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("content", content);
		json.AddField("title", title);
		return json.ToString();
	}
	}
	}


	/// <summary>
	/// The whole row is passed to BaseDataUtil rather than one named field. The row's own entries
	/// therefore become the int-keyed HelpContent values of help_content.
	/// </summary>
	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			if(!BaseDataUtil.TryParse<DocmBaseData.Help.HelpContent>(json, out help_content))
			{
				return false;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// The whole help_content dictionary is placed under a single field named "0". The output is
	/// therefore shaped differently from the row that TryParse takes in, where the entries sit at
	/// the top level.
	/// </summary>
	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("0", BaseDataUtil.ToJson<DocmBaseData.Help.HelpContent>(help_content));
		return json.ToString();
	}
}

/// <summary>
/// Item keeps a separate chest_desc alongside its desc and name.
/// </summary>
public struct Item : BaseData{
	public string chest_desc;
	public string desc;
	public string name;


	/// <summary>
	/// chest_desc is read from its own key even for items that have no chest text.
	/// </summary>
	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			chest_desc = json["chest_desc"].AsString();
			desc = json["desc"].AsString();
			name = json["name"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("chest_desc", chest_desc);
		json.AddField("desc", desc);
		json.AddField("name", name);
		return json.ToString();
	}
}

/// <summary>
/// Knight pairs a string id with a name. Its rows are kept in a list.
/// </summary>
public struct Knight : BaseData{
	public string id;
	public string name;


	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			id = json["id"].AsString();
			name = json["name"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("id", id);
		json.AddField("name", name);
		return json.ToString();
	}
}

/// <summary>
/// KnightPosition keeps desc, a string id and name. Like Knight, its rows are kept in a list.
/// </summary>
public struct KnightPosition : BaseData{
	public string desc;
	public string id;
	public string name;


	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			desc = json["desc"].AsString();
			id = json["id"].AsString();
			name = json["name"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("desc", desc);
		json.AddField("id", id);
		json.AddField("name", name);
		return json.ToString();
	}
}

/// <summary>
/// Label stores its text under "info", as ErrInfo does.
/// </summary>
public struct Label : BaseData{
	public string info;


	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			info = json["info"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("info", info);
		return json.ToString();
	}
}

/// <summary>
/// GemFactory flattens numbered keys into a list. The key "name0" goes to index 0, "name1" to index
/// 1, and so on.
/// </summary>
public struct GemFactory : BaseData{
	public List<string> name_list;


	/// <summary>
	/// The number of keys in the row sets how many entries are read; their names are not checked.
	/// For example, a row with three keys makes this loop read name0, name1 and name2 in that
	/// order, whatever the three keys are actually called.
	/// </summary>
	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			// A fresh list is made on each successful parse, so entries from an earlier parse are
			// never carried over.
			name_list = new List<string>();
			for(int i = 0; i < json.keys_count; i++)
			{
				string key = "name" + i;
				name_list.Add(json[key].AsString());
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Builds the numbered keys from the list positions. A three-entry list becomes name0, name1
	/// and name2, which is the form TryParse reads back.
	/// </summary>
	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		for(int i = 0; i < name_list.Count; i++)
		{
			string key = "name" + i;
			json.AddField(key, name_list[i]);
		}
		return json.ToString();
	}
}

/// <summary>
/// Lang pairs a brief string with a name.
/// </summary>
public struct Lang : BaseData{
	public string brief;
	public string name;


	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			brief = json["brief"].AsString();
			name = json["name"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("brief", brief);
		json.AddField("name", name);
		return json.ToString();
	}
}

/// <summary>
/// Language holds a desc string and an integer status.
/// </summary>
public struct Language : BaseData{
	public string desc;
	public int status;


	/// <summary>
	/// status is read with AsInt. A change to its type must be made here and in ToString together.
	/// </summary>
	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			desc = json["desc"].AsString();
			status = json["status"].AsInt();
			return true;
		}
		return false;
	}

	/// <summary>
	/// status is written back as a number, matching how it was read.
	/// </summary>
	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("desc", desc);
		json.AddField("status", status);
		return json.ToString();
	}
}

/// <summary>
/// LordSkill keeps desc, a string id and name. InitBaseData fills doc_lord_skill from this struct,
/// but ToJson does not write that table out.
/// </summary>
public struct LordSkill : BaseData{
	public string desc;
	public string id;
	public string name;


	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			desc = json["desc"].AsString();
			id = json["id"].AsString();
			name = json["name"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("desc", desc);
		json.AddField("id", id);
		json.AddField("name", name);
		return json.ToString();
	}
}

/// <summary>
/// Mail has a character, a title and the content text.
/// </summary>
public struct Mail : BaseData{
	public string character;
	public string content;
	public string title;


	/// <summary>
	/// All three strings are read by key. The row succeeds as long as it is a table.
	/// </summary>
	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			character = json["character"].AsString();
			content = json["content"].AsString();
			title = json["title"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("character", character);
		json.AddField("content", content);
		json.AddField("title", title);
		return json.ToString();
	}
}

/// <summary>
/// MarchStatus pairs a string id with a name.
/// </summary>
public struct MarchStatus : BaseData{
	public string id;
	public string name;


	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			id = json["id"].AsString();
			name = json["name"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("id", id);
		json.AddField("name", name);
		return json.ToString();
	}
}

/// <summary>
/// MarchType pairs a string id with a name, the same layout as MarchStatus.
/// </summary>
public struct MarchType : BaseData{
	public string id;
	public string name;


	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			id = json["id"].AsString();
			name = json["name"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("id", id);
		json.AddField("name", name);
		return json.ToString();
	}
}

/// <summary>
/// More carries only a name.
/// </summary>
public struct More : BaseData{
	public string name;


	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			name = json["name"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("name", name);
		return json.ToString();
	}
}

/// <summary>
/// News pairs content text with a name.
/// </summary>
public struct News : BaseData{
	public string content;
	public string name;


	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			content = json["content"].AsString();
			name = json["name"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("content", content);
		json.AddField("name", name);
		return json.ToString();
	}
}

/// <summary>
/// NotificationType keeps separate sound strings for Android and iOS, plus an svr_ pair for each
/// platform.
/// </summary>
public struct NotificationType : BaseData{
	public string android_music;
	public string desc;
	public string ios_music;
	public string name;
    public string svr_android_music;
    public string svr_ios_music;

    /// <summary>
    /// Reads all six keys. The two svr_ keys are read independently of the plain android_music and
    /// ios_music keys.
    /// </summary>
    public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			android_music = json["android_music"].AsString();
			desc = json["desc"].AsString();
			ios_music = json["ios_music"].AsString();
			name = json["name"].AsString();
			svr_android_music = json["svr_android_music"].AsString();
            svr_ios_music = json["svr_ios_music"].AsString();
            return true;
		}
		return false;
	}

	/// <summary>
	/// Writes all six keys back with the names TryParse reads.
	/// </summary>
	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("android_music", android_music);
		json.AddField("desc", desc);
		json.AddField("ios_music", ios_music);
		json.AddField("name", name);
		json.AddField("svr_android_music", svr_android_music);
        json.AddField("svr_ios_music", svr_ios_music);
        return json.ToString();
	}
}

/// <summary>
/// PlayerInfo carries only a name. Its rows are stored in a dictionary keyed by string.
/// </summary>
public struct PlayerInfo : BaseData{
	public string name;


	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			name = json["name"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("name", name);
		return json.ToString();
	}
}

/// <summary>
/// Province pairs a string id with a name. Its rows are kept in a list.
/// </summary>
public struct Province : BaseData{
	public string id;
	public string name;


	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			id = json["id"].AsString();
			name = json["name"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("id", id);
		json.AddField("name", name);
		return json.ToString();
	}
}

/// <summary>
/// Quest has a character field in addition to the desc, name and short_desc layout.
/// </summary>
public struct Quest : BaseData{
	public string character;
	public string desc;
	public string name;
	public string short_desc;


	/// <summary>
	/// All four strings are read by key. A missing key does not cause a false result.
	/// </summary>
	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			character = json["character"].AsString();
			desc = json["desc"].AsString();
			name = json["name"].AsString();
			short_desc = json["short_desc"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("character", character);
		json.AddField("desc", desc);
		json.AddField("name", name);
		json.AddField("short_desc", short_desc);
		return json.ToString();
	}
}

/// <summary>
/// Rank keeps desc, a string id and name.
/// </summary>
public struct Rank : BaseData{
	public string desc;
	public string id;
	public string name;


	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			desc = json["desc"].AsString();
			id = json["id"].AsString();
			name = json["name"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("desc", desc);
		json.AddField("id", id);
		json.AddField("name", name);
		return json.ToString();
	}
}

/// <summary>
/// ResearchTree carries only a name.
/// </summary>
public struct ResearchTree : BaseData{
	public string name;


	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			name = json["name"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("name", name);
		return json.ToString();
	}
}

/// <summary>
/// Research keeps desc, id, name and short_desc. Its rows are loaded into a list.
/// </summary>
public struct Research : BaseData{
	public string desc;
	public string id;
	public string name;
	public string short_desc;


	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			desc = json["desc"].AsString();
			id = json["id"].AsString();
			name = json["name"].AsString();
			short_desc = json["short_desc"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("desc", desc);
		json.AddField("id", id);
		json.AddField("name", name);
		json.AddField("short_desc", short_desc);
		return json.ToString();
	}
}

/// <summary>
/// Resource pairs a string id with a name. Its rows are loaded into a list.
/// </summary>
public struct Resource : BaseData{
	public string id;
	public string name;


	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			id = json["id"].AsString();
			name = json["name"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("id", id);
		json.AddField("name", name);
		return json.ToString();
	}
}

/// <summary>
/// ScrollType pairs a desc with a name.
/// </summary>
public struct ScrollType : BaseData{
	public string desc;
	public string name;


	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			desc = json["desc"].AsString();
			name = json["name"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("desc", desc);
		json.AddField("name", name);
		return json.ToString();
	}
}

/// <summary>
/// SupportMailBody holds a string id with a title and the content text.
/// </summary>
public struct SupportMailBody : BaseData{
	public string content;
	public string id;
	public string title;


	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			content = json["content"].AsString();
			id = json["id"].AsString();
			title = json["title"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("content", content);
		json.AddField("id", id);
		json.AddField("title", title);
		return json.ToString();
	}
}

/// <summary>
/// SupportMail holds two strings under the keys "a0" and "a1".
/// </summary>
public struct SupportMail : BaseData{
	public string a0;
	public string a1;


	/// <summary>
	/// a0 and a1 are read from keys with exactly those names.
	/// </summary>
	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			a0 = json["a0"].AsString();
			a1 = json["a1"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("a0", a0);
		json.AddField("a1", a1);
		return json.ToString();
	}
}

/// <summary>
/// Task has the most text fields of any row struct here: seven strings, each read from a key of the
/// same name.
/// </summary>
public struct Task : BaseData{
	public string character;
	public string desc;
	public string finish_desc;
	public string free_desc;
	public string name;
	public string short_desc;
	public string title_desc;


	/// <summary>
	/// Every one of the seven keys is read. The result is true as soon as the row is a table, even
	/// if some descriptions are absent.
	/// </summary>
	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			character = json["character"].AsString();
			desc = json["desc"].AsString();
			finish_desc = json["finish_desc"].AsString();
			free_desc = json["free_desc"].AsString();
			name = json["name"].AsString();
			short_desc = json["short_desc"].AsString();
			title_desc = json["title_desc"].AsString();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Writes all seven keys back, so parsing the output gives the same fields.
	/// </summary>
	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("character", character);
		json.AddField("desc", desc);
		json.AddField("finish_desc", finish_desc);
		json.AddField("free_desc", free_desc);
		json.AddField("name", name);
		json.AddField("short_desc", short_desc);
		json.AddField("title_desc", title_desc);
		return json.ToString();
	}
}

/// <summary>
/// Tile, like Building, has a nested level_desc list of strings next to its id and name.
/// </summary>
public struct Tile : BaseData{
	public string id;
	public List<string> level_desc;
	public string name;


	/// <summary>
	/// id and name are set before level_desc. If the list parse fails, those two keep their new
	/// values even though false is returned.
	/// </summary>
	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			id = json["id"].AsString();
			name = json["name"].AsString();
			if(!BaseDataUtil.TryParse(json["level_desc"], out level_desc))
			{
				return false;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// level_desc goes through BaseDataUtil.ToJson, so it stays nested in the output.
	/// </summary>
	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("id", id);
		json.AddField("name", name);
		json.AddField("level_desc", BaseDataUtil.ToJson(level_desc));
		return json.ToString();
	}
}

/// <summary>
/// Tips pairs content text with a name.
/// </summary>
public struct Tips : BaseData{
	public string content;
	public string name;


	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			content = json["content"].AsString();
			name = json["name"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("content", content);
		json.AddField("name", name);
		return json.ToString();
	}
}

/// <summary>
/// TitleDesc uses the same buff_desc, desc and name keys as Title. The two are separate types
/// loaded from separate tables.
/// </summary>
public struct TitleDesc : BaseData{
	public string buff_desc;
	public string desc;
	public string name;


	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			buff_desc = json["buff_desc"].AsString();
			desc = json["desc"].AsString();
			name = json["name"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("buff_desc", buff_desc);
		json.AddField("desc", desc);
		json.AddField("name", name);
		return json.ToString();
	}
}

/// <summary>
/// Title holds buff_desc, desc and name.
/// </summary>
public struct Title : BaseData{
	public string buff_desc;
	public string desc;
	public string name;


	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			buff_desc = json["buff_desc"].AsString();
			desc = json["desc"].AsString();
			name = json["name"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("buff_desc", buff_desc);
		json.AddField("desc", desc);
		json.AddField("name", name);
		return json.ToString();
	}
}

/// <summary>
/// TroopType pairs a string id with a name. Its rows are loaded into a list.
/// </summary>
public struct TroopType : BaseData{
	public string id;
	public string name;


	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			id = json["id"].AsString();
			name = json["name"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("id", id);
		json.AddField("name", name);
		return json.ToString();
	}
}

/// <summary>
/// Troop keeps desc, a string id and name. Its rows are loaded into a list.
/// </summary>
public struct Troop : BaseData{
	public string desc;
	public string id;
	public string name;


	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			desc = json["desc"].AsString();
			id = json["id"].AsString();
			name = json["name"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("desc", desc);
		json.AddField("id", id);
		json.AddField("name", name);
		return json.ToString();
	}
}

/// <summary>
/// VipQuest uses the desc, name and short_desc layout.
/// </summary>
public struct VipQuest : BaseData{
	public string desc;
	public string name;
	public string short_desc;


	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			desc = json["desc"].AsString();
			name = json["name"].AsString();
			short_desc = json["short_desc"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("desc", desc);
		json.AddField("name", name);
		json.AddField("short_desc", short_desc);
		return json.ToString();
	}
}

/// <summary>
/// World holds svr_name and throne_name, each read from a key of the same name.
/// </summary>
public struct World : BaseData{
	public string svr_name;
	public string throne_name;


	public bool TryParse(JSONObject json)
	{
		if (json != null && json.IsTable())
		{
			svr_name = json["svr_name"].AsString();
			throne_name = json["throne_name"].AsString();
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("svr_name", svr_name);
		json.AddField("throne_name", throne_name);
		return json.ToString();
	}
}

/// <summary>
/// One field per table. Each stays null until InitBaseData parses its table, and Init resets it.
/// The declared type is what selects the BaseDataUtil.TryParse overload: some tables become
/// int-keyed dictionaries, some string-keyed dictionaries, some lists, and a few plain string maps.
/// </summary>
public Dictionary<int, DocmBaseData.Account> doc_account;
public Dictionary<int, DocmBaseData.Age> doc_age;
/// <summary>
/// Keyed by string rather than int, and filled from the table named "doc_alliance_gift_new".
/// </summary>
public Dictionary<string, DocmBaseData.AllianceGift> doc_alliance_gift;
/// <summary>
/// A list rather than a dictionary, so rows are reached by position, not by key.
/// </summary>
public List<DocmBaseData.AllianceLanguage> doc_alliance_language;
public Dictionary<int, DocmBaseData.AlliancePosition> doc_alliance_position;
public Dictionary<int, DocmBaseData.AllianceQuest> doc_alliance_quest;
public Dictionary<int, DocmBaseData.Bounty> doc_bounty;
public Dictionary<int, DocmBaseData.BuffEquipFunc> doc_buff_equip_func;
public Dictionary<int, DocmBaseData.BuffInfo> doc_buff_info;
public Dictionary<int, DocmBaseData.Building> doc_building;
public Dictionary<int, DocmBaseData.Chat> doc_chat;
public Dictionary<int, DocmBaseData.DailyQuest> doc_daily_quest;
public Dictionary<int, DocmBaseData.DecorationSeries> doc_decoration_series;
public Dictionary<int, DocmBaseData.DragonMonsterSkill> doc_dragon_monster_skill;
public Dictionary<int, DocmBaseData.DragonSkill> doc_dragon_skill;
/// <summary>
/// Holds plain strings with no row struct. It is filled by the non-generic TryParse overload.
/// </summary>
public Dictionary<int, string> doc_dragon;
public Dictionary<int, DocmBaseData.EquipmentCrystal> doc_equipment_crystal;
public Dictionary<int, DocmBaseData.EquipmentMaterial> doc_equipment_material;
public Dictionary<int, DocmBaseData.EquipmentParts> doc_equipment_parts;
/// <summary>
/// Holds plain strings per int key, parsed without a row struct.
/// </summary>
public Dictionary<int, string> doc_equipment_quality;
public Dictionary<int, DocmBaseData.EquipmentSpecialCrystal> doc_equipment_special_crystal;
public Dictionary<int, DocmBaseData.EquipmentSubSeries> doc_equipment_sub_series;
public Dictionary<int, DocmBaseData.Equipment> doc_equipment;
public Dictionary<int, DocmBaseData.ErrInfo> doc_err_info;
public Dictionary<int, DocmBaseData.Event> doc_event;
public List<DocmBaseData.Fort> doc_fort;
public Dictionary<int, DocmBaseData.Guardian> doc_guardian;
/// <summary>
/// Holds plain strings per int key, like doc_dragon.
/// </summary>
public Dictionary<int, string> doc_guide;
public Dictionary<int, DocmBaseData.Guider> doc_guider;
/// <summary>
/// Each value is a Help, which itself holds int-keyed HelpContent entries.
/// </summary>
public Dictionary<int, DocmBaseData.Help> doc_help;
public Dictionary<int, DocmBaseData.Item> doc_item;
public List<DocmBaseData.Knight> doc_knight;
public List<DocmBaseData.KnightPosition> doc_knight_position;
public Dictionary<int, DocmBaseData.Label> doc_label;
public Dictionary<int, DocmBaseData.GemFactory> doc_gem_factory;
public Dictionary<int, DocmBaseData.Lang> doc_lang;
public Dictionary<int, DocmBaseData.Language> doc_language;
public Dictionary<int, DocmBaseData.LordSkill> doc_lord_skill;
public Dictionary<int, DocmBaseData.Mail> doc_mail;
public Dictionary<int, DocmBaseData.MarchStatus> doc_march_status;
public Dictionary<int, DocmBaseData.MarchType> doc_march_type;
public Dictionary<int, DocmBaseData.More> doc_more;
public Dictionary<int, DocmBaseData.News> doc_news;
public Dictionary<int, DocmBaseData.NotificationType> doc_notification_type;
/// <summary>
/// Keyed by string, like doc_alliance_gift.
/// </summary>
public Dictionary<string, DocmBaseData.PlayerInfo> doc_player_info;
public List<DocmBaseData.Province> doc_province;
public Dictionary<int, DocmBaseData.Quest> doc_quest;
public Dictionary<int, DocmBaseData.Rank> doc_rank;
public Dictionary<int, DocmBaseData.ResearchTree> doc_research_tree;
public List<DocmBaseData.Research> doc_research;
public List<DocmBaseData.Resource> doc_resource;
/// <summary>
/// Both keys and values are strings. It is parsed by the non-generic overload.
/// </summary>
public Dictionary<string, string> doc_rewards;
public Dictionary<int, DocmBaseData.ScrollType> doc_scroll_type;
public Dictionary<int, DocmBaseData.SupportMailBody> doc_support_mail_body;
public List<DocmBaseData.SupportMail> doc_support_mail;
public Dictionary<int, DocmBaseData.Task> doc_task;
public Dictionary<int, DocmBaseData.Tile> doc_tile;
public Dictionary<int, DocmBaseData.Tips> doc_tips;
public Dictionary<int, DocmBaseData.TitleDesc> doc_title_desc;
public Dictionary<int, DocmBaseData.Title> doc_title;
public List<DocmBaseData.TroopType> doc_troop_type;
public List<DocmBaseData.Troop> doc_troop;
public Dictionary<int, DocmBaseData.VipQuest> doc_vip_quest;
public Dictionary<int, DocmBaseData.World> doc_world;

/// <summary>
/// Serializes the loaded tables into one JSON object, with each field name used as its key.
/// doc_dragon, doc_guardian, doc_help, doc_lord_skill, doc_notification_type and doc_player_info
/// are not written here, so the output covers only the tables listed below. A table that was never
/// loaded is passed to BaseDataUtil.ToJson as null.
/// </summary>
public string ToJson()
{
	JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
	json.AddField("doc_account", BaseDataUtil.ToJson<DocmBaseData.Account>(doc_account));
	json.AddField("doc_age", BaseDataUtil.ToJson<DocmBaseData.Age>(doc_age));
	json.AddField("doc_alliance_gift", BaseDataUtil.ToJson<DocmBaseData.AllianceGift>(doc_alliance_gift));
	json.AddField("doc_alliance_language", BaseDataUtil.ToJson<DocmBaseData.AllianceLanguage>(doc_alliance_language));
	json.AddField("doc_alliance_position", BaseDataUtil.ToJson<DocmBaseData.AlliancePosition>(doc_alliance_position));
	json.AddField("doc_alliance_quest", BaseDataUtil.ToJson<DocmBaseData.AllianceQuest>(doc_alliance_quest));
	json.AddField("doc_bounty", BaseDataUtil.ToJson<DocmBaseData.Bounty>(doc_bounty));
	json.AddField("doc_buff_equip_func", BaseDataUtil.ToJson<DocmBaseData.BuffEquipFunc>(doc_buff_equip_func));
	json.AddField("doc_buff_info", BaseDataUtil.ToJson<DocmBaseData.BuffInfo>(doc_buff_info));
	json.AddField("doc_building", BaseDataUtil.ToJson<DocmBaseData.Building>(doc_building));
	json.AddField("doc_chat", BaseDataUtil.ToJson<DocmBaseData.Chat>(doc_chat));
	json.AddField("doc_daily_quest", BaseDataUtil.ToJson<DocmBaseData.DailyQuest>(doc_daily_quest));
	json.AddField("doc_decoration_series", BaseDataUtil.ToJson<DocmBaseData.DecorationSeries>(doc_decoration_series));
	json.AddField("doc_dragon_monster_skill", BaseDataUtil.ToJson<DocmBaseData.DragonMonsterSkill>(doc_dragon_monster_skill));
	json.AddField("doc_dragon_skill", BaseDataUtil.ToJson<DocmBaseData.DragonSkill>(doc_dragon_skill));
	json.AddField("doc_equipment_crystal", BaseDataUtil.ToJson<DocmBaseData.EquipmentCrystal>(doc_equipment_crystal));
	json.AddField("doc_equipment_material", BaseDataUtil.ToJson<DocmBaseData.EquipmentMaterial>(doc_equipment_material));
	json.AddField("doc_equipment_parts", BaseDataUtil.ToJson<DocmBaseData.EquipmentParts>(doc_equipment_parts));
	// doc_equipment_quality, doc_guide and doc_rewards hold plain strings. They therefore use the
	// non-generic ToJson overload.
	json.AddField("doc_equipment_quality", BaseDataUtil.ToJson(doc_equipment_quality));
	json.AddField("doc_equipment_special_crystal", BaseDataUtil.ToJson<DocmBaseData.EquipmentSpecialCrystal>(doc_equipment_special_crystal));
	json.AddField("doc_equipment_sub_series", BaseDataUtil.ToJson<DocmBaseData.EquipmentSubSeries>(doc_equipment_sub_series));
	json.AddField("doc_equipment", BaseDataUtil.ToJson<DocmBaseData.Equipment>(doc_equipment));
	json.AddField("doc_err_info", BaseDataUtil.ToJson<DocmBaseData.ErrInfo>(doc_err_info));
	json.AddField("doc_event", BaseDataUtil.ToJson<DocmBaseData.Event>(doc_event));
	json.AddField("doc_fort", BaseDataUtil.ToJson<DocmBaseData.Fort>(doc_fort));
	json.AddField("doc_guide", BaseDataUtil.ToJson(doc_guide));
	json.AddField("doc_guider", BaseDataUtil.ToJson<DocmBaseData.Guider>(doc_guider));
	json.AddField("doc_item", BaseDataUtil.ToJson<DocmBaseData.Item>(doc_item));
	json.AddField("doc_knight", BaseDataUtil.ToJson<DocmBaseData.Knight>(doc_knight));
	json.AddField("doc_knight_position", BaseDataUtil.ToJson<DocmBaseData.KnightPosition>(doc_knight_position));
	json.AddField("doc_label", BaseDataUtil.ToJson<DocmBaseData.Label>(doc_label));
	json.AddField("doc_gem_factory", BaseDataUtil.ToJson<DocmBaseData.GemFactory>(doc_gem_factory));
	json.AddField("doc_lang", BaseDataUtil.ToJson<DocmBaseData.Lang>(doc_lang));
	json.AddField("doc_language", BaseDataUtil.ToJson<DocmBaseData.Language>(doc_language));
	json.AddField("doc_mail", BaseDataUtil.ToJson<DocmBaseData.Mail>(doc_mail));
	json.AddField("doc_march_status", BaseDataUtil.ToJson<DocmBaseData.MarchStatus>(doc_march_status));
	json.AddField("doc_march_type", BaseDataUtil.ToJson<DocmBaseData.MarchType>(doc_march_type));
	json.AddField("doc_more", BaseDataUtil.ToJson<DocmBaseData.More>(doc_more));
	json.AddField("doc_news", BaseDataUtil.ToJson<DocmBaseData.News>(doc_news));
	json.AddField("doc_province", BaseDataUtil.ToJson<DocmBaseData.Province>(doc_province));
	json.AddField("doc_quest", BaseDataUtil.ToJson<DocmBaseData.Quest>(doc_quest));
	json.AddField("doc_rank", BaseDataUtil.ToJson<DocmBaseData.Rank>(doc_rank));
	json.AddField("doc_research_tree", BaseDataUtil.ToJson<DocmBaseData.ResearchTree>(doc_research_tree));
	json.AddField("doc_research", BaseDataUtil.ToJson<DocmBaseData.Research>(doc_research));
	json.AddField("doc_resource", BaseDataUtil.ToJson<DocmBaseData.Resource>(doc_resource));
	json.AddField("doc_rewards", BaseDataUtil.ToJson(doc_rewards));
	json.AddField("doc_scroll_type", BaseDataUtil.ToJson<DocmBaseData.ScrollType>(doc_scroll_type));
	json.AddField("doc_support_mail_body", BaseDataUtil.ToJson<DocmBaseData.SupportMailBody>(doc_support_mail_body));
	json.AddField("doc_support_mail", BaseDataUtil.ToJson<DocmBaseData.SupportMail>(doc_support_mail));
	json.AddField("doc_task", BaseDataUtil.ToJson<DocmBaseData.Task>(doc_task));
	json.AddField("doc_tile", BaseDataUtil.ToJson<DocmBaseData.Tile>(doc_tile));
	json.AddField("doc_tips", BaseDataUtil.ToJson<DocmBaseData.Tips>(doc_tips));
	json.AddField("doc_title", BaseDataUtil.ToJson<DocmBaseData.Title>(doc_title));
	json.AddField("doc_title_desc", BaseDataUtil.ToJson<DocmBaseData.TitleDesc>(doc_title_desc));
	json.AddField("doc_troop_type", BaseDataUtil.ToJson<DocmBaseData.TroopType>(doc_troop_type));
	json.AddField("doc_troop", BaseDataUtil.ToJson<DocmBaseData.Troop>(doc_troop));
	json.AddField("doc_vip_quest", BaseDataUtil.ToJson<DocmBaseData.VipQuest>(doc_vip_quest));
	json.AddField("doc_world", BaseDataUtil.ToJson<DocmBaseData.World>(doc_world));
	return json.ToString();
}

	/// <summary>
	/// Drops every loaded table and clears m_has_init_set, so the next InitBaseData call for any
	/// name parses it again. doc_dragon, doc_guardian, doc_help, doc_notification_type and
	/// doc_player_info are not set to null here, so they keep their previous contents until
	/// InitBaseData parses them again.
	/// </summary>
	public void Init()
	{
		doc_account = null;
		doc_age = null;
		doc_alliance_gift = null;
		doc_alliance_language = null;
		doc_alliance_position = null;
		doc_alliance_quest = null;
		doc_bounty = null;
		doc_buff_equip_func = null;
		doc_buff_info = null;
		doc_building = null;
		doc_chat = null;
		doc_daily_quest = null;
		doc_decoration_series = null;
		doc_dragon_monster_skill = null;
		doc_dragon_skill = null;
		doc_equipment_crystal = null;
		doc_equipment_material = null;
		doc_equipment_parts = null;
		doc_equipment_quality = null;
		doc_equipment_special_crystal = null;
		doc_equipment_sub_series = null;
		doc_equipment = null;
		doc_err_info = null;
		doc_event = null;
		doc_fort = null;
		doc_guide = null;
		doc_guider = null;
		doc_item = null;
		doc_knight = null;
		doc_knight_position = null;
		doc_label = null;
		doc_gem_factory = null;
		doc_lang = null;
		doc_language = null;
		doc_lord_skill = null;
		doc_mail = null;
		doc_march_status = null;
		doc_march_type = null;
		doc_more = null;
		doc_news = null;
		doc_province = null;
		doc_quest = null;
		doc_rank = null;
		doc_research_tree = null;
		doc_research = null;
		doc_resource = null;
		doc_rewards = null;
		doc_scroll_type = null;
		doc_support_mail_body = null;
		doc_support_mail = null;
		doc_task = null;
		doc_tile = null;
		doc_tips = null;
		doc_title = null;
		doc_title_desc = null;
		doc_troop_type = null;
		doc_troop = null;
		doc_vip_quest = null;
		doc_world = null;
		// Clearing the set comes after the fields are reset. Once it is empty, no earlier parse
		// can be skipped.
		m_has_init_set.Clear();
	}

	/// <summary>
	/// Loads one table by name into its field, at most once per Init. It returns true at once for a
	/// name already recorded and false when the table is missing or the name is unknown. Otherwise
	/// it returns the parse result, recording the name only when the parse succeeds.
	/// </summary>
	public bool InitBaseData(string table_name)
	{
		if (m_has_init_set.Contains(table_name))
		{
			return true;
		}
		// The sub table is looked up under the same name with Const.SUB_PREFIX in front. It is
		// optional: only the main table's absence causes a false result.
		DataTable table = DataManager.GetTable(table_name);
		DataTable sub_table = DataManager.GetTable(Const.SUB_PREFIX + table_name);
		if (table == null || table.m_data == null)
		{
			return false;
		}
		// json refers to the main table's own data, not a copy. Whatever is merged into it below
		// therefore stays in table.m_data.
		JSONObject json = table.m_data;
		// The sub table's entries are merged into the main data only when the sub table exists and
		// JSONObject.IsValid accepts its data. Rows from both tables are then parsed together by
		// the case below.
		if (sub_table != null && JSONObject.IsValid(sub_table.m_data))
		{
			json.AddTotalField(sub_table.m_data);
		}
		bool success = false;
		// Logged for every table that reaches this point, including names that the switch does not
		// know.
		Debug.LogWarning("befin : " + table_name);
		switch (table_name)
		{
			case "doc_account":
				success = BaseDataUtil.TryParse<DocmBaseData.Account>(json, out doc_account);
				break;
			case "doc_age":
				success = BaseDataUtil.TryParse<DocmBaseData.Age>(json, out doc_age);
				break;
			// The case label and the field name differ here. Callers must pass
			// "doc_alliance_gift_new" to fill doc_alliance_gift, and that is the name recorded in
			// m_has_init_set.
			case "doc_alliance_gift_new":
				success = BaseDataUtil.TryParse<DocmBaseData.AllianceGift>(json, out doc_alliance_gift);
				break;
			case "doc_alliance_language":
				success = BaseDataUtil.TryParse<DocmBaseData.AllianceLanguage>(json, out doc_alliance_language);
				break;
			case "doc_alliance_position":
				success = BaseDataUtil.TryParse<DocmBaseData.AlliancePosition>(json, out doc_alliance_position);
				break;
			case "doc_alliance_quest":
				success = BaseDataUtil.TryParse<DocmBaseData.AllianceQuest>(json, out doc_alliance_quest);
				break;
			case "doc_bounty":
				success = BaseDataUtil.TryParse<DocmBaseData.Bounty>(json, out doc_bounty);
				break;
			case "doc_buff_equip_func":
				success = BaseDataUtil.TryParse<DocmBaseData.BuffEquipFunc>(json, out doc_buff_equip_func);
				break;
			case "doc_buff_info":
				success = BaseDataUtil.TryParse<DocmBaseData.BuffInfo>(json, out doc_buff_info);
				break;
			case "doc_building":
				success = BaseDataUtil.TryParse<DocmBaseData.Building>(json, out doc_building);
				break;
			case "doc_chat":
				success = BaseDataUtil.TryParse<DocmBaseData.Chat>(json, out doc_chat);
				break;
			case "doc_daily_quest":
				success = BaseDataUtil.TryParse<DocmBaseData.DailyQuest>(json, out doc_daily_quest);
				break;
			case "doc_decoration_series":
				success = BaseDataUtil.TryParse<DocmBaseData.DecorationSeries>(json, out doc_decoration_series);
				break;
			case "doc_dragon_monster_skill":
				success = BaseDataUtil.TryParse<DocmBaseData.DragonMonsterSkill>(json, out doc_dragon_monster_skill);
				break;
			case "doc_dragon_skill":
				success = BaseDataUtil.TryParse<DocmBaseData.DragonSkill>(json, out doc_dragon_skill);
				break;
			case "doc_dragon":
				// doc_dragon has no row struct, so the overload chosen by its Dictionary<int,
				// string> type parses the values as plain strings.
				success = BaseDataUtil.TryParse(json, out doc_dragon);
				break;
			case "doc_equipment_crystal":
				success = BaseDataUtil.TryParse<DocmBaseData.EquipmentCrystal>(json, out doc_equipment_crystal);
				break;
			case "doc_equipment_material":
				success = BaseDataUtil.TryParse<DocmBaseData.EquipmentMaterial>(json, out doc_equipment_material);
				break;
			case "doc_equipment_parts":
				success = BaseDataUtil.TryParse<DocmBaseData.EquipmentParts>(json, out doc_equipment_parts);
				break;
			case "doc_equipment_quality":
				success = BaseDataUtil.TryParse(json, out doc_equipment_quality);
				break;
			case "doc_equipment_special_crystal":
				success = BaseDataUtil.TryParse<DocmBaseData.EquipmentSpecialCrystal>(json, out doc_equipment_special_crystal);
				break;
			case "doc_equipment_sub_series":
				success = BaseDataUtil.TryParse<DocmBaseData.EquipmentSubSeries>(json, out doc_equipment_sub_series);
				break;
			case "doc_equipment":
				success = BaseDataUtil.TryParse<DocmBaseData.Equipment>(json, out doc_equipment);
				break;
			case "doc_err_info":
				success = BaseDataUtil.TryParse<DocmBaseData.ErrInfo>(json, out doc_err_info);
				break;
			case "doc_event":
				success = BaseDataUtil.TryParse<DocmBaseData.Event>(json, out doc_event);
				break;
			case "doc_fort":
				success = BaseDataUtil.TryParse<DocmBaseData.Fort>(json, out doc_fort);
				break;
			case "doc_guardian":
				success = BaseDataUtil.TryParse<DocmBaseData.Guardian>(json, out doc_guardian);
				break;
			case "doc_guide":
				success = BaseDataUtil.TryParse(json, out doc_guide);
				break;
			case "doc_guider":
				success = BaseDataUtil.TryParse<DocmBaseData.Guider>(json, out doc_guider);
				break;
			case "doc_help":
				// Help rows nest two levels deep. A failure inside any HelpContent or Content
				// makes this whole table fail.
				success = BaseDataUtil.TryParse<DocmBaseData.Help>(json, out doc_help);
				break;
			case "doc_item":
				success = BaseDataUtil.TryParse<DocmBaseData.Item>(json, out doc_item);
				break;
			case "doc_knight":
				success = BaseDataUtil.TryParse<DocmBaseData.Knight>(json, out doc_knight);
				break;
			case "doc_knight_position":
				success = BaseDataUtil.TryParse<DocmBaseData.KnightPosition>(json, out doc_knight_position);
				break;
			case "doc_label":
				success = BaseDataUtil.TryParse<DocmBaseData.Label>(json, out doc_label);
				break;
			case "doc_gem_factory":
				success = BaseDataUtil.TryParse<DocmBaseData.GemFactory>(json, out doc_gem_factory);
				break;
			case "doc_lang":
				success = BaseDataUtil.TryParse<DocmBaseData.Lang>(json, out doc_lang);
				break;
			case "doc_language":
				success = BaseDataUtil.TryParse<DocmBaseData.Language>(json, out doc_language);
				break;
			case "doc_lord_skill":
				success = BaseDataUtil.TryParse<DocmBaseData.LordSkill>(json, out doc_lord_skill);
				break;
			case "doc_mail":
				success = BaseDataUtil.TryParse<DocmBaseData.Mail>(json, out doc_mail);
				break;
			case "doc_march_status":
				success = BaseDataUtil.TryParse<DocmBaseData.MarchStatus>(json, out doc_march_status);
				break;
			case "doc_march_type":
				success = BaseDataUtil.TryParse<DocmBaseData.MarchType>(json, out doc_march_type);
				break;
			case "doc_more":
				success = BaseDataUtil.TryParse<DocmBaseData.More>(json, out doc_more);
				break;
			case "doc_news":
				success = BaseDataUtil.TryParse<DocmBaseData.News>(json, out doc_news);
				break;
			case "doc_notification_type":
				success = BaseDataUtil.TryParse<DocmBaseData.NotificationType>(json, out doc_notification_type);
				break;
			case "doc_player_info":
				success = BaseDataUtil.TryParse<DocmBaseData.PlayerInfo>(json, out doc_player_info);
				break;
			case "doc_province":
				success = BaseDataUtil.TryParse<DocmBaseData.Province>(json, out doc_province);
				break;
			case "doc_quest":
				success = BaseDataUtil.TryParse<DocmBaseData.Quest>(json, out doc_quest);
				break;
			case "doc_rank":
				success = BaseDataUtil.TryParse<DocmBaseData.Rank>(json, out doc_rank);
				break;
			case "doc_research_tree":
				success = BaseDataUtil.TryParse<DocmBaseData.ResearchTree>(json, out doc_research_tree);
				break;
			case "doc_research":
				success = BaseDataUtil.TryParse<DocmBaseData.Research>(json, out doc_research);
				break;
			case "doc_resource":
				success = BaseDataUtil.TryParse<DocmBaseData.Resource>(json, out doc_resource);
				break;
			case "doc_rewards":
				success = BaseDataUtil.TryParse(json, out doc_rewards);
				break;
			case "doc_scroll_type":
				success = BaseDataUtil.TryParse<DocmBaseData.ScrollType>(json, out doc_scroll_type);
				break;
			case "doc_support_mail_body":
				success = BaseDataUtil.TryParse<DocmBaseData.SupportMailBody>(json, out doc_support_mail_body);
				break;
			case "doc_support_mail":
				success = BaseDataUtil.TryParse<DocmBaseData.SupportMail>(json, out doc_support_mail);
				break;
			case "doc_task":
				success = BaseDataUtil.TryParse<DocmBaseData.Task>(json, out doc_task);
				break;
			case "doc_tile":
				success = BaseDataUtil.TryParse<DocmBaseData.Tile>(json, out doc_tile);
				break;
			case "doc_tips":
				success = BaseDataUtil.TryParse<DocmBaseData.Tips>(json, out doc_tips);
				break;
			case "doc_title":
				success = BaseDataUtil.TryParse<DocmBaseData.Title>(json, out doc_title);
				break;
			case "doc_title_desc":
				success = BaseDataUtil.TryParse<DocmBaseData.TitleDesc>(json, out doc_title_desc);
				break;
			case "doc_troop_type":
				success = BaseDataUtil.TryParse<DocmBaseData.TroopType>(json, out doc_troop_type);
				break;
			case "doc_troop":
				success = BaseDataUtil.TryParse<DocmBaseData.Troop>(json, out doc_troop);
				break;
			case "doc_vip_quest":
				success = BaseDataUtil.TryParse<DocmBaseData.VipQuest>(json, out doc_vip_quest);
				break;
			case "doc_world":
				success = BaseDataUtil.TryParse<DocmBaseData.World>(json, out doc_world);
				break;
			// An unknown name returns false straight away. It is neither logged as an error nor
			// added to m_has_init_set.
			default:
				return false;
		}
		// Only a successful parse calls DataManager.SetTable and records the name. A failed table
		// is not recorded and is parsed again on the next request.
		if (success)
		{
			// SetTable is called with null for its three other arguments once the rows have been
			// copied into the typed field above.
			DataManager.SetTable(table_name, null, null, null);
			m_has_init_set.Add(table_name);
		}
		else
		{
			// Failures are logged with the table name, and the false result is still returned to
			// the caller.
			Debug.LogError("faild : " + table_name);
		}
		return success;
	}

}

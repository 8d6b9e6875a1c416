/*
 * Serves game table data from one shared DocmBaseData instance through static accessors, and
 * builds label, tip and error text on top of them. Every accessor first calls InitBaseData with
 * its table name. It reads the matching field only when that call returns true, so callers never
 * prepare a table themselves. Try…ById methods copy one entry into a caller-supplied ref variable
 * and return whether it was found. Get… methods return the stored collection itself, or log an
 * error and return a fresh empty one. GetLabel, GetErrorDesc and the Tips helpers read these
 * tables, and GetEscLabel fills numbered STRINGn placeholders from an '&'-separated parameter
 * string.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Every member is static, so nothing here needs or uses an instance of this class.
/// </summary>
public class DocmData
{
    // doc_label 中的文本id
    public enum LABEL
    {
        /// <summary>
        /// An enum member becomes its underlying int only through an explicit cast, which
        /// GetLabel(int) needs before it can look up this id.
        /// </summary>
        PER_2 = 8,      // "a/b"
    }

    /// <summary>
    /// Every accessor shares this one instance. Each collection a Get method hands out is the same
    /// object all other callers see, so a change made through one caller is visible to all of them.
    /// </summary>
    private static DocmBaseData data = new DocmBaseData();

    /// <summary>
    /// Forwards to the shared instance. None of the accessors below call this; they only call
    /// InitBaseData for their own table.
    /// </summary>
    public static void Init()
    {
        data.Init();
    }

    /// <summary>
    /// Looks up an int key in the table loaded as "doc_account". On a miss, or when the table does
    /// not initialise, doc_data keeps whatever the caller passed in and the result is false, so the
    /// bool must be checked before doc_data is trusted.
    /// </summary>
    public static bool TryAccountById(int id, ref DocmBaseData.Account doc_data)
    {
        // The && short-circuits, so ContainsKey is reached only after InitBaseData has succeeded
        // for this table name; every accessor below relies on the same ordering.
        if (data.InitBaseData("doc_account") &&
            data.doc_account.ContainsKey(id)
            )
        {
            // Assigned only on the success path, which is what lets the bool result tell a real
            // entry apart from the caller's default.
            doc_data = data.doc_account[id];
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the live dictionary, not a copy, so a caller that adds or removes entries alters the
    /// table for every later lookup.
    /// </summary>
    public static Dictionary<int, DocmBaseData.Account> GetAccountDict()
    {
        if (data.InitBaseData("doc_account"))
        {
            return data.doc_account;
        }

        // Logged only when InitBaseData returns false. A table that loads but holds no rows
        // returns its own empty dictionary without any log.
        Debug.LogError("GetAccountDict Fail!");
        // A new empty dictionary is built on every failed call, so the result is never null and
        // writing to it changes no stored data.
        return new Dictionary<int, DocmBaseData.Account>();
    }

    /// <summary>
    /// Int-keyed lookup into "doc_age"; a false result leaves doc_data as passed.
    /// </summary>
    public static bool TryAgeById(int id, ref DocmBaseData.Age doc_data)
    {
        if (data.InitBaseData("doc_age") &&
            data.doc_age.ContainsKey(id)
            )
        {
            doc_data = data.doc_age[id];
            return true;
        }
        return false;
    }

    /// <summary>
    /// Each call re-runs the InitBaseData check before returning the stored dictionary.
    /// </summary>
    public static Dictionary<int, DocmBaseData.Age> GetAgeDict()
    {
        if (data.InitBaseData("doc_age"))
        {
            return data.doc_age;
        }

        Debug.LogError("GetAgeDict Fail!");
        return new Dictionary<int, DocmBaseData.Age>();
    }

    /// <summary>
    /// The table is gated under "doc_alliance_gift_new" but read from doc_alliance_gift, whose keys
    /// are strings. The int id is turned into its decimal text, so id 12 looks up key "12"; a
    /// stored key such as "012" can never be matched from here.
    /// </summary>
    public static bool TryAllianceGiftById(int id, ref DocmBaseData.AllianceGift doc_data)
    {
        // This table name must stay the same as the one in GetAllianceGiftList, since both gate
        // the same doc_alliance_gift field.
        if (data.InitBaseData("doc_alliance_gift_new") &&
            data.doc_alliance_gift.ContainsKey(id.ToString())
            )
        {
            // id.ToString() is evaluated again for the indexer and yields the same key that
            // ContainsKey just found.
            doc_data = data.doc_alliance_gift[id.ToString()];
            return true;
        }
        return false;
    }

    /// <summary>
    /// Despite the List in its name, this returns the string-keyed dictionary itself, so callers
    /// iterate key-value pairs.
    /// </summary>
    public static Dictionary<string, DocmBaseData.AllianceGift> GetAllianceGiftList()
    {
        if (data.InitBaseData("doc_alliance_gift_new"))
        {
            return data.doc_alliance_gift;
        }

        Debug.LogError("GetAllianceGiftList Fail!");
        return new Dictionary<string, DocmBaseData.AllianceGift>();
    }

    /// <summary>
    /// doc_alliance_language is a List, so id is a zero-based position rather than a stored key.
    /// With 3 entries, ids 0, 1 and 2 succeed, while id 3 fails the Count check and returns false.
    /// </summary>
    public static bool TryAllianceLanguageById(int id, ref DocmBaseData.AllianceLanguage doc_data)
    {
        if (data.InitBaseData("doc_alliance_language") &&
            data.doc_alliance_language.Count > id
            )
        {
            // Reads by position, so reordering the list changes which entry each id returns.
            doc_data = data.doc_alliance_language[id];
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the list in its stored order, the same order TryAllianceLanguageById indexes into.
    /// </summary>
    public static List<DocmBaseData.AllianceLanguage> GetAllianceLanguageList()
    {
        if (data.InitBaseData("doc_alliance_language"))
        {
            return data.doc_alliance_language;
        }

        Debug.LogError("GetAllianceLanguageList Fail!");
        return new List<DocmBaseData.AllianceLanguage>();
    }

    /// <summary>
    /// Int-keyed lookup into "doc_alliance_position"; unlike the list tables, ids here need not be
    /// contiguous.
    /// </summary>
    public static bool TryAlliancePositionById(int id, ref DocmBaseData.AlliancePosition doc_data)
    {
        if (data.InitBaseData("doc_alliance_position") &&
            data.doc_alliance_position.ContainsKey(id)
            )
        {
            doc_data = data.doc_alliance_position[id];
            return true;
        }
        return false;
    }

    public static Dictionary<int, DocmBaseData.AlliancePosition> GetAlliancePositionDict()
    {
        if (data.InitBaseData("doc_alliance_position"))
        {
            return data.doc_alliance_position;
        }

        Debug.LogError("GetAlliancePositionDict Fail!");
        return new Dictionary<int, DocmBaseData.AlliancePosition>();
    }

    /// <summary>
    /// Int-keyed lookup into "doc_alliance_quest"; false leaves doc_data unchanged.
    /// </summary>
    public static bool TryAllianceQuestById(int id, ref DocmBaseData.AllianceQuest doc_data)
    {
        if (data.InitBaseData("doc_alliance_quest") &&
            data.doc_alliance_quest.ContainsKey(id)
            )
        {
            doc_data = data.doc_alliance_quest[id];
            return true;
        }
        return false;
    }

    /// <summary>
    /// The shared quest dictionary itself; enumeration order is whatever the Dictionary holds, not
    /// sorted by id.
    /// </summary>
    public static Dictionary<int, DocmBaseData.AllianceQuest> GetAllianceQuestDict()
    {
        if (data.InitBaseData("doc_alliance_quest"))
        {
            return data.doc_alliance_quest;
        }

        Debug.LogError("GetAllianceQuestDict Fail!");
        return new Dictionary<int, DocmBaseData.AllianceQuest>();
    }

    /// <summary>
    /// Int-keyed lookup into "doc_bounty".
    /// </summary>
    public static bool TryBountyById(int id, ref DocmBaseData.Bounty doc_data)
    {
        if (data.InitBaseData("doc_bounty") &&
            data.doc_bounty.ContainsKey(id)
            )
        {
            doc_data = data.doc_bounty[id];
            return true;
        }
        return false;
    }

    public static Dictionary<int, DocmBaseData.Bounty> GetBountyDict()
    {
        if (data.InitBaseData("doc_bounty"))
        {
            return data.doc_bounty;
        }

        Debug.LogError("GetBountyDict Fail!");
        return new Dictionary<int, DocmBaseData.Bounty>();
    }

    /// <summary>
    /// Int-keyed lookup into "doc_buff_equip_func"; doc_data is written only when the key exists.
    /// </summary>
    public static bool TryBuffEquipFuncById(int id, ref DocmBaseData.BuffEquipFunc doc_data)
    {
        if (data.InitBaseData("doc_buff_equip_func") &&
            data.doc_buff_equip_func.ContainsKey(id)
            )
        {
            doc_data = data.doc_buff_equip_func[id];
            return true;
        }
        return false;
    }

    public static Dictionary<int, DocmBaseData.BuffEquipFunc> GetBuffEquipFuncDict()
    {
        if (data.InitBaseData("doc_buff_equip_func"))
        {
            return data.doc_buff_equip_func;
        }

        Debug.LogError("GetBuffEquipFuncDict Fail!");
        return new Dictionary<int, DocmBaseData.BuffEquipFunc>();
    }

    /// <summary>
    /// Int-keyed lookup into "doc_buff_info".
    /// </summary>
    public static bool TryBuffInfoById(int id, ref DocmBaseData.BuffInfo doc_data)
    {
        if (data.InitBaseData("doc_buff_info") &&
            data.doc_buff_info.ContainsKey(id)
            )
        {
            doc_data = data.doc_buff_info[id];
            return true;
        }
        return false;
    }

    public static Dictionary<int, DocmBaseData.BuffInfo> GetBuffInfoDict()
    {
        if (data.InitBaseData("doc_buff_info"))
        {
            return data.doc_buff_info;
        }

        Debug.LogError("GetBuffInfoDict Fail!");
        return new Dictionary<int, DocmBaseData.BuffInfo>();
    }

    /// <summary>
    /// Int-keyed lookup into "doc_building"; a missing building id returns false without logging,
    /// unlike a failed GetBuildingDict.
    /// </summary>
    public static bool TryBuildingById(int id, ref DocmBaseData.Building doc_data)
    {
        if (data.InitBaseData("doc_building") &&
            data.doc_building.ContainsKey(id)
            )
        {
            doc_data = data.doc_building[id];
            return true;
        }
        return false;
    }

    public static Dictionary<int, DocmBaseData.Building> GetBuildingDict()
    {
        if (data.InitBaseData("doc_building"))
        {
            return data.doc_building;
        }

        Debug.LogError("GetBuildingDict Fail!");
        return new Dictionary<int, DocmBaseData.Building>();
    }

    /// <summary>
    /// Int-keyed lookup into "doc_chat".
    /// </summary>
    public static bool TryChatById(int id, ref DocmBaseData.Chat doc_data)
    {
        if (data.InitBaseData("doc_chat") &&
            data.doc_chat.ContainsKey(id)
            )
        {
            doc_data = data.doc_chat[id];
            return true;
        }
        return false;
    }

    public static Dictionary<int, DocmBaseData.Chat> GetChatDict()
    {
        if (data.InitBaseData("doc_chat"))
        {
            return data.doc_chat;
        }

        Debug.LogError("GetChatDict Fail!");
        return new Dictionary<int, DocmBaseData.Chat>();
    }

    /// <summary>
    /// Int-keyed lookup into "doc_daily_quest"; its Get counterpart is GetDailyQuestsDict, with the
    /// plural name.
    /// </summary>
    public static bool TryDailyQuestById(int id, ref DocmBaseData.DailyQuest doc_data)
    {
        if (data.InitBaseData("doc_daily_quest") &&
            data.doc_daily_quest.ContainsKey(id)
            )
        {
            doc_data = data.doc_daily_quest[id];
            return true;
        }
        return false;
    }

    public static Dictionary<int, DocmBaseData.DailyQuest> GetDailyQuestsDict()
    {
        if (data.InitBaseData("doc_daily_quest"))
        {
            return data.doc_daily_quest;
        }

        Debug.LogError("GetDailyQuestsDict Fail!");
        return new Dictionary<int, DocmBaseData.DailyQuest>();
    }

    /// <summary>
    /// Int-keyed lookup into "doc_decoration_series".
    /// </summary>
    public static bool TryDecorationSeriesById(int id, ref DocmBaseData.DecorationSeries doc_data)
    {
        if (data.InitBaseData("doc_decoration_series") &&
            data.doc_decoration_series.ContainsKey(id)
            )
        {
            doc_data = data.doc_decoration_series[id];
            return true;
        }
        return false;
    }

    public static Dictionary<int, DocmBaseData.DecorationSeries> GetDecorationSeriesDict()
    {
        if (data.InitBaseData("doc_decoration_series"))
        {
            return data.doc_decoration_series;
        }

        Debug.LogError("GetDecorationSeriesDict Fail!");
        return new Dictionary<int, DocmBaseData.DecorationSeries>();
    }

    /// <summary>
    /// Int-keyed lookup into "doc_dragon_monster_skill", a separate table from "doc_dragon_skill"
    /// below.
    /// </summary>
    public static bool TryDragonMonsterSkillById(int id, ref DocmBaseData.DragonMonsterSkill doc_data)
    {
        if (data.InitBaseData("doc_dragon_monster_skill") &&
            data.doc_dragon_monster_skill.ContainsKey(id)
            )
        {
            doc_data = data.doc_dragon_monster_skill[id];
            return true;
        }
        return false;
    }

    public static Dictionary<int, DocmBaseData.DragonMonsterSkill> GetDragonMonsterSkillDict()
    {
        if (data.InitBaseData("doc_dragon_monster_skill"))
        {
            return data.doc_dragon_monster_skill;
        }

        Debug.LogError("GetDragonMonsterSkillDict Fail!");
        return new Dictionary<int, DocmBaseData.DragonMonsterSkill>();
    }

    /// <summary>
    /// Int-keyed lookup into "doc_dragon_skill".
    /// </summary>
    public static bool TryDragonSkillById(int id, ref DocmBaseData.DragonSkill doc_data)
    {
        if (data.InitBaseData("doc_dragon_skill") &&
            data.doc_dragon_skill.ContainsKey(id)
            )
        {
            doc_data = data.doc_dragon_skill[id];
            return true;
        }
        return false;
    }

    public static Dictionary<int, DocmBaseData.DragonSkill> GetDragonSkillDict()
    {
        if (data.InitBaseData("doc_dragon_skill"))
        {
            return data.doc_dragon_skill;
        }

        Debug.LogError("GetDragonSkillDict Fail!");
        return new Dictionary<int, DocmBaseData.DragonSkill>();
    }

    /// <summary>
    /// Entries in "doc_dragon" are plain strings, so doc_data receives the string itself. A caller
    /// that ignores the bool result reads back whatever it passed in.
    /// </summary>
    public static bool TryDragonById(int id, ref string doc_data)
    {
        if (data.InitBaseData("doc_dragon") &&
            data.doc_dragon.ContainsKey(id)
            )
        {
            doc_data = data.doc_dragon[id];
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the int-to-string dictionary stored for "doc_dragon".
    /// </summary>
    public static Dictionary<int, string> GetDragonDict()
    {
        if (data.InitBaseData("doc_dragon"))
        {
            return data.doc_dragon;
        }

        Debug.LogError("GetDragonDict Fail!");
        return new Dictionary<int, string>();
    }

    /// <summary>
    /// Int-keyed lookup into "doc_equipment_crystal", distinct from the special-crystal table
    /// further down.
    /// </summary>
    public static bool TryEquipmentCrystalById(int id, ref DocmBaseData.EquipmentCrystal doc_data)
    {
        if (data.InitBaseData("doc_equipment_crystal") &&
            data.doc_equipment_crystal.ContainsKey(id)
            )
        {
            doc_data = data.doc_equipment_crystal[id];
            return true;
        }
        return false;
    }

    public static Dictionary<int, DocmBaseData.EquipmentCrystal> GetEquipmentCrystalDict()
    {
        if (data.InitBaseData("doc_equipment_crystal"))
        {
            return data.doc_equipment_crystal;
        }

        Debug.LogError("GetEquipmentCrystalDict Fail!");
        return new Dictionary<int, DocmBaseData.EquipmentCrystal>();
    }

    /// <summary>
    /// Int-keyed lookup into "doc_equipment_material".
    /// </summary>
    public static bool TryEquipmentMaterialById(int id, ref DocmBaseData.EquipmentMaterial doc_data)
    {
        if (data.InitBaseData("doc_equipment_material") &&
            data.doc_equipment_material.ContainsKey(id)
            )
        {
            doc_data = data.doc_equipment_material[id];
            return true;
        }
        return false;
    }

    public static Dictionary<int, DocmBaseData.EquipmentMaterial> GetEquipmentMaterialDict()
    {
        if (data.InitBaseData("doc_equipment_material"))
        {
            return data.doc_equipment_material;
        }

        Debug.LogError("GetEquipmentMaterialDict Fail!");
        return new Dictionary<int, DocmBaseData.EquipmentMaterial>();
    }

    /// <summary>
    /// Int-keyed lookup into "doc_equipment_parts".
    /// </summary>
    public static bool TryEquipmentPartsById(int id, ref DocmBaseData.EquipmentParts doc_data)
    {
        if (data.InitBaseData("doc_equipment_parts") &&
            data.doc_equipment_parts.ContainsKey(id)
            )
        {
            doc_data = data.doc_equipment_parts[id];
            return true;
        }
        return false;
    }

    public static Dictionary<int, DocmBaseData.EquipmentParts> GetEquipmentPartsDict()
    {
        if (data.InitBaseData("doc_equipment_parts"))
        {
            return data.doc_equipment_parts;
        }

        Debug.LogError("GetEquipmentPartsDict Fail!");
        return new Dictionary<int, DocmBaseData.EquipmentParts>();
    }

    /// <summary>
    /// Int-keyed lookup into "doc_equipment_special_crystal".
    /// </summary>
    public static bool TryEquipmentSpecialCrystalById(int id, ref DocmBaseData.EquipmentSpecialCrystal doc_data)
    {
        if (data.InitBaseData("doc_equipment_special_crystal") &&
            data.doc_equipment_special_crystal.ContainsKey(id)
            )
        {
            doc_data = data.doc_equipment_special_crystal[id];
            return true;
        }
        return false;
    }

    public static Dictionary<int, DocmBaseData.EquipmentSpecialCrystal> GetEquipmentSpecialCrystalDict()
    {
        if (data.InitBaseData("doc_equipment_special_crystal"))
        {
            return data.doc_equipment_special_crystal;
        }

        Debug.LogError("GetEquipmentSpecialCrystalDict Fail!");
        return new Dictionary<int, DocmBaseData.EquipmentSpecialCrystal>();
    }

    /// <summary>
    /// "doc_equipment_quality" maps ids straight to strings, so doc_data is a string passed by ref.
    /// </summary>
    public static bool TryEquipmentQualityById(int id, ref string doc_data)
    {
        if (data.InitBaseData("doc_equipment_quality") &&
            data.doc_equipment_quality.ContainsKey(id)
            )
        {
            doc_data = data.doc_equipment_quality[id];
            return true;
        }
        return false;
    }

    public static Dictionary<int, string> GetEquipmentQualityDict()
    {
        if (data.InitBaseData("doc_equipment_quality"))
        {
            return data.doc_equipment_quality;
        }

        Debug.LogError("GetEquipmentQualityDict Fail!");
        return new Dictionary<int, string>();
    }

    /// <summary>
    /// Int-keyed lookup into "doc_equipment_sub_series".
    /// </summary>
    public static bool TryEquipmentSubSeriesById(int id, ref DocmBaseData.EquipmentSubSeries doc_data)
    {
        if (data.InitBaseData("doc_equipment_sub_series") &&
            data.doc_equipment_sub_series.ContainsKey(id)
            )
        {
            doc_data = data.doc_equipment_sub_series[id];
            return true;
        }
        return false;
    }

    public static Dictionary<int, DocmBaseData.EquipmentSubSeries> GetEquipmentSubSeriesDict()
    {
        if (data.InitBaseData("doc_equipment_sub_series"))
        {
            return data.doc_equipment_sub_series;
        }

        Debug.LogError("GetEquipmentSubSeriesDict Fail!");
        return new Dictionary<int, DocmBaseData.EquipmentSubSeries>();
    }

    /// <summary>
    /// Int-keyed lookup into "doc_equipment".
    /// </summary>
    public static bool TryEquipmentById(int id, ref DocmBaseData.Equipment doc_data)
    {
        if (data.InitBaseData("doc_equipment") &&
            data.doc_equipment.ContainsKey(id)
            )
        {
            doc_data = data.doc_equipment[id];
            return true;
        }
        return false;
    }

    public static Dictionary<int, DocmBaseData.Equipment> GetEquipmentDict()
    {
        if (data.InitBaseData("doc_equipment"))
        {
            return data.doc_equipment;
        }

        Debug.LogError("GetEquipmentDict Fail!");
        return new Dictionary<int, DocmBaseData.Equipment>();
    }

    /// <summary>
    /// Int-keyed lookup into "doc_err_info". GetErrorDesc does not use this method; it reads the
    /// whole dictionary so that it can fall back to entry 1000.
    /// </summary>
    public static bool TryErrInfoById(int id, ref DocmBaseData.ErrInfo doc_data)
    {
        if (data.InitBaseData("doc_err_info") &&
            data.doc_err_info.ContainsKey(id)
            )
        {
            doc_data = data.doc_err_info[id];
            return true;
        }
        return false;
    }

    /// <summary>
    /// GetErrorDesc relies on this returning an empty dictionary, not null, when the table fails to
    /// initialise.
    /// </summary>
    public static Dictionary<int, DocmBaseData.ErrInfo> GetErrInfoDict()
    {
        if (data.InitBaseData("doc_err_info"))
        {
            return data.doc_err_info;
        }

        Debug.LogError("GetErrInfoDict Fail!");
        return new Dictionary<int, DocmBaseData.ErrInfo>();
    }

    /// <summary>
    /// Int-keyed lookup into "doc_event".
    /// </summary>
    public static bool TryEventById(int id, ref DocmBaseData.Event doc_data)
    {
        if (data.InitBaseData("doc_event") &&
            data.doc_event.ContainsKey(id)
            )
        {
            doc_data = data.doc_event[id];
            return true;
        }
        return false;
    }

    public static Dictionary<int, DocmBaseData.Event> GetEventDict()
    {
        if (data.InitBaseData("doc_event"))
        {
            return data.doc_event;
        }

        Debug.LogError("GetEventDict Fail!");
        return new Dictionary<int, DocmBaseData.Event>();
    }

    /// <summary>
    /// doc_fort is a List, so id is a position: with 5 forts, ids 0 to 4 succeed and 5 returns
    /// false.
    /// </summary>
    public static bool TryFortById(int id, ref DocmBaseData.Fort doc_data)
    {
        if (data.InitBaseData("doc_fort") &&
            data.doc_fort.Count > id
            )
        {
            doc_data = data.doc_fort[id];
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the fort list in the order the position lookups use.
    /// </summary>
    public static List<DocmBaseData.Fort> GetFortList()
    {
        if (data.InitBaseData("doc_fort"))
        {
            return data.doc_fort;
        }

        Debug.LogError("GetFortList Fail!");
        return new List<DocmBaseData.Fort>();
    }

    /// <summary>
    /// Int-keyed lookup into "doc_guardian".
    /// </summary>
    public static bool TryGuardianById(int id, ref DocmBaseData.Guardian doc_data)
    {
        if (data.InitBaseData("doc_guardian") &&
            data.doc_guardian.ContainsKey(id)
            )
        {
            doc_data = data.doc_guardian[id];
            return true;
        }
        return false;
    }

    public static Dictionary<int, DocmBaseData.Guardian> GetGuardianDict()
    {
        if (data.InitBaseData("doc_guardian"))
        {
            return data.doc_guardian;
        }

        Debug.LogError("GetGuardianDict Fail!");
        return new Dictionary<int, DocmBaseData.Guardian>();
    }
    /// <summary>
    /// "doc_guide" holds plain strings per int id; the lowercase g in the method names is used as
    /// it stands.
    /// </summary>
    public static bool TryguideById(int id, ref string doc_data)
    {
        if (data.InitBaseData("doc_guide") &&
            data.doc_guide.ContainsKey(id)
            )
        {
            doc_data = data.doc_guide[id];
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the int-to-string dictionary for "doc_guide", separate from the "doc_guider" table
    /// that follows.
    /// </summary>
    public static Dictionary<int, string> GetguideDict()
    {
        if (data.InitBaseData("doc_guide"))
        {
            return data.doc_guide;
        }

        Debug.LogError("GetguideDict Fail!");
        return new Dictionary<int, string>();
    }
    /// <summary>
    /// Int-keyed lookup into "doc_guider".
    /// </summary>
    public static bool TryGuiderById(int id, ref DocmBaseData.Guider doc_data)
    {
        if (data.InitBaseData("doc_guider") &&
            data.doc_guider.ContainsKey(id)
            )
        {
            doc_data = data.doc_guider[id];
            return true;
        }
        return false;
    }

    public static Dictionary<int, DocmBaseData.Guider> GetGuiderDict()
    {
        if (data.InitBaseData("doc_guider"))
        {
            return data.doc_guider;
        }

        Debug.LogError("GetGuiderDict Fail!");
        return new Dictionary<int, DocmBaseData.Guider>();
    }

    /// <summary>
    /// Int-keyed lookup into "doc_help".
    /// </summary>
    public static bool TryHelpById(int id, ref DocmBaseData.Help doc_data)
    {
        if (data.InitBaseData("doc_help") &&
            data.doc_help.ContainsKey(id)
            )
        {
            doc_data = data.doc_help[id];
            return true;
        }
        return false;
    }

    public static Dictionary<int, DocmBaseData.Help> GetHelpDict()
    {
        if (data.InitBaseData("doc_help"))
        {
            return data.doc_help;
        }

        Debug.LogError("GetHelpDict Fail!");
        return new Dictionary<int, DocmBaseData.Help>();
    }

    /// <summary>
    /// Int-keyed lookup into "doc_item".
    /// </summary>
    public static bool TryItemById(int id, ref DocmBaseData.Item doc_data)
    {
        if (data.InitBaseData("doc_item") &&
            data.doc_item.ContainsKey(id)
            )
        {
            doc_data = data.doc_item[id];
            return true;
        }
        return false;
    }

    public static Dictionary<int, DocmBaseData.Item> GetItemDict()
    {
        if (data.InitBaseData("doc_item"))
        {
            return data.doc_item;
        }

        Debug.LogError("GetItemDict Fail!");
        return new Dictionary<int, DocmBaseData.Item>();
    }

    /// <summary>
    /// doc_knight is a List, so the id is a zero-based index bounded only by Count.
    /// </summary>
    public static bool TryKnightById(int id, ref DocmBaseData.Knight doc_data)
    {
        if (data.InitBaseData("doc_knight") &&
            data.doc_knight.Count > id
            )
        {
            doc_data = data.doc_knight[id];
            return true;
        }
        return false;
    }

    /// <summary>
    /// Despite the Dict in its name, this returns the knight List, so callers index by position.
    /// </summary>
    public static List<DocmBaseData.Knight> GetKnightDict()
    {
        if (data.InitBaseData("doc_knight"))
        {
            return data.doc_knight;
        }

        Debug.LogError("GetKnightDict Fail!");
        return new List<DocmBaseData.Knight>();
    }

    /// <summary>
    /// doc_knight_position is also a List: with 2 entries, ids 0 and 1 succeed and 2 returns false.
    /// </summary>
    public static bool TryKnightPositionById(int id, ref DocmBaseData.KnightPosition doc_data)
    {
        if (data.InitBaseData("doc_knight_position") &&
            data.doc_knight_position.Count > id
            )
        {
            doc_data = data.doc_knight_position[id];
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the knight-position List, not a dictionary.
    /// </summary>
    public static List<DocmBaseData.KnightPosition> GetKnightPositionDict()
    {
        if (data.InitBaseData("doc_knight_position"))
        {
            return data.doc_knight_position;
        }

        Debug.LogError("GetKnightPositionDict Fail!");
        return new List<DocmBaseData.KnightPosition>();
    }

    /// <summary>
    /// Int-keyed lookup into "doc_label", the table GetLabel reads its text from.
    /// </summary>
    public static bool TryLabelById(int id, ref DocmBaseData.Label doc_data)
    {
        if (data.InitBaseData("doc_label") &&
            data.doc_label.ContainsKey(id)
            )
        {
            doc_data = data.doc_label[id];
            return true;
        }
        return false;
    }

    /// <summary>
    /// GetLabel calls this on every label request. A failed initialisation therefore logs
    /// "GetLabelDict Fail!" once per label and sends GetLabel to its login fallback.
    /// </summary>
    public static Dictionary<int, DocmBaseData.Label> GetLabelDict()
    {
        if (data.InitBaseData("doc_label"))
        {
            return data.doc_label;
        }

        Debug.LogError("GetLabelDict Fail!");
        return new Dictionary<int, DocmBaseData.Label>();
    }

    /// <summary>
    /// Placed before its Try counterpart; declaration order has no effect on behaviour.
    /// </summary>
    public static Dictionary<int, DocmBaseData.GemFactory> GetGemFactoryDict()
    {
        if (data.InitBaseData("doc_gem_factory"))
        {
            return data.doc_gem_factory;
        }

        Debug.LogError("GetGemFactoryDict Fail!");
        return new Dictionary<int, DocmBaseData.GemFactory>();
    }

    /// <summary>
    /// Despite the Dict in its name, this copies out a single GemFactory entry for an int key in
    /// "doc_gem_factory".
    /// </summary>
    public static bool TryGetGemFactoryDictById(int id, ref DocmBaseData.GemFactory doc_data)
    {
        if (data.InitBaseData("doc_gem_factory") &&
            data.doc_gem_factory.ContainsKey(id)
            )
        {
            doc_data = data.doc_gem_factory[id];
            return true;
        }
        return false;
    }

    /// <summary>
    /// Int-keyed lookup into "doc_lang", which is a different table from "doc_language" below.
    /// </summary>
    public static bool TryLangById(int id, ref DocmBaseData.Lang doc_data)
    {
        if (data.InitBaseData("doc_lang") &&
            data.doc_lang.ContainsKey(id)
            )
        {
            doc_data = data.doc_lang[id];
            return true;
        }
        return false;
    }

    public static Dictionary<int, DocmBaseData.Lang> GetLangDict()
    {
        if (data.InitBaseData("doc_lang"))
        {
            return data.doc_lang;
        }

        Debug.LogError("GetLangDict Fail!");
        return new Dictionary<int, DocmBaseData.Lang>();
    }

    /// <summary>
    /// Int-keyed lookup into "doc_language".
    /// </summary>
    public static bool TryLanguageById(int id, ref DocmBaseData.Language doc_data)
    {
        if (data.InitBaseData("doc_language") &&
            data.doc_language.ContainsKey(id)
            )
        {
            doc_data = data.doc_language[id];
            return true;
        }
        return false;
    }

    public static Dictionary<int, DocmBaseData.Language> GetLanguageDict()
    {
        if (data.InitBaseData("doc_language"))
        {
            return data.doc_language;
        }

        Debug.LogError("GetLanguageDict Fail!");
        return new Dictionary<int, DocmBaseData.Language>();
    }

    /// <summary>
    /// Int-keyed lookup into "doc_lord_skill".
    /// </summary>
    public static bool TryLordSkillById(int id, ref DocmBaseData.LordSkill doc_data)
    {
        if (data.InitBaseData("doc_lord_skill") &&
            data.doc_lord_skill.ContainsKey(id)
            )
        {
            doc_data = data.doc_lord_skill[id];
            return true;
        }
        return false;
    }

    public static Dictionary<int, DocmBaseData.LordSkill> GetLordSkillDict()
    {
        if (data.InitBaseData("doc_lord_skill"))
        {
            return data.doc_lord_skill;
        }

        Debug.LogError("GetLordSkillDict Fail!");
        return new Dictionary<int, DocmBaseData.LordSkill>();
    }

    /// <summary>
    /// Int-keyed lookup into "doc_mail", separate from the support-mail tables further down.
    /// </summary>
    public static bool TryMailById(int id, ref DocmBaseData.Mail doc_data)
    {
        if (data.InitBaseData("doc_mail") &&
            data.doc_mail.ContainsKey(id)
            )
        {
            doc_data = data.doc_mail[id];
            return true;
        }
        return false;
    }

    public static Dictionary<int, DocmBaseData.Mail> GetMailDict()
    {
        if (data.InitBaseData("doc_mail"))
        {
            return data.doc_mail;
        }

        Debug.LogError("GetMailDict Fail!");
        return new Dictionary<int, DocmBaseData.Mail>();
    }

    /// <summary>
    /// Int-keyed lookup into "doc_march_status".
    /// </summary>
    public static bool TryMarchStatusById(int id, ref DocmBaseData.MarchStatus doc_data)
    {
        if (data.InitBaseData("doc_march_status") &&
            data.doc_march_status.ContainsKey(id)
            )
        {
            doc_data = data.doc_march_status[id];
            return true;
        }
        return false;
    }

    public static Dictionary<int, DocmBaseData.MarchStatus> GetMarchStatusDict()
    {
        if (data.InitBaseData("doc_march_status"))
        {
            return data.doc_march_status;
        }

        Debug.LogError("GetMarchStatusDict Fail!");
        return new Dictionary<int, DocmBaseData.MarchStatus>();
    }

    /// <summary>
    /// Int-keyed lookup into "doc_march_type".
    /// </summary>
    public static bool TryMarchTypeById(int id, ref DocmBaseData.MarchType doc_data)
    {
        if (data.InitBaseData("doc_march_type") &&
            data.doc_march_type.ContainsKey(id)
            )
        {
            doc_data = data.doc_march_type[id];
            return true;
        }
        return false;
    }

    public static Dictionary<int, DocmBaseData.MarchType> GetMarchTypeDict()
    {
        if (data.InitBaseData("doc_march_type"))
        {
            return data.doc_march_type;
        }

        Debug.LogError("GetMarchTypeDict Fail!");
        return new Dictionary<int, DocmBaseData.MarchType>();
    }

    /// <summary>
    /// Int-keyed lookup into "doc_more".
    /// </summary>
    public static bool TryMoreById(int id, ref DocmBaseData.More doc_data)
    {
        if (data.InitBaseData("doc_more") &&
            data.doc_more.ContainsKey(id)
            )
        {
            doc_data = data.doc_more[id];
            return true;
        }
        return false;
    }

    public static Dictionary<int, DocmBaseData.More> GetMoreDict()
    {
        if (data.InitBaseData("doc_more"))
        {
            return data.doc_more;
        }

        Debug.LogError("GetMoreDict Fail!");
        return new Dictionary<int, DocmBaseData.More>();
    }

    /// <summary>
    /// Int-keyed lookup into "doc_news".
    /// </summary>
    public static bool TryNewsById(int id, ref DocmBaseData.News doc_data)
    {
        if (data.InitBaseData("doc_news") &&
            data.doc_news.ContainsKey(id)
            )
        {
            doc_data = data.doc_news[id];
            return true;
        }
        return false;
    }

    public static Dictionary<int, DocmBaseData.News> GetNewsDict()
    {
        if (data.InitBaseData("doc_news"))
        {
            return data.doc_news;
        }

        Debug.LogError("GetNewsDict Fail!");
        return new Dictionary<int, DocmBaseData.News>();
    }

    /// <summary>
    /// Int-keyed lookup into "doc_notification_type".
    /// </summary>
    public static bool TryGetNotificationTypeById(int id, ref DocmBaseData.NotificationType doc_data)
    {
        if (data.InitBaseData("doc_notification_type") &&
            data.doc_notification_type.ContainsKey(id)
            )
        {
            doc_data = data.doc_notification_type[id];
            return true;
        }
        return false;
    }

    public static Dictionary<int, DocmBaseData.NotificationType> GetNotificationTypeDict()
    {
        if (data.InitBaseData("doc_notification_type"))
        {
            return data.doc_notification_type;
        }

        Debug.LogError("GetNotificationTypeDict Fail!");
        return new Dictionary<int, DocmBaseData.NotificationType>();
    }

    /// <summary>
    /// Keys in "doc_player_info" are strings and the id is used exactly as given, with no int
    /// conversion as in TryAllianceGiftById.
    /// </summary>
    public static bool TryGetPlayerInfoById(string id, ref DocmBaseData.PlayerInfo doc_data)
    {
        if (data.InitBaseData("doc_player_info") &&
            data.doc_player_info.ContainsKey(id)
            )
        {
            doc_data = data.doc_player_info[id];
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the string-keyed player-info dictionary itself.
    /// </summary>
    public static Dictionary<string, DocmBaseData.PlayerInfo> GetPlayerInfoDict()
    {
        if (data.InitBaseData("doc_player_info"))
        {
            return data.doc_player_info;
        }

        Debug.LogError("GetPlayerInfoDict Fail!");
        return new Dictionary<string, DocmBaseData.PlayerInfo>();
    }

    /// <summary>
    /// doc_province is a List, so id is a zero-based position bounded by Count.
    /// </summary>
    public static bool TryGetProvinceById(int id, ref DocmBaseData.Province doc_data)
    {
        if (data.InitBaseData("doc_province") &&
            data.doc_province.Count > id
            )
        {
            doc_data = data.doc_province[id];
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the province list in index order.
    /// </summary>
    public static List<DocmBaseData.Province> GetProvinceList()
    {
        if (data.InitBaseData("doc_province"))
        {
            return data.doc_province;
        }

        Debug.LogError("GetProvinceList Fail!");
        return new List<DocmBaseData.Province>();
    }

    /// <summary>
    /// Int-keyed lookup into "doc_quest", separate from the alliance, daily and VIP quest tables.
    /// </summary>
    public static bool TryGetQuestById(int id, ref DocmBaseData.Quest doc_data)
    {
        if (data.InitBaseData("doc_quest") &&
            data.doc_quest.ContainsKey(id)
            )
        {
            doc_data = data.doc_quest[id];
            return true;
        }
        return false;
    }

    public static Dictionary<int, DocmBaseData.Quest> GetQuestDict()
    {
        if (data.InitBaseData("doc_quest"))
        {
            return data.doc_quest;
        }

        Debug.LogError("GetQuestDict Fail!");
        return new Dictionary<int, DocmBaseData.Quest>();
    }

    /// <summary>
    /// Int-keyed lookup into "doc_rank".
    /// </summary>
    public static bool TryGetRankById(int id, ref DocmBaseData.Rank doc_data)
    {
        if (data.InitBaseData("doc_rank") &&
            data.doc_rank.ContainsKey(id)
            )
        {
            doc_data = data.doc_rank[id];
            return true;
        }
        return false;
    }

    public static Dictionary<int, DocmBaseData.Rank> GetRankDict()
    {
        if (data.InitBaseData("doc_rank"))
        {
            return data.doc_rank;
        }

        Debug.LogError("GetRankDict Fail!");
        return new Dictionary<int, DocmBaseData.Rank>();
    }

    /// <summary>
    /// Int-keyed lookup into "doc_research_tree", which is a dictionary, while "doc_research" below
    /// is a list.
    /// </summary>
    public static bool TryGetResearchTreeById(int id, ref DocmBaseData.ResearchTree doc_data)
    {
        if (data.InitBaseData("doc_research_tree") &&
            data.doc_research_tree.ContainsKey(id)
            )
        {
            doc_data = data.doc_research_tree[id];
            return true;
        }
        return false;
    }

    public static Dictionary<int, DocmBaseData.ResearchTree> GetResearchTreeDict()
    {
        if (data.InitBaseData("doc_research_tree"))
        {
            return data.doc_research_tree;
        }

        Debug.LogError("GetResearchTreeDict Fail!");
        return new Dictionary<int, DocmBaseData.ResearchTree>();
    }

    /// <summary>
    /// doc_research is a List, so id is a position: with 10 entries, ids 0 to 9 succeed.
    /// </summary>
    public static bool TryGetResearchById(int id, ref DocmBaseData.Research doc_data)
    {
        if (data.InitBaseData("doc_research") &&
            data.doc_research.Count > id
            )
        {
            doc_data = data.doc_research[id];
            return true;
        }
        return false;
    }

    /// <summary>
    /// Despite the Dict in its name, this returns the research List.
    /// </summary>
    public static List<DocmBaseData.Research> GetResearchDict()
    {
        if (data.InitBaseData("doc_research"))
        {
            return data.doc_research;
        }

        Debug.LogError("GetResearchDict Fail!");
        return new List<DocmBaseData.Research>();
    }

    /// <summary>
    /// doc_resource is a List indexed by position; an id equal to Count or larger returns false.
    /// </summary>
    public static bool TryGetResourceById(int id, ref DocmBaseData.Resource doc_data)
    {
        if (data.InitBaseData("doc_resource") &&
            data.doc_resource.Count > id
            )
        {
            doc_data = data.doc_resource[id];
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the resource list in index order.
    /// </summary>
    public static List<DocmBaseData.Resource> GetResourceList()
    {
        if (data.InitBaseData("doc_resource"))
        {
            return data.doc_resource;
        }

        Debug.LogError("GetResourceList Fail!");
        return new List<DocmBaseData.Resource>();
    }

    /// <summary>
    /// "doc_rewards" maps string keys to string values, so both the id and doc_data are strings.
    /// </summary>
    public static bool TryGetRewardsById(string id, ref string doc_data)
    {
        if (data.InitBaseData("doc_rewards") &&
            data.doc_rewards.ContainsKey(id)
            )
        {
            doc_data = data.doc_rewards[id];
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the string-to-string rewards dictionary itself.
    /// </summary>
    public static Dictionary<string, string> GetRewardsDict()
    {
        if (data.InitBaseData("doc_rewards"))
        {
            return data.doc_rewards;
        }

        Debug.LogError("GetRewardsDict Fail!");
        return new Dictionary<string, string>();
    }

    /// <summary>
    /// Int-keyed lookup into "doc_scroll_type".
    /// </summary>
    public static bool TryGetScrollTypeById(int id, ref DocmBaseData.ScrollType doc_data)
    {
        if (data.InitBaseData("doc_scroll_type") &&
            data.doc_scroll_type.ContainsKey(id)
            )
        {
            doc_data = data.doc_scroll_type[id];
            return true;
        }
        return false;
    }

    public static Dictionary<int, DocmBaseData.ScrollType> GetScrollTypeDict()
    {
        if (data.InitBaseData("doc_scroll_type"))
        {
            return data.doc_scroll_type;
        }

        Debug.LogError("GetScrollTypeDict Fail!");
        return new Dictionary<int, DocmBaseData.ScrollType>();
    }

    /// <summary>
    /// "doc_support_mail_body" is int-keyed, while "doc_support_mail" just below is a
    /// position-indexed List.
    /// </summary>
    public static bool TryGetSupportMailBodyById(int id, ref DocmBaseData.SupportMailBody doc_data)
    {
        if (data.InitBaseData("doc_support_mail_body") &&
            data.doc_support_mail_body.ContainsKey(id)
            )
        {
            doc_data = data.doc_support_mail_body[id];
            return true;
        }
        return false;
    }

    public static Dictionary<int, DocmBaseData.SupportMailBody> GetSupportMailBodyDict()
    {
        if (data.InitBaseData("doc_support_mail_body"))
        {
            return data.doc_support_mail_body;
        }

        Debug.LogError("GetSupportMailBodyDict Fail!");
        return new Dictionary<int, DocmBaseData.SupportMailBody>();
    }

    /// <summary>
    /// doc_support_mail is a List, so id is a zero-based index bounded by Count.
    /// </summary>
    public static bool TryGetSupportMailById(int id, ref DocmBaseData.SupportMail doc_data)
    {
        if (data.InitBaseData("doc_support_mail") &&
            data.doc_support_mail.Count > id
            )
        {
            doc_data = data.doc_support_mail[id];
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the support-mail list in index order.
    /// </summary>
    public static List<DocmBaseData.SupportMail> GetSupportMailList()
    {
        if (data.InitBaseData("doc_support_mail"))
        {
            return data.doc_support_mail;
        }

        Debug.LogError("GetSupportMailList Fail!");
        return new List<DocmBaseData.SupportMail>();
    }

    /// <summary>
    /// Int-keyed lookup into "doc_task".
    /// </summary>
    public static bool TryGetTaskById(int id, ref DocmBaseData.Task doc_data)
    {
        if (data.InitBaseData("doc_task") &&
            data.doc_task.ContainsKey(id)
            )
        {
            doc_data = data.doc_task[id];
            return true;
        }
        return false;
    }

    public static Dictionary<int, DocmBaseData.Task> GetTaskDict()
    {
        if (data.InitBaseData("doc_task"))
        {
            return data.doc_task;
        }

        Debug.LogError("GetTaskDict Fail!");
        return new Dictionary<int, DocmBaseData.Task>();
    }

    /// <summary>
    /// Int-keyed lookup into "doc_tile".
    /// </summary>
    public static bool TryGetTileById(int id, ref DocmBaseData.Tile doc_data)
    {
        if (data.InitBaseData("doc_tile") &&
            data.doc_tile.ContainsKey(id)
            )
        {
            doc_data = data.doc_tile[id];
            return true;
        }
        return false;
    }

    public static Dictionary<int, DocmBaseData.Tile> GetTileDict()
    {
        if (data.InitBaseData("doc_tile"))
        {
            return data.doc_tile;
        }

        Debug.LogError("GetTileDict Fail!");
        return new Dictionary<int, DocmBaseData.Tile>();
    }

    /// <summary>
    /// Int-keyed lookup into "doc_tips"; GetTipsContentLabel and GetTipsNameLabel build on it.
    /// </summary>
    public static bool TryGetTipsById(int id, ref DocmBaseData.Tips doc_data)
    {
        if (data.InitBaseData("doc_tips") &&
            data.doc_tips.ContainsKey(id)
            )
        {
            doc_data = data.doc_tips[id];
            return true;
        }
        return false;
    }

    public static Dictionary<int, DocmBaseData.Tips> GetTipsDict()
    {
        if (data.InitBaseData("doc_tips"))
        {
            return data.doc_tips;
        }

        Debug.LogError("GetTipsDict Fail!");
        return new Dictionary<int, DocmBaseData.Tips>();
    }

    /// <summary>
    /// Int-keyed lookup into "doc_title", separate from "doc_title_desc".
    /// </summary>
    public static bool TryGetTitleById(int id, ref DocmBaseData.Title doc_data)
    {
        if (data.InitBaseData("doc_title") &&
            data.doc_title.ContainsKey(id)
            )
        {
            doc_data = data.doc_title[id];
            return true;
        }
        return false;
    }

    public static Dictionary<int, DocmBaseData.Title> GetTitleDict()
    {
        if (data.InitBaseData("doc_title"))
        {
            return data.doc_title;
        }

        Debug.LogError("GetTitleDict Fail!");
        return new Dictionary<int, DocmBaseData.Title>();
    }

    /// <summary>
    /// Int-keyed lookup into "doc_title_desc".
    /// </summary>
    public static bool TryGetTitleDescById(int id, ref DocmBaseData.TitleDesc doc_data)
    {
        if (data.InitBaseData("doc_title_desc") &&
            data.doc_title_desc.ContainsKey(id)
            )
        {
            doc_data = data.doc_title_desc[id];
            return true;
        }
        return false;
    }

    public static Dictionary<int, DocmBaseData.TitleDesc> GetTitleDescDict()
    {
        if (data.InitBaseData("doc_title_desc"))
        {
            return data.doc_title_desc;
        }

        Debug.LogError("GetTitleDescDict Fail!");
        return new Dictionary<int, DocmBaseData.TitleDesc>();
    }

    /// <summary>
    /// doc_troop_type is a List, so id is a position: with 4 types, ids 0 to 3 succeed.
    /// </summary>
    public static bool TryGetTroopTypeById(int id, ref DocmBaseData.TroopType doc_data)
    {
        if (data.InitBaseData("doc_troop_type") &&
            data.doc_troop_type.Count > id
            )
        {
            doc_data = data.doc_troop_type[id];
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the troop-type list in index order.
    /// </summary>
    public static List<DocmBaseData.TroopType> GetTroopTypeList()
    {
        if (data.InitBaseData("doc_troop_type"))
        {
            return data.doc_troop_type;
        }

        Debug.LogError("GetTroopTypeList Fail!");
        return new List<DocmBaseData.TroopType>();
    }

    /// <summary>
    /// doc_troop is also a List indexed by position, bounded by Count.
    /// </summary>
    public static bool TryGetTroopById(int id, ref DocmBaseData.Troop doc_data)
    {
        if (data.InitBaseData("doc_troop") &&
            data.doc_troop.Count > id
            )
        {
            doc_data = data.doc_troop[id];
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the troop list in index order.
    /// </summary>
    public static List<DocmBaseData.Troop> GetTroopList()
    {
        if (data.InitBaseData("doc_troop"))
        {
            return data.doc_troop;
        }

        Debug.LogError("GetTroopList Fail!");
        return new List<DocmBaseData.Troop>();
    }

    /// <summary>
    /// Int-keyed lookup into "doc_vip_quest".
    /// </summary>
    public static bool TryGetVipQuestById(int id, ref DocmBaseData.VipQuest doc_data)
    {
        if (data.InitBaseData("doc_vip_quest") &&
            data.doc_vip_quest.ContainsKey(id)
            )
        {
            doc_data = data.doc_vip_quest[id];
            return true;
        }
        return false;
    }

    public static Dictionary<int, DocmBaseData.VipQuest> GetVipQuestDict()
    {
        if (data.InitBaseData("doc_vip_quest"))
        {
            return data.doc_vip_quest;
        }

        Debug.LogError("GetVipQuestDict Fail!");
        return new Dictionary<int, DocmBaseData.VipQuest>();
    }

    /// <summary>
    /// Int-keyed lookup into "doc_world"; GetTitleDesc uses it to resolve a server id to its
    /// svr_name.
    /// </summary>
    public static bool TryGetWorldById(int id, ref DocmBaseData.World doc_data)
    {
        if (data.InitBaseData("doc_world") &&
            data.doc_world.ContainsKey(id)
            )
        {
            doc_data = data.doc_world[id];
            return true;
        }
        return false;
    }

    public static Dictionary<int, DocmBaseData.World> GetWorldDict()
    {
        if (data.InitBaseData("doc_world"))
        {
            return data.doc_world;
        }

        Debug.LogError("GetWorldDict Fail!");
        return new Dictionary<int, DocmBaseData.World>();
    }

    /// <summary>
    /// Accepts label ids held as text. For example, "25" becomes GetLabel(25), while null, "" or
    /// "abc" give an empty string rather than the "label"-prefixed default.
    /// </summary>
    public static string GetLabel(string id)
    {
        int nID = 0;
        // int.TryParse with default styles allows a leading sign and surrounding whitespace, so "
        // 25 " also parses.
        if (int.TryParse(id, out nID))
        {
            return GetLabel(nID);
        }
        return string.Empty;
    }

    /// <summary>
    /// Resolves label text in three tiers. An empty label table defers to
    /// LoginModel.GetLoginAccountLabel. A loaded table returns the entry's info. A loaded table
    /// without the id returns "label" plus the id.
    /// </summary>
    public static string GetLabel(int id)
    {
        // Default used when the table has entries but not this id, e.g. id 42 gives "label42", so
        // a missing entry still produces non-empty text.
        string label = "label" + id;

        Dictionary<int, DocmBaseData.Label> dict = GetLabelDict();
        // Count 0 covers both a failed load and a table that loaded with no rows; either way the
        // text comes from the login model instead.
        if (dict.Count == 0)
        {
            return LoginModel.GetLoginAccountLabel(id);
        }

        if (dict.ContainsKey(id))
        {
            // Only the info field is used; other fields of the label entry are ignored here.
            label = dict[id].info;
        }

        return label;
    }

    /// <summary>
    /// Returns a tip's content text. A missing tip gives an empty string in release builds and a
    /// debug marker otherwise.
    /// </summary>
    public static string GetTipsContentLabel(int id)
    {
        string label = string.Empty;
        // This instance exists only to satisfy the ref parameter and is replaced on success.
        DocmBaseData.Tips doc_data = new DocmBaseData.Tips();
        if (TryGetTipsById(id, ref doc_data))
        {
            label = doc_data.content;
        }
        else if (!Const.IS_RELEASE)
        {
            // Reached only when Const.IS_RELEASE is false, e.g. id 9 gives "Docm error, id = 9".
            label = "Docm error, id = " + id;
        }

        return label;
    }

    /// <summary>
    /// Same lookup and fallbacks as GetTipsContentLabel, but returns the tip's name field.
    /// </summary>
    public static string GetTipsNameLabel(int id)
    {
        string label = string.Empty;
        DocmBaseData.Tips doc_data = new DocmBaseData.Tips();
        if (TryGetTipsById(id, ref doc_data))
        {
            label = doc_data.name;
        }
        else if (!Const.IS_RELEASE)
        {
            label = "Docm error, id = " + id;
        }

        return label;
    }

    //多语言替换
    public static string GetEscLabel(int id, string param)
    {
        // Goes through GetLabel, so a missing id yields text like "label42", which has no
        // placeholders and ignores param.
        string label = GetLabel(id);
        return GetEscLabel(label, param);
    }

    /// <summary>
    /// Substitutes the '&amp;'-separated parts of param for STRING0, STRING1 and so on, in that
    /// order. For example, label "STRING0 joined STRING1" with param "Ann&amp;Red" becomes "Ann
    /// joined Red".
    /// </summary>
    public static string GetEscLabel(string label, string param)
    {
        // Null or empty param returns the label unchanged.
        if (!string.IsNullOrEmpty(param))
        {
            // Split keeps empty pieces, so "A&&B" yields three parts and STRING1 is replaced with
            // nothing.
            string[] str_list = param.Split('&');
            for (int i = 0, max = str_list.Length; i < max; ++i)
            {
                // Replace swaps every occurrence of the placeholder. Placeholders without a
                // matching part, such as STRING2 when param has two parts, stay in the text.
                label = label.Replace("STRING" + i, str_list[i]);
            }
        }
        return label;
    }

    /// <summary>
    /// Returns error text for id from "doc_err_info", falling back to entry 1000 for unknown ids.
    /// Outside release builds it appends the id.
    /// </summary>
    public static string GetErrorDesc(int id)
    {
        string label = string.Empty;
        // The dictionary is read as a whole, rather than through TryErrInfoById, so the fallback
        // entry can be fetched from it too.
        Dictionary<int, DocmBaseData.ErrInfo> dict = GetErrInfoDict();
        if (dict.Count > 0)
        {
            if (dict.ContainsKey(id))
            {
                DocmBaseData.ErrInfo doc = dict[id];
                label = doc.info;
            }
            else
            {
                // Reads key 1000 by direct indexing, so any non-empty error table must contain
                // that entry.
                label = dict[1000].info;
            }
        }
        else
        {
            // Fixed text used when the error table is empty or failed to initialise.
            label = "no err_info desc data!";
        }
       
        if (!Const.IS_RELEASE)
        {
            // For example, unknown id 7 in a non-release build gives the info of entry 1000
            // followed by " 7".
            label += " " + id;
        }

        return label;
    }

    /// <summary>
    /// Error text with placeholder substitution. Unlike GetEscLabel, param is split without a null
    /// check, so callers must pass a string; "" yields one empty part and clears STRING0.
    /// </summary>
    public static string GetErrorDesc(int id, string param)
    {
        string label = GetErrorDesc(id);

        // Substitution runs after GetErrorDesc has already appended the debug id suffix.
        string[] str_list = param.Split('&');
        for (int i = 0, max = str_list.Length; i < max; ++i)
        {
            label = label.Replace("STRING" + i, str_list[i]);
        }

        return label;
    }

    /// <summary>
    /// Builds the text for label 131 from a server id and a title name.
    /// </summary>
    public static string GetTitleDesc(int svr_id, string title_name)
    {
        DocmBaseData.World doc_world = new DocmBaseData.World();
        string svr_name = string.Empty;
        // An unknown server id leaves svr_name empty instead of failing, so the text still forms
        // with an empty STRING0.
        if (TryGetWorldById(svr_id, ref doc_world))
        {
            svr_name = doc_world.svr_name;
        }
        // The server name fills STRING0 and the title fills STRING1, e.g. "S1&King". An '&' inside
        // either value would split it into extra parts and shift the placeholders.
        return GetEscLabel(131, svr_name + "&" + title_name);
    }

    /// <summary>
    /// Reads the "short_desc" string for id from a JSONObject. An ARRAY is indexed by position and
    /// an OBJECT by the id's decimal text. Every other case yields an empty string.
    /// </summary>
    private static string GetJsonShortDesc(JSONObject json, int id)
    {
        string label = string.Empty;
        if (JSONObject.IsValid(json))
        {
            if (json.type == JSONObject.Type.ARRAY)
            {
                // list_count bounds the array, so with 3 elements only ids 0 to 2 are read.
                if (json.list_count > id)
                {
                    label = json[id]["short_desc"].str;
                }
            }
            else if (json.type == JSONObject.Type.OBJECT)
            {
                // OBJECT keys are matched as decimal text, e.g. id 4 looks up field "4".
                if (json.HasField(id.ToString()))
                {
                    label = json[id.ToString()]["short_desc"].str;
                }
            }
        }

        // Empty for invalid json, other JSON types, an out-of-range index or a missing field.
        return label;
    }
}

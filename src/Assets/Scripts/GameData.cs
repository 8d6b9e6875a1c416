/*
 * Serves read-only lookups into game configuration tables, all held by one shared GameBaseData
 * instance. Every accessor first calls InitBaseData with its table's name, and it reads the
 * matching field only when that call returns true. A table is therefore only requested when one of
 * its accessors runs. Dictionary tables are looked up by key, list tables by zero-based position,
 * and single-record tables are handed back whole. On failure the Get methods log an error and
 * return a new empty collection, while the TryGet methods return false without logging.
 */
using UnityEngine;
using System.Collections.Generic;

public static class GameData
{
    // game_basic 中的参数id
    public enum PDI
    {
        /// <summary>
        /// Read through GetBasicFactor: GetBasicFactor((int)PDI.MAX_MARCH_DISTANCE) returns
        /// game_basic[26]. The cast is required because the method takes an int, and the lookup
        /// fails if the list holds 26 or fewer entries.
        /// </summary>
        MAX_MARCH_DISTANCE = 26,    // 最远行军距离
    }

    /// <summary>
    /// This is the single backing store for every accessor, created when the class is first
    /// touched. The collections and records handed out are references to its fields, so a change
    /// made through one caller is seen by all others.
    /// </summary>
    private static GameBaseData m_base_data = new GameBaseData();

    /// <summary>
    /// Forwards to GameBaseData.Init. None of the table accessors below call it; they go through
    /// InitBaseData with a table name instead.
    /// </summary>
    public static void Init()
    {
		m_base_data.Init();
	}

    /// <summary>
    /// Here the id is a dictionary key. If InitBaseData fails, range keeps the value the caller
    /// passed in. If the table loads but the key is absent, TryGetValue resets range to its type's
    /// default before false is returned. The other key-based TryGet methods follow the same rules.
    /// </summary>
    public static bool TryGetBasicRangeById(int id, ref GameBaseData.BasicRange range)
    {
        if (m_base_data.InitBaseData("game_basic_range") && m_base_data.game_basic_range.TryGetValue(id, out range))
            return true;

        return false;
    }

    /// <summary>
    /// Returns the stored dictionary itself, not a copy. Entries a caller adds or removes change
    /// what every later call sees.
    /// </summary>
    public static Dictionary<int, GameBaseData.Research> GetResearchDict()
    {
        if (m_base_data.InitBaseData("game_research"))
        {
            return m_base_data.game_research;
        }

        // The error is logged on every failed call, not just the first.
        Debug.LogError("GetResearchDict Fail!");
        // A fresh empty dictionary keeps callers' loops working. A failed load and a genuinely
        // empty table then look the same, apart from the logged error. Changes made to this
        // fallback are lost.
        return new Dictionary<int, GameBaseData.Research>();
    }

    /// <summary>
    /// Unlike GetResearchDict, a failure here logs nothing, so the bool is the only signal. Because
    /// the parameter is ref, the caller must initialise it before the call.
    /// </summary>
    public static bool TryGetResearchById(int id, ref GameBaseData.Research range)
    {
        if (m_base_data.InitBaseData("game_research") && m_base_data.game_research.TryGetValue(id, out range))
            return true;

        return false;
    }

    /// <summary>
    /// Returns the stored list of plain ints by reference, like the dictionaries.
    /// </summary>
    public static List<int> GetResearchTreeList()
    {
        if (m_base_data.InitBaseData("game_research_tree"))
        {
            return m_base_data.game_research_tree;
        }

        Debug.LogError("GetResearchTreeList Fail!");
        return new List<int>();
    }


    public static Dictionary<int, GameBaseData.Building> GetBuildingDict()
    {
        if (m_base_data.InitBaseData("game_building"))
        {
            return m_base_data.game_building;
        }

        Debug.LogError("GetBuildingDict Fail!");
        return new Dictionary<int, GameBaseData.Building>();
    }

    public static bool TryGetBuildingById(int id, ref GameBaseData.Building range)
    {
        // Loads and looks up in one condition. A failed load short-circuits before TryGetValue, so
        // range keeps the caller's value.
        if (m_base_data.InitBaseData("game_building") && m_base_data.game_building.TryGetValue(id, out range))
            return true;

        return false;
    }

    /// <summary>
    /// Castle levels come back as a list with no position-based TryGet, so callers index it
    /// themselves.
    /// </summary>
    public static List<GameBaseData.CastleLevel> GetCastleLevelList()
    {
        if (m_base_data.InitBaseData("game_castle_lv"))
        {
            return m_base_data.game_castle_lv;
        }

        Debug.LogError("GetCastleLevelList Fail!");
        return new List<GameBaseData.CastleLevel>();
    }

    /// <summary>
    /// Uses the same table name as TryGetGemMineById, so both see the same dictionary.
    /// </summary>
    public static Dictionary<int, GameBaseData.GemMine> GetGemMineDict()
    {
        if (m_base_data.InitBaseData("game_gems_factory"))
        {
            return m_base_data.game_gems_factory;
        }

        Debug.LogError("GetGemMineDict Fail!");
        return new Dictionary<int, GameBaseData.GemMine>();
    }

    public static Dictionary<int, GameBaseData.Item> GetItemDict()
    {
        if (m_base_data.InitBaseData("game_item"))
        {
            return m_base_data.game_item;
        }

        Debug.LogError("GetItemDict Fail!");
        return new Dictionary<int, GameBaseData.Item>();
    }

    /// <summary>
    /// Shares its table with TryGetAllianceGiftPack, which hands out the same dictionary through a
    /// ref parameter instead.
    /// </summary>
    public static Dictionary<int, GameBaseData.AllianceGiftPack> GetAllianceGiftPackDict()
    {
        if (m_base_data.InitBaseData("game_al_gift_pack"))
        {
            return m_base_data.game_al_gift_pack;
        }

        Debug.LogError("GetAllianceGiftPackDict Fail!");
        return new Dictionary<int, GameBaseData.AllianceGiftPack>();
    }

    public static bool TryGetGemMineById(int id, ref GameBaseData.GemMine range)
    {
        // Key lookup into the gem factory table. GemMineModel uses a building level as this key.
        if (m_base_data.InitBaseData("game_gems_factory") && m_base_data.game_gems_factory.TryGetValue(id, out range))
            return true;

        return false;
    }

    public static bool TryGetItemById(int id, ref GameBaseData.Item range)
    {
        if (m_base_data.InitBaseData("game_item") && m_base_data.game_item.TryGetValue(id, out range))
            return true;

        return false;
    }

    public static Dictionary<int, GameBaseData.Chest> GetChestDict()
    {
        if (m_base_data.InitBaseData("game_chest"))
        {
            return m_base_data.game_chest;
        }

        Debug.LogError("GetChestDict Fail!");
        return new Dictionary<int, GameBaseData.Chest>();
    }

    public static bool TryGetChestById(int id, ref GameBaseData.Chest range)
    {
        if (m_base_data.InitBaseData("game_chest") && m_base_data.game_chest.TryGetValue(id, out range))
            return true;

        return false;
    }

    public static List<GameBaseData.Troop> GetTroopList()
    {
        if (m_base_data.InitBaseData("game_troop"))
        {
            return m_base_data.game_troop;
        }

        Debug.LogError("GetTroopList Fail!");
        return new List<GameBaseData.Troop>();
    }

    /// <summary>
    /// Here id is a zero-based position, not a key: id 3 yields game_troop[3], the fourth entry.
    /// Only the upper bound is checked, so callers must pass id &gt;= 0. On either failure range is
    /// left exactly as the caller passed it. The other position-based TryGet methods behave the
    /// same way.
    /// </summary>
    public static bool TryGetTroopById(int id, ref GameBaseData.Troop range)
    {
        if (m_base_data.InitBaseData("game_troop") && m_base_data.game_troop.Count > id)
        {
            range = m_base_data.game_troop[id];
            return true;
        }

        return false;
    }

    /// <summary>
    /// Heal troops reuse the Troop record type but come from their own table. The same position can
    /// therefore hold different data here than in game_troop.
    /// </summary>
    public static List<GameBaseData.Troop> GetHealTroopList()
    {
        if (m_base_data.InitBaseData("game_heal_troop"))
        {
            return m_base_data.game_heal_troop;
        }

        Debug.LogError("GetHealTroopList Fail!");
        return new List<GameBaseData.Troop>();
    }

    /// <summary>
    /// Position-based like TryGetTroopById, but it reads game_heal_troop.
    /// </summary>
    public static bool TryGetHealTroopById(int id, ref GameBaseData.Troop range)
    {
        if (m_base_data.InitBaseData("game_heal_troop") && m_base_data.game_heal_troop.Count > id)
        {
            range = m_base_data.game_heal_troop[id];
            return true;
        }

        return false;
    }

    /// <summary>
    /// Forts are a list indexed by position, in the same way as troops.
    /// </summary>
    public static List<GameBaseData.Fort> GetFortList()
    {
        if (m_base_data.InitBaseData("game_fort"))
        {
            return m_base_data.game_fort;
        }

        Debug.LogError("GetFortList Fail!");
        return new List<GameBaseData.Fort>();
    }

    public static bool TryGetFortById(int id, ref GameBaseData.Fort range)
    {
        if (m_base_data.InitBaseData("game_fort") && m_base_data.game_fort.Count > id)
        {
            range = m_base_data.game_fort[id];
            return true;
        }

        return false;
    }

    /// <summary>
    /// The heal variant of forts reuses the Fort type from a separate table.
    /// </summary>
    public static List<GameBaseData.Fort> GetHealFortList()
    {
        if (m_base_data.InitBaseData("game_heal_fort"))
        {
            return m_base_data.game_heal_fort;
        }

        Debug.LogError("GetHealFortList Fail!");
        return new List<GameBaseData.Fort>();
    }

    public static bool TryGetHealFortById(int id, ref GameBaseData.Fort range)
    {
        if (m_base_data.InitBaseData("game_heal_fort") && m_base_data.game_heal_fort.Count > id)
        {
            range = m_base_data.game_heal_fort[id];
            return true;
        }

        return false;
    }

    /// <summary>
    /// Tasks are keyed, not positional.
    /// </summary>
    public static Dictionary<int, GameBaseData.Task> GetTaskDict()
    {
        if (m_base_data.InitBaseData("game_task"))
        {
            return m_base_data.game_task;
        }

        Debug.LogError("GetTaskDict Fail!");
        return new Dictionary<int, GameBaseData.Task>();
    }

    public static bool TryGetTaskById(int id, ref GameBaseData.Task range)
    {
        if (m_base_data.InitBaseData("game_task") && m_base_data.game_task.TryGetValue(id, out range))
            return true;

        return false;
    }

    public static Dictionary<int, GameBaseData.Title> GetTitleDict()
    {
        if (m_base_data.InitBaseData("game_title"))
        {
            return m_base_data.game_title;
        }

        Debug.LogError("GetTitleDict Fail!");
        return new Dictionary<int, GameBaseData.Title>();
    }

    public static bool TryGetTitleById(int id, ref GameBaseData.Title range)
    {
        if (m_base_data.InitBaseData("game_title") && m_base_data.game_title.TryGetValue(id, out range))
            return true;

        return false;
    }

    /// <summary>
    /// Guardians are keyed by id.
    /// </summary>
    public static Dictionary<int, GameBaseData.Guardian> GetGuardianDict()
    {
        if (m_base_data.InitBaseData("game_guardian"))
        {
            return m_base_data.game_guardian;
        }

        Debug.LogError("GetGuardianDict Fail!");
        return new Dictionary<int, GameBaseData.Guardian>();
    }

    public static bool TryGetGuardianById(int id, ref GameBaseData.Guardian range)
    {
        if (m_base_data.InitBaseData("game_guardian") && m_base_data.game_guardian.TryGetValue(id, out range))
            return true;

        return false;
    }

    /// <summary>
    /// Knight experience is only offered as a whole list, with no per-position TryGet.
    /// </summary>
    public static List<GameBaseData.KnightExp> GetKnightExpList()
    {
        if (m_base_data.InitBaseData("game_knight_exp"))
        {
            return m_base_data.game_knight_exp;
        }

        Debug.LogError("GetKnightExpList Fail!");
        return new List<GameBaseData.KnightExp>();
    }

    /// <summary>
    /// Returns 0 after logging when the table fails to load or id is past the end. A real 0 stored
    /// in game_basic therefore looks the same as a miss. The id is a position: id 26 reads the 27th
    /// entry, and callers must keep it at 0 or above.
    /// </summary>
    public static int GetBasicFactor(int id)
    {
        if (m_base_data.InitBaseData("game_basic") && m_base_data.game_basic.Count > id)
        {
            return m_base_data.game_basic[id];
        }

        Debug.LogError("GetBasicFactor Fail!");
        return 0;
    }

    public static Dictionary<int, GameBaseData.KnightPos> GetKnightPosDict()
    {
        if (m_base_data.InitBaseData("game_knight_pos"))
        {
            return m_base_data.game_knight_pos;
        }

        Debug.LogError("GetKnightPosDict Fail!");
        return new Dictionary<int, GameBaseData.KnightPos>();
    }

    public static bool TryGetKnightPosById(int id, ref GameBaseData.KnightPos range)
    {
        if (m_base_data.InitBaseData("game_knight_pos") && m_base_data.game_knight_pos.TryGetValue(id, out range))
            return true;

        return false;
    }

    /// <summary>
    /// A single-record table with no id. On success range is replaced with the stored object, and
    /// the result is true whenever the table loads.
    /// </summary>
    public static bool TryGetKnight(ref GameBaseData.Knight range)
    {
        if (m_base_data.InitBaseData("game_knight"))
        {
            range = m_base_data.game_knight;
            return true;
        }

        return false;
    }

    /// <summary>
    /// The keyed lookup comes before the Get method here, but behaves the same as the other keyed
    /// lookups.
    /// </summary>
    public static bool TryGetDecorationConfigById(int id, ref GameBaseData.DecorationConfig range)
    {
        if (m_base_data.InitBaseData("game_decoration_config") && m_base_data.game_decoration_config.TryGetValue(id, out range))
            return true;

        return false;
    }

    public static Dictionary<int, GameBaseData.DecorationConfig> GetDecorationConfigDict()
    {
        if (m_base_data.InitBaseData("game_decoration_config"))
        {
            return m_base_data.game_decoration_config;
        }

        Debug.LogError("GetDecorationConfigDict Fail!");
        return new Dictionary<int, GameBaseData.DecorationConfig>();
    }

    public static bool TryGetDecorationSeriesById(int id, ref GameBaseData.DecorationSeries range)
    {
        if (m_base_data.InitBaseData("game_decoration_series") && m_base_data.game_decoration_series.TryGetValue(id, out range))
            return true;

        return false;
    }

    public static Dictionary<int, GameBaseData.DecorationSeries> GetDecorationSeriesDict()
    {
        if (m_base_data.InitBaseData("game_decoration_series"))
        {
            return m_base_data.game_decoration_series;
        }

        Debug.LogError("GetDecorationSeriesDict Fail!");
        return new Dictionary<int, GameBaseData.DecorationSeries>();
    }

    /// <summary>
    /// Lord experience is position-based, like troops: TryGetLordExpById(0) returns the first
    /// entry.
    /// </summary>
    public static List<GameBaseData.LordExp> GetLordExpList()
    {
        if (m_base_data.InitBaseData("game_lord_exp"))
        {
            return m_base_data.game_lord_exp;
        }

        Debug.LogError("GetLordExpList Fail!");
        return new List<GameBaseData.LordExp>();
    }

    public static bool TryGetLordExpById(int id, ref GameBaseData.LordExp range)
    {
        if (m_base_data.InitBaseData("game_lord_exp") && m_base_data.game_lord_exp.Count > id)
        {
            range = m_base_data.game_lord_exp[id];
            return true;
        }

        return false;
    }

    /// <summary>
    /// Lord level-up, dragon level-up and quest data all use the Quest record type but live in
    /// three separate dictionaries. A Quest id is only meaningful within its own table.
    /// </summary>
    public static Dictionary<int, GameBaseData.Quest> GetLordLevelUpDict()
    {
        if (m_base_data.InitBaseData("game_lord_level_up"))
        {
            return m_base_data.game_lord_level_up;
        }

        Debug.LogError("GetLordLevelUpDict Fail!");
        return new Dictionary<int, GameBaseData.Quest>();
    }

    public static bool TryGetLordLevelUpById(int id, ref GameBaseData.Quest range)
    {
        if (m_base_data.InitBaseData("game_lord_level_up") && m_base_data.game_lord_level_up.TryGetValue(id, out range))
            return true;

        return false;
    }

    public static List<GameBaseData.DragonExp> GetDragonExpList()
    {
        if (m_base_data.InitBaseData("game_dragon_exp"))
        {
            return m_base_data.game_dragon_exp;
        }

        Debug.LogError("GetDragonExpList Fail!");
        return new List<GameBaseData.DragonExp>();
    }

    public static bool TryGetDragonExpById(int id, ref GameBaseData.DragonExp range)
    {
        if (m_base_data.InitBaseData("game_dragon_exp") && m_base_data.game_dragon_exp.Count > id)
        {
            range = m_base_data.game_dragon_exp[id];
            return true;
        }

        return false;
    }

    /// <summary>
    /// Reads game_dragon_level_up, which is separate from the lord level-up table even though the
    /// record type is the same.
    /// </summary>
    public static Dictionary<int, GameBaseData.Quest> GetDragpnLevelUpDict()
    {
        if (m_base_data.InitBaseData("game_dragon_level_up"))
        {
            return m_base_data.game_dragon_level_up;
        }

        Debug.LogError("GetDragpnLevelUpDict Fail!");
        return new Dictionary<int, GameBaseData.Quest>();
    }

    public static bool TryGetDragpnLevelUpById(int id, ref GameBaseData.Quest range)
    {
        if (m_base_data.InitBaseData("game_dragon_level_up") && m_base_data.game_dragon_level_up.TryGetValue(id, out range))
            return true;

        return false;
    }

    /// <summary>
    /// Show-skill tables have no by-id TryGet, so callers search the returned dictionary directly.
    /// </summary>
    public static Dictionary<int, GameBaseData.ShowSkill> GetLordShowSkillDict()
    {
        if (m_base_data.InitBaseData("game_lord_show_skill"))
        {
            return m_base_data.game_lord_show_skill;
        }

        Debug.LogError("GetLordShowSkillDict Fail!");
        return new Dictionary<int, GameBaseData.ShowSkill>();
    }

    public static Dictionary<int, GameBaseData.Skill> GetLordSkillDict()
    {
        if (m_base_data.InitBaseData("game_lord_skill"))
        {
            return m_base_data.game_lord_skill;
        }

        Debug.LogError("GetLordSkillList Fail!");
        return new Dictionary<int, GameBaseData.Skill>();
    }

    /// <summary>
    /// Returns TryGetValue's result directly, which is equivalent to the combined &amp;&amp; form
    /// used elsewhere. It still resets range to default when the key is missing.
    /// </summary>
    public static bool TryGetLordSkillById(int id, ref GameBaseData.Skill range)
    {
        if (m_base_data.InitBaseData("game_lord_skill"))
        {
            return m_base_data.game_lord_skill.TryGetValue(id, out range);
        }

        return false;
    }

    public static Dictionary<int, GameBaseData.ShowSkill> GetDragonShowSkillDict()
    {
        if (m_base_data.InitBaseData("game_dragon_show_skill"))
        {
            return m_base_data.game_dragon_show_skill;
        }

        Debug.LogError("GetDragonShowSkillDict Fail!");
        return new Dictionary<int, GameBaseData.ShowSkill>();
    }

    /// <summary>
    /// The monster variant is a distinct dictionary, so a skill id can resolve differently here
    /// than in GetDragonShowSkillDict.
    /// </summary>
    public static Dictionary<int, GameBaseData.ShowSkill> GetDragonShowSkillMonsterDict()
    {
        if (m_base_data.InitBaseData("game_dragon_show_skill_monster"))
        {
            return m_base_data.game_dragon_show_skill_monster;
        }

        Debug.LogError("GetDragonShowSkillMonsterDict Fail!");
        return new Dictionary<int, GameBaseData.ShowSkill>();
    }

    public static Dictionary<int, GameBaseData.Skill> GetDragonSkillDict()
    {
        if (m_base_data.InitBaseData("game_dragon_skill"))
        {
            return m_base_data.game_dragon_skill;
        }

        Debug.LogError("GetDragonSkillDict Fail!");
        return new Dictionary<int, GameBaseData.Skill>();
    }

    public static bool TryGetDragonSkillById(int id, ref GameBaseData.Skill range)
    {
        if (m_base_data.InitBaseData("game_dragon_skill"))
        {
            return m_base_data.game_dragon_skill.TryGetValue(id, out range);
        }

        return false;
    }

    /// <summary>
    /// The dictionary behind this is the same one that TryGetDragonSkillMonsterById reads.
    /// </summary>
    public static Dictionary<int, GameBaseData.Skill> GetDragonSkillMonsterDict()
    {
        if (m_base_data.InitBaseData("game_dragon_skill_monster"))
        {
            return m_base_data.game_dragon_skill_monster;
        }

        Debug.LogError("GetDragonSkillMonsterList Fail!");
        return new Dictionary<int, GameBaseData.Skill>();
    }

    public static bool TryGetDragonSkillMonsterById(int id, ref GameBaseData.Skill range)
    {
        if (m_base_data.InitBaseData("game_dragon_skill_monster"))
        {
            return m_base_data.game_dragon_skill_monster.TryGetValue(id, out range);
        }

        return false;
    }
		
    /// <summary>
    /// A single record: on load success range always receives the stored object.
    /// </summary>
    public static bool TryGetRallyWarTime(ref GameBaseData.RallyWarTime range)
    {
        if (m_base_data.InitBaseData("game_rally_war"))
        {
            range = m_base_data.game_rally_war;
            return true;
        }

        return false;
    }
		
    public static Dictionary<int, GameBaseData.Quest> GetQuestDict()
    {
        if (m_base_data.InitBaseData("game_quest"))
        {
            return m_base_data.game_quest;
        }

        Debug.LogError("GetQuestDict Fail!");
        return new Dictionary<int, GameBaseData.Quest>();
    }

    public static bool TryGetQuestById(int id, ref GameBaseData.Quest range)
    {
        if (m_base_data.InitBaseData("game_quest") && m_base_data.game_quest.TryGetValue(id, out range))
            return true;

        return false;
    }
		
    /// <summary>
    /// Buff function info is keyed, while buff types below are positional.
    /// </summary>
    public static Dictionary<int, GameBaseData.BuffFuncInfo> GetBuffFuncInfoDict()
    {
        if (m_base_data.InitBaseData("game_buff_func_info"))
        {
            return m_base_data.game_buff_func_info;
        }

        Debug.LogError("GetBuffFuncInfoDict Fail!");
        return new Dictionary<int, GameBaseData.BuffFuncInfo>();
    }

    public static bool TryGetBuffFuncInfoById(int id, ref GameBaseData.BuffFuncInfo range)
    {
        if (m_base_data.InitBaseData("game_buff_func_info") && m_base_data.game_buff_func_info.TryGetValue(id, out range))
            return true;

        return false;
    }

    public static List<GameBaseData.BuffType> GetBuffTypeList()
    {
        if (m_base_data.InitBaseData("game_buff_type"))
        {
            return m_base_data.game_buff_type;
        }

        Debug.LogError("GetBuffTypeList Fail!");
        return new List<GameBaseData.BuffType>();
    }

    /// <summary>
    /// Position-based: id 0 gives the first buff type.
    /// </summary>
    public static bool TryGetBuffTypeById(int id, ref GameBaseData.BuffType range)
    {
        if (m_base_data.InitBaseData("game_buff_type") && m_base_data.game_buff_type.Count > id)
        {
            range = m_base_data.game_buff_type[id];
            return true;
        }

        return false;
    }

    /// <summary>
    /// A single record that replaces the caller's value whenever the table loads.
    /// </summary>
    public static bool TryGetAllianceGift(ref GameBaseData.AllianceGift range)
    {
        if (m_base_data.InitBaseData("game_al_gift_new"))
        {
            range = m_base_data.game_al_gift_new;
            return true;
        }

        return false;
    }
		
    /// <summary>
    /// The caller's dictionary reference is overwritten with the shared one, not filled in. Edits
    /// through it therefore reach the stored table.
    /// </summary>
    public static bool TryGetAllianceGiftPack(ref Dictionary<int, GameBaseData.AllianceGiftPack> range)
    {
        if (m_base_data.InitBaseData("game_al_gift_pack"))
        {
            range = m_base_data.game_al_gift_pack;
            return true;
        }

        return false;
    }

    public static bool TryGetVip(ref GameBaseData.Vip range)
    {
        if (m_base_data.InitBaseData("game_vip_new"))
        {
            range = m_base_data.game_vip;
            return true;
        }

        return false;
    }
		
    /// <summary>
    /// Events have only a position-based lookup. There is no method that returns the whole list.
    /// </summary>
    public static bool TryGetEventById(int id, ref GameBaseData.Event range)
    {
        if (m_base_data.InitBaseData("game_event") && m_base_data.game_event.Count>id)
        {
            range = m_base_data.game_event[id];
            return true;
        }

        return false;
    }

    public static List<GameBaseData.DragonCombo> GetDragonComboList()
    {
        if (m_base_data.InitBaseData("game_dragon_combo"))
        {
            return m_base_data.game_dragon_combo;
        }

        Debug.LogError("GetDragonComboList Fail!");
        return new List<GameBaseData.DragonCombo>();
    }

    /// <summary>
    /// Alliance combos use the same DragonCombo type as GetDragonComboList but a separate list.
    /// </summary>
    public static List<GameBaseData.DragonCombo> GetDragonAllianceComboList()
    {
        if (m_base_data.InitBaseData("game_dragon_ally_combo"))
        {
            return m_base_data.game_dragon_ally_combo;
        }

        Debug.LogError("GetDragonAllianceComboList Fail!");
        return new List<GameBaseData.DragonCombo>();
    }

    /// <summary>
    /// A single dragon record, handed over whole on success.
    /// </summary>
    public static bool TryGetDragon(ref GameBaseData.Dragon range)
    {
        if (m_base_data.InitBaseData("game_dragon"))
        {
            range = m_base_data.game_dragon;
            return true;
        }

        return false;
    }

    public static Dictionary<int, GameBaseData.EquipOpen> GetEquipOpenDict()
    {
        if (m_base_data.InitBaseData("game_equip_open"))
        {
            return m_base_data.game_equip_open;
        }

        Debug.LogError("GetEquipOpenDict Fail!");
        return new Dictionary<int, GameBaseData.EquipOpen>();
    }

    /// <summary>
    /// Keyed lookup with the same default-on-miss rule as the other key-based TryGet methods.
    /// </summary>
    public static bool TryGetEquipOpenById(int id, ref GameBaseData.EquipOpen range)
    {
        if (m_base_data.InitBaseData("game_equip_open") && m_base_data.game_equip_open.TryGetValue(id, out range))
            return true;

        return false;
    }

    public static Dictionary<int, GameBaseData.MoreInterface> GetMoreInterfaceDict()
    {
        if (m_base_data.InitBaseData("game_more_interface"))
        {
            return m_base_data.game_more_interface;
        }

        Debug.LogError("GetMoreInterfaceDict Fail!");
        return new Dictionary<int, GameBaseData.MoreInterface>();
    }

    /// <summary>
    /// Scouting data is a plain int list with no per-position accessor.
    /// </summary>
    public static List<int> GetScoutList()
    {
        if (m_base_data.InitBaseData("game_scout"))
        {
            return m_base_data.game_scout;
        }

        Debug.LogError("GetScoutList Fail!");
        return new List<int>();
    }

    public static List<int> GetControlList()
    {
        if (m_base_data.InitBaseData("game_control"))
        {
            return m_base_data.game_control;
        }

        Debug.LogError("GetControlList Fail!");
        return new List<int>();
    }

    /// <summary>
    /// The ref int receives the raw value at position id. On failure it keeps whatever the caller
    /// stored there, so a caller can preload a fallback value.
    /// </summary>
    public static bool TryGetControlById(int id, ref int range)
    {
        if (m_base_data.InitBaseData("game_control") && m_base_data.game_control.Count > id)
        {
            range = m_base_data.game_control[id];
            return true;
        }

        return false;
    }

    /// <summary>
    /// TryGetInitData is also what GetUserDefaultNamePrefix relies on.
    /// </summary>
    public static bool TryGetInitData(ref GameBaseData.InitData range)
    {
        if (m_base_data.InitBaseData("game_init_data"))
        {
            range = m_base_data.game_init_data;
            return true;
        }

        return false;
    }

    public static bool TryGetThroneTax(ref GameBaseData.ThroneTax range)
    {
        if (m_base_data.InitBaseData("game_throne_tax"))
        {
            range = m_base_data.game_throne_tax;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns string.Empty when the init data cannot be loaded. Otherwise it returns initData.r.a1
    /// as stored.
    /// </summary>
    public static string GetUserDefaultNamePrefix()
    {
        string result = string.Empty;

        // A ref argument must be assigned before the call. This placeholder is discarded as soon
        // as TryGetInitData succeeds.
        GameBaseData.InitData initData = new GameBaseData.InitData();
        if (TryGetInitData(ref initData))
            result = initData.r.a1;

        return result;
    }
}

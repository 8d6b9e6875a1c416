/*
 * Holds the game's static configuration tables as typed fields and converts each one between its
 * JSON form and nested C# structs. InitBaseData takes a table name, fetches that table and an
 * optional sub-table from DataManager, merges them, and hands the result to BaseDataUtil.TryParse
 * with the matching field. The element types in turn parse through their own TryParse. Every
 * struct implements BaseData: TryParse rejects null or wrongly shaped input, and ToString writes
 * the same keys or positions back, so ToJson can dump all tables as one object. m_has_init_set
 * records which tables parsed successfully, so each is parsed at most once until Init clears the
 * set.
 */
using System.Collections.Generic;

/// <summary>
/// One instance carries every table. List and dictionary fields stay null until InitBaseData parses
/// the matching table, so readers must expect null for tables not yet loaded. Struct-typed fields
/// hold their default value instead, with null lists inside.
/// </summary>
public class GameBaseData
{
    // 资源类型与资源产量信息的下标（[1] 最终产量，CastleModel 读的 [0]-[12] 之后 [13] 消耗、[14] 容量）
    public class Resource
    {
        /// <summary>
        /// Each type constant is the int value of the matching RESOURCE_ID member, so it compares
        /// equal to a RESOURCE_ID value cast to int. STRONE is used here as that enum spells it.
        /// </summary>
        public const int TYPE_MONEY = (int)RESOURCE_ID.GOLD;
        public const int TYPE_FOOD = (int)RESOURCE_ID.FOOD;
        public const int TYPE_WOOD = (int)RESOURCE_ID.WOOD;
        public const int TYPE_STONE = (int)RESOURCE_ID.STRONE;
        public const int TYPE_ORE = (int)RESOURCE_ID.ORE;

        /// <summary>
        /// Production, upkeep and capacity are slots in the per-resource info array. Only 1, 13 and
        /// 14 are named here, and the slots in between have no constants in this class.
        /// </summary>
        public const int IDX_PRODUCTION = 1;
        public const int IDX_UPKEEP = 13;
        public const int IDX_CAPACITY = 14;
    }

    public class Action
    {
        /// <summary>
        /// The nested enum reuses the name ACTION_TYPE. Its members take the numeric values of the
        /// top-level enum, so casting between the two through int keeps the same number.
        /// </summary>
        public enum ACTION_TYPE
        {
            /// <summary>
            /// Inside Action the name ACTION_TYPE refers to this nested enum, which hides the
            /// top-level one. global:: reaches the outer enum; without it, the initializer would
            /// point back at the nested type being declared.
            /// </summary>
            ACT_RESEARCH = global::ACTION_TYPE.RESEARCH,
        }
    }

    // game_basic / game_basic_range 中的id
    public enum BasicId
    {
        BASIC_ICON_ID_ES = BASIC_RANGE_TYPE.RANGE_PLAYER_ICON_ID,  // 玩家头像id范围
        DAILY_ALLIANCE_LOYAL = 30,                                  // 每日联盟忠诚度上限
    }

    // 国家信息
    public struct CountryInfo
    {
        public int id;
        public string name;
    }

    /// <summary>
    /// Wraps a bare JSON array of ints. TryParse refuses anything that is not an array before
    /// BaseDataUtil fills list, and ToString writes list back as the same array, so a Reward
    /// round-trips through its own text.
    /// </summary>
    public struct Reward:BaseData
    {
        public List<int> list;
        
        public bool TryParse(JSONObject json)
        {
            // A null or non-array node returns false before list is assigned, so any earlier value
            // of list stays in place.
            if (json == null || !json.IsArray())
                return false;
            return BaseDataUtil.TryParse(json, out list);
        }

        public override string ToString()
        {
            return BaseDataUtil.ToJson(list).ToString();
        }
    }
    
    /// <summary>
    /// Holds an array of Reward arrays, that is, a nested array such as [[..],[..]]. The outer node
    /// must be an array, and each element goes through Reward's parsing, which only accepts arrays.
    /// </summary>
    public struct RewardList:BaseData
    {
        public List<Reward> list;
        
        public bool TryParse(JSONObject json)
        {
            if (json == null || !json.IsArray())
                return false;
            return BaseDataUtil.TryParse(json, out list);
        }

        public override string ToString()
        {
            return BaseDataUtil.ToJson(list).ToString();
        }
    }
    
    /// <summary>
    /// The fields are read by position with the constants below, for example list[IDX_VAL] and
    /// list[IDX_TYPE]. Position 2 has no constant in this struct.
    /// </summary>
    public struct Buff : BaseData
    {
        // list : [id, 数值, ?, 数值类型, 是否显示]
        public const int IDX_ID = 0;
        /// <summary>
        /// Worked example: for a list whose IDX_VAL entry is 500 and whose IDX_TYPE entry is 1, the
        /// type is not TYPE_INTEGER, so the value reads as 500/10000, which is 5%. With a type of
        /// 0, the same entry is the plain number 500.
        /// </summary>
        public const int IDX_VAL = 1;
        public const int IDX_TYPE = 3;
        public const int TYPE_INTEGER = 0;     // 数值类型：整数（否则为万分比）

        /// <summary>
        /// TryParse does not check the length of list. Any code that reads list[IDX_TYPE] relies on
        /// the data having at least four entries.
        /// </summary>
        public List<int> list;

        public bool TryParse(JSONObject json)
        {
            if (json == null || !json.IsArray())
                return false;
            return BaseDataUtil.TryParse(json, out list);
        }

        public override string ToString()
        {
            return BaseDataUtil.ToJson(list).ToString();
        }
    }
    
    /// <summary>
    /// Has the same array-of-int shape as Reward but is a distinct type, so values of the two
    /// cannot be assigned to each other without copying list.
    /// </summary>
    public struct DecorationConfig:BaseData
    {
        public List<int> list;
        
        public bool TryParse(JSONObject json)
        {
            if (json == null || !json.IsArray())
                return false;
            return BaseDataUtil.TryParse(json, out list);
        }

        public override string ToString()
        {
            return BaseDataUtil.ToJson(list).ToString();
        }
    }
    
    /// <summary>
    /// A keyed table with three scalar ints and one int list. Only the list's parse can make
    /// TryParse fail once the input is a table.
    /// </summary>
    public struct DecorationSeries:BaseData
    {
        public int a1;
        public List<int> a2;
        public int a3;
        public int a4;

        public bool TryParse(JSONObject json)
        {
            if (json == null || !json.IsTable())
                return false;
            // The scalars are read with AsInt and no HasField test, unlike the optional fields
            // guarded elsewhere in this file. A missing key therefore yields whatever AsInt gives
            // for that lookup rather than a failure.
            a1 = json["a1"].AsInt();
            // If a2 fails, a1 has already been overwritten. A false return can therefore leave the
            // struct partly updated, which is a pattern shared by every multi-field TryParse here.
            if (!BaseDataUtil.TryParse(json["a2"], out a2))
                return false;
            a3 = json["a3"].AsInt();
            a4 = json["a4"].AsInt();
            return true;
        }

        public override string ToString()
        {
            // ToString builds an object with the same four keys that TryParse reads, so its output
            // can be fed straight back into TryParse.
            var json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("a1", a1);
            json.AddField("a2", BaseDataUtil.ToJson(a2));
            json.AddField("a3", a3);
            json.AddField("a4", a4);
            return json.ToString();
        }
    }
    
    /// <summary>
    /// Holds an array of Buff arrays. The element order from the JSON is kept in list, so
    /// positional lookups into it follow the data's order.
    /// </summary>
    public struct BuffList : BaseData
    {
        public List<Buff> list;
        
        public bool TryParse(JSONObject json)
        {
            if (json == null || !json.IsArray())
                return false;
            return BaseDataUtil.TryParse(json, out list);
        }

        public override string ToString()
        {
            return BaseDataUtil.ToJson(list).ToString();
        }
    }
    
    /// <summary>
    /// Holds a JSON object whose entries become Buff values keyed by int. Turning the object's
    /// string keys into ints is left to BaseDataUtil.TryParse.
    /// </summary>
    public struct BuffDict : BaseData
    {
        public Dictionary<int, Buff> dict;
        
        public bool TryParse(JSONObject json)
        {
            // The input must be a JSON object. A Buff array given directly, without keys, is
            // rejected here even though Buff itself parses arrays.
            if (json == null || !json.IsTable())
                return false;
            if (!BaseDataUtil.TryParse(json, out dict))
                return false;
            return true;
        }

        public override string ToString()
        {
            return BaseDataUtil.ToJson(dict).ToString();
        }
    }
    
    /// <summary>
    /// Six per-stat int lists, all required. They are read in the fixed order attack, defense,
    /// life, speed, upkeep, load, and the first one that fails stops parsing with the earlier lists
    /// already assigned.
    /// </summary>
    public struct TroopBuffOrigin : BaseData
    {
        public List<int> attack;
        public List<int> defense;
        public List<int> life;
        public List<int> speed;
        public List<int> upkeep;
        public List<int> load;
        public bool TryParse(JSONObject json)
        {
            if (json == null || !json.IsTable())
                return false;
            if (!BaseDataUtil.TryParse(json["attack"], out attack))
                return false;
            if (!BaseDataUtil.TryParse(json["defense"], out defense))
                return false;
            if (!BaseDataUtil.TryParse(json["life"], out life))
                return false;
            if (!BaseDataUtil.TryParse(json["speed"], out speed))
                return false;
            if (!BaseDataUtil.TryParse(json["upkeep"], out upkeep))
                return false;
            if (!BaseDataUtil.TryParse(json["load"], out load))
                return false;
            return true;
        }

        public override string ToString()
        {
            // The keys are written in the same order that TryParse reads them, so the text form
            // stays aligned with the field layout.
            var json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("attack", BaseDataUtil.ToJson(attack));
            json.AddField("defense", BaseDataUtil.ToJson(defense));
            json.AddField("life", BaseDataUtil.ToJson(life));
            json.AddField("speed", BaseDataUtil.ToJson(speed));
            json.AddField("upkeep", BaseDataUtil.ToJson(upkeep));
            json.AddField("load", BaseDataUtil.ToJson(load));
            return json.ToString();
        }
    }

    /// <summary>
    /// Three ints under keys a0–a2. Once the input is a table, TryParse always returns true, so odd
    /// scalar values cannot make it fail.
    /// </summary>
    public struct AttackExp:BaseData
    {
        public int a0;
        public int a1;
        public int a2;

        public bool TryParse(JSONObject json)
        {
            if (json == null || !json.IsTable())
                return false;
            a0 = json["a0"].AsInt();
            a1 = json["a1"].AsInt();
            a2 = json["a2"].AsInt();
            return true;
        }

        public override string ToString()
        {
            var json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("a0", a0);
            json.AddField("a1", a1);
            json.AddField("a2", a2);
            return json.ToString();
        }
    }
    
    /// <summary>
    /// Holds an int a0, a list of Reward arrays a1, and an optional int a2. Only a non-table input
    /// or a bad a1 makes TryParse fail.
    /// </summary>
    public struct Requirement : BaseData
    {
        public int a0;
        public List<Reward> a1;
        public int a2;
        public bool TryParse(JSONObject json)
        {
            if (json == null || !json.IsTable())
                return false;
            a0 = json["a0"].AsInt();
            if (!BaseDataUtil.TryParse(json["a1"], out a1))
                return false;
            // a2 is read only when the key exists. Otherwise it keeps its prior value, which is 0
            // on a default struct, and ToString still writes it. An input without a2 therefore
            // comes back with "a2": 0.
            if (json.HasField("a2"))
                a2 = json["a2"].AsInt();
            return true;
        }

        public override string ToString()
        {
            var json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("a0", a0);
            json.AddField("a1", BaseDataUtil.ToJson(a1));
            json.AddField("a2", a2);
            return json.ToString();
        }
    }
    
    /// <summary>
    /// Both lists are optional. A table containing neither key parses successfully and leaves r0
    /// and r1 as they were.
    /// </summary>
    public struct Requirements : BaseData
    {
        public List<Requirement> r0;
        public List<RewardList> r1;
        
        public bool TryParse(JSONObject json)
        {
            if (json == null || !json.IsTable())
                return false;
            // Each guarded block fails only when its key is present but does not parse. A missing
            // key is accepted, while a malformed one rejects the whole Requirements.
            if (json.HasField("r0"))
            {
                if(!BaseDataUtil.TryParse(json["r0"], out r0))
                    return false;
            }
            if (json.HasField("r1"))
            {
                if (!BaseDataUtil.TryParse(json["r1"], out r1))
                    return false;
            }
            return true;
        }

        public override string ToString()
        {
            var json = new JSONObject(JSONObject.Type.OBJECT);
            // ToString always emits both keys, even when the matching list was never parsed.
            // Absent lists reach BaseDataUtil.ToJson unchanged.
            json.AddField("r0", BaseDataUtil.ToJson(r0));
            json.AddField("r1", BaseDataUtil.ToJson(r1));
            return json.ToString();
        }
    }
    
    
    /// <summary>
    /// A single dragon config object using keys a0 to a20 with no a6. It mixes plain ints, int
    /// lists, a nested AttackExp, an unlock block and material-limit arrays.
    /// </summary>
    public struct Dragon : BaseData
    {
        public AttackExp a0;
        
        public int a1;
        public List<int> a2;
        public int a3;
        public List<int> a4;
        
        public int a5;
        
        public int a7;
        public List<int> a8;
        public DragonUnlock a9;
        
        public int a10;
        public int a11;
        public int a12;
        
        public int a13;
        public int a14;
        
        public int a15;
        public int a16;
        
        public int a17;
        public int a18;
        public List<DragonMaterialLimit> a19;
        
        
        public List<int> a20;
        

        public bool TryParse(JSONObject json)
        {
            if (json == null || !json.IsTable())
                return false;
            // a0 is parsed first as a nested AttackExp table. A failure here returns before any
            // scalar field of this struct is touched.
            if (!BaseDataUtil.TryParse(json["a0"], out a0))
                return false;

            a1 = json["a1"].AsInt();
            if (!BaseDataUtil.TryParse(json["a2"], out a2))
                return false;
            a3 = json["a3"].AsInt();
            if (!BaseDataUtil.TryParse(json["a4"], out a4))
                return false;

            a5 = json["a5"].AsInt();

            // There is no a6 field, so an "a6" key in the input is ignored and is not written back
            // by ToString.
            a7 = json["a7"].AsInt();
            if (!BaseDataUtil.TryParse(json["a8"], out a8))
                return false;
            // a9 must be a table holding an r0 list, because DragonUnlock.TryParse requires both.
            // A plain list here fails the whole dragon config.
            if (!BaseDataUtil.TryParse(json["a9"], out a9))
                return false;
            a10 = json["a10"].AsInt();
            a11 = json["a11"].AsInt();
            a12 = json["a12"].AsInt();
            a13 = json["a13"].AsInt();
            a14 = json["a14"].AsInt();
            a15 = json["a15"].AsInt();
            a16 = json["a16"].AsInt();
            a17 = json["a17"].AsInt();
            a18 = json["a18"].AsInt();
            
            // a19 is a list whose elements are each int arrays wrapped as DragonMaterialLimit. It
            // and a20 are checked last, so the scalars are already set when either fails.
            if (!BaseDataUtil.TryParse(json["a19"], out a19))
                return false;
            if (!BaseDataUtil.TryParse(json["a20"], out a20))
                return false;
            return true;
        }

        /// <summary>
        /// The keys are written in the same order TryParse reads them, a6 still skipped, so parsing
        /// the output reproduces the same field values.
        /// </summary>
        public override string ToString()
        {
            var json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("a0", BaseDataUtil.ToJson(a0));
            json.AddField("a1", a1);
            json.AddField("a2", BaseDataUtil.ToJson(a2));
            json.AddField("a3", a3);
            json.AddField("a4", BaseDataUtil.ToJson(a4));
            json.AddField("a5", a5);
            json.AddField("a7", a7);
            json.AddField("a8", BaseDataUtil.ToJson(a8));
            json.AddField("a9", BaseDataUtil.ToJson(a9));
            json.AddField("a10", a10);
            json.AddField("a11", a11);
            json.AddField("a12", a12);
            json.AddField("a13", a13);
            json.AddField("a14", a14);
            json.AddField("a15", a15);
            json.AddField("a16", a16);
            json.AddField("a17", a17);
            json.AddField("a18", a18);
            json.AddField("a19", BaseDataUtil.ToJson(a19));
            json.AddField("a20", BaseDataUtil.ToJson(a20));
            return json.ToString();
        }

        /// <summary>
        /// Unlike Requirements, where r0 is optional, r0 is required here. A missing or malformed
        /// r0 makes DragonUnlock, and so the whole Dragon, fail.
        /// </summary>
        public struct DragonUnlock : BaseData
        {
            public List<Requirement> r0;
            
            public bool TryParse(JSONObject json)
            {
                if (json == null || !json.IsTable())
                    return false;
                return BaseDataUtil.TryParse(json["r0"], out r0);
            }

            public override string ToString()
            {
                var json = new JSONObject(JSONObject.Type.OBJECT);
                json.AddField("r0", BaseDataUtil.ToJson(r0));
                return json.ToString();
            }
        }
        
        /// <summary>
        /// Holds one int array. ToString converts list with BaseDataUtil.ToJson and returns that
        /// text unchanged.
        /// </summary>
        public struct DragonMaterialLimit:BaseData
        {
            public List<int> list;

            public bool TryParse(JSONObject json)
            {
                if (json == null || !json.IsArray())
                    return false;
                return BaseDataUtil.TryParse(json, out list);
            }

            public override string ToString()
            {
                var json = BaseDataUtil.ToJson(list);
                return json.ToString();
            }
        }
    }
    
    /// <summary>
    /// One level row stored as a positional JSON array of nine entries rather than a keyed object.
    /// </summary>
    public struct DragonExp : BaseData
    {
        public long a0;
        public int a1;
        public int a2;
        public int a3;
        public int a4;
        public int a5;
        public int a6;
        public List<Reward> a7;
        public List<Buff> a8;

        public bool TryParse(JSONObject json)
        {
            // The index order is fixed as [a0, a1..a6, a7 rewards, a8 buffs]. Shifting a column in
            // the data shifts every field after it, and no key check catches that.
            if (json == null || !json.IsArray())
                return false;
            // a0 is read with AsLong, so values above int.MaxValue (2147483647) keep their size.
            // The other scalars use AsInt.
            a0 = json[0].AsLong();
            a1 = json[1].AsInt();
            a2 = json[2].AsInt();
            a3 = json[3].AsInt();
            a4 = json[4].AsInt();
            a5 = json[5].AsInt();
            a6 = json[6].AsInt();
            
            // a7 and a8 are parsed last, after the seven scalars. A failure in either returns
            // false with a0–a6 already assigned.
            if (!BaseDataUtil.TryParse(json[7], out a7))
                return false;
            if (!BaseDataUtil.TryParse(json[8], out a8))
                return false;

            return true;

        }

        public override string ToString()
        {
            // ToString creates an ARRAY and adds values without keys, in the same order as
            // TryParse reads them, so the positional layout is preserved.
            var json = new JSONObject(JSONObject.Type.ARRAY);
            json.AddField(a0);
            json.AddField(a1);
            json.AddField(a2);
            json.AddField(a3);
            json.AddField(a4);
            json.AddField(a5);
            json.AddField(a6);
            json.AddField(BaseDataUtil.ToJson(a7));
            json.AddField(BaseDataUtil.ToJson(a8));
            return json.ToString();
        }
    }
    
    /// <summary>
    /// A positional row [a0, a1, a2], with a0 read as long. Once the input is an array, TryParse
    /// always returns true.
    /// </summary>
    public struct LordExp : BaseData
    {
        public long a0;
        public int a1;
        public int a2;

        public bool TryParse(JSONObject json)
        {
            if (json == null || !json.IsArray())
                return false;
            a0 = json[0].AsLong();
            a1 = json[1].AsInt();
            a2 = json[2].AsInt();
            return true;
        }

        public override string ToString()
        {
            var json = new JSONObject(JSONObject.Type.ARRAY);
            json.AddField(a0);
            json.AddField(a1);
            json.AddField(a2);
            return json.ToString();
        }
    }
    
    /// <summary>
    /// A positional row [a0 as long, a1, reward list]. Only the reward list at index 2 can make
    /// parsing fail.
    /// </summary>
    public struct KnightExp : BaseData
    {
        public long a0;
        public int a1;
        public List<Reward> a2;

        public bool TryParse(JSONObject json)
        {
            if (json == null || !json.IsArray())
                return false;
            a0 = json[0].AsLong();
            a1 = json[1].AsInt();
            if (!BaseDataUtil.TryParse(json[2], out a2))
                return false;
            return true;
        }

        public override string ToString()
        {
            var json = new JSONObject(JSONObject.Type.ARRAY);
            json.AddField(a0);
            json.AddField(a1);
            json.AddField(BaseDataUtil.ToJson(a2));
            return json.ToString();
        }
    }
    
    /// <summary>
    /// A keyed object: "a" is an AttackExp table and "b" a list of Buff arrays. Both are required.
    /// </summary>
    public struct Knight : BaseData
    {
        public AttackExp a;
        public List<Buff> b;

        public bool TryParse(JSONObject json)
        {
            if (json == null || !json.IsTable())
                return false;
            if (!BaseDataUtil.TryParse(json["a"], out a))
                return false;
            if (!BaseDataUtil.TryParse(json["b"], out b))
                return false;
            return true;
        }

        public override string ToString()
        {
            var json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("a", BaseDataUtil.ToJson(a));
            json.AddField("b", BaseDataUtil.ToJson(b));
            return json.ToString();
        }
    }
    
    /// <summary>
    /// Filled from the "game_basic" table as a flat int list. Lookups into it are by position.
    /// </summary>
    public List<int> game_basic;
    
    /// <summary>
    /// Dictionaries in this class are keyed by the int ids that BaseDataUtil takes from the table's
    /// object keys.
    /// </summary>
    public Dictionary<int, Buff> game_basic_buff;
    public Dictionary<int, DecorationConfig> game_decoration_config;
    public Dictionary<int, DecorationSeries> game_decoration_series;
    
    /// <summary>
    /// Struct-typed tables cannot be null. Before loading they hold a default value whose list
    /// fields are null.
    /// </summary>
    public Dragon game_dragon;
    public List<DragonExp> game_dragon_exp;
    public List<LordExp> game_lord_exp;
    public List<KnightExp> game_knight_exp;
    
    public Knight game_knight;
    public Dictionary<int, KnightPos> game_knight_pos;

    public AllianceGift game_al_gift_new;
    public Dictionary<int, AllianceGiftPack> game_al_gift_pack;
    

    /// <summary>
    /// Building and the other table structs are value types. Reading game_building[id] into a
    /// variable gives a copy, and changes to that copy do not reach the dictionary.
    /// </summary>
    public Dictionary<int, Building> game_building;
    public Dictionary<int, Research> game_research;
    
    /// <summary>
    /// Filled from the table named "game_vip_new", not "game_vip". That name mapping exists only in
    /// the InitBaseData switch.
    /// </summary>
    public Vip game_vip;
    
    /// <summary>
    /// Regular and heal troop tables share the Troop layout, and the fort tables below share Fort
    /// in the same way.
    /// </summary>
    public List<Troop> game_troop;
    public List<Troop> game_heal_troop;
    
    public List<Fort> game_fort;
    public List<Fort> game_heal_fort;

    /// <summary>
    /// Three skill tables with one layout. Each is loaded by its own table name in InitBaseData.
    /// </summary>
    public Dictionary<int, Skill> game_dragon_skill;
    public Dictionary<int, Skill> game_dragon_skill_monster;
    public Dictionary<int, Skill> game_lord_skill;
    
    public Dictionary<int, ShowSkill> game_dragon_show_skill;
    public Dictionary<int, ShowSkill> game_dragon_show_skill_monster;
    public Dictionary<int, ShowSkill> game_lord_show_skill;
    
    public Dictionary<int, BuffFuncInfo> game_buff_func_info;
    public List<BuffType> game_buff_type;

    public Dictionary<int, Item> game_item;
    
    public Dictionary<int, GemMine> game_gems_factory;

    public Dictionary<int, Chest> game_chest;

    public Dictionary<int, Quest> game_quest;
    /// <summary>
    /// Lord and dragon level-up tables reuse the Quest layout, each keyed by int id.
    /// </summary>
    public Dictionary<int, Quest> game_lord_level_up;
    public Dictionary<int, Quest> game_dragon_level_up;
    
    public InitData game_init_data;

    public Dictionary<int, Task> game_task;
    
    public List<CastleLevel> game_castle_lv;
    
    public List<DragonCombo> game_dragon_combo;
    public List<DragonCombo> game_dragon_ally_combo;
    
    public Dictionary<int, Title> game_title;
    
    public RallyWarTime game_rally_war;
    public Dictionary<int, EquipOpen> game_equip_open;
    
    /// <summary>
    /// The research tree table is a flat int list, like game_basic, game_scout and game_control.
    /// </summary>
    public List<int> game_research_tree;
    
    public Dictionary<int, MoreInterface> game_more_interface;
    public List<int> game_scout;
    public List<int> game_control;
    public ThroneTax game_throne_tax;
    public Dictionary<int, BasicRange> game_basic_range;
    public Dictionary<int, FuncOpen> game_func_open;
    public Dictionary<int, Guardian> game_guardian;

    public Dictionary<int, Event> game_event;
    
    /// <summary>
    /// Holds the names of tables that have parsed successfully. Only InitBaseData adds to it, and
    /// only Init empties it.
    /// </summary>
    public HashSet<string> m_has_init_set = new HashSet<string>();

    /// <summary>
    /// Resets the container for a fresh load. Only reference-type tables are nulled here. Struct
    /// tables such as game_dragon, game_knight, game_vip, game_init_data, game_rally_war,
    /// game_throne_tax and game_al_gift_new keep their values until they are parsed again.
    /// </summary>
    public void Init()
    {
        // Clearing the set first lets InitBaseData parse every table again. Without it, cached
        // names would short-circuit the reload while the fields below are null.
        m_has_init_set.Clear();
        
        game_basic = null;
    
        game_basic_buff = null;
        game_decoration_config = null;
        game_decoration_series = null;
    
        game_dragon_exp = null;
        game_lord_exp = null;
        game_knight_exp = null;
    
        game_knight_pos = null;

        game_building = null;
        game_research = null;
    
        game_troop = null;
        game_fort = null;

        game_heal_fort = null;
        game_heal_troop = null;
    
        game_dragon_skill = null;
        game_dragon_skill_monster = null;
        game_lord_skill = null;
        
        game_dragon_show_skill = null;
        game_dragon_show_skill_monster = null;
        game_lord_show_skill = null;
        
        game_buff_func_info = null;
        game_buff_type = null;

        game_gems_factory = null;
    
        game_item = null;
    
        game_chest = null;

        game_quest = null;
        game_lord_level_up = null;
        game_dragon_level_up = null;
    
        game_task = null;
    
        game_castle_lv = null;
        game_dragon_combo = null;
        game_dragon_ally_combo = null;
    
        game_title = null;
        game_equip_open = null;
        game_research_tree = null;
    
        game_more_interface = null;
        game_scout = null;
        game_control = null;
        game_basic_range = null;
        game_func_open = null;
        game_guardian = null;
        game_event = null;
        
        game_al_gift_pack = null;
    }

    /// <summary>
    /// Serialises all tables into one JSON object keyed by table name, each value produced by
    /// BaseDataUtil.ToJson. It does not consult m_has_init_set, so tables not yet loaded are passed
    /// through as null or default values.
    /// </summary>
    public string ToJson()
    {
        var json = new JSONObject(JSONObject.Type.OBJECT);
        json.AddField("game_basic", BaseDataUtil.ToJson(game_basic));
        json.AddField("game_basic_buff", BaseDataUtil.ToJson(game_basic_buff));
        json.AddField("game_decoration_config", BaseDataUtil.ToJson(game_decoration_config));
        json.AddField("game_decoration_series", BaseDataUtil.ToJson(game_decoration_series));
        json.AddField("game_dragon", BaseDataUtil.ToJson(game_dragon));
        json.AddField("game_dragon_exp", BaseDataUtil.ToJson(game_dragon_exp));
        json.AddField("game_lord_exp", BaseDataUtil.ToJson(game_lord_exp));
        json.AddField("game_knight_exp", BaseDataUtil.ToJson(game_knight_exp));
        json.AddField("game_knight", BaseDataUtil.ToJson(game_knight));
        json.AddField("game_knight_pos", BaseDataUtil.ToJson(game_knight_pos));
        json.AddField("game_al_gift_new", BaseDataUtil.ToJson(game_al_gift_new));
        json.AddField("game_al_gift_pack", BaseDataUtil.ToJson(game_al_gift_pack));
        json.AddField("game_building", BaseDataUtil.ToJson(game_building));
        json.AddField("game_research", BaseDataUtil.ToJson(game_research));
        json.AddField("game_vip", BaseDataUtil.ToJson(game_vip));
        json.AddField("game_troop", BaseDataUtil.ToJson(game_troop));
        json.AddField("game_fort", BaseDataUtil.ToJson(game_fort));
        json.AddField("game_heal_fort", BaseDataUtil.ToJson(game_heal_fort));
        json.AddField("game_heal_troop", BaseDataUtil.ToJson(game_heal_troop));
        json.AddField("game_dragon_skill", BaseDataUtil.ToJson(game_dragon_skill));
        json.AddField("game_monster_skill", BaseDataUtil.ToJson(game_dragon_skill_monster));
        json.AddField("game_lord_skill", BaseDataUtil.ToJson(game_lord_skill));
        json.AddField("game_dragon_show_skill", BaseDataUtil.ToJson(game_dragon_show_skill));
        json.AddField("game_dragon_show_skill_monster", BaseDataUtil.ToJson(game_dragon_show_skill_monster));
        json.AddField("game_lord_show_skill", BaseDataUtil.ToJson(game_lord_show_skill));
        json.AddField("game_buff_func_info", BaseDataUtil.ToJson(game_buff_func_info));
        json.AddField("game_buff_type", BaseDataUtil.ToJson(game_buff_type));
        json.AddField("game_gems_factory", BaseDataUtil.ToJson(game_gems_factory));
        json.AddField("game_item", BaseDataUtil.ToJson(game_item));
        json.AddField("game_chest", BaseDataUtil.ToJson(game_chest));
        json.AddField("game_quest", BaseDataUtil.ToJson(game_quest));
        json.AddField("game_lord_level_up", BaseDataUtil.ToJson(game_lord_level_up));
        json.AddField("game_init_data", BaseDataUtil.ToJson(game_init_data));
        json.AddField("game_task", BaseDataUtil.ToJson(game_task));
        json.AddField("game_castle_lv", BaseDataUtil.ToJson(game_castle_lv));
        json.AddField("game_dragon_combo", BaseDataUtil.ToJson(game_dragon_combo));
        json.AddField("game_dragon_ally_combo", BaseDataUtil.ToJson(game_dragon_ally_combo));
        json.AddField("game_title", BaseDataUtil.ToJson(game_title));
        json.AddField("game_rally_war", BaseDataUtil.ToJson(game_rally_war));
        json.AddField("game_equip_open", BaseDataUtil.ToJson(game_equip_open));
        json.AddField("game_research_tree", BaseDataUtil.ToJson(game_research_tree));
        json.AddField("game_more_interface", BaseDataUtil.ToJson(game_more_interface));
        json.AddField("game_scout", BaseDataUtil.ToJson(game_scout));
        json.AddField("game_control", BaseDataUtil.ToJson(game_control));
        json.AddField("game_throne_tax", BaseDataUtil.ToJson(game_throne_tax));
        json.AddField("game_basic_range", BaseDataUtil.ToJson(game_basic_range));
        json.AddField("game_func_open", BaseDataUtil.ToJson(game_func_open));
        json.AddField("game_guardian", BaseDataUtil.ToJson(game_guardian));
        json.AddField("game_event", BaseDataUtil.ToJson(game_event));
        return json.ToString();
    }

    #region init data
    /// <summary>
    /// Parses one table by name into its field and reports success. Calls for different names are
    /// independent, and a repeat call for a name that already succeeded returns true without
    /// reading DataManager.
    /// </summary>
    public bool InitBaseData(string table_name)
    {
        // A name already recorded returns true at once. The field is left as it is even if
        // DataManager now holds different data for that name.
        if (m_has_init_set.Contains(table_name))
        {
            return true;
        }
        var table = DataManager.GetTable(table_name);
        // The sub-table is looked up by the same name with Const.SUB_PREFIX in front. Its presence
        // is optional.
        var sub_table = DataManager.GetTable(Const.SUB_PREFIX + table_name);
        // A missing main table or missing data returns false without recording the name, so a
        // later call can try again.
        if (table == null || table.m_data == null)
            return false;
        var json = table.m_data;
        // The sub-table's data is merged into json only when it exists and JSONObject.IsValid
        // accepts it. The merge happens before the switch, so the parsed field reflects both
        // sources.
        if (sub_table != null && JSONObject.IsValid(sub_table.m_data))
        {
            json.AddTotalField(sub_table.m_data);
        }
        // result starts false and the default branch leaves it so. An unknown name therefore
        // returns false and is never recorded.
        bool result = false;
        // Each case label equals the field name, except "game_vip_new", which fills game_vip.
        // Adding a table needs a field, a case here, and an entry in Init and ToJson if those
        // should cover it.
        switch (table_name)
        {
            case "game_basic":
                result = BaseDataUtil.TryParse(json, out game_basic);
                break;
            case "game_basic_buff":
                result = BaseDataUtil.TryParse(json, out game_basic_buff);
                break;
            case "game_decoration_config":
                result = BaseDataUtil.TryParse(json, out game_decoration_config);
                break;
            case "game_decoration_series":
                result = BaseDataUtil.TryParse(json, out game_decoration_series);
                break;
            case "game_dragon":
                result = BaseDataUtil.TryParse(json, out game_dragon);
                break;
            case "game_dragon_exp":
                result = BaseDataUtil.TryParse(json, out game_dragon_exp);
                break;
            case "game_lord_exp":
                result = BaseDataUtil.TryParse(json, out game_lord_exp);
                break;
            case "game_knight_exp":
                result = BaseDataUtil.TryParse(json, out game_knight_exp);
                break;
            case "game_knight":
                result = BaseDataUtil.TryParse(json, out game_knight);
                break;
            case "game_knight_pos":
                result = BaseDataUtil.TryParse(json, out game_knight_pos);
                break;
            case "game_al_gift_new":
                result = BaseDataUtil.TryParse(json, out game_al_gift_new);
                break;
            case "game_al_gift_pack":
                result = BaseDataUtil.TryParse(json, out game_al_gift_pack);
                break;
            case "game_building":
                result = BaseDataUtil.TryParse(json, out game_building);
                break;
            case "game_research":
                result = BaseDataUtil.TryParse(json, out game_research);
                break;
            case "game_troop":
                result = BaseDataUtil.TryParse(json, out game_troop);
                break;
            case "game_fort":
                result = BaseDataUtil.TryParse(json, out game_fort);
                break;
            case "game_heal_fort":
                result = BaseDataUtil.TryParse(json, out game_heal_fort);
                break;
            case "game_heal_troop":
                result = BaseDataUtil.TryParse(json, out game_heal_troop);
                break;
            case "game_dragon_skill":
                result = BaseDataUtil.TryParse(json, out game_dragon_skill);
                break;
            case "game_dragon_skill_monster":
                result = BaseDataUtil.TryParse(json, out game_dragon_skill_monster);
                break;
            case "game_dragon_show_skill":
                result = BaseDataUtil.TryParse(json, out game_dragon_show_skill);
                break;
            case "game_dragon_show_skill_monster":
                result = BaseDataUtil.TryParse(json, out game_dragon_show_skill_monster);
                break;
            case "game_lord_skill":
                result = BaseDataUtil.TryParse(json, out game_lord_skill);
                break;
            case "game_lord_show_skill":
                result = BaseDataUtil.TryParse(json, out game_lord_show_skill);
                break;
            case "game_buff_func_info":
                result = BaseDataUtil.TryParse(json, out game_buff_func_info);
                break;
            case "game_buff_type":
                result = BaseDataUtil.TryParse(json, out game_buff_type);
                break;
            case "game_gems_factory":
                result = BaseDataUtil.TryParse(json, out game_gems_factory);
                break;
            case "game_item":
                result = BaseDataUtil.TryParse(json, out game_item);
                break;
            case "game_chest":
                result = BaseDataUtil.TryParse(json, out game_chest);
                break;
            case "game_quest":
                result = BaseDataUtil.TryParse(json, out game_quest);
                break;
            case "game_lord_level_up":
                result = BaseDataUtil.TryParse(json, out game_lord_level_up);
                break;
            case "game_dragon_level_up":
                result = BaseDataUtil.TryParse(json, out game_dragon_level_up);
                break;
            case "game_task":
                result = BaseDataUtil.TryParse(json, out game_task);
                break;
            case "game_castle_lv":
                result = BaseDataUtil.TryParse(json, out game_castle_lv);
                break;
            case "game_dragon_combo":
                result = BaseDataUtil.TryParse(json, out game_dragon_combo);
                break;
            case "game_dragon_ally_combo":
                result = BaseDataUtil.TryParse(json, out game_dragon_ally_combo);
                break;
            case "game_title":
                result = BaseDataUtil.TryParse(json, out game_title);
                break;
            case "game_equip_open":
                result = BaseDataUtil.TryParse(json, out game_equip_open);
                break;
            case "game_research_tree":
                result = BaseDataUtil.TryParse(json, out game_research_tree);
                break;
            case "game_more_interface":
                result = BaseDataUtil.TryParse(json, out game_more_interface);
                break;
            case "game_scout":
                result = BaseDataUtil.TryParse(json, out game_scout);
                break;
            case "game_control":
                result = BaseDataUtil.TryParse(json, out game_control);
                break;
            case "game_throne_tax":
                result = BaseDataUtil.TryParse(json, out game_throne_tax);
                break;
            case "game_basic_range":
                result = BaseDataUtil.TryParse(json, out game_basic_range);
                break;
            case "game_func_open":
                result = BaseDataUtil.TryParse(json, out game_func_open);
                break;
            case "game_guardian":
                result = BaseDataUtil.TryParse(json, out game_guardian);
                break;
            case "game_event":
                result = BaseDataUtil.TryParse(json, out game_event);
                break;
            // The data name for the vip table is "game_vip_new", while the field and the ToJson
            // key are game_vip.
            case "game_vip_new":
                result = BaseDataUtil.TryParse(json, out game_vip);
                break;
            case "game_init_data":
                result = BaseDataUtil.TryParse(json, out game_init_data);
                break;
            case "game_rally_war":
                result = BaseDataUtil.TryParse(json, out game_rally_war);
                break;
            default:
                break;
        }
        // Recording happens only on success. On failure the field may hold partly parsed data, the
        // name stays out of the set, and the next call parses the table again.
        if (result)
        {
            // DataManager.SetTable is called with null arguments for this name before the name is
            // recorded. After Init clears the set, a reload goes back to DataManager.GetTable and
            // sees whatever this call left.
            DataManager.SetTable(table_name, null, null, null);
            m_has_init_set.Add(table_name);
        }
        return result;
    }
    #endregion
    
    /// <summary>
    /// A building row with three required parts. They are parsed in the order a, b, r, which
    /// differs from the field declaration order; the first failure stops the rest.
    /// </summary>
    public struct Building:BaseData
    {
        public Attribute a;
        public Requirements r;
        public Bonus b;
        public bool TryParse(JSONObject json)
        {
            if (json == null || !json.IsTable())
                return false;
            if (!BaseDataUtil.TryParse(json["a"], out a))
                return false;
            if (!BaseDataUtil.TryParse(json["b"], out b))
                return false;
            if (!BaseDataUtil.TryParse(json["r"], out r))
                return false;
            return true;
        }

        public override string ToString()
        {

            var json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("a", BaseDataUtil.ToJson(a));
            json.AddField("b", BaseDataUtil.ToJson(b));
            json.AddField("r", BaseDataUtil.ToJson(r));
            return json.ToString();
        }

        /// <summary>
        /// Ints a0–a12, a string list a13, ints a14 and a15, and int lists a16 and a17. Only the
        /// three lists can make TryParse fail once the input is a table.
        /// </summary>
        public struct Attribute:BaseData
        {
            public int a0;
            public int a1;
            public int a2;
            public int a3;
            public int a4;
            public int a5;
            public int a6;
            public int a7;
            public int a8;
            public int a9;
            public int a10;
            public int a11;
            public int a12;
            public List<string> a13;
            public int a14;
            public int a15;
            public List<int> a16;
            public List<int> a17;
            public bool TryParse(JSONObject json)
            {
                if (json == null || !json.IsTable())
                    return false;
                a0 = json["a0"].AsInt();
                a1 = json["a1"].AsInt();
                a2 = json["a2"].AsInt();
                a3 = json["a3"].AsInt();
                a4 = json["a4"].AsInt();
                a5 = json["a5"].AsInt();
                a6 = json["a6"].AsInt();
                a7 = json["a7"].AsInt();
                a8 = json["a8"].AsInt();
                a9 = json["a9"].AsInt();
                a10 = json["a10"].AsInt();
                a11 = json["a11"].AsInt();
                a12 = json["a12"].AsInt();
                // a13 is parsed as a list of strings, the only string data in this attribute
                // block.
                if (!BaseDataUtil.TryParse(json["a13"], out a13))
                    return false;
                a14 = json["a14"].AsInt();
                a15 = json["a15"].AsInt();
                if (!BaseDataUtil.TryParse(json["a16"], out a16))
                    return false;
                if (!BaseDataUtil.TryParse(json["a17"], out a17))
                    return false;
                return true;
            }

            public override string ToString()
            {
                var json = new JSONObject(JSONObject.Type.OBJECT);
                json.AddField("a0", a0);
                json.AddField("a1", a1);
                json.AddField("a2", a2);
                json.AddField("a3", a3);
                json.AddField("a4", a4);
                json.AddField("a5", a5);
                json.AddField("a6", a6);
                json.AddField("a7", a7);
                json.AddField("a8", a8);
                json.AddField("a9", a9);
                json.AddField("a10", a10);
                json.AddField("a11", a11);
                json.AddField("a12", a12);
                json.AddField("a13", BaseDataUtil.ToJson(a13));
                json.AddField("a14", a14);
                json.AddField("a15", a15);
                json.AddField("a16", BaseDataUtil.ToJson(a16));
                json.AddField("a17", BaseDataUtil.ToJson(a17));
                return json.ToString();
            }
        }
        /// <summary>
        /// Bonus lists for a building: b0, b3 and b4 hold BuffDict entries, b1 and b2 hold
        /// RewardList entries, and b5 holds HelpBonus entries. All are required except b3.
        /// </summary>
        public struct Bonus:BaseData
        {
            public List<BuffDict> b0;
            public List<RewardList> b1;
            public List<RewardList> b2;
            public List<BuffDict> b3;
            public List<BuffDict> b4;
            public List<HelpBonus> b5;
            public bool TryParse(JSONObject json)
            {
                if (json == null || !json.IsTable())
                    return false;
                if (!BaseDataUtil.TryParse(json["b0"], out b0))
                    return false;
                if (!BaseDataUtil.TryParse(json["b1"], out b1))
                    return false;
                if (!BaseDataUtil.TryParse(json["b2"], out b2))
                    return false;
                // b3 is read only when present. Otherwise it keeps its prior value, null on a
                // default struct. ToString writes b3 regardless.
                if (json.HasField("b3"))
                {
                    if(!BaseDataUtil.TryParse(json["b3"], out b3))
                        return false;
                }

                if (!BaseDataUtil.TryParse(json["b4"], out b4))
                    return false;
                if (!BaseDataUtil.TryParse(json["b5"], out b5))
                    return false;
                return true;
            }

            public override string ToString()
            {
                var json = new JSONObject(JSONObject.Type.OBJECT);
                json.AddField("b0", BaseDataUtil.ToJson(b0));
                json.AddField("b1", BaseDataUtil.ToJson(b1));
                json.AddField("b2", BaseDataUtil.ToJson(b2));
                json.AddField("b3", BaseDataUtil.ToJson(b3));
                json.AddField("b4", BaseDataUtil.ToJson(b4));
                json.AddField("b5", BaseDataUtil.ToJson(b5));
                return json.ToString();
            }
        }

        /// <summary>
        /// A positional pair [a0, int list]. Index 0 is read as int and index 1 must parse as a
        /// list.
        /// </summary>
        public struct HelpBonus:BaseData
        {
            public int a0;
            public List<int> a1;
            public bool TryParse(JSONObject json)
            {
                if (json == null || !json.IsArray())
                    return false;
                a0 = json[0].AsInt();
                if (!BaseDataUtil.TryParse(json[1], out a1))
                    return false;
                return true;
            }

            public override string ToString()
            {
                var json = new JSONObject(JSONObject.Type.ARRAY);
                json.AddField(a0);
                json.AddField(BaseDataUtil.ToJson(a1));
                return json.ToString();
            }
        }
    }
    
    
    
    /// <summary>
    /// A research row with attribute, requirement and bonus parts. As in Building, they are parsed
    /// in the order a, b, r and all are required.
    /// </summary>
    public struct Research:BaseData
    {
        public const int RESEARCH_IN_USE = 1;  // a.a3 : 研究项使用中

        public Attribute a;
        public Requirements r;
        public Bonus b;
        public bool TryParse(JSONObject json)
        {
            if (json == null || !json.IsTable())
                return false;
            if (!BaseDataUtil.TryParse(json["a"], out a))
                return false;
            if (!BaseDataUtil.TryParse(json["b"], out b))
                return false;
            
            if (!BaseDataUtil.TryParse(json["r"], out r))
                return false;
            return true;
        }

        public override string ToString()
        {

            var json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("a", BaseDataUtil.ToJson(a));
            json.AddField("b", BaseDataUtil.ToJson(b));
            json.AddField("r", BaseDataUtil.ToJson(r));
            return json.ToString();
        }

        /// <summary>
        /// Seven ints under a0–a6. Once the input is a table, TryParse always returns true.
        /// </summary>
        public struct Attribute:BaseData
        {
            public int a0;
            public int a1;
            public int a2;
            public int a3;
            public int a4;
            public int a5;
            public int a6;
            public bool TryParse(JSONObject json)
            {
                if (json == null || !json.IsTable())
                    return false;
                a0 = json["a0"].AsInt();
                a1 = json["a1"].AsInt();
                a2 = json["a2"].AsInt();
                a3 = json["a3"].AsInt();
                a4 = json["a4"].AsInt();
                a5 = json["a5"].AsInt();
                a6 = json["a6"].AsInt();

                return true;
            }

            public override string ToString()
            {
                var json = new JSONObject(JSONObject.Type.OBJECT);
                json.AddField("a0", a0);
                json.AddField("a1", a1);
                json.AddField("a2", a2);
                json.AddField("a3", a3);
                json.AddField("a4", a4);
                json.AddField("a5", a5);
                json.AddField("a6", a6);
                return json.ToString();
            }
        }
        /// <summary>
        /// b0 (BuffDict list) and b1 (RewardList list) are both required. Research has no optional
        /// bonus keys, unlike Building.Bonus.
        /// </summary>
        public struct Bonus:BaseData
        {
            public List<BuffDict> b0;
            public List<RewardList> b1;
            public bool TryParse(JSONObject json)
            {
                if (json == null || !json.IsTable())
                    return false;
                if (!BaseDataUtil.TryParse(json["b0"], out b0))
                    return false;
                
                if (!BaseDataUtil.TryParse(json["b1"], out b1))
                    return false;
                
                return true;
            }

            public override string ToString()
            {
                var json = new JSONObject(JSONObject.Type.OBJECT);
                json.AddField("b0", BaseDataUtil.ToJson(b0));
                json.AddField("b1", BaseDataUtil.ToJson(b1));
                return json.ToString();
            }
        }
    }
    
    /// <summary>
    /// Vip config as a list of VipDetail rows. TryParse only rejects null and leaves the shape
    /// check on json to BaseDataUtil, unlike the other wrappers here, which test IsArray or IsTable
    /// first.
    /// </summary>
    public struct Vip:BaseData
    {
        public List<VipDetail> brief;
        public bool TryParse(JSONObject json)
        {
            if (json == null)
                return false;
            if (!BaseDataUtil.TryParse(json, out brief))
                return false;
            return true;
        }

        public override string ToString()
        {
            return BaseDataUtil.ToJson(brief).ToString();
        }

        /// <summary>
        /// Each vip row is a table with an int list "a" and a BuffDict list "b". Both are required.
        /// </summary>
        public struct VipDetail : BaseData
        {
            public List<int> a;
            public List<BuffDict> b;

            public bool TryParse(JSONObject json)
            {
                if (json == null || !json.IsTable())
                    return false;
                if (!BaseDataUtil.TryParse(json["a"], out a))
                    return false;
                if (!BaseDataUtil.TryParse(json["b"], out b))
                    return false;
                return true;
            }

            public override string ToString()
            {
                var json = new JSONObject(JSONObject.Type.OBJECT);
                json.AddField("a", BaseDataUtil.ToJson(a));
                json.AddField("b", BaseDataUtil.ToJson(b));
                return json.ToString();
            }
        }
    }
    
    /// <summary>
    /// A troop row with an attribute block, requirements and base stat lists under "ab". The parse
    /// order is a, r, ab, and the first failure stops the rest.
    /// </summary>
    public struct Troop:BaseData
    {
        public Attribute a;
        public Requirements r;
        public TroopBuffOrigin ab;
        public bool TryParse(JSONObject json)
        {
            if (json == null || !json.IsTable())
                return false;
            if (!BaseDataUtil.TryParse(json["a"], out a))
                return false;
            if (!BaseDataUtil.TryParse(json["r"], out r))
                return false;
            if (!BaseDataUtil.TryParse(json["ab"], out ab))
                return false;
            return true;
        }

        public override string ToString()
        {
            var json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("a", BaseDataUtil.ToJson(a));
            json.AddField("r", BaseDataUtil.ToJson(r));
            json.AddField("ab", BaseDataUtil.ToJson(ab));
            return json.ToString();
        }

        /// <summary>
        /// Keys a0–a11 and a16–a25 are read, and a12–a15 are not. An input carrying those keys
        /// loses them when written back by ToString.
        /// </summary>
        public struct Attribute:BaseData
        {
            public int a0;
            public int a1;
            public int a2;
            public int a3;
            public int a4;
            public int a5;
            public int a6;
            public int a7;
            public int a8;
            public int a9;
            public List<int> a10;
            public List<int> a11;
            public int a16;
            /// <summary>
            /// a17 is the only float in the block. It is read with AsFloat and written back as a
            /// float.
            /// </summary>
            public float a17;
            public int a18;
            public int a19;
            public int a20;
            public int a21;
            public int a22;
            public int a23;
            public int a24;
            public int a25;

            public bool TryParse(JSONObject json)
            {
                if (json == null || !json.IsTable())
                    return false;
                a0 = json["a0"].AsInt();
                a1 = json["a1"].AsInt();
                a2 = json["a2"].AsInt();
                a3 = json["a3"].AsInt();
                a4 = json["a4"].AsInt();
                a5 = json["a5"].AsInt();
                a6 = json["a6"].AsInt();
                a7 = json["a7"].AsInt();
                a8 = json["a8"].AsInt();
                a9 = json["a9"].AsInt();
                if (!BaseDataUtil.TryParse(json["a10"], out a10))
                    return false;
                if (!BaseDataUtil.TryParse(json["a11"], out a11))
                    return false;
                a16 = json["a16"].AsInt();
                a17 = json["a17"].AsFloat();
                a18 = json["a18"].AsInt();
                a19 = json["a19"].AsInt();
                a20 = json["a20"].AsInt();
                a21 = json["a21"].AsInt();
                a22 = json["a22"].AsInt();
                a23 = json["a23"].AsInt();
                a24 = json["a24"].AsInt();
                a25 = json["a25"].AsInt();
                return true;
            }

            public override string ToString()
            {
                var json = new JSONObject(JSONObject.Type.OBJECT);
                json.AddField("a0", a0);
                json.AddField("a1", a1);
                json.AddField("a2", a2);
                json.AddField("a3", a3);
                json.AddField("a4", a4);
                json.AddField("a5", a5);
                json.AddField("a6", a6);
                json.AddField("a7", a7);
                json.AddField("a8", a8);
                json.AddField("a9", a9);
                json.AddField("a10", BaseDataUtil.ToJson(a10));
                json.AddField("a11", BaseDataUtil.ToJson(a11));
                json.AddField("a16", a16);
                json.AddField("a17", a17);
                json.AddField("a18", a18);
                json.AddField("a19", a19);
                json.AddField("a20", a20);
                json.AddField("a21", a21);
                json.AddField("a22", a22);
                json.AddField("a23", a23);
                json.AddField("a24", a24);
                json.AddField("a25", a25);
                return json.ToString();
            }
        }
    }
    
    /// <summary>
    /// A fort row with the same three-part layout as Troop. It has its own Attribute type because
    /// its key set is smaller.
    /// </summary>
    public struct Fort:BaseData
    {
        public Attribute a;
        public Requirements r;
        public TroopBuffOrigin ab;
        public bool TryParse(JSONObject json)
        {
            if (json == null || !json.IsTable())
                return false;
            if (!BaseDataUtil.TryParse(json["a"], out a))
                return false;
            if (!BaseDataUtil.TryParse(json["r"], out r))
                return false;
            if (!BaseDataUtil.TryParse(json["ab"], out ab))
                return false;
            return true;
        }

        public override string ToString()
        {
            var json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("a", BaseDataUtil.ToJson(a));
            json.AddField("r", BaseDataUtil.ToJson(r));
            json.AddField("ab", BaseDataUtil.ToJson(ab));
            return json.ToString();
        }

        /// <summary>
        /// Same as Troop.Attribute but without a22, a24 and a25. Those keys are neither read nor
        /// written for forts.
        /// </summary>
        public struct Attribute:BaseData
        {
            public int a0;
            public int a1;
            public int a2;
            public int a3;
            public int a4;
            public int a5;
            public int a6;
            public int a7;
            public int a8;
            public int a9;
            public List<int> a10;
            public List<int> a11;
            public int a16;
            public float a17;
            public int a18;
            public int a19;
            public int a20;
            public int a21;
            public int a23;

            public bool TryParse(JSONObject json)
            {
                if (json == null || !json.IsTable())
                    return false;
                a0 = json["a0"].AsInt();
                a1 = json["a1"].AsInt();
                a2 = json["a2"].AsInt();
                a3 = json["a3"].AsInt();
                a4 = json["a4"].AsInt();
                a5 = json["a5"].AsInt();
                a6 = json["a6"].AsInt();
                a7 = json["a7"].AsInt();
                a8 = json["a8"].AsInt();
                a9 = json["a9"].AsInt();
                if (!BaseDataUtil.TryParse(json["a10"], out a10))
                    return false;
                if (!BaseDataUtil.TryParse(json["a11"], out a11))
                    return false;
                a16 = json["a16"].AsInt();
                a17 = json["a17"].AsFloat();
                a18 = json["a18"].AsInt();
                a19 = json["a19"].AsInt();
                a20 = json["a20"].AsInt();
                a21 = json["a21"].AsInt();
                a23 = json["a23"].AsInt();
                return true;
            }

            public override string ToString()
            {
                var json = new JSONObject(JSONObject.Type.OBJECT);
                json.AddField("a0", a0);
                json.AddField("a1", a1);
                json.AddField("a2", a2);
                json.AddField("a3", a3);
                json.AddField("a4", a4);
                json.AddField("a5", a5);
                json.AddField("a6", a6);
                json.AddField("a7", a7);
                json.AddField("a8", a8);
                json.AddField("a9", a9);
                json.AddField("a10", BaseDataUtil.ToJson(a10));
                json.AddField("a11", BaseDataUtil.ToJson(a11));
                json.AddField("a16", a16);
                json.AddField("a17", a17);
                json.AddField("a18", a18);
                json.AddField("a19", a19);
                json.AddField("a20", a20);
                json.AddField("a21", a21);
                json.AddField("a23", a23);
                return json.ToString();
            }
        }
    }
    
    /// <summary>
    /// A skill row with attribute, requirement and bonus parts, all required, parsed in the order
    /// a, r, b.
    /// </summary>
    public struct Skill:BaseData
    {
        public Attribute a;
        public Requirements r;
        public Bonus b;

        /// <summary>
        /// These properties return copies of the struct fields. An assignment such as manipulate.a0
        /// = 1 does not compile, so changes must go through a, r or b directly.
        /// </summary>
        public Attribute manipulate { get { return a; } }
        public Requirements required { get { return r; } }
        public Bonus effect { get { return b; } }
        public bool TryParse(JSONObject json)
        {
            if (json == null || !json.IsTable())
                return false;
            if (!BaseDataUtil.TryParse(json["a"], out a))
                return false;
            if (!BaseDataUtil.TryParse(json["r"], out r))
                return false;
            if (!BaseDataUtil.TryParse(json["b"], out b))
                return false;
            return true;
        }

        public override string ToString()
        {
            var json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("a", BaseDataUtil.ToJson(a));
            json.AddField("r", BaseDataUtil.ToJson(r));
            json.AddField("b", BaseDataUtil.ToJson(b));
            return json.ToString();
        }

        /// <summary>
        /// Two ints. max_point reads a1, so a1 and max_point always agree.
        /// </summary>
        public struct Attribute:BaseData
        {
            public int a0;
            public int a1;
            public int max_point { get { return a1; } }
            public bool TryParse(JSONObject json)
            {
                if (json == null || !json.IsTable())
                    return false;
                a0 = json["a0"].AsInt();
                a1 = json["a1"].AsInt();
                return true;
            }

            public override string ToString()
            {
                var json = new JSONObject(JSONObject.Type.OBJECT);
                json.AddField("a0", a0);
                json.AddField("a1", a1);
                return json.ToString();
            }
        }
        /// <summary>
        /// One required BuffDict list. buff is a read-only alias of b0.
        /// </summary>
        public struct Bonus:BaseData
        {
            public List<BuffDict> b0;
            public List<BuffDict> buff { get { return b0; } }
            public bool TryParse(JSONObject json)
            {
                if (json == null || !json.IsTable())
                    return false;
                if (!BaseDataUtil.TryParse(json["b0"], out b0))
                    return false;
                return true;
            }

            public override string ToString()
            {
                var json = new JSONObject(JSONObject.Type.OBJECT);
                json.AddField("b0", BaseDataUtil.ToJson(b0));
                return json.ToString();
            }
        }
    }
    
    /// <summary>
    /// A table with a single int "a". id reads the same value.
    /// </summary>
    public struct ShowSkill:BaseData
    {
        public int a;
        public int id { get { return a; } }
        public bool TryParse(JSONObject json)
        {
            if (json == null || !json.IsTable())
                return false;
            a = json["a"].AsInt();
            return true;
        }

        public override string ToString()
        {
            var json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("a", a);
            return json.ToString();
        }
    }
    
    /// <summary>
    /// An int list a0 followed by ints a1–a11. Only a0's parse can make TryParse fail once the
    /// input is a table.
    /// </summary>
    public struct BuffFuncInfo:BaseData
    {
        public List<int> a0;
        public int a1;
        public int a2;
        public int a3;
        public int a4;
        public int a5;
        public int a6;
        public int a7;
        public int a8;
        public int a9;
        public int a10;
        public int a11;

        public bool TryParse(JSONObject json)
        {
            if (json == null || !json.IsTable())
                return false;
            if (!BaseDataUtil.TryParse(json["a0"], out a0))
                return false;
            a1 = json["a1"].AsInt();
            a2 = json["a2"].AsInt();
            a3 = json["a3"].AsInt();
            a4 = json["a4"].AsInt();
            a5 = json["a5"].AsInt();
            a6 = json["a6"].AsInt();
            a7 = json["a7"].AsInt();
            a8 = json["a8"].AsInt();
            a9 = json["a9"].AsInt();
            a10 = json["a10"].AsInt();
            a11 = json["a11"].AsInt();
            return true;
        }

        public override string ToString()
        {
            var json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("a0", BaseDataUtil.ToJson(a0));
            json.AddField("a1", a1);
            json.AddField("a2", a2);
            json.AddField("a3", a3);
            json.AddField("a4", a4);
            json.AddField("a5", a5);
            json.AddField("a6", a6);
            json.AddField("a7", a7);
            json.AddField("a8", a8);
            json.AddField("a9", a9);
            json.AddField("a10", a10);
            json.AddField("a11", a11);
            return json.ToString();
        }
    }
    
    /// <summary>
    /// A positional pair [id, order] read from indexes 0 and 1. Any further entries are ignored,
    /// and ToString writes back only these two.
    /// </summary>
    public struct BuffType:BaseData
    {
        public int id;
        public int order;
        public bool TryParse(JSONObject json)
        {
            if (json == null || !json.IsArray())
                return false;
            id = json[0].AsInt();
            order = json[1].AsInt();
            return true;
        }

        public override string ToString()
        {
            var json = new JSONObject(JSONObject.Type.ARRAY);
            json.AddField(id);
            json.AddField(order);
            return json.ToString();
        }
    }
    
    /// <summary>
    /// A positional row of four ints read from indexes 0–3 into t, r, g1 and g2. Once the input is
    /// an array, TryParse always returns true.
    /// </summary>
    public struct GemMineBrief:BaseData
    {
        public int t;
        public int r;
        public int g1;
        public int g2;
        
        public bool TryParse(JSONObject json)
        {
            if (json == null || !json.IsArray())
                return false;
            
            t = json[0].AsInt();
            r = json[1].AsInt();
            g1 = json[2].AsInt();
            g2 = json[3].AsInt();
            return true;
        }
        
        public override string ToString()
        {
            var json = new JSONObject(JSONObject.Type.ARRAY);
            json.AddField(t);
            json.AddField(r);
            json.AddField(g1);
            json.AddField(g2);
            return json.ToString();
        }
    }
    
    /// <summary>
    /// One gem mine entry is an array of GemMineBrief rows, each itself an array, so the data is
    /// nested two levels deep.
    /// </summary>
    public struct GemMine : BaseData
    {
        public List<GemMineBrief> list;
        
        public bool TryParse(JSONObject json)
        {
            if (json == null || !json.IsArray())
                return false;
            return BaseDataUtil.TryParse(json, out list);
        }

        public override string ToString()
        {
            return BaseDataUtil.ToJson(list).ToString();
        }
    }
    
    /// <summary>
    /// An item row using keys a0–a22. There is no a16 or a21, and a22 is optional.
    /// </summary>
    public struct Item:BaseData
    {
        public int a0;
        public int a1;
        public int a2;
        public int a3;
        public int a4;
        public int a5;
        public int a6;
        public int a7;
        public int a8;
        public int a9;
        public int a10;
        public int a11;
        public int a12;
        /// <summary>
        /// a13 is a single Buff, so its value must be a JSON array. A table or scalar there makes
        /// Buff.TryParse, and so the whole Item, fail.
        /// </summary>
        public Buff a13;
        public List<Reward> a14;
        public int a15;
        public List<Reward> a17;
        public List<Rely> a18;
        public int a19;
        public int a20;
        public int a22;

        public bool TryParse(JSONObject json)
        {
            if (json == null || !json.IsTable())
                return false;
            a0 = json["a0"].AsInt();
            a1 = json["a1"].AsInt();
            a2 = json["a2"].AsInt();
            a3 = json["a3"].AsInt();
            a4 = json["a4"].AsInt();
            a5 = json["a5"].AsInt();
            a6 = json["a6"].AsInt();
            a7 = json["a7"].AsInt();
            a8 = json["a8"].AsInt();
            a9 = json["a9"].AsInt();
            a10 = json["a10"].AsInt();
            a11 = json["a11"].AsInt();
            a12 = json["a12"].AsInt();

            if (!BaseDataUtil.TryParse(json["a13"], out a13))
                return false;
            if (!BaseDataUtil.TryParse(json["a14"], out a14))
                return false;
            a15 = json["a15"].AsInt();
            if (!BaseDataUtil.TryParse(json["a17"], out a17))
                return false;
            if (!BaseDataUtil.TryParse(json["a18"], out a18))
                return false;
            a19 = json["a19"].AsInt();
            a20 = json["a20"].AsInt();
            
            // a22 is read only when the key exists. Otherwise it keeps its prior value, which is 0
            // on a default struct.
            if (json.HasField("a22"))
            {
                a22 = json["a22"].AsInt();
            }
            
            return true;
        }

        public override string ToString()
        {
            var json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("a0", a0);
            json.AddField("a1", a1);
            json.AddField("a2", a2);
            json.AddField("a3", a3);
            json.AddField("a4", a4);
            json.AddField("a5", a5);
            json.AddField("a6", a6);
            json.AddField("a7", a7);
            json.AddField("a8", a8);
            json.AddField("a9", a9);
            json.AddField("a10", a10);
            json.AddField("a11", a11);
            json.AddField("a12", a12);
            json.AddField("a13", BaseDataUtil.ToJson(a13));
            json.AddField("a14", BaseDataUtil.ToJson(a14));
            json.AddField("a15", a15);
            json.AddField("a17", BaseDataUtil.ToJson(a17));
            json.AddField("a18", BaseDataUtil.ToJson(a18));
            json.AddField("a19", a19);
            json.AddField("a20", a20);
            return json.ToString();
        }
        
        /// <summary>
        /// Holds one int array per entry in a18, written back by converting list directly with
        /// BaseDataUtil.ToJson.
        /// </summary>
        public struct Rely:BaseData
        {
            public List<int> list;

            public bool TryParse(JSONObject json)
            {
                if (json == null || !json.IsArray())
                    return false;
                return BaseDataUtil.TryParse(json, out list);
            }
            
            public override string ToString()
            {
                var json = BaseDataUtil.ToJson(list);
                return json.ToString();
            }
        }
    }
    
    /// <summary>
    /// An int a0, a Reward list a1, an int a2 and an int list a3. Both lists are required.
    /// </summary>
    public struct Chest:BaseData
    {
        public int a0;
        public List<Reward> a1;
        public int a2;
        public List<int> a3;
        public bool TryParse(JSONObject json)
        {
            if (json == null || !json.IsTable())
                return false;
            a0 = json["a0"].AsInt();
            if (!BaseDataUtil.TryParse(json["a1"], out a1))
                return false;
            a2 = json["a2"].AsInt();
            if (!BaseDataUtil.TryParse(json["a3"], out a3))
                return false;
            return true;
        }

        public override string ToString()
        {
            var json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("a0", a0);
            json.AddField("a1", BaseDataUtil.ToJson(a1));
            json.AddField("a2", a2);
            json.AddField("a3", BaseDataUtil.ToJson(a3));
            return json.ToString();
        }
    }
    
    
    /// <summary>
    /// A quest row made of attribute, target condition and reward blocks. grouping, target and
    /// reward are read-only aliases that return copies of a, o and r.
    /// </summary>
    public struct Quest:BaseData
    {
        public Attribute a;
        public Condition o;
        public GetReward r;

        public Attribute grouping { get { return a; } }
        public Condition target { get { return o; } }
        public GetReward reward { get { return r; } }
        public bool TryParse(JSONObject json)
        {
            if (json == null || !json.IsTable())
                return false;
            if (!BaseDataUtil.TryParse(json["a"], out a))
                return false;
            if (!BaseDataUtil.TryParse(json["o"], out o))
                return false;
            if (!BaseDataUtil.TryParse(json["r"], out r))
                return false;
            return true;
        }

        public override string ToString()
        {
            var json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("a", BaseDataUtil.ToJson(a));
            json.AddField("o", BaseDataUtil.ToJson(o));
            json.AddField("r", BaseDataUtil.ToJson(r));
            return json.ToString();
        }

        /// <summary>
        /// Four ints and two strings. prequel and recommend_order read a1 and a2.
        /// </summary>
        public struct Attribute:BaseData
        {
            public int a0;
            public int a1;
            public int a2;
            public int a3;
            public string a4;
            public string a5;
            public int prequel { get { return a1; } }           // 前置任务
            public int recommend_order { get { return a2; } }   // 推荐顺序
            public bool TryParse(JSONObject json)
            {
                if (json == null || !json.IsTable())
                    return false;
                a0 = json["a0"].AsInt();
                a1 = json["a1"].AsInt();
                a2 = json["a2"].AsInt();
                a3 = json["a3"].AsInt();
                a4 = json["a4"].AsString();
                a5 = json["a5"].AsString();
                return true;
            }

            public override string ToString()
            {
                var json = new JSONObject(JSONObject.Type.OBJECT);
                json.AddField("a0", a0);
                json.AddField("a1", a1);
                json.AddField("a2", a2);
                json.AddField("a3", a3);
                json.AddField("a4", a4);
                json.AddField("a5", a5);
                return json.ToString();
            }
        }
        /// <summary>
        /// Three ints, with condition_type, condition_id and condition_value reading a0, a1 and a2
        /// in that order.
        /// </summary>
        public struct Condition:BaseData
        {
            public int a0;
            public int a1;
            public int a2;
            public int condition_type { get { return a0; } }
            public int condition_id { get { return a1; } }
            public int condition_value { get { return a2; } }
            public bool TryParse(JSONObject json)
            {
                if (json == null || !json.IsTable())
                    return false;
                a0 = json["a0"].AsInt();
                a1 = json["a1"].AsInt();
                a2 = json["a2"].AsInt();
                return true;
            }

            public override string ToString()
            {
                var json = new JSONObject(JSONObject.Type.OBJECT);
                json.AddField("a0", a0);
                json.AddField("a1", a1);
                json.AddField("a2", a2);
                return json.ToString();
            }
        }
        /// <summary>
        /// An int a0 plus a RewardList a1. a1 must be an array of Reward arrays, since
        /// RewardList.TryParse rejects other shapes.
        /// </summary>
        public struct GetReward:BaseData
        {
            public int a0;
            public RewardList a1;
            public int get_type { get { return a0; } }
            public RewardList reward_list { get { return a1; } }

            public bool TryParse(JSONObject json)
            {
                if (json == null || !json.IsTable())
                    return false;
                a0 = json["a0"].AsInt();
                if (!BaseDataUtil.TryParse(json["a1"], out a1))
                    return false;
                return true;
            }

            public override string ToString()
            {
                var json = new JSONObject(JSONObject.Type.OBJECT);
                json.AddField("a0", a0);
                json.AddField("a1", BaseDataUtil.ToJson(a1));
                return json.ToString();
            }
        }
    }
    
    /// <summary>
    /// Initial data with one required block under "r".
    /// </summary>
    public struct InitData:BaseData
    {
        public Mass r;
        
        public bool TryParse(JSONObject json)
        {
            if (json == null || !json.IsTable())
                return false;
            if (!BaseDataUtil.TryParse(json["r"], out r))
                return false;
            return true;
        }

        public override string ToString()
        {
            var json = new JSONObject(JSONObject.Type.ARRAY);
            json.AddField("r", BaseDataUtil.ToJson(r));
            return json.ToString();
        }
        
        /// <summary>
        /// A string a1 and an int a5. Once the input is a table, TryParse always returns true.
        /// </summary>
        public struct Mass:BaseData
        {
            public string a1;
            public int a5;
            public bool TryParse(JSONObject json)
            {
                if (json == null || !json.IsTable())
                    return false;
                a1 = json["a1"].AsString();
                a5 = json["a5"].AsInt();
                return true;
            }

            public override string ToString()
            {
                var json = new JSONObject(JSONObject.Type.OBJECT);
                json.AddField("a1", a1);
                json.AddField("a5", a5);
                return json.ToString();
            }
            
        }
    }
    
    /// <summary>
    /// A task row. "a" and "o" are required, while "g" and "r" are optional and keep their prior
    /// values when absent.
    /// </summary>
    public struct Task:BaseData
    {
        public Attribute a;
        public List<Condition> o;
        public List<Guide> g;
        public GetReward r;
        public bool TryParse(JSONObject json)
        {
            if (json == null || !json.IsTable())
                return false;
            if (!BaseDataUtil.TryParse(json["a"], out a))
                return false;
            if (!BaseDataUtil.TryParse(json["o"], out o))
                return false;
            // Guides and rewards are parsed only when their keys exist. A present but malformed
            // value still fails the task.
            if (json.HasField("g"))
            {
                if (!BaseDataUtil.TryParse(json["g"], out g))
                    return false;
            }
            if (json.HasField("r"))
            {
                if (!BaseDataUtil.TryParse(json["r"], out r))
                    return false;
            }
            return true;
        }

        public override string ToString()
        {
            var json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("a", BaseDataUtil.ToJson(a));
            json.AddField("o", BaseDataUtil.ToJson(o));
            json.AddField("g", BaseDataUtil.ToJson(g));
            json.AddField("r", BaseDataUtil.ToJson(r));
            return json.ToString();
        }

        /// <summary>
        /// Ints a0, a2, a3 and a5–a12, plus int lists a1 and a4. Only the two lists can make
        /// TryParse fail.
        /// </summary>
        public struct Attribute:BaseData
        {
            public int a0;
            public List<int> a1;
            public int a2;
            public int a3;
            public List<int> a4;
            public int a5;
            public int a6;
            public int a7;
            public int a8;
            public int a9;
            public int a10;
            public int a11;
            public int a12;
            
            public bool TryParse(JSONObject json)
            {
                if (json == null || !json.IsTable())
                    return false;
                a0 = json["a0"].AsInt();
                if (!BaseDataUtil.TryParse(json["a1"], out a1))
                    return false;
                a2 = json["a2"].AsInt();
                a3 = json["a3"].AsInt();
                if (!BaseDataUtil.TryParse(json["a4"], out a4))
                    return false;
                a5 = json["a5"].AsInt();
                a6 = json["a6"].AsInt();
                a7 = json["a7"].AsInt();
                a8 = json["a8"].AsInt();
                a9 = json["a9"].AsInt();
                a10 = json["a10"].AsInt();
                a11 = json["a11"].AsInt();
                a12 = json["a12"].AsInt();
                return true;
            }

            public override string ToString()
            {
                var json = new JSONObject(JSONObject.Type.OBJECT);
                json.AddField("a0", a0);
                json.AddField("a1", BaseDataUtil.ToJson(a1));
                json.AddField("a2", a2);
                json.AddField("a3", a3);
                json.AddField("a4", BaseDataUtil.ToJson(a4));
                json.AddField("a5", a5);
                json.AddField("a6", a6);
                json.AddField("a7", a7);
                json.AddField("a8", a8);
                json.AddField("a9", a9);
                json.AddField("a10", a10);
                json.AddField("a11", a11);
                json.AddField("a12", a12);
                return json.ToString();
            }
        }
        /// <summary>
        /// Each condition is a bare int array, so "o" in the task is an array of arrays.
        /// </summary>
        public struct Condition:BaseData
        {

            public List<int> list;


            public bool TryParse(JSONObject json)
            {
                if (json == null || !json.IsArray())
                    return false;
                if (!BaseDataUtil.TryParse(json, out list))
                    return false;
                return true;
            }

            public override string ToString()
            {
                var json = BaseDataUtil.ToJson(list);
                return json.ToString();
            }
        }
        /// <summary>
        /// A positional triple [int list, int, string list] read from indexes 0, 1 and 2. Both
        /// lists are required.
        /// </summary>
        public struct Guide:BaseData
        {

            public List<int> a0;
            public int a1;
            public List<string> a2;
            public bool TryParse(JSONObject json)
            {
                if (json == null || !json.IsArray())
                    return false;
                if (!BaseDataUtil.TryParse(json[0], out a0))
                    return false;
                a1 = json[1].AsInt();
                if (!BaseDataUtil.TryParse(json[2], out a2))
                    return false;
                return true;
            }

            public override string ToString()
            {
                var json = new JSONObject(JSONObject.Type.ARRAY);
                json.AddField(BaseDataUtil.ToJson(a0));
                json.AddField(a1);
                json.AddField(BaseDataUtil.ToJson(a2));
                return json.ToString();
            }
        }
        /// <summary>
        /// Two reward groups, each an int plus a Reward list. Both lists are required whenever "r"
        /// is present in the task.
        /// </summary>
        public struct GetReward:BaseData
        {
            public int a0;
            public List<Reward> a1;
            
            public int a2;
            public List<Reward> a3;

            public bool TryParse(JSONObject json)
            {
                if (json == null || !json.IsTable())
                    return false;
                a0 = json["a0"].AsInt();
                if (!BaseDataUtil.TryParse(json["a1"], out a1))
                    return false;
                a2 = json["a2"].AsInt();
                if (!BaseDataUtil.TryParse(json["a3"], out a3))
                    return false;
                return true;
            }

            public override string ToString()
            {
                var json = new JSONObject(JSONObject.Type.OBJECT);
                json.AddField("a0", a0);
                json.AddField("a1", BaseDataUtil.ToJson(a1));
                json.AddField("a2", a2);
                json.AddField("a3", BaseDataUtil.ToJson(a3));
                return json.ToString();
            }
        }
    }
    
    /// <summary>
    /// Only the "age" key is read from a castle level row. Other keys in the row are ignored and
    /// are not written back.
    /// </summary>
    public struct CastleLevel:BaseData
    {
        public int age;
        public bool TryParse(JSONObject json)
        {
            if (json == null || !json.IsTable())
                return false;
            age = json["age"].AsInt();
            return true;
        }

        public override string ToString()
        {
            var json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("age", age);
            return json.ToString();
        }
    }
    /// <summary>
    /// One combo entry is a bare int array. The tables hold lists of these arrays.
    /// </summary>
    public struct DragonCombo:BaseData
    {
        public List<int> list;
        public bool TryParse(JSONObject json)
        {
            if (json == null || !json.IsArray())
                return false;
            if (!BaseDataUtil.TryParse(json, out list))
                return false;
            return true;
        }

        public override string ToString()
        {
            return BaseDataUtil.ToJson(list).ToString();
        }
    }
    
    /// <summary>
    /// A title row with two ints and a Buff dictionary under "buff". Only the dictionary can make
    /// TryParse fail.
    /// </summary>
    public struct Title:BaseData
    {
        public int type;
        public int time;
        public Dictionary<int, Buff> buff;
        public bool TryParse(JSONObject json)
        {
            if (json == null || !json.IsTable())
                return false;
            type = json["type"].AsInt();
            time = json["time"].AsInt();
            if (!BaseDataUtil.TryParse(json["buff"], out buff))
                return false;
            return true;
        }

        public override string ToString()
        {
            var json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("type", type);
            json.AddField("time", time);
            json.AddField("buff", BaseDataUtil.ToJson(buff));
            return json.ToString();
        }
    }
    
    /// <summary>
    /// A table whose "a0" holds a Time entry. Time must be an int array, so a table under a0 fails
    /// the parse.
    /// </summary>
    public struct RallyWarTime:BaseData
    {

        public Time a0;
        public bool TryParse(JSONObject json)
        {
            if (json == null || !json.IsTable())
                return false;
            if (!BaseDataUtil.TryParse(json["a0"], out a0))
                return false;
            return true;
        }

        public override string ToString()
        {
            var json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("a0", BaseDataUtil.ToJson(a0));
            return json.ToString();
        }

        public struct Time:BaseData
        {
            public List<int> list;
            public bool TryParse(JSONObject json)
            {
                if (json == null || !json.IsArray())
                    return false;
                if (!BaseDataUtil.TryParse(json, out list))
                    return false;
                return true;
            }

            public override string ToString()
            {
                return BaseDataUtil.ToJson(list).ToString();
            }
        }
    }
    
    /// <summary>
    /// One entry is an array of Reward arrays, parsed into list as a whole.
    /// </summary>
    public struct EquipOpen:BaseData
    {
        public List<Reward> list;
        public bool TryParse(JSONObject json)
        {
            if (json == null || !json.IsArray())
                return false;
            if (!BaseDataUtil.TryParse(json, out list))
                return false;
            return true;
        }

        public override string ToString()
        {
            return BaseDataUtil.ToJson(list).ToString();
        }
    }
    
    /// <summary>
    /// A string p and ints u, d and c. Once the input is a table, TryParse always returns true.
    /// </summary>
    public struct MoreInterface:BaseData
    {
        public string p;
        public int u;
        public int d;
        public int c;
        public bool TryParse(JSONObject json)
        {
            if (json == null || !json.IsTable())
                return false;
            p = json["p"].AsString();
            u = json["u"].AsInt();
            d = json["d"].AsInt();
            c = json["c"].AsInt();
            return true;
        }

        public override string ToString()
        {
            var json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("p", p);
            json.AddField("u", u);
            json.AddField("d", d);
            json.AddField("c", c);
            return json.ToString();
        }
    }
    
    /// <summary>
    /// One range entry is a bare int array. The game_basic_range dictionary maps int ids to these
    /// arrays.
    /// </summary>
    public struct BasicRange:BaseData
    {
        public List<int> list;
        public bool TryParse(JSONObject json)
        {
            if (json == null || !json.IsArray())
                return false;
            if (!BaseDataUtil.TryParse(json, out list))
                return false;
            return true;
        }

        public override string ToString()
        {
            return BaseDataUtil.ToJson(list).ToString();
        }
    }
    
    
    /// <summary>
    /// Both Reward lists are optional. Each fails only when its key is present but malformed, and
    /// ToString writes both keys regardless.
    /// </summary>
    public struct FuncOpen:BaseData
    {
        public List<Reward> r0;
        public List<Reward> r1;

        public bool TryParse(JSONObject json)
        {
            if (json == null || !json.IsTable())
                return false;
            if (json.HasField("r0"))
            {
                if (!BaseDataUtil.TryParse(json["r0"], out r0))
                    return false;
            }
            if (json.HasField("r1"))
            {
                if (!BaseDataUtil.TryParse(json["r1"], out r1))
                    return false;
            }
            return true;
        }

        public override string ToString()
        {
            var json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("r0", BaseDataUtil.ToJson(r0));
            json.AddField("r1", BaseDataUtil.ToJson(r1));
            return json.ToString();
        }
    }
    
    
    /// <summary>
    /// "default" is a C# keyword, so that JSON value is held in default_tax and written back under
    /// the key "default". The "a" key holds an int-to-int dictionary.
    /// </summary>
    public struct ThroneTax:BaseData
    {
        public Dictionary<int, int> a;
        public int default_tax;
        public bool TryParse(JSONObject json)
        {
            if (json == null || !json.IsTable())
                return false;
            if (!BaseDataUtil.TryParse(json["a"], out a))
                return false;
            default_tax = json["default"].AsInt();
            return true;
        }

        public override string ToString()
        {
            var json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("a", BaseDataUtil.ToJson(a));
            json.AddField("default", default_tax);
            return json.ToString();
        }
    }
    
    /// <summary>
    /// A guardian row with one required Buff dictionary under "b".
    /// </summary>
    public struct Guardian:BaseData
    {
        public Dictionary<int, Buff> b;
        public bool TryParse(JSONObject json)
        {
            if (json == null || !json.IsTable())
                return false;
            if (!BaseDataUtil.TryParse(json["b"], out b))
                return false;
            
            return true;
        }

        public override string ToString()
        {
            var json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("b", BaseDataUtil.ToJson(b));
            return json.ToString();
        }
    }

    /// <summary>
    /// An event row: an int list "idlist" and two ints. Only idlist can make TryParse fail.
    /// </summary>
    public struct Event:BaseData
    {
        public List<int> idlist;
        public int point;
        public int type;
        public bool TryParse(JSONObject json)
        {
            if (json == null || !json.IsTable())
                return false;
            if (!BaseDataUtil.TryParse(json["idlist"], out idlist))
                return false;
            point = json["point"].AsInt();
            type = json["type"].AsInt();
            return true;
        }

        public override string ToString()
        {
            var json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("idlist", BaseDataUtil.ToJson(idlist));
            json.AddField("point", point);
            json.AddField("type", type);
            return json.ToString();
        }
    }

    /// <summary>
    /// A knight position row whose "b" block holds the position bonuses.
    /// </summary>
    public struct KnightPos:BaseData
    {
        public Bonus b;
        public bool TryParse(JSONObject json)
        {
            if (json == null || !json.IsTable())
                return false;
            if (!BaseDataUtil.TryParse(json["b"], out b))
                return false;
            return true;
        }

        public override string ToString()
        {
            var json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("b", BaseDataUtil.ToJson(b));
            return json.ToString();
        }
        
        /// <summary>
        /// b0 is a list of BuffList, each itself an array of Buff arrays. The data is therefore
        /// three array levels deep below "b0".
        /// </summary>
        public struct Bonus:BaseData
        {
            public List<BuffList> b0;
            
            public bool TryParse(JSONObject json)
            {
                if (json == null || !json.IsTable())
                    return false;
                if (!BaseDataUtil.TryParse(json["b0"], out b0))
                    return false;
                
                
                return true;
            }

            public override string ToString()
            {
                var json = new JSONObject(JSONObject.Type.OBJECT);
                json.AddField("b0", BaseDataUtil.ToJson(b0));
                return json.ToString();
            }
        }
        
    }
    
    /// <summary>
    /// a0 is a list of longs, and pack maps long keys to Pack entries. Both are required.
    /// </summary>
    public struct AllianceGift:BaseData
    {
        public List<long> a0;
        public Dictionary<long, Pack> pack;

        public bool TryParse(JSONObject json)
        {
            if (json == null || !json.IsTable())
                return false;
            if (!BaseDataUtil.TryParse(json["a0"], out a0))
                return false;
            if (!BaseDataUtil.TryParse(json["pack"], out pack))
                return false;
            return true;
        }

        public override string ToString()
        {
            var json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("a0", BaseDataUtil.ToJson(a0));
            json.AddField("pack", BaseDataUtil.ToJson(pack));
            return json.ToString();
        }


        /// <summary>
        /// Has the same fields as AllianceGiftPack but is a separate type, so values move between
        /// the two only by copying fields.
        /// </summary>
        public struct Pack:BaseData
        {
            public int gift_point;
            public int icon_id;
            public List<int> source;
            public bool TryParse(JSONObject json)
            {
                if (json == null || !json.IsTable())
                    return false;
                gift_point = json["gift_point"].AsInt();
                icon_id = json["icon_id"].AsInt();
                if (!BaseDataUtil.TryParse(json["source"], out source))
                    return false;
                return true;
            }

            public override string ToString()
            {
                var json = new JSONObject(JSONObject.Type.OBJECT);
                json.AddField("gift_point", gift_point);
                json.AddField("icon_id", icon_id);
                json.AddField("source", BaseDataUtil.ToJson(source));
                return json.ToString();
            }
        }
    }
    
    /// <summary>
    /// Rows of game_al_gift_pack: gift_point, icon_id and a required int list "source". Only source
    /// can make TryParse fail.
    /// </summary>
    public struct AllianceGiftPack:BaseData
    {
        public int gift_point;
        public int icon_id;
        public List<int> source;
        public bool TryParse(JSONObject json)
        {
            if (json == null || !json.IsTable())
                return false;
            gift_point = json["gift_point"].AsInt();
            icon_id = json["icon_id"].AsInt();
            if (!BaseDataUtil.TryParse(json["source"], out source))
                return false;
            return true;
        }

        public override string ToString()
        {
            var json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("gift_point", gift_point);
            json.AddField("icon_id", icon_id);
            json.AddField("source", BaseDataUtil.ToJson(source));
            return json.ToString();
        }
    }
}

/*
 * Builds client-side views of equipment, scrolls, materials and filters from static tables,
 * localized text and the player's server JSON, and assembles request parameters for forging,
 * crystal and inventory actions. GetGameEquipment is the hub: it parses a table row once, caches
 * it in a static dictionary that Init must create, and re-checks requirements against current
 * holdings on each call. Scroll previews combine that data with default material picks, cost and
 * success chances, then get filtered and sorted for lists. Static state, namely the equipment
 * cache, the seen-scroll list and two filter lists, is shared by all callers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Every member is static, so the public constructor creates an instance that none of the methods
/// here use; all state lives in the static fields below.
/// </summary>
public class EquipmentModel
{
    public EquipmentModel()
    {

    }
    /// <summary>
    /// Reports whether the action list for action id 18 has any entry; only the count is examined.
    /// </summary>
    public static bool HasSmeltingEquip()
    {
        var detail_list = ActionModel.GetActionDetailList(18);
        return detail_list.Count > 0;
    }
    /// <summary>
    /// Same check as the overload above, but also writes the category of the equipment in the first
    /// action's parameter to equip_catagory; when the list is empty the ref argument keeps whatever
    /// value the caller passed in.
    /// </summary>
    public static bool HasSmeltingEquip(ref int equip_catagory)
    {
        var detail_list = ActionModel.GetActionDetailList(18);
        bool is_has = false;
        if (detail_list.Count > 0)
        {
            is_has = true;
            // The first entry's m_param is cast directly to ActionParamEquip, so it must hold that
            // type.
            ActionParamEquip ape = (ActionParamEquip)detail_list[0].m_param;
            var ge = GetGameEquipment(ape.m_game_id);
            equip_catagory = ge.m_category;
        }
        return is_has;
    }
    #region ui

    /// <summary>
    /// Cache of parsed table rows keyed by equipment id, filled by GetGameEquipment on first
    /// lookup; it is null until Init runs, and each Init replaces it with an empty one, dropping
    /// earlier entries.
    /// </summary>
    private static Dictionary<int, GameEquipment> m_equip_dic;
    private static Dictionary<int, string> m_compose_dic;

    private static Dictionary<int, string> m_mystery_compose_dic;

    /// <summary>
    /// Flag with a true default that is only stored and returned here; callers set and read it
    /// through need_reset_equip_pack_filter.
    /// </summary>
    private static bool m_need_reset_equip_pack_filter = true;

    public static bool need_reset_equip_pack_filter
    {
        get { return m_need_reset_equip_pack_filter; }
        set { m_need_reset_equip_pack_filter = value; }
    }

    /// <summary>
    /// Must run before GetGameEquipment, which indexes m_equip_dic without a null check. It also
    /// rebuilds the seen-scroll list from the current scroll JSON and subscribes CheckSrollStatus
    /// to the svr_scrolls data message, so that list drops ids the server no longer reports.
    /// </summary>
    public static void Init()
    {
        m_equip_dic = new Dictionary<int, GameEquipment>();
        m_compose_dic = new Dictionary<int, string>();
        m_mystery_compose_dic = new Dictionary<int, string>();
        m_own_scroll_list = new List<int>();
        ClearScrollStatus();
        MsgManager.AddListener(MsgHelper.Action("data", "svr_scrolls"), CheckSrollStatus);
    }
    /// <summary>
    /// Ids of scrolls already counted as seen. GetSrollsBagBrief marks any owned scroll missing
    /// from it as new (status 1) and may append it, ClearScrollStatus rebuilds it from server data,
    /// and CheckSrollStatus prunes ids that vanished.
    /// </summary>
    private static List<int> m_own_scroll_list = new List<int>();
    /// <summary>
    /// Only removes ids; new scrolls are not added here, so they keep showing as new until
    /// GetSrollsBagBrief(true) or ClearScrollStatus records them.
    /// </summary>
    private static void CheckSrollStatus(Hashtable hash)
    {
        JSONObject scroll_json = UserData.GetEquipScrollsJson();
        if (JSONObject.IsValid(scroll_json))
        {
            // Iterates a ToArray copy because calling Remove on the list while a foreach walks
            // that same list would throw.
            foreach (var id in m_own_scroll_list.ToArray())
            {
                if (!scroll_json.HasField(id.ToString()))
                {
                    m_own_scroll_list.Remove(id);
                }
            }
        }
    }

    /// <summary>
    /// Parses each requirement tuple with DataUtil.ParseRequire in table order and, as a side
    /// effect, stores the met flag of the HeroLv requirement in ge.m_is_dragon_lv_meeted; if
    /// several HeroLv entries exist the last one wins, and with none the field keeps its previous
    /// value.
    /// </summary>
    private static List< Requirement> ParseRequireList(GameBaseData.BuffList require_json, ref GameEquipment ge)
    {
        var re_list = new List< Requirement>();
        for (int i = 0; i < require_json.list.Count; i++)
        {
            re_list.Add(DataUtil.ParseRequire(require_json.list[i].list));
            var re = re_list[re_list.Count - 1];
            if (re.m_type == RequirementType.HeroLv)
            {
                ge.m_is_dragon_lv_meeted = re_list[re_list.Count - 1].m_meeted;
            }
        }
        return re_list;
    }
    /// <summary>
    /// Turns each buff group into its own list, keeping the grouping, and rebuilds buff_attr_dic as
    /// the distinct equip attributes across all groups in first-seen order. For example groups {A:
    /// attr 2, B: attr 5} and {C: attr 2} give two lists and buff_attr_dic [2, 5]. The filters
    /// later test this list with Contains.
    /// </summary>
    private static List<List<EquipBuffBrief>> ParseBuffList(List<GameBaseData.BuffDict> buff_list_dic, ref List<int> buff_attr_dic)
    {
        var ebb_list_list = new List<List<EquipBuffBrief>>();
        buff_attr_dic = new List<int>();
        for (int i = 0; i < buff_list_dic.Count; i++)
        {
            var ebb_list = new List<EquipBuffBrief>();
            foreach (var item in buff_list_dic[i].dict)
            {
                var ebb = ParseSvrEquipBuffBrief(item.Value);
                ebb_list.Add(ebb);
                if (!buff_attr_dic.Contains(ebb.m_buff_equip_attr))
                {
                    buff_attr_dic.Add(ebb.m_buff_equip_attr);
                }
            }
            ebb_list_list.Add(ebb_list);
        }
        return ebb_list_list;
    }

    /// <summary>
    ///根据铸造类型和位置编号获得铸造需求的类型
    /// </summary>
    private static int GetRequirementType(int cateory, bool is_mystery, int i)
    {
        // Mystery forging uses 32 for position 0 and 33 for every other position; otherwise
        // category 0 maps to 25 and any other category to 32. The -1 start value is always
        // overwritten.
        int require_res_type = -1;
        if (is_mystery)
        {
            require_res_type = i == 0 ? 32 : 33;
        }
        else if (cateory == 0)
        {
            require_res_type = 25;
        }
        else
        {
            require_res_type = 32;
        }
        return require_res_type;
    }

    /// <summary>
    /// Maps requirement reward types onto MatterType values: 25 and 50 to EQUIPMENT, 32 to
    /// SOUL_STONE, 33 to EQUIP_CODE. Any other type returns -1, which ParseEquipCost uses to skip
    /// the entry.
    /// </summary>
    private static int RewardTypeToMatterType(int reward_type)
    {
        int matter_type = -1;
        switch (reward_type)
        {
            case 25:
            case 50:
                matter_type = MatterType.EQUIPMENT;
                break;
            case 32:
                matter_type = MatterType.SOUL_STONE;
                break;
            case 33:
                matter_type = MatterType.EQUIP_CODE;
                break;
        }
        return matter_type;
    }

    /// <summary>
    /// 对于铸造装备，加上铸造slot的需求要求
    /// </summary>
    private static Requirement GetSlotRequirement( List< Requirement> re_list)
    {
        // The result keeps m_id -1, meaning no extra slot requirement, unless more than three
        // requirements have type 33.
        Requirement req;
        req = default(Requirement);
        req.m_id = -1;
        int slot_num = 0;
        foreach (var item in re_list)
        {
            if (item.m_type == 33)
            {
                slot_num++;
            }
        }
        if (slot_num > 3)
        {
            // Picks the research at SELECT_INDEX plus the count, so four entries map to
            // SELECT_INDEX + 4; anything past CRYSTAL_SLOT_5 is clamped to it and logged as an
            // error. The requirement counts as met once that research has any level.
            int slot_index = ResearchIndex.SELECT_INDEX + slot_num;          
            if (slot_index > ResearchIndex.CRYSTAL_SLOT_5)
            {
                slot_index = ResearchIndex.CRYSTAL_SLOT_5;
                UnityEngine.Debug.LogError("need more than sixth parts slot");
            }
            var research_brief = ResearchModel.GetResearchBrief(slot_index);

            req.m_id = slot_index;
            req.m_type = RequirementType.Research;
            req.m_name = research_brief.m_name;
            req.m_icon_name = research_brief.m_icon_name;
            req.m_desc = research_brief.m_short_desc;
            req.m_meeted = research_brief.m_level > 0;
        }
      return req;
    }

    /// <summary>
    /// Builds the gold requirement with the forge-gold buff applied: the raw need is divided by 1
    /// plus the buff in ten-thousandths and rounded up, e.g. 1000 gold with a 2500 buff needs
    /// ceil(1000 / 1.25) = 800, and owned gold is compared with that reduced amount.
    /// </summary>
    private static Requirement GetGoldRequirement(int need)
    {
        Requirement req;
        req = default(Requirement);
        req.m_id = 0;
        long own = ResourceModel.GetTotalResourceById(ResourceId.GOLD);
        req.m_type = RequirementType.Gold;
        req.m_icon_name = DataUtil.GetIconName(ICON_TYPE.RESOURCE_MIN_ICON, ResourceId.GOLD);
        int need_gold = CalcBounsedGold(need);
        req.m_meeted = own >= need_gold;
        req.m_require = need_gold;
        req.m_own = own;
        req.m_name = Util.LongValueToCommaString(req.m_require);
        return req;
    }
    /// <summary>
    /// Compares the player's dragon level with the required level; m_name is the localized label
    /// 49280 formatted with the required level.
    /// </summary>
    private static Requirement GetHeroLevelRequirement(int level)
    {
        Requirement req;
        req = default(Requirement);
        req.m_id = 0;
        int own = DragonModel.GetSelfDragonLevel();
        req.m_type = RequirementType.HeroLv;
        req.m_icon_name = DataUtil.GetIconName(ICON_TYPE.REWARD, 18);
        req.m_meeted = own >= level;
        req.m_require = level;
        req.m_own = own;
        req.m_name = DocmData.GetEscLabel(49280, level.ToString());
        return req;
    }

    /// <summary>
    /// Requirement on the forge-mastery research for a soul level (see GetResearchIdBySoulLevel);
    /// if the research brief comes back with m_id -1 the result keeps m_id -1 and no other field is
    /// filled.
    /// </summary>
    private static Requirement GetSoulResearchRequirement(int level)
    {
        Requirement req;
        req = default(Requirement);
        req.m_id = -1;
        int research_id = GetResearchIdBySoulLevel(level);
        var re_brief = ResearchModel.GetResearchBrief(research_id);
        if (re_brief.m_id != -1)
        {
            req.m_id = research_id;
            req.m_type = RequirementType.Research;
            req.m_name = re_brief.m_name;
            req.m_icon_name = re_brief.m_icon_name;
            req.m_desc = re_brief.m_short_desc;
            req.m_meeted = re_brief.m_level > 0;
        }
        return req;
    }

    /// <summary>
    /// Returns the UI icon index stored in field b.a2 of the equipment row, or 0 with an error log
    /// when the id has no row.
    /// </summary>
    public static int GetEquipUI(int id)
    {
        
        EquipData.Equipment equipment;
        equipment = default(EquipData.Equipment);
        if (EquipData.TryEquipmentById(id, ref equipment))
        {
            return equipment.b.a2;
        }
        else
        {
            UnityEngine.Debug.LogError("equip_json is not exist, id=" + id);
            return 0;
        }
    }

    /// <summary>
    /// Combines localized name and description with icons; missing text falls back to "not exist"
    /// strings rather than failing, and the quality icon is picked by level, which defaults to 1
    /// for table equipment.
    /// </summary>
    public static EquipmentBasic ParseGameEquipBasic(int id, int level = 1)
    {
        EquipmentBasic basic_equip;
        basic_equip = default(EquipmentBasic);
        DocmBaseData.Equipment basic_json;
        basic_json = default(DocmBaseData.Equipment);
        if (DocmData.TryEquipmentById(id, ref basic_json))
        {
            basic_equip.m_name = basic_json.name;
            basic_equip.m_desc = basic_json.desc;
        }
        else
        {
            basic_equip.m_name = "equip name : " + id + " not exist";
            basic_equip.m_desc = "equip desc : " + id + " not exist";
        }

        basic_equip.m_icon_name = DataUtil.GetIconName(ICON_TYPE.EQUIPMENT, GetEquipUI(id));
        basic_equip.m_quality_icon = DataUtil.GetIconName(ICON_TYPE.EQUIPMENT_QUALITY, level);
        
        return basic_equip;
    }
    /// <summary>
    /// Game-table buff entries carry five values (id, min, max, time, type); each is expanded
    /// through ParseGameEquipBuffBrief in the dictionary's enumeration order.
    /// </summary>
    public static List<EquipBuffBrief> ParseGameEquipBuffBriefList(Dictionary<int, GameBaseData.Buff> data)
    {
        List<EquipBuffBrief> equip_buff_list = new List<EquipBuffBrief>();
        foreach (var item in data)
        {
            equip_buff_list.Add(ParseGameEquipBuffBrief(item.Value));
        }
        return equip_buff_list;
    }
    /// <summary>
    /// JSON variant of the overload above, walking the first keys_count keys in key order.
    /// </summary>
    public static List<EquipBuffBrief> ParseGameEquipBuffBriefList(JSONObject data)
    {
        List<EquipBuffBrief> equip_buff_list = new List<EquipBuffBrief>();
        BetterList<string> key_list = data.keys;
        for (int i = 0; i < data.keys_count; i++)
        {
            string key = key_list[i];
            equip_buff_list.Add(ParseGameEquipBuffBrief(data[key]));
        }
        return equip_buff_list;
    }

    /// <summary>
    /// Reads the five-value table layout by position, id, min, max, time and type, then fills name,
    /// equip attribute, its order and display category from BuffInfoModel using the id.
    /// </summary>
    private static EquipBuffBrief ParseGameEquipBuffBrief(GameBaseData.Buff data)
    {
        EquipBuffBrief equip_buff;
        equip_buff = default(EquipBuffBrief);
        equip_buff.m_id = data.list[0];
        equip_buff.m_min_num = data.list[1];
        equip_buff.m_max_num = data.list[2];
        equip_buff.m_time = data.list[3];
        equip_buff.m_type = data.list[4];
        equip_buff.m_name = BuffInfoModel.GetBuffName(equip_buff.m_id);
        equip_buff.m_buff_equip_attr = BuffInfoModel.GetBuffEquipAttributeById(equip_buff.m_id);
        equip_buff.m_buff_equip_attr_order = BuffInfoModel.GetBuffEquipAttributeOrderById(equip_buff.m_id);
        equip_buff.m_display_category = BuffInfoModel.GetBuffRewardDisplayCategoryById(equip_buff.m_id);
        return equip_buff;
    }

    /// <summary>
    /// Same layout as the table version, reading each value through the long field l and narrowing
    /// it to int.
    /// </summary>
    private static EquipBuffBrief ParseGameEquipBuffBrief(JSONObject data)
    {
        EquipBuffBrief equip_buff;
        equip_buff = default(EquipBuffBrief);
        equip_buff.m_id = (int)data[0].l;
        equip_buff.m_min_num = (int)data[1].l;
        equip_buff.m_max_num = (int)data[2].l;
        equip_buff.m_time = (int)data[3].l;
        equip_buff.m_type = (int)data[4].l;
        equip_buff.m_name = BuffInfoModel.GetBuffName(equip_buff.m_id);
        equip_buff.m_buff_equip_attr = BuffInfoModel.GetBuffEquipAttributeById(equip_buff.m_id);
        equip_buff.m_buff_equip_attr_order = BuffInfoModel.GetBuffEquipAttributeOrderById(equip_buff.m_id);
        equip_buff.m_display_category = BuffInfoModel.GetBuffRewardDisplayCategoryById(equip_buff.m_id);
        return equip_buff;
    }

    /// <summary>
    /// Loops list_count times but fetches each entry through the key at the same position, so the
    /// object's keys and values are expected to line up one to one.
    /// </summary>
    private static List<EquipBuffBrief> ParseSvrEquipBuffBriefList(JSONObject data)
    {
        List<EquipBuffBrief> equip_buff_list = new List<EquipBuffBrief>();
        BetterList<string> key_list = data.keys;
        for (int i = 0; i < data.list_count; i++)
        {
            string key = key_list[i];
            equip_buff_list.Add(ParseSvrEquipBuffBrief(data[key]));
        }
        return equip_buff_list;
    }

    /// <summary>
    /// Server buffs carry four values (id, value, time, type): there is no range, so min and max
    /// are both the rolled value. Time is copied as a long without narrowing.
    /// </summary>
    private static EquipBuffBrief ParseSvrEquipBuffBrief(JSONObject data)
    {
        EquipBuffBrief equip_buff;
        equip_buff = default(EquipBuffBrief);
        equip_buff.m_id = (int)data[0].l;
        equip_buff.m_min_num = (int)data[1].l;
        equip_buff.m_max_num = equip_buff.m_min_num;
        equip_buff.m_time = data[2].l;
        equip_buff.m_type = (int)data[3].l;  
        equip_buff.m_name = BuffInfoModel.GetBuffName(equip_buff.m_id);   
        equip_buff.m_buff_equip_attr = BuffInfoModel.GetBuffEquipAttributeById(equip_buff.m_id);
        equip_buff.m_buff_equip_attr_order = BuffInfoModel.GetBuffEquipAttributeOrderById(equip_buff.m_id);
        equip_buff.m_display_category = BuffInfoModel.GetBuffRewardDisplayCategoryById(equip_buff.m_id);
        return equip_buff;
    }
    /// <summary>
    /// Table-backed twin of the server parser above, used by ParseBuffList, with the same
    /// four-value layout and min equal to max.
    /// </summary>
    private static EquipBuffBrief ParseSvrEquipBuffBrief(GameBaseData.Buff data)
    {
        EquipBuffBrief equip_buff;
        equip_buff = default(EquipBuffBrief);
        equip_buff.m_id = data.list[0];
        equip_buff.m_min_num = data.list[1];
        equip_buff.m_max_num = equip_buff.m_min_num;
        equip_buff.m_time = data.list[2];
        equip_buff.m_type = data.list[3];              
        equip_buff.m_name = BuffInfoModel.GetBuffName(equip_buff.m_id);
        equip_buff.m_buff_equip_attr = BuffInfoModel.GetBuffEquipAttributeById(equip_buff.m_id);
        equip_buff.m_buff_equip_attr_order = BuffInfoModel.GetBuffEquipAttributeOrderById(equip_buff.m_id);
        equip_buff.m_display_category = BuffInfoModel.GetBuffRewardDisplayCategoryById(equip_buff.m_id);
        return equip_buff;
    }

    /// <summary>
    /// Reads the equipment types from the "type" entry, then parses every positional entry from
    /// index 1 onward as a buff, so index 0 is never treated as a buff.
    /// </summary>
    private static SuitInfo ParseSuitInfo(JSONObject data)
    {
        SuitInfo si;
        si = default(SuitInfo);
        si.m_equip_type_list = new List<int>();
        si.m_ebb_list = new List<EquipBuffBrief>();
        JSONObject equip_type_data = data["type"];
        for (int i = 0; i < equip_type_data.list_count; i++)
        {
            si.m_equip_type_list.Add((int)equip_type_data[i].l);
        }
        for (int i = 1; i < data.list_count; i++)
        {
            si.m_ebb_list.Add(ParseGameEquipBuffBrief(data[i]));
        }
        return si;
    }

    #region scrollFilter
    /// <summary>
    /// Built lazily from BuffInfoModel on first read and then shared; ResetScrollFilterList nulls
    /// it so the next read rebuilds it.
    /// </summary>
    private static List<FilterItem> m_scroll_filter_list = null;
    public static List<FilterItem> GetScrollFilterList()
    {
        if (m_scroll_filter_list == null)
        {
            m_scroll_filter_list = BuffInfoModel.GetAllFilterItemList();
        }
        return m_scroll_filter_list;
    }
    /// <summary>
    /// Replaces the contents in place, so the list must already exist: after a reset,
    /// GetScrollFilterList has to run before this. Callers holding the list returned earlier see
    /// the change because it is the same instance.
    /// </summary>
    public static void SetScrollFilterList(List<FilterItem> filter_list)
    {
        m_scroll_filter_list.Clear();
        m_scroll_filter_list.AddRange(filter_list);
    }
    public static void ResetScrollFilterList()
    {
        m_scroll_filter_list = null;
    }
    #endregion
    #endregion


    #region core
    /// <summary>
    /// Starts from the fallback "quality_N" and lets the localized lookup overwrite it; if the
    /// lookup does not write it, quality 7 for example comes back as "quality_7".
    /// </summary>
    public static string GetEquipmentQualityName(int quality)
    {
        string quality_name = "quality_" + quality;
        DocmData.TryEquipmentQualityById(quality, ref quality_name);
        return quality_name;
    }

    /// <summary>
    /// Costs a requirement list as if each material were supplied at MatterLv.MAX: requirement
    /// types with no matter type, and matters whose lookup returns m_id -1, are skipped before the
    /// sum in GetEquipCost.
    /// </summary>
    private static EquipCost ParseEquipCost(List< Requirement> require_list)
    {
        List<Matter> mat_list = new List<Matter>();
        for (int i = 0; i < require_list.Count; i++)
        {
            var re = require_list[i];
            int matter_type = RewardTypeToMatterType(re.m_type);
            if (matter_type != -1)
            {
                Matter mat = MatterModel.GetMatterById(matter_type, LevelTypelToId(re.m_id, MatterLv.MAX));
                if (mat.m_id != -1)
                {
                    mat_list.Add(mat);
                }
            }
        }
        return GetEquipCost(mat_list);
    }

    /// <summary>
    /// Chooses the default material for each matter-type requirement, preferring the highest level
    /// the player owns. did_dic counts down units already handed out per item, so two requirements
    /// for the same item and level both take it only when at least two are owned; otherwise the
    /// second falls to a lower level. A requirement with no usable unit gets an empty Matter with
    /// m_id -1 and MatterLv.MIN, keeping the result aligned one to one with the matter-type
    /// requirements.
    /// </summary>
    private static List<Matter> CalDefaultMatterList(List< Requirement> re_list, bool is_mystery = false)
    {
        Dictionary<int, int> did_dic = new Dictionary<int, int>();
        List<Matter> m_list = new List<Matter>();
        for (int i = 0; i < re_list.Count; i++)
        {
            Requirement re = re_list[i];
            if (IsMatterType(re.m_type))
            {
                Matter mit;
                int key, num_index;
                bool is_matched = false;
                // Walks from MatterLv.MAX down to MatterLv.MIN and stops at the first level that
                // yields an accepted matter.
                for (int j = MatterLv.MAX; j >= MatterLv.MIN; j--)
                {
                    int matter_type = RewardTypeToMatterType(re.m_type);
                    int num = MatterModel.GetMatterNumById(matter_type, LevelTypelToId(re.m_id, j));
                    if (num > 0)
                    {
                        // The key packs the level-specific id and the matter type into one int
                        // through two LevelTypelToId steps, e.g. id 12 at level 3 with matter type
                        // 2 gives (12 * 10 + 3) * 10 + 2 = 1232.
                        key = LevelTypelToId(LevelTypelToId(re.m_id, j), matter_type);
                        // Returns the units still available before this take: with 2 owned the
                        // first call returns 2, the second 1, and a third 0, which skips this
                        // level.
                        num_index = UpdateTypeNumDic(ref did_dic, key, num);
                        if (num_index > 0)
                        {
                            mit = MatterModel.GetMatterById(matter_type, LevelTypelToId(re.m_id, j));
                            // Mystery forging accepts only MAX-level matter; a unit at another
                            // level is still counted down in did_dic, the search goes on to lower
                            // levels, and since those are below MAX the requirement ends with the
                            // empty Matter.
                            if (is_mystery)
                            {
                                if (mit.m_id != -1 && mit.m_level == MatterLv.MAX)
                                {
                                    m_list.Add(mit);
                                    is_matched = true;
                                    break;
                                }
                            }
                            else
                            {
                                if (mit.m_id != -1)
                                {
                                    is_matched = true;
                                    m_list.Add(mit);
                                    break;
                                }
                            }

                        }
                    }
                }
                if (!is_matched)
                {
                    mit = default(Matter);
                    mit.m_id = -1;
                    mit.m_level = MatterLv.MIN;
                    m_list.Add(mit);
                }
            }

        }
        return m_list;
    }

    /// <summary>
    /// Requirement types that name a material: 24, 25, 32, 33, 35 and 50. Only 25, 32, 33 and 50
    /// have a matter type in RewardTypeToMatterType.
    /// </summary>
    private static bool IsMatterType(int type)
    {
        return type == 25 ||
            type == 24 ||
            type == 33 ||
            type == 32 ||
            type == 35 ||
            type == 50;
    }

    /// <summary>
    /// Per-key countdown of available units. The first call for a key records num and returns it;
    /// later calls ignore num, return what is left and store one less, never below 0. With num 3
    /// successive calls return 3, 2, 1, 0, 0 while storing 2, 1, 0, 0, 0.
    /// </summary>
    private static int UpdateTypeNumDic(ref Dictionary<int, int> dic, int index, int num)
    {
        if (dic.ContainsKey(index))
        {
            num = dic[index];
            dic.Remove(index);
        }
        dic.Add(index, num <= 0 ? 0 : (num - 1));
        return num;
    }

    /// <summary>
    /// Returns the highest index above 0 holding a positive chance. Example [0, 0.5, 0.3, 0] gives
    /// 2; an all-zero list gives its last index, a one-entry list gives 0, and an empty list gives
    /// -1.
    /// </summary>
    public static int GetMaxChanceIndex(List<float> f_list)
    {
        int index = f_list.Count - 1;
        for (int j = index; j > 0; j--)
        {
            if (f_list[j] > 0)
            {
                index = j;
                break;
            }
        }
        return index;
    }
    #endregion
    #region api
    /// <summary>
    /// 根据装备ID获得当前玩家拥有的相同装备的IDs
    /// </summary>
    public static long GetSvrEquipId(int id, int level)
    {
        // Returns the server key of the first owned equipment whose id and lv both match, parsed
        // as a long; 0 means none matched or there is no equipment data. Entries lacking either
        // field are skipped.
        JSONObject json_list = UserData.GetEquipJsonList();
        if (JSONObject.IsValid(json_list))
        {
            for (int i = 0; i < json_list.list_count; i++)
            {
                if (json_list[i].HasField("id") && json_list[i].HasField("lv"))
                {
                    if (json_list[i]["id"].l == id && json_list[i]["lv"].l == level)
                    {
                        return long.Parse(json_list.keys[i]);
                    }
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Static table data for one equipment, cached after the first lookup. A hit copies the cached
    /// struct and refreshes only the basic text and the requirement list with its met flags, since
    /// owned materials and dragon level change; a miss reads every field from the row, evaluates
    /// requirements, parses buffs and the forge level, then caches the result. When the id has no
    /// row the result keeps m_id -1.
    /// </summary>
    public static GameEquipment GetGameEquipment(int id)
    {
        GameEquipment ge;
        ge = default(GameEquipment);
        ge.m_id = -1;
        if (m_equip_dic.ContainsKey(id))
        {
            // GameEquipment is a value type, so the updates below change only the returned copy,
            // not the cached entry.
            ge = m_equip_dic[id];
            ge.m_baisc = ParseGameEquipBasic(ge.m_id);
            if (!Const.IS_RELEASE)
            {
                ge.m_baisc.m_name = ge.m_id + "-" + ge.m_baisc.m_name;
            }
            EquipData.Equipment equipment;
            equipment = default(EquipData.Equipment);
            if (EquipData.TryEquipmentById(id, ref equipment))
            {
                // Re-parsing also refreshes m_is_dragon_lv_meeted on this copy through the ref
                // parameter.
                ge.m_require_list = ParseRequireList(equipment.c, ref ge);
            }
            else
            {
                UnityEngine.Debug.LogError("TryEquipmentById is invalid");
            }
            // m_is_meeted is true only when every material requirement has a free unit and the
            // HeroLv requirement is met; m_is_mat_meeted covers materials alone.
            ge.m_is_meeted = UpdateRequireList(ref ge.m_require_list, ref ge.m_is_mat_meeted);
        }
        else
        {
            EquipData.Equipment equipment;
            equipment = default(EquipData.Equipment); 
            if (EquipData.TryEquipmentById(id, ref equipment))
            {
                ge.m_id = id;
                ge.m_baisc = ParseGameEquipBasic(id);
                ge.m_pos = equipment.b.a0;
                ge.m_require_level = equipment.b.a1;
                ge.m_display_order = equipment.b.a3;
                // Copied element by element into a fresh list rather than sharing the row's list.
                ge.m_scroll_type = new List<int>();
                for (int i = 0; i < equipment.b.a4.Count; i++)
                {
                    ge.m_scroll_type.Add(equipment.b.a4[i]);
                }
                ge.m_theme_id = equipment.b.a5;
                ge.m_cost_gold = equipment.b.a6;
                ge.m_base_time = equipment.b.a7;
                ge.m_scroll_id = equipment.b.a8;
                ge.m_require_list = ParseRequireList(equipment.c, ref ge);
                // Outside release builds the id is prefixed to the name, e.g. "1001-Name"; this
                // prefixed name is what gets cached, while a later hit rebuilds the name from
                // ParseGameEquipBasic and prefixes it again.
                if (!Const.IS_RELEASE)
                {
                    ge.m_baisc.m_name = id + "-" + ge.m_baisc.m_name;
                }
                ge.m_is_meeted = UpdateRequireList(ref ge.m_require_list, ref ge.m_is_mat_meeted);

                ge.m_buff_list = ParseBuffList(equipment.buff, ref ge.m_buff_attr_dic);
                // Forge level is the required value of the first HeroLv requirement, or 0 when
                // there is none.
                ge.m_forge_level = GetForgeLv(ge.m_require_list);
                // Only successful lookups are cached; unknown ids are looked up and logged again
                // on every call.
                m_equip_dic.Add(id, ge);
            }
            else
            {
                UnityEngine.Debug.LogError("game equip not exist , id : " + id);
            }
        }
        return ge;
    }

    private static int GetForgeLv(List< Requirement> require_list)
    {
        int lv = 0;
        foreach (var item in require_list)
        {
            if (item.m_type == RequirementType.HeroLv)
            {
                lv = item.m_require;break;
            }
        }
        return lv;
    }

    /// <summary>
    /// Builds an owned equipment from its server JSON; returns m_svr_equip_id -1 when the id has no
    /// valid entry. Crystal ids become CRYSTAL matters, regular and "mistery_buff" buffs are parsed
    /// with the server layout, and table data is attached through GetGameEquipment.
    /// </summary>
    public static SvrEquipment GetSvrEquipment(long svr_equip_id)
    {
        SvrEquipment svr_equip;
        svr_equip = default(SvrEquipment);
        svr_equip.m_svr_equip_id = -1;
        JSONObject data = UserData.GetEquipJson(svr_equip_id);
        if (JSONObject.IsValid(data))
        {
            svr_equip.m_svr_equip_id = svr_equip_id;
            svr_equip.m_id = (int)data["id"].l;
            svr_equip.m_level = (int)data["lv"].l;
            svr_equip.m_end_time = data["end_time"].l;
            svr_equip.m_get_time = data["get_time"].l;
            svr_equip.m_baisc = ParseGameEquipBasic(svr_equip.m_id, svr_equip.m_level);
            svr_equip.m_status = (int)data["status"].l;
            svr_equip.m_pos = (int)data["pos"].l;
            svr_equip.m_crystal_list = new List<Matter>();
            int c_num;
            for (int i = 0; i < data["crystal"].list_count; i++)
            {
                c_num = (int)data["crystal"][i].l;
                svr_equip.m_crystal_list.Add(MatterModel.GetMatterById(MatterType.CRYSTAL, c_num));
            }
            svr_equip.m_buff_list = ParseSvrEquipBuffBriefList(data["buff"]);
            svr_equip.m_mystery_buff_list = ParseSvrEquipBuffBriefList(data["mistery_buff"]);
            svr_equip.m_ge = GetGameEquipment(svr_equip.m_id);
            if (!Const.IS_RELEASE)
            {
                svr_equip.m_baisc.m_name = svr_equip.m_id + "-" + svr_equip.m_baisc.m_name;
            }
            // An item whose status equals DragonStatus.DISPATCH can be resolved only while the
            // player's dragon is IDLE or INJURED; an item with any other status can always be
            // resolved.
            bool can_resolve = true;
            if (svr_equip.m_status == DragonStatus.DISPATCH)
            {
                int squad_status = DragonModel.GetSelfDragonStatus();
                can_resolve = (squad_status == DragonStatus.IDLE || squad_status == DragonStatus.INJURED);
            }
            svr_equip.m_can_reslove = can_resolve;
        }
        return svr_equip;
    }

    /// <summary>
    /// Builds a scroll theme brief from the theme row plus localized text, using fallback text when
    /// the text is missing; m_id stays -1 when the theme row is absent, which GetScrollThemeList
    /// and GetEquipRewardBySubSeries use to skip it.
    /// </summary>
    public static SubSeriesBrief GetScrollThemeById(int id)
    {
        SubSeriesBrief subs_brief;
        subs_brief = default(SubSeriesBrief);
        subs_brief.m_id = -1;
        EquipData.ScrollTheme tfaData;
        tfaData = default(EquipData.ScrollTheme);
        if (EquipData.TryScrollThemeById(id, ref tfaData))
        {
            subs_brief.m_id = id;
            DocmBaseData.EquipmentSubSeries docmData;
            docmData = default(DocmBaseData.EquipmentSubSeries);
            if (DocmData.TryEquipmentSubSeriesById(id, ref docmData))
            {
                subs_brief.m_name = docmData.name;
                subs_brief.m_desc = docmData.desc;
            }
            else
            {
                subs_brief.m_name = "Series name : " + id + " not exist";
                subs_brief.m_desc = "Series desc : " + id + " not exist";
            }
            subs_brief.m_icon_name = DataUtil.GetIconName(94, tfaData.a1);

            subs_brief.m_display_order = tfaData.a2;
            subs_brief.m_scrolls_list = new List<int>();
            var scrolls_list = tfaData.a3;
            for (int i = 0; i < scrolls_list.Count; i++)
            {
                subs_brief.m_scrolls_list.Add(scrolls_list[i]);
            }
            subs_brief.m_series_id = tfaData.a4;

            subs_brief.m_buff_func_attr = 0;
            subs_brief.m_buff_func_attr = tfaData.a5;
        }
        return subs_brief;
    }

    /// <summary>
    /// Drops unknown theme ids and sorts the rest by ascending display order; List.Sort is not
    /// stable, so entries with equal orders may come out in any order.
    /// </summary>
    public static List<SubSeriesBrief> GetScrollThemeList(List<int> sub_series_list)
    {
        List<SubSeriesBrief> subs_brief_list = new List<SubSeriesBrief>();
        foreach (var item in sub_series_list)
        {
            var subs_brief = GetScrollThemeById(item);
            if (subs_brief.m_id == -1)
            {
                continue;
            }
            subs_brief_list.Add(subs_brief);
        }

        //sort the list
        subs_brief_list.Sort((x, y) =>
        {
            return x.m_display_order.CompareTo(y.m_display_order);

        });
        return subs_brief_list;
    }

    /// <summary>
    /// Every scroll type row becomes a brief, sorted ascending by display order; rows are skipped
    /// only if ParseScrollsType returns m_id -1.
    /// </summary>
    public static List<SeriesBrief> GetScrollsTypeList()
    {
        List<SeriesBrief> series_brief_list = new List<SeriesBrief>();
        var tfaDct = EquipData.GetScrollTypeDict();
        foreach (var item in tfaDct)
        {
            var series_br = ParseScrollsType(item.Value, item.Key);
            if (series_br.m_id != -1)
            {
                series_brief_list.Add(series_br);
            }
        }
        series_brief_list.Sort((x, y) =>
        {
            return x.m_display_order.CompareTo(y.m_display_order);
        });
        return series_brief_list;
    }

    /// <summary>
    /// Returns m_id -1 when the type row is missing; otherwise delegates to ParseScrollsType.
    /// </summary>
    public static SeriesBrief GetScrollsTypeById(int id)
    {
        SeriesBrief series_brief;
        series_brief = default(SeriesBrief);
        series_brief.m_id = -1;
        EquipData.ScrollType tfaData;
        tfaData = default(EquipData.ScrollType);
        if (EquipData.TryScrollTypeById(id, ref tfaData))
        {
            series_brief =ParseScrollsType(tfaData,id);
        }
        return series_brief;
    }
    /// <summary>
    /// Null theme or scroll arrays in the row produce empty lists rather than null, so callers can
    /// iterate the result directly.
    /// </summary>
    private static SeriesBrief ParseScrollsType(EquipData.ScrollType series_data,int id)
    {
        SeriesBrief series_brief;
        series_brief = default(SeriesBrief);
        series_brief.m_id = id;
        DocmBaseData.ScrollType docmData;
        docmData = default(DocmBaseData.ScrollType);
        if (DocmData.TryGetScrollTypeById(id, ref docmData))
        {
            series_brief.m_name = docmData.name;
            series_brief.m_desc = docmData.desc;
        }
        else
        {
            series_brief.m_name = "Series name : " + id + " not exist";
            series_brief.m_desc = "Series desc : " + id + " not exist";
        }

        series_brief.m_ui_status = series_data.a1;
        series_brief.m_icon_name = DataUtil.GetIconName(84, series_data.a2);

        series_brief.m_display_order = series_data.a3;
        series_brief.m_theme_list = new List<int>();
        if(series_data.a4 != null)
        {
            for (int j = 0; j < series_data.a4.Count; j++)
            {
                series_brief.m_theme_list.Add(series_data.a4[j]);
            }
        }
        series_brief.m_scrolls_list = new List<int>();
        if (series_data.a5 != null)
        {
            for (int j = 0; j < series_data.a5.Count; j++)
            {
                series_brief.m_scrolls_list.Add(series_data.a5[j]);
            }
        }
        series_brief.m_buff_func_attr = 0;
        series_brief.m_buff_func_attr = series_data.a6;
        return series_brief;
    }

    /// <summary>
    /// Returns 1 when the equipment's requirements are met and 0 otherwise, a numeric form usable
    /// as a sort key.
    /// </summary>
    private static int CanForge(EquipmentBrief1 x)
    {
        int flag = 0;
        if (x.m_ge.m_is_meeted)
        {
            flag = 1;
        }
        return flag;
    }

    /// <summary>
    /// Same search as GetForgeLv, taking the first HeroLv requirement's needed level, but logs an
    /// error when none is found and 0 is returned.
    /// </summary>
    private static int GetRequireLevel(List< Requirement> re_list)
    {
        int re_level = 0;
        foreach (var item in re_list)
        {
            if (item.m_type == RequirementType.HeroLv)
            {
                re_level = item.m_require;
                break;
            }
        }
        if (re_level == 0)
        {
            UnityEngine.Debug.LogError("No hero lv requirement");
        }
        return re_level;
    }

    /// <summary>
    /// Looks up success chances by the material level key, e.g. "1-2-3". The result always starts
    /// with 0 at index 0, followed by each table value divided by 100, so an entry of 25 becomes
    /// 0.25; when the key is missing only the leading 0 is returned and an error is logged.
    /// </summary>
    public static List<float> GetEquipForgeNewChance(string mat_list)
    {
        List<float> chance = new List<float>();
        chance.Add(0);
        EquipData.CraftNew ssfCraftData;
        ssfCraftData = default(EquipData.CraftNew);
        if (EquipData.TryCraftNewById(mat_list, ref ssfCraftData))
        {
            for (int i = 0; i < ssfCraftData.p.Count; i++)
            {
                float f_chance = (float)ssfCraftData.p[i] / (float)100;
                chance.Add(f_chance);
            }
        }
        else
        {
            UnityEngine.Debug.LogError("the craft json is invaild");
        }
        return chance;
    }

    /// <summary>
    /// Builds the lookup key from material levels sorted ascending and joined with "-", so levels
    /// 3, 1, 2 give "1-2-3" regardless of slot order; an empty list gives an empty key.
    /// </summary>
    public static List<float> GetEquipForgeChance(List<Matter> mat_list)
    {
        List<int> lvs_list = new List<int>();
        for (int i = 0; i < mat_list.Count; i++)
        {
            var bro = mat_list[i];
            lvs_list.Add(bro.m_level);
        }
        lvs_list.Sort((x, y) =>
        {
            return x.CompareTo(y);
        });
        string mat_str = string.Empty;
        for (int i = 0; i < lvs_list.Count; i++)
        {
            if (i == 0)
            {
                mat_str += lvs_list[i].ToString();
            }
            else
            {
                mat_str = mat_str + "-" + lvs_list[i].ToString();
            }
        }
        return GetEquipForgeNewChance(mat_str);
    }

    /// <summary>
    /// Sums buffs across all given matters by buff id through UpdateBuffDic, so two crystals
    /// carrying the same buff with values 10 and 5 yield one entry of 15.
    /// </summary>
    public static List<EquipBuffBrief> GetEquipBuffList(List<Matter> matter_list)
    {
        Dictionary<int, EquipBuffBrief> ebb_dic = new Dictionary<int, EquipBuffBrief>();
        foreach (var crystal in matter_list)
        {
            foreach (var buff in crystal.m_ebb_list)
            {
                UpdateBuffDic(ref ebb_dic, buff);
               
            }
        }
        List<EquipBuffBrief> ebb_list = new List<EquipBuffBrief>();
        foreach(var item in ebb_dic)
        {
            ebb_list.Add(item.Value);
        }
        return ebb_list;
    }

    /// <summary>
    /// Merges two lists the same way, summing min and max per buff id; the output holds each id
    /// once, which CompareTwoEquipBuffChange relies on when adding to its dictionary.
    /// </summary>
    public static List<EquipBuffBrief> MergeTwoBuffList(List<EquipBuffBrief> buff_list1, List<EquipBuffBrief> buff_list2)
    {
        Dictionary<int, EquipBuffBrief> ebb_dic = new Dictionary<int, EquipBuffBrief>();
        foreach (var buff in buff_list1)
        {
            UpdateBuffDic(ref ebb_dic, buff);
        }
        foreach (var buff in buff_list2)
        {
            UpdateBuffDic(ref ebb_dic, buff);
        }
        List<EquipBuffBrief> ebb_list = new List<EquipBuffBrief>();
        foreach (var item in ebb_dic)
        {
            ebb_list.Add(item.Value);
        }
        return ebb_list;
    }

    /// <summary>
    /// Replaces an existing entry with the summed one via Remove then Add; a new id is stored as
    /// is. Fields other than min and max come from the first buff seen for that id.
    /// </summary>
    private static void UpdateBuffDic(ref Dictionary<int, EquipBuffBrief> ebb_dic, EquipBuffBrief buff)
    {
        EquipBuffBrief ebb;
        ebb = default(EquipBuffBrief);
        if (ebb_dic.ContainsKey(buff.m_id))
        {
            ebb = MergeTwoBuff(ebb_dic[buff.m_id], buff);
            ebb_dic.Remove(buff.m_id);
        }
        else
        {
            ebb = buff;
        }
        ebb_dic.Add(buff.m_id, ebb);
    }

    /// <summary>
    /// Reads the position from field b.a0 of the equipment row, or -1 for an unknown id.
    /// </summary>
    public static int GetEquipPos(int epuip_id)
    {
        int pos = -1 ;
        EquipData.Equipment equipment;
        equipment = default(EquipData.Equipment);
        bool is_exit = EquipData.TryEquipmentById(epuip_id, ref equipment);
        if (is_exit)
        {

            pos = equipment.b.a0;
        }
        return pos;
    }

    public static int GetEquipCateory(int epuip_id)
    {
        int pos = -1;
        EquipData.Equipment equipment;
        equipment = default(EquipData.Equipment);
        bool is_exit = EquipData.TryEquipmentById(epuip_id, ref equipment);
        if (is_exit)
        {

            pos = equipment.b.a0;
        }
        return pos;
    }

    /// <summary>
    /// Sums time and gold of non-crystal matters; a CRYSTAL entry is logged and ignored. The totals
    /// then go through CalEquipBoundsCost, which applies the forge-time buff and computes gems.
    /// </summary>
    public static EquipCost GetEquipCost(List<Matter> mat_list)
    {
        int time = 0;
        int gold = 0;
        foreach (var item in mat_list)
        {
            if (item.m_matter_type == MatterType.CRYSTAL)
            {
                UnityEngine.Debug.LogError("matter type error,can not be CRYSTAL!");
                continue;
            }
            time += item.m_cost_time;
            gold += item.m_cost_gold;
        }
        return CalEquipBoundsCost(time, gold);
    }

    /// <summary>
    /// Forge time for one equipment is its base time times the rates of the lowest-level materials.
    /// With levels sorted ascending, max is the table limit for the equipment's required level,
    /// capped at count - 1. Example: levels 3, 1, 2 and a limit of 5 give max 2, so time = base *
    /// rate(1) * rate(2), raised to GetForgeMinTime if lower. Gold comes from the equipment, not
    /// the materials.
    /// </summary>
    public static EquipCost GetEquipCost(List<Matter> mat_list, int id)
    {
        int time = 0;
        int gold = 0;
        List<int> lvs_list = new List<int>();
        for (int i = 0; i < mat_list.Count; i++)
        {
            var bro = mat_list[i];
            lvs_list.Add(bro.m_level);
        }
        lvs_list.Sort((x,y)=> {
            return x.CompareTo(y);
        });
        int mul_time = 1;
        var ge = GetGameEquipment(id);
        int max = GetMaxMaterialCountByLv(ge.m_require_level);
        max = UnityEngine.Mathf.Min(max,lvs_list.Count - 1);
        // Zero arises from a one-material list or a zero limit, and forcing 1 still applies the
        // first rate; an empty list gives -1, so no rate is applied and the multiplier stays 1.
        if (max == 0)
        {
            max = 1;
        }
        for (int i = 0; i < max; i++)
        {
            mul_time *= GetMaterialTimeRate(lvs_list[i]);
        }

        time = (int)(ge.m_base_time * mul_time);

        if (time < GetForgeMinTime())
        {
            time = GetForgeMinTime();
        }

        gold = ge.m_cost_gold;
        return CalEquipBoundsCost(time, gold);
    }

    /// <summary>
    /// Starts from three slots and adds one for each research id from CRYSTAL_SLOT_4 through
    /// CRYSTAL_SLOT_5 that has a level above 0.
    /// </summary>
    public static int GetCurResearchSlotNum()
    {
        int slot_num = 3;
        for (int i = ResearchIndex.CRYSTAL_SLOT_4; i <= ResearchIndex.CRYSTAL_SLOT_5; i++)
        {
            if (ResearchModel.GetLevel(i) > 0)
            {
                slot_num++;
            }
        }
        return slot_num;
    }

    /// <summary>
    /// Slots 1 to 3 need no research and return -1; index 4 maps to CRYSTAL_SLOT_4, index 5 to the
    /// next id, and so on.
    /// </summary>
    public static int GetSlotResearchIdByIndex(int index)
    {
        int research_id = -1;
        if (index > 3)
        {
            research_id = ResearchIndex.CRYSTAL_SLOT_4 + index - 4;
        }
        return research_id;
    }

    /// <summary>
    /// Looks up the equipment's table position and checks the special-slot research for that
    /// position.
    /// </summary>
    public static bool IsUnlockSpecialSlotById(int equip_id)
    {
        bool is_unlock;
        int equip_pos = GetEquipPos(equip_id);
        is_unlock = IsUnlockSpecialSlotByPos(equip_pos);
        return is_unlock;
    }

    public static bool IsUnlockSpecialSlotByPos(int pos)
    {
        bool is_unlock = ResearchModel.GetLevel(GetSpecialSlotResearchIdByPos(pos)) > 0;
        return is_unlock;
    }

    /// <summary>
    /// Head, chest, weapon and legs map to research ids 142 to 145; shoulder and both guard
    /// positions share 146, and any other position gives -1.
    /// </summary>
    public static int GetSpecialSlotResearchIdByPos(int pos)
    {
        int id;
        switch (pos)
        {
            case EquipmentType.HEAD:
                id = 142;
                break;
            case EquipmentType.CHEST:
                id = 143;
                break;
            case EquipmentType.WEAPON:
                id = 144;
                break;
            case EquipmentType.LEGS:
                id = 145;
                break;
            case EquipmentType.SHOULDER:
            case EquipmentType.GUARD_1:
            case EquipmentType.GUARD_2:
                id = 146;
                break;
            default:
                id = -1;
                break;
        }

        return id;
    }
    /// <summary>
    /// Owned equipment, optionally limited to one position, newest first. type 0 returns
    /// everything; GUARD_1, GUARD_2 and SHOULDER are first folded into GUARD, so asking for any of
    /// them matches equipment whose table position is GUARD.
    /// </summary>
    public static List<SvrEquipment> GetEquipPackageList(int type = 0)
    {
        List<SvrEquipment> same_list = new List<SvrEquipment>();
        JSONObject equip_json = UserData.GetEquipJsonList();
        if (JSONObject.IsValid(equip_json))
        {
            type = SvrPosToGamePos(type);
            BetterList<string> key_list = equip_json.keys;
            for (int i = 0; i < equip_json.keys_count; i++)
            {
                string key = key_list[i];
                if (type == 0 || GetEquipPos((int)equip_json[key]["id"].l) == type)
                {
                    long svr_equip_id;
                    // The TryParse result is not checked; an unparsable key leaves svr_equip_id at
                    // 0.
                    long.TryParse(key, out svr_equip_id);
                    var svr_equip = GetSvrEquipment(svr_equip_id);
                    same_list.Add(svr_equip);
                }
            }
        }
        same_list.Sort((x, y) =>
        {
           return SortEquipPack(x, y);
        });
        return same_list;
    }

    /// <summary>
    /// Compares get_time in reverse so the most recently obtained item sorts first.
    /// </summary>
    private static int SortEquipPack(SvrEquipment x, SvrEquipment y)
    {
        return y.m_get_time.CompareTo(x.m_get_time);
    }

    /// <summary>
    /// True when any owned equipment of the type has status 0; it builds the full sorted package
    /// list to answer, so it costs as much as GetEquipPackageList.
    /// </summary>
    public static bool HasMoreEquipByType(int type = 0)
    {
        var same_list = GetEquipPackageList(type);
        foreach (var equip in same_list)
        {
            if (equip.m_status == 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Number of owned equipment entries, or 0 without equipment data.
    /// </summary>
    public static int GetUserEquipCount()
    {
        JSONObject json_list = UserData.GetEquipJsonList();
        if (JSONObject.IsValid(json_list))
        {
            return json_list.keys_count;
        }
        else
        {
            return 0;
        }
    }
    /// <summary>
    /// No grid data means no limit, reported as int.MaxValue.
    /// </summary>
    public static int GetPlayerGridLimit()
    {
        int limit = int.MaxValue;
        JSONObject json_data = UserData.GetEquipGrideJson();
        if (JSONObject.IsValid(json_data))
        {
            limit = (int)json_data["limit"].l;
        }
        return limit;
    }
    /// <summary>
    /// Grids in use as reported by the server, or 0 without grid data.
    /// </summary>
    public static int GetPlayerCostGrid()
    {
        int cost = 0;
        JSONObject json_data = UserData.GetEquipGrideJson();
        if (JSONObject.IsValid(json_data))
        {
            cost = (int)json_data["cost"].l;
        }
        return cost;
    }
    /// <summary>
    /// The gem price of the next grid expansion grows geometrically: purchases made so far are
    /// (limit - initial grids) / 4 with integer division, and the item price is multiplied by the
    /// SLOT factor / 10000 raised to that count, rounded up. Example: price 100, factor 15000,
    /// limit 48 and 40 initial grids give 2 purchases and ceil(100 * 1.5^2) = 225.
    /// </summary>
    public static int GetUnlockGridCostGem()
    {
        int item_id = ItemId.BACKPACK;
        Item item = ItemModel.GetItemById(item_id);
        int cost_time = GetPlayerGridLimit();
        double coeff = GameData.GetBasicFactor(BasicFactorIndex.SLOT) / 10000d;
        int init_grid_num = GetInitGrideNum();
        int full_bag_count = (cost_time - init_grid_num) / 4;
        int need_gem = Mathf.CeilToInt((float)(item.m_price * Mathf.Pow((float)coeff, full_bag_count)));
        return need_gem;
    }
    /// <summary>
    /// Initial grid count from field r.a5 of the init data, or 0 when that data is absent.
    /// </summary>
    private static int GetInitGrideNum()
    {
        int init_grid_num = 0;
        GameBaseData.InitData InitBase;
        InitBase = default(GameBaseData.InitData);

        if (GameData.TryGetInitData(ref InitBase))
        {
            init_grid_num = InitBase.r.a5;
        }
        return init_grid_num;
    }
    /// <summary>
    /// A position with no open config is unlocked. Otherwise every condition must hold: Building
    /// compares BuildingModel.GetMaxLevel for the ID, Function compares GetMaxLevelByFunction for
    /// the ID, and type 9 compares the player level, each against COUNT; an unrecognized type fails
    /// and is logged. The loop stops at the first failed condition.
    /// </summary>
    public static bool IsEquipPosUnlock(int pos = 0)
    {
        bool is_unlock = true;
        GameBaseData.EquipOpen info;
        info = default(GameBaseData.EquipOpen);
        if (GameData.TryGetEquipOpenById(pos, ref info))
        {
            for (int i = 0; i < info.list.Count; i++)
            {
                var req = info.list;
                int type = (int)req[i].list[RewardTupleDataIndex.TYPE];
                if (type == RewardType.Building)
                {
                    is_unlock = BuildingModel.GetMaxLevel(req[i].list[RewardTupleDataIndex.ID]) >= req[i].list[RewardTupleDataIndex.COUNT];
                }
                else if (type == RewardType.Function)
                {
                    is_unlock = BuildingModel.GetMaxLevelByFunction(req[i].list[RewardTupleDataIndex.ID]) >= req[i].list[RewardTupleDataIndex.COUNT];
                }
                else if (type == 9)
                {
                    is_unlock = PlayerModel.GetSelfPlayerDetail().m_level >= req[i].list[RewardTupleDataIndex.COUNT];
                }
                else
                {
                    is_unlock = false;
                    UnityEngine.Debug.LogError("type error : " + type);
                }
                if (!is_unlock)
                {
                    break;
                }
            }
        }
        return is_unlock;
    }
    /// <summary>
    /// Groups buff changes when the item worn at dress_pos is swapped for select_se into bucket 0
    /// (same value), 1 (higher or new) and 2 (lower or removed). Each entry carries the old value
    /// in m_min_num and the new one in m_max_num, with m_cmp_status equal to its bucket. Example: a
    /// buff at 100 worn and 150 selected lands in bucket 1 as 100 to 150; a buff only the worn item
    /// has lands in bucket 2 as 100 to 0.
    /// </summary>
    public static Dictionary<int, List<EquipBuffBrief>> CompareTwoEquipBuffChange(SvrEquipment select_se, int dress_pos)
    {
        //比较二个装备属性
        Dictionary<int, List<EquipBuffBrief>> buff_change_list_dic = new Dictionary<int, List<EquipBuffBrief>>();
        int i;
        List<EquipBuffBrief> buff_change_list;
        // All three buckets are created up front so callers can index 0, 1 and 2 even when they
        // are empty.
        for (i = 0; i < 3; i++)
        {
            buff_change_list = new List<EquipBuffBrief>();
            buff_change_list_dic.Add(i, buff_change_list);
        }
        List< EquipBuffBrief> dress_ebb_list = new List< EquipBuffBrief>();
        
        var dress_se = GetDressSvrEquip(dress_pos);
        // An empty position (m_id -1) compares against no buffs, so every selected buff counts as
        // new.
        if (dress_se.m_id == -1)
        {
            dress_ebb_list = new List< EquipBuffBrief>();
        }
        else
        {
            dress_ebb_list = MergeTwoBuffList(dress_se.m_buff_list, dress_se.m_mystery_buff_list);
        }
        Dictionary<int, EquipBuffBrief> d_ebb_dic = new Dictionary<int, EquipBuffBrief>();
        // Regular and mystery buffs were already merged per id, so each id is added only once
        // here.
        foreach (var ebb in dress_ebb_list)
        {
            int attr_cateory = BuffInfoModel.GetBuffRewardCategoryById(ebb.m_id);
            {
                d_ebb_dic.Add(ebb.m_id, ebb);
            }
        }

        List<EquipBuffBrief> s_ebb_list_new = MergeTwoBuffList(select_se.m_buff_list, select_se.m_mystery_buff_list);
        int compare_state;
        foreach (var ebb in s_ebb_list_new)
        {
            int attr_cateory = BuffInfoModel.GetBuffRewardCategoryById(ebb.m_id);
                if (d_ebb_dic.ContainsKey(ebb.m_id))
                {
                    var dress_b = d_ebb_dic[ebb.m_id];
                    compare_state = ComPareTwoBuffMinMax(dress_b, ebb);
                    // The worn entry is reused as the result: the status is computed from the
                    // original numbers first, then min becomes the worn value and max the selected
                    // value.
                    dress_b.m_cmp_status = compare_state;
                    dress_b.m_min_num = dress_b.m_max_num;
                    dress_b.m_max_num = ebb.m_max_num;
                    buff_change_list_dic[compare_state].Add(dress_b);
                // Removing matched ids leaves only buffs the selected item lacks for the loop
                // below.
                d_ebb_dic.Remove(ebb.m_id);
                }
                else
                {
                    var s_ebb = ebb;
                    s_ebb.m_min_num = 0;
                    s_ebb.m_cmp_status = 1;
                    buff_change_list_dic[1].Add(s_ebb);
                }

        }
        foreach (var item in d_ebb_dic)
        {
            var dress_b = item.Value;
            dress_b.m_min_num = dress_b.m_max_num;
            dress_b.m_max_num = 0;
            dress_b.m_cmp_status = 2;
            buff_change_list_dic[2].Add(dress_b);
        }
        return buff_change_list_dic;
    }

    /// <summary>
    /// Compares only max values: 1 when the selected is higher, 2 when lower, 0 when equal.
    /// </summary>
    private static int ComPareTwoBuffMinMax(EquipBuffBrief dress, EquipBuffBrief select)
    {
        int status;
        if (select.m_max_num> dress.m_max_num)
        {
            status = 1;

        }
        else if (select.m_max_num < dress.m_max_num)
        {
            status = 2;
        }
        else
        {
            status = 0;
        }

        return status;
    }
    /// <summary>
    /// Same bucketing as CompareTwoEquipBuffChange, but a matched buff reports the size of the
    /// change instead of old and new values: worn 100 and selected 150 gives bucket 1 with 50 in
    /// both min and max. Selected-only and worn-only buffs are added with their own values
    /// unchanged.
    /// </summary>
    public static Dictionary<int, List<EquipBuffBrief>> CompareEquipBuffChange(SvrEquipment select_se, int dress_pos)
    {
        //比较二个装备属性
        Dictionary<int, List<EquipBuffBrief>> buff_change_list_dic = new Dictionary<int, List<EquipBuffBrief>>();
        int i;
        List<EquipBuffBrief> buff_change_list;
        for (i = 0; i < 3; i++)
        {
            buff_change_list = new List<EquipBuffBrief>();
            buff_change_list_dic.Add(i, buff_change_list);
        }
        List<EquipBuffBrief> dress_ebb_list = new List<EquipBuffBrief>();
       
        var dress_se = GetDressSvrEquip(dress_pos);
        if (dress_se.m_id == -1)
        {
            dress_ebb_list = new List<EquipBuffBrief>();
        }
        else
        {
            dress_ebb_list = MergeTwoBuffList(dress_se.m_buff_list, dress_se.m_mystery_buff_list);
        }
        Dictionary<int, EquipBuffBrief> d_ebb_dic = new Dictionary<int, EquipBuffBrief>();
        foreach (var ebb in dress_ebb_list)
        {
            int attr_cateory = BuffInfoModel.GetBuffRewardCategoryById(ebb.m_id);
            {
                d_ebb_dic.Add(ebb.m_id, ebb);
            }
        }

        List<EquipBuffBrief> s_ebb_list_new = MergeTwoBuffList(select_se.m_buff_list, select_se.m_mystery_buff_list);
        int compare_state;
        foreach (var ebb in s_ebb_list_new)
        {
            int attr_cateory = BuffInfoModel.GetBuffRewardCategoryById(ebb.m_id);
                if (d_ebb_dic.ContainsKey(ebb.m_id))
                {
                    var dress_b = d_ebb_dic[ebb.m_id];

                    // ComPareTwoBuff rewrites dress_b in place through ref, so the added copy
                    // holds the difference.
                    compare_state = ComPareTwoBuff(ref dress_b, ebb);
                    buff_change_list_dic[compare_state].Add(dress_b);
                    d_ebb_dic.Remove(ebb.m_id);
                }
                else
                {
                    buff_change_list_dic[1].Add(ebb);
                }

        }
        foreach (var item in d_ebb_dic)
        {
            buff_change_list_dic[2].Add(item.Value);
        }
        return buff_change_list_dic;
    }
    /// <summary>
    /// ECONOMY keeps only PLAYER buff types and MILITARY keeps DRAGON, SPEED, TROOP and ARMY; any
    /// other category logs an error and returns false.
    /// </summary>
    private static bool IsRelevantBuffType(int buff_type, int buff_cateory)
    {
        bool is_relevant = false;
        if (buff_cateory == BuffRewardDisplayCategory.ECONOMY)
        {
            is_relevant = IsBelongEconomyBuff(buff_type);
        }
        else if(buff_cateory == BuffRewardDisplayCategory.MILITARY)
        {
            is_relevant = IsBelongMilitaryBuff(buff_type);
        }
        else
        {
            UnityEngine.Debug.LogError("buff type error !");
        }
        return is_relevant;
    }

    private static bool IsBelongMilitaryBuff(int buff_type)
    {
        bool is_relevant;
        switch (buff_type)
        {
            case EquipBuffType.DRAGON:
            case EquipBuffType.SPEED:
            case EquipBuffType.TROOP:
            case EquipBuffType.ARMY:
                is_relevant = true;
                break;
            default:
                is_relevant = false;
                break;
        }
        return is_relevant;
    }

    private static bool IsBelongEconomyBuff(int buff_type)
    {
        return buff_type == EquipBuffType.PLAYER;
    }
    /// <summary>
    /// Replaces the worn value with the absolute difference from the selected one and sets min to
    /// match; equal values leave max unchanged, so an equal pair keeps its original value rather
    /// than 0.
    /// </summary>
    private static int ComPareTwoBuff(ref EquipBuffBrief dress, EquipBuffBrief select)
    {
        int status;
        if (select.m_max_num > dress.m_max_num)
        {
            status = 1;
            dress.m_max_num = select.m_max_num - dress.m_max_num;

        }
        else if (select.m_max_num < dress.m_max_num)
        {
            status = 2;
            dress.m_max_num = dress.m_max_num - select.m_max_num;
        }
        else
        {
            status = 0;
        }
        dress.m_min_num = dress.m_max_num;
        return status;
    }
    /// <summary>
    /// Returns the first owned equipment whose server pos equals pos, or a value with both ids -1
    /// when nothing is worn there.
    /// </summary>
    public static SvrEquipment GetDressSvrEquip(int pos)
    {
        SvrEquipment svr_equip;
        svr_equip = default(SvrEquipment);
        svr_equip.m_svr_equip_id = -1;
        svr_equip.m_id = -1;
        JSONObject equip_json_list = UserData.GetEquipJsonList();
        if (JSONObject.IsValid(equip_json_list))
        {
            BetterList<string> key_list = equip_json_list.keys;
            for (int i = 0; i < equip_json_list.keys_count; i++)
            {
                string key = key_list[i];
                if ((int)equip_json_list[key]["pos"].l == pos)
                {
                    svr_equip = GetSvrEquipment(long.Parse(key));
                    break;
                }
            }
        }
        return svr_equip;
    }

    /// <summary>
    /// Folds GUARD_1, GUARD_2 and SHOULDER into GUARD; all other values, including 0, pass through
    /// unchanged.
    /// </summary>
    private static int SvrPosToGamePos(int type)
    {
        switch (type)
        {
            case EquipmentType.GUARD_1:
            case EquipmentType.GUARD_2:
            case EquipmentType.SHOULDER:
                type = EquipmentType.GUARD;
                break;
        }
        return type;
    }
    /// <summary>
    /// Adds the second buff's min and max to the first; every other field, including name and time,
    /// comes from the first.
    /// </summary>
    private static EquipBuffBrief MergeTwoBuff(EquipBuffBrief ebb1, EquipBuffBrief ebb2)
    {
        ebb1.m_max_num += ebb2.m_max_num;
        ebb1.m_min_num += ebb2.m_min_num;
        return ebb1;
    }
    /// <summary>
    /// Packs a type and a one-digit level into one id, e.g. type 12 level 3 gives 123;
    /// IdToLevelType reverses it with / 10 and % 10, which only round-trips for levels 0 to 9.
    /// </summary>
    public static int LevelTypelToId(int type, int level)
    {
        return type * 10 + level;
    }
    public static int LevelTypelToId(LevelType lt)
    {
        return LevelTypelToId(lt.m_type, lt.m_level);
    }
    public static LevelType IdToLevelType(int id)
    {
        LevelType lt = new LevelType();
        lt.m_type = id / 10;
        lt.m_level = id % 10;
        return lt;
    }

    private static EquipCost CalEquipBoundsCost(EquipCost ec)
    {
        return CalEquipBoundsCost(ec.m_cost_time, ec.m_cost_gold);
    }
    /// <summary>
    /// Applies the forge-time buff to the time but keeps gold as given, then checks gold against
    /// the player's GOLD resource and prices the instant-finish gems from the resulting cost.
    /// </summary>
    private static EquipCost CalEquipBoundsCost(int time, int gold)
    {
        EquipCost new_ec;
        new_ec = default(EquipCost);
        new_ec.m_cost_time = CalcBounsedTime(time);
        new_ec.m_cost_gold = gold;

        // m_is_gold_meeted must be set before CalNeedGem, which adds a gold-to-gem charge only
        // when gold is short.
        new_ec.m_is_gold_meeted = UserData.GetResoureList()[ResourceIndex.GOLD].m_own >= new_ec.m_cost_gold;
        new_ec.m_cost_gem = CalNeedGem(new_ec);
        return new_ec;
    }
    /// <summary>
    /// Divides by 1 plus the buff in ten-thousandths and rounds up: a time of 3600 with a 2000 buff
    /// gives ceil(3600 / 1.2) = 3000.
    /// </summary>
    private static int CalcBounsedTime(int time)
    {
        int bouns_all = BuffModel.GetTotalBuff(BuffOrCoseType.FORGE_TIME);
        return Mathf.CeilToInt((float)time / (1 + (float)bouns_all / 10000f));
    }

    private static int CalcBounsedGold(int gold)
    {
        int bouns = BuffModel.GetTotalBuff(BuffOrCoseType.FORGE_GOLD);
        return Mathf.CeilToInt((float)gold / (1 + (float)bouns / 10000f));
    }

    /// <summary>
    /// Gems for the time beyond the free instant window, charging for at least 1 even when the
    /// window covers all of it, plus the gem price of the gold when the player lacks it.
    /// </summary>
    private static int CalNeedGem(EquipCost ec)
    {
        int free_time = DataUtil.GetFreeInstantTime();
        int need_time = ec.m_cost_time - free_time;
        if (need_time <= 0)
        {
            need_time = 1;
        }
        int gem = DataUtil.TimeToGem(need_time);
        if (!ec.m_is_gold_meeted)
        {
            gem += DataUtil.SingleResourceToGem(ec.m_cost_gold);
        }
        return gem;
    }


    /// <summary>
    /// Valid soul levels are 1 to 6; anything else logs an error and reports false without querying
    /// research.
    /// </summary>
    public static bool IsMasterSoulResearch(int soul_level)
    {
        bool is_master = false;
        if (soul_level >= 1 && soul_level <= 6)
        {
            int research_id = GetResearchIdBySoulLevel(soul_level);
            is_master = ResearchModel.GetLevel(research_id) > 0;
        }
        else
        {
            UnityEngine.Debug.LogError("soul level invaild : " + soul_level);
        }
        return is_master;
    }

    /// <summary>
    /// Soul level 1 maps to MASTERY_OF_FORGE_1 and each higher level to the following id, so level
    /// 3 is MASTERY_OF_FORGE_1 + 2.
    /// </summary>
    public static int GetResearchIdBySoulLevel(int soul_level)
    {
        return ResearchIndex.MASTERY_OF_FORGE_1 + soul_level - 1;
    }
    #endregion

    #region message
    /// <summary>
    /// Category 0 sends all material ids in key1; other categories send the first material alone in
    /// key2 and the rest in key3. Instant requests send time 0, the gem cost, and gold only when
    /// the player has enough of it, while normal requests send time and gold with no gems. key7
    /// flags mystery forging.
    /// </summary>
    public static MdNetParam RequestComposeEquip(EquipmentBrief1 eb, bool is_instant = false, bool is_mystery = false)
    {
        MdNetParam param = new MdNetParam(Const.s_server_url, "compose_equip");
        param.AddParam("key0", eb.m_ge.m_category);
        if (eb.m_ge.m_category == 0)
        {
            param.AddParam("key1", GetMatterList(eb.m_mat_list));
            param.AddParam("key2", string.Empty);
            param.AddParam("key3", string.Empty);
        }
        else
        {
            param.AddParam("key1", string.Empty);
            param.AddParam("key2", eb.m_mat_list[0].m_id);
            // Removes the first material from eb.m_mat_list itself; the list object is shared with
            // the caller, so it is one item shorter afterwards and a second call with the same
            // list drops another item.
            eb.m_mat_list.RemoveAt(0);
            param.AddParam("key3", GetMatterList(eb.m_mat_list));
        }
        if (is_instant)
        {
            param.AddParam("key4", 0);
            param.AddParam("key5", eb.m_equip_cost.m_cost_gem);
            if (eb.m_equip_cost.m_is_gold_meeted)
            {
                // When gold is short its gem price is already in m_cost_gem (see CalNeedGem), so
                // gold is sent as 0.
                param.AddParam("key6", eb.m_equip_cost.m_cost_gold);
            }
            else
            {
                param.AddParam("key6", 0);
            }

        }
        else
        {
            param.AddParam("key4", eb.m_equip_cost.m_cost_time);
            param.AddParam("key5", 0);
            param.AddParam("key6", eb.m_equip_cost.m_cost_gold);
        }
        param.AddParam("key7", is_mystery ? 1 : 0);
        return param;
    }

    /// <summary>
    /// Overload keyed by equipment and scroll id; its instant branch sends gold in key5 whether or
    /// not the player has enough.
    /// </summary>
    public static MdNetParam RequestComposeEquip(GameEquipment ge, List<Matter> mat_list, EquipCost ec, bool is_instant = false)
    {
        MdNetParam param = new MdNetParam(Const.s_server_url, "compose_equip");
        param.AddParam("key0", ge.m_id);
        param.AddParam("key1", ge.m_scroll_id);
        param.AddParam("key2", GetMatterList(mat_list));
        if (is_instant)
        {
            param.AddParam("key3", 0);
            param.AddParam("key4", ec.m_cost_gem);
            param.AddParam("key5", ec.m_cost_gold);
        }
        else
        {
            param.AddParam("key3", ec.m_cost_time);
            param.AddParam("key4", 0);
            param.AddParam("key5", ec.m_cost_gold);
        }
        return param;
    }

    public static MdNetParam RequestDiscardScrolls(int scroll_id)
    {
        MdNetParam param = new MdNetParam(Const.s_server_url, "scroll_dismiss");
        param.AddParam("key0",scroll_id);
        return param;
    }

    /// <summary>
    /// Joins matter ids with ":" in list order, e.g. ids 101, 102 and 103 give "101:102:103"; an
    /// empty list gives an empty string.
    /// </summary>
    private static string GetMatterList(List<Matter> mat_list)
    {
        string mat_str = string.Empty;
        for (int i = 0; i < mat_list.Count; i++)
        {
            if (i == 0)
            {
                mat_str = mat_list[i].m_id.ToString();
            }
            else
            {
                mat_str = mat_str + ":" + mat_list[i].m_id.ToString();
            }
        }
        return mat_str;
    }

    /// <summary>
    /// 将装备上的水晶取下来，需要使用的道具id,就是要铸造的水晶等级
    /// </summary>
    public static int GetRemoveCrystalItemId(int crystal_id)
    {
        // Only the level digit of the crystal id matters: levels 1 to 3 share one removal item,
        // levels 4, 5 and 6 each have their own, and any other level returns -1.
        LevelType lt = EquipmentModel.IdToLevelType(crystal_id);
        switch (lt.m_level)
        {
            case 1:
            case 2:
            case 3:
                return ItemId.REMOVE_CRYSTAL_0003;
            case 4:
                return ItemId.REMOVE_CRYSTAL_0004;
            case 5:
                return ItemId.REMOVE_CRYSTAL_0005;
            case 6:
                return ItemId.REMOVE_CRYSTAL_0006;
            default:
                return -1;
        }
    }

    /// <summary>
    /// Chooses the server action by matter type; key1 is 1 to compose all at once and 0 for a
    /// single compose.
    /// </summary>
    public static MdNetParam RequestComposeMatter(int mat_type, int mat_id, bool is_compose_all = false)
    {
        MdNetParam param;
        switch (mat_type)
        {
            case MatterType.EQUIPMENT:
                param = new MdNetParam(Const.s_server_url, "compose_material");
                break;
            case MatterType.SOUL_STONE:
                param = new MdNetParam(Const.s_server_url, "compose_soul");
                break;
            case MatterType.EQUIP_CODE:
                param = new MdNetParam(Const.s_server_url, "compose_parts");
                break;
            case MatterType.CRYSTAL:
                param = new MdNetParam(Const.s_server_url, "compose_crystal");
                break;
            case MatterType.SLATE_STONE:
                param = new MdNetParam(Const.s_server_url, "compose_sp_crystal");
                break;
            default:
                param = null;
                UnityEngine.Debug.LogError("matter type error!");
                break;
        }
        param.AddParam("key0", mat_id);
        param.AddParam("key1", is_compose_all ? 1:0);
        return param;
    }
    /// <summary>
    /// Pays with an owned BACKPACK item when there is one (gems 0, item id in key2); otherwise
    /// sends the gem price from GetUnlockGridCostGem and item 0. key1 is the number of grids per
    /// purchase.
    /// </summary>
    public static MdNetParam RequestAddRquipGrid()
    {
        MdNetParam param = new MdNetParam(Const.s_server_url, "add_equip_grid");
        int item_id = ItemId.BACKPACK;
        Item item = ItemModel.GetItemById(item_id);
        if (item.m_own > 0)
        {
            param.AddParam("key0", 0);
            param.AddParam("key2", item_id);
        }
        else
        {
            param.AddParam("key0", GetUnlockGridCostGem());
            param.AddParam("key2", 0);
        }
        param.AddParam("key1", EquipmentType.UNLOCK_COUNT_PER_BUY);
        return param;
    }

    public static MdNetParam RequestPutOnEquip(long svr_equip_id, int pos)
    {
        MdNetParam param = new MdNetParam(Const.s_server_url, "put_on_equip");       
        param.AddParam("key0", svr_equip_id);
        param.AddParam("key1", pos);
        return param;
    }

    public static MdNetParam RequestPutOffEquip(long svr_equip_id, int pos)
    {
        MdNetParam param = new MdNetParam(Const.s_server_url, "put_off_equip");
        param.AddParam("key0", svr_equip_id);
        param.AddParam("key1", pos);
        return param;
    }

    /// <summary>
    /// key3 is always sent as 0 here.
    /// </summary>
    public static MdNetParam RequestInsertCyrstal(long svr_equip_id, int crystal_id, int pos)
    {
        MdNetParam param = new MdNetParam(Const.s_server_url, "crystal_insert");
        param.AddParam("key0", svr_equip_id);
        param.AddParam("key1", crystal_id);
        param.AddParam("key2", pos);
        int type = 0;
        param.AddParam("key3", type);
        return param;
    }

    public static MdNetParam RequestRemoveCyrstal(long svr_equip_id, int pos, int price,int item_id)
    {
        MdNetParam param = new MdNetParam(Const.s_server_url, "crystal_remove");
        param.AddParam("key0", svr_equip_id);
        param.AddParam("key1", pos);
        param.AddParam("key2", price);
        param.AddParam("key3", item_id);
        int type = 0;
        // type 1 is sent for pos at MAX_NORMAL_CRYSGAL_SLOT - 1 and above, and type 0 below it.
        if (pos + 1 >= EquipmentIndex.MAX_NORMAL_CRYSGAL_SLOT)
        {
            type = 1;
        }
        param.AddParam("key4", type);
        return param; 
    }

    public static MdNetParam RequestBuyScroll(ScrollsBrief sb)
    {
        MdNetParam param = new MdNetParam(Const.s_server_url, "buy_scroll_new");
        param.AddParam("key0", sb.m_id);
        param.AddParam("key1", sb.m_cost_gem);
        return param;
    }

    public static MdNetParam RequestDestoryEquip(long svr_equip_id)
    {
        MdNetParam param = new MdNetParam(Const.s_server_url, "equip_destroy");
        param.AddParam("key0", svr_equip_id);        
        return param;
    }
    /// <summary>
    /// Earliest positive end_time among owned equipment; entries with end_time 0 or below are
    /// ignored, and long.MaxValue means nothing is pending.
    /// </summary>
    public static long GetNearestUpdateTime()
    {
        long nearest_time = long.MaxValue;
        JSONObject json_list = UserData.GetEquipJsonList();
        if (JSONObject.IsValid(json_list))
        {
            BetterList<string> key_list = json_list.keys;
            for (int i = 0; i < json_list.keys_count; i++)
            {
                string key = key_list[i];
                long end_time = json_list[key]["end_time"].l;
                if (end_time > 0 && end_time < nearest_time)
                {
                    nearest_time = end_time;
                }
            }
        }
        return nearest_time;
    }
    /// <summary>
    /// True when UserData still holds JSON for this server id.
    /// </summary>
    public static bool CheckSvrEquipValid(long svr_equip_id)
    {
        JSONObject json_data = UserData.GetEquipJson(svr_equip_id);
        if (JSONObject.IsValid(json_data))
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// 根据装备套系系列ID获取该系列下面的装备和奖励类型；
    /// </summary>
    public static List<Reward> GetEquipRewardBySubSeries(int sub_series_id)
    {
        // Builds one level-1, count-1 equipment reward per scroll of the theme that exists and is
        // shown in the store; an unknown theme logs an error and returns an empty list. The
        // description field is filled with the name.
        List<Reward> reward_list = new List<Reward>();
        SubSeriesBrief sb = GetScrollThemeById(sub_series_id);
        if (sb.m_id == -1)
        {
            UnityEngine.Debug.LogError("sub_series_id is invalid");
            return reward_list;
        }
        for (int i = 0; i < sb.m_scrolls_list.Count; i++)
        {
            int scroll_id = sb.m_scrolls_list[i];
            var scroll_b = GetSrollsBriefById(scroll_id);
            if (scroll_b.m_id == -1 || !scroll_b.m_show_store)
            {
                continue;
            }
            GameEquipment ge = GetGameEquipment(scroll_b.m_equip_id);
            Reward reward;
            reward = default(Reward);
            reward.m_id = ge.m_id;
            reward.m_type = RewardType.EQUIPMENT;
            reward.m_level = 1;
            reward.m_num = 1;
            reward.m_name = ge.m_baisc.m_name;
            reward.m_icon_name = ge.m_baisc.m_icon_name;
            reward.m_desc = ge.m_baisc.m_name;
            reward.m_big_icon_name = ge.m_baisc.m_icon_name;
            reward.m_quality_icon = ge.m_baisc.m_quality_icon;
            reward_list.Add(reward);
        }
        return reward_list;
    }
    /// <summary>
    /// Builds the whole scroll bag, a full pass over owned scrolls with requirement checks, and
    /// counts only the forgeable part.
    /// </summary>
    public static int GetForgeSrollsNum()
    {
        return GetSrollsBagBrief().m_forge_srolls_list.Count;
    }
    /// <summary>
    /// Sums the "num" field over every owned scroll entry, so copies count, e.g. entries of 2 and 3
    /// give 5.
    /// </summary>
    public static int GetOwnSrollsNum()
    {
        JSONObject json_data = UserData.GetEquipScrollsJson();
        if (JSONObject.IsValid(json_data))
        {
            int num = 0;
            for (int i = 0; i < json_data.list_count; i++)
            {
                num += json_data[i]["num"].n1;
            }
            return num;
        }
        return 0;
    }

    /// <summary>
    /// Splits owned, store-visible scrolls into forgeable and not yet forgeable lists. A scroll
    /// missing from m_own_scroll_list gets status 1 and is recorded there when is_add is true, so
    /// it reads as new only until a call with is_add. Both lists sort new scrolls first, then
    /// higher display order.
    /// </summary>
    public static SrollsBagBrief GetSrollsBagBrief(bool is_add = false)
    {
        SrollsBagBrief forge_srolls_brief;
        forge_srolls_brief = default(SrollsBagBrief);
        forge_srolls_brief.m_forge_srolls_list = new List<ScrollsBrief>();
        forge_srolls_brief.m_unforge_srolls_list = new List<ScrollsBrief>();
        var json_data = UserData.GetEquipScrollsJson();
        if (JSONObject.IsValid(json_data))
        {          
            var svr_count_dic = json_data.keys;
            foreach (string key in svr_count_dic)
            {
                int svr_id = int.Parse(key);
                var scroll_b = GetSrollsBriefById(svr_id);
                if (!scroll_b.m_show_store)
                {
                    continue;
                }
                if (m_own_scroll_list.Contains(scroll_b.m_id))
                {
                    scroll_b.m_status = 0;
                }
                else
                {
                    scroll_b.m_status = 1;
                    if (is_add)
                    {
                        m_own_scroll_list.Add(scroll_b.m_id);
                    }
                }
                // Forgeability is checked against a freshly parsed requirement list, not the
                // cached GameEquipment.
                bool can_forge = CanForgeEquipById(scroll_b.m_equip_id);
                if (can_forge)
                {
                    forge_srolls_brief.m_forge_srolls_list.Add(scroll_b);
                }
                else
                {
                    forge_srolls_brief.m_unforge_srolls_list.Add(scroll_b);
                }
            }
        }

        forge_srolls_brief.m_forge_srolls_list.Sort(SortScrollsBrief);
        forge_srolls_brief.m_unforge_srolls_list.Sort(SortScrollsBrief);
        return forge_srolls_brief;
    }

    /// <summary>
    /// Descending on both keys: status 1 before 0, then larger display order first.
    /// </summary>
    private static int SortScrollsBrief(ScrollsBrief x, ScrollsBrief y)
    {
        int cmp = y.m_status.CompareTo(x.m_status);
        if (cmp == 0)
        {
            cmp = y.m_display_order.CompareTo(x.m_display_order);
        }
        return cmp;
    }
    /// <summary>
    /// Records every currently owned scroll as seen, so none is reported as new afterwards; with no
    /// scroll data the list is left empty.
    /// </summary>
    public static void ClearScrollStatus()
    {
        var json_data = UserData.GetEquipScrollsJson();
        m_own_scroll_list = new List<int>();
        if (JSONObject.IsValid(json_data))
        {
            var svr_count_dic = json_data.keys;
            foreach (string key in svr_count_dic)
            {
                int svr_id = int.Parse(key);
                m_own_scroll_list.Add(svr_id);
            }
        }
    }

    /// <summary>
    /// Reads the scroll row, the player's count and get time (left at defaults when the player has
    /// none) and the equipment's text and icon. m_show_store is true only when a6 is 1. An unknown
    /// id logs an error and returns m_id -1.
    /// </summary>
    public static ScrollsBrief GetSrollsBriefById(int id)
    {
        ScrollsBrief sb;
        sb = default(ScrollsBrief);
        EquipData.Scroll ss;
        ss = default(EquipData.Scroll);
        if (EquipData.TryScrollById(id, ref ss))
        {
            sb.m_id = id;
            sb.m_equip_id = ss.a1;
            sb.m_cost_gold = ss.a2;
            sb.m_display_order = ss.a3;
            sb.m_scroll_type = new List<int>();
            int j;
            for (j = 0; j < ss.a4.Count; j++)
            {
                sb.m_scroll_type.Add(ss.a4[j]);
            }
            sb.m_scroll_theme = ss.a5;
            sb.m_show_store = ss.a6 == 1 ? true : false;
            sb.m_cost_gem = ss.a7;
            var scroll_count_json = UserData.GetEquipScroll(sb.m_id);
            if (scroll_count_json != null)
            {          
                sb.m_own_num = (int)scroll_count_json["num"].l;
                sb.m_get_time = scroll_count_json["get_time"].l;
            }
            EquipmentBasic eb = ParseGameEquipBasic(sb.m_equip_id);
            sb.m_name = eb.m_name;
            sb.m_desc = eb.m_desc;
            sb.m_icon_name = eb.m_icon_name;
            sb.m_status = 0;
            if (!Const.IS_RELEASE)
            {
                sb.m_name = string.Empty + sb.m_id + "-" + sb.m_name + "-" + sb.m_display_order;
            }
        }
        else
        {
            sb.m_id = -1;
            UnityEngine.Debug.LogError("the scroll id is invalid, id=" + id);
        }
        return sb;
    }

    /// <summary>
    /// Evaluates material requirements against current holdings and folds HeroLv into the overall
    /// result; other requirement types affect neither flag. Each entry is taken out and reinserted
    /// at the same index because Requirement is a value type and the updated copy must be written
    /// back. attr_dic hands out units per item, so two requirements for an item owned once leave
    /// the second unmet. Returns overall met; is_mat_meet covers materials only.
    /// </summary>
    private static bool UpdateRequireList(ref List< Requirement> require_list, ref bool is_mat_meet)
    {
        bool is_meeted = true;
        is_mat_meet = true;
        Dictionary<int, int> attr_dic = new Dictionary<int, int>();
        for (int i = 0; i < require_list.Count; i++)
        {
            var re = require_list[i];
            require_list.RemoveAt(i);
            switch (re.m_type)
            {
                case RequirementType.NormalCrystal:
                case RequirementType.MysteryCrystal:
                case RequirementType.NormalMaterial:
                    int matter_type = RewardTypeToMatterType(re.m_type);
                    int key = LevelTypelToId(re.m_id, matter_type);
                    int own = 0;
                    re.m_own = 0;
                    re.m_name = MatterModel.GetMatterName(matter_type, re.m_id);
                    if (!Const.IS_RELEASE)
                    {
                        re.m_name = LevelTypelToId(re.m_id, MatterLv.MAX) +" "+re.m_name;
                    }
                    // m_own shows total holdings, while m_meeted reflects the units left after
                    // earlier requirements in the list took theirs.
                    own = MatterModel.GetMatterNumByType(matter_type, re.m_id);
                    re.m_own = own;
                    if (own > 0)
                    {
                        own = UpdateTypeNumDic(ref attr_dic, key, own);
                        re.m_meeted = own > 0;
                        if (!re.m_meeted)
                        {
                            is_meeted = false;
                        }
                    }
                    else
                    {
                        re.m_meeted = false;
                        is_meeted = false;
                    }
                    is_mat_meet = is_mat_meet && re.m_meeted;
                    break;
                case RequirementType.HeroLv:
                    // HeroLv keeps the met flag set when the requirement was parsed; it is not
                    // recomputed here.
                    is_meeted = is_meeted && re.m_meeted;
                    break;
            }
            require_list.Insert(i, re);
        }
        return is_meeted;
    }

    /// <summary>
    /// Parses requirements from the table row without evaluating them; an unknown id logs an error
    /// and returns an empty list.
    /// </summary>
    private static List< Requirement> ParseRequireList(int equip_id)
    {
        List< Requirement> re_list = new List< Requirement>();
        EquipData.Equipment equipment;
        equipment = default(EquipData.Equipment);
        bool is_exit = EquipData.TryEquipmentById(equip_id, ref equipment);
        if (is_exit)
        {
            for (int i = 0; i < equipment.c.list.Count; i++)
            {
                re_list.Add(DataUtil.ParseRequire(equipment.c.list[i].list));
            }
        }
        else
        {
            UnityEngine.Debug.LogError("equip_id is invalid, equip_id=" + equip_id);
        }
        return re_list;
    }

    /// <summary>
    /// 判断装备是否可以铸造
    /// </summary>
    public static bool CanForgeEquipById(int equip_id)
    {
        // Returns false for an unknown id, after logging an error.
        bool can_forge = false;
        EquipData.Equipment equipment;
        equipment = default(EquipData.Equipment);
        bool is_exit = EquipData.TryEquipmentById(equip_id, ref equipment);
        if (is_exit)
        {
            List< Requirement> re_list = new List< Requirement>();

            for (int i = 0; i < equipment.c.list.Count; i++)
            {
                re_list.Add(DataUtil.ParseRequire(equipment.c.list[i].list));
            }
            
            bool mat_meeted = true;
            can_forge = UpdateRequireList(ref re_list, ref mat_meeted);
        }
        else
        {
            UnityEngine.Debug.LogError("equip_id is invalid, equip_id=" + equip_id);
        }
        return can_forge;
    }

    /// <summary>
    /// Full forge preview for one scroll: equipment data, default materials, cost, success chances
    /// and the best chance index. A missing scroll, missing equipment, or a scroll not shown in the
    /// store (unless force_get) returns with m_sb.m_id -1. It can be forged only when requirements
    /// are met and at least one scroll is owned.
    /// </summary>
    public static ScrollsEquipBrief GetScrollsEquipBriefById(int id,bool force_get = false)
    {
        ScrollsEquipBrief seb;
        seb = default(ScrollsEquipBrief);
        seb.m_sb = GetSrollsBriefById(id); 
        if (seb.m_sb.m_id == -1 || (!seb.m_sb.m_show_store && !force_get))
        {
            seb.m_sb.m_id = -1;
            return seb;
        }
        seb.m_ge = GetGameEquipment(seb.m_sb.m_equip_id); 
        if (seb.m_ge.m_id == -1)
        {
            seb.m_sb.m_id = -1;
            return seb;
        }
        seb.m_forge_chance_list = new List<float>();
        seb.m_mat_list = CalDefaultMatterList(seb.m_ge.m_require_list);
        seb.m_equip_cost = GetEquipCost(seb.m_mat_list, seb.m_ge.m_id);
        seb.m_max_chance_index = 0;
        seb.m_can_forge = seb.m_ge.m_is_meeted && seb.m_sb.m_own_num >0;
        if (seb.m_ge.m_is_meeted)
        {
            seb.m_forge_chance_list = GetEquipForgeChance(seb.m_mat_list);
        }
        else
        {
            // Without met requirements the chance list is MatterLv.MAX + 1 zeros, for which
            // GetMaxChanceIndex returns the last index.
            for (int j = 0; j <= MatterLv.MAX; j++)
            {
                seb.m_forge_chance_list.Add(0);
            }
        }
        seb.m_max_chance_index = GetMaxChanceIndex(seb.m_forge_chance_list);
        return seb;
    }
    /// <summary>
    /// Skips invalid or hidden scrolls and sorts the rest with SortScrollsEquipList.
    /// </summary>
    public static List<ScrollsEquipBrief> GetScrollsEquipBriefList(List<int> id_list)
    {
        List<ScrollsEquipBrief> se_brief = new List<ScrollsEquipBrief>();       
        for (int i = 0; i < id_list.Count; i++)
        {
            ScrollsEquipBrief seb = GetScrollsEquipBriefById(id_list[i]);
            if (seb.m_sb.m_id == -1||!seb.m_sb.m_show_store)
            {
                continue;
            }
            se_brief.Add(seb);
        }
        se_brief.Sort(SortScrollsEquipList);
        return se_brief;
    }

    //查找玩家拥有的所有图纸
    public static List<ScrollsEquipBrief> GetOwnScrollsEquipBriefList()
    {
        // force_get includes owned scrolls hidden from the store; the result is ordered newest
        // get_time first.
        List<ScrollsEquipBrief> own_scrolls_list = new List<ScrollsEquipBrief>();
        var json_data = UserData.GetEquipScrollsJson();
        if (JSONObject.IsValid(json_data))
        {
            var svr_count_dic = json_data.keys;
            foreach (string key in svr_count_dic)
            {
                int svr_id = int.Parse(key);
                ScrollsEquipBrief seb = GetScrollsEquipBriefById(svr_id,true);
                if (seb.m_sb.m_id == -1)
                {
                    continue;
                }
                own_scrolls_list.Add(seb);
            }
        }
        own_scrolls_list.Sort(SortOwnScrollsEquipList);
        return own_scrolls_list;
    }

    /// <summary>
    /// Forgeable scrolls first, then larger display order first.
    /// </summary>
    public static int SortForgeScrollsEquipList(ScrollsEquipBrief x, ScrollsEquipBrief y)
    {
        int result = 0;
        if (x.m_can_forge != y.m_can_forge)
        {
            result = y.m_can_forge.CompareTo(x.m_can_forge);
        }
        else
        {
            result = y.m_sb.m_display_order.CompareTo(x.m_sb.m_display_order);
        }
        return result;
    }
    private static int SortOwnScrollsEquipList(ScrollsEquipBrief x, ScrollsEquipBrief y)
    {
        return y.m_sb.m_get_time.CompareTo(x.m_sb.m_get_time);
    }

    /// <summary>
    /// Scrolls the player can afford with current gems come first. With equal affordability, flag 1
    /// (materials or dragon level unmet) sorts before flag 0, then larger display order first. Gems
    /// are read from UserData on every comparison.
    /// </summary>
    private static int SortScrollsEquipList(ScrollsEquipBrief x, ScrollsEquipBrief y)
    {
        long total_gem = UserData.GetGems();
        int x_flag = total_gem < x.m_sb.m_cost_gem ? 0 : 1;
        int y_flag = total_gem < y.m_sb.m_cost_gem ? 0 : 1;
        int result = 0;
        if (x_flag != y_flag)
        {
            result = y_flag.CompareTo(x_flag);
        }
        else
        {
            int x_require_flag = x.m_ge.m_is_mat_meeted && x.m_ge.m_is_dragon_lv_meeted ? 0 : 1;
            int y_require_flag = y.m_ge.m_is_mat_meeted && y.m_ge.m_is_dragon_lv_meeted ? 0 : 1;
            if (x_require_flag != y_require_flag)
            {
                result = y_require_flag.CompareTo(x_require_flag);
            }
            else
            {
                result = y.m_sb.m_display_order.CompareTo(x.m_sb.m_display_order);
            }
        }
        return result;        
    }

    /// <summary>
    /// Rebuilds each entry from its scroll id so the previews reflect current holdings; invalid or
    /// hidden scrolls are dropped, and sorting is skipped when is_sort is false.
    /// </summary>
    public static List<ScrollsEquipBrief> GetScrollsEquipBriefList(List<ScrollsEquipBrief> scrolls_equip_list, bool is_sort = true)
    {
        List<ScrollsEquipBrief> se_brief = new List<ScrollsEquipBrief>();
        for (int i = 0; i < scrolls_equip_list.Count; i++)
        {
            ScrollsEquipBrief seb;
            var item = scrolls_equip_list[i];
            seb = GetScrollsEquipBriefById(item.m_sb.m_id);
            if (seb.m_sb.m_id == -1 || !seb.m_sb.m_show_store)
            {
                continue;
            }          
            se_brief.Add(seb);
        }
        if (is_sort)
        {
            se_brief.Sort(SortScrollsEquipList);
        }
        return se_brief;
    }

    /// <summary>
    /// One filter group per type from TYPE_POS to TYPE_STATUS, each starting with every item
    /// selected and m_all_selected true, which IsFilter treats as no restriction.
    /// </summary>
    public static List<FilterContent> GetFilterContentList()
    {        
        var fc_list = new List<FilterContent>();
        for (int i = FilterContentType.TYPE_POS; i <= FilterContentType.TYPE_STATUS; i++)
        {
            FilterContent fc;
            fc = default(FilterContent);
            fc.m_type = i;
            fc.m_all_selected = true;
            fc.m_name = GetFilterContentName(fc.m_type);
            fc.m_filter_list = GetFilterItemsByType(fc.m_type, fc.m_all_selected);
            fc_list.Add(fc);
        }
        return fc_list;
    }

    private static string GetFilterContentName(int type)
    {
        string name = string.Empty;
        switch (type)
        {
            case FilterContentType.TYPE_POS:
                name = DocmData.GetLabel(49308);
                break;
            case FilterContentType.TYPE_TREANSURE:
                name = DocmData.GetLabel(49309);
                break;
            case FilterContentType.TYPE_STATUS:
                name = DocmData.GetLabel(49310);
                break;
        }
        return name;
    }

    /// <summary>
    /// 根据不同的过滤器类型，解析出对应过滤器的多个项，这些项都在一行的横向滚动列表中进行显示 ，支持多选和单选
    /// </summary>
    private static List<FilterItem> GetFilterItemsByType(int type,bool select = true)
    {
        // Position items run from POS_ALL to POS_GUARD and treasure items from TREANSURE_ALL to
        // TREANSURE_FULL_SCREEN, with the ALL entry named by label 49313 and the rest by localized
        // tables; status has exactly two items, can forge and cannot forge.
        List<FilterItem> fi_list = new List<FilterItem>();
        int i;
        FilterItem fi;
        switch (type)
        {
            case FilterContentType.TYPE_POS:
                for (i = FilterContentType.POS_ALL; i <= FilterContentType.POS_GUARD; i++)
                {
                    fi = default(FilterItem);
                    fi.m_id = i;
                    fi.m_selected = select;
                    
                    if (fi.m_id == FilterContentType.POS_ALL)
                    {
                        fi.m_name = DocmData.GetLabel(49313);
                    }
                    else
                    {
                        DocmBaseData.EquipmentParts ep;
                        ep = default(DocmBaseData.EquipmentParts);
                        if (DocmData.TryEquipmentPartsById(fi.m_id, ref ep))
                        {
                            fi.m_name = ep.name;
                        }
                        else
                        {
                            fi.m_name = "parts name : " + fi.m_id + " not exist";
                        }
                    }
                    fi_list.Add(fi);
                }
                break;
            case FilterContentType.TYPE_TREANSURE:
                for (i = FilterContentType.TREANSURE_ALL; i <= FilterContentType.TREANSURE_FULL_SCREEN; i++)
                {
                    fi = default(FilterItem);
                    fi.m_id = i;
                    fi.m_selected = select;
                    if (fi.m_id == FilterContentType.TREANSURE_ALL)
                    {
                        fi.m_name = DocmData.GetLabel(49313);
                    }
                    else
                    {
                        DocmBaseData.BuffEquipFunc bef;
                        bef = default(DocmBaseData.BuffEquipFunc);
                        if(DocmData.TryBuffEquipFuncById(fi.m_id, ref bef))
                        {
                            fi.m_name = bef.name;
                        }
                        else
                        {
                            fi.m_name = "buff_equip_func name : " + fi.m_id + " not exist";
                        }
                    }
                    fi_list.Add(fi);
                }
                break;
            case FilterContentType.TYPE_STATUS:
                fi = default(FilterItem);
                fi.m_id = FilterContentType.STATUS_CAN_FORGE;
                fi.m_selected = select;
                fi.m_name = DocmData.GetLabel(49312);
                fi_list.Add(fi);

                fi = default(FilterItem);
                fi.m_id = FilterContentType.STATUS_CAN_NOT_FORGE;
                fi.m_selected = select;
                fi.m_name = DocmData.GetLabel(49311);
                fi_list.Add(fi);
                break;
        }
        return fi_list;
    }
    /// <summary>
    /// Previews every scroll in the table that is shown in the store; a null dictionary yields an
    /// empty list.
    /// </summary>
    public static List<ScrollsEquipBrief> GetScrollsList()
    {
        List<ScrollsEquipBrief> se_brief = new List<ScrollsEquipBrief>();
        var tfaDct = EquipData.GetScrollDict();
        if (tfaDct != null)
        {
            foreach (var item in tfaDct)
            {
                ScrollsEquipBrief seb = GetScrollsEquipBriefById(item.Key);
                if (seb.m_sb.m_id == -1 || !seb.m_sb.m_show_store)
                {
                    continue;
                }

                se_brief.Add(seb);
            }
        }

        se_brief.Sort(SortScrollsEquipList);
        return se_brief;
    }
    /// <summary>
    /// Keeps scrolls whose equipment has at least one of the listed buff attributes; an empty
    /// attribute list keeps none. Order follows GetScrollsList.
    /// </summary>
    public static List<ScrollsEquipBrief> FilterScrollsEquipBriefList(List<int> atrr_list)
    {
        List<ScrollsEquipBrief> se_list = GetScrollsList();
        List<ScrollsEquipBrief> se_brief = new List<ScrollsEquipBrief>();
        for (int i = 0; i < se_list.Count; i++)
        {
            ScrollsEquipBrief seb = se_list[i];
            for (int j = 0; j < atrr_list.Count; j++)
            {
                if (seb.m_ge.m_buff_attr_dic.Contains(atrr_list[j]))
                {
                    se_brief.Add(seb);
                    break;
                }
            }
        }
        return se_brief;
    }
    /// <summary>
    /// A null or empty filter returns the input list itself. Otherwise only selected items count,
    /// and an equipment stays if its buff attributes contain any of them; when none is selected the
    /// result is empty.
    /// </summary>
    public static List<SvrEquipment> FilterSvrEquipBriefList(List<SvrEquipment> equip_list, List<FilterItem> atrr_list)
    {
        if (atrr_list == null || atrr_list.Count == 0)
        {
            return equip_list;
        }
        List<FilterItem> fi_list = new List<FilterItem>();
        for (int i = 0; i < atrr_list.Count; i++)
        {
            var fi = atrr_list[i];
            if (fi.m_selected)
            {
                fi_list.Add(atrr_list[i]);
            }
        }
        List<SvrEquipment> se_brief = new List<SvrEquipment>();
        for (int i = 0; i < equip_list.Count; i++)
        {
            var se = equip_list[i];
            for (int j = 0; j < fi_list.Count; j++)
            {
                if (se.m_ge.m_buff_attr_dic.Contains(fi_list[j].m_id))
                {
                    se_brief.Add(se);
                    break;
                }
            }
        }
        return se_brief;
    }

    public static List<ScrollsEquipBrief> FilterScrollsEquipBriefList(List<ScrollsEquipBrief> equip_list, List<FilterItem> atrr_list)
    {
        if (atrr_list == null || atrr_list.Count == 0)
        {
            return equip_list;
        }
        List<FilterItem> fi_list = new List<FilterItem>();
        for (int i = 0; i < atrr_list.Count; i++)
        {
            var fi = atrr_list[i];
            if (fi.m_selected)
            {
                fi_list.Add(atrr_list[i]);
            }
        }
        List<ScrollsEquipBrief> se_brief = new List<ScrollsEquipBrief>();
        for (int i = 0; i < equip_list.Count; i++)
        {
            var se = equip_list[i];
            for (int j = 0; j < fi_list.Count; j++)
            {
                if (se.m_ge.m_buff_attr_dic.Contains(fi_list[j].m_id))
                {
                    se_brief.Add(se);
                    break;
                }
            }
        }
        return se_brief;
    }
    /// <summary>
    /// Applies IsFilter to each preview and sorts the survivors with SortScrollsEquipList.
    /// </summary>
    public static List<ScrollsEquipBrief> FilterScrollsEquipBriefList(List<FilterContent> fc_list, List<ScrollsEquipBrief> seb_list,int buff_func_attr = 0)
    {
        List<ScrollsEquipBrief> se_brief = new List<ScrollsEquipBrief>();
        for (int i = 0; i < seb_list.Count; i++)
        {
            var se = seb_list[i];
            bool is_filter = IsFilter(fc_list, se,buff_func_attr);
            if (is_filter)
            {
                se_brief.Add(se);
            }

        }
        se_brief.Sort(SortScrollsEquipList);
        return se_brief;
    }
    /// <summary>
    /// Groups combine with AND and items within a group with OR; a group with m_all_selected is
    /// skipped. Position matches the equipment position, treasure matches buff attributes while
    /// ignoring the item equal to buff_func_attr when it is non-zero, and status compares with
    /// m_can_forge. A group with nothing selected rejects every scroll.
    /// </summary>
    private static bool IsFilter(List<FilterContent> fc_list, ScrollsEquipBrief seb,int buff_func_attr = 0)
    {
        for (int i = 0; i < fc_list.Count; i++)
        {
            var fc = fc_list[i];
            if (fc.m_all_selected)
            {
                continue;
            }
            bool is_match = false;
            switch (fc.m_type)
            {
                case FilterContentType.TYPE_POS:
                    for (int j = 0; j < fc.m_filter_list.Count; j++)
                    {
                        var fi = fc.m_filter_list[j];
                        if (fi.m_selected && fi.m_id == seb.m_ge.m_pos)
                        {
                            is_match = true;
                            break;
                        }
                    }
                    break;
                case FilterContentType.TYPE_TREANSURE:
                    for (int j = 0; j < fc.m_filter_list.Count; j++)
                    {
                        var fi = fc.m_filter_list[j];
                        if (buff_func_attr != 0 && fi.m_id == buff_func_attr)
                        {
                            continue;
                        }
                        if (fi.m_selected && seb.m_ge.m_buff_attr_dic.Contains(fi.m_id))
                        {
                            is_match = true;
                            break;
                        }
                    }
                    break;
                case FilterContentType.TYPE_STATUS:
                    for (int j = 0; j < fc.m_filter_list.Count; j++)
                    {
                        var fi = fc.m_filter_list[j];
                        bool is_forge = fi.m_id == FilterContentType.STATUS_CAN_FORGE ? true : false;
                        if (fi.m_selected && is_forge == seb.m_can_forge)
                        {
                            is_match = true;
                            break;
                        }
                    }
                    break;
            }
            if (!is_match)
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// True when any buff in any group carries the given equip attribute.
    /// </summary>
    private static bool FilerBuffEquipAttr(int buff_equip_attr, List<List<EquipBuffBrief>> buff_list)
    {
        for (int i = 0; i < buff_list.Count; i++)
        {
            for (int j = 0; j < buff_list[i].Count; j++)
            {
                var buff = buff_list[i][j];
                if (buff_equip_attr == buff.m_buff_equip_attr)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns a copy so callers can change the list without touching the shared one.
    /// </summary>
    public static List<FilterItem> GetFilterList()
    {
        List<FilterItem> fc_list = new List<FilterItem>();
        fc_list.AddRange(m_filter_item_list);
        return fc_list;
    }

    /// <summary>
    /// Shared treasure filter state, replaced in place by SetFilterList and ResetFilterList.
    /// </summary>
    public static List<FilterItem> m_filter_item_list = new List<FilterItem>();
    public static void SetFilterList(List<FilterItem> fi_list)
    {
        m_filter_item_list.Clear();
        m_filter_item_list.AddRange(fi_list);
    }
    /// <summary>
    /// Rebuilds ids 1 to TREANSURE_FULL_SCREEN with only TREANSURE_NULL selected, and returns the
    /// shared list itself rather than a copy, so edits by the caller change the stored filter.
    /// </summary>
    public static List<FilterItem> ResetFilterList()
    {
        m_filter_item_list.Clear();
        for (int j = 1; j <= FilterContentType.TREANSURE_FULL_SCREEN; j++)
        {
            FilterItem fi = new FilterItem();
            fi.m_id = j;
            fi.m_selected = false;
            if (j == FilterContentType.TREANSURE_NULL)
            {
                fi.m_selected = true;
            }
            if (fi.m_id == FilterContentType.TREANSURE_ALL)
            {
                fi.m_name = DocmData.GetLabel(49313);
            }
            else
            {
                DocmBaseData.BuffEquipFunc bef;
                bef = default(DocmBaseData.BuffEquipFunc);
                if (DocmData.TryBuffEquipFuncById(fi.m_id, ref bef))
                {
                    fi.m_name = bef.name;
                }
                else
                {
                    fi.m_name = "buff_equip_func name : " + fi.m_id + " not exist";
                }
            }
            m_filter_item_list.Add(fi);
        }
        return m_filter_item_list;
    }

    /// <summary>
    /// Copies each group and its item list so the copy can be edited without changing the original;
    /// FilterItem values are copied along with the list.
    /// </summary>
    public static List<FilterContent> GetNewFilterContent(List<FilterContent> fc_list)
    {
        List<FilterContent> new_fc_list = new List<FilterContent>();
        foreach (var old_fc in fc_list)
        {
            FilterContent new_fc;
            new_fc = default(FilterContent);
            new_fc.m_type = old_fc.m_type;
            new_fc.m_all_selected = old_fc.m_all_selected;
            new_fc.m_name = old_fc.m_name;
            new_fc.m_filter_list = new List<FilterItem>();
            new_fc.m_filter_list.AddRange(old_fc.m_filter_list);
            new_fc_list.Add(new_fc);
        }
        return new_fc_list;
    }
    /// <summary>
    /// Widths for the quality bar, one per chance entry, with 0 for the leading entry. With no
    /// positive chance the length is shared evenly over Count - 1 entries; otherwise 60% is shared
    /// evenly and 40% is split by chance * 0.01. Example with 4 entries and 500: all zero gives 166
    /// each; with positive chances each width is round(100 + 200 * chance * 0.01), since round(300
    /// / 3) = 100.
    /// </summary>
    public static List<int> GetQualityBgSize(List<float> forge_chance_list,int total_len = 500)
    {
        List<int> len_list = new List<int>();
        bool b_break = false;
        foreach (float item in forge_chance_list)
        {
            b_break = item > 0;
            if (b_break)
            {
                break;
            }
        }
        int average = forge_chance_list.Count - 1;
        int avage_width = total_len / (average);
        if (b_break)
        {
            avage_width = Mathf.RoundToInt(total_len*0.6f / (average));
        }
        len_list.Add(0);
        for (int i = 1; i < forge_chance_list.Count; i++)
        {
            if (!b_break)
            {
                len_list.Add(avage_width);
            }
            else
            {
                len_list.Add(Mathf.RoundToInt(avage_width + total_len * 0.4f * forge_chance_list[i] * 0.01f));
            }
        }
        return len_list;
    }
    /// <summary>
    /// POS_ALL returns the input list unchanged and unsorted; otherwise keeps scrolls at that
    /// position and sorts them unless need_sort is false.
    /// </summary>
    public static List<ScrollsEquipBrief> FilterScrollsEquipBriefList(int equip_pos, List<ScrollsEquipBrief> seb_list, bool need_sort = true)
    {
        List<ScrollsEquipBrief> se_brief = new List<ScrollsEquipBrief>();
        if (equip_pos == FilterContentType.POS_ALL)
        {
            return seb_list;
        }
        for (int i = 0; i < seb_list.Count; i++)
        {
            var se = seb_list[i];
            if (equip_pos == FilterContentType.POS_ALL || (se.m_ge.m_pos== equip_pos))
            {
                se_brief.Add(se);
                continue;
            } 
        }
        if (need_sort)
        {
            se_brief.Sort(SortScrollsEquipList);
        }
        return se_brief;
    }
    /// <summary>
    /// 铸造装备最小时间
    /// </summary>
    public static int GetForgeMinTime()
    {
        // Reads field a18 of the dragon data; 0 when that data is absent, so GetEquipCost then
        // applies no minimum.
        GameBaseData.Dragon DragonBase;
        DragonBase = default(GameBaseData.Dragon);
        int time = 0;
        if(GameData.TryGetDragon(ref DragonBase))
        {
            time = DragonBase.a18;
        } 
        return time;
    }
    /// <summary>
    /// 获取铸造原料时间系数
    /// </summary>
    public static int GetMaterialTimeRate(int lv)
    {        
        // Rates come from the a20 list by 1-based level, and a level above its length uses the
        // last entry; 0 when dragon data is absent.
        GameBaseData.Dragon DragonBase;
        DragonBase = default(GameBaseData.Dragon);
        int time = 0;
        if (GameData.TryGetDragon(ref DragonBase))
        {
            if (lv > DragonBase.a20.Count)
            {
                lv = DragonBase.a20.Count;
            }
            time = DragonBase.a20[lv - 1];
        }
        return time;
    }
    /// <summary>
    /// 根据装备等级获取原料个数要求
    /// </summary>
    public static int GetMaxMaterialCountByLv(int lv)
    {
        // a19 holds threshold pairs checked in order: the first pair whose first value is at least
        // lv supplies the count. Example pairs (10, 2), (20, 3): level 15 gives 3. No match, or no
        // dragon data, gives 1000.
        GameBaseData.Dragon DragonBase;
        DragonBase = default(GameBaseData.Dragon);
        int count = 1000;
        if (GameData.TryGetDragon(ref DragonBase))
        {
            for (int i = 0; i < DragonBase.a19.Count; i++)
            {
                if(lv<=DragonBase.a19[i].list[0])
                {
                    return DragonBase.a19[i].list[1];
                }
            }
        }
        return count;
    }
    #endregion
}

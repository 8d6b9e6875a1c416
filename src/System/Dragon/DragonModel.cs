/*
 * Reads the player's dragon from server JSON tables and user data, turns it into brief, detail,
 * equipment and buff objects for the UI, answers level-up and weakness questions, and builds
 * MdNetParam requests for dragon actions. GetSelfDragonDetail and GetOhterDragonDetail both feed
 * ParseDragonDetail. Equipment lists come from GetDragonEquipPosInfo plus ParseDragonSvrEquipment,
 * and GetDragonBuffList sums those equipment buffs with skill buffs. Every level check compares
 * experience against GetDragonLevelExp, whose per-level thresholds are cumulative. State is
 * static: a cached self detail, the table sequence number it was parsed at, and two UI flags.
 */
using System.Collections.Generic;
using EMatterType = MatterType;

public class DragonModel
{
    // the dragon's status (DRAGON_STATUS) once it is unlocked and at home
    public const int DRAGON_STATUS_UNLOCK = (int)DRAGON_STATUS.NORMAL;

    /// <summary>
    /// Sequence number of the svr_player table when m_dragon_detail was last parsed. It starts at
    /// 0, so the first table with a higher sequence triggers a parse.
    /// </summary>
    static long m_user_update_seq = 0;

    /// <summary>
    /// Cached result of GetSelfDragonDetail, replaced only when the svr_player table's sequence
    /// number moves past m_user_update_seq.
    /// </summary>
    static DragonDetail m_dragon_detail;

    /// <summary>
    /// Backing field for UpgradeShowing; it starts false and changes only through the property.
    /// </summary>
    static bool m_upgrade_showing = false;
    public static bool UpgradeShowing
    {
        get
        {
            return m_upgrade_showing;
        }
        set
        {
            m_upgrade_showing = value;
        }
    }
    public static bool DragonFighting { get; set; } = false;
    /// <summary>
    /// Clears DragonFighting when the given item's function type is dragon experience; other items
    /// leave the flag unchanged. The item is looked up only while the flag is set.
    /// </summary>
    public static void CheckDragonFighting(int item_id)
    {
        if (DragonFighting)
        {
            Item item = ItemModel.GetItemById(item_id);
            if (item.m_function_type == (int)EFunctionType.dragonExp)
                DragonFighting = false;
        }
    }
    public static string m_dragon_item_name = "hero_img";
    public static string m_dragon_item_path = "animation/hero/";

    /// <summary>
    /// Attaches a new DragonUpgradeTipHelper to the manager object; Unity's AddComponent adds
    /// another instance on every call.
    /// </summary>
    public static void Init()
    {
        Manager.GetManagerObj().AddComponent<DragonUpgradeTipHelper>();
    }

    /// <summary>
    /// Sends the dragon's current level as key0. The level comes from the cached detail of
    /// GetSelfDragonDetail, not from the dragon JSON read by GetSelfDragonLevel.
    /// </summary>
    public static MdNetParam RequestCollectLevelUpReward()
    {
        MdNetParam param_data = new MdNetParam(Const.s_server_url,
            "dragon_level_up", 0);
        int level = DragonModel.GetSelfDragonDetail().m_level;
        param_data.AddParam("key0", level);
        return param_data;
    }

    /// <summary>
    /// Builds a brief from values the caller supplies; the same icon id gives both the small and
    /// the large icon name.
    /// </summary>
    public static DragonBrief GetDragonBrief(string name, int icon_id, int level)
    {
        DragonBrief brief = new DragonBrief();
        brief.m_name = name;
        brief.m_level = level;
        brief.m_icon_name = DataUtil.GetIconName(ICON_TYPE.DRAGON_SMALL, icon_id);
        brief.m_icon_big = DataUtil.GetIconName(ICON_TYPE.DRAGON, icon_id);
        return brief;
    }

    /// <summary>
    /// Reads the brief straight from the user's dragon JSON; when that JSON is null the brief comes
    /// back with default fields.
    /// </summary>
    public static DragonBrief GetSelfDragonBrief()
    {
        DragonBrief brief = new DragonBrief();
        JSONObject dragon_json = UserData.GetDragonJson();
        if (dragon_json == null)
            return brief;
        brief.m_name = dragon_json["name"].str;
        brief.m_icon_id = (int)dragon_json["avatar"].l;
        brief.m_icon_name = DataUtil.GetIconName(ICON_TYPE.DRAGON_SMALL, brief.m_icon_id);
        brief.m_icon_big = DataUtil.GetIconName(ICON_TYPE.DRAGON, brief.m_icon_id);
        brief.m_level = (int)dragon_json["lv"].l;
        return brief;
    }

    /// <summary>
    /// Returns the cached detail unless svr_player has a newer sequence number and holds a dragon
    /// entry; then it reparses, stamps the player's uid and records the sequence. A missing table
    /// or one without a dragon returns the previous cache, which may still be unset. Example: cache
    /// seq 4 and table seq 5 reparses; a later call with the table still at seq 5 reuses the cache.
    /// </summary>
    public static DragonDetail GetSelfDragonDetail()
    {
        DataTable dt = DataManager.GetTable("svr_player");
        if (dt == null || m_user_update_seq >= dt.m_seq_num)
            return m_dragon_detail;
        if (!dt.m_data.HasField("dragon"))
            return m_dragon_detail;
        m_dragon_detail = ParseDragonDetail(dt.m_data["dragon"]);
        m_dragon_detail.m_user_id = (int)dt.m_data["uid"].l;
        m_user_update_seq = dt.m_seq_num;
        return m_dragon_detail;
    }
    /// <summary>
    /// Builds the detail of the first player in svr_player_info_list; a missing or empty table
    /// yields a new, unfilled DragonDetail rather than null.
    /// </summary>
    public static DragonDetail GetOhterDragonDetail()
    {
        DataTable dt = DataManager.GetTable("svr_player_info_list");
        DragonDetail dragon_detail = new DragonDetail();
        if (dt != null)
        {
            JSONObject data = dt.m_data;
            if (data.list_count > 0)
            {
                dragon_detail = ParseDragonDetail(data[0]["dragon"]);
                dragon_detail.m_user_id = (int)data[0]["uid"].l;
            }
        }
        return dragon_detail;
    }
    /// <summary>
    /// Fills a DragonDetail from one dragon JSON object. The level cap comes from the total of the
    /// max-level buff, not from the JSON.
    /// </summary>
    static DragonDetail ParseDragonDetail(JSONObject json)
    {
        DragonDetail detail = new DragonDetail();
        detail.m_name = json["name"].str;
        detail.m_level = (int)json["lv"].l;
        detail.m_top_level = BuffModel.GetTotalBuff((int)BUFF_TYPE.kDragonMaxLevelChange);
        detail.m_exp = (int)json["exp"].l;
        // Level 0 is logged as an error and leaves both experience fields at their defaults.
        if (detail.m_level == 0)
        {
            Debuger.LogError("GetSelfHeroDetail: error hero level");
        }
        else if (detail.m_level < detail.m_top_level)
        {
            // Below the cap the values show progress inside the current level, since thresholds
            // are cumulative. Example: threshold 500 for level 3, 900 for level 4 and exp 650 give
            // next 400 and current 150.
            detail.m_next_level_exp = GetDragonLevelExp(detail.m_level + 1) - GetDragonLevelExp(detail.m_level);
            detail.m_cur_level_exp = detail.m_exp - GetDragonLevelExp(detail.m_level);
        }
        else
        {
            // At or above the cap both values equal the current level's threshold, so a progress
            // ratio reads as full.
            detail.m_next_level_exp = GetDragonLevelExp(detail.m_level);
            detail.m_cur_level_exp = detail.m_next_level_exp;
        }
        detail.m_icon_id = (int)json["avatar"].l;
        detail.m_icon_name = DataUtil.GetIconName(ICON_TYPE.DRAGON_SMALL, detail.m_icon_id);
        detail.m_icon_big = DataUtil.GetIconName(ICON_TYPE.DRAGON, detail.m_icon_id);
        detail.m_status = (int)json["status"].l;
        detail.m_equip_json = json["equip"];
        // Captor data is read only for captured, released or can-kill statuses, and only when
        // capture_info is present, valid and non-empty; otherwise m_hero_captor_brief is left as
        // constructed.
        if (detail.m_status == (int)EHeroStatus.CAPTURED
            || detail.m_status == (int)EHeroStatus.RELEASED
            || detail.m_status == (int)EHeroStatus.CANKILL)
        {
            if (json.HasField("capture_info") && JSONObject.IsValid(json["capture_info"]) 
                && json["capture_info"].list_count > 0)
            {
                detail.m_hero_captor_brief.m_uid = json["capture_info"]["uid"].l;
                detail.m_hero_captor_brief.m_alliance_nickname = json["capture_info"]["al_nick"].str;
                detail.m_hero_captor_brief.m_playr_name = json["capture_info"]["uname"].str;
                detail.m_hero_captor_brief.m_join_time = json["capture_info"]["join_time"].l;
                detail.m_hero_captor_brief.m_can_kill_time = json["capture_info"]["can_kill_time"].l;
                detail.m_hero_captor_brief.m_auto_release_time = json["capture_info"]["auto_release_time"].l;
                detail.m_hero_captor_brief.m_pos_id = (int)json["capture_info"]["pos"].l;
                
                // A missing sid is filled with the player's own server id.
                if (json["capture_info"].HasField("sid"))
                {
                    detail.m_hero_captor_brief.m_sid = (int)json["capture_info"]["sid"].l;
                }
                else
                {
                    detail.m_hero_captor_brief.m_sid = UserData.GetServerId();
                }
                // m_can_kill is true when the server's can_kill value is 0 and false for any other
                // value.
                detail.m_hero_captor_brief.m_can_kill = (int)json["capture_info"]["can_kill"].l == 0;
                // For a released dragon that cannot be killed, the kill time is replaced by the
                // join time.
                if (detail.m_status == (int)EHeroStatus.RELEASED 
                    && !detail.m_hero_captor_brief.m_can_kill)
                {
                    detail.m_hero_captor_brief.m_can_kill_time = detail.m_hero_captor_brief.m_join_time;
                }

                // ksid falls back to the player's own kingdom id in the same way that sid falls
                // back to the server id.
                if (json["capture_info"].HasField("ksid"))
                {
                    detail.m_hero_captor_brief.m_ksid = (int)json["capture_info"]["ksid"].l;
                }
                else
                {
                    detail.m_hero_captor_brief.m_ksid = UserData.GetKindomId();
                }

            }
        }
        // The target position and server come from this action id looked up as a COPYHERO action;
        // CityModel converts the target coordinate into a position id.
        long action_id = json["action_id"].l;
        ActionDetail action1 = ActionModel.GetActionDetail(action_id, (int)EActionType.COPYHERO);
        detail.m_target_pos_id = CityModel.CoordToId(action1.m_target_crood);
        detail.m_target_sid = action1.m_target_sid;
        return detail;
    }

    /// <summary>
    /// No dragon JSON counts as not weak.
    /// </summary>
    public static bool IsSelfDragonWeak()
    {
        JSONObject role_json = UserData.GetDragonJson();
        if (role_json == null)
        {
            return false;
        }
        int max_energy = UserData.GetHeroMaxEnergy();
        int cur_energy = UserData.GetHeroEnergy();
        // The factor is stored in ten-thousandths, so 2000 gives 0.2; a factor of 0 or less falls
        // back to 0.2.
        float weak_ratio = GameData.GetBasicFactor((int)BUFF_TYPE.kHeroWeak) / 10000f;
        if (weak_ratio <= 0)
            weak_ratio = 0.2f;
        // Weak means the energy ratio is at or below the threshold. Example: 20 of 100 gives 0.2,
        // not above 0.2, so weak; 21 gives 0.21, not weak. With a maximum of 0 the float division
        // gives infinity for positive energy (not weak), and NaN for zero energy, which fails the
        // comparison and reports weak.
        if (cur_energy / (float)max_energy > weak_ratio)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns the status field as an int, or 0 when the dragon JSON is invalid or has no status.
    /// </summary>
    public static int GetSelfDragonStatus()
    {
        JSONObject dragon_json = UserData.GetDragonJson();
        if (JSONObject.IsValid(dragon_json) && dragon_json.HasField("status"))
            return (int)dragon_json["status"].l;
        return 0;
    }

    //服务器是否解锁了龙
    public static bool IsSvrDragonUnlock()
    {
        // Only an explicit svr_has_dragon value of 1 counts; a missing field or invalid player
        // JSON gives false.
        JSONObject player = UserData.GetPlayerJson();
        return JSONObject.IsValid(player) && player.HasField("svr_has_dragon") &&
            (int)player["svr_has_dragon"].l == 1;
    }
    //角色是否解锁了龙
    public static bool IsSelfDragonUnlock() {
        // Same test as the server flag above, on the player's own has_dragon field.
        JSONObject player = UserData.GetPlayerJson();
        return JSONObject.IsValid(player) && player.HasField("has_dragon") &&
            (int)player["has_dragon"].l == 1;
    }

    /// <summary>
    /// Looks up the level-up quest for the level in the dragon JSON; when that quest has no reward
    /// list it logs and returns null, not an empty list.
    /// </summary>
    public static List<Reward> GetLevelUpReward()
    {
        int cur_level = GetSelfDragonBrief().m_level;
        QuestDetail detail = QuestModel.GetDragonLevelUpQuestDetail(cur_level);
        if (detail.m_reward_list == null)
        {
            Debuger.LogError("level up quest not exist: " + cur_level);
            return null;
        }
        return detail.m_reward_list;
    }
    public static List<DragonEquip> GetDragonEquipList(DragonDetail dragon_detail)
    {
        // is_self is true only when the detail's user id is the local user's id; it decides
        // whether GetDragonEquipPosInfo applies the slot-unlock check.
        bool is_self = dragon_detail.m_user_id == UserData.GetUserId() ? true: false;
        List<DragonEquip> dragon_equip_list = ParseDragonEquipList(dragon_detail.m_equip_json, is_self);
        return dragon_equip_list;
    }

    /// <summary>
    /// Builds the local user's seven slots from the user's equipment JSON; a null JSON is logged
    /// and gives an empty list, not seven empty slots.
    /// </summary>
    public static List<DragonEquip> GetSelfDragonEquipList()
    {
        List<DragonEquip> dragon_equip_list = new List<DragonEquip>();
        JSONObject equip_json = UserData.GetDragonEquipJson();
        if (equip_json == null)
        {
            Debuger.LogError("equip_json null!");
            return dragon_equip_list;
        }
        // Slots are keyed "1" to "7" in the JSON, so the loop runs i = 1 to 7.
        for(int i=1; i<8; ++i)
        {
            DragonEquip item = new DragonEquip();
            item.m_equip_pos = GetDragonEquipPosInfo(equip_json, i);
            // Only status 0, where the slot key exists, is parsed. Locked or empty slots get a
            // placeholder with id -1 and empty lists, so GetDragonBuffList can iterate them
            // without null checks.
            if (item.m_equip_pos.m_status == 0)
            {
                item.m_svr_equip = ParseDragonSvrEquipment(equip_json[i.ToString()], item.m_equip_pos.m_svr_equip_id);
            }
            else
            {
                DragonSvrEquipment svr_equip = new DragonSvrEquipment();
                item.m_svr_equip = svr_equip;
                item.m_svr_equip.m_svr_equip_id = -1;
                item.m_svr_equip.m_buff_list = new List<EquipBuffBrief>();
                item.m_svr_equip.m_mystery_buff_list = new List<EquipBuffBrief>();
                item.m_svr_equip.m_crystal_list = new List<Matter>();
            }
            dragon_equip_list.Add(item);
        }
        return dragon_equip_list;
    }
    /// <summary>
    /// Same seven-slot build for any equipment JSON, with is_self passed on to the lock check. A
    /// null JSON still yields seven entries with status 1 and placeholder equipment.
    /// </summary>
    public static List<DragonEquip> ParseDragonEquipList(JSONObject equip_json, bool is_self = true)
    {
        List<DragonEquip> dragon_equip_list = new List<DragonEquip>();
        for (int i = 1; i < 8; ++i)
        {
            DragonEquip item = new DragonEquip();
            item.m_equip_pos = GetDragonEquipPosInfo(equip_json, i, is_self);
            if (item.m_equip_pos.m_status == 0)
            {
                item.m_svr_equip = ParseDragonSvrEquipment(equip_json[i.ToString()], item.m_equip_pos.m_svr_equip_id);
            }
            else
            {
                DragonSvrEquipment svr_equip = new DragonSvrEquipment();
                item.m_svr_equip = svr_equip;
                item.m_svr_equip.m_svr_equip_id = -1;
                item.m_svr_equip.m_buff_list = new List<EquipBuffBrief>();
                item.m_svr_equip.m_mystery_buff_list = new List<EquipBuffBrief>();
                item.m_svr_equip.m_crystal_list = new List<Matter>();
            }
            dragon_equip_list.Add(item);
        }
        return dragon_equip_list;
    }
    /// <summary>
    /// Gives one slot a status: 2 when it is the local user's slot and EquipmentModel reports it
    /// locked, 0 when the JSON has the slot key (its e_id becomes the equipment id), and 1
    /// otherwise. Slot numbers start at 1 while the unlock check takes a zero-based index, hence
    /// pos - 1. The lock check runs first, so a locked slot reports 2 even if the JSON holds
    /// equipment there.
    /// </summary>
    public static DragonEquipPos GetDragonEquipPosInfo(JSONObject equip_json, int pos, bool is_self = true)
    {
        DragonEquipPos dragon_equip_pos = new DragonEquipPos();
        dragon_equip_pos.m_status = 1;
        dragon_equip_pos.m_pos = pos;
        // A null JSON is logged and returns status 1 with the equipment id left at its default.
        if (equip_json == null)
        {
            UnityEngine.Debug.LogError("dragon has no equip");
            return dragon_equip_pos;
        }
        if (is_self && !EquipmentModel.IsEquipPosUnlock(pos - 1))
        {
            dragon_equip_pos.m_status = 2;
            dragon_equip_pos.m_svr_equip_id = -1;
        }
        else if (equip_json.HasField(pos.ToString()))
        {
            dragon_equip_pos.m_status = 0;
            dragon_equip_pos.m_svr_equip_id = (long)equip_json[pos.ToString()]["e_id"].l;
        }
        else
        {
            dragon_equip_pos.m_status = 1;
            dragon_equip_pos.m_svr_equip_id = -1;
        }
        return dragon_equip_pos;
    }

    /// <summary>
    /// Totals every buff by id from four sources: dragon skills, monster skills, equipment buffs
    /// and mystery buffs. All sources add into buff_map, so the same id from several sources is
    /// summed. The totals become BuffReward objects sorted by display order.
    /// </summary>
    public static List<BuffReward> GetDragonBuffList(List<DragonEquip> equip_list)
    {
        int i = 0;
        int j = 0;

        Dictionary<int, int> buff_map = new Dictionary<int, int>();
        List<BuffReward> buff_list = new List<BuffReward>();
        
        JSONObject skill_json = UserData.GetDragonSkillJson();
        Dictionary<int, GameBaseData.Skill> skill_dict = GameData.GetDragonSkillDict();
        int dragon_lv_skill = 0;
        int dragon_skil_lv = 0;
        int skill_id = 0;
        if(skill_dict != null && JSONObject.IsValid(skill_json))
        {
            foreach(var item in skill_dict)
            {
                skill_id = item.Key;
                // A skill missing from the JSON counts as level 0.
                if (skill_json.HasField(skill_id.ToString()))
                    dragon_skil_lv = (int)skill_json[skill_id.ToString()].l;
                else
                    dragon_skil_lv = 0;
                var skill = skill_dict[skill_id];
                // Values are read for index level - 1, so level 1 reads index 0 and an unlearned
                // skill passes -1.
                buff_list = DataUtil.ParseBuffRewardListByLevel(skill.b.b0, (dragon_skil_lv-1));
                for (j = 0; j < buff_list.Count; ++j)
                {
                    BuffReward buff = buff_list[j];
                    if (buff_map.ContainsKey(buff.m_id))
                    {
                        // Each value is truncated to int before summing.
                        buff_map[buff.m_id]  += (int)buff.m_val;
                    }
                    else
                    {
                        buff_map[buff.m_id] = (int)buff.m_val;
                    }
                }

            }
        }

        JSONObject monster_skill_json = UserData.GetMonsterSkillJson();
        Dictionary<int, GameBaseData.Skill> monster_skill_dict = GameData.GetDragonSkillMonsterDict();
        int dragon_monster_skill_lv = 0;
        int skill_monster_skil_lv = 0;
        int monster_skill_id = 0;
        // Monster skills are summed exactly like dragon skills, from their own JSON and table.
        if (monster_skill_dict != null && JSONObject.IsValid(monster_skill_json))
        {
            foreach (var item in monster_skill_dict)
            {
                monster_skill_id = item.Key;
                if (monster_skill_json.HasField(monster_skill_id.ToString()))
                    skill_monster_skil_lv = (int)monster_skill_json[monster_skill_id.ToString()].l;
                else
                    skill_monster_skil_lv = 0;
                var skill = monster_skill_dict[monster_skill_id];
                buff_list = DataUtil.ParseBuffRewardListByLevel(skill.b.b0, (skill_monster_skil_lv - 1));
                for (j = 0; j < buff_list.Count; ++j)
                {
                    BuffReward buff = buff_list[j];
                    if (buff_map.ContainsKey(buff.m_id))
                    {
                        buff_map[buff.m_id] += (int)buff.m_val;
                    }
                    else
                    {
                        buff_map[buff.m_id] = (int)buff.m_val;
                    }
                }

            }
        }



        for (i = 0; i < equip_list.Count; ++i)
        {
            // Equipment contributes m_min_num, which ParseDragonSvrEquipment sets equal to
            // m_max_num. Placeholder slots have empty lists and add nothing.
            List<EquipBuffBrief> buff_brief_list = equip_list[i].m_svr_equip.m_buff_list;
            for (j = 0; j < buff_brief_list.Count; ++j)
            {
                EquipBuffBrief buff = buff_brief_list[j];
                if (buff_map.ContainsKey(buff.m_id))
                {
                    buff_map[buff.m_id] += buff.m_min_num;
                }
                else
                {
                    buff_map[buff.m_id] = buff.m_min_num;
                }
            }

            buff_brief_list = equip_list[i].m_svr_equip.m_mystery_buff_list;
            for (j = 0; j < buff_brief_list.Count; ++j)
            {
                EquipBuffBrief buff = buff_brief_list[j];
                if (buff_map.ContainsKey(buff.m_id))
                {
                    buff_map[buff.m_id] += buff.m_min_num;
                }
                else
                {
                    buff_map[buff.m_id] = buff.m_min_num;
                }
            }

        }

        // buff_list is reused: whatever the skill loops left in it is cleared before the totals
        // are added.
        buff_list.Clear();
        foreach (var pair in buff_map)
        {
            BuffReward buff = BuffInfoModel.GetBuffRewardInfo(pair.Key, pair.Value);
            buff_list.Add(buff);
        }


        // Sorting by m_display_order fixes the UI order, since dictionary enumeration order is not
        // a defined order.
        buff_list.Sort(delegate (BuffReward x, BuffReward y)
        {
            return x.m_display_order.CompareTo(y.m_display_order);
        });

        return buff_list;
    }

    /// <summary>
    /// This method and GetSelfDragonLevel read the dragon JSON directly and return 0 when it is
    /// null.
    /// </summary>
    public static long GetSelfDragonExp()
    {
        JSONObject dragon_json = UserData.GetDragonJson();
        if (dragon_json == null)
            return 0;
        return dragon_json["exp"].l;
    }
    public static int GetSelfDragonLevel()
    {
        JSONObject dragon_json = UserData.GetDragonJson();
        if (dragon_json == null)
            return 0;
        return (int)dragon_json["lv"].l;
    }

    /// <summary>
    /// Thresholds are cumulative, so experience at or above the cap's threshold means any level
    /// below the cap can advance. Otherwise the level must be above 0 and below the cap, with
    /// experience reaching the next level's threshold. A missing table row gives int.MaxValue,
    /// which no experience reaches. Example: cap 30, level 10, threshold 1000 for level 11 and
    /// 50000 for level 30, exp 1200 gives true.
    /// </summary>
    public static bool CanLevelUp()
    {
        long exp = GetSelfDragonExp();
        int cur_level = GetSelfDragonLevel();
        int top_lv = BuffModel.GetTotalBuff((int)BUFF_TYPE.kDragonMaxLevelChange);
        if (exp >= GetDragonLevelExp(top_lv))
        {
            return (cur_level < top_lv);
        }
        else
        {
            if (cur_level > 0 && cur_level < top_lv)
            {
                if (exp >= GetDragonLevelExp(cur_level + 1))
                    return true;
                else
                    return false;
            }
            else
                return false;
        }
    }

    /// <summary>
    /// True when two levels are available at once: level at most cap - 2 and experience reaching
    /// the threshold of level + 2. CanLevelUp runs first, so this is never true when a single
    /// level-up is not possible.
    /// </summary>
    public static bool CanLevelUpMoreTimes()
    {
        if (CanLevelUp())
        {
            long exp = GetSelfDragonExp();
            int cur_level = GetSelfDragonLevel();
            int top_lv = BuffModel.GetTotalBuff((int)BUFF_TYPE.kDragonMaxLevelChange);
            if (cur_level <= (top_lv - 2) && exp >= GetDragonLevelExp(cur_level + 2))
                return true;
            else
                return false;
        }
        else
            return false;
    }

    /// <summary>
    /// Compares the JSON level with the cap from the max-level buff; a missing dragon reads as
    /// level 0.
    /// </summary>
    public static bool HasReachedMaxLevel()
    {
        int cur_level = GetSelfDragonLevel();
        int top_lv = BuffModel.GetTotalBuff((int)BUFF_TYPE.kDragonMaxLevelChange);
        return cur_level >= top_lv;
    }

    /// <summary>
    /// Same test as CanLevelUp with more_exp added to the current experience first. The lower
    /// branch checks only the next level's threshold, without testing the level range.
    /// </summary>
    public static bool CanLevelUpWithExp(int more_exp)
    {
        long exp = GetSelfDragonExp() + more_exp;
        int cur_level = GetSelfDragonLevel();
        int top_lv = BuffModel.GetTotalBuff((int)BUFF_TYPE.kDragonMaxLevelChange);
        if (exp >= GetDragonLevelExp(top_lv))
        {
            return (cur_level < top_lv);
        }
        else
        {
            if (exp >= GetDragonLevelExp(cur_level + 1))
                return true;
            else
                return false;
        }
    }

    /// <summary>
    /// 小龙下一级的属性点 
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public static int GetNextLevelDragonSkillPoint(int level)
    {
        // Skill points gained are the a1 value of the next level's DragonExp row minus this
        // level's. Either row missing, as at the table's last level, returns int.MaxValue.
        // Example: a1 of 12 at level 5 and 14 at level 6 gives 2.
        int result = int.MaxValue;
        GameBaseData.DragonExp dragonExp = new GameBaseData.DragonExp();
        GameBaseData.DragonExp dragonExpNext = new GameBaseData.DragonExp();
        bool is_get_dragonExp = GameData.TryGetDragonExpById(level, ref dragonExp);
        bool is_get_dragonExpNext = GameData.TryGetDragonExpById(level + 1, ref dragonExpNext);
        if (is_get_dragonExp == false || is_get_dragonExpNext == false)
        {
            return result;
        }
        int skillPointPri = dragonExp.a1;
        int skillPointNext = dragonExpNext.a1;
        result = skillPointNext - skillPointPri;
        return result;
    }

    /// <summary>
    /// 下一级怪物点数
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public static int GetNextLevelMonsterSkillPoint(int level)
    {
        // Same as GetNextLevelDragonSkillPoint, using the a2 column.
        int result = int.MaxValue;
        GameBaseData.DragonExp dragonExp = new GameBaseData.DragonExp();
        GameBaseData.DragonExp dragonExpNext = new GameBaseData.DragonExp();
        bool is_get_dragonExp = GameData.TryGetDragonExpById(level, ref dragonExp);
        bool is_get_dragonExpNext = GameData.TryGetDragonExpById(level + 1, ref dragonExpNext);
        if (is_get_dragonExp == false || is_get_dragonExpNext == false)
        {
            return result;
        }
        int skillPointPri = dragonExp.a2;
        int skillPointNext = dragonExpNext.a2;
        result = skillPointNext - skillPointPri;
        return result;
    }

    public static List<SelectIconItem> GetDragonIconList()
    {
        int min_index = 0;
        int max_index = 0;
        GameBaseData.BasicRange range;
        range = new GameBaseData.BasicRange();
        // Icon indexes come from basic range entry 9, its first element as minimum and second as
        // maximum; if that entry is missing both stay 0.
        if (GameData.TryGetBasicRangeById(9, ref range))
        {
            min_index = range.list[0];
            max_index = range.list[1];
        }
        return DataUtil.GetIconListByType(ICON_TYPE.DRAGON_SMALL, min_index, max_index);
    }
    public static List<Item> GetDragonExpItemList()
    {
        // CheckDragonFighting tests for the same dragon experience function type.
        List<Item> item_list = ItemModel.GetItemsByFunction((int)EFunctionType.dragonExp);
        return item_list;
    }

    /// <summary>
    /// 经验药水本属道具
    /// </summary>
    /// <returns></returns>
    public static List<Item> GetPlayerExpItemList()
    {
        List<Item> item_list = ItemModel.GetItemsByFunction((int)EFunctionType.playerExp);
        return item_list;
    }
    public static List<Item> GetDragonEnergyItemList()
    {
        List<Item> item_list = ItemModel.GetItemsByFunction((int)EFunctionType.dragonEnergy);
        return item_list;
    }

    /// <summary>
    /// Arguments are positional: key0 icon id, key1 type, key2 gem cost, key3 item id.
    /// </summary>
    public static MdNetParam RequestChangeDragonIcon(int new_icon_id, int type, int gem_cost, int item_id)
    {
        MdNetParam param_data = new MdNetParam(Const.s_server_url,
           "dragon_avatar_change", 0);
        param_data.AddParam("key0", new_icon_id);
        param_data.AddParam("key1", type);
        param_data.AddParam("key2", gem_cost);
        param_data.AddParam("key3", item_id);
        return param_data;
    }
    public static MdNetParam RequestChangeDragonName(string new_dragon_name, int type, int gem_cost, int item_id)
    {
        MdNetParam param_data = new MdNetParam(Const.s_server_url,
          "dragon_name_change", 0);
        // Arguments are positional: key0 new name, key1 gem cost, key2 item id.
        param_data.AddParam("key0", new_dragon_name);
        param_data.AddParam("key1", gem_cost);
        param_data.AddParam("key2", item_id);
        return param_data;
    }
    public static MdNetParam RequestResetDragonSkill(int type, int gem_cost, int item_id)
    {
        MdNetParam param_data = new MdNetParam(Const.s_server_url,
          "dragon_skill_reset", 0);
 
        param_data.AddParam("key0", type);
        param_data.AddParam("key1", gem_cost);
        param_data.AddParam("key2", item_id);
        // The local svr_dragon_skill table list is cleared as soon as the request object is built,
        // before any reply arrives.
        DataManager.ClearLocalTableTotalList("svr_dragon_skill");
        return param_data;
    }

    public static MdNetParam RequestResetMonsterSkill(int type, int gem_cost, int item_id)
    {
        MdNetParam param_data = new MdNetParam(Const.s_server_url,
          "dragon_monster_skill_reset", 0);

        param_data.AddParam("key0", type);
        param_data.AddParam("key1", gem_cost);
        param_data.AddParam("key2", item_id);
        // As with the dragon skill reset, the local monster skill table list is cleared when the
        // request is built.
        DataManager.ClearLocalTableTotalList("svr_dragon_monster_skill");
        return param_data;
    }

    /// <summary>
    /// Builds equipment from one slot's JSON. Invalid JSON returns an object with only the id set
    /// to -1.
    /// </summary>
    public static DragonSvrEquipment ParseDragonSvrEquipment(JSONObject svr_equip, long svr_equip_id)
    {
        DragonSvrEquipment equip = new DragonSvrEquipment();
        equip.m_svr_equip_id = -1;
        if (JSONObject.IsValid(svr_equip))
        {
            equip.m_svr_equip_id = svr_equip_id;
            equip.m_id = (int)svr_equip["id"].l;
            equip.m_end_time = svr_equip["end_time"].l;
            equip.m_crystal_list = new List<Matter>();
            for (int i = 0; i < svr_equip["crystal"].list_count; i++)
            {
                int matter_id = (int)svr_equip["crystal"][i].l;
                // The first three crystals are looked up as normal equipment crystals; index 3 and
                // later as super crystals.
                if (i >= 3)
                {
                    equip.m_crystal_list.Add(MatterModel.GetMatterById((int)EMatterType.GEM_EQUIPMENT_CRYSTAL_SUPER, matter_id));
                }
                else
                {
                    equip.m_crystal_list.Add(MatterModel.GetMatterById((int)EMatterType.GEM_EQUIPMENT_CRYSTAL, matter_id));
                }
            }
            equip.m_buff_list = new List<EquipBuffBrief>();
            JSONObject buff_json = svr_equip["buff"];
            var key_list = buff_json.keys;
            // Each buff entry is an array read by position: element 0 is the buff id, element 1
            // the value used as both minimum and maximum, element 2 the type. The object's keys
            // only serve to reach the entries.
            for (int i = 0; i < buff_json.keys_count; i++)
            {
                JSONObject buff_item_json = buff_json[key_list[i]];
                EquipBuffBrief buff_item = new EquipBuffBrief();
                buff_item.m_id = (int)buff_item_json[0].l;
                buff_item.m_min_num = (int)buff_item_json[1].l;
                buff_item.m_max_num = (int)buff_item_json[1].l;
                buff_item.m_time = 0;
                buff_item.m_type = (int)buff_item_json[2].l;
                buff_item.m_name = BuffInfoModel.GetBuffName(buff_item.m_id);
                equip.m_buff_list.Add(buff_item);
            }
            equip.m_mystery_buff_list = new List<EquipBuffBrief>();
            // Mystery buffs use the same entry layout under the mistery_buff key.
            buff_json = svr_equip["mistery_buff"];
            var key_list1 = buff_json.keys;
            for (int i = 0; i < buff_json.keys_count; i++)
            {
                JSONObject buff_item_json = buff_json[key_list1[i]];
                EquipBuffBrief buff_item = new EquipBuffBrief();
                buff_item.m_id = (int)buff_item_json[0].l;
                buff_item.m_min_num = (int)buff_item_json[1].l;
                buff_item.m_max_num = (int)buff_item_json[1].l;
                buff_item.m_time = 0;
                buff_item.m_type = (int)buff_item_json[2].l;
                buff_item.m_name = BuffInfoModel.GetBuffName(buff_item.m_id);
                equip.m_mystery_buff_list.Add(buff_item);
            }
            // Static equipment data is looked up by the equipment's own id, not by the server
            // equipment id.
            equip.m_ge = EquipmentModel.GetGameEquipment(equip.m_id);
            equip.m_level = (int)svr_equip["lv"].l;
        }
        return equip;
    }

    /// <summary>
    /// 获得解锁小龙的条件
    /// </summary>
    /// <returns></returns>
    public static CheckRequirement GetDragonUnlockRequirement()
    {
        // Starts with NO_RESULT and an empty list, returned as is when the Dragon row is missing;
        // otherwise the whole result is replaced by parsing requirement r0 of field a9 alone.
        CheckRequirement result = new CheckRequirement();
        result.m_check_result = (int)ECheckRequirementResult.NO_RESULT;
        result.m_require_list = new List< Requirement>();

        GameBaseData.Dragon dragon = new GameBaseData.Dragon();
        if (GameData.TryGetDragon(ref dragon))
        {
            result = DataUtil.ParseRequireList(new GameBaseData.Requirements() { r0 = dragon.a9.r0 });
        }
        return result;
    }

    /// <summary>
    /// 解锁小龙
    /// </summary>
    /// <param name="instant">true 立即解锁；false 加速解锁</param>
    /// <param name="cost">立即解锁ada数量；加速解锁需要秒数</param>
    /// <returns></returns>
    public static MdNetParam RequestDragonUnlock(bool instant, int cost)
    {
        // Instant unlock sends 0 then the cost; speed-up sends the cost then 0.
        MdNetParam param = new MdNetParam(Const.s_server_url, "dragon_unlock", 0);
        if (instant)
        {
            param.AddParam("key0", 0);
            param.AddParam("key1", cost);
        }
        else
        {
            param.AddParam("key0", cost);
            param.AddParam("key1", 0);
        }
        return param;
    }

    public static MdNetParam RequestDragonRelease(long uid)
    {
        MdNetParam param_data = new MdNetParam(Const.s_server_url,
           "dragon_release", 0);
        param_data.AddParam("key0", uid);
        return param_data;
    }

    /// <summary>
    ///判断是否有银铜铢
    /// </summary>
    public static MdNetParam RequestDragonKill(long uid, Item item = null)
    {
        // key0 is always the uid. With no item, a price of 0 and item -1 are sent; an owned item
        // sends its id; an unowned item sends its sale price with item -1.
        MdNetParam param_data = new MdNetParam(Const.s_server_url,
           "dragon_kill", 0);
        if (item == null)
        {
            param_data.AddParam("key0", uid);
            param_data.AddParam("key1", 0);
            param_data.AddParam("key2", -1);
        }
        else
        {
            if (item.m_own > 0)
            {
                param_data.AddParam("key0", uid);
                param_data.AddParam("key1", 0);
                param_data.AddParam("key2", item.m_id);
            }
            else
            {
                param_data.AddParam("key0", uid);
                param_data.AddParam("key1", item.m_sale_price);
                param_data.AddParam("key2", -1);
            }
        }
        return param_data;
    }

    /// <summary>
    ///判断是否有银铜铢
    /// </summary>
    public static MdNetParam RequestReviveSelfDragon(Item item)
    {
        // The layout differs from the kill request: key0 is the price or -1 and key1 the item id
        // or 0. An owned item sends -1 and its id; otherwise its sale price and 0. m_own is read
        // directly, so item must not be null.
        MdNetParam param_data = new MdNetParam(Const.s_server_url,
           "dragon_revive", 0);
        if (item.m_own > 0)
        {
            param_data.AddParam("key0", -1);
            param_data.AddParam("key1", item.m_id);
        }
        else
        {
            param_data.AddParam("key0", item.m_sale_price);
            param_data.AddParam("key1", 0);
        }
        return param_data;
    }

    /// <summary>
    /// 根据龙等级获取所需经验
    /// </summary>
    /// <param name="dragon_level"></param>
    /// <returns></returns>
    public static int GetDragonLevelExp(int dragon_level = 1)
    {
        // Returns the a0 threshold of the given level, or int.MaxValue when the row is missing, so
        // comparisons against an unknown level fail. Thresholds are cumulative, as
        // ParseDragonDetail subtracts consecutive ones.
        int value = int.MaxValue;
        GameBaseData.DragonExp dragonExp;
        dragonExp = new GameBaseData.DragonExp();
        if (GameData.TryGetDragonExpById(dragon_level, ref dragonExp))
        {
            value = (int)dragonExp.a0;
        }
        return value;
    }
}

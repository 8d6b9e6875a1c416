/*
 * Turns three data sources into lists and detail records: the static building table from GameData,
 * the text table from DocmData, and the player's building JSON from UserData. The player's JSON
 * maps a position key to an array whose index 0 is the building id and index 1 is its level.
 * Running build actions come from ActionModel. GetBuildingAttribute is the shared entry point for
 * nearly every query and fills the static building_att_hash cache, which Init and
 * UpdateCacheBuildingRes empty. GetBuildingDetail works out the status, time and gem cost that the
 * Request methods later put into server requests. RequestBuild also writes the expected result
 * into local tables before the reply arrives.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using static DocmBaseData;
using static GameBaseData;

/// <summary>
/// 散装信息管理器
/// </summary>
public class BuildingModel
{
    // function types (BUILDING_FUNCTION_TYPE numbers) other windows look buildings up by
    public enum BUILDING_BH_CODE
    {
        LORDINFO = BUILDING_FUNCTION_TYPE.CASTLE,
    }

    /// <summary>
    /// Its members hold BUILDING_FUNCTION_TYPE values even though the enum is named like a type, so
    /// they are distinct from the BuildingType values that m_type is compared with.
    /// </summary>
    public enum BuilingType
    {
        Altar = BUILDING_FUNCTION_TYPE.ALTAR,
    }

    /// <summary>
    /// KEY:building
    /// </summary>
    static Dictionary<int, BuildingAttribute> building_att_hash = new Dictionary<int, BuildingAttribute>();

    /// <summary>
    /// Drops every cached attribute, so the next GetBuildingAttribute call for each id rebuilds it
    /// from GameData. Entries built before a table reload or an age change keep their old values,
    /// including the age-dependent m_icon_id, until this or UpdateCacheBuildingRes runs.
    /// </summary>
    public static void Init()
    {
        building_att_hash.Clear();
    }

    /// <summary>
    /// 按城市<类型获得简易列表
    /// 包括：建造中，已建造
    /// </summary>
    /// <param name="area_type"></param>
    /// <returns></returns>
    public static List<BuildingBrief> GetBuildingBriefList(int area_type, bool include_creating = true)
    {
        // Walks every building id in GameData and applies filters in order: wall-defence type, the
        // FuncOpenModel gate on id 60, area, the in-use flag, the current age, and the
        // single-instance rule. Each building that passes becomes a BuildingBrief, and the list is
        // sorted at the end. Every id passes through GetBuildingAttribute, so one call fills the
        // cache for the whole table.
        List<BuildingBrief> bb_list = new List<BuildingBrief>();

        Dictionary<int, GameBaseData.Building> bd_dict = GameData.GetBuildingDict();
        Dictionary<int, DocmBaseData.Building> bd_doc_dict = DocmData.GetBuildingDict();

        //判断本城是否有建筑类型
        if (!bd_dict.ContainsKey(area_type))
        {
            return bb_list;
        }
        //获得当前时代
        int age = PlayerModel.Age();
        //建筑服务器数据记录
        foreach (KeyValuePair<int, GameBaseData.Building> kvp in bd_dict)
        {
            int building_id = kvp.Key;
            //building based on game-data
            BuildingAttribute ba = GetBuildingAttribute(building_id);

            // Wall-defence buildings never appear in the list, whatever the area.
            if (ba.m_type == (int)BuildingType.WALL_DEF)
            {
                continue;
            }
            //如果是基地
            if (ba.m_id == 60)
            {
                // Building 60 is listed only once FuncOpenModel reports SPECIAL_IMPROVE as met;
                // every other id skips this gate.
                if (!FuncOpenModel.IsRequireMeeted(FuncID.SPECIAL_IMPROVE))
                {
                    continue;
                }
            }

            //判断是否为type和area_tyep区域范围之内
            if (area_type != DocmBaseData.AREA_ID.ALL && ba.m_area_type != area_type)
            {
                // AREA_ID.ALL turns the area filter off. Any other value keeps only buildings
                // whose m_area_type, copied from the table's a4, is exactly equal to it.
                continue;
            }

            //判断是否开放
            if (ba.m_in_used != 1)
            {
                // Only rows whose in-use flag, copied from a7, is exactly 1 are listed. Any other
                // value hides the building.
                continue;
            }
            //判断是否存在于当前时代
            if (area_type == DocmBaseData.AREA_ID.DECORATION)
            {
                // The age filter needs m_age_list, copied from a16, to contain PlayerModel.Age().
                // A building whose a16 is empty can therefore never be listed.
                if (!ba.m_age_list.Contains(age))
                {
                    continue;
                }
            }
            else
            {
                if ((!ba.m_age_list.Contains(age)) && (ba.m_type != (int)BuildingType.WALL_DEF))
                {
                    continue;
                }
            }

            //判断是否有重复
            int can_multiple = ba.m_can_multiple;
            // A building counts as owned if a placed copy has a level above 0 (HasBuilding) or any
            // ACT_BUILD action for its id is running. When m_can_multiple is 0, such a building
            // drops out of the list as soon as its first build starts.
            bool has_have = HasBuilding(building_id) || HasBuildingUpgrading(ba.m_id);

            if ((can_multiple == 0) && (has_have != false))
            {
                continue;
            }

            //Building brief info
            BuildingBrief bb = new BuildingBrief();
            bb.m_id = ba.m_id;
            DocmBaseData.Building bd_doc = default(DocmBaseData.Building);
            // Name and short description come from DocmData. A missing text row leaves both as
            // empty strings instead of throwing.
            if (DocmData.TryBuildingById(building_id, ref bd_doc))
            {
                bb.m_name = bd_doc.name;
                bb.m_short_desc = bd_doc.short_desc;
            }
            else
            {
                bb.m_name = string.Empty;
                bb.m_short_desc = string.Empty;
            }

            if (!Const.IS_RELEASE)
            {
                // Non-release builds put the id in front of the name. For example, id 12 with the
                // name Farm is shown as "12-Farm".
                bb.m_name = bb.m_id + "-" + bb.m_name;
            }

            bb.m_icon_name = DataUtil.GetIconName(ICON_TYPE.BUILDING, ba.m_icon_id);
            bb.m_display_order = ba.m_display_order;

            // The requirement list is parsed without a level. Only check result 3 marks the entry
            // as not buildable; every other result leaves m_can_build true.
            int check_result = DataUtil.ParseRequireList(kvp.Value.r).m_check_result;
            bb.m_can_build = (check_result == 3) ? false : true;
            bb.m_recommend = false;
            bb.m_area_type = ba.m_area_type;
            // m_own counts placed copies of any level. When include_creating is true it also
            // counts first builds still in progress, as done in GetTotalCount.
            bb.m_own = GetTotalCount(bb.m_id, include_creating);

            if (!HasBuilding(bb.m_id) && IsBaseRecommendBuild(bb.m_id))
            {
                bb.m_recommend = true;
                bb_list.Insert(0, bb);
            }
            else
            {
                bb_list.Add(bb);
            }
        }

        // Entries with m_can_build true sort ahead of those with false. Ties fall back to
        // ascending m_display_order.
        bb_list.Sort((x, y) =>
        {
            if (x.m_recommend)
            {
                return -1;
            }
            int res = y.m_can_build.CompareTo(x.m_can_build);
            if (res == 0)
            {
                return x.m_display_order.CompareTo(y.m_display_order);
            }
            return res;
        });

        return bb_list;
    }

    /// <summary>
    /// 按类型获得
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static List<BuildingAttribute> GetBuildingAttributeByType(int type)
    {
        // Matches on m_type, which comes from a12, not on the function type. Results follow the
        // GameData dictionary's enumeration order, and every id visited is cached as a side
        // effect.
        List<BuildingAttribute> ba_list = new List<BuildingAttribute>();

        Dictionary<int, GameBaseData.Building> gba_dict = GameData.GetBuildingDict();
        Dictionary<int, DocmBaseData.Building> bd_doc_dict = DocmData.GetBuildingDict();

        //建筑服务器数据记录
        foreach (KeyValuePair<int, GameBaseData.Building> kvp in gba_dict)
        {
            int building_id = kvp.Key;
            //building based on game-data
            BuildingAttribute ba = GetBuildingAttribute(building_id);
            if (ba.m_type == type)
            {
                ba_list.Add(ba);
            }
        }

        return ba_list;
    }

    /// <summary>
    /// Looks only at buildings the player owns in the area, plus first builds in progress when
    /// include_creating is true. Returns true at the first one whose m_can_multiple is non-zero. An
    /// area with nothing in it returns false.
    /// </summary>
    public static bool HasCanBuildMultiple(int area_type, bool include_creating = true)
    {
        List<BuildingAttribute> ba_list = GetUserBuildingAttributeList(area_type, include_creating);
        foreach (var tba in ba_list)
        {
            if (tba.m_can_multiple != 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 判断建造是否需要同步请求
    /// </summary>
    /// <param name="bd"></param>
    /// <returns></returns>
    public static bool IsBuildNeedSync(BuildingDetail bd)
    {
        // Function type 2 returns true only at its first build (next level 1). Function type 19
        // returns true while no placed building of that function has a level above 0, as reported
        // by GetMaxLevelByFunction. Everything else returns false.
        if (bd.m_function_type == 2 && bd.m_next_level == 1)
        {
            return true;
        }
        if (bd.m_function_type == 19 && GetMaxLevelByFunction(19) == 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 按区域获得用户建筑统计列表(同id同等级合并)
    /// </summary>
    /// <param name="area_type"></param>
    /// <param name="inculde_building"></param>
    /// <returns></returns>
    public static List<BuildingAbout> GetBuildingAboutList(int area_type, bool inculde_building = true)
    {
        // Groups the player's buildings by id and level, using the key id * 100 + level. For
        // example, id 7 at level 3 gives key 703, and each further copy at that level raises
        // m_own. Keys stay unique only while levels are below 100. Here m_top_level holds the
        // placed level set by GetUserBuildingAttributeList, not the table maximum.
        Dictionary<int, BuildingAbout> about_dict = new Dictionary<int, BuildingAbout>();
        List<BuildingAttribute> ba_list = GetUserBuildingAttributeList(area_type, inculde_building);

        foreach (BuildingAttribute ba in ba_list)
        {
            BuildingAbout about = new BuildingAbout();
            int key = ba.m_id * 100 + ba.m_top_level;
            if (about_dict.ContainsKey(key))
            {
                // The entry is written back by about_dict[key] = about after either branch, so the
                // raised count is kept whether BuildingAbout is a class or a struct.
                about = about_dict[key];
                about.m_own = about.m_own + 1;
            }
            else
            {
                about.m_id = ba.m_id;
                about.m_level = ba.m_top_level;
                about.m_without_level = ba.m_without_level;
                DocmBaseData.Building bd_doc = default(DocmBaseData.Building);
                // When no text row exists, the id itself becomes the name, for example "42".
                if (!DocmData.TryBuildingById(ba.m_id, ref bd_doc))
                {
                    bd_doc.name = ba.m_id.ToString();
                }
                about.m_name = bd_doc.name;
                if (!Const.IS_RELEASE)
                {
                    about.m_name = about.m_id + "-" + about.m_name;
                }
                about.m_own = 1;
            }
            about_dict[key] = about;
        }

        List<BuildingAbout> about_list = new List<BuildingAbout>();
        foreach (KeyValuePair<int, BuildingAbout> kvp in about_dict)
        {
            about_list.Add(kvp.Value);
        }

        // Sorts by id ascending, then by level descending, so for each id the group with the
        // highest level comes first.
        about_list.Sort((x, y) =>
        {
            int res = x.m_id.CompareTo(y.m_id);
            if (res == 0)
            {
                return y.m_level.CompareTo(x.m_level);
            }
            return res;
        });

        return about_list;
    }

    /// <summary>
    /// 获得建筑基础信息
    /// </summary>
    /// <param name="id"></param>
    /// <param name="level"></param>
    /// <returns></returns>
    public static BuildingBasic GetBuildingBasic(int id, int level)
    {
        // Fills the record only when GameData knows the id; otherwise the default BuildingBasic is
        // returned. The name is read by indexing bd_doc_dict directly, so an id that has a
        // GameData row but no DocmData row throws KeyNotFoundException.
        BuildingBasic basic = new BuildingBasic();
        Dictionary<int, GameBaseData.Building> gbd_dict = GameData.GetBuildingDict();
        Dictionary<int, DocmBaseData.Building> bd_doc_dict = DocmData.GetBuildingDict();

        if (gbd_dict.ContainsKey(id))
        {
            basic.m_id = id;
            basic.m_level = level;
            basic.m_name = bd_doc_dict[basic.m_id].name;
            basic.m_icon_name = GetBuildingIcon(basic.m_id);
        }

        return basic;
    }

    /// <summary>
    /// 按位置获得建筑基础信息
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    public static BuildingBasic GetBuildingBasicByPos(int position)
    {
        // Building id and level come from CityModel's space info for the position. The name falls
        // back to the id text, and the icon and top level come from the cached attribute.
        // m_top_level here is the table maximum, unlike in GetBuildingAboutList.
        BuildingBasic basic = new BuildingBasic();
        BasicSpaceInfo space_info = CityModel.GetBasicSpaceInfo(position);
        basic.m_id = space_info.m_building_id;

        DocmBaseData.Building bd_doc = default(DocmBaseData.Building);
        if (!DocmData.TryBuildingById(basic.m_id, ref bd_doc))
        {
            bd_doc.name = basic.m_id.ToString();
        }
        basic.m_name = bd_doc.name;
        basic.m_level = space_info.m_building_level;
        basic.m_pos = position;

        BuildingAttribute ba = GetBuildingAttribute(basic.m_id);
        basic.m_icon_name = DataUtil.GetIconName(ICON_TYPE.BUILDING, ba.m_icon_id);
        basic.m_top_level = ba.m_top_level;

        return basic;
    }

    /// <summary>
    /// 按功能类型获得建筑所在位置，没有返回-1
    /// </summary>
    /// <param name="function_type"></param>
    /// <returns></returns>
    public static int GetPosByType(int function_type)
    {
        // First turns the function type into the building id that GetBuildingByType picks for the
        // current age. Then it returns the first position, in JSON key order, whose stored id
        // equals that id. With several copies only the first one found is returned, and -1 means
        // no position holds that id.
        BuildingAttribute ba = GetBuildingAttrByType(function_type);
        int building_id = ba.m_id;

        JSONObject building = UserData.GetBuildingJson();
        BetterList<string> location_list = building.keys;
        for (int i = 0; i < building.keys_count; i++)
        {
            JSONObject t_building = building[location_list[i]];
            if (building_id == (int)t_building[0].n)
            {
                return int.Parse(location_list[i]);
            }
        }

        return -1;
    }

    /// <summary>
    /// 按建筑id获得所在位置，没有返回-1
    /// </summary>
    /// <param name="building_id"></param>
    /// <returns></returns>
    public static int GetPosById(int building_id)
    {
        // Position keys are strings in the user building JSON and are turned back into numbers
        // with int.Parse. The first matching key in key order wins. An invalid JSON gives -1.
        JSONObject building = UserData.GetBuildingJson();

        if (JSONObject.IsValid(building))
        {
            BetterList<string> location_list = building.keys;
            for (int i = 0, max = building.keys_count; i < max; ++i)
            {
                JSONObject t_building = building[location_list[i]];
                int bid = (int)t_building[0].l;
                if (bid == building_id)
                {
                    return int.Parse(location_list[i]);
                }
            }
        }

        return -1;
    }

    /// <summary>
    /// 获取建筑在可建造列表中的索引，没有返回-1
    /// </summary>
    /// <param name="build_id"></param>
    /// <returns></returns>
    public static int GetIndexInBuildingBriefListByID(int build_id)
    {
        // Rebuilds the full brief list for the building's own area, so the index matches the order
        // GetBuildingBriefList produces. GetAreaTypeById gives FREE_MAP for unknown ids. The
        // result is -1 whenever the filters in that method left the building out, for example a
        // single-instance building that is already owned.
        List<BuildingBrief> bb_list = GetBuildingBriefList(GetAreaTypeById(build_id), true);
        for (int i = 0; i < bb_list.Count; i++)
        {
            if (bb_list[i].m_id == build_id)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// 按位置获得建筑详细信息
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    public static BuildingDetail GetBuildingDetailByPos(int position)
    {
        // Uses the building id and level that CityModel stores at the position, then does all the
        // work in GetBuildingDetail.
        BasicSpaceInfo space_info = CityModel.GetBasicSpaceInfo(position);
        BuildingDetail bd = GetBuildingDetail(space_info.m_building_id, space_info.m_building_level, position);
        return bd;
    }

    /// <summary>
    /// 获得建筑详细信息
    /// </summary>
    /// <param name="building_id"></param>
    /// <param name="level"></param>
    /// <param name="pos"></param>
    /// <returns></returns>
    public static BuildingDetail GetBuildingDetail(int building_id, int level, int pos)
    {
        // Builds the detail in stages: table fields and levels, build time with buffs, running
        // actions at this position, a status code from the requirement check, the obstacle limit,
        // and the buff gain of the next level. Both table dictionaries are indexed directly, so an
        // id missing from GameData or from DocmData throws KeyNotFoundException.
        BuildingDetail bd = new BuildingDetail();

        Dictionary<int, GameBaseData.Building> gbd_dict = GameData.GetBuildingDict();
        Dictionary<int, DocmBaseData.Building> bd_doc_dict = DocmData.GetBuildingDict();
        GameBaseData.Building tb = gbd_dict[building_id];
        DocmBaseData.Building bd_doc = bd_doc_dict[building_id];

        bd.m_id = building_id;
        bd.m_pos_id = pos;
        bd.m_name = bd_doc.name;
        bd.m_desc = bd_doc.desc;
        bd.m_short_desc = bd_doc.short_desc;
        bd.m_area_type = tb.a.a4;
        bd.m_function_type = tb.a.a5;
        bd.m_type = tb.a.a12;
        // A wall-defence building is always treated as level 0, whatever level the caller passed.
        if (bd.m_type == (int)BuildingType.WALL_DEF)
        {
            level = 0;
        }
        bd.m_level = level;
        // The top level is the row count of r.r0. The next level stops at the top level once the
        // building is maxed. For example, with 10 rows, level 3 gives next level 4, and level 10
        // gives next level 10.
        bd.m_top_level = tb.r.r0.Count;
        bd.m_next_level = bd.m_level != bd.m_top_level ? bd.m_level + 1 : bd.m_top_level;

        // The requirement check runs for the current level with a 0 argument. Its list is kept in
        // m_requirement, and its m_check_result picks the status branch further down.
        CheckRequirement check = DataUtil.ParseRequireList(tb.r, bd.m_level, 0f);
        bd.m_requirement = check.m_require_list;
        // Removal needs flag a3 to equal 1 and the level to be above 0.
        bd.m_can_remove = tb.a.a3 == 1 && bd.m_level > 0;
        bd.m_icon_name = GetBuildingIcon(building_id);
        bd.m_action_id = ActionDetail.INVALID_ACTION_ID;
        // The base time is a0 of row next_level - 1, so a level 0 building reads row 0. If r0 is
        // empty, the top level and next level are both 0, and the index -1 throws.
        bd.m_basic_build_time = tb.r.r0[bd.m_next_level - 1].a0;

        //建造时间减少加成
        int build_time = bd.m_basic_build_time - BuffModel.GetTotalBuff(197, true);
        build_time = build_time <= 0 ? 0 : build_time;
        bd.m_build_time = CalcBounsedTime(build_time);

        //新手引导中
        if (GuideModel.IsGuideing() && GuideModel.GetCurStageIndex() == 1)
        {
            if (bd.m_type == (int)BuildingType.WALL_DEF || (bd.m_type == (int)BuildingType.NORMAL && bd.m_function_type != (int)BuildingFunction.NONE))
            {
                bd.m_build_time = 2;
                bd.m_basic_build_time = 2;
            }
        }
        // Removal time is half the bonused build time with integer division. For example, 417
        // gives 208.
        bd.m_remove_time = bd.m_build_time / 2;

        // Starts from the unlocked-block count in the base data. Each running obstacle-removal
        // action found below adds one, so removals in progress count toward the obstacle limit.
        int unblock_num = UserData.GetBaseBasic().m_unlock_block;

        // Build, decoration-build and obstacle-removal actions are merged into one list. Its
        // length is later compared with GetBuildSlotNum to decide whether every slot is busy.
        List<ActionDetail> ad_list = ActionModel.GetActionDetailList(Const.ACT_BUILD, 0);
        ad_list.AddRange(ActionModel.GetActionDetailList(Const.ACT_BUILD_DECORATION, 0));
        ad_list.AddRange(ActionModel.GetActionDetailList(Const.ACT_REMOVE_OBSTACLE, 0));

        bool in_action = false;
        for (int i = 0; i < ad_list.Count; i++)
        {
            ActionDetail ad = ad_list[i];
            bd.m_end_time = ad.m_time_end;
            ActionParamBuild ap = (ActionParamBuild)ad.m_param;
            // An action with the same building id at the same position means this building is
            // already in progress. Build and obstacle-removal actions give status 1, decoration
            // gives 2, and the action id is kept. Once in_action is set, the requirement branches
            // below are skipped.
            if (ap.m_id == building_id && ap.m_place_id == pos)
            {
                if (ad.m_action_type == Const.ACT_BUILD)
                {
                    bd.m_build_status = 1;
                }
                else if (ad.m_action_type == Const.ACT_BUILD_DECORATION)
                {
                    bd.m_build_status = 2;
                }
                else if (ad.m_action_type == Const.ACT_REMOVE_OBSTACLE)
                {
                    bd.m_build_status = 1;
                }
                in_action = true;
                bd.m_action_id = ad.m_action_id;
            }
            if (ad.m_action_type == Const.ACT_REMOVE_OBSTACLE)
            {
                unblock_num++;
            }
        }

        // Runs only when nothing is in progress at this position. Mapping from check result to
        // status: 0 gives 3 or 0, 1 gives 4 or 5, 2 gives 6 or 7, and 3 gives 7. Any other result
        // leaves the status unchanged.
        if (!in_action)
        {
            switch (check.m_check_result)
            {
                case 0:
                    {
                        // The gem cost covers only the time left after the free instant window,
                        // with a floor of 1, so even a very short build costs TimeToGem(1).
                        // Example: build 417 with 300 free gives 117; build 200 with 300 free
                        // gives 1.
                        int gem_time = bd.m_build_time - DataUtil.GetFreeInstantTime();
                        if (gem_time <= 0)
                        {
                            gem_time = 1;
                        }
                        bd.m_building_gem_cost = DataUtil.TimeToGem(gem_time);

                        // When the merged action count reaches the slot count, for example 1 slot
                        // and 1 running action, status 3 points m_end_time and m_action_id at the
                        // action that ends first. Otherwise the status is 0.
                        if (ad_list.Count >= GetBuildSlotNum())
                        {
                            ActionDetail first_ad = ad_list[0];
                            for (int i = 0; i < ad_list.Count; i++)
                            {
                                ActionDetail t_ad = ad_list[i];
                                if (t_ad.m_time_end < first_ad.m_time_end)
                                {
                                    first_ad = t_ad;
                                }
                            }
                            bd.m_end_time = first_ad.m_time_end;
                            bd.m_action_id = first_ad.m_action_id;
                            bd.m_build_status = 3;
                        }
                        else
                        {
                            bd.m_build_status = 0;
                        }
                    }
                    break;
                case 1:
                    {
                        // Case 1 adds the gem value of the requirement list to the time cost. Any
                        // running action at all gives status 4 with the earliest-ending action;
                        // the slot count is not checked in this branch. An empty action list gives
                        // 5.
                        int gem_time = bd.m_build_time - DataUtil.GetFreeInstantTime();
                        if (gem_time <= 0)
                        {
                            gem_time = 1;
                        }
                        bd.m_building_gem_cost = DataUtil.ResourceToGem(bd.m_requirement) + DataUtil.TimeToGem(gem_time);

                        if (ad_list.Count > 0)
                        {
                            ActionDetail first_ad = ad_list[0];
                            for (int i = 0; i < ad_list.Count; i++)
                            {
                                ActionDetail t_ad = ad_list[i];
                                if (t_ad.m_time_end < first_ad.m_time_end)
                                {
                                    first_ad = t_ad;
                                }
                            }
                            bd.m_end_time = first_ad.m_time_end;
                            bd.m_action_id = first_ad.m_action_id;
                            bd.m_build_status = 4;
                        }
                        else
                        {
                            bd.m_build_status = 5;
                        }
                    }
                    break;
                case 2:
                    {
                        // Starts at status 6 with the resource and time gem cost. Each item
                        // requirement (m_type 0) then adds its sale price times the missing
                        // amount, cast to int.
                        bd.m_build_status = 6;
                        int gem_time = bd.m_build_time - DataUtil.GetFreeInstantTime();
                        if (gem_time <= 0)
                        {
                            gem_time = 1;
                        }
                        bd.m_building_gem_cost = DataUtil.ResourceToGem(bd.m_requirement) + DataUtil.TimeToGem(gem_time);

                        //缺少的物品折算宝石
                        foreach (Requirement req in bd.m_requirement)
                        {
                            if (req.m_type == 0)
                            {
                                Item item = ItemModel.GetItemById(req.m_id);
                                bd.m_building_gem_cost = bd.m_building_gem_cost + (int)(item.m_sale_price * (req.m_require - req.m_own));
                                // The first item that is not for sale switches the status to 7 and
                                // stops the loop, so item requirements listed after it add nothing
                                // to the gem cost.
                                if (!item.m_is_sale)
                                {
                                    bd.m_build_status = 7;
                                    break;
                                }
                            }
                        }
                    }
                    break;
                case 3:
                    bd.m_build_status = 7;
                    break;
            }
        }

        //障碍物解锁数量限制
        if (bd.m_function_type == (int)BuildingFunction.OBSTACLE)
        {
            // For obstacles, the current unlock count is compared against buff 109 as the limit.
            // During guide stage 1 a limit of 0 or less is raised to count + 1, which keeps one
            // more removal open. Reaching the limit gives status 8, unless this obstacle is
            // already being removed (status 1).
            bd.m_unblock_num = unblock_num;
            bd.m_unblock_limit = BuffModel.GetTotalBuff(109, true);
            if (GuideModel.IsGuideing() && GuideModel.GetCurStageIndex() == 1 && bd.m_unblock_limit <= 0)
            {
                bd.m_unblock_limit = bd.m_unblock_num + 1;
            }
            if (bd.m_unblock_num >= bd.m_unblock_limit && bd.m_build_status != 1)
            {
                bd.m_build_status = 8;
            }
        }

        //下一级增加的buff
        bd.m_buff_list = new List<BuffReward>();
        if (bd.m_top_level != bd.m_level)
        {
            List<GameBaseData.BuffDict> buff_dict_list = tb.b.b0;
            GameBaseData.BuffDict cur_buff = default(GameBaseData.BuffDict);
            // At level 0, cur_buff stays default, so its dict is null and the full next-level
            // value is used.
            if (bd.m_level > 0)
            {
                cur_buff = buff_dict_list[bd.m_level - 1];
            }
            GameBaseData.BuffDict next_buff = buff_dict_list[bd.m_level];

            foreach (KeyValuePair<int, GameBaseData.Buff> kvp in next_buff.dict)
            {
                GameBaseData.Buff buff = kvp.Value;
                BuffReward br = new BuffReward();
                br.m_id = buff.list[0];
                br.m_icon_name = DataUtil.GetIconName(ICON_TYPE.BUFF_SMALL_ICON, br.m_id);
                br.m_type = buff.list[3];
                int val = buff.list[1];
                if (cur_buff.dict != null && cur_buff.dict.ContainsKey(kvp.Key))
                {
                    val -= cur_buff.dict[kvp.Key].list[1];
                }
                br.m_val = val;
                br.m_is_display = buff.list[4] > 0;
                if (br.m_val != 0 && br.m_is_display)
                {
                    bd.m_buff_list.Add(br);
                }
            }
        }

        bd.m_top_buff_list = new List<BuffReward>();
        // Rewards are parsed over the current and top levels. m_top_buff_list is left as an empty
        // list.
        bd.m_reward_list = DataUtil.ParseRewardList(tb.b, bd.m_level, bd.m_top_level);

        return bd;
    }

    /// <summary>
    /// 获得建筑属性(带缓存)
    /// </summary>
    /// <param name="building_id"></param>
    /// <returns></returns>
    public static BuildingAttribute GetBuildingAttribute(int building_id)
    {
        // Returns the cached entry when one exists. An id that GameData does not know gets an
        // empty BuildingAttribute, which is not cached, so every later call looks it up again.
        // Otherwise the table row is copied field by field, defaults are filled in, and the result
        // is cached until Init or UpdateCacheBuildingRes clears it.
        BuildingAttribute ba = new BuildingAttribute();

        if (building_att_hash.ContainsKey(building_id))
        {
            return building_att_hash[building_id];
        }

        Dictionary<int, GameBaseData.Building> d_dict = GameData.GetBuildingDict();
        if (!d_dict.ContainsKey(building_id))
        {
            return ba;
        }

        GameBaseData.Building tb = d_dict[building_id];
        ba.m_id = building_id;
        ba.m_display_order = tb.a.a1;
        ba.m_can_multiple = tb.a.a2;
        ba.m_can_deconstruct = tb.a.a3;
        ba.m_area_type = tb.a.a4;
        ba.m_function_type = tb.a.a5;
        ba.m_in_used = tb.a.a7;
        // As in GetBuildingDetail, the top level is the number of r0 rows.
        ba.m_top_level = tb.r.r0.Count;
        ba.m_changed_to = tb.a.a10;
        ba.m_size = tb.a.a11;
        ba.m_type = tb.a.a12;
        ba.m_age = tb.a.a14;
        // A building is level-less when a15 is 0. Level-less buildings get age 1 icons and fail
        // IsMeetPrecondition.
        ba.m_without_level = tb.a.a15 == 0;

        // a16 is copied item by item into a new list, so m_age_list is a separate list from the
        // table row's a16.
        ba.m_age_list = new List<int>();
        for (int i = 0; i < tb.a.a16.Count; i++)
        {
            ba.m_age_list.Add(tb.a.a16[i]);
        }

        ba.m_under_type_list = new List<int>();
        // When a17 is empty, a four-entry default is used: 2, 2, 2, 2 for wall-defence buildings
        // and 1, 1, 0, 0 for everything else.
        if (tb.a.a17.Count > 0)
        {
            for (int i = 0; i < tb.a.a17.Count; i++)
            {
                ba.m_under_type_list.Add(tb.a.a17[i]);
            }
        }
        else if (ba.m_type == (int)BuildingType.WALL_DEF)
        {
            ba.m_under_type_list.Add(2);
            ba.m_under_type_list.Add(2);
            ba.m_under_type_list.Add(2);
            ba.m_under_type_list.Add(2);
        }
        else
        {
            ba.m_under_type_list.Add(1);
            ba.m_under_type_list.Add(1);
            ba.m_under_type_list.Add(0);
            ba.m_under_type_list.Add(0);
        }

        // A size of 0 in the table is treated as 3.
        if (ba.m_size == 0)
        {
            ba.m_size = 3;
        }

        // The icon id can depend on PlayerModel.Age(), so the cached value reflects the age at the
        // first lookup. Adding happens only after the cache check above, so Add never meets an
        // existing key.
        ba.m_icon_id = GetBuildingRes(ba);
        building_att_hash.Add(building_id, ba);

        return ba;
    }

    /// <summary>
    /// 清除所有资源
    /// </summary>
    public static void UpdateCacheBuildingRes()
    {
        // Does the same as Init: drops every cached attribute, so icon ids are recomputed with the
        // current age on the next lookup.
        building_att_hash.Clear();
    }

    private static string GetBuildingRes(BuildingAttribute ba)
    {
        //针对特定类型按时代显示不同模型，并添加直接跳转模型
        int age = (ba.m_type != (int)BuildingType.NORMAL || ba.m_without_level || ba.m_area_type == DocmBaseData.AREA_ID.DECORATION) ? 1 : PlayerModel.Age();
        return ba.m_id + "-" + age;
    }

    /// <summary>
    /// 按function_type获得building attribute
    /// </summary>
    /// <param name="function_type"></param>
    /// <returns></returns>
    public static BuildingAttribute GetBuildingAttrByType(int function_type)
    {
        BuildingAttribute ba = new BuildingAttribute();
        GameBaseData.Building tb = GetBuildingByType(function_type);
        // The id comes from a0 of the row that GetBuildingByType selects for the current age, and
        // the cached attribute for that id is returned.
        int building_id = tb.a.a0;
        ba = GetBuildingAttribute(building_id);

        return ba;
    }

    //按时代获取表里该时代类型建筑的最大等级
    public static int GetCastleMaxLevelByAge(int age)
    {
        // Returns the index of the first castle level row whose age equals age + 1, which is the
        // number of rows before the next age starts. Example: rows 0 to 4 of age 1 and row 5 of
        // age 2 give 5 for age 1. Any age above 2 returns the row count. An empty table, or a next
        // age that never appears, returns int.MaxValue.
        int castle_max_level = int.MaxValue;

        List<GameBaseData.CastleLevel> castle_level_list = GameData.GetCastleLevelList();
        if (castle_level_list.Count > 0)
        {
            int t_age = age + 1;
            if (t_age > 3)
            {
                castle_max_level = castle_level_list.Count;
            }
            else
            {
                for (int i = 0; i < castle_level_list.Count; i++)
                {
                    int tage = castle_level_list[i].age;
                    if (tage == t_age)
                    {
                        castle_max_level = i;
                        break;
                    }
                }
            }
        }

        return castle_max_level;
    }

    //根据等级获得城堡属于当前时代
    public static int GetAgeByCastleLevel(int level)
    {
        // Levels count from 1, so level 1 reads row 0. A level of 0, or one above the row count,
        // throws. An empty table returns 0.
        int cur_age = 0;

        List<GameBaseData.CastleLevel> castle_level_list = GameData.GetCastleLevelList();
        if (castle_level_list.Count > 0)
        {
            cur_age = castle_level_list[level - 1].age;
        }

        return cur_age;
    }

    /// <summary>
    /// 按function_type获得building
    /// </summary>
    /// <param name="func_type"></param>
    /// <returns></returns>
    public static GameBaseData.Building GetBuildingByType(int func_type)
    {
        // Returns the first row, in dictionary order, whose a5 equals func_type and whose a16
        // contains the current age. Rows with an empty a16 are never chosen. Without a match, a
        // new default Building is returned.
        Dictionary<int, GameBaseData.Building> d_dict = GameData.GetBuildingDict();
        //当前纪元
        int cur_age = PlayerModel.Age();
        foreach (KeyValuePair<int, GameBaseData.Building> kvp in d_dict)
        {
            GameBaseData.Building tb = d_dict[kvp.Key];
            if (tb.a.a5 == func_type)
            {
                if (tb.a.a16.Count > 0)
                {
                    for (int apr = 0; apr < tb.a.a16.Count; apr++)
                    {
                        int bage = tb.a.a16[apr];
                        if (bage == cur_age)
                        {
                            return tb;
                        }
                    }
                }
            }
        }

        return new GameBaseData.Building();
    }

    /// <summary>
    /// 更新需要更新的信息
    /// </summary>
    /// <param name="bd"></param>
    /// <returns></returns>
    public static BuildingDetail UpdateBuildingDetail(BuildingDetail bd)
    {
        // Re-reads the level at bd's position from the user JSON, getting 0 if the position is
        // gone, and rebuilds the whole detail. Status, cost, times and buffs therefore all reflect
        // the current state, not the old values in bd.
        int level = GetLocationLevel(bd.m_pos_id);
        return GetBuildingDetail(bd.m_id, level, bd.m_pos_id);
    }

    /// <summary>
    /// 判断是否满足建造前提条件
    /// </summary>
    /// <param name="building_id"></param>
    /// <param name="level"></param>
    /// <returns></returns>
    public static bool IsMeetPrecondition(int building_id, int level)
    {
        // Level-less buildings, and buildings already at their top level, return false without any
        // check. Otherwise the answer is CheckForceRequire on the row's r at this level, and false
        // for ids GameData does not know.
        BuildingAttribute ba = GetBuildingAttribute(building_id);
        if (ba.m_without_level || level == ba.m_top_level)
        {
            return false;
        }

        Dictionary<int, GameBaseData.Building> d_dict = GameData.GetBuildingDict();
        if (d_dict.ContainsKey(building_id))
        {
            GameBaseData.Building tb = d_dict[building_id];
            return DataUtil.CheckForceRequire(tb.r, level);
        }

        return false;
    }

    /// <summary>
    /// 根据功能+年龄返回building
    /// </summary>
    /// <param name="function"></param>
    /// <param name="age"></param>
    /// <returns></returns>
    public static BuildingAttribute GetBuildingAttributeByAge(int function, int age)
    {
        // Scans every row, caching each one through GetBuildingAttribute, and returns the first
        // attribute whose function and age list match. Without a match, the attribute of the last
        // id visited is returned, so its m_function_type can differ from function. An empty table
        // gives a new BuildingAttribute.
        BuildingAttribute ba = new BuildingAttribute();

        Dictionary<int, GameBaseData.Building> d_dict = GameData.GetBuildingDict();

        if (d_dict.Count <= 0)
        {
            return ba;
        }

        foreach (KeyValuePair<int, GameBaseData.Building> kvp in d_dict)
        {
            ba = GetBuildingAttribute(kvp.Key);
            if (ba.m_function_type == function && ba.m_age_list.Contains(age))
            {
                return ba;
            }
        }

        return ba;
    }

    private static bool IsBaseRecommendBuild(int building_id)
    {
        bool flag = false;
        return flag;
    }


    public static MdNetParam RequestBuild(BuildingDetail bd, int upgrade_type, int pos)
    {
        // The experience value is based on the raw table time of the next level, before any buffs.
        // It stays 0 when bd.m_id is missing from GameData. Row next_level - 1 is read the same
        // way as in GetBuildingDetail.
        int time = 0;
        Dictionary<int, GameBaseData.Building> d_dict = GameData.GetBuildingDict();
        GameBaseData.Building building_data;
        if (d_dict.ContainsKey(bd.m_id))
        {
            building_data = d_dict[bd.m_id];
            time = building_data.r.r0[bd.m_next_level - 1].a0;
        }

        //使用时间
        int exp = DataUtil.BuildingTimeToExp(time);

        // This is the only request in this class built with the last constructor flag set to true.
        // It is also the only one that changes local tables and sets callbacks.
        MdNetParam param = new MdNetParam(Const.s_server_url, "building_upgrade", 0, false, false, false, false, true);
        param.AddParam("key0", upgrade_type);
        param.AddParam("key1", pos);
        param.AddParam("key2", bd.m_id);
        param.AddParam("key3", bd.m_next_level);
        // key4 carries the gem cost for any non-zero upgrade_type and the bonused build time for
        // type 0.
        param.AddParam("key4", upgrade_type != 0 ? bd.m_building_gem_cost : bd.m_build_time);
        param.AddParam("key5", exp);
        param.AddParam("key6", 0);

        // A client-side action id is taken here. It becomes key7 and also names the action written
        // into the local action table. ResetClientActionId is set as both callbacks at the end.
        string action_id = ActionModel.GetClientActionId().ToString();
        param.AddParam("key7", action_id);
        #region  执行更改本地表  离线预设参数:cb
        //被更改的表名
        List<string> t_modify_tables = new List<string>();
        //快速升级
        if (upgrade_type == 1 || bd.m_build_time == 0)
        {
            //获取数据
            var table_city = DataManager.GetLocalTable("svr_city_list", true, 0, param.m_seq_num);
            // Instant path, taken for upgrade type 1 or any build with zero time: the new level
            // goes straight into svr_city_list, and svr_action_list is only refreshed. Every table
            // touched is added to t_modify_tables so SetCleanLocalTableCallBack receives it.
            t_modify_tables.Add("svr_city_list");
            t_modify_tables.Add("svr_action_list");

            if (table_city != null && table_city.m_data != null)
            {
                JSONObject svr_data = table_city.m_data;

                //修改建筑信息
                if (bd.m_next_level == 1)
                {
                    JSONObject tarr = new JSONObject(JSONObject.Type.ARRAY);
                    tarr.SetField(0, new JSONObject(bd.m_id));
                    tarr.SetField(1, new JSONObject(bd.m_next_level));
                    svr_data[0]["building"].SetField(pos.ToString(), tarr);
                }
                else
                {
                    svr_data[0]["building"][pos.ToString()].SetField(1, new JSONObject(bd.m_next_level));
                }

                for (int tt0 = 0; tt0 < bd.m_requirement.Count; tt0++)
                {
                    Requirement tt1 = bd.m_requirement[tt0];
                    // Resource requirements are subtracted locally, with the result floored at 0.
                    // For example, 50 owned and 80 required stores 0. Resources are indexed by the
                    // requirement's m_id.
                    if (tt1.m_type == Const.REQ_RESOURCE)
                    {
                        long res_num = svr_data[0]["resource"][bd.m_requirement[tt0].m_id].l - bd.m_requirement[tt0].m_require;
                        res_num = res_num >= 0 ? res_num : 0;
                        svr_data[0]["resource"].SetField(bd.m_requirement[tt0].m_id, new JSONObject(res_num));
                    }
                }
                DataManager.SetLocalTable("svr_city_list", svr_data, param.m_seq_num);
                DataManager.UpdateTable("svr_action_list");
            }

            //gem
            if (upgrade_type == 1)
            {
                //get gem
                var table_login = DataManager.GetLocalTable("svr_login", true, 0, param.m_seq_num);
                // For a gem upgrade, the gem field of the local login table is set to
                // UserData.GetGems() minus m_building_gem_cost, the cost GetBuildingDetail
                // computed.
                t_modify_tables.Add("svr_login");
                if (table_login != null && table_login.m_data != null)
                {
                    JSONObject user_info = table_login.m_data;
                    int t_gem = UserData.GetGems();
                    user_info.SetField("gem", new JSONObject(t_gem - bd.m_building_gem_cost));
                    DataManager.SetLocalTable("svr_login", user_info, param.m_seq_num);
                }
            }
        }
        //普通升级
        if (upgrade_type == 0)
        {
            //剥夺资源
            var table_city = DataManager.GetLocalTable("svr_city_list", true, 0, param.m_seq_num);
            // Normal path: the same resource subtraction as the instant path, but with no floor at
            // 0. The action table is always listed as modified.
            t_modify_tables.Add("svr_city_list");
            if (table_city != null && table_city.m_data != null)
            {
                JSONObject svr_data = table_city.m_data;
                for (int tt0 = 0; tt0 < bd.m_requirement.Count; tt0++)
                {
                    Requirement tt1 = bd.m_requirement[tt0];
                    if (tt1.m_type == Const.REQ_RESOURCE)
                    {
                        long res_num = svr_data[0]["resource"][bd.m_requirement[tt0].m_id].l - bd.m_requirement[tt0].m_require;
                        svr_data[0]["resource"].SetField(bd.m_requirement[tt0].m_id, new JSONObject(res_num));
                    }
                }
                DataManager.SetLocalTable("svr_city_list", svr_data, param.m_seq_num);
            }
            t_modify_tables.Add("svr_action_list");

            //新加行动
            if (bd.m_build_time > 0)
            {
                // A timed build stores the new action id in svr_compute_res and adds a new action
                // to svr_action_list in mode 1. The action starts from the GetBuildActionJsonStr
                // template, whose "action_id" text is replaced by the real id throughout.
                var table_compute_res = DataManager.GetLocalTable("svr_compute_res", true, 0, param.m_seq_num);
                t_modify_tables.Add("svr_compute_res");
                if (table_compute_res != null && table_compute_res.m_data != null)
                {
                    JSONObject data_json = table_compute_res.m_data;
                    data_json.SetField("new_action_id", new JSONObject(action_id));
                    DataManager.SetLocalTable("svr_compute_res", data_json, param.m_seq_num);
                }

                var table_action = DataManager.GetLocalTable("svr_action_list", true, 1, param.m_seq_num);
                if (table_action != null && table_action.m_data != null)
                {
                    //json str
                    string action_json_str = ActionModel.GetBuildActionJsonStr();
                    //修改refid
                    action_json_str = action_json_str.Replace("action_id", action_id);
                    JSONObject action_json = new JSONObject(action_json_str);

                    // The action's param gets the id, position and target level. Its basic slots
                    // 0, 1, 7, 8 and 9 get the action id, user id, start time, duration and end
                    // time. For example, a start at 1000 with a duration of 417 gives an end of
                    // 1417.
                    action_json[action_id]["param"].SetField("id", new JSONObject(bd.m_id));
                    action_json[action_id]["param"].SetField("pos", new JSONObject(pos));
                    action_json[action_id]["param"].SetField("target_lv", new JSONObject(bd.m_next_level));
                    action_json[action_id]["basic"].SetField(0, new JSONObject(action_id));
                    action_json[action_id]["basic"].SetField(1, new JSONObject(UserData.GetUserId()));
                    action_json[action_id]["basic"].SetField(7, new JSONObject(TimerManager.GameTime()));
                    action_json[action_id]["basic"].SetField(8, new JSONObject(bd.m_build_time));
                    action_json[action_id]["basic"].SetField(9, new JSONObject(TimerManager.GameTime() + bd.m_build_time));
                    ActionModel.m_last_seq_self = 0;
                    //设置table
                    DataManager.SetLocalTable("svr_action_list", action_json, param.m_seq_num, 1);
                }
            }
            else
            {
                // A zero-time normal build creates no action here, so the action table is only
                // refreshed.
                DataManager.UpdateTable("svr_action_list");
            }
        }
        #endregion
        param.SetCallBack(ActionModel.ResetClientActionId, ActionModel.ResetClientActionId);
        param.SetCleanLocalTableCallBack(t_modify_tables);
        return param;
    }

    public static MdNetParam RequestBuildSync(BuildingDetail bd, int upgrade_type, int pos)
    {
        // Sends the same key0 to key6 as RequestBuild, but takes no client action id, changes no
        // local tables and sets no callbacks.
        int time = 0;
        Dictionary<int, GameBaseData.Building> d_dict = GameData.GetBuildingDict();
        GameBaseData.Building building_data;
        if (d_dict.ContainsKey(bd.m_id))
        {
            building_data = d_dict[bd.m_id];
            time = building_data.r.r0[bd.m_next_level - 1].a0;
        }

        //使用时间
        int exp = DataUtil.BuildingTimeToExp(time);

        MdNetParam param = new MdNetParam(Const.s_server_url, "building_upgrade", 0, false, false, false, false, false);
        param.AddParam("key0", upgrade_type);
        param.AddParam("key1", pos);
        param.AddParam("key2", bd.m_id);
        param.AddParam("key3", bd.m_next_level);
        param.AddParam("key4", upgrade_type != 0 ? bd.m_building_gem_cost : bd.m_build_time);
        param.AddParam("key5", exp);
        param.AddParam("key6", 0);

        return param;
    }

    public static MdNetParam RequestBuildDecoration(BuildingDetail bd, int pos)
    {
        // Sends only the decoration id and the position; no time, cost or experience is included.
        MdNetParam param = new MdNetParam(Const.s_server_url, "build_decoration", 0, false, false, false, false, false);
        param.AddParam("key0", bd.m_id);
        param.AddParam("key1", pos);

        return param;
    }

    /// <summary>
    /// 清除障碍物
    /// </summary>
    public static MdNetParam RequestClearObstacle(BuildingDetail bd, int clear_type, int pos)
    {
        // The table time is read as in RequestBuild. key3 carries the gem cost for any non-zero
        // clear_type and the bonused time otherwise; key4 is always 0.
        int time = 0;
        Dictionary<int, GameBaseData.Building> d_dict = GameData.GetBuildingDict();
        GameBaseData.Building building_data;
        if (d_dict.ContainsKey(bd.m_id))
        {
            building_data = d_dict[bd.m_id];
            time = building_data.r.r0[bd.m_next_level - 1].a0;
        }
        //使用时间
        int exp = DataUtil.BuildingTimeToExp(time);

        MdNetParam param = new MdNetParam(Const.s_server_url, "remove_obstacle", 0, false, false, false, false, false);
        param.AddParam("key0", clear_type);
        param.AddParam("key1", pos);
        param.AddParam("key2", bd.m_id);
        param.AddParam("key3", clear_type != 0 ? bd.m_building_gem_cost : bd.m_build_time);
        param.AddParam("key4", 0);

        return param;
    }

    //移除
    public static MdNetParam RequestRemove(int id, int pos, int upgrade_type, int cost)
    {
        // key2 is the cost the caller passes in. For GEM_USE, key3 is the ItemID.INSTANT_BUILD id
        // itself; otherwise it is that item's current price from ItemModel.
        MdNetParam param = new MdNetParam(Const.s_server_url, "building_remove", 0, false, false, false, false, false);
        param.AddParam("key0", upgrade_type);
        param.AddParam("key1", pos);
        param.AddParam("key2", cost);
        if (upgrade_type == Const.GEM_USE)
        {
            param.AddParam("key3", ItemID.INSTANT_BUILD);
        }
        else
        {
            int now_price = ItemModel.GetItemNowPrice(ItemID.INSTANT_BUILD);
            param.AddParam("key3", now_price);
        }

        return param;
    }

    /// <summary>
    /// 获取建筑面积类型
    /// </summary>
    /// <returns></returns>
    public static int GetAreaTypeById(int id)
    {
        // An id unknown to GameData falls back to FREE_MAP instead of failing.
        int area = DocmBaseData.AREA_ID.FREE_MAP;
        Dictionary<int, GameBaseData.Building> d_dict = GameData.GetBuildingDict();
        if (d_dict.ContainsKey(id))
        {
            GameBaseData.Building.Attribute attr = d_dict[id].a;
            area = attr.a4;
        }
        return area;
    }

    /// <summary>
    /// 返回功能类型相同的建筑最大等级
    /// </summary>
    /// <param name="function_type"></param>
    /// <returns></returns>
    public static int GetMaxLevelByFunction(int function_type)
    {
        // Each placed building's function type is looked up through the attribute cache, and the
        // highest level is kept. Returns 0 when no building of that function is placed, which
        // IsBuildNeedSync relies on for function type 19.
        JSONObject building = UserData.GetBuildingJson();
        int level = 0;

        if (JSONObject.IsValid(building))
        {
            BetterList<string> location_list = building.keys;

            for (int i = 0, max = building.keys_count; i < max; ++i)
            {
                JSONObject t_building = building[location_list[i]];
                int bid = (int)t_building[0].l;

                BuildingAttribute ba = GetBuildingAttribute(bid);
                if (function_type == ba.m_function_type)
                {
                    int t_level = (int)t_building[1].l;
                    level = Mathf.Max(level, t_level);
                }
            }
        }

        return level;
    }

    /// <summary>
    /// 返回功能类型相同的建筑最小等级
    /// </summary>
    /// <param name="function_type"></param>
    /// <returns></returns>
    public static int GetMinLevelByFunction(int function_type)
    {
        JSONObject building = UserData.GetBuildingJson();
        // -1 marks that nothing has been found yet, so the first match seeds the minimum. -1 is
        // returned when no building of that function is placed.
        int level = -1;

        if (JSONObject.IsValid(building))
        {
            BetterList<string> location_list = building.keys;
            for (int i = 0, max = building.keys_count; i < max; ++i)
            {
                JSONObject t_building = building[location_list[i]];
                int bid = (int)t_building[0].l;

                BuildingAttribute ba = GetBuildingAttribute(bid);
                if (function_type == ba.m_function_type)
                {
                    int t_level = (int)t_building[1].l;
                    if (level < 0)
                    {
                        level = t_level;
                    }
                    else
                    {
                        level = Mathf.Min(level, t_level);
                    }
                }
            }
        }

        return level;
    }

    /// <summary>
    /// 获取游戏表里的功能类型所在时代的最大等级
    /// </summary>
    /// <param name="function_type"></param>
    /// <returns></returns>
    public static int GetGameMaxLvByFunction(int function_type)
    {
        // Returns the table top level (the r0 row count) of the first building with that function
        // that is available in the current age, in dictionary order. Returns 0 when none matches.
        Dictionary<int, GameBaseData.Building> d_dict = GameData.GetBuildingDict();
        int top_level = 0;
        //当前纪元
        int cur_age = PlayerModel.Age();

        if (d_dict.Count > 0)
        {
            foreach (KeyValuePair<int, GameBaseData.Building> kvp in d_dict)
            {
                BuildingAttribute ba = GetBuildingAttribute(kvp.Key);
                if (function_type == ba.m_function_type)
                {
                    if (ba.m_age_list.Contains(cur_age))
                    {
                        top_level = ba.m_top_level;
                        return top_level;
                    }
                }
            }
        }
        return top_level;
    }

    /// <summary>
    /// 获取建筑本地数据的同id的最大等级
    /// </summary>
    /// <param name="building_id"></param>
    /// <returns></returns>
    public static int GetMaxLevel(int building_id)
    {
        // Returns the highest placed level for this exact id, or 0 when it is not placed;
        // HasBuilding relies on this. Copies stored at level 0 also give 0.
        JSONObject building = UserData.GetBuildingJson();
        int level = 0;

        if (JSONObject.IsValid(building))
        {
            BetterList<string> location_list = building.keys;

            for (int i = 0, max = building.keys_count; i < max; ++i)
            {
                JSONObject t_building = building[location_list[i]];
                int bid = (int)t_building[0].l;

                if (building_id == bid)
                {
                    int t_level = (int)t_building[1].l;
                    level = Mathf.Max(level, t_level);
                }
            }
        }

        return level;
    }

    /// <summary>
    /// 获取本地数据里最小等级
    /// </summary>
    /// <param name="building_id"></param>
    /// <returns></returns>
    public static int GetMinLevel(int building_id)
    {
        JSONObject building = UserData.GetBuildingJson();
        // Same -1 seed as GetMinLevelByFunction, but matched on the exact id instead of the
        // function type.
        int level = -1;

        if (JSONObject.IsValid(building))
        {
            BetterList<string> location_list = building.keys;
            for (int i = 0, max = building.keys_count; i < max; ++i)
            {
                JSONObject t_building = building[location_list[i]];
                int bid = (int)t_building[0].l;
                if (building_id == bid)
                {
                    int t_level = (int)t_building[1].l;
                    if (level < 0)
                    {
                        level = t_level;
                    }
                    else
                    {
                        level = Mathf.Min(level, t_level);
                    }
                }
            }
        }

        return level;
    }

    //获得建筑所有的等级队列
    public static List<int> GetLevelList(int building_id)
    {
        // One entry per placed copy, in JSON key order and unsorted. For example, three copies
        // give [3, 5, 3]. The list is empty when the id is not placed.
        List<int> tb_list = new List<int>();
        JSONObject building = UserData.GetBuildingJson();
        if (JSONObject.IsValid(building))
        {
            BetterList<string> location_list = building.keys;
            for (int i = 0, max = building.keys_count; i < max; ++i)
            {
                JSONObject t_building = building[location_list[i]];
                int bid = (int)t_building[0].l;

                if (building_id == bid)
                {
                    tb_list.Add((int)t_building[1].l);
                }
            }
        }

        return tb_list;
    }

    /// <summary>
    /// 获取功能类型最大等级建筑所在位置
    /// </summary>
    /// <param name="funtion_type"></param>
    /// <returns></returns>
    public static int GetMaxLevelLocation(int funtion_type)
    {
        JSONObject building = UserData.GetBuildingJson();
        // level holds the running maximum, so any copy that equals it replaces postion, and among
        // ties the last one in key order wins. A copy at level 0 equals the starting 0, so a
        // function whose copies are all level 0 still returns a position.
        int level = 0;
        int postion = -1;

        if (JSONObject.IsValid(building))
        {
            BetterList<string> location_list = building.keys;

            for (int i = 0, max = building.keys_count; i < max; ++i)
            {
                JSONObject t_building = building[location_list[i]];
                int bid = (int)t_building[0].l;

                BuildingAttribute ba = GetBuildingAttribute(bid);
                if (funtion_type == ba.m_function_type)
                {
                    int t_level = (int)t_building[1].l;
                    level = Mathf.Max(level, t_level);
                    if (level == t_level)
                    {
                        postion = int.Parse(location_list[i]);
                    }
                }
            }
        }

        return postion;
    }

    /// <summary>
    /// 获取功能类型最大等级建筑所在位置,且非升级中建筑
    /// </summary>
    /// <param name="function_type"></param>
    /// <returns></returns>
    public static int GetMaxLevelCommonStatusLocation(int function_type)
    {
        // Only the first decoration-build action is checked. If there is none, or it is not at the
        // max-level position, that position is returned directly.
        List<ActionDetail> ad_list = ActionModel.GetActionDetailList(Const.ACT_BUILD_DECORATION, 0);

        ActionDetail ad = new ActionDetail();
        ad.m_action_id = ActionDetail.INVALID_ACTION_ID;
        if (ad_list.Count > 0)
        {
            ad = ad_list[0];
        }

        int max_coord = BuildingModel.GetMaxLevelLocation(function_type);
        // When the first decoration action sits at the max-level position, the highest-level other
        // copy of the function is chosen. The strict < means the first one in key order wins ties
        // and level 0 copies are never picked. With no other copy, the max-level position is
        // returned after all.
        if (max_coord == -1 || ad.m_action_id == ActionDetail.INVALID_ACTION_ID)
        {
            return max_coord;
        }
        ActionParamBuild ap = (ActionParamBuild)ad.m_param;
        if (ap.m_place_id != max_coord)
        {
            return max_coord;
        }

        JSONObject building = UserData.GetBuildingJson();
        int level = 0;
        int postion = -1;

        if (JSONObject.IsValid(building))
        {
            BetterList<string> location_list = building.keys;

            for (int i = 0, max = building.keys_count; i < max; ++i)
            {
                JSONObject t_building = building[location_list[i]];
                int bid = (int)t_building[0].l;

                BuildingAttribute ba = GetBuildingAttribute(bid);
                if (function_type == ba.m_function_type)
                {
                    int t_postion = int.Parse(location_list[i]);
                    if (t_postion == max_coord)
                    {
                        continue;
                    }
                    int t_level = (int)t_building[1].l;

                    if (level < t_level)
                    {
                        level = t_level;
                        postion = t_postion;
                    }
                }
            }
        }

        if (postion == -1)
        {
            return max_coord;
        }

        return postion;
    }

    /// <summary>
    /// 获取功能类型最小等级建筑所在位置,且非升级中建筑
    /// </summary>
    /// <param name="function_type"></param>
    /// <returns></returns>
    public static int GetMinLevelCommonStatusLocation(int function_type)
    {
        // Mirrors GetMaxLevelCommonStatusLocation for the lowest level. level starts at
        // int.MaxValue and uses a strict >, so the first lowest copy in key order wins among the
        // others. The fallback is min_coord.
        List<ActionDetail> ad_list = ActionModel.GetActionDetailList(Const.ACT_BUILD_DECORATION, 0);

        ActionDetail ad = new ActionDetail();
        ad.m_action_id = ActionDetail.INVALID_ACTION_ID;
        if (ad_list.Count > 0)
        {
            ad = ad_list[0];
        }

        int min_coord = BuildingModel.GetMinLevelLocation(function_type);
        if (min_coord == -1 || ad.m_action_id == ActionDetail.INVALID_ACTION_ID)
        {
            return min_coord;
        }
        ActionParamBuild ap = (ActionParamBuild)ad.m_param;
        if (ap.m_place_id != min_coord)
        {
            return min_coord;
        }

        JSONObject building = UserData.GetBuildingJson();
        int level = int.MaxValue;
        int postion = -1;

        if (JSONObject.IsValid(building))
        {
            BetterList<string> location_list = building.keys;

            for (int i = 0, max = building.keys_count; i < max; ++i)
            {
                JSONObject t_building = building[location_list[i]];
                int bid = (int)t_building[0].l;

                BuildingAttribute ba = GetBuildingAttribute(bid);
                if (function_type == ba.m_function_type)
                {
                    int t_postion = int.Parse(location_list[i]);
                    if (t_postion == min_coord)
                    {
                        continue;
                    }
                    int t_level = (int)t_building[1].l;

                    if (level > t_level)
                    {
                        level = t_level;
                        postion = t_postion;
                    }
                }
            }
        }

        if (postion == -1)
        {
            return min_coord;
        }

        return postion;
    }

    /// <summary>
    /// 获取低于目标等级的最高等级建筑所在位置,且非升级中建筑
    /// </summary>
    /// <param name="building_id"></param>
    /// <param name="target_level"></param>
    /// <returns></returns>
    public static int GetMiddleLevelCommonStatusLocation(int building_id, int target_level)
    {
        // A target of 0 means no upper bound. Copies at a position with a running decoration-build
        // action are skipped, and the highest level strictly below the target wins. Example:
        // copies at levels 2, 4 and 6 with target 5 give the level 4 position, or the level 2
        // position if level 4 is busy. Level 0 copies are never chosen, and -1 means none
        // qualified.
        if (target_level == 0)
        {
            target_level = int.MaxValue;
        }

        List<ActionDetail> ad_list = ActionModel.GetActionDetailList(Const.ACT_BUILD_DECORATION, 0);
        Dictionary<int, int> action_hash = new Dictionary<int, int>();

        for (int i = 0; i < ad_list.Count; i++)
        {
            ActionParamBuild ap = (ActionParamBuild)ad_list[i].m_param;
            // Dictionary.Add throws ArgumentException if two decoration actions report the same
            // place id.
            action_hash.Add(ap.m_place_id, ap.m_place_id);
        }

        JSONObject building = UserData.GetBuildingJson();
        int level = 0;
        int postion = -1;

        if (JSONObject.IsValid(building))
        {
            BetterList<string> location_list = building.keys;

            for (int i = 0, max = building.keys_count; i < max; ++i)
            {
                JSONObject t_building = building[location_list[i]];

                int t_position = int.Parse(location_list[i]);
                int t_bid = (int)t_building[0].l;
                int t_level = (int)t_building[1].l;

                if (t_bid != building_id)
                {
                    continue;
                }

                if (t_level >= target_level)
                {
                    continue;
                }

                if (t_level > level)
                {
                    if (action_hash.ContainsKey(t_position))
                    {
                        continue;
                    }

                    postion = t_position;
                    level = t_level;
                }
            }
        }

        return postion;
    }

    /// <summary>
    /// 获取功能类型最小等级建筑所在位置
    /// </summary>
    /// <param name="function_type"></param>
    /// <returns></returns>
    public static int GetMinLevelLocation(int function_type)
    {
        JSONObject building = UserData.GetBuildingJson();
        // Unlike the max version, a tie resets postion too, since level already equals t_level
        // after Min. So among copies at the lowest level, the last one in key order wins.
        int level = -1;
        int postion = -1;

        if (JSONObject.IsValid(building))
        {
            BetterList<string> location_list = building.keys;

            for (int i = 0, max = building.keys_count; i < max; ++i)
            {
                JSONObject t_building = building[location_list[i]];
                int bid = (int)t_building[0].l;

                BuildingAttribute ba = GetBuildingAttribute(bid);
                if (function_type == ba.m_function_type)
                {
                    int t_level = (int)t_building[1].l;
                    if (level < 0)
                    {
                        level = t_level;
                    }
                    else
                    {
                        level = Mathf.Min(level, t_level);
                    }
                    if (level == t_level)
                    {
                        postion = int.Parse(location_list[i]);
                    }
                }
            }
        }

        return postion;
    }

    /// <summary>
    /// 获取建筑等级
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    private static int GetLocationLevel(int position)
    {
        // Returns 0 both when the position is not in the JSON and when the JSON is invalid.
        // UpdateBuildingDetail then rebuilds with that 0.
        JSONObject building = UserData.GetBuildingJson();
        int level = 0;

        if (JSONObject.IsValid(building))
        {
            if (building.HasField(position.ToString()))
            {
                level = (int)building[position.ToString()][1].l;
            }
        }

        return level;
    }

    /// <summary>
    /// 获取拥有该建筑的总数，包括建造中的, 0为没有该建筑
    /// </summary>
    /// <param name="building_id"></param>
    /// <returns></returns>
    public static int GetTotalCount(int building_id, bool include_creating)
    {
        // Counts placed copies of any level, including 0. When include_creating is true, it also
        // adds build-upgrade actions whose target level is 1. Upgrades of placed copies are left
        // out, so a copy being upgraded is not counted twice.
        JSONObject building = UserData.GetBuildingJson();
        int count = 0;

        if (JSONObject.IsValid(building))
        {
            BetterList<string> location_list = building.keys;

            for (int i = 0, max = building.keys_count; i < max; ++i)
            {
                JSONObject t_building = building[location_list[i]];
                int bid = (int)t_building[0].l;

                if (building_id == bid)
                {
                    ++count;
                }
            }
        }

        if (include_creating)
        {
            List<ActionDetail> buildings = ActionModel.GetBuildList();
            for (int i = 0; i < buildings.Count; i++)
            {
                ActionDetail ad = buildings[i];
                ActionParamBuild ap = (ActionParamBuild)ad.m_param;
                if (ad.m_action_type != ActionType.TYPE_BUILD_UPGRADE)
                    continue;
                if (ap.m_target_level != 1)
                    continue;
                if (ap.m_id == building_id)
                {
                    ++count;
                }
            }
        }

        return count;
    }

    /// <summary>
    /// 判断建筑是否正在建造中
    /// </summary>
    public static bool HasBuildingUpgrading(int building_id)
    {
        // Any ACT_BUILD action for this id counts, whether first build or upgrade, at any
        // position.
        List<ActionDetail> action_list = ActionModel.GetActionDetailList(Const.ACT_BUILD);

        foreach (ActionDetail action in action_list)
        {
            if (((ActionParamBuild)action.m_param).m_id == building_id)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 获取正在升级的建筑位置，没有返回-1
    /// </summary>
    public static int GetUpgradingBuildingPos(int building_id)
    {
        // Returns the place id of the first ACT_BUILD action for this id. With several copies
        // upgrading at once, later ones are not reported.
        List<ActionDetail> action_list = ActionModel.GetActionDetailList(Const.ACT_BUILD);

        foreach (ActionDetail action in action_list)
        {
            ActionParamBuild ap = (ActionParamBuild)action.m_param;
            if (ap.m_id == building_id)
            {
                return ap.m_place_id;
            }
        }

        return -1;
    }

    //功能类型的升级状态
    public static bool HasBuildingUpgradingByFunction(int func_type)
    {
        // Every running build action's id goes through the attribute cache to get its function
        // type, so ids GameData does not know have function type 0 from a default attribute.
        List<ActionDetail> action_list = ActionModel.GetActionDetailList(Const.ACT_BUILD);
        foreach (ActionDetail action in action_list)
        {
            if (GetBuildingAttribute(((ActionParamBuild)action.m_param).m_id).m_function_type == func_type)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 判断是否有建筑行动
    /// </summary>
    /// <returns></returns>
    public static bool HasBuildingAction()
    {
        // Checks the same three action kinds that GetBuildingDetail merges, and stops at the first
        // kind that has any action.
        List<ActionDetail> ad_list = ActionModel.GetActionDetailList(Const.ACT_BUILD);
        if (ad_list.Count > 0)
        {
            return true;
        }

        ad_list = ActionModel.GetActionDetailList(Const.ACT_BUILD_DECORATION);
        if (ad_list.Count > 0)
        {
            return true;
        }

        ad_list = ActionModel.GetActionDetailList(Const.ACT_REMOVE_OBSTACLE);
        if (ad_list.Count > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A copy stored at level 0 does not count as owned here, although GetTotalCount does count it.
    /// </summary>
    public static bool HasBuilding(int building_id)
    {
        return GetMaxLevel(building_id) > 0;
    }

    /// <summary>
    /// 应用建造速度加成
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    private static int CalcBounsedTime(int time)
    {
        // The bonus is in ten-thousandths, so 2500 means time / 1.25; for example, 100 becomes 80.
        // Rounding up means any fraction costs a full unit, and a zero bonus returns the time
        // unchanged.
        int bouns_buf = BuffModel.GetTotalBuff(BuffAttr.BUILD_SPEED);
        return Mathf.CeilToInt(time / (1.0f + (float)bouns_buf / 10000));
    }

    /// <summary>
    /// 加载第二建筑队列是否激活,
    /// 物品购买到时间之后该队列失效
    /// </summary>
    public static bool IsSecondQueueActive()
    {
        // Active only while the item action tied to BUIILD_CONCURRENT exists and ends after the
        // current game time.
        bool is_actived = false;
        ActionDetail ad = ActionModel.GetItemActionByBuffId(BuffAttr.BUIILD_CONCURRENT);
        if ((ad.m_action_id != ActionDetail.INVALID_ACTION_ID) &&
             (ad.m_time_end > TimerManager.GameTime()))
        {
            is_actived = true;
        }

        return is_actived;
    }

    /// <summary>
    /// 获取建筑队列数目
    /// </summary>
    /// <returns></returns>
    public static int GetBuildSlotNum()
    {
        // One slot normally and two while the second queue is active. GetBuildingDetail compares
        // this with the merged action count to decide on status 3.
        int slot_num = IsSecondQueueActive() == true ? 2 : 1;
        return slot_num;
    }

    /// <summary>
    /// Sets m_top_level on each attribute it gets from GetBuildingAttribute to the placed level, or
    /// to 1 for a first build in progress. In the result, the field therefore means the user's
    /// level, not the table maximum. Wall-defence entries are skipped only among placed buildings;
    /// in-progress builds are filtered by area alone.
    /// </summary>
    private static List<BuildingAttribute> GetUserBuildingAttributeList(int type, bool include_building = true)
    {
        List<BuildingAttribute> ba_list = new List<BuildingAttribute>();

        JSONObject building = UserData.GetBuildingJson();

        if (JSONObject.IsValid(building))
        {
            BetterList<string> location_list = building.keys;
            for (int i = 0, max = building.keys_count; i < max; ++i)
            {
                JSONObject t_building = building[location_list[i]];
                int bid = (int)t_building[0].l;

                BuildingAttribute ba = GetBuildingAttribute(bid);
                if (ba.m_type == (int)BuildingType.WALL_DEF)
                {
                    continue;
                }
                ba.m_top_level = (int)t_building[1].l;

                if (type == DocmBaseData.AREA_ID.ALL)
                {
                    ba_list.Add(ba);
                }
                else if (ba.m_area_type == type)
                {
                    ba_list.Add(ba);
                }
            }
        }

        if (include_building)
        {
            List<ActionDetail> buildings = ActionModel.GetBuildList();

            for (int i = 0; i < buildings.Count; i++)
            {
                ActionDetail ad = buildings[i];
                ActionParamBuild ap = (ActionParamBuild)ad.m_param;
                if (ad.m_action_type != ActionType.TYPE_BUILD_UPGRADE)
                    continue;
                if (ap.m_target_level != 1)
                    continue;
                BuildingAttribute ba = GetBuildingAttribute(ap.m_id);
                ba.m_top_level = ap.m_target_level;

                if (type == DocmBaseData.AREA_ID.ALL)
                {
                    ba_list.Add(ba);
                }
                else if (ba.m_area_type == type)
                {
                    ba_list.Add(ba);
                }
            }
        }

        return ba_list;
    }

    /// <summary>
    /// 用户已建造的类型建筑数量
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static int GetCurBuildingNum(int type, bool include_building = true)
    {
        // Among placed buildings, wall-defence and decoration types are left out. In-progress
        // first builds are counted by area only, without the type filter.
        int cur_num = 0;

        JSONObject building = UserData.GetBuildingJson();

        if (JSONObject.IsValid(building))
        {
            BetterList<string> location_list = building.keys;
            for (int i = 0, max = building.keys_count; i < max; ++i)
            {
                JSONObject t_building = building[location_list[i]];
                int bid = (int)t_building[0].l;

                BuildingAttribute ba = GetBuildingAttribute(bid);
                if (ba.m_type == (int)BuildingType.WALL_DEF || ba.m_type == (int)BuildingType.DECORATION)
                {
                    continue;
                }
                ba.m_top_level = (int)t_building[1].l;

                if (type == DocmBaseData.AREA_ID.ALL)
                {
                    ++cur_num;
                }
                else if (ba.m_area_type == type)
                {
                    ++cur_num;
                }
            }
        }

        if (include_building)
        {
            List<ActionDetail> buildings = ActionModel.GetBuildList();

            for (int i = 0; i < buildings.Count; i++)
            {
                ActionDetail ad = buildings[i];
                ActionParamBuild ap = (ActionParamBuild)ad.m_param;
                if (ad.m_action_type != ActionType.TYPE_BUILD_UPGRADE)
                    continue;
                if (ap.m_target_level != 1)
                    continue;
                BuildingAttribute ba = GetBuildingAttribute(ap.m_id);
                ba.m_top_level = ap.m_target_level;

                if (type == DocmBaseData.AREA_ID.ALL)
                {
                    ++cur_num;
                }
                else if (ba.m_area_type == type)
                {
                    ++cur_num;
                }
            }
        }
        return cur_num;
    }

    /// <summary>
    /// 返回用户可建造的类型建筑最大数量
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static int GetMaxBuildingNum(int type)
    {
        // Caps come from buffs with floors. Production and living areas get at least 2, and ALL
        // sums four buffs with a floor of 4. Decoration areas have no floor, and any other type
        // gets 0. For example, a production buff of 1 still yields 2.
        int max_num = 0;
        //根据种类计算地区建筑 总量=城市地区建筑数量+城镇地区建筑数量
        switch (type)
        {
            case DocmBaseData.AREA_ID.PRODUCE:
                max_num = BuffModel.GetTotalBuff(BuffAttr.MAX_PRODUCT_COUNT);
                max_num = Mathf.Max(max_num, 2);
                break;
            case DocmBaseData.AREA_ID.LIVE:
                max_num = BuffModel.GetTotalBuff(BuffAttr.MAX_BASE_COUNT);
                max_num = Mathf.Max(max_num, 2);
                break;
            case DocmBaseData.AREA_ID.ALL:  // 全部区域
                max_num = BuffModel.GetTotalBuff(BuffAttr.MAX_BASE_COUNT) + BuffModel.GetTotalBuff(BuffAttr.MAX_PRODUCT_COUNT) + BuffModel.GetTotalBuff(BuffAttr.MAX_LAND_DEC_COUNT) + BuffModel.GetTotalBuff(BuffAttr.MAX_WATER_DEC_COUNT);
                max_num = Mathf.Max(max_num, 4);
                break;
            case DocmBaseData.AREA_ID.LAND_DEC:
                max_num = BuffModel.GetTotalBuff(BuffAttr.MAX_LAND_DEC_COUNT);
                break;
            case DocmBaseData.AREA_ID.WATER_DEC:
                max_num = BuffModel.GetTotalBuff(BuffAttr.MAX_WATER_DEC_COUNT);
                break;
            default:
                break;
        }
        return max_num;
    }

    /// <summary>
    /// 获取第二建造队列的结束时间
    /// </summary>
    /// <returns></returns>
    public static long GetSecondBuildingEndTime()
    {
        // Returns 0 while the second queue is inactive; otherwise the end time of the
        // BUIILD_CONCURRENT item action.
        long end_time = 0;

        if (BuildingModel.IsSecondQueueActive())
        {
            //buff_id
            end_time = ActionModel.GetItemActionByBuffId(BuffAttr.BUIILD_CONCURRENT).m_time_end;
        }

        return end_time;
    }

    /// <summary>
    /// 获得第二建造队列的Buff持续时间
    /// </summary>
    /// <returns></returns>
    public static int GetSecondBuildingBuffLastTime()
    {
        // Returns the duration of the first BUILD_CONCURRENT item, or the default Item's value
        // when ItemModel returns none.
        Item item = GetSencondBuildItem();
        return item.m_function_last_time;
    }

    /// <summary>
    /// 判断是否显示时间不足提示窗口
    /// </summary>
    /// <param name="build_time"></param>
    /// <returns></returns>
    public static bool NeedPopDelayTimeWindow(int build_time)
    {
        bool b_pop_window = false;

        if (IsSecondQueueActive())
        {
            //表示是第二建造队列建造
            List<ActionDetail> ad_list = ActionModel.GetBuildList();
            // Example: now 1000, a build of 600 and a second-queue expiry of 1500 give 1600 >
            // 1500, so the window is wanted. With no build running, the answer is false.
            if ((ad_list.Count > 0) && ((TimerManager.GameTime() + build_time) > GetSecondBuildingEndTime()))
            {
                b_pop_window = true;
            }
        }

        return b_pop_window;
    }

    /// <summary>
    /// 判断是否需要提示Buff行动队列还在本次建造时间之后
    /// 只有第二队列没激活且建造队列大于0
    /// </summary>
    /// <returns></returns>
    public static bool NeedPopBuyWorkersWindow()
    {
        bool b_pop_window = false;

        // True when only one slot exists and at least one build action is already running.
        if (!IsSecondQueueActive() && (ActionModel.GetBuildList().Count > 0))
        {
            b_pop_window = true;
        }

        return b_pop_window;
    }

    /// <summary>
    /// 获取建造第二建造队列的物品
    /// </summary>
    /// <returns></returns>
    public static Item GetSencondBuildItem()
    {
        Item item = new Item();
        // Returns the first item from ItemModel with the BUILD_CONCURRENT function, or a new
        // default Item when the list is empty.
        List<Item> item_list = ItemModel.GetItemsByFunction(ItemFuncID.BUILD_CONCURRENT, false, true);
        if (item_list.Count > 0)
        {
            item = item_list[0];
        }
        return item;
    }

    /// <summary>
    /// Same check as IsBuildingMaxInArea, except it is never true at age 3.
    /// </summary>
    public static bool NeedShowWaringTitle(int area_type)
    {
        bool is_show_waring = false;
        if (GetCurBuildingNum(area_type) >= GetMaxBuildingNum(area_type) && PlayerModel.Age() != 3)
        {
            is_show_waring = true;
        }
        return is_show_waring;
    }

    /// <summary>
    /// 根据类型判断 地块是否建满建筑
    /// </summary>
    /// <param name="area_type">类型 配表字段表 markt1 - market5</param>
    /// <returns></returns>
    public static bool IsBuildingMaxInArea(int area_type)
    {
        // Compares the current count, with in-progress first builds included, to the buff-based
        // cap. Any area type outside GetMaxBuildingNum's cases has a cap of 0, so it always reads
        // as full.
        if (GetCurBuildingNum(area_type) >= GetMaxBuildingNum(area_type))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 获取最短的障碍物Key
    /// </summary>
    public static int GetNearestObstaclePos(Vector3 camera_pos)
    {
        // Collects the positions of wall-defence buildings whose function is OBSTACLE. It then
        // searches outward from the origin in rings at distances 2, 4, 6 and so on, using
        // GetBorderCoords. The search stops at the first ring holding an obstacle, or at a ring
        // with no coordinate in CityModel's node hash. Returns -1 when nothing is found or the
        // JSON is invalid.
        JSONObject building = UserData.GetBuildingJson();
        int ret_key = -1;
        System.Collections.Hashtable obstacle_dic = new System.Collections.Hashtable();

        // 用户建筑表
        if (JSONObject.IsValid(building))
        {
            BetterList<string> location_list = building.keys;
            for (int i = 0, max = building.keys_count; i < max; ++i)
            {
                JSONObject t_building = building[location_list[i]];
                int pos;
                // Position keys that do not parse as numbers are skipped rather than throwing.
                if (!int.TryParse(location_list[i], out pos))
                {
                    continue;
                }
                int bid = (int)t_building[0].l;

                BuildingAttribute ba = GetBuildingAttribute(bid);
                if (ba.m_type != (int)BuildingType.WALL_DEF)
                {
                    continue;
                }
                if (ba.m_function_type != (int)BuildingFunction.OBSTACLE)
                {
                    continue;
                }
                obstacle_dic.Add(pos, 1);
            }

            //从最小ring开始查找
            int cal_id = 0;
            int ring_pos = 0;
            List<int> nearest_list = new List<int>(); //最短路径队列
            bool found = false;
            while (true)
            {
                ring_pos += 2;
                found = false;
                bool in_range = false;
                List<int> ids = FreeMapCreate.GetBorderCoords(0, ring_pos);
                for (int i = 0; i < ids.Count; i++)
                {
                    cal_id = ids[i];
                    if (!CityModel.GetNodeHash().ContainsKey(cal_id))
                    {
                        continue;
                    }

                    if (obstacle_dic.ContainsKey(cal_id))
                    {
                        nearest_list.Add(cal_id);
                        found = true;
                    }
                    //障碍物没有全包含在地图上时，跳出循环。。。外圈越大，需要方的障碍物越多
                    in_range = true;
                }

                // A ring with no map node at all means the search has passed the map edge. It
                // stops there with whatever candidates exist, which is none, so -1 is returned.
                if (!in_range)
                {
                    cal_id = -1;
                    break;
                }

                if (found)
                {
                    break;
                }
            }
            //从同一cycle中查找
            float dis = float.MaxValue;
            for (int i = 0; i < nearest_list.Count; i++)
            {
                Vector3 pos = FreeMapCreate.IdToPos(nearest_list[i], Const.FREE_MAP_WIDTH, Const.FREE_MAP_HEIGHT);
                // Squared x/y distance is enough for the comparison, so no square root is taken,
                // and z is ignored. Among the obstacles of the first ring found, the one closest
                // to camera_pos wins.
                float t_dis = (pos.x - camera_pos.x) * (pos.x - camera_pos.x) + (pos.y - camera_pos.y) * (pos.y - camera_pos.y);
                if (t_dis < dis)
                {
                    ret_key = nearest_list[i];
                    dis = t_dis;
                }
            }
        }

        return ret_key;
    }

    /// <summary>
    /// 得到building的icon名字
    /// </summary>
    /// <param name="building_id"></param>
    /// <returns></returns>
    public static string GetBuildingIcon(int building_id)
    {
        BuildingAttribute ba = GetBuildingAttribute(building_id);
        return DataUtil.GetIconName(ICON_TYPE.BUILDING, ba.m_icon_id);
    }

    /// <summary>
    /// 获取装饰列表(按数量+时间倒排)
    /// </summary>
    /// <returns></returns>
    public static DecorationDetail GetUserDecorationListBySize(int size_type)
    {
        // Reads owned decorations from the decoration JSON, whose keys are building ids. It keeps
        // DECORATION-type entries of the requested size, taken from list[0] of the decoration
        // config, or 0 when there is no config row. m_decoraion_total_num counts every key before
        // filtering.
        DecorationDetail ret = new DecorationDetail();
        List<BuildingBrief> ba_list = new List<BuildingBrief>();
        List<int> series_id_list = new List<int>();
        Dictionary<int, GameBaseData.Building> gbd_dict = GameData.GetBuildingDict();
        Dictionary<int, DocmBaseData.Building> bd_doc_dict = DocmData.GetBuildingDict();
        Dictionary<int, GameBaseData.DecorationConfig> dc_dict = GameData.GetDecorationConfigDict();

        JSONObject decoration_json = UserData.GetDecorationJson();
        JSONObject j_decoration_list = decoration_json["decoration_list"];
        JSONObject j_series_list = decoration_json["series_list"];
        if (JSONObject.IsValid(j_decoration_list))
        {
            BetterList<string> location_list = j_decoration_list.keys;
            int len = j_decoration_list.keys.Count;
            ret.m_decoraion_total_num = len;
            for (int i = 0; i < len; i++)
            {
                string key = location_list[i];
                int id = int.Parse(key);
                BuildingAttribute ba = GetBuildingAttribute(id);
                int decoration_size_type = 0;
                if (dc_dict.ContainsKey(id))
                {
                    decoration_size_type = dc_dict[id].list[0];
                }
                if (ba.m_type != (int)BuildingType.DECORATION)
                {
                    continue;
                }
                if (size_type != (int)DECORATION_SIZE_TYPE.ALL && size_type != decoration_size_type)
                {
                    continue;
                }
                BuildingBrief bb = new BuildingBrief();
                bb.m_id = ba.m_id;
                if (bd_doc_dict.ContainsKey(id))
                {
                    DocmBaseData.Building bd_doc = bd_doc_dict[id];
                    bb.m_name = bd_doc.name;
                    bb.m_short_desc = bd_doc.short_desc;
                }
                if (!Const.IS_RELEASE)
                {
                    bb.m_name = bb.m_id + "-" + bb.m_name;
                }
                bb.m_icon_name = DataUtil.GetIconName(ICON_TYPE.DECORATION, ba.m_icon_id);
                bb.m_display_order = ba.m_display_order;
                int check_result = -1;
                if (gbd_dict.ContainsKey(id))
                {
                    check_result = DataUtil.ParseRequireList(gbd_dict[id].r).m_check_result;
                }
                // As in GetBuildingBriefList, only check result 3 blocks building. An id missing
                // from GameData keeps -1 and counts as buildable.
                bb.m_can_build = (check_result == 3) ? false : true;
                bb.m_recommend = false;
                bb.m_area_type = ba.m_area_type;
                bb.m_own = GetTotalCount(bb.m_id, true);
                bb.m_undecorated = j_decoration_list[i]["still_have_num"].n1;
                bb.m_get_time = j_decoration_list[i]["get_time"].l;
                ba_list.Add(bb);
            }
            // Negating the comparison sorts by get_time descending, so the most recently obtained
            // decorations come first.
            ba_list.Sort((x, y) =>
            {
                return -x.m_get_time.CompareTo(y.m_get_time);
            });
        }
        // LAST_SERIES_LIST is filled from the JSON only while it is still empty. After that it
        // keeps the first snapshot, and series missing from it are counted as new.
        if (JSONObject.IsValid(j_series_list) && DecorationDetail.LAST_SERIES_LIST.Count == 0)
        {
            //记录数据
            for (int i = 0, len = j_series_list.list_count; i < len; i++)
            {
                series_id_list.Add(j_series_list[i].n1);
            }
            DecorationDetail.LAST_SERIES_LIST = series_id_list;
        }
        ret.m_decoration_list = ba_list;

        //获取新系列数量
        List<DecorationSeriesBrief> ds_list = GetDecorationSerieslist();
        // m_new_series_num counts series from GetDecorationSerieslist whose id is not in
        // LAST_SERIES_LIST. For example, 5 series with 3 already known gives 2.
        int new_num = 0;
        foreach (var ds_brief in ds_list)
        {
            if (!DecorationDetail.LAST_SERIES_LIST.Contains(ds_brief.m_id))
            {
                new_num++;
            }
        }
        ret.m_new_series_num = new_num;

        return ret;
    }

    /// <summary>
    /// 获取装饰列表（按成套+id排序）
    /// </summary>
    /// <param name="series_type"></param>
    /// <returns></returns>
    public static List<BuildingBrief> GetUserDecorationListBySeries(int series_type)
    {
        // Takes the building ids listed in the series' a2 and keeps only those whose function type
        // equals the series id. The result is sorted by display order. The undecorated count is
        // read by id key when the decoration JSON has that key. An unknown series id gives an
        // empty list.
        List<BuildingBrief> ba_list = new List<BuildingBrief>();

        Dictionary<int, GameBaseData.Building> gbd_dict = GameData.GetBuildingDict();
        Dictionary<int, DocmBaseData.Building> bd_doc_dict = DocmData.GetBuildingDict();
        Dictionary<int, GameBaseData.DecorationSeries> ds_dict = GameData.GetDecorationSeriesDict();

        JSONObject decoration_json = UserData.GetDecorationJson();
        JSONObject j_decoration_list = decoration_json["decoration_list"];
        if (ds_dict.ContainsKey(series_type))
        {
            List<int> building_list = ds_dict[series_type].a2;
            if (building_list != null)
            {
                for (int i = 0, len = building_list.Count; i < len; i++)
                {
                    int building_id = building_list[i];
                    BuildingAttribute ba = GetBuildingAttribute(building_id);
                    if (ba.m_function_type != series_type)
                    {
                        continue;
                    }
                    BuildingBrief bb = new BuildingBrief();
                    bb.m_id = ba.m_id;
                    if (bd_doc_dict.ContainsKey(building_id))
                    {
                        DocmBaseData.Building bd_doc = bd_doc_dict[building_id];
                        bb.m_name = bd_doc.name;
                        bb.m_short_desc = bd_doc.short_desc;
                    }
                    if (!Const.IS_RELEASE)
                    {
                        bb.m_name = bb.m_id + "-" + bb.m_name;
                    }
                    bb.m_icon_name = DataUtil.GetIconName(ICON_TYPE.DECORATION, ba.m_icon_id);
                    bb.m_display_order = ba.m_display_order;
                    int check_result = -1;
                    if (gbd_dict.ContainsKey(bb.m_id))
                    {
                        check_result = DataUtil.ParseRequireList(gbd_dict[bb.m_id].r).m_check_result;
                    }
                    bb.m_can_build = (check_result == 3) ? false : true;
                    bb.m_recommend = false;
                    bb.m_area_type = ba.m_area_type;
                    bb.m_own = GetTotalCount(bb.m_id, true);
                    if (j_decoration_list.HasField(bb.m_id.ToString()))
                    {
                        bb.m_undecorated = j_decoration_list[bb.m_id.ToString()]["still_have_num"].n1;
                    }
                    ba_list.Add(bb);
                }
            }
        }

        ba_list.Sort((x, y) =>
        {
            return x.m_display_order.CompareTo(y.m_display_order);
        });

        return ba_list;
    }

    /// <summary>
    /// 获得装饰季列表
    /// </summary>
    /// <returns></returns>
    public static List<DecorationSeriesBrief> GetDecorationSerieslist()
    {
        // Series with an empty a2 list are skipped. Text fields stay unset when DocmData has no
        // row for the series. The result is sorted by a3 ascending.
        List<DecorationSeriesBrief> ds_list = new List<DecorationSeriesBrief>();
        Dictionary<int, GameBaseData.DecorationSeries> gds_dict = GameData.GetDecorationSeriesDict();
        Dictionary<int, DocmBaseData.DecorationSeries> ds_doc_dict = DocmData.GetDecorationSeriesDict();

        foreach (KeyValuePair<int, GameBaseData.DecorationSeries> kvp_data in gds_dict)
        {
            DecorationSeriesBrief ds = new DecorationSeriesBrief();
            ds.m_id = kvp_data.Key;
            ds.m_displayorder = kvp_data.Value.a3;
            ds.m_new_end_time = kvp_data.Value.a4;
            int icon_id = kvp_data.Value.a1;
            List<int> decoration_list = kvp_data.Value.a2;
            if (decoration_list.Count <= 0)
            {
                continue;
            }
            ds.m_decoration_list = kvp_data.Value.a2;

            if (ds_doc_dict.ContainsKey(kvp_data.Key))
            {
                DocmBaseData.DecorationSeries ds_doc = ds_doc_dict[kvp_data.Key];
                ds.m_name = ds_doc.name;
                ds.m_desc = ds_doc.desc;
                ds.m_short_desc = ds_doc.short_desc;
            }
            ds.m_icon_name = DataUtil.GetIconName(ICON_TYPE.DECORATION_SERIES, icon_id);
            ds_list.Add(ds);
        }

        ds_list.Sort((x, y) =>
        {
            return x.m_displayorder.CompareTo(y.m_displayorder);
        });
        return ds_list;
    }

    /// <summary>
    /// 获取装饰季简易信息 
    /// </summary>
    /// <param name="series_id"></param>
    /// <returns></returns>
    public static DecorationSeriesBrief GetDecorationSeriesBriefById(int series_id)
    {
        // An unknown series id still returns a brief with m_id set, no decoration list, and the
        // icon name built from icon id -1.
        DecorationSeriesBrief ds;
        ds = new DecorationSeriesBrief();
        Dictionary<int, GameBaseData.DecorationSeries> gds_dict = GameData.GetDecorationSeriesDict();
        Dictionary<int, DocmBaseData.DecorationSeries> ds_doc_dict = DocmData.GetDecorationSeriesDict();
        ds.m_id = series_id;
        int icon_id = -1;
        if (gds_dict.ContainsKey(series_id))
        {
            GameBaseData.DecorationSeries gds = gds_dict[series_id];
            icon_id = gds.a1;
            ds.m_decoration_list = gds.a2;
            ds.m_displayorder = gds.a3;
            ds.m_new_end_time = gds.a4;
        }
        if (ds_doc_dict.ContainsKey(series_id))
        {
            DocmBaseData.DecorationSeries ds_doc = ds_doc_dict[series_id];
            ds.m_name = ds_doc.name;
            ds.m_desc = ds_doc.desc;
            ds.m_short_desc = ds_doc.short_desc;
        }
        ds.m_icon_name = DataUtil.GetIconName(ICON_TYPE.DECORATION_SERIES, icon_id);
        return ds;
    }

    public static MdNetParam RequestDecorationSeriesList(string series_list)
    {
        // The series list string is passed through unchanged as key0; its format is decided by the
        // caller.
        MdNetParam param = new MdNetParam(Const.s_server_url, "open_decoration_list", 0, false, false, false, false, false);
        param.AddParam("key0", series_list);
        return param;
    }

    public static MdNetParam RequestDeleteDecorationList(string decoration_id_list)
    {
        // The decoration id list string is passed through unchanged as key0, like
        // RequestDecorationSeriesList.
        MdNetParam param = new MdNetParam(Const.s_server_url, "delete_decoration", 0, false, false, false, false, false);
        param.AddParam("key0", decoration_id_list);
        return param;
    }

    public static string GetBuildingName(int id)
    {
        // Returns an empty string when no text row exists, unlike the other lookups in this class,
        // which fall back to the id text.
        DocmBaseData.Building building;
        building = default(DocmBaseData.Building);
        if (DocmData.TryBuildingById(id, ref building))
        {
            return building.name;
        }
        return string.Empty;
    }
}

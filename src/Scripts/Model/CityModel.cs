/*
 * Builds the city's view data for each building position by merging the server city table from
 * DataManager with pending build, transfer and clear actions from ActionModel. The result is a
 * SpaceInfo per position carrying status, level, building attributes, animation flags and bubble
 * type. All state is static: the current base index selects the row of the city table, the bubble
 * offset JSON is loaded once by SwitchBase, and collection records are cached by resource type.
 * Init, or at least SwitchBase, must run before space queries so that the base index and bubble
 * offsets are set. Helpers also build server requests, search the free map for empty room and
 * convert between city ids, coordinates and provinces.
 */
using UnityEngine;
using System.Collections.Generic;

public class CityModel
{
    /// <summary>
    /// Row index into the city table's m_data; every table lookup in this class reads the
    /// "building" or "space_info" object of this row.
    /// </summary>
    static int m_curr_base = 0;

    /// <summary>
    /// Only ever set to -1 in the code here, once at declaration and again in Init.
    /// </summary>
    static int m_scene_base_id  = -1;
    static string m_plugin_path  = "prefab/scene/FreeMap/";
    
    /// <summary>
    /// Per-icon bubble offsets, loaded lazily by ReadSceneSpacePos and read by CheckExtraBubble;
    /// stays null while the asset fails to load, and then every bubble keeps the default offset.
    /// </summary>
    static JSONObject m_bubble_pos_data = null;
    
    /// <summary>
    /// Last space snapshot keyed by SpaceInfo.m_id; SetSpaceChanged rebuilds it and SwitchBase
    /// empties it so a new base starts with no snapshot.
    /// </summary>
    static Dictionary<int, SpaceInfo> m_last_space_hash = new Dictionary<int, SpaceInfo>();
    /// <summary>
    /// Free map nodes keyed by node id; GetValidPosByCameraPos treats a missing key as no node and
    /// m_used as occupied.
    /// </summary>
    static Dictionary<int, MapNode> m_node_hash = new Dictionary<int, MapNode>();
    static Dictionary<int, MapNode> m_node_hash_temp = new Dictionary<int, MapNode>();
    /// <summary>
    /// Collection records keyed by resource type; ParseFreeMapCollect only adds or replaces
    /// entries, so expiry is handled by comparing m_end_time with game time on read.
    /// </summary>
    static Dictionary<int, FreeMapCollect> m_collect_dic = new Dictionary<int, FreeMapCollect>();
    public static bool AgeChangeOver = true;
    // 初始化
    public static int Init()
    {
        // SwitchBase runs first so base 0 is selected and the bubble data is loaded before the
        // scene id and node tables are reset; the method always returns 0.
        SwitchBase(0);

        m_scene_base_id = -1;
        
        m_node_hash.Clear();
        m_node_hash_temp.Clear();
        
        return 0;
    }
    
    public static void SwitchBase(int city_no)
    {
        // The base index is stored before the read and the clear, so later lookups use the new
        // row.
        m_curr_base = city_no;
        
        ReadSceneSpacePos(m_curr_base);
        
        m_last_space_hash.Clear();
    }
    
    static void ReadSceneSpacePos(int city_count)
    {
        // The JSON is parsed only once per run; after a successful load, later calls return at
        // once whatever base is passed in.
        if (m_bubble_pos_data == null)
        {
            TextAsset data = (TextAsset)ResourceManager.Load(m_plugin_path + "BuildingBubblePos", null);
            if (data != null)
            {
                m_bubble_pos_data = new JSONObject(data.text);
            }
        }
    }

    public static FreeMapInfo GetMapInfo(int id)
    {
        FreeMapInfo map_info = new FreeMapInfo();
        // The config asset is loaded and parsed on every call with no caching; when the id key is
        // absent the returned FreeMapInfo keeps its default field values.
        TextAsset asset = (TextAsset)ResourceManager.Load("Config/free_map_config", null);
        JSONObject maps = new JSONObject(asset.text);
        if (maps.HasField(id.ToString()))
        {
            map_info.m_id = id;
            map_info.m_size = (int)maps[id.ToString()]["size"].n;
            map_info.m_icon = maps[id.ToString()]["icon"].str;
        }
        return map_info;
    }

    public static List<SpaceInfo> GetSpaceInfo()
    {
        List<SpaceInfo> list = new List<SpaceInfo>();
        
        // The first pass sees only upgrade actions, because the transfer and clear actions are
        // appended to this same list after the loop.
        List<ActionDetail> build_task_list = ActionModel.GetActionDetailList((int)ACTION_TYPE.ACTION_BUILDING_UPGRADE, 0);
        // Stays -1 here, so no space built by this method is marked as the recommended one;
        // GetOneSpaceInfo instead passes the quest's recommended position.
        int recommend_pos = -1;
        bool age_changing = IsAgeChanging();

        for(int i = 0; i < build_task_list.Count; i++)
        {
            ActionDetail task = build_task_list[i];
            ActionParamBuild param = (ActionParamBuild)task.m_param;
            // Target level 1 picks out new buildings, which may not yet have an entry in the city
            // table, so they are added before the table positions.
            if (param.m_target_level == 1)
            {
                SpaceInfo space_info = GetOneSpaceInfoByTask(param.m_place_id, build_task_list, recommend_pos, age_changing);
                list.Add(space_info);
            }
        }

        // From here on the shared list holds upgrade, then transfer, then clear actions, and
        // GetOneSpaceInfoByTask applies the first action whose place id matches.
        build_task_list.AddRange(ActionModel.GetActionDetailList((int)ACTION_TYPE.ACTION_BUILDING_TRANS, 0));
        build_task_list.AddRange(ActionModel.GetActionDetailList((int)ACTION_TYPE.ACTION_BUILDING_CLEAR, 0));

        // 市内建筑列表
        DataTable city_table = DataManager.GetTable("svr_city_list");

		if(city_table == null)
		{
			// Without the table only the new-build entries from the first pass are returned.
			return list;
		}

        JSONObject building_list = city_table.m_data[m_curr_base]["building"];
        var keys = building_list.keys;
        // The keys of the building object are position ids as strings; each is parsed as an int,
        // and a non-numeric key makes int.Parse throw.
        for (var i = 0; i < building_list.keys_count; i++)
        {
            int pos_id = int.Parse(keys[i]);
            SpaceInfo space_info = GetOneSpaceInfoByTask(pos_id, build_task_list, recommend_pos, age_changing);
            list.Add(space_info);
        }

        return list;
    }

    public static void SetSpaceChanged(List<SpaceInfo> space_list)
    {
        // The snapshot is rebuilt from scratch; Dictionary.Add throws on a repeated m_id, so the
        // list must hold each position once.
        m_last_space_hash.Clear();

        for (int i = 0; i < space_list.Count; i++)
        {
            SpaceInfo item = space_list[i];
            m_last_space_hash.Add(item.m_id, item);
        }
    }

    //构造一个不存在实体建筑的预建信息
    public static SpaceInfo GetOnePrepareBuildingSpace(int building_id)
    {
        // Describes a building that has no position yet: m_id is left at its default, the status
        // is 5 and the level is 1, with the other fields taken from the building's attributes.
        SpaceInfo info = new SpaceInfo();
        info .m_building_id = building_id;
        info .m_status = 5;
        BuildingAttribute attr = BuildingModel.GetBuildingAttribute(info.m_building_id);
        info.m_building_level = 1;
        info.m_function_type = attr.m_function_type;
        info.m_without_level = attr.m_without_level;
        // The under type list is indexed by the player's age, so it needs an entry for every age
        // the player can reach.
        info.m_under_type = attr.m_under_type_list[PlayerModel.Age()];
        info.m_size = attr.m_size;
        info.m_type = attr.m_type;
        info.m_cur_icon = attr.m_icon_id;

        return info;
    }

    /// <summary>
    /// Reads the building id and level from the city table; when the position is not there, it
    /// falls back to the first upgrade action on that position and takes only the building id from
    /// it, so the level stays 0.
    /// </summary>
    public static BasicSpaceInfo GetBasicSpaceInfo(int pos_id)
    {
        BasicSpaceInfo info = new BasicSpaceInfo();
        info.m_id = pos_id;

        DataTable city_table = DataManager.GetTable("svr_city_list");

		if(city_table == null)
		{
			return info;
		}

        JSONObject building_list = city_table.m_data[m_curr_base]["building"];

        info.m_building_level = 0;
        if (building_list.HasField(info.m_id.ToString()))
        {
            JSONObject building = building_list[info.m_id.ToString()];
            info.m_building_id = (int)building[0].n;
            info.m_building_level = (int)building[1].n;
        }
        else
        {
            // 通过行为队列建造的
            List<ActionDetail> task_list = ActionModel.GetActionDetailList((int)ACTION_TYPE.ACTION_BUILDING_UPGRADE, 0);
            for (int i = 0; i < task_list.Count; i++)
            {
                ActionDetail task = task_list[i];
                ActionParamBuild param = (ActionParamBuild)task.m_param;
                if (param.m_place_id == pos_id)
                {
                    info.m_building_id = param.m_id;
                    break;
                }
            }
        }

        return info;
    }

    /// <summary>
    /// Reads the "space_info" object instead of "building", taking the building id from index 1 and
    /// the level from index 2 as long values; when the position is missing both keep their
    /// defaults.
    /// </summary>
    public static BasicSpaceInfo GetBasicSpaceInfo2(int pos_id)
    {
        BasicSpaceInfo info = new BasicSpaceInfo();
        info.m_id = pos_id;

        DataTable city_table = DataManager.GetTable("svr_city_list");

		if(city_table == null)
		{
			return info;
		}

        JSONObject building_list = city_table.m_data[m_curr_base]["space_info"];

        if (building_list.HasField(pos_id.ToString()))
        {
            JSONObject building = building_list[pos_id.ToString()];
            info.m_building_id = (int)building[1].l;
            info.m_building_level = (int)building[2].l;
        }

        return info;
    }

    /// <summary>
    /// Builds a single position the same way GetSpaceInfo does, but with all three action types in
    /// one list and the quest's recommended position.
    /// </summary>
    public static SpaceInfo GetOneSpaceInfo(int id)
    {
        List<ActionDetail> build_task_list = ActionModel.GetActionDetailList((int)ACTION_TYPE.ACTION_BUILDING_UPGRADE, 0);
        build_task_list.AddRange(ActionModel.GetActionDetailList((int)ACTION_TYPE.ACTION_BUILDING_TRANS, 0));
        build_task_list.AddRange(ActionModel.GetActionDetailList((int)ACTION_TYPE.ACTION_BUILDING_CLEAR, 0));

        int recommend_pos = QuestModel.GetRecommendedBuildingPos();
        bool age_changing = IsAgeChanging();

        return GetOneSpaceInfoByTask(id, build_task_list, recommend_pos, age_changing);
    }

    /// <summary>
    /// True when both share a function type and x is exactly one level below y; for example x at
    /// level 4 and y at level 5 gives true, while levels 5 and 5 give false.
    /// </summary>
    public static bool CheckIsBuildingDone(SpaceInfo x, SpaceInfo y)
    {
        if(x.m_function_type == y.m_function_type && x.m_building_level == y.m_building_level -1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns true when any field that affects display differs, so true means the two infos are
    /// not the same for display and false means they match.
    /// </summary>
    public static bool CheckTwoSpaceInfo(SpaceInfo x, SpaceInfo y)
    {
        if (x.m_building_id != y.m_building_id
            || x.m_building_level != y.m_building_level
            || x.m_status != y.m_status
            || x.m_extra_anim_mask != y.m_extra_anim_mask
            || x.m_can_level_up != y.m_can_level_up
            || x.m_show_bubble != y.m_show_bubble
            || x.m_is_recommend != y.m_is_recommend)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The age is changing when the castle's max level by function is above the castle cap for the
    /// player's current age; for example a castle maximum of 16 against an age cap of 15 gives
    /// true.
    /// </summary>
    public static bool IsAgeChanging()
    {
        int castle_max_level = BuildingModel.GetMaxLevelByFunction((int)BUILDING_FUNCTION_TYPE.TYPE_CASTLE);
        int player_age = PlayerModel.Age();
        int building_max_level = BuildingModel.GetCastleMaxLevelByAge(player_age);
        if (castle_max_level > building_max_level)
        {
            return true;
        }

        return false;
    }

    public static MdNetParam RequestUpdateAge()
    {
        MdNetParam req = new MdNetParam(Const.s_server_url, "age_upgrade", 0);
        return req;
    }
    public static Dictionary<int, MapNode> GetNodeHash()
    {
        return m_node_hash;
    }
    
    /// <summary>
    /// Searches square rings around the node under the camera, with a radius growing by 2 each
    /// round, for the first existing node whose size-by-size block of coords all exist in the node
    /// hash and are all unused.
    /// </summary>
    public static int GetValidPosByCameraPos(int size = 3, float c_x = 0.0f, float c_y = 0.0f)
    {
        int center_id = FreeMapCreate.PosToId(c_x, c_y, Const.FREE_MAP_WIDTH, Const.FREE_MAP_HEIGHT);
        int tmp_id = center_id;
        int step = 0;
        
        while (true)
        {
            // The radius grows before the first ring, so the center node itself is never tested
            // and the nearest ring searched has radius 2.
            step += 2;
            bool flag = false;//是否找到合适的位置
            bool valid_node = false;//逻辑上是否是个可能存在有效node的点
            List<int> border_coords = FreeMapCreate.GetBorderCoords(center_id, step);
            for (int i=0; i< border_coords.Count;i++)
            {
                tmp_id = border_coords[i];
                
                if (!GetNodeHash().ContainsKey(tmp_id))
                {
                    // A ring with no nodes keeps the search going only while the radius is below
                    // the map width; past that, an empty ring ends it with -1.
                    if(step < Const.FREE_MAP_WIDTH)
                    {
                        valid_node = true;
                    }
                    continue ;
                }
                
                valid_node = true;
                
                flag = true;
                // Every coord of the candidate's block must exist and be unused; the first failure
                // rejects that candidate and moves on to the next border coord.
                List<int> search_coords = FreeMapCreate.GetAllCoords(tmp_id, size);
                for (int j=0; j< search_coords.Count;j++)
                {
                    int search_id = search_coords[j];
                    if (!GetNodeHash().ContainsKey(search_id))
                    {
                        flag = false;
                        break;
                    }
                    
                    if (GetNodeHash()[search_id].m_used)
                    {
                        flag  =false;
                        break;
                    }
                }
                
                if (flag)
                {
                    break;
                }
            }
                
            // An empty ring, or one beyond the map width with no nodes, means there is nowhere
            // left to look, so -1 is returned.
            if (!valid_node)
            {
                tmp_id = -1;
                break;
            }
            
            if (flag)
            {
                break;
            }
        }
        
        // Either the first fitting node id or -1; the loop only ends through one of those two
        // breaks.
        return tmp_id;
    }

    public static MdNetParam RequestEditorResult(List<string> change_list, List<string> decoration_list)
    {
        string space_meta = string.Empty;

        // The list is joined by hand with commas; because a comma is added only once space_meta is
        // non-empty, a leading empty entry adds no comma, so ["", "a"] gives "a" where string.Join
        // gives ",a".
        for (int i = 0; i < change_list.Count; i++)
        {
            if (space_meta != string.Empty)
            {
                space_meta += ",";
            }
            space_meta += change_list[i];
        }

        Debuger.LogWarning("change_space: " + space_meta);

        MdNetParam req = new MdNetParam(Const.s_server_url, "building_edit", 0);
        req.AddParam("key0", space_meta);
        // The decorations use string.Join, so empty entries still leave their commas in the
        // string.
        req.AddParam("key1", string.Join(",", decoration_list.ToArray()));
        
        return req;
    }


    /// <summary>
    /// Status is filled in layers: 0 when the table is missing, 3 when the position is in the
    /// table, then 6 for a clear action or 2 for any other matching action, which replaces the
    /// table status and building id but keeps the table's level.
    /// </summary>
    static SpaceInfo GetOneSpaceInfoByTask(int id, List<ActionDetail> build_task_list, 
		int recommend_pos, bool age_changing)
    {
        SpaceInfo info = new SpaceInfo();
        info.m_id = id;
        info.m_can_level_up = false;

        DataTable city_table = DataManager.GetTable("svr_city_list");

		if(city_table == null)
		{
			info.m_status = 0;
			return info;
		}

        // m_curr_base must index an existing row, because this reads straight from m_data with no
        // bounds check.
        JSONObject building_list = city_table.m_data[m_curr_base]["building"];

        info.m_building_level = 0;

        if (building_list.HasField(info.m_id.ToString()))
        {
            JSONObject building = building_list[info.m_id.ToString()];
            info.m_building_id = (int)building[0].n;
            info.m_building_level = (int)building[1].n;
            info.m_status = 3;
        }

        // Only the first matching action is used, so the order of the list passed in decides which
        // action wins.
        for (int i = 0; i < build_task_list.Count; i++)
        {
            ActionDetail task = build_task_list[i];
            ActionParamBuild param = (ActionParamBuild)task.m_param;
            if (param.m_place_id == id)
            {
                if (task.m_action_type == (int)ACTION_TYPE.ACTION_BUILDING_CLEAR)
                {
                    info.m_status = 6;
                }
                else
                {
                    info.m_status = 2;
                }
                // Time left is end time minus current game time, for example 1500 minus 1200 gives
                // 300.
                info.m_timeleft = task.m_time_end - TimerManager.GameTime();
                info.m_building_id = param.m_id;
                break;
            }
        }

        // Runs even when no table entry and no action matched, so the building id keeps its
        // default value for the attribute lookup.
        BuildingAttribute attr = BuildingModel.GetBuildingAttribute(info.m_building_id);
        info.m_function_type = attr.m_function_type;
        info.m_size = attr.m_size;
        info.m_type = attr.m_type;
        info.m_without_level = attr.m_without_level;
        info.m_cur_icon = attr.m_icon_id;
        info.m_under_type = attr.m_under_type_list[PlayerModel.Age()];

        // Animations, bubbles and the level-up flag are worked out only for status 3, and bubbles
        // alone for status 6.
        if (info.m_status == 3)
        {
            info.m_extra_list = CheckExtraAnimation(info.m_building_id, info.m_function_type, ref info.m_is_mutex_extra, ref info.m_extra_anim_mask);
            info.m_show_bubble = CheckExtraBubble(ref info);

            if (BuildingModel.IsMeetPrecondition(info.m_building_id, info.m_building_level))
            {
                info.m_can_level_up = true;
            }
        }

        if(info.m_status == 6)
        {
            info.m_show_bubble = CheckExtraBubble(ref info);
        }
        
        // This comes after the bubble and animation checks, so type 0 buildings switch to status 2
        // while keeping the values computed above.
        if (age_changing)
        {
            if(info.m_type == 0)
            {
                info.m_status = 2;
            }
        }

        // Building id 63 is the only one marked for forced update.
        if (info.m_building_id == 63)
        {
            info.m_need_force_update = true;
        }
        else
        {
            info.m_need_force_update = false;
        }

        return info;
    }

    
    /// <summary>
    /// Each check below may overwrite the result, so later checks win: the if blocks run first,
    /// then the switch overrides for some building types; -1 is returned when nothing matched and
    /// the default case changed nothing.
    /// </summary>
    static int CheckExtraBubble(ref SpaceInfo space_info)
    {
        int extra_bubble_type = -1;
        
        //医院伤员
        if (14 == space_info.m_function_type)
        {
            if (HospitalModel.HasWoundedTroop() && !HospitalModel.HasHealingTroop())
            {
                extra_bubble_type = 1;
            }
        }
        //祭坛
        if (101 == space_info.m_function_type)
        {
            // The first sacrifice action is fetched and cast, but nothing in this block changes
            // the bubble type.
            List<ActionDetail> task_list = ActionModel.GetActionDetailList((int)ACTION_TYPE.ACTION_SACRIFICE, 0);
            if (task_list.Count > 0)
            {
                ActionDetail task = task_list[0];
                ActionParamTroop param = (ActionParamTroop)task .m_param;

                TrainModel.GetTroopTypeNum();
                
            }
        }
        
        //免费地图上的采集
        if (102 <= space_info.m_function_type && space_info.m_function_type <= 105 && space_info.m_status == 6)
        {
            extra_bubble_type = 1;
        }

        //兵营训练
        if (19 <= space_info.m_function_type && space_info.m_function_type <= 22)
        {
            bool has_healing_troop = TrainModel.HasTrainingTroop();
            if (!has_healing_troop)
            {
                extra_bubble_type = 1;
            }
        }

        if (24 == space_info.m_function_type && PlayerModel.HasHelpBubble() == true)
        {
            extra_bubble_type = 1;
        }
        
        if (25 == space_info.m_function_type  && (UserData.GetDragonRemainPoint() >0 || UserData.GetMonsterRemainPoint() > 0))
        {
            extra_bubble_type = 1;
        }

        if (27 == space_info.m_function_type)
        {
            int digging_status = GemMineModel.GetDiggingStatus();
            if(digging_status == 0)
            {
                extra_bubble_type = 1;
            }
            else if(digging_status == 2)
            {
                extra_bubble_type = 2;
            }
        }

        if (2 == space_info.m_function_type)
        {
            if (!ResearchModel.HasResearching())
            {
                bool has_can_relearch = ResearchModel.HasCanResearch();
                if (has_can_relearch)
                {
                    extra_bubble_type = 1;
                }
            }
        }

        if (1 == space_info.m_function_type)
        {
            if (CityWallModel.IsTrainAvailable())
            {
                if (CityWallModel.GetWoundedBriefCount() > 0)
                {
                    extra_bubble_type = 1;
                }
                else
                {
                    CityWallSpace space_data = CityWallModel.GetSpace();
                    if (space_data.m_left > 0)
                    {
                        extra_bubble_type = 2;
                    }
                }
            }
        }
        if (9 == space_info.m_function_type && true == JailModel.HasCapturedDragon())
        {
            extra_bubble_type = 1;
        }


        // The switch runs after all the if checks, so for the listed types it resets the result to
        // 0 and computes it again; the default case only sets 0 when requirement 4 is unmet and
        // otherwise keeps the earlier value.
        switch(space_info.m_function_type)
        {
            case (int)BUILDING_FUNCTION_TYPE.TYPE_BARRACK:
            case (int)BUILDING_FUNCTION_TYPE.TYPE_STABLE:
            case (int)BUILDING_FUNCTION_TYPE.TYPE_WORKSHOP:
            case (int)BUILDING_FUNCTION_TYPE.TYPE_MAGIC_TOWER:
                {
                    extra_bubble_type = 0;
                    bool has_healing_troop = TrainModel.HasTrainingTroop();
                    // Training types show bubble 1 only when no troop is training and local
                    // function 4 is open.
                    if (!has_healing_troop && FuncOpenModel.HasLocalFuncOpen(4))
                    {
                        extra_bubble_type = 1;
                    }
                }
                break;
            case (int)BUILDING_FUNCTION_TYPE.TYPE_DEFENSE_WALL:
                {
                    extra_bubble_type = 0;
                    if (CityWallModel.IsTrainAvailable())
                    {
                        // Wounded counts are gated by IsRequireMeeted(4), while free space uses
                        // HasLocalFuncOpen(4), so the two branches depend on different checks of
                        // function 4.
                        if (CityWallModel.GetWoundedBriefCount() > 0 && FuncOpenModel.IsRequireMeeted(4)) 
                        {
                            extra_bubble_type = 1;
                        }
                        else
                        {
                            if (CityWallModel.GetSpace().m_left > 0 && FuncOpenModel.HasLocalFuncOpen(4))
                            {
                                extra_bubble_type = 2;
                            }
                        }
                    }
                }
                break;

            case (int)BUILDING_FUNCTION_TYPE.TYPE_DRAGON_TRIAL:
                {
                    DragonTrialBaseInfo base_info = DragonTrialModel.GetDragonTrialBaseInfo();
                    // A regular gift takes priority and gives 2; otherwise bubble 1 needs the
                    // trial window to be open now, with item 836 owned or enough shards to pay the
                    // attack cost.
                    if (DragonTrialModel.GetRegularGiftData().m_have_regular_gift)
                    {
                        extra_bubble_type = 2;
                    }
                    else if ((base_info.m_dragon_trial_open_time < TimerManager.GameTime())
                        && (base_info.m_dragon_trial_end_time > TimerManager.GameTime()))
                    {
                        if(ItemModel.GetItemOwn(836) > 0 || base_info.m_dragonshard_own >= base_info.m_attack_cost)
                        {
                            extra_bubble_type = 1;
                        }
                        else
                        {
                            extra_bubble_type = 0;
                        }
                    }
                    else
                    {
                        extra_bubble_type = 0;
                    }
                }
                break;

            default:
                {
                    if (!FuncOpenModel.IsRequireMeeted(4))
                    {
                        extra_bubble_type = 0;
                    }
                }
                break;
        }

        // The default offset is (0, 110); it is replaced with the per-icon x and y only when a
        // bubble will show and offset data exists for that icon.
        space_info.m_bubble_offset = new Vector2 (0, 110);
        string cur_icon = space_info.m_cur_icon;
        if(extra_bubble_type > 0 && JSONObject.IsValid(m_bubble_pos_data) && m_bubble_pos_data.HasField(cur_icon))
        {
            space_info.m_bubble_offset.x = m_bubble_pos_data[cur_icon]["x"].l;
            space_info.m_bubble_offset.y = m_bubble_pos_data[cur_icon]["y"].l;
        }

        return extra_bubble_type;
    }

    
    /// <summary>
    /// Collects animation ids for the building's function type, sets mutex_extra to true every
    /// time, and packs the ids into a bit mask.
    /// </summary>
    static List<int> CheckExtraAnimation(int building_id, int function_type, ref bool mutex_extra, ref int extra_mask)
    {
        List<int> extra_anim_list = new List<int>();
        List<ActionDetail> action_list = new List<ActionDetail>();

        mutex_extra = true;

        // 研究
        if ((int)BUILDING_FUNCTION_TYPE.TYPE_TALENT == function_type)
        {
            if (ResearchModel.HasResearching())
            {
                extra_anim_list.Add(1);
            }
        }

        // 训练
        if ((int)BUILDING_FUNCTION_TYPE.TYPE_BARRACK <= function_type 
            && function_type <= (int)BUILDING_FUNCTION_TYPE.TYPE_MAGIC_TOWER)
        {
            bool has_healing_troop = TrainModel.HasTrainingTroop(function_type);
            if (has_healing_troop)
            {
                extra_anim_list.Add(1);
            }
        }

        // 皇宫
        if (7 == function_type)
        {
        }

        // 医院
        if ((int)BUILDING_FUNCTION_TYPE.TYPE_HOSPITAL == function_type)
        {
            bool has_healing_troop = HospitalModel.HasHealingTroop();
            if (has_healing_troop)
            {
                extra_anim_list.Add(1);
            }
        }

        // 神坛献祭动画
        if (11 == function_type)
        {
            if (AltarModel.IsExecuteActive())
            {
                extra_anim_list.Add(1);
            }
        }
        // 铁匠铺铁水
        if (8 == function_type)
        {
            bool has_smelting = EquipmentModel.HasSmeltingEquip();
            if (has_smelting)
            {
                extra_anim_list.Add(1);
            }
        }

        // 城墙伤兵、训练
        if ((int)BUILDING_FUNCTION_TYPE.TYPE_DEFENSE_WALL == function_type)
        {
            if (CityWallModel.IsHealing() || CityWallModel.IsTraining())
            {
                extra_anim_list.Add(1);
            }
        }
        
        // 骑士小屋
        if ((int)BUILDING_FUNCTION_TYPE.TYPE_TOWER == function_type)
        {
            // Assigned knights add their position ids, so these values can go beyond the small ids
            // used by the other branches.
            List<KnightDetail> knight_list = KnightModel.GetAssignKnightList();
            foreach (KnightDetail detail in knight_list)
            {
                if (detail.m_is_assigned)
                {
                    extra_anim_list.Add(detail.m_pos_id);
                }
            }
        }
        //龙巢
        if ((int)BUILDING_FUNCTION_TYPE.TYPE_DRAGONHOUSE == function_type)
        {
            if (DragonModel.IsSelfDragonUnlock())
            {
                int dragon_status = DragonModel.GetSelfDragonStatus();
                if (dragon_status == DragonModel.DRAGON_STATUS_UNLOCK)
                {
                    if (DragonModel.IsSelfDragonWeak())
                    {
                        extra_anim_list.Add(3);
                    }
                    else
                    {
                        extra_anim_list.Add(2);
                    }
                }
            }    
            else
            {
                extra_anim_list.Add(1);
            }
        }
        //大法师塔
        if ((int)BUILDING_FUNCTION_TYPE.TYPE_CITYHALL == function_type)
        {
            // Each event not in the end status counts once, and an open dragon trial counts once
            // more; any positive count adds a second animation id.
            List<EventBrief> vecEventBrief = EventModel.GetEventBriefList();
            int bossReawardsCount = 0;
            for (int i = 0; i < vecEventBrief.Count; ++i)
            {
                if (vecEventBrief[i].m_event_status != EventModel.STAUS_END)
                {
                    bossReawardsCount++;
                }
            }
            DragonTrialBaseInfo base_info = DragonTrialModel.GetDragonTrialBaseInfo();
            if ((base_info.m_dragon_trial_end_time > TimerManager.GameTime()) && (base_info.m_dragon_trial_open_time < TimerManager.GameTime()))
            {
                bossReawardsCount++;
            }

            //需要显示小法师的数量
            if (bossReawardsCount > 0)
            {
                extra_anim_list.Add(1);
                extra_anim_list.Add(2);
            }
            else
            {
                extra_anim_list.Add(1);
            }
        }
        //宝石矿
        if ((int)BUILDING_FUNCTION_TYPE.TYPE_GEM_MINE == function_type)
        {
            int digging_status = GemMineModel.GetDiggingStatus();
            if (digging_status == 1)
            {
                extra_anim_list.Add(1);
            }
        }

        // Each id sets bit (id & 31), so ids that collide share a bit; for example ids 1 and 2
        // give mask 6, and position id 35 sets bit 3 like id 3.
        extra_mask = 0;
        foreach (int i in extra_anim_list)
        {
            extra_mask |= 1 << (i & 31);
        }

        return extra_anim_list;
    }


    static int GetResourceExtraAnimation(int resource_id)
    {
        int extra_anim_list = 1;


        return extra_anim_list;
    }


    /// <summary>
    /// Returns the first position in GetSpaceInfo order holding this building id, or -1; every call
    /// rebuilds the whole space list.
    /// </summary>
    public static int GetBuildSpaceId(int building_id)
    {
        int pos_id = -1;

        List<SpaceInfo> space_list = GetSpaceInfo();
        for (int j = 0; j < space_list.Count; j++)
        {
            SpaceInfo space_info = space_list[j];
            if (space_info .m_building_id == building_id)
            {
                pos_id = space_list[j].m_id;
                break;
            }
        }

        return pos_id;
    }

    //最大建筑级别
    public static int GetTopLevelBuildingSpaceId(int building_id)
    {
        int pos_id = -1;
        int top_level = -1;
        
        List<SpaceInfo> space_list = GetSpaceInfo();
        for (int j = 0; j < space_list.Count; j++)
        {
            if (space_list[j].m_building_id == building_id)
            {
                // Strictly greater means a tie keeps the position found first.
                if (space_list[j].m_building_level > top_level)
                {
                    pos_id = space_list[j].m_id;
                    top_level = space_list[j].m_building_level;
                }
            }
        }
        
        return pos_id;
    }

    //最小建筑级别
    public static int GetBottomLevelBuildingSpaceId(int building_id)
    {
        int pos_id = -1;
        // Starting at 50 means only levels below 50 can be picked, and a tie keeps the first
        // position found.
        int bottom_level = 50;
        
        List<SpaceInfo> space_list = GetSpaceInfo();
        for (int j = 0; j < space_list.Count; j++)
        {
            if (space_list[j].m_building_id == building_id)
            {
                if (space_list[j].m_building_level < bottom_level)
                {
                    pos_id = space_list[j].m_id;
                    bottom_level = space_list[j].m_building_level;
                }
            }
        }
        
        return pos_id;
    }

    /// <summary>
    /// When the building is not found, the returned info has m_id -1 and its other fields left at
    /// their defaults.
    /// </summary>
    public static SpaceInfo GetBuildingSpaceInfo(int building_id)
    {
        SpaceInfo info = new SpaceInfo();

        info.m_id = -1;
        List<SpaceInfo> space_list = GetSpaceInfo();
        for (int j = 0; j < space_list.Count; j++)
        {
            if (space_list[j].m_building_id == building_id)
            {
                info = space_list[j];
                break;
            }
        }

        return info;
    }

    // 免费地图上采集信息
    public static int CollectNum(int resources_id)
    {
        int rescource_num = 0;
        // Works like a key lookup: the count is returned only while the record's end time is still
        // in the future, and 0 otherwise.
        foreach (KeyValuePair<int, FreeMapCollect> collect in m_collect_dic)
        {
            if (collect.Key == resources_id)
            {
                if ( collect.Value.m_end_time > TimerManager.GameTime())
                {
                    return collect.Value.m_resource_num;
                }
            }
        }
        return rescource_num;
    }

    //免费地图采集间隔时间
    public static int CollectInterval(int resources_id)
    {
        int interval = 0;
        // Food uses basic factor 50 and every other resource uses factor 48.
        if (resources_id == (int)RESOURCE_TYPE.FOOD)
        {
            interval = GameData.GetBasicFactor(50);
        }
        else
        {
            interval = GameData.GetBasicFactor(48);
        }
        return interval;
    }

    public static FreeMapCollect GetFreeMapCollect(int collect_type)
    {
        // The user's collection JSON is parsed again on every call, so the cache is brought up to
        // date before it is read.
        JSONObject collect_data = UserData.GetPeopleCollect();
        ParseFreeMapCollect(collect_data);
        foreach (KeyValuePair<int, FreeMapCollect> collect in m_collect_dic)
        {
            if (collect.Key == collect_type)
            {
                if (collect.Value.m_end_time > TimerManager.GameTime())
                {
                    return collect.Value;
                }
            }
        }
        // m_resource_id -1 marks that there is no active record of this type.
        return new FreeMapCollect() { m_resource_id = -1 };
    }

    public static void FreeMapCollect(int collect_type)
    {
        if (m_collect_dic.ContainsKey(collect_type))
        {
            m_collect_dic.Remove(collect_type);
        }
    }
    
    /// <summary>
    /// A type already cached is replaced only when its end time differs; types missing from the
    /// JSON keep their old records, and a repeated type later in the array replaces the earlier one
    /// only when the end times differ.
    /// </summary>
    public static void ParseFreeMapCollect(JSONObject collect_json)
    {
        if (JSONObject.IsValid(collect_json))
        { 
            for (int index = 0; index < collect_json.list_count; ++index)
            {
                FreeMapCollect collect_data = new FreeMapCollect();
                collect_data.m_resource_id = collect_json[index]["type"].n1;
                collect_data.m_resource_num = collect_json[index]["num"].n1;
                collect_data.m_end_time = collect_json[index]["etime"].l;
                if (m_collect_dic.ContainsKey(collect_data.m_resource_id))
                {
                    if (m_collect_dic[collect_data.m_resource_id].m_end_time != collect_data.m_end_time)
                    {
                        m_collect_dic.Remove(collect_data.m_resource_id);
                        m_collect_dic.Add(collect_data.m_resource_id, collect_data);
                    }
                }
                else
                {
                    m_collect_dic.Add(collect_data.m_resource_id, collect_data);
                }
            }
        }
    }

    public static MdNetParam RequestCollect(Reward reward)
    {
        MdNetParam req = new MdNetParam(Const.s_server_url, "random_reward_get", 0);
        // Sends the reward as a single nested array, for example type 1, id 2, num 3 gives
        // "[[1,2,3]]".
        req.AddParam("key0", "[["+reward.m_type+","+reward.m_id+","+reward.m_num+"]]");

        return req;
    }

    public static MdNetParam RequestCollectResource(int type)
    {
        MdNetParam req = new MdNetParam(Const.s_server_url, "claim_random_reward", 0);
        req.AddParam("key0", type);

        return req;
    }

    public static int GetCurrId()
    {
        return UserData.GetCityId();
    }

    public static Coord GetCurrCoord()
    {
        return IdToCoord(UserData.GetCityId());
    }
    
    public static Coord IdToCoord(long city_id)
    {
        Coord coord = new Coord();
        // City ids pack x times 10000 plus y, so 1230456 gives x 123 and y 456; this round-trips
        // with CoordToId only while y is between 0 and 9999.
        coord.m_x = (int)(city_id / 10000);
        coord.m_y = (int)(city_id % 10000);
        return coord;
    }

    public static int CoordToId(Coord coord)
    {
        return coord .m_x * 10000 + coord .m_y;
    }

    public static int CoordToId(int x, int y)
    {
        return x * 10000 + y;
    }

    /// <summary>
    /// Splits the map at x 250 and y 600, with both bounds inclusive on the low side: (250, 600)
    /// gives 0, (100, 700) gives 2, (300, 500) gives 1 and (300, 700) gives 3.
    /// </summary>
    public static int CoordToProvince(Coord coord)
    {
        int id = 0;
        if (coord.m_x <= 250)
        {
            if (coord.m_y <= 600)
            {
                id = 0;
            }
            else
            {
                id = 2;
            }
        }
        else
        {
            if (coord.m_y <= 600)
            {
                id = 1;
            }
            else
            {
                id = 3;
            }
        }
        return id;
    }

}

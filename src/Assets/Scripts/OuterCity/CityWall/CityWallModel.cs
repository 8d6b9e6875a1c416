/*
 * Builds the view data for wall defenders and their wounded counterparts from static fort tables,
 * per-player counts and active actions, and prepares server requests to train, heal, cancel,
 * dismiss or abandon them. Briefs and details come from parsing fort rows. They are then filtered
 * and capped by the capacity from GetSpace, which sums owned troops with whatever single train or
 * heal action is running. Time and gem costs come from the first requirement's base time scaled by
 * buffs, and they feed the request builders. Consulate, coordinate-jump and shared data types used
 * across screens follow the model.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// All members are static and hold no state. Every call re-reads game tables, user data and buffs,
/// so results reflect the current moment and repeated calls redo the full work.
/// </summary>
public class CityWallModel
{
    /// <summary>
    /// Passing -1 returns every fort; any other value keeps only briefs whose m_ethnicity equals
    /// it. The result is ordered by display order, so list positions differ from table positions.
    /// </summary>
    public static System.Collections.Generic.List<CityWallBrief> GetCityWallBriefList(int ethnicity = -1)
    {
        List<CityWallBrief> list = new List<CityWallBrief>();
        List<GameBaseData.Fort> fortList = GameData.GetFortList();

     
        for (int i = 0; i < fortList.Count; ++i)
        {
            // Each brief is parsed before filtering, so the owned count and requirement check run
            // even for rows that are then dropped.
            CityWallBrief brief = ParseCityWallBrief(fortList[i]);
            if (ethnicity == -1)
            {
                list.Add(brief);
            }
            else
            {
                if (brief.m_ethnicity == ethnicity)
                {
                    list.Add(brief);
                }
            }
        }

        list.Sort((CityWallBrief x, CityWallBrief y) => { return x.m_display_order.CompareTo(y.m_display_order); });

        return list;
    }

    /// <summary>
    /// Wounded counts come as a JSON array whose entry i is read against row i of the heal fort
    /// table, so the two must stay index-aligned. Only entries with a positive count produce a
    /// brief, and that count replaces the owned number parsed from the row.
    /// </summary>
    public static List<CityWallBrief> GetCityWallWoundedBriefList(int ethnicity = -1)
    {
        List<CityWallBrief> list = new List<CityWallBrief>();
        List<GameBaseData.Fort> fortList = GameData.GetHealFortList();
        JSONObject json = UserData.GetCityWallWoundedJson();

        // An invalid JSON yields an empty list rather than an error.
        if (JSONObject.IsValid(json))
        {
            for (int i = 0, imax=json.list_count; i < imax; ++i)
            {
                int own = (int)json[i].l;
                if (own > 0)
                {
                    CityWallBrief brief = ParseCityWallBrief(fortList[i]);
                    brief.m_own = own;
                    if (ethnicity == -1)
                    {
                        list.Add(brief);
                    }
                    else
                    {
                        if (brief.m_ethnicity == ethnicity)
                        {
                            list.Add(brief);
                        }
                    }
                }
            }
        }

        list.Sort((CityWallBrief x, CityWallBrief y) => { return x.m_display_order.CompareTo(y.m_display_order); });

        return list;
    }

    /// <summary>
    /// Counts entries whose wounded number is positive, the same test the wounded brief list uses,
    /// without parsing any fort rows; returns 0 when the JSON is invalid.
    /// </summary>
    public static int GetWoundedBriefCount()
    {
        JSONObject json = UserData.GetCityWallWoundedJson();
        if (JSONObject.IsValid(json))
        {
            int count = 0;
            for (int i = 0, imax=json.list_count; i < imax; ++i)
            {
                int own = (int)json[i].l;
                if (own > 0)
                {
                    ++count;
                }
            }
            return count;
        }
            
        return 0;
    }



    /// <summary>
    /// Searches the ethnicity-0, display-ordered list, so the returned index is a position in that
    /// sorted list, not a table row. Returns -1 when the id is absent or belongs to another
    /// ethnicity.
    /// </summary>
    public static int GetIndexInTroopBriefListByID(int troop_id)
    {
        List<CityWallBrief> troopList = CityWallModel.GetCityWallBriefList(0);
        for (int i = 0; i < troopList.Count; ++i)
        {
            if (troopList[i].m_id == troop_id)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Matches on the fort's a0 id rather than list position. When nothing matches, the default
    /// brief is returned, with zero and null fields, including an m_id of 0.
    /// </summary>
    public static  CityWallBrief GetCityWallBrief(int troop_id)
    {
        List<GameBaseData.Fort> fortList = GameData.GetFortList();
        GameBaseData.Fort fort;

        for (int i = 0; i< fortList.Count; ++i)
        {
            fort = fortList[i];
            if (fort.a.a0 == troop_id)
            {
                return ParseCityWallBrief(fortList[i]);
            }
        }
        return default(CityWallBrief);
    }

    /// <summary>
    /// Walks the wounded JSON and the heal fort table in step, skipping zero counts, and stops at
    /// the first row whose a0 equals troop_id. The default brief is returned when none matches or
    /// the JSON is invalid.
    /// </summary>
    public static CityWallBrief GetCityWallWoundedBrief(int troop_id)
    {
        CityWallBrief brief = default(CityWallBrief);
        List<GameBaseData.Fort> fortList = GameData.GetHealFortList();
        JSONObject json = UserData.GetCityWallWoundedJson();
        GameBaseData.Fort fort;
        int own;

        if (JSONObject.IsValid(json))
        {
            for (int i = 0, imax=json.list_count; i < imax; ++i)
            {
                own = (int)json[i].l;
                if (own > 0)
                {
                    fort = fortList[i];
                    if (fort.a.a0 == troop_id)
                    {
                        brief = ParseCityWallBrief(fortList[i]);
                        brief.m_own = own;
                        break;
                    }
                }
            }
        }
        return brief;
    }

    /// <summary>
    /// Unlike GetCityWallBrief, troop_id is a direct index into the fort list, so it must be a
    /// table position; out-of-range ids return the default detail with a null requirement list. The
    /// requirement status set by ParseCityWallDetail decides how the list is pruned and whether
    /// train limits are computed.
    /// </summary>
    public static CityWallDetail GetCityWallDetail(int troop_id)
    {
        CityWallDetail d = default(CityWallDetail);

        List<GameBaseData.Fort> fortList = GameData.GetFortList();
        if (fortList.Count > troop_id)
        {
            d = ParseCityWallDetail(fortList[troop_id]);
            Requirement req;
            if (d.m_requirement_status == 3)
            {
                // Iterating backward lets RemoveAt drop items without shifting the ones not yet
                // visited.
                for (int i = d.m_requirement.Count - 1; i >= 0; --i)
                {
                    req = d.m_requirement[i];
                    switch (req.m_type)
                    {
                        case 0:
                        case 3:
                        case 6:
                            d.m_requirement.RemoveAt(i);
                            break;
                        default:
                            break;
                    }
                }
            }
            else if (d.m_requirement_status == 0)
            {
                //计算能造多少
                //人口
                int max_train_num = BuffModel.GetTotalBuff(170, true);
                // Space left can be below the buff cap, or negative when use exceeds the maximum.
                // Only the displayed population number is clamped to 0 below; max_train_num keeps
                // a negative value, and no requirement ratio can lower it further.
                CityWallSpace space = GetSpace();
                if (space.m_left < max_train_num)
                {
                    max_train_num = space.m_left;
                }
                d.m_max_population_num = max_train_num;
                if(d.m_max_population_num < 0) 
                    d.m_max_population_num = 0;
                // limit_index tracks which requirement sets the lowest affordable count. Because
                // the loop runs backward, any later removal is at a lower index than the current
                // limit, so decrementing keeps it pointing at the same entry. While no limit is
                // set, the decrement only drives it further below zero.
                int limit_index = -1;
                for (int i = d.m_requirement.Count - 1; i >= 0; --i)
                {
                    req = d.m_requirement[i];
                    switch (req.m_type)
                    {
                        case 0:
                        case 3:
                            if (req.m_require > 0)
                            {
                                // The affordable count is own divided by per-unit cost, floored.
                                // For example, own 2000 and require 10 give 200; if the population
                                // cap was 300, this requirement becomes the limit and the max
                                // becomes 200.
                                int temp_res_max_num = Mathf.FloorToInt(req.m_own / (float)req.m_require);
                                if (temp_res_max_num < max_train_num)
                                {
                                    max_train_num = temp_res_max_num;
                                    limit_index = i;
                                }
                            }
                            else
                            {
                                // Entries of type 0 and 3 with a zero or negative cost, and all
                                // other types, are removed, leaving only positive-cost types 0 and
                                // 3.
                                d.m_requirement.RemoveAt(i);
                                --limit_index;
                            }
                            break;

                        default:
                            d.m_requirement.RemoveAt(i);
                            --limit_index;
                            break;
                    }
                   
                }

                // The flag is written back through the list because Requirement is a struct and
                // req is a copy.
                if (limit_index >= 0)
                {
                    req = d.m_requirement[limit_index];
                    req.m_is_the_limit = true;
                    d.m_requirement[limit_index] = req;
                }

                 d.m_max_train_num = max_train_num;

                 // Time is computed for the full affordable count, so the detail shows how long
                 // training the maximum would take.
                 d.m_max_train_time = GetRealTrainTime(troop_id, max_train_num);
            }
            else
            {
                //计算能造多少
                //人口
                int max_wounded_num = BuffModel.GetTotalBuff(170, true);
                CityWallSpace space = GetSpace();
                if (space.m_left < max_wounded_num)
                {
                    max_wounded_num = space.m_left;
                }

                d.m_max_population_num = max_wounded_num;
                if(d.m_max_population_num < 0) 
                    d.m_max_population_num = 0;

                // This branch computes no limit, and m_max_train_num stays at its default of zero.
                // It drops type 0 or 3 entries with zero cost and every other type.
                for (int i = d.m_requirement.Count - 1; i >= 0; --i)
                {
                    req = d.m_requirement[i];
                    switch (d.m_requirement[i].m_type)
                    {
                        case 0:
                        case 3:
                            if (req.m_require == 0)
                            {
                                d.m_requirement.RemoveAt(i);
                            }
                            break;
                        default:
                            d.m_requirement.RemoveAt(i);
                            break;
                    }
                 
                }
            }

            // Sorting runs last so that limit_index, which refers to positions before the sort,
            // has already been applied.
            d.m_requirement.Sort(TrainModel.TroopRequirementCompare);
        }

        return d;
    }

    /// <summary>
    /// troop_id indexes both the wounded JSON and the heal fort table, but the bounds check covers
    /// only the JSON, so the heal table must be at least as long. The heal cap starts from the
    /// wounded count rather than a buff, then is reduced by free space and by each requirement as
    /// in training.
    /// </summary>
    public static CityWallDetail GetCityWallWoundedDetail(int troop_id)
    {
        CityWallDetail d = default(CityWallDetail);

        List<GameBaseData.Fort> healFortList = GameData.GetHealFortList();
        JSONObject json = UserData.GetCityWallWoundedJson();
        if (json.list_count > troop_id)
        {
            d = ParseCityWallDetail(healFortList[troop_id]);
            // Replaces the owned count that ParseCityWallDetail read from the healthy troop number
            // with the wounded count.
            d.m_own = (int)json[troop_id].l;

            Requirement req;

            //计算能恢复多少
            //人口
            int max_wounded_num = d.m_own;
            CityWallSpace space = GetSpace();
            if (space.m_left < max_wounded_num)
            {
                max_wounded_num = space.m_left;
            }

            d.m_max_population_num = max_wounded_num;
            if(d.m_max_population_num < 0) 
                d.m_max_population_num = 0;

            int limit_index = -1;
            for (int i = d.m_requirement.Count - 1; i >= 0; --i)
            {
                req = d.m_requirement[i];

                // 檢查需求是否足夠，不足時設置為0
                // そんなわけで、需求足りない時、0を設定にしました。              
                switch (req.m_type)
                {
                    case 0:
                    case 3:
                        // A shortfall on any type 0 or 3 requirement forces the heal count to 0
                        // and clears the limit marker. After that, no lower-index requirement can
                        // replace it unless its floored ratio is below 0.
                        if (req.m_require > 0 && (req.m_require > req.m_own))
                        {
                            req.m_meeted = false;

                            max_wounded_num = 0;
                            limit_index = -1;
                        }
                        else if (req.m_require > 0)
                        {
                            // Example: own 900 and require 100 give 9 units. With 20 wounded and
                            // ample space, the heal cap drops to 9 and this entry is marked as the
                            // limit.
                            int temp_res_max_num = Mathf.FloorToInt(req.m_own / (float)req.m_require);
                            if (temp_res_max_num < max_wounded_num)
                            {
                                max_wounded_num = temp_res_max_num;
                                limit_index = i;
                            }
                        }
                        else
                        {
                            d.m_requirement.RemoveAt(i);
                            --limit_index;
                        }
                        break;

                    default:
                        d.m_requirement.RemoveAt(i);
                        --limit_index;
                        break;
                }
            }

            if (limit_index >= 0)
            {
                req = d.m_requirement[limit_index];
                req.m_is_the_limit = true;
                d.m_requirement[limit_index] = req;
            }

            d.m_max_train_num = max_wounded_num;

            // Heal time uses the heal fort table and both speed buffs; see GetRealHealTime.
            d.m_max_train_time = GetRealHealTime(troop_id, max_wounded_num);
            d.m_requirement.Sort(TrainModel.TroopRequirementCompare);
        }

        return d;
    }
    
    /// <summary>
    /// 训练中
    /// </summary>
    public static CityWallTrain GetTraining()
    {
        // An m_id of -1 is the sentinel for no active action; IsTraining and GetSpace test for it.
        CityWallTrain train = default(CityWallTrain);
        train.m_id = -1;
        // Only the first type 5 action is read, so at most one training batch is reported. Its
        // parameter is cast to ActionParamTroop, which must match the stored type.
        List<ActionDetail> list = ActionModel.GetActionDetailList(5, 0);
        if (list.Count > 0)
        {
            ActionDetail detail = list[0];
            ActionParamTroop param = (ActionParamTroop)detail.m_param;
            train.m_id = param.m_id;
            train.m_num = param.m_num;
            train.m_action_id = list[0].m_action_id;
            train.action_btn_type = ActionModel.GetActionButtonType(list[0]);
            train.m_icon_name = DataUtil.GetIconName(ICON_TYPE.CITY_WALL, train.m_id);

            DocmBaseData.Resource fortRes = default(DocmBaseData.Resource);
            // A missing resource entry falls back to the numeric id as the display name.
            if (!DocmData.TryGetResourceById(train.m_id, ref fortRes))
            {
                fortRes.name = train.m_id.ToString();
            }
            train.m_name = fortRes.name;
        }

        return train;
    }
    //医疗中
    public static CityWallTrain GetHealing()
    {
        // Mirrors GetTraining for action type 19, and the same ActionParamTroop cast applies.
        CityWallTrain train = default(CityWallTrain);
        train.m_id = -1;
        List<ActionDetail> list = ActionModel.GetActionDetailList(19, 0);
        if (list.Count > 0)
        {
            ActionDetail detail = list[0];
            ActionParamTroop param = (ActionParamTroop)detail.m_param;
            train.m_id = param.m_id;
            train.m_num = param.m_num;
            train.m_action_id = list[0].m_action_id;
            train.action_btn_type = ActionModel.GetActionButtonType(list[0]);
            train.m_icon_name = DataUtil.GetIconName(ICON_TYPE.CITY_WALL, train.m_id);

            DocmBaseData.Resource fortRes = default(DocmBaseData.Resource);
            if (!DocmData.TryGetResourceById(train.m_id, ref fortRes))
            {
                fortRes.name = train.m_id.ToString();
            }
            train.m_name = fortRes.name;
        }

        return train;
    }

    /// <summary>
    /// m_used counts every owned defender across all ethnicities plus the units in training and in
    /// healing, so queued units already reserve space. Example: cap 1000, owned 700, training 200
    /// and healing 50 give m_left 50. m_left goes negative when the used total exceeds the cap.
    /// </summary>
    public static CityWallSpace GetSpace()
    {
        CityWallSpace space = default(CityWallSpace);
        space.m_max = BuffModel.GetTotalBuff(85, true);
        space.m_used = 0;
        // Calls GetCityWallBriefList with no filter, so each call parses every fort row; every
        // GetCityWallDetail and wounded detail call runs this.
        List<CityWallBrief> briefList = CityWallModel.GetCityWallBriefList();
        foreach (CityWallBrief brief in briefList)
        {
            space.m_used += brief.m_own; 
        }

        CityWallTrain train = GetTraining();
        if (train.m_id != -1)
        {
            space.m_used += train.m_num;
        }

        CityWallTrain heal = GetHealing();
        if (heal.m_id != -1)
        {
            space.m_used += heal.m_num;
        }

        space.m_left = space.m_max - space.m_used;
        return space;
    }


    /// <summary>
    /// Wounded capacity uses buff 107 and counts wounded entries plus the heal batch; training
    /// batches are not counted here.
    /// </summary>
    public static CityWallSpace GetHealSpace()
    {
        CityWallSpace space = default(CityWallSpace);
        space.m_max = BuffModel.GetTotalBuff(107, true);
        space.m_used = 0;
        List<CityWallBrief> briefList = CityWallModel.GetCityWallWoundedBriefList();
        foreach (CityWallBrief brief in briefList)
        {
            space.m_used += brief.m_own; 
        }

        CityWallTrain train = GetHealing();
        if (train.m_id != -1)
        {
            space.m_used += train.m_num;
        }

        space.m_left = space.m_max - space.m_used;
        return space;
    }
    /// <summary>
    /// True whenever a type 5 action exists.
    /// </summary>
    public static bool IsTraining()
    {
        bool b = true;
        CityWallTrain train = GetTraining();
        if (train.m_id == -1)
        {
            b = false;
        }
        return b;
    }

    /// <summary>
    /// Training and healing share one slot: an active train or an active heal blocks both, and
    /// IsHealAvailable returns the same answer.
    /// </summary>
    public static bool IsTrainAvailable()
    {
        bool b = true;
        if (IsHealing())
        {
            b = false;
        }

        if (IsTraining())
        {
            b = false;
        }

        return b;
    }

    public static bool IsHealing()
    {
        bool b = true;
        CityWallTrain train = GetHealing();
        if (train.m_id == -1)
        {
            b = false;
        }
        return b;
    }

    public static bool IsHealAvailable()
    {
        return IsTrainAvailable();
    }

    
    /// <summary>
    /// Builds list-row data only; requirements are reduced to a met/unmet check here, while
    /// ParseCityWallDetail expands the full list. m_name and m_desc stay at their default when no
    /// localized fort entry exists.
    /// </summary>
    private static CityWallBrief ParseCityWallBrief(GameBaseData.Fort data)
    {
        CityWallBrief d = default(CityWallBrief);
        GameBaseData.Fort.Attribute attr = data.a;

        d.m_id = attr.a0;
        d.m_icon_name = DataUtil.GetIconName(ICON_TYPE.CITY_WALL, d.m_id);
        d.m_category = attr.a5;
        // The category icon uses fixed arguments, so every brief gets the same icon regardless of
        // m_category.
        d.m_category_icon_name = DataUtil.GetIconName(1000, 30);
        d.m_tier = attr.a6;
        d.m_display_order = attr.a16;
        d.m_own = UserData.GetCityWallTroopNum(d.m_id);
        d.m_can_train = DataUtil.IsRequireMeeted(data.r);
        d.m_ethnicity = attr.a23;

        DocmBaseData.Fort troopData = default(DocmBaseData.Fort);
        if (DocmData.TryFortById(d.m_id, ref troopData))
        {
            d.m_name = troopData.name;
            d.m_desc = troopData.desc;
        }

        return d;
    }

    /// <summary>
    /// The empty requirement list assigned first is later replaced by the one from
    /// ParseRequireList. That single call, given the row's requirement block and buff 193, also
    /// sets the status and time.
    /// </summary>
    private static CityWallDetail ParseCityWallDetail(GameBaseData.Fort data)
    {
        CityWallDetail d = default(CityWallDetail);
        d.m_attribute = default(CityWallAttribute);
        d.m_requirement = new List<Requirement>();
        GameBaseData.Fort.Attribute attr = data.a;

        d.m_id = attr.a0;
        d.m_icon_name = DataUtil.GetIconName(ICON_TYPE.CITY_WALL, d.m_id);
        d.m_attribute.m_load = attr.a4;
        d.m_attribute.m_category = attr.a5;
        d.m_attribute.m_tier = attr.a6;
        d.m_attribute.m_can_train = (attr.a7 == 1);
        d.m_attribute.m_upkeep = attr.a8;
        d.m_attribute.m_force = attr.a9;

        List<int> weakToTypes = attr.a10;
        // Label 25 is kept only when the weak list is empty. Otherwise it is overwritten by the
        // first type name, and each further name is appended through label 28.
        d.m_attribute.m_weak_vs = DocmData.GetLabel(25);

        if (weakToTypes.Count > 0)
        {
            DocmBaseData.TroopType troopTypeData = default(DocmBaseData.TroopType);
            // troopTypeData is reused across iterations, so a failed lookup replaces only its
            // name, with the numeric id.
            if (!DocmData.TryGetTroopTypeById(weakToTypes[0], ref troopTypeData))
            {
                troopTypeData.name = weakToTypes[0].ToString();
            }

            d.m_attribute.m_weak_vs = troopTypeData.name;
            for (int i = 1, imax = weakToTypes.Count; i < imax; ++i)
            {
                if (!DocmData.TryGetTroopTypeById(weakToTypes[i], ref troopTypeData))
                {
                    troopTypeData.name = weakToTypes[i].ToString();
                }
                d.m_attribute.m_weak_vs += DocmData.GetEscLabel(28, troopTypeData.name);
            }
        }

        List<int> strongToTypes = attr.a11;
        d.m_attribute.m_strong_vs = string.Empty;
        // The strong-against text stays empty when the list is empty or its first id is negative;
        // unlike the weak list, there is no fallback label.
        if (strongToTypes.Count > 0 && strongToTypes[0]>=0)
        {
            DocmBaseData.TroopType troopTypeData = default(DocmBaseData.TroopType);
            if (!DocmData.TryGetTroopTypeById(strongToTypes[0], ref troopTypeData))
            {
                troopTypeData.name = strongToTypes[0].ToString();
            }

            d.m_attribute.m_strong_vs = troopTypeData.name;
            for (int i = 1, imax = strongToTypes.Count; i < imax; ++i)
            {
                if (!DocmData.TryGetTroopTypeById(strongToTypes[i], ref troopTypeData))
                {
                    troopTypeData.name = strongToTypes[i].ToString();
                }
                d.m_attribute.m_strong_vs += DocmData.GetEscLabel(28, troopTypeData.name);
            }
        }

        DocmBaseData.TroopType categoryData = default(DocmBaseData.TroopType);
        if (!DocmData.TryGetTroopTypeById(d.m_attribute.m_category, ref categoryData))
        {
            categoryData.name = d.m_attribute.m_category.ToString();
        }
        d.m_attribute.m_category_desc = categoryData.name;
        d.m_attribute.m_display_order = attr.a16;
        d.m_attribute.m_star_attack = attr.a18;
        d.m_attribute.m_star_denfense = attr.a19;
        d.m_attribute.m_star_health = attr.a20;
        d.m_attribute.m_star_speed = attr.a21;


        float speedBuff = BuffModel.GetTotalBuff(193, true); 

        CheckRequirement cr = DataUtil.ParseRequireList(data.r, 0,speedBuff);
        d.m_requirement = cr.m_require_list;
        d.m_requirement_status = cr.m_check_result;
        d.m_time_cost = cr.m_time;

        // m_own here is the healthy count; the wounded path overwrites it afterwards.
        d.m_own = UserData.GetCityWallTroopNum(d.m_id);

        DocmBaseData.Fort fortData = default(DocmBaseData.Fort);
        if (DocmData.TryFortById(d.m_id, ref fortData))
        {
            d.m_name = fortData.name;
            d.m_desc = fortData.desc;
        }

        return d;
    }

    /// <summary>
    /// When num fits within the affordable maximum, only the time is converted to gems. Beyond
    /// that, each requirement's per-unit cost times num is converted as well and added to the time
    /// gems. For example, require 10 of a type at num 300 adds the gem price of 3000 of it.
    /// </summary>
    public static int GetTrainGems(int troop_id, int num)
    {
        CityWallDetail cw = CityWallModel.GetCityWallDetail(troop_id);
        bool needResoruce = CityWallModel.GetTrainNeedResoruce(troop_id, num);
        int time = CityWallModel.GetRealTrainTime(troop_id, num);
        int gem = 0;
        if (needResoruce)
        {
          
            gem = DataUtil.TimeToGem(time);
        }
        else
        {
            List<Requirement> resource_list = new List<Requirement>();
            foreach (Requirement req in cw.m_requirement)
            {
                // A fresh default Requirement carries only the type and total amount; other fields
                // are zero or null, including m_reduce_resource.
                Requirement new_req = default(Requirement);
                new_req.m_type = req.m_type;
                new_req.m_require = req.m_require * num;
                resource_list.Add(new_req);
            }
           
            gem = DataUtil.ResourceToGem(resource_list) + DataUtil.TimeToGem(time);
        }

        return gem;
    }

    /// <summary>
    /// Heal counterpart of GetTrainGems, using the wounded detail, its heal cap and the heal time.
    /// </summary>
    public static int GetHealGems(int troop_id, int num)
    {
        CityWallDetail cw = CityWallModel.GetCityWallWoundedDetail(troop_id);
        bool needResoruce = CityWallModel.GetHealNeedResoruce(troop_id, num);
        int time = CityWallModel.GetRealHealTime(troop_id, num);
        int gem = 0;
        if (needResoruce)
        {
            gem = DataUtil.TimeToGem(time);
        }
        else
        {
            List<Requirement> resource_list = new List<Requirement>();
            foreach (Requirement req in cw.m_requirement)
            {
                Requirement new_req = default(Requirement);
                new_req.m_type = req.m_type;
                new_req.m_require = req.m_require * num;
                resource_list.Add(new_req);
            }
            gem = DataUtil.ResourceToGem(resource_list) + DataUtil.TimeToGem(time);
        }

        return gem;
    }


    /// <summary>
    /// Returns true when num is at or below m_max_train_num, so owned resources cover the batch;
    /// false means the shortfall is priced in gems. Example: max 200 and num 250 give false.
    /// </summary>
    public static bool GetTrainNeedResoruce(int troop_id, int num)
    {
        CityWallDetail cw = CityWallModel.GetCityWallDetail(troop_id);
        bool bTemp = true;
        if (num > cw.m_max_train_num)
        {
            bTemp = false;
        }
        return bTemp;
    }

    /// <summary>
    /// Same rule, applied to the wounded detail's heal cap.
    /// </summary>
    public static bool GetHealNeedResoruce(int troop_id, int num)
    {
        CityWallDetail cw = CityWallModel.GetCityWallWoundedDetail(troop_id);
        bool bTemp = true;
        if (num > cw.m_max_train_num)
        {
            bTemp = false;
        }
        return bTemp;
    }


    /// <summary>
    /// Checks one requirement against a batch size, dividing the cost by one plus
    /// m_reduce_resource. Example: require 100, num 5 and reduce 0.25 give 500 / 1.25 = 400, so
    /// with own 300 the entry is marked unmet and loses its limit flag. It only ever clears these
    /// flags; when resources suffice, the input is returned unchanged.
    /// </summary>
    public static Requirement UpdateRequirementMeet(Requirement req, int num)
    {
        //訓練数x消耗資源数量 > 現有資源数量
        if (req.m_require * num / (req.m_reduce_resource + 1f) > req.m_own)
        {
            req.m_is_the_limit = false;
            req.m_meeted = false;
        }
        return req;
    }

    /// <summary>
    /// Experience comes from the unbuffed base time, while the sent duration is the buffed real
    /// time. key4 is fixed at 1 and key5 at 0, where the instant request sends the resource flag
    /// and gem cost instead.
    /// </summary>
    public static MdNetParam RequestTrain(int id, int num)
    {
        MdNetParam s_params = new MdNetParam(Const.s_server_url, "fort_train", 0);

        int baseTime = GetBaseTrainTime(id, num);
        int realTime = GetRealTrainTime(id, num);

        int totalTrainSoldierExp = DataUtil.TrainTimeToExp(baseTime);

        s_params.AddParam("key0", id);
        s_params.AddParam("key1", num);
        s_params.AddParam("key2", realTime);
        s_params.AddParam("key3", totalTrainSoldierExp);
        s_params.AddParam("key4", 1);
        s_params.AddParam("key5", 0);
        
        return s_params;
    }

    /// <summary>
    /// Sends a zero duration, whether owned resources cover the batch, and the gem cost computed at
    /// call time.
    /// </summary>
    public static MdNetParam RequestInstantTrain(int id, int num)
    {
        MdNetParam s_params = new MdNetParam(Const.s_server_url, "fort_train", 0);

        int baseTime = GetBaseTrainTime(id, num);

        int totalTrainSoldierExp = DataUtil.TrainTimeToExp(baseTime);
      

        bool needResoruce = CityWallModel.GetTrainNeedResoruce(id, num);
        int gem = CityWallModel.GetTrainGems(id, num);

        s_params.AddParam("key0", id);
        s_params.AddParam("key1", num);
        s_params.AddParam("key2", 0);
        s_params.AddParam("key3", totalTrainSoldierExp);
        s_params.AddParam("key4", needResoruce ? 1 : 0);
        s_params.AddParam("key5", gem);
        

        return s_params;
    }

    /// <summary>
    /// Sends the buffed heal time and a zero experience value.
    /// </summary>
    public static MdNetParam RequestHeal(int id, int num)
    {
        MdNetParam s_params = new MdNetParam(Const.s_server_url, "dead_fort_heal", 0);

        int realTime = GetRealHealTime(id, num);

        s_params.AddParam("key0", id);
        s_params.AddParam("key1", num);
        s_params.AddParam("key2", realTime);
        s_params.AddParam("key3", 0);
        s_params.AddParam("key4", 1);
        s_params.AddParam("key5", 0);

        return s_params;
    }

    /// <summary>
    /// Zero time, plus the resource-cover flag and the gem cost from GetHealGems.
    /// </summary>
    public static MdNetParam RequestInstantHeal(int id, int num)
    {
        MdNetParam s_params = new MdNetParam(Const.s_server_url, "dead_fort_heal", 0);

        bool needResoruce = CityWallModel.GetHealNeedResoruce(id, num);
        int gem = CityWallModel.GetHealGems(id, num);

        s_params.AddParam("key0", id);
        s_params.AddParam("key1", num);
        s_params.AddParam("key2", 0);
        s_params.AddParam("key3", 0);
        s_params.AddParam("key4", needResoruce ? 1 : 0);
        s_params.AddParam("key5", gem);
        
        return s_params;
    }


    /// <summary>
    /// Takes the action id, as exposed in CityWallTrain.m_action_id.
    /// </summary>
    public static MdNetParam RequestTroopTrainCancel(long action_id)
    {
        MdNetParam s_params = new MdNetParam(Const.s_server_url, "fort_cancel",0);
        s_params.AddParam("key0", action_id);

        return s_params;
    }

    public static MdNetParam RequestTroopHealCancel(long action_id)
    {
        MdNetParam s_params = new MdNetParam(Const.s_server_url, "fort_heal_cancel",0);
        s_params.AddParam("key0", action_id);

        return s_params;
    }

    /// <summary>
    /// Base time is a0 of the first entry in the row's r0 block times num, with troop_id as a table
    /// index. For example, a0 60 with num 10 gives 600. A missing row or empty block logs an error
    /// and returns 0.
    /// </summary>
    private static int GetBaseTrainTime(int troop_id, int num)
    {
        List<GameBaseData.Fort> fortList = GameData.GetFortList();
        if (fortList.Count > troop_id)
        {
            GameBaseData.Fort fort = fortList[troop_id];
            List<GameBaseData.Requirement> req = fort.r.r0;
            if (req.Count > 0)
            {
                return req[0].a0 * num;
            }
        }
        Debug.LogError("train troop time is null");
        return 0;
    }

    /// <summary>
    /// The buff is scaled by 1/10000: a base of 600 with buff 5000 gives 600 / 1.5 = 400. Rounding
    /// up means any fraction adds a full unit.
    /// </summary>
    public static int GetRealTrainTime(int troop_id,int num)
    {
        int speed_buff = BuffModel.GetTotalBuff(54, true);

        int real_time = Mathf.CeilToInt(CityWallModel.GetBaseTrainTime(troop_id, num) / (1 + (float)speed_buff / 10000f));

        return real_time;
    }

    /// <summary>
    /// Same as GetBaseTrainTime, but reads the heal fort table; it logs the same message.
    /// </summary>
    private static int GetBaseHealTime(int troop_id, int num)
    {
        List<GameBaseData.Fort> fortList = GameData.GetHealFortList();
        if (fortList.Count > troop_id)
        {
            GameBaseData.Fort fort = fortList[troop_id];
            List<GameBaseData.Requirement> req = fort.r.r0;
            if (req.Count > 0)
            {
                return req[0].a0 * num;
            }
        }
        Debug.LogError("train troop time is null");
        return 0;
    }

    /// <summary>
    /// Healing adds buff 153 to buff 54 before scaling. For example, 2000 plus 3000 gives a divisor
    /// of 1.5.
    /// </summary>
    public static int GetRealHealTime(int troop_id, int num)
    {
        int speed_buff = BuffModel.GetTotalBuff(153, true);
        speed_buff += BuffModel.GetTotalBuff(54, true);

        int real_time = Mathf.CeilToInt(CityWallModel.GetBaseHealTime(troop_id, num) / (1 + (float)speed_buff / 10000f));

        return real_time;
    }

    /// <summary>
    /// Sends only the id and count, with no client-side check of the count.
    /// </summary>
    public static MdNetParam RequestDefendDismiss(int troop_id, int num)
    {
        MdNetParam s_params = new MdNetParam(Const.s_server_url, "fort_dismiss", 0);
        s_params.AddParam("key0", troop_id);
        s_params.AddParam("key1", num);
        return s_params;
    }

    public static MdNetParam RequestDefendAbandon(int troop_id, int num)
    {
        MdNetParam s_params = new MdNetParam(Const.s_server_url, "dead_fort_abandon", 0);
        s_params.AddParam("key0", troop_id);
        s_params.AddParam("key1", num);
        return s_params;
    }
}

/// <summary>
/// Consulate data: stationed reinforcements and joined rallies, and the capacity they take.
/// </summary>
public class ConsulateModel
{
    /// <summary>
    /// Keeps type 9 actions whose status is 3 and appends type 25 actions whose rally status is 1,
    /// then orders by begin time, oldest first. The backward loops keep removals from skipping
    /// entries.
    /// </summary>
    public static List<ActionDetail> GetReinforceList()
    {
        List<ActionDetail> list = ActionModel.GetActionDetailList(9, 1);
        for (int i = list.Count - 1; i >= 0; --i)
        {
            ActionDetail detail = list[i];
            if (detail.m_action_status != 3)
            {
                list.Remove(detail);
            }
        }

        List<ActionDetail> marchRallyList = ActionModel.GetActionDetailList(25, 1);
        for (int i =  marchRallyList.Count - 1; i >= 0; --i)
        {
            ActionDetail detail = marchRallyList[i];

            int mg_rally_net_status = 0;
            mg_rally_net_status=RallyWarModel.GetRallyStatus(detail.m_action_id);

            if (mg_rally_net_status == 1)
            {
                list.Add(detail);
            }
        }

        list.Sort((ActionDetail x, ActionDetail y) => { return x.m_time_begin.CompareTo(y.m_time_begin); });

        return list;
    }

 
    /// <summary>
    /// Capacity is buff 199 minus the summed m_total_num of every listed action, so m_left is
    /// negative when stationed troops exceed it. Every entry, rallies included, is cast to
    /// ActionParamMarch.
    /// </summary>
    public static ConsulateSpace GetConsulateSpace()
    {
        ConsulateSpace space = default(ConsulateSpace);
        space.m_total = BuffModel.GetTotalBuff(199, true);
        int used = 0;
        List<ActionDetail> actionList = GetReinforceList();
        for (int i = 0; i < actionList.Count; ++i)
        {
            ActionParamMarch param = (ActionParamMarch)actionList[i].m_param;
            used += param.m_total_num;
        }
        space.m_used = used;
        space.m_left = space.m_total - space.m_used;

        return space;
    }

    public static MdNetParam RequestRecall(long action_id)
    {
        MdNetParam s_params = new MdNetParam(Const.s_server_url, "repatriate", 0);
        s_params.AddParam("key0", action_id);
        return s_params;
    }

    /// <summary>
    /// Sends all reinforcements back in one request with no parameters.
    /// </summary>
    public static MdNetParam RequestDismiss()
    {
        MdNetParam s_params = new MdNetParam(Const.s_server_url, "sendback_all_reinforce", 0);
        return s_params;
    }
}

/// <summary>
/// Static storage for a pending coordinate jump; -1 in any field means unset.
/// </summary>
public class CoordJumpModel
{

    public const int invaild = -1;

    /// <summary>
    /// Resets all four fields to the unset value.
    /// </summary>
    public static void Init()
    {
        m_kindom_k = invaild;
        m_kindom_x = invaild;
        m_kindom_y = invaild;

        m_server_k = invaild;
    }

    public static int m_kindom_k = invaild;
    public static int m_kindom_x = invaild;
    public static int m_kindom_y = invaild;

    public static int m_server_k = invaild;
}

/// <summary>
/// The parameterized constructor fills -1 and empty-string sentinels, but default(Requirement), as
/// used in GetTrainGems, yields zeros and nulls instead.
/// </summary>
public struct Requirement
{
    public int m_type;//1
    public string m_name;   //2
    public int m_id;//3
    public int m_require;//4
    public Int64 m_throne_research_resource_require;
    public Int64 m_own;//5

    public string m_desc;//6
    public string m_icon_name;//7
    public bool m_meeted;//8
    /// <summary>
    /// Set on the single requirement that caps the affordable count in the detail methods.
    /// </summary>
    public bool m_is_the_limit;
    /// <summary>
    /// Divisor offset used in UpdateRequirementMeet; 0 means no reduction.
    /// </summary>
    public float m_reduce_resource;

    public Requirement(bool m_is_limit = false)
    {
        m_type = -1;//1
        m_name = string.Empty; //2
        m_id = -1;//3
        m_require = -1;//4
        m_own = -1;//5

        m_icon_name = string.Empty; //7
        m_meeted = false;   //8
        m_is_the_limit = m_is_limit;
        m_desc = string.Empty;
        m_throne_research_resource_require = -1;
        m_reduce_resource = 0;
    }
}

/// <summary>
/// The second constructor copies both fields from another coordinate.
/// </summary>
public struct Coord
{
    public int m_x;
    public int m_y;
    public Coord(int x = 0, int y = 0)
    {
        m_x = x;
        m_y = y;
    }
    public Coord(Coord cur_coord)
    {
        m_x   = cur_coord.m_x;
        m_y   = cur_coord.m_y;
    }
}

/// <summary>
/// The constructor allocates the requirement list; default(CheckRequirement) leaves it null.
/// </summary>
public struct CheckRequirement
{
    public int m_check_result;
    public UInt64 m_lack_classify;
    public int m_time;
    public int m_max_gem_cost;

    public List<Requirement> m_require_list;

    public CheckRequirement(int result = 0)
    {
        m_lack_classify = 0;
        m_check_result = result;
        m_require_list = new List<Requirement>();

        m_time = 0;
        m_max_gem_cost = 0;
    }
};

/// <summary>
/// Equality compares only m_id, m_coord_id and m_name, by value for the string. m_coord and
/// m_unlock_block are ignored, so values differing only in those compare equal.
/// </summary>
public struct BaseBasic
{
    public int m_id;
    public int m_coord_id;
    public Coord m_coord;
    public string m_name;
    public int m_unlock_block;

    public static bool operator !=(BaseBasic a, BaseBasic b)
    {
        if( a.m_id == b.m_id       &&
            a.m_coord_id == b.m_coord_id   &&
            a.m_name  == b.m_name)
        {
            return false;
        }
        return true;
    }
    public static bool operator ==(BaseBasic a, BaseBasic b)
    {
        if( a.m_id == b.m_id       &&
            a.m_coord_id == b.m_coord_id   &&
            a.m_name == b.m_name)
        {
            return true;
        }
        return false;
    }
}


/// <summary>
/// Plain store-product fields with no behaviour.
/// </summary>
public class ProductInfo
{
    public string formattedPrice;
    public string currencyCode;

    public string productIdentifier;
};

/*
 * Derives hospital state from the player's wounded-troop JSON array, whose positions line up with
 * GameData's heal troop list, plus the troop-training action that an ongoing heal occupies. The
 * list, detail and space queries all reread that array on every call, so they reflect the current
 * UserData. GetWoundedDetail works out how many units current resources can pay for.
 * GetNeedResoruce, GetHealGems and GetRealTrainTime build on that result, and the heal request
 * builders use them to fill their parameters. A single running heal makes the queue count as full,
 * so only one heal runs at a time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//医院模块功能类
public class HospitalModel
{
    //伤兵排序函数
    static Comparison <TroopWoundedBrief> TroopFunc = delegate(TroopWoundedBrief x, TroopWoundedBrief y) 
	{
		// Scores a troop as tier*100 - category*10 - ethnicity. For example, tier 3, category 1,
		// ethnicity 2 scores 288, and tier 2, category 0, ethnicity 0 scores 200.
		int x_value = x.m_tier * 100 - x.m_category * 10 - x.m_ethnicity;
		int y_value = y.m_tier * 100 - y.m_category * 10 - y.m_ethnicity;
		// Comparing y to x sorts by descending score. Higher tiers come first, and within a tier
		// lower category and ethnicity come first, as long as category*10+ethnicity stays under
		// 100.
		return y_value.CompareTo(x_value);
	};

    //获取医院空间数据
    public static HospitalSpace GetHospitalSpace()
    {
        int use = 0;
        HospitalSpace space = new HospitalSpace();
		// Capacity is the summed hospital-capacity buff.
		space.m_max = BuffModel.GetTotalBuff((int)BUFF_TYPE.HOSPTAL_CAP, true);
        List<TroopWoundedBrief> list = GetWoundedBriefList();
        foreach (TroopWoundedBrief each in list)
        {
            use = use + each.m_own;
        }
        // Troops currently being healed still take up space, so the active heal's count is added;
        // an m_id of -1 means no heal is running.
        TroopHealBrief troop_heal_brief = GetHealingBreif();
        if (troop_heal_brief.m_id != -1)
        {
            use = use + troop_heal_brief.m_num;
        }
        space.m_used = use;
        // The result is not clamped. Max 1000, wounded 300+200 and 100 in healing give used 600
        // and left 400, but left goes negative if used exceeds max.
        space.m_left = space.m_max - space.m_used;
        return space;
    }

    //获取伤病列表
    public static List<TroopWoundedBrief> GetWoundedBriefList()
    {
        List<TroopWoundedBrief> list = new List<TroopWoundedBrief>();
        List<GameBaseData.Troop> all_troop_list = GameData.GetHealTroopList();
        JSONObject troop_wounded_json = UserData.GetTroopWoundedJson();
        if (JSONObject.IsValid(troop_wounded_json))
        {
            // Entry ga of the wounded array holds the wounded count for entry ga of the heal troop
            // list, so both are walked by the same index.
            for (int ga = 0, gal = troop_wounded_json.list_count; ga < gal; ga++)
            {
                int num = (int)troop_wounded_json[ga].l;
                // Zero or negative counts, and array slots past the end of the config list,
                // produce no brief.
                if (num > 0 && all_troop_list.Count > ga)
                {
                    TroopWoundedBrief brief = new TroopWoundedBrief();
                    GameBaseData.Troop.Attribute std_troop = all_troop_list[ga].a;
                    brief.m_id = std_troop.a0;
                    brief.m_icon_name = DataUtil.GetIconName(ICON_TYPE.TROOP, brief.m_id);
                    brief.m_category = std_troop.a5;
                    brief.m_category_icon_name = DataUtil.GetIconName(ICON_TYPE.TROOP_CATEGORY, brief.m_category);
                    brief.m_tier = std_troop.a6;
                    brief.m_own = num;
                    brief.m_ethnicity = std_troop.a23;

                    DocmBaseData.Troop troop = new DocmBaseData.Troop();
                    // If the text lookup fails, name and description keep their defaults but the
                    // brief is still listed.
                    if (DocmData.TryGetTroopById(brief.m_id, ref troop))
                    {
                        brief.m_name = troop.name;
                        brief.m_desc = troop.desc;
                        // Non-release builds put the id and a dash in front of the name.
                        if(!Const.IS_RELEASE)
                        {
                            brief.m_name = brief.m_id + "-" + brief.m_name;
                        }
                    }
                    list.Add(brief);
                }
            }
        }
        list.Sort(TroopFunc);
        return list;
    }

    //获取兵种的信息
    public static TroopWoundedBrief GetWoundedBrief(int troop_id)
    {
        // When no wounded entry matches, the default brief is returned unchanged. Here troop_id is
        // compared with the config id a0 rather than used as an index.
        TroopWoundedBrief brief = new TroopWoundedBrief();
        List<GameBaseData.Troop> all_troop_list = GameData.GetHealTroopList();
        JSONObject troop_wounded_json = UserData.GetTroopWoundedJson();
        if (JSONObject.IsValid(troop_wounded_json))
        {
            for (int ga = 0, gal = troop_wounded_json.list_count; ga < gal; ga++)
            {
                int num = (int)troop_wounded_json[ga].l;
                if (num > 0 && all_troop_list.Count > ga)
                {
                    GameBaseData.Troop.Attribute std_troop = all_troop_list[ga].a;
                    // Stops at the first match. Unlike GetWoundedBriefList, ethnicity is not
                    // filled and the name is never prefixed with the id.
                    if (std_troop.a0 == troop_id)
                    {
                        brief.m_id = std_troop.a0;
                        brief.m_icon_name = DataUtil.GetIconName(ICON_TYPE.TROOP, brief.m_id);
                        brief.m_category = std_troop.a5;
                        brief.m_category_icon_name = DataUtil.GetIconName(ICON_TYPE.TROOP_CATEGORY, brief.m_category);
                        brief.m_tier = std_troop.a6;
                        brief.m_own = num;

                        DocmBaseData.Troop troop = new DocmBaseData.Troop();
                        if (DocmData.TryGetTroopById(brief.m_id, ref troop))
                        {
                            brief.m_name = troop.name;
                            brief.m_desc = troop.desc;
                        }
                        break;
                    }
                }
            }
        }
        return brief;
    }

    //是否有伤兵
    public static bool HasWoundedTroop()
    {
        JSONObject troop_wounded_json = UserData.GetTroopWoundedJson();
        if (JSONObject.IsValid(troop_wounded_json))
        {
            // Only the count is checked, so a positive entry counts even without a matching config
            // row.
            for (int ga = 0, gal = troop_wounded_json.list_count; ga < gal; ga++)
            {
                int num = (int)troop_wounded_json[ga].l;
                if (num > 0)
                {
                    return true;
                }
            }
        }
        return false;
    }

    //是否有正在治疗的队伍
    public static bool HasHealingTroop()
    {
        // Relies on GetHealingBreif setting m_id to -1 when no heal action exists.
        return GetHealingBreif().m_id != -1 ? true : false;
    }

    //获取治疗军队训练详细信息
    public static TroopDetail GetWoundedDetail(int troop_id)
    {
        TroopDetail data = new TroopDetail();
        List<GameBaseData.Troop> all_troop_list = GameData.GetHealTroopList();
        JSONObject troop_wounded_json = UserData.GetTroopWoundedJson();
        // Here troop_id is a position in the wounded array and heal troop list, not a config id; a
        // position past the array returns a default detail.
        if (troop_wounded_json.list_count > troop_id)
        {
            int temp_num;
            data = TrainModel.ParseTroopDetail(all_troop_list[troop_id]);
            data.m_own = (int)troop_wounded_json[troop_id].l;
            temp_num = data.m_own;
            // The wounded count is the starting cap, and the requirements below can only lower it.
            data.m_max_population_num = temp_num;

            int def_index = -1;
            Requirement req = new Requirement();
            // Walks backwards so RemoveAt(i) never shifts entries that have not been visited yet.
            for (int i = data.m_requirement.Count - 1; i >= 0; i--)
            {
                req = data.m_requirement[i];
                switch (req.m_type)
                {
                    case 0:
                    case 3:
                        // Only requirement types 0 and 3 are kept. A requirement the player cannot
                        // cover even once forces the cap to 0 and clears the limit marker, and
                        // since later quotients are never below 0 it stays that way.
                        if (req.m_require > 0 && req.m_require > req.m_own)
                        {
                            req.m_meeted = false;
                            temp_num = 0;
                            def_index = -1;
                        }
                        else if (req.m_require > 0)
                        {
                            // Counts the units this resource can pay for. For example, 30 owned at
                            // 10 each gives 3, which beats a cap of 5 wounded and marks this entry
                            // as the limit.
                            int temp_quotient = Mathf.FloorToInt((float)req.m_own / (float)req.m_require);
                            if (temp_quotient < temp_num)
                            {
                                temp_num = temp_quotient;
                                def_index = i;
                            }
                        }
                        else
                        {
                            data.m_requirement.RemoveAt(i);
                            // Removing an entry below the remembered limit shifts that limit down
                            // by one, so def_index is decremented to keep pointing at the same
                            // requirement.
                            def_index = def_index - 1;
                        }
                        break;
                    default:
                        data.m_requirement.RemoveAt(i);
                        def_index = def_index - 1;
                        break;
                }
            }

            // This is negative when no requirement lowered the cap or when a requirement was
            // unmet.
            if (def_index >= 0)
            {
                req = data.m_requirement[def_index];
                req.m_is_the_limit = true;
                data.m_requirement[def_index] = req;
            }

            data.m_max_train_num = temp_num;
			// Passing the function type explicitly keeps GetRealTrainTime from calling back into
			// this method to look it up.
			data.m_max_train_time = GetRealTrainTime(troop_id, temp_num, data.m_attribute.m_function_type);
			// Sorting happens after the limit flag is written, so the flag travels with its entry.
			data.m_requirement.Sort(TrainModel.TroopRequirementCompare);
        }
        return data;
    }

    //获取治疗军队的信息
    //@return ：TroopHealBrief
    public static TroopHealBrief GetHealingBreif()
    {
        TroopHealBrief data = new TroopHealBrief();
        data.m_id = -1;
        // Only the first troop-training action from ActionModel is read, and its parameter is cast
        // to ActionParamTroop to get the id and count.
        List<ActionDetail> detail_list = ActionModel.GetActionDetailList((int)ACTION_TYPE.AT_TRAIN_TROOP, 0);
        if (detail_list.Count > 0)
        {
            ActionDetail detail = detail_list[0];
            ActionParamTroop action_param = (ActionParamTroop)detail.m_param;
            data.m_id = action_param.m_id;
            data.m_num = action_param.m_num;
            data.m_action_id = detail_list[0].m_action_id;
            data.action_btn_type = ActionModel.GetActionButtonType(detail_list[0]);
            data.m_icon_name = DataUtil.GetIconName(ICON_TYPE.TROOP, data.m_id);
            DocmBaseData.Troop doc_troop = new DocmBaseData.Troop();
            if (!DocmData.TryGetTroopById(data.m_id, ref doc_troop))
            {
                // Falls back to the id as the name when no text entry exists.
                doc_troop.name = data.m_id.ToString();
            }
            data.m_name = doc_troop.name;
            if (!Const.IS_RELEASE)
            {
                data.m_name = data.m_id + "-" + data.m_name;
            }
        }
        return data;
    }

    //获取治疗兵的速度和所需钻石
    public static int GetHealGems(int troop_id, int num)
    {
        // This call rebuilds the detail, and GetNeedResoruce and GetRealTrainTime each rebuild it
        // again.
        TroopDetail detail = GetWoundedDetail(troop_id);
        bool is_need_resource = GetNeedResoruce(troop_id, num);
        int total_time = GetRealTrainTime(troop_id, num);
        int gems = 0;
        // When num fits within the affordable cap, only time is converted to gems. Otherwise every
        // kept requirement is scaled by num and its gem value is added to the time cost.
        if (is_need_resource)
        {
            gems = DataUtil.TimeToGem(total_time);
        }
        else
        {
            List<Requirement> list = new List<Requirement>();
            foreach (Requirement each in detail.m_requirement)
            {
                Requirement req = new Requirement();
                req.m_type = each.m_type;
                // Only the type and the scaled amount are copied into the requirement passed to
                // ResourceToGem.
                req.m_require = each.m_require * num;
                list.Add(req);
            }
            gems = DataUtil.ResourceToGem(list) + DataUtil.TimeToGem(total_time);
        }
        return gems;
    }

    //判断是否需要高级材料
    public static bool GetNeedResoruce(int troop_id, int num)
    {
        TroopDetail detail = GetWoundedDetail(troop_id);
        bool is_need_resource = true;
        // Returns true when num is at most the number of units resources can pay for; with a cap
        // of 3, num 3 gives true and num 4 gives false.
        if (num > detail.m_max_train_num)
        {
            is_need_resource = false;
        }
        return is_need_resource;
    }

    //判断是否材料满足
    public static Requirement UpdateRequirementMeet(Requirement req, long num)
    {
        // Widening to long keeps require*num from overflowing int. For example, require 10, num 5
        // and own 40 give 50 > 40, so both flags clear; with enough stock req is returned
        // unchanged.
        if (req.m_require * (long)num > req.m_own)
        {
            req.m_is_the_limit = false;
            req.m_meeted = false;
        }
        return req;
    }

    //向服务器请求治疗
    //@return ：MdNetParam
    public static MdNetParam RequestTroopHeal(int troop_id, int num)
    {
        MdNetParam param = new MdNetParam(Const.s_server_url, "troop_heal", (int)MdNetParam.NY.No, false, false, false, false, false);
        // A timed heal sends the buffed total time in key2 and zero gems in key5.
        int total_time = GetRealTrainTime(troop_id, num);
        param.AddParam("key0", troop_id);
        param.AddParam("key1", num);
        param.AddParam("key2", total_time);
        param.AddParam("key3", (int)ACTION_NUM.AN_0);
        param.AddParam("key4", (int)IS_FREE.NO);
        param.AddParam("key5", (int)ACTION_NUM.AN_0);
        return param;
    }

    //向服务器请求立即治疗兵
    public static MdNetParam RequestInstantTroopHeal(int troop_id, int num)
    {
        MdNetParam param = new MdNetParam(Const.s_server_url, "troop_heal", (int)MdNetParam.NY.No, false, false, false, false, false);
        bool is_need_resoruce = GetNeedResoruce(troop_id, num);
        // An instant heal sends zero time and the gem price in key5. key4 is YES only when num
        // exceeds the affordable cap.
        int money = GetHealGems(troop_id, num);
        param.AddParam("key0", troop_id);
        param.AddParam("key1", num);
        param.AddParam("key2", (int)ACTION_NUM.AN_0);
        param.AddParam("key3", (int)ACTION_NUM.AN_0);
        param.AddParam("key4", is_need_resoruce ? (int)IS_FREE.NO : (int)IS_FREE.YES);
        param.AddParam("key5", money);
        return param;
    }

    //向服务器请求放弃伤兵
    public static MdNetParam RequestTroopAbandon(int troop_id, int num)
    {
        MdNetParam param = new MdNetParam(Const.s_server_url, "hospital_troop_abandon", (int)MdNetParam.NY.No, false, false, false, false, false);
        param.AddParam("key0", troop_id);
        param.AddParam("key1", num);
        return param;
    }
	
	//向服务器请求取消治疗
	public static MdNetParam RequestTroopHealCancel(long action_id)
	{
		MdNetParam param = new MdNetParam (Const.s_server_url, "hos_cancel_troop",(int)MdNetParam.NY.No,false,false,false,false,false);
		// Identifies the heal by its action id rather than by troop id.
		param.AddParam ("key0", action_id);
		return param;
	}

    //判断是否到队列显示最大
    public static bool IsHealMaxQueue()
    {
        // Any running heal counts as a full queue.
        return HasHealingTroop();
    }

    //判断是否可以训练
    public static bool IsHealAvailable()
    {
        return !IsHealMaxQueue();
    }

    //获取治疗的时间
    private static int GetBaseTrainTime(int troop_id, int num, int level = 0)
    {
        List<GameBaseData.Troop> all_troop_list = GameData.GetHealTroopList();
        if (all_troop_list.Count > troop_id)
        {
            GameBaseData.Troop tb_trainning = all_troop_list[troop_id];
            List<GameBaseData.Requirement> t_time_list = tb_trainning.r.r0;
            // level only guards the list length. The time is always read from the first entry and
            // then multiplied by num.
            if (t_time_list.Count > level)
            {
                return t_time_list[(int)ARRAY_INDEX.AI_0].a0 * num;
            }
        }
        // Missing config logs an error and yields a time of 0.
        Debug.LogError("train troop time is null");
        return 0;
    }

    //真正的治疗时间
    public static int GetRealTrainTime(int troop_id, int num, int function_type = -1)
    {
        // A function type of -1 means it is looked up from the wounded detail.
        if (function_type == -1)
        {
            TroopDetail troop_deatil = GetWoundedDetail(troop_id);
            function_type = troop_deatil.m_attribute.m_function_type;
        }
        BUFF_TYPE buff_type = BUFF_TYPE.INFANTRY_TRAIN_SPEED;
        BUFF_TYPE in_type = BUFF_TYPE.INFANTRY_HEAL_SPEED_ONLY;
        // Unknown function types keep the infantry buffs.
        switch ((BUILDING_FUNCTION_TYPE)function_type)
        {
            case BUILDING_FUNCTION_TYPE.CAMP_ARC:
                buff_type = BUFF_TYPE.REMOTE_TRAIN_SPEED;
                in_type = BUFF_TYPE.REMOTE_HEAL_SPEED_ONLY;
                break;
            case BUILDING_FUNCTION_TYPE.CAMP_CAV:
                buff_type = BUFF_TYPE.SOWAR_TRAIN_SPEED;
                in_type = BUFF_TYPE.SOWAR_HEAL_SPEED_ONLY;
                break;
            case BUILDING_FUNCTION_TYPE.CAMP_INF:
                buff_type = BUFF_TYPE.INFANTRY_TRAIN_SPEED;
                in_type = BUFF_TYPE.INFANTRY_HEAL_SPEED_ONLY;
                break;
            case BUILDING_FUNCTION_TYPE.CAMP_SIE:
                buff_type = BUFF_TYPE.SIEGE_TRAIN_SPEED;
                in_type = BUFF_TYPE.SIEGE_HEAL_SPEED_ONLY;
                break;
        }
        int cur_speed = BuffModel.GetTotalBuff((int)buff_type, true);
        cur_speed += BuffModel.GetTotalBuff((int)in_type, true);
        cur_speed += BuffModel.GetTotalBuff((int)BUFF_TYPE.HEAL_SPEED_0, true);
        cur_speed += BuffModel.GetTotalBuff((int)BUFF_TYPE.TROOP_HEAL_SPEED_0, true);
        cur_speed += BuffModel.GetTotalBuff((int)BUFF_TYPE.TROOP_HEAL_SPEED_1, true);
        // Speed buffs are summed in units of TEN_THOUSANDTH. For example, a base of 1000 with
        // buffs totalling half of TEN_THOUSANDTH gives ceil(1000/1.5) = 667.
        return Mathf.CeilToInt(GetBaseTrainTime(troop_id, num) / (1 + cur_speed / (float)NumeraryBase.TEN_THOUSANDTH));
    }
}

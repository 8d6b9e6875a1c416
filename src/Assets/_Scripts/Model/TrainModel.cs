/*
 * Builds troop data for training screens from the GameData troop records, BuffModel totals, user
 * troop counts and DocmData names. Some lookups find a troop by its a.a0 id, others use troop_id
 * directly as a list index. GetTroopDetail turns buffs and owned resources into the largest batch
 * the player can train and its time. Gem costs and the MdNetParam requests for train, dismiss and
 * cancel are built on top of that. Training in progress is read from ActionModel troop actions of
 * the normal event id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TrainModel
{
    /// <summary>
    /// Parses every troop record, including mercenaries, into a brief whose m_own is the user's
    /// total troop count.
    /// </summary>
    public static List<TroopBrief> GetTroopBriefList()
    {
        List<TroopBrief> ret = new List<TroopBrief>();
        List<GameBaseData.Troop> list = GameData.GetTroopList();
        for (int i = 0; i < list.Count; i++)
        {
            ret.Add(ParseTroopBrief(list[i]));
        }
        // Sorts ascending by display order (a16). List.Sort is not stable, so troops that share an
        // order may come out in any relative order.
        ret.Sort((x, y) => { return x.m_display_order.CompareTo(y.m_display_order); });
        return ret;
    }

    /// <summary>
    /// Filters the display-ordered full list, so the result keeps that order. It keeps only briefs
    /// whose m_is_mercenary is 0. Passing an ethnicity of -1 matches any ethnicity.
    /// </summary>
    public static List<TroopBrief> GetTroopBriefListByFunctionType(int function_type, int ethnicity = -1)
    {
        List<TroopBrief> ret = new List<TroopBrief>();
        List<TroopBrief> all_troop_list = GetTroopBriefList();
        for (int i = 0; i < all_troop_list.Count; i ++)
        {
            TroopBrief troop = all_troop_list[i];
            if(ethnicity == -1)
            {
                if (troop.m_function_type == function_type && troop.m_is_mercenary == 0)
                {
                    ret.Add(troop);
                }
            }
            else
            {
                if (troop.m_ethnicity == ethnicity && troop.m_function_type == function_type && troop.m_is_mercenary == 0)
                {
                    ret.Add(troop);
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Filters the display-ordered list by tier, keeping its order. An unknown tier gives an empty
    /// list.
    /// </summary>
    public static List<TroopBrief> GetTroopBriefListByTroopsTier(int troops_tier)
    {
        List<TroopBrief> ret = new List<TroopBrief>();
        List<TroopBrief> all_troop_list = GetTroopBriefList();
        for(int i = 0; i < all_troop_list.Count; ++i)
        {
            TroopBrief troop = all_troop_list[i];
            if (troop.m_tier == troops_tier)
            {
                ret.Add(troop);
            }
        }
        return ret;
    }

    /// <summary>
    /// Same as GetTroopBriefList, but m_own comes from the alive troop count and the briefs leave
    /// out the occupy and attack orders.
    /// </summary>
    public static List<TroopBrief> GetAliveTroopBriefList()
    {
        List<TroopBrief> ret = new List<TroopBrief>();
        List<GameBaseData.Troop> list = GameData.GetTroopList();
        for (int i = 0; i < list.Count; i ++)
        {
            ret.Add(ParseAliveTroopBrief(list[i]));
        }
        // Sorts descending by tier*100 - category*10 - ethnicity. For example, tier 3, category 1,
        // ethnicity 2 gives 288, and tier 2, category 0, ethnicity 0 gives 200. Higher tiers come
        // first; within a tier, lower category and then lower ethnicity come first. Tiers stay
        // grouped only while category*10 + ethnicity is below 100.
        ret.Sort((x, y) => { return (y.m_tier * 100 - y.m_category * 10 - y.m_ethnicity).CompareTo(x.m_tier * 100 - x.m_category * 10 - x.m_ethnicity);});
        return ret;
    }

    /// <summary>
    /// Searches by the a.a0 id and returns the first match. An unknown id yields a fresh, unfilled
    /// TroopBrief rather than null.
    /// </summary>
    public static TroopBrief GetTroopBrief(int id)
    {
        List<GameBaseData.Troop> list = GameData.GetTroopList();
        for(int i = 0; i < list.Count; i ++)
        {
            GameBaseData.Troop t = list[i];
            if(t.a.a0 == id)
            {
             return ParseTroopBrief(list[i]);
            }
        }
        return new TroopBrief();
    }

    /// <summary>
    /// Gives the troop's position in its own camp's non-mercenary list, in display order. The camp
    /// comes from GetTroopDetail, which indexes by troop_id. Returns -1 when the troop is not in
    /// that list, for example a mercenary.
    /// </summary>
    public static int GetIndexInTroopBriefListByID(int troop_id)
    {
        TroopDetail detail = GetTroopDetail(troop_id);
        List<TroopBrief> troop_brief_list = GetTroopBriefListByFunctionType(detail.m_attribute.m_function_type, -1);
        for (int i = 0; i < troop_brief_list.Count; i ++)
        {
            if (troop_brief_list[i].m_id == troop_id)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Uses troop_id as a list index. An id at or past the end returns an unfilled TroopDetail.
    /// Only the upper bound is checked, so troop_id must not be negative. The requirement list is
    /// then trimmed according to the parsed status.
    /// </summary>
    public static TroopDetail GetTroopDetail(int troop_id)
    {
        TroopDetail ret = new TroopDetail();
        List<GameBaseData.Troop> list = GameData.GetTroopList();
        if(list.Count > troop_id)
        {
            ret = ParseTroopDetail(list[troop_id]);
            if (ret.m_requirement_status == DataUtil.REQ_TRAINED)
            {
                // Already trained: resource, item and population requirements are dropped, and the
                // other kinds are kept for display.
                for (int i = ret.m_requirement.Count - 1; i >= 0; i --)
                {
                    Requirement req = ret.m_requirement[i];
                    switch (req.m_type)
                    {
                        case DataUtil.REQ_RESOURCE:
                        case DataUtil.REQ_ITEM:
                        case DataUtil.REQ_POPULATION:
                            ret.m_requirement.RemoveAt(i);
                            break;
                    }
                }
            }
            else if (ret.m_requirement_status == DataUtil.REQ_CAN_TRAIN)
            {
                // Can train: the batch starts capped by the camp's buff-derived population. Each
                // affordable resource or item can only lower that cap.
                int max_num = GetTrainPopulation(ret.m_attribute.m_function_type);
                ret.m_max_population_num = max_num;
                // Chooses the cost-reduction buff for the troop's category. An unlisted category
                // keeps the category A buff.
                int buff_id = (int)BUFF_TYPE.CATEGORY_A_TROOPS_COST_RESOURCE;
                switch (ret.m_attribute.m_category)
                {
                    case TroopsData.InfantryCategory:
                        buff_id = (int)BUFF_TYPE.CATEGORY_A_TROOPS_COST_RESOURCE;
                        break;
                    case TroopsData.SowarCategory:
                        buff_id = (int)BUFF_TYPE.CATEGORY_B_TROOPS_COST_RESOURCE;
                        break;
                    case TroopsData.ArcherCategory:
                        buff_id = (int)BUFF_TYPE.CATEGORY_C_TROOPS_COST_RESOURCE;
                        break;
                    case TroopsData.SiegeCategory:
                        buff_id = (int)BUFF_TYPE.CATEGORY_D_TROOPS_COST_RESOURCE;
                        break;
                }
                int the_limit_res_index = -1;
                // Walks backwards so that RemoveAt never shifts an entry that has not been visited
                // yet.
                for (int i = ret.m_requirement.Count - 1; i >= 0 ; i --)
                {
                    Requirement req = ret.m_requirement[i];
                    switch (req.m_type)
                    {
                        case DataUtil.REQ_RESOURCE:
                        case DataUtil.REQ_ITEM:
                            if (req.m_require > 0)
                            {
                                // Buff totals are scaled by 10000. A buff of 2000 gives percent
                                // 1.2, so a requirement of 120 costs 100 per troop. Owning 550
                                // then affords 5 troops. If 5 is below the current cap, it becomes
                                // the cap and this entry becomes the limiting one.
                                float percent = 1 + BuffModel.GetTotalBuff(buff_id, true)/10000f;
                                float res_per_troop = req.m_require / percent;
                                int current_num = Mathf.FloorToInt(req.m_own / res_per_troop);
                                if (current_num < max_num)
                                {
                                    max_num = current_num;
                                    the_limit_res_index = i;
                                }
                            }
                            else
                            {
                                ret.m_requirement.RemoveAt(i);
                                // An index already recorded is always above i, so removing entry i
                                // shifts it down by one, and the decrement keeps it on the same
                                // entry. While none is recorded, the index only moves further
                                // below zero and still means "none".
                                the_limit_res_index--;
                            }
                            break;
                        default:
                            ret.m_requirement.RemoveAt(i);
                            the_limit_res_index--;
                            break;
                    }
                }
                // Flags the requirement that decided the maximum batch, if a resource or item
                // lowered it below the population cap.
                if(the_limit_res_index >= 0)
                {
                    Requirement req = ret.m_requirement[the_limit_res_index];
                    req.m_is_the_limit = true;
                    ret.m_requirement[the_limit_res_index] = req;
                }
                ret.m_max_train_num = max_num;
                // The function type is passed in so that GetRealTrainTime does not call
                // GetTroopDetail again, which would come straight back to this branch.
                ret.m_max_train_time = GetRealTrainTime(troop_id, max_num, ret.m_attribute.m_function_type);
            }
            else
            {
                // Any other status gets only the population cap; m_max_train_num and
                // m_max_train_time are not set here. Zero-amount resources and items and all other
                // requirement kinds are removed.
                ret.m_max_population_num = GetTrainPopulation(ret.m_attribute.m_function_type);

                for (int i = ret.m_requirement.Count - 1; i >= 0 ; i --)
                {
                    Requirement req = ret.m_requirement[i];
                    switch (ret.m_requirement[i].m_type)
                    {
                        case DataUtil.REQ_RESOURCE:
                        case DataUtil.REQ_ITEM:
                            if (req.m_require == 0)
                            {
                                ret.m_requirement.RemoveAt(i);
                            }
                            else if (req.m_require > req.m_own)
                            {
                                req.m_meeted = false;
                            }
                            break;
                        default:
                            ret.m_requirement.RemoveAt(i);
                            break;
                    }
                }
            }
            // Puts population requirements first, then items, then the rest; see
            // GetRequirementPriority.
            ret.m_requirement.Sort(TroopRequirementCompare);
        }
        return ret;
    }

    /// <summary>
    /// Fills only category and tier. The loop does not stop at a match, so the last record with the
    /// id wins. An unknown id leaves both at their defaults.
    /// </summary>
    public static TroopBrief GetTroopBriefSimpleById(int troop_id)
    {
        List<GameBaseData.Troop> list = GameData.GetTroopList();
        TroopBrief troop = new TroopBrief();
        for (int i = 0; i < list.Count; i ++)
        {
            GameBaseData.Troop item = list[i];
            if(item.a.a0 == troop_id)
            {
                troop.m_category = list[i].a.a5;
                troop.m_tier = list[i].a.a6;
            }
        }
        return troop;
    }

    public static int TroopRequirementCompare(Requirement x, Requirement y) {
        return GetRequirementPriority(x).CompareTo(GetRequirementPriority(y));
    }

    /// <summary>
    /// Result is m_id - 10000 for population, m_id - 100 for items and m_id otherwise. For example,
    /// population id 5 gives -9995, item id 3 gives -97 and resource id 2 gives 2, so an ascending
    /// sort groups population, then items, then resources. The grouping holds while ids stay below
    /// the 100 and 10000 offsets.
    /// </summary>
    private static int GetRequirementPriority(Requirement x){
        int v = -x.m_id;
        if (x.m_type == DataUtil.REQ_POPULATION) {
            v += 10000;
        }else if (x.m_type == DataUtil.REQ_ITEM) {
            v += 100;
        }

        return -v;
    }

    /// <summary>
    /// Finds the running troop action whose troop belongs to the given camp. The loop does not
    /// break, so the last match wins. m_id stays -1 when the camp is idle. Each action's m_param
    /// must be an ActionParamTroop or the cast throws.
    /// </summary>
    public static TroopTrain GetTrainingByFunctionType(int function_type)
    {
        TroopTrain ret = new TroopTrain();
        ret.m_id = -1;
        List<ActionDetail> action_detail_list = null;
        action_detail_list = ActionModel.GetActionDetailList(ActionModel.EVENT_TYPE_TROOP, ActionModel.EVENT_ID_NORMAL);
        for (int i = 0; i < action_detail_list.Count; i++)
        {
            ActionDetail detail = action_detail_list[i];
            ActionParamTroop p = (ActionParamTroop)detail.m_param;
            int cur_function_type = GetTroopFunctionType(p.m_id);
            if (cur_function_type == function_type)
            {
                ret.m_id = p.m_id;
                ret.m_num = p.m_num;
                ret.m_action_id = action_detail_list[i].m_action_id;
                ret.action_btn_type = ActionModel.GetActionButtonType(detail);
                ret.m_icon_name = DataUtil.GetIconName(ICON_TYPE.TROOP, ret.m_id);
                DocmBaseData.Troop data = default(DocmBaseData.Troop);
                // A troop missing from the name table is shown by its id.
                if (!DocmData.TryGetTroopById(ret.m_id, ref data)) {
                    data.name =""+ ret.m_id;
                }
                ret.m_name = data.name;
                // Non-release builds prefix the id to the name, for example "12-Name".
                if (!Const.IS_RELEASE) ret.m_name = ret.m_id + "-" + ret.m_name;
            }
        }
        return ret;
    }

    /// <summary>
    /// Reports only the first troop action in the list, whatever its camp; m_id is -1 when there is
    /// none.
    /// </summary>
    public static TroopTrain GetCurTrainingTroop()
    {
        TroopTrain ret = new TroopTrain();
        ret.m_id = -1;
        List<ActionDetail> action_detail_list = null;
        action_detail_list = ActionModel.GetActionDetailList(ActionModel.EVENT_TYPE_TROOP, ActionModel.EVENT_ID_NORMAL);
        if (action_detail_list.Count > 0)
        {
            ActionDetail detail = action_detail_list[0];
            ActionParamTroop p = (ActionParamTroop)detail.m_param;
            ret.m_id = p.m_id;
            ret.m_num = p.m_num;
            ret.m_action_id = action_detail_list[0].m_action_id;
            ret.action_btn_type = ActionModel.GetActionButtonType(detail);
            ret.m_icon_name = DataUtil.GetIconName(ICON_TYPE.TROOP, ret.m_id);
            DocmBaseData.Troop data = default(DocmBaseData.Troop);
            if (!DocmData.TryGetTroopById(ret.m_id, ref data)) {
                data.name = "" + ret.m_id;
            }
            ret.m_name = data.name;
            if (!Const.IS_RELEASE) ret.m_name = ret.m_id + "-" + ret.m_name;
        }
        return ret;
    }

    /// <summary>
    /// Indexes by troop_id and returns a22, or -1 when the id is past the end of the list.
    /// </summary>
    public static int GetTroopFunctionType(int troop_id)
    {
        List<GameBaseData.Troop> list = GameData.GetTroopList();
        int ret = -1;
        if (list.Count > troop_id)
        {
            GameBaseData.Troop data = list[troop_id];
            ret = data.a.a22;
        }
        return ret;
    }

    public static bool HasTrainingTroop(int function_type)
    {
        return GetTrainingByFunctionType(function_type).m_id != -1;
    }

    public static bool HasTrainingTroop()
    {
        return ActionModel.GetActionDetailList(ActionModel.EVENT_TYPE_TROOP, ActionModel.EVENT_ID_NORMAL).Count > 0;
    }

    public static bool IsTrainAvailable(int troop_id)
    {
        return !IsTrainMaxQueue(troop_id);
    }

    /// <summary>
    /// A camp trains one batch at a time, so the queue counts as full whenever any troop action of
    /// this troop's function type is running. The whole detail is built only to read that type.
    /// </summary>
    public static bool IsTrainMaxQueue(int troop_id)
    {
        TroopDetail detail = GetTroopDetail(troop_id);
        return HasTrainingTroop(detail.m_attribute.m_function_type);
    }

    public static int GetTroopTypeNum()
    {
        return GameData.GetTroopList().Count;
    }

    /// <summary>
    /// Counts the distinct a6 tiers across all records. An empty list gives 0.
    /// </summary>
    public static int GetTroopTierNum()
    {
        List<GameBaseData.Troop> records = GameData.GetTroopList();
        HashSet<int> set = new HashSet<int>();
        for (int i = 0; i < records.Count; i++)
        {
            GameBaseData.Troop record = records[i];
            int tier = record.a.a6;
            if (!set.Contains(tier))
            {
                set.Add(tier);
            }
        }
        return set.Count;
    }

    /// <summary>
    /// Starts at 0, so an empty list, or one with only non-positive tiers, returns 0.
    /// </summary>
    public static int GetTroopMaxTier()
    {
        List<GameBaseData.Troop> records = GameData.GetTroopList();
        int max = 0;
        for (int i = 0; i < records.Count; i++)
        {
            GameBaseData.Troop record = records[i];
            int tier = record.a.a6;
            if(tier > max)
            {
                max = tier;
            }
        }
        return max;
    }

    /// <summary>
    /// If num fits within what the player can afford, gems pay only for the buffed training time.
    /// Otherwise they also buy the full resources for num troops, not just the shortfall. Note that
    /// GetTroopDetail runs three times here, once directly and once inside each helper.
    /// </summary>
    public static int GetTrainGems(int troop_id, int num)
    {
        TroopDetail detail = GetTroopDetail(troop_id);
        bool need_resource = GetNeedResoruce(troop_id, num);
        int real_train_time = GetRealTrainTime(troop_id, num);
        int need_gem = 0;
        if (need_resource)
        {
            need_gem = DataUtil.TimeToGem(real_train_time);
        }
        else
        {
            // Scales each kept requirement by num. For example, 10 troops at 50 each send 500 to
            // ResourceToGem. Only m_type and m_require are copied.
            List<Requirement> req_list = new List<Requirement>();
            foreach (Requirement detail_res in detail.m_requirement)
            {
                Requirement req = new Requirement();
                req.m_type = detail_res.m_type;
                req.m_require = detail_res.m_require * num;
                req_list.Add(req);
            }
            need_gem = DataUtil.ResourceToGem(req_list) + DataUtil.TimeToGem(real_train_time);
        }
        return need_gem;
    }

    /// <summary>
    /// True when num does not exceed the affordable batch from GetTroopDetail. That batch is set
    /// only for the can-train status.
    /// </summary>
    public static bool GetNeedResoruce(int troop_id, int num)
    {
        TroopDetail detail = GetTroopDetail(troop_id);
        bool need_resource = true;
        if (num > detail.m_max_train_num)
        {
            need_resource = false;
        }
        return need_resource;
    }

    /// <summary>
    /// Clears m_meeted and m_is_the_limit when the owned amount cannot cover num troops at the
    /// reduced cost. For example, require 100, num 3 and m_reduce_resource 0.5 give 300 / 1.5 =
    /// 200, so owning 150 fails. The method never sets either flag to true.
    /// </summary>
    public static Requirement UpdateRequirementMeet(Requirement req, int num)
    {
        if (req.m_require * num / (req.m_reduce_resource + 1f) > req.m_own)
        {
            req.m_is_the_limit = false;
            req.m_meeted = false;
        }
        return req;
    }

    /// <summary>
    /// Instant training sends 0 as the time. Experience comes from the unbuffed base time, so speed
    /// buffs do not change it. key4 is 1 only when owned resources cover num, and key5 carries the
    /// gem cost from GetTrainGems.
    /// </summary>
    public static MdNetParam RequestInstantTrainTroop(int troop_id, int num)
    {
        MdNetParam param = new MdNetParam(Const.s_server_url, "troop_train");
        int base_train_time = GetBaseTrainTime(troop_id, num);
        int exp = DataUtil.TrainTimeToExp(base_train_time);
        int gem = GetTrainGems(troop_id, num);
        bool need_resource = GetNeedResoruce(troop_id, num);
        param.AddParam("key0", troop_id);
        param.AddParam("key1", num);
        param.AddParam("key2", 0);
        param.AddParam("key3", exp);
        param.AddParam("key4", need_resource ? 1 : 0);
        param.AddParam("key5", gem);
        return param;
    }

    /// <summary>
    /// Timed training sends the buffed duration and always marks resources as used with no gems.
    /// Experience still comes from the unbuffed base time.
    /// </summary>
    public static MdNetParam RequestTrainTroop(int troop_id, int num)
    {
        MdNetParam param = new MdNetParam(Const.s_server_url, "troop_train");
        int base_train_time = GetBaseTrainTime(troop_id, num);
        int real_train_time = GetRealTrainTime(troop_id, num);
        int exp = DataUtil.TrainTimeToExp(base_train_time);
        param.AddParam("key0", troop_id);
        param.AddParam("key1", num);
        param.AddParam("key2", real_train_time);
        param.AddParam("key3", exp);
        param.AddParam("key4", 1);
        param.AddParam("key5", 0);
        return param;
    }

    public static MdNetParam RequestDismissTroop(int troop_id, int num)
    {
        MdNetParam param = new MdNetParam(Const.s_server_url, "troop_dismiss");
        param.AddParam("key0", troop_id);
        param.AddParam("key1", num);
        return param;
    }

    public static MdNetParam RequestTroopTrainCancel(long action_id)
    {
        MdNetParam param = new MdNetParam(Const.s_server_url, "troop_cancel");
        param.AddParam("key0", action_id);
        return param;
    }

    /// <summary>
    /// Maps the a-fields of the record into a brief. m_can_train comes from checking the record's
    /// requirement block at level 0, and a troop with no name entry falls back to its id as the
    /// name.
    /// </summary>
    private static TroopBrief ParseTroopBrief(GameBaseData.Troop data)
    {
        TroopBrief list = new TroopBrief();
        GameBaseData.Troop.Attribute attribute = data.a;
        list.m_id = attribute.a0;
        list.m_icon_name = DataUtil.GetIconName(ICON_TYPE.TROOP, list.m_id);
		list.m_load = attribute.a4;
        list.m_category = attribute.a5;
        list.m_category_icon_name = DataUtil.GetIconName(ICON_TYPE.TROOP_CATEGORY, list.m_category);
        list.m_tier = attribute.a6;
        list.m_display_order = attribute.a16;
        list.m_own = UserData.GetTroopNum(list.m_id);

        list.m_can_train = DataUtil.IsRequireMeeted(data.r,0);
        DocmBaseData.Troop record = default(DocmBaseData.Troop);
        if (!DocmData.TryGetTroopById(list.m_id, ref record)) {
            record.name = "" + list.m_id;
        }

        list.m_name = record.name;
        list.m_desc = record.desc;
        list.m_function_type = attribute.a22;
        list.m_ethnicity = attribute.a23;
        list.m_occupy_order = attribute.a24;
        list.m_attack_order = attribute.a25;
        return list;
    }

    /// <summary>
    /// Mirrors ParseTroopBrief, but m_own is the alive count and the occupy and attack orders are
    /// not filled.
    /// </summary>
    private static TroopBrief ParseAliveTroopBrief(GameBaseData.Troop data)
    {
        TroopBrief list = new TroopBrief();
        GameBaseData.Troop.Attribute attribute = data.a;
        list.m_id = attribute.a0;
        list.m_icon_name = DataUtil.GetIconName(ICON_TYPE.TROOP, list.m_id);
        list.m_load = attribute.a4;
        list.m_category = attribute.a5;
        list.m_category_icon_name = DataUtil.GetIconName(ICON_TYPE.TROOP_CATEGORY, list.m_category);
        list.m_tier = attribute.a6;
        list.m_display_order = attribute.a16;
        list.m_own = UserData.GetAliveTroopNum(list.m_id);

        list.m_can_train = DataUtil.IsRequireMeeted(data.r,0);
        DocmBaseData.Troop record = default(DocmBaseData.Troop);
        if (!DocmData.TryGetTroopById(list.m_id, ref record)) {
            record.name = "" + list.m_id;
        }

        list.m_name = record.name;
        list.m_desc = record.desc;
        list.m_function_type = attribute.a22;
        list.m_ethnicity = attribute.a23;
        return list;
    }

    /// <summary>
    /// Builds the display detail: the weak and strong lists, the category name, star stats, and the
    /// requirements checked against the category's cost buff.
    /// </summary>
    public static TroopDetail ParseTroopDetail(GameBaseData.Troop data)
    {
        TroopDetail detail = new TroopDetail();
        detail.m_attribute = new TroopAttribute();
        detail.m_requirement = new List<Requirement>();
        GameBaseData.Troop.Attribute attribute = data.a;
        detail.m_id = attribute.a0;
        detail.m_icon_name = DataUtil.GetIconName(ICON_TYPE.TROOP, detail.m_id);
        detail.m_attribute.m_load = attribute.a4;
        detail.m_attribute.m_category = attribute.a5;
        detail.m_attribute.m_tier = attribute.a6;
        detail.m_attribute.m_can_train = (attribute.a7 == 1);
        detail.m_attribute.m_upkeep = attribute.a8;
        detail.m_attribute.m_force = attribute.a9;

        List<int> item = attribute.a10;
        // Label 25 is kept when the list is empty. Otherwise the first type's name replaces it,
        // and each further name is appended through escaped label 28.
        detail.m_attribute.m_weak_vs = DocmData.GetLabel(25);
        // This one struct is reused for every troop-type lookup, including the strong list and the
        // category. Each failed lookup overwrites the name, so a stale name is never read.
        DocmBaseData.TroopType weak_troop = default(DocmBaseData.TroopType);
        if (item.Count > 0)
        {
            if (!DocmData.TryGetTroopTypeById(item[0], ref weak_troop)) {
                weak_troop.name = ""+item[0];
            }
            detail.m_attribute.m_weak_vs = weak_troop.name;
            for (int i = 1; i < item.Count; i ++)
            {
                if (!DocmData.TryGetTroopTypeById(item[i], ref weak_troop)) {
                    weak_troop.name = ""+item[i];
                }
                detail.m_attribute.m_weak_vs += DocmData.GetEscLabel(28, weak_troop.name);
            }
        }

        item = attribute.a11;
        detail.m_attribute.m_strong_vs = DocmData.GetLabel(25);
        if (item.Count > 0)
        {
            if (!DocmData.TryGetTroopTypeById(item[0], ref weak_troop)) {
                weak_troop.name = "" + item[0];
            }
            detail.m_attribute.m_strong_vs = weak_troop.name;
            for (int i = 1; i < item.Count; i++)
            {
                if (!DocmData.TryGetTroopTypeById(item[i], ref weak_troop)) {
                    weak_troop.name = "" + item[i];
                }
                detail.m_attribute.m_strong_vs += DocmData.GetEscLabel(28, weak_troop.name);
            }
        }

        // category
        if (!DocmData.TryGetTroopTypeById(detail.m_attribute.m_category, ref weak_troop)) {
            weak_troop.name = "" + detail.m_attribute.m_category;
        }
        // The category id is also looked up in the troop-type table to get its display name.
        detail.m_attribute.m_category_desc = weak_troop.name;
        detail.m_attribute.m_display_order = attribute.a16;
        detail.m_attribute.m_star_attack = attribute.a18;
        detail.m_attribute.m_star_denfense = attribute.a19;
        detail.m_attribute.m_star_health = attribute.a20;
        detail.m_attribute.m_star_speed = attribute.a21;
        detail.m_attribute.m_function_type = attribute.a22;
        detail.m_attribute.m_is_strategy = false;

        // Any other category keeps percent at 0. The buff is divided by 10000 before parsing, so
        // 2000 becomes 0.2.
        float percent = 0;
        switch (detail.m_attribute.m_category)
        {
            case TroopsData.InfantryCategory:
                percent = BuffModel.GetTotalBuff((int)BUFF_TYPE.CATEGORY_A_TROOPS_COST_RESOURCE);
                break;
            case TroopsData.SowarCategory:
                percent = BuffModel.GetTotalBuff((int)BUFF_TYPE.CATEGORY_B_TROOPS_COST_RESOURCE);
                break;
            case TroopsData.ArcherCategory:
                percent = BuffModel.GetTotalBuff((int)BUFF_TYPE.CATEGORY_C_TROOPS_COST_RESOURCE);
                break;
            case TroopsData.SiegeCategory:
                percent = BuffModel.GetTotalBuff((int)BUFF_TYPE.CATEGORY_D_TROOPS_COST_RESOURCE);
                break;
        }
        CheckRequirement check_req = DataUtil.ParseRequireList(data.r, 0, percent / 10000);
        detail.m_requirement = check_req.m_require_list;
        detail.m_requirement_status = check_req.m_check_result;
        detail.m_time_cost = check_req.m_time;

        detail.m_own = UserData.GetTroopNum(detail.m_id);
        DocmBaseData.Troop record = default(DocmBaseData.Troop);
        if (!DocmData.TryGetTroopById(detail.m_id, ref record)) {
            record.name = ""+detail.m_id;
        }
        detail.m_name = record.name;
        detail.m_desc = record.desc;
        return detail;
    }

    /// <summary>
    /// Cost per troop is a0 of the first r0 requirement. For example, 30 per troop with num 10
    /// gives 300. A missing record or an empty r0 logs an error and returns 0.
    /// </summary>
    public static int GetBaseTrainTime(int troop_id, int num)
    {
        List<GameBaseData.Troop> list = GameData.GetTroopList();
        if(list.Count > troop_id)
        {
            GameBaseData.Troop data = list[troop_id];
            List<GameBaseData.Requirement> param_list = data.r.r0;
            if (param_list.Count > 0)
            {
                return param_list[0].a0 * num;
            }
        }
        Debug.LogError("train troop time is null");
        return 0;
    }

    /// <summary>
    /// A function_type of -1 makes this method look up the troop's camp through GetTroopDetail. An
    /// unlisted camp falls back to the infantry buffs.
    /// </summary>
    public static int GetRealTrainTime(int troop_id, int num,int function_type = -1)
    {
        if(function_type == -1)
        {
            TroopDetail detail = GetTroopDetail(troop_id);
            function_type = detail.m_attribute.m_function_type;
        }
        BUFF_TYPE buff_type1 = BUFF_TYPE.INFANTRY_TRAIN_SPEED;//步兵训练速度
        BUFF_TYPE buff_type2 = BUFF_TYPE.INFANTRY_TRAIN_SPEED_ONLY;//步兵训练速度
        switch ((BUILDING_FUNCTION_TYPE)function_type)
        {
            case BUILDING_FUNCTION_TYPE.CAMP_ARC: // 弓兵营
                buff_type1 = BUFF_TYPE.REMOTE_TRAIN_SPEED; //远程训练速度
                buff_type2 = BUFF_TYPE.REMOTE_TRAIN_SPEED_ONLY; //远程训练速度only
                break;
            case BUILDING_FUNCTION_TYPE.CAMP_CAV: // 骑兵营
                buff_type1 = BUFF_TYPE.SOWAR_TRAIN_SPEED; //骑兵训练速度
                buff_type2 = BUFF_TYPE.SOWAR_TRAIN_SPEED_ONLY; //骑兵训练速度
                break;
            case BUILDING_FUNCTION_TYPE.CAMP_INF: // 步兵营
                buff_type1 = BUFF_TYPE.INFANTRY_TRAIN_SPEED; //步兵训练速度
                buff_type2 = BUFF_TYPE.INFANTRY_TRAIN_SPEED_ONLY; //步兵训练速度
                break;
            case BUILDING_FUNCTION_TYPE.CAMP_SIE: // 机械营
                buff_type1 = BUFF_TYPE.SIEGE_TRAIN_SPEED; //攻城器械训练速度
                buff_type2 = BUFF_TYPE.SIEGE_TRAIN_SPEED_ONLY; //攻城器械训练速度
                break;
        }
        // Four speed buffs are summed, each scaled by 10000. For example, a base of 300 with a
        // total of 5000 gives ceil(300 / 1.5) = 200, and with 2500 gives 240. Rounding up never
        // lets the time fall below the exact quotient.
        int train_speed = BuffModel.GetTotalBuff((int)buff_type1);
        train_speed += BuffModel.GetTotalBuff((int)buff_type2);
        train_speed += BuffModel.GetTotalBuff((int)BUFF_TYPE.IMPERIAL_GUARD_TROOPT_TRAIN);
        train_speed += BuffModel.GetTotalBuff((int)BUFF_TYPE.TROOPS_COST_REDUCE_TROOPS);
        return Mathf.CeilToInt(GetBaseTrainTime(troop_id, num) / (1 + train_speed / 10000f));
    }

    /// <summary>
    /// The batch cap comes entirely from buffs: the camp's population buff plus KING_GUARD_FORCE.
    /// With neither present it is 0, and GetTroopDetail then allows no troops.
    /// </summary>
    public static int GetTrainPopulation(int function_type)
    {
        BUFF_TYPE buff_type = BUFF_TYPE.INFANTRY_TRAIN_SPEED;
        switch ((BUILDING_FUNCTION_TYPE)function_type)
        {
            case BUILDING_FUNCTION_TYPE.CAMP_ARC: // 弓兵营
                buff_type = BUFF_TYPE.REMOTE_POPULATION; // 远程人口
                break;
            case BUILDING_FUNCTION_TYPE.CAMP_CAV: // 骑兵营
                buff_type = BUFF_TYPE.SOWAR_POPULATION; // 骑兵人口
                break;
            case BUILDING_FUNCTION_TYPE.CAMP_INF: // 步兵营
                buff_type = BUFF_TYPE.INFANTRY_POPULATION; //步兵人口
                break;
            case BUILDING_FUNCTION_TYPE.CAMP_SIE: // 机械营
                buff_type = BUFF_TYPE.SIEGE_POPULATION; //攻城器械人口
                break;
        }
        int train_population = BuffModel.GetTotalBuff((int)buff_type);
        train_population += BuffModel.GetTotalBuff((int)BUFF_TYPE.KING_GUARD_FORCE);
        return train_population;
    }

    /// <summary>
    /// Indexes by troop_id. An id past the end logs an error and returns category 0.
    /// </summary>
    public static int GetTroopCategory(int troop_id)
    {
        List<GameBaseData.Troop> list = GameData.GetTroopList();
        if(list.Count > troop_id)
        {
            GameBaseData.Troop data = list[troop_id];
            return data.a.a5;
        }
        Debug.LogError("get troop type wrong");
        return 0;
    }

    public static int GetTroopLoad(int troop_id)
    {
        List<GameBaseData.Troop> list = GameData.GetTroopList();
        if (list.Count > troop_id)
        {
            GameBaseData.Troop data = list[troop_id];
            return data.a.a4;
        }
        return 0;
    }

    public static int GetTroopSpeed(int troop_id)
    {
        List<GameBaseData.Troop> list = GameData.GetTroopList();
        if (list.Count > troop_id)
        {
            GameBaseData.Troop data = list[troop_id];
            return data.a.a3;
        }
        return 0;
    }

    private static int GetTroopForce(int troop_id)
    {
        List<GameBaseData.Troop> list = GameData.GetTroopList();
        if (list.Count > troop_id)
        {
            GameBaseData.Troop data = list[troop_id];
            return data.a.a9;
        }
        return 0;
    }

    /// <summary>
    /// Adds up the current totals of every buff id listed in the troop's ab.speed, passing has_hero
    /// through. An out-of-range id gives 0.
    /// </summary>
    public static int GetTroopSpeedBuff(int troop_id, bool has_hero = true)
    {
        int ret = 0;
        List<GameBaseData.Troop> list = GameData.GetTroopList();
        if (list.Count > troop_id)
        {
            GameBaseData.Troop data = list[troop_id];
            List<int> buffs = data.ab.speed;
            for (int i = 0; i < buffs.Count; ++i)
                ret += BuffModel.GetTotalBuff(buffs[i], has_hero);
        }
        return ret;
    }
}

/*
 * Gathers the data behind the territory screen: owned troops and fortifications, resource totals
 * and bonus breakdowns, defending troops and occupied wild tiles. Every method is static and keeps
 * no state. Each one reads fresh data from other models and reshapes it, so the methods can be
 * called in any order. The least obvious path is GetDefendTroopList. It spends a defend capacity
 * across troop tiers from highest to lowest, and splits the tier that overflows the capacity
 * evenly among its owned troop types.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CastleModel
{
    #region 军队列表
    public static List<TroopBrief> GetToopList()
    {
        List<TroopBrief> brief_list = new List<TroopBrief>();

        brief_list = TrainModel.GetAliveTroopBriefList();
        // Walks backwards so RemoveAt does not shift entries not yet visited; entries with m_own 0
        // are troop types the player has none of.
        for (int i = brief_list.Count - 1; i >= 0; i--)
        {
            if (brief_list[i].m_own == 0)
                brief_list.RemoveAt(i);
        }

        return brief_list;
    }
    #endregion 军队列表

    #region 防御工事列表
    public static List<CityWallBrief> GetFortList()
    {
        List<CityWallBrief> brief_list = new List<CityWallBrief>();

        brief_list = CityWallModel.GetCityWallBriefList(-1);
        // Sorts descending by tier*1000 minus display order: tier 3 order 5 gives 2995 and tier 2
        // order 1 gives 1999. Higher tiers therefore come first and, within a tier, lower display
        // orders come first, as long as display orders stay below 1000.
        brief_list.Sort(delegate(CityWallBrief x, CityWallBrief y)
        {
            return ((y.m_tier * 1000 - y.m_display_order).CompareTo((x.m_tier * 1000 - x.m_display_order)));
        });

        for (int i = brief_list.Count - 1; i >= 0; i--)
        {
            if (brief_list[i].m_own == 0)
                brief_list.RemoveAt(i);
        }

        return brief_list;
    }
    #endregion 防御工事列表

    #region 资源简要信息
    public static ResourceListBrief GetResourceBrief()
    {
        ResourceListBrief brief;
        brief = new ResourceListBrief();

        brief = ResourceModel.GetResourceListBrief();

        return brief;
    }
    #endregion 资源简要信息

    #region 资源详细加成信息
    /// <summary>
    /// Fills the detail from the production JSON entry keyed by the resource id as a string; when
    /// that JSON is invalid or lacks the key, the freshly constructed detail comes back unfilled.
    /// </summary>
    public static ResourceBonusDetail GetResourceBonusDetailById(int resource_id, int base_id = -1)
    {
        ResourceBonusDetail detail;
        detail = new ResourceBonusDetail();

        JSONObject json = UserData.GetProductionJson();
        if ((JSONObject.IsValid(json)) && (json.HasField(resource_id.ToString())))
        {
            //count: [0] 基础生产速度 [1]最终生产速度 [2] 所在领地总产量 [3] 附属领地总产量 [4]基础加成 [5] 基础加成倍率 [6] 将领加成倍率 [7] 领地中心建筑加成 [8] 道具加成盒仓库溢出
            // [9] 英雄加成 [10] VIP加成 [11]子领土领主加成 [12] 联盟科技加成
            JSONObject resource_json = json[resource_id.ToString()];

            detail.m_resource_base.m_id = resource_id;
            detail.m_resource_base.m_icon_name = DataUtil.GetIconName(ICON_TYPE.RESOURCE, resource_id);
            DocmBaseData.Resource resource_data = default(DocmBaseData.Resource);
            // Falls back to the numeric id as the display name when no resource record exists.
            if (DocmData.TryGetResourceById(resource_id, ref resource_data))
            {
                detail.m_resource_base.m_name = resource_data.name;
            }
            else
            {
                detail.m_resource_base.m_name = resource_id.ToString();
            }

            detail.m_base_production = (int)(resource_json[0].l);
            detail.m_final_production = (int)(resource_json[1].l);
            detail.m_total_bonus_amount = resource_json[4].l;
            // Bonus ratios arrive as integers scaled by 10000, so 2500 becomes 0.25; index 4 is
            // kept as a raw amount instead.
            detail.m_total_bonus = (float)(resource_json[5].l / 10000f);
            detail.m_knight_bonus = (float)(resource_json[6].l / 10000f);
            detail.m_research_bonus = (float)(resource_json[7].l / 10000f);
            detail.m_item_bonus = (float)(resource_json[8].l / 10000f);
            ResourceTypeDetail resource_type_detail = ResourceModel.GetResourceTypeDetail(resource_id);
            detail.m_item_bonus_end_time = resource_type_detail.m_brief.m_bonus_end_time;

            detail.m_hero_bonus = (float)(resource_json[9].l / 10000f);
            detail.m_vip_bonus = (float)(resource_json[10].l / 10000f);
            detail.m_lord_bonus = (float)(resource_json[11].l / 10000f);
            detail.m_other_bonus = (float)(resource_json[12].l / 10000f);
        }

        return detail;
    }

    #region 获取道具剩余时间
    /// <summary>
    /// Returns the m_effect_time of the first detail from ActionModel.GetActionDetailList(11, 0)
    /// whose item param id equals function_type, or 0 when none matches. Every listed detail's
    /// m_param must be an ActionParamItem, because the cast throws otherwise.
    /// </summary>
    private static long GetItemFunctionLeftTime(int function_type)
    {
        //通过function_type, 获取action detail list
        List<ActionDetail> detail_list = ActionModel.GetActionDetailList(11, 0);

        for (int i = 0; i < detail_list.Count; i++)
        {
            //判断action detail 的param id是否等于要求的function_type， 如果相等得到action detail的剩余时间
            ActionParamItem item_param = (ActionParamItem)detail_list[i].m_param;

            if (item_param.m_id == function_type)
                return item_param.m_effect_time;
        }
        return 0;
    }
    #endregion 获取道具剩余时间  
    #endregion 资源详细加成信息

    #region 领地页面中军队和防御工事数量
    public static long GetTotalTroopNum()
    {
        long troop_num = UserData.GetTotalTroopNum();
        return troop_num;
    }

    public static long GetTotalFortNum()
    {
        long fort_num = UserData.GetTotalFortNum();
        return fort_num;
    }
    #endregion 领地页面中军队和防御工事数量

    #region 城市防御军队数量
    /// <summary>
    /// GetDefendTroopList spends this BuffModel total for buff 108 as its capacity.
    /// </summary>
    public static int GetDefendTroopNum()
    {
        int troop_num = BuffModel.GetTotalBuff(108, true);
        return troop_num;
    }

    public static List<TroopBrief> GetDefendTroopList()
    {
        List<TroopBrief> brief_list = new List<TroopBrief>();
        List<TroopBrief> sub_brief_list = new List<TroopBrief>();
        long num = GetDefendTroopNum();
        // Tiers run from 4 down to 1. index counts troops already assigned across tiers, and the
        // loop stops once it reaches num or tier 1 is done; with num 0 the list comes back empty.
        int tier = 4;

        for (long index = 0; (index < num) && (tier >= 1); tier--)
        {
            sub_brief_list = TrainModel.GetTroopBriefListByTroopsTier(tier);
            // Ascending by count, so small stacks are handled first in the even split below.
            sub_brief_list.Sort(delegate(TroopBrief x, TroopBrief y)
            {
                return ((x.m_own).CompareTo((y.m_own)));
            });

            int null_num = 0;
            int brief_average = 0;
            long helf_num = 0L;
            bool find_last = false;
            TroopBrief last_brief = new TroopBrief();
            List<TroopBrief> temp_brief_list = new List<TroopBrief>();
            // First pass: null_num counts every owned type in the tier, even past the overflow
            // point, while whole stacks are added until the running total exceeds num. At that
            // stack, helf_num is cut back to what is left of the capacity for this tier, and
            // find_last is set.
            foreach (TroopBrief item in sub_brief_list)
            {
                if (item.m_own > 0)
                {
                    null_num++;
                    if (!find_last)
                    {
                        last_brief = item;
                        index += item.m_own;
                        helf_num += item.m_own;

                        if (index > num)
                        {
                            helf_num -= index - num;
                            find_last = true;
                        }
                        else
                        {
                            temp_brief_list.Add(last_brief);
                        }
                    }
                }
            }

            // On overflow the tier is rebuilt, spreading helf_num over all owned types with each
            // capped at its own count. Example with num 100 and counts 10, 50, 80: the share is
            // 100; ceil(100/3)=34 caps to 10, then ceil(90/2)=45 and ceil(45/1)=45 give
            // 10+45+45=100. A small stack's shortfall passes on to the larger stacks.
            if (find_last)
            {
                temp_brief_list.Clear();
                foreach (TroopBrief item in sub_brief_list)
                {
                    if ((item.m_own > 0) && (null_num > 0))
                    {
                        brief_average = Mathf.CeilToInt((float)helf_num / (float)null_num);
                        last_brief = item;
                        if (item.m_own >= brief_average)
                            last_brief.m_own = brief_average;

                        helf_num -= last_brief.m_own;
                        null_num--;

                        temp_brief_list.Add(last_brief);
                    }
                }
            }

            // When a tier fits whole, index is at most num, so the next lower tier is tried unless
            // the fit was exact.
            brief_list.AddRange(temp_brief_list);
        }


        brief_list.Sort(delegate(TroopBrief x, TroopBrief y)
        {
            return ((x.m_display_order).CompareTo(y.m_display_order));
        });

        return brief_list;
    }
    #endregion 城市防御军队数量

    #region 城市占领的野外列表
    /// <summary>
    /// Each value under the wild JSON's keys is read as [type, id, level, icon name]. An empty icon
    /// name falls back to the type's default icon, the name comes from the tile type and the
    /// coordinate from the id.
    /// </summary>
    public static List<WildBrief> GetOccupiedWildList()
    {
        JSONObject json = UserData.GetWildJson();
        {
            List<WildBrief> brief_list = new List<WildBrief>();

            foreach (string key in json.keys)
            {
                JSONObject wild_json = json[key];
                WildBrief brief;
                brief = new WildBrief();

                brief.m_type = (int)wild_json[0].l;
                brief.m_id = wild_json[1].l;
                brief.m_level = (int)wild_json[2].l;
                string icon_name = wild_json[3].str;
                if (string.IsNullOrEmpty(icon_name))
                {
                    brief.m_icon_name = DataUtil.GetIconName(ICON_TYPE.WILD, brief.m_type);
                }
                else
                {
                    brief.m_icon_name = icon_name;
                }
                brief.m_name = MapModel.TileName(brief.m_type);
                brief.m_wild_coord = CityModel.IdToCoord(brief.m_id);

                brief_list.Add(brief);
            }

            return brief_list;
        }
    }
    #endregion 城市占领的野外列表
}

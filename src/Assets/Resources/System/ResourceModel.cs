/// <summary>
/// Supplies resource figures for the UI from two places. Production, upkeep and capacity come from
/// the player's base JSON. Owned amounts come from the SVR_CITY_LIST table and are extrapolated
/// from s_last_resource_refresh_time to the current game time. GetResourceListBrief and
/// GetResourceTypeDetail assemble per-resource entries, adding bonus state from item actions found
/// through GetResourceAction, and the detail also lists matching bag items. The extrapolation is
/// correct only while s_last_resource_refresh_time matches the moment the table's amounts were
/// taken.
/// </summary>
public class ResourceModel {
    public static long s_last_resource_refresh_time = 0;
    public static ResourceListBrief GetResourceListBrief()
    {
        ResourceListBrief brief = new ResourceListBrief();        
        brief.m_resource_list = new System.Collections.Generic.List<ResourceItemBrief>();

        JSONObject base_json = UserData.GetBaseJson();
        System.Collections.Generic.List<DocmBaseData.Resource> resource_info_list = DocmData.GetResourceList();
        if (JSONObject.IsValid(base_json))
        {
            JSONObject curr_own_list = base_json["resource"];
            JSONObject curr_production_info = base_json["production"];
            // One entry per element of the resource array; the index serves as the resource id and
            // as the string key into the production map.
            for (int index = 0, list_count = curr_own_list.list_count; index < list_count; index++)
            {
                JSONObject curr_own = curr_own_list[index];
                JSONObject curr_production = curr_production_info[index.ToString()];

                ResourceItemBrief detail = new ResourceItemBrief();
                detail.m_id = index;
                // Names are filled only when docm has an entry at that index.
                if (resource_info_list.Count > index)
                {
                    detail.m_name = resource_info_list[index].name;
                }
                detail.m_icon_name = DataUtil.GetIconName(ICON_TYPE.RESOURCE, detail.m_id);
                detail.m_production = (int)curr_production[GameBaseData.Resource.IDX_PRODUCTION].l;
                // The owned amount comes from the city table with growth applied, not from the
                // base JSON resource array being iterated.
                detail.m_own = GetTotalResourceById(detail.m_id);
                detail.m_upkeep = (int)curr_production[GameBaseData.Resource.IDX_UPKEEP].l;
                detail.m_is_upkeep = (detail.m_id == (int)GameBaseData.Resource.TYPE_FOOD);
                detail.m_capacity = (int)curr_production[GameBaseData.Resource.IDX_CAPACITY].l;

                ActionDetail action_detail = GetResourceAction(detail.m_id);
                if (action_detail.m_action_id != ActionDetail.INVALID_ACTION_ID)
                {
                    // A bonus counts only while its action ends after the current game time, and
                    // begin and end times are copied only then.
                    if (action_detail.m_time_end > TimerManager.GameTime())
                    {
                        detail.m_in_bonus = true;
                    }
                    else
                    {
                        detail.m_in_bonus = false;
                    }

                    if (detail.m_in_bonus)
                    {
                        detail.m_bonus_begin_time = action_detail.m_time_begin;
                        detail.m_bonus_end_time = action_detail.m_time_end;
                    }
                }

                detail.m_is_unlock = IsResourceUnlock(detail.m_id);

                brief.m_resource_list.Add(detail);
            }

            // A money entry compares as greater whenever it is the left operand; all other entries
            // compare by id.
            brief.m_resource_list.Sort((ResourceItemBrief x, ResourceItemBrief y)=>
            {
                if (x.m_id == (int)GameBaseData.Resource.TYPE_MONEY)
                {
                    return 1;
                }
                else
                {
                    return x.m_id.CompareTo(y.m_id);
                }
            });
        }
        return brief;
    }

    /// <summary>
    /// Starts with an invalid action id, so an unknown resource reports no bonus; each known
    /// resource looks up the item action for its buff id.
    /// </summary>
    static private ActionDetail GetResourceAction(int resource_id)
    {
        ActionDetail detail = new ActionDetail();
        detail.m_action_id = ActionDetail.INVALID_ACTION_ID;
        // search for resource type in multiplex action
        switch (resource_id)
        {
            case (int)GameBaseData.Resource.TYPE_MONEY:
                detail = ActionModel.GetItemActionByBuffId(1);
                break;
            case (int)GameBaseData.Resource.TYPE_FOOD:
                detail = ActionModel.GetItemActionByBuffId(2);
                break;
            case (int)GameBaseData.Resource.TYPE_WOOD:
                detail = ActionModel.GetItemActionByBuffId(3);
                break;
            case (int)GameBaseData.Resource.TYPE_STONE:
                detail = ActionModel.GetItemActionByBuffId(4);
                break;
            case (int)GameBaseData.Resource.TYPE_ORE:
                detail = ActionModel.GetItemActionByBuffId(5);
                break;
            default:
                break;
        }
        return detail;
    }

    /// <summary>
    /// Returns the stored amount plus production minus upkeep since the last refresh, limited by
    /// capacity and never below 0. A negative id or a missing table gives 0.
    /// </summary>
    public static long GetTotalResourceById(int resource_id)
    {
        long num = 0;

        DataTable curr_table = DataManager.GetTable(Table.SVR_CITY_LIST);
        if (curr_table != null)
        {
            if (resource_id >= 0)
            {
                JSONObject config = curr_table.m_data;
                // Elapsed time is truncated to a multiple of 10, so 125 becomes 120 and 9 becomes
                // 0.
                float during = (int)((TimerManager.GameTime() - s_last_resource_refresh_time) / 10) * 10;

                if (config[0].HasField(Table.COLUMN_RESOURCE) && config[0][Table.COLUMN_RESOURCE].list_count > resource_id)
                {
                    num += config[0][Table.COLUMN_RESOURCE][resource_id].l;
                }

                JSONObject production = config[0][Table.COLUMN_PRODUCTION];
                // Rates are scaled by elapsed/3600 and truncated: a rate of 3600 over 120 gives
                // 120.
                long production_increase = (long)(production[resource_id][GameBaseData.Resource.IDX_PRODUCTION].n * during / 3600.0);
                long upkeep = (long)(production[resource_id][GameBaseData.Resource.IDX_UPKEEP].n * during / 3600.0);

                long capacity = production[resource_id][GameBaseData.Resource.IDX_CAPACITY].l;
                // Below capacity, the net change is applied, and it may be negative. Otherwise an
                // amount under capacity is raised to exactly capacity, and an amount already at or
                // above capacity stays as stored. Example: 900 stored, +150 net and capacity 1000
                // give 1000.
                if (num + production_increase - upkeep < capacity)
                {
                    num += production_increase - upkeep;
                }
                else if (num < capacity)
                {
                    num = capacity;
                }
            }
        }

        // Upkeep can drive the result negative, so it is clamped at 0.
        if (num < 0)
        {
            num = 0;
        }

        return num;
    }

    /// <summary>
    /// Fills the same per-resource fields as one GetResourceListBrief entry, plus items of the
    /// matching bag function type. Production, upkeep and capacity come from the GetTotal helpers.
    /// An invalid base JSON returns only an empty item list.
    /// </summary>
    public static ResourceTypeDetail GetResourceTypeDetail(int resource_id)
    {
        ResourceTypeDetail detail = new ResourceTypeDetail();
        detail.m_item_list = new System.Collections.Generic.List<Item>();

        JSONObject base_json = UserData.GetBaseJson();
        System.Collections.Generic.List<DocmBaseData.Resource> resource_info_list = DocmData.GetResourceList();
        if (JSONObject.IsValid(base_json))
        {
            detail.m_brief.m_id = resource_id;
            if (resource_info_list.Count > detail.m_brief.m_id)
            {
                detail.m_brief.m_name = resource_info_list[detail.m_brief.m_id].name;
            }
            detail.m_brief.m_icon_name = DataUtil.GetIconName(ICON_TYPE.RESOURCE, detail.m_brief.m_id);
            detail.m_brief.m_production = GetTotalProduction(detail.m_brief.m_id);
            detail.m_brief.m_own = GetTotalResourceById(detail.m_brief.m_id);
            detail.m_brief.m_upkeep = GetTotalUpkeep(detail.m_brief.m_id);
            detail.m_brief.m_is_upkeep = (detail.m_brief.m_id == (int)GameBaseData.Resource.TYPE_FOOD);
            detail.m_brief.m_capacity = GetTotalCapacity(detail.m_brief.m_id);

            ActionDetail action_detail = GetResourceAction(resource_id);
            if (action_detail.m_action_id != ActionDetail.INVALID_ACTION_ID)
            {
                if (action_detail.m_time_end > TimerManager.GameTime())
                {
                    detail.m_brief.m_in_bonus = true;
                }
                else
                {
                    detail.m_brief.m_in_bonus = false;
                }

                if (detail.m_brief.m_in_bonus)
                {
                    detail.m_brief.m_bonus_begin_time = action_detail.m_time_begin;
                    detail.m_brief.m_bonus_end_time = action_detail.m_time_end;
                }
            }

            detail.m_brief.m_is_unlock = IsResourceUnlock(detail.m_brief.m_id);

            // Bag function types 10009 to 10013 follow the resource order; an unknown resource
            // keeps -1 and gets no items.
            int bag_function_type = -1;
            switch (resource_id)
            {
                case (int)GameBaseData.Resource.TYPE_MONEY:
                    bag_function_type = 10009;
                    break;
                case (int)GameBaseData.Resource.TYPE_FOOD:
                    bag_function_type = 10010;
                    break;
                case (int)GameBaseData.Resource.TYPE_WOOD:
                    bag_function_type = 10011;
                    break;
                case (int)GameBaseData.Resource.TYPE_STONE:
                    bag_function_type = 10012;
                    break;
                case (int)GameBaseData.Resource.TYPE_ORE:
                    bag_function_type = 10013;
                    break;
                default:
                    break;
            }

            if (bag_function_type >= 0)
            {
                detail.m_item_list = ItemModel.GetItemsByFunction(bag_function_type, true, false);
            }

        }
        return detail;
    }

    /// <summary>
    /// Reads the production value from the base JSON production map, keyed by the id as a string,
    /// truncated to int; an invalid base JSON gives 0. The two helpers below read capacity and
    /// upkeep from the same entry.
    /// </summary>
    public static int GetTotalProduction(int resource_id)
    {
        int num = 0;
        JSONObject base_json = UserData.GetBaseJson();
        if (JSONObject.IsValid(base_json))
        {
            num += (int)base_json[DataCenter.KEY_PRODUCTION][resource_id.ToString()][GameBaseData.Resource.IDX_PRODUCTION].l;
        }

        return num;
    }

    public static int GetTotalCapacity(int resource_id)
    {
        int num = 0;
        JSONObject base_json = UserData.GetBaseJson();
        if (JSONObject.IsValid(base_json))
        {
            num += (int)base_json[DataCenter.KEY_PRODUCTION][resource_id.ToString()][GameBaseData.Resource.IDX_CAPACITY].l;
        }

        return num;
    }

    public static int GetTotalUpkeep(int resource_id)
    {
        int num = 0;
        JSONObject base_json = UserData.GetBaseJson();
        if (JSONObject.IsValid(base_json))
        {
            num += (int)base_json[DataCenter.KEY_PRODUCTION][resource_id.ToString()][GameBaseData.Resource.IDX_UPKEEP].l;
        }

        return num;
    }

    public static bool IsResourceUnlock(int resource_id)
    {
        // no need to check, all feature is available.
        return true;
    }

    /// <summary>
    /// Ids 0 to 4 all pass IsResourceUnlock, then sort by descending ResourceType weight: food,
    /// wood, stone, ore, money.
    /// </summary>
    public static System.Collections.Generic.List<int> GetUnlockResouceIdList()
    {
        System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>();
        for (int index = 0; index <= 4; index++)
        {
            if (IsResourceUnlock(index))
            {
                list.Add(index);
            }
        }
        list.Sort((int x, int y) =>
        {
            return ResourceType(y).CompareTo(ResourceType(x));
        });
        return list;
    }

    /// <summary>
    /// Returns a sort weight: food 100, wood 90, stone 80, ore 70, money 60; any other id weighs 0.
    /// </summary>
    public static int ResourceType(int resource_id)
    {
        int weight = 0;
        switch (resource_id)
        {
            case (int)GameBaseData.Resource.TYPE_FOOD:
                weight += 100;
                break;
            case (int)GameBaseData.Resource.TYPE_WOOD:
                weight += 90;
                break;
            case (int)GameBaseData.Resource.TYPE_STONE:
                weight += 80;
                break;
            case (int)GameBaseData.Resource.TYPE_ORE:
                weight += 70;
                break;
            case (int)GameBaseData.Resource.TYPE_MONEY:
                weight += 60;
                break;
            default:
                break;
        }
        return weight;
    }
}

/*
 * Builds a SpeedUp record for a timed action. GetSpeedUpBase reads the action's times, the
 * player's gems and the gem cost. GetSpeedUp then picks an item list by action type, either
 * GetMarchItem or the time-filtered GetNormalItem. The static m_save_item_list carries the ids of
 * the last refreshed normal list. A later call with refresh_item_list false keeps those items
 * listed even after the filter would drop them. GetNormalItem reads that list, so it needs
 * GetSpeedUp to have run with refresh_item_list true at least once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System.Linq;

public class SpeedUpModel : MonoBehaviour
{
    /// <summary>
    /// Null until the first refreshing GetSpeedUp call. After that it holds the item ids, including
    /// -1 for the free entry, taken from the most recent refreshing call that went down the normal
    /// path.
    /// </summary>
    public static List<int> m_save_item_list = null;

    /// <summary>
    /// Fills the base, then the items. A left_time of 0 means it is not supplied and is derived
    /// from the action. For example, end time 1000 at game time 940 gives 60.
    /// </summary>
    public static SpeedUp GetSpeedUp(long action_id, int action_type = -1, long left_time = 0, bool refresh_item_list = true)
    {
        // A refreshing call starts a fresh empty list, so the ids saved by the previous call stop
        // being sticky. A non-refreshing call leaves the old list in place for GetNormalItem to
        // match against.
        if (refresh_item_list) m_save_item_list = new List<int>();

        SpeedUp speed_up = new SpeedUp();

        speed_up.m_speedup_base = GetSpeedUpBase(action_id, action_type);

        if (left_time == 0)
        {
            left_time = speed_up.m_speedup_base.m_end_time - TimerManager.GameTime();
        }

        // GetNormalItem compares each item's seconds against this value, so it must be set before
        // the item step below.
        speed_up.m_speedup_base.m_raw_left_time = left_time;

        switch (speed_up.m_speedup_base.m_action_type)
        {
            // These types get the general speed-up items with no time filter, and they never add
            // to m_save_item_list.
            case 8:
            case 9:
            case 10:
            case 12:
            case 13:
            case 17:
            case 22:
            case 23:
            case 25:
            case 26:
            case 35:
            case 37:
            case 38:
            case 39:
            case 41:
            case 42:
            case 43:
                {
                    GetMarchItem(ref speed_up);
                    break;
                }
            case 24:
            case 40:
                {
                    GetMarchItem(ref speed_up);
                    break;
                }
            // The normal path is the only one that records ids. It records them after sorting and
            // after the free entry is inserted, so -1 can be among them.
            default:
                {
                    GetNormalItem(ref speed_up, speed_up.m_speedup_base.m_action_type);
                    if (refresh_item_list)
                    {
                        for (int i = 0; i < speed_up.m_item_list.Count; i++)
                        {
                            m_save_item_list.Add(speed_up.m_item_list[i].m_id);
                        }
                    }
                    break;
                }
        }

        return speed_up;
    }

    /// <summary>
    /// Asks ItemModel for FT_SPEED_UP items and keeps them in the order returned. It does not look
    /// at the remaining time.
    /// </summary>
    public static void GetMarchItem(ref SpeedUp cur_speedUp)
    {
        List<int> functions = new List<int>();
        functions.Add((int)EnumItemFunctionType.FT_SPEED_UP);

        List<Item> items = ItemModel.GetItemsByFunction(functions);
        cur_speedUp.m_item_list = new List<Item>();
        cur_speedUp.m_item_list = new List<Item>();
        for (int i = 0, count = items.Count; i < count; ++i)
        {
            Item item = items[i];
            // An item that is neither flagged for display nor owned is left out.
            if (item.m_is_show || item.m_own > 0)
            {
                cur_speedUp.m_item_list.Add(item);
            }
        }
    }

    /// <summary>
    /// Uses the same shown-or-owned filter as GetMarchItem, but over FT_SHRINK_PORTABLE_ARMY_TIME
    /// items.
    /// </summary>
    public static void GetRallyWarItem(ref SpeedUp cur_speedUp)
    {
        List<int> functions = new List<int>();

        ActionDetail action;
        action = ActionModel.GetActionDetail(cur_speedUp.m_speedup_base.m_action_id, 4);
        if (action.m_action_id == ActionDetail.INVALID_ACTION_ID && cur_speedUp.m_speedup_base.m_action_type == 25)
        {
            action = RallyWarModel.GetRallyReinforceAction(cur_speedUp.m_speedup_base.m_action_id);
        }

        functions.Add((int)EnumItemFunctionType.FT_SHRINK_PORTABLE_ARMY_TIME);

        List<Item> items = ItemModel.GetItemsByFunction(functions);
        cur_speedUp.m_item_list = new List<Item>();
        cur_speedUp.m_item_list = new List<Item>();
        for (int i = 0, count = items.Count; i < count; ++i)
        {
            Item item = items[i];
            if (item.m_is_show || item.m_own > 0)
            {
                cur_speedUp.m_item_list.Add(item);
            }
        }
    }

    /// <summary>
    /// The diamond and furniture speed-up functions are always queried, and types 1 to 4 and 18
    /// each add one more function. The list is then split by whether each item's seconds cover the
    /// remaining time.
    /// </summary>
    public static void GetNormalItem(ref SpeedUp cur_speedUp, int type)
    {
        List<int> functions = new List<int>();
        functions.Add((int)EnumItemFunctionType.FT_DIAMOND_SPEED_UP);
        functions.Add((int)EnumItemFunctionType.FT_CONSTRUCT_FURNITURE_SPEED_UP);
        switch (type)
        {
            case 1:
                {
                    functions.Add((int)EnumItemFunctionType.FT_DEFENSE_CREATE_SPEED_UP);
                    break;
                }
            case 2:
                functions.Add((int)EnumItemFunctionType.FT_DEFENSE_CREATE_SPEED_UP);
                break;
            case 3:
                {
                    functions.Add((int)EnumItemFunctionType.FT_TRAIN_SPEED_UP);
                    break;
                }
            case 4:
                {
                    functions.Add((int)EnumItemFunctionType.FT_HEAL_SOLDIER_SPEED_UP);
                    break;
                }
            case 18:
                {
                    functions.Add(10062);
                    break;
                }
        }

        List<Item> items = ItemModel.GetItemsByFunction(functions);
        cur_speedUp.m_item_list = new List<Item>();
        // Comes from GetSpeedUp, so calling this method alone leaves it at whatever the base held.
        long left_time = cur_speedUp.m_speedup_base.m_raw_left_time;
        // Tracks the shown item with the fewest seconds among those that cover the remaining time.
        // A value of int.MaxValue means no such item was found.
        Item IITEM_SHOW_FIRST = new Item();
        int left_time_item_id = int.MaxValue;

        for (int i = 0, count = items.Count; i < count; ++i)
        {
            Item item = items[i];
            // Uses the first RT_SECOND_COUNT reward on the item, or a default Reward when the item
            // has none.
            Reward speed_up_time = GetSpeedUpTimeFromItem(item, (int)EnumRewardType.RT_SECOND_COUNT);
            // An item shorter than the remaining time is listed if it was saved earlier, is
            // flagged for display, or is owned.
            if (speed_up_time.m_num < left_time)
            {
                if (m_save_item_list.Count > 0 && m_save_item_list.Contains(item.m_id))
                {
                    cur_speedUp.m_item_list.Add(item);
                }
                else if (item.m_is_show || item.m_own > 0)
                {
                    cur_speedUp.m_item_list.Add(item);
                }
            }
            else
            {
                // An item that covers the remaining time is listed only if it was saved or is
                // owned. Shown-but-unowned items instead compete for the single spot below. With
                // 600 s left and shown, unowned items of 300, 900 and 3600 s, the 300 s item is
                // listed, the 900 s item takes the spot, and the 3600 s item is dropped.
                if (m_save_item_list.Count > 0 && m_save_item_list.Contains(item.m_id))
                {
                    cur_speedUp.m_item_list.Add(item);
                }
                else if (item.m_own > 0)
                {
                    cur_speedUp.m_item_list.Add(item);
                }
                // The strict comparison keeps the earliest item when two have equal seconds.
                if (left_time_item_id > speed_up_time.m_num && item.m_is_show)
                {
                    left_time_item_id = speed_up_time.m_num;
                    IITEM_SHOW_FIRST = items[i];
                }
            }
        }
        
        // Adds the chosen item unless the loop already listed it, for example because it is owned.
        if (left_time_item_id != int.MaxValue && !cur_speedUp.m_item_list.Contains(IITEM_SHOW_FIRST))
        {
            cur_speedUp.m_item_list.Add(IITEM_SHOW_FIRST);
        }

        // Sorts ascending by display order. List.Sort is not stable, so items with equal order may
        // swap places between calls.
        cur_speedUp.m_item_list.Sort((Item x, Item y) =>
        {
            return x.m_display_order.CompareTo(y.m_display_order);
        });

        // The free entry is inserted after sorting so it always sits at index 0. Its id and count
        // of -1 let handlers tell it apart from real items.
        if (ActionModel.ActionCanFreeSpeedUp(cur_speedUp.m_speedup_base.m_action_type))
        {
            // 免费加速
            Item a_free_speed_up = new Item();
            a_free_speed_up.m_id = -1; // 单独处理
            a_free_speed_up.m_own = -1;
            a_free_speed_up.m_icon_name = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, (int)ActionModel.IconID.FreeSpeedUp);
            a_free_speed_up.m_name = DocmData.GetLabel(48007);
            a_free_speed_up.m_desc = DocmData.GetLabel(48013);
            cur_speedUp.m_item_list.Insert(0, a_free_speed_up);
        }
    }

    /// <summary>
    /// Tries the detail lookup first. Only when that returns the invalid id does it use the
    /// caller's action_type to choose the rally or throne fallback. With the default -1, no
    /// fallback applies.
    /// </summary>
    public static SpeedUpBase GetSpeedUpBase(long action_id, int action_type = -1)
    {
        ActionDetail action;
        action = ActionModel.GetActionDetail(action_id, 4);
        if (action.m_action_id == ActionDetail.INVALID_ACTION_ID)
        {
            if (action_type == 25)
            {
                action = RallyWarModel.GetRallyReinforceAction(action_id);
            }
            if (action_type == 41)
            {
                action = ManorModel.GetThroneReinforceAction(action_id);
            }
            if (action_type == 42)
            {
                action = ManorModel.GetThroneAssignAction(action_id);
            }
        }
        SpeedUpBase speed_base = new SpeedUpBase();

        speed_base.m_action_id = action.m_action_id;
        speed_base.m_own_gem = UserData.GetGems();

        speed_base.m_begin_time = action.m_time_begin;
        speed_base.m_end_time = action.m_time_end;
        speed_base.m_cost_time = action.m_time_cost;

        speed_base.m_action_type = action.m_action_type;
        speed_base.m_action_status = action.m_action_status;
        speed_base.m_free_time = DataUtil.GetFreeInstantTime();

        // For actions eligible for a free speed-up, only the time beyond the free window is
        // charged. With 400 s left and a 300 s window, 100 s is costed as NormalUseGem. With 250 s
        // left, the result is -50, which falls to the ConditionFree branch.
        if (ActionModel.ActionCanFreeSpeedUp(action.m_action_type))
        {
            int free_time = (int)(speed_base.m_end_time - TimerManager.GameTime()) - speed_base.m_free_time;
            if (free_time <= 0)
            {
                // Passes 1 second to TimeToGem instead of zero or a negative number.
                free_time = 1;
                speed_base.m_cost_gem = DataUtil.TimeToGem(free_time);
                speed_base.m_speedup_type = (int)SpeedUpType.ConditionFree;
            }
            else
            {
                speed_base.m_cost_gem = DataUtil.TimeToGem(free_time);
                speed_base.m_speedup_type = (int)SpeedUpType.NormalUseGem;
            }
        }
        else
        {
            // Other actions are charged for the whole remaining time.
            int use_gem = (int)(speed_base.m_end_time - TimerManager.GameTime());
            speed_base.m_cost_gem = DataUtil.TimeToGem(use_gem);
            speed_base.m_speedup_type = (int)SpeedUpType.NormalUseGem;
        }
        return speed_base;
    }

    public static bool CanInstantSpeedUp(int gem)
    {
        return true;
    }

    /// <summary>
    /// Returns the first reward whose type matches. If none matches, it returns a new default
    /// Reward, whose m_num callers read directly.
    /// </summary>
    public static Reward GetSpeedUpTimeFromItem(Item item, int reward_type)
    {
        for (int j = 0, count = item.m_reward_list.Count; j < count; ++j)
        {
            Reward reward = item.m_reward_list[j];
            if (reward.m_type == reward_type)
            {
                return reward;
            }
        }
        return new Reward();
    }
}

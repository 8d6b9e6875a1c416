/*
 * Static helper state for the main action panel: a bounded list of action ids already helped, a
 * world-max flag, and rules that map action categories, statuses and types to start-button
 * visibility, start actions, hidden countdowns and loading progress. Init must run before any
 * help-list call, because the list is only allocated there. ShowStartBtn and GetStartActionParam
 * both depend on GetTrainBuildingFunction, so its priority order decides which building a
 * category-2 action opens.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MainModel
{
    // relations of an action to the player (the action lists of ActionModel, by index)
    public static class ENUM_ACTION_RELATION
    {
        public const int SELF = 0;
        public const int OTHER = 1;
        public const int SELF_ALLIANCE = 2;
        public const int OTHER_ALLIANCE = 3;
        /// <summary>
        /// Number of relation values above; it is not a relation itself.
        /// </summary>
        public const int COUNT = 4;
    }

    public const int DEFAULT_DISPLAY_NUM = 2;
    /// <summary>
    /// Eviction threshold for the help list; see AddHelpAction.
    /// </summary>
    private static int m_max_cache_num = 20;
    private static List<long> m_has_help_action_list;
    private static bool m_is_world_max_status;

    public static void Init()
    {
        m_has_help_action_list = new List<long>();
        m_is_world_max_status = false;
    }

    public static void Clear()
    {
        // Empties only the help list; the world-max flag is left as it is.
        m_has_help_action_list.Clear();
    }

    public static void AddHelpAction(long action_id)
    {
        // Duplicate ids are ignored. Once the list holds more than m_max_cache_num (20) ids, the
        // oldest at index 0 is dropped before appending, so with 21 entries a new id replaces the
        // first and the count stays at 21.
        if (!m_has_help_action_list.Contains(action_id))
        {
            if (m_has_help_action_list.Count > m_max_cache_num)
            {
                m_has_help_action_list.RemoveAt(0);
            }

            m_has_help_action_list.Add(action_id);
        }
    }

    public static void RemoveHelpAction(long action_id)
    {
        if (m_has_help_action_list.Contains(action_id))
        {
            m_has_help_action_list.Remove(action_id);
        }
    }

    public static bool IsActionInHelpList(long action_id)
    {
        return m_has_help_action_list.Contains(action_id);
    }

    public static bool ShowStartBtn(int cateory)
    {
        bool is_show_start_btn = false;
        // Category 2 needs any training building, category 3 never shows the button, and every
        // other category, including 1, needs a building of function 2 above level zero.
        if (cateory == 2)
        {
            //兵营
            is_show_start_btn = GetTrainBuildingFunction() != -1;
        }
        else if (cateory == 3)
        {
            //要塞
            is_show_start_btn = false;
        }
        else
        {
            //默认 -- 研究
            is_show_start_btn = BuildingModel.GetMaxLevelByFunction(2) > 0;
        }

        return is_show_start_btn;
    }

    public static ActionParam GetStartActionParam(int cateory)
    {
        ActionParam action = new ActionParam();
        action.m_action_name = string.Empty;

        // Only categories 2 and 1 fill in the action; any other category, or category 2 with no
        // training building, returns an empty name and leaves m_action_param unset.
        if (cateory == 2)
        {
            //兵营
            int building_function = GetTrainBuildingFunction();
            if (building_function != -1)
            {
                if (building_function == 1)
                {
                    //城墙
                    action.m_action_name = MsgHelper.Action("Citywall", "action_open");
                }
                else
                {
                    action.m_action_name = MsgHelper.Action("Train", "action_open");
                }
                action.m_action_param = new Hashtable();
                // Targets the highest-level building of the chosen function.
                int pos = BuildingModel.GetMaxLevelLocation(building_function);
                action.m_action_param.Add("building_pos", pos);
            }
        }
        else if(cateory == 1)
        {
            action.m_action_name = MsgHelper.Action("Research", "action_open");
            action.m_action_param = new Hashtable();
            int pos = BuildingModel.GetMaxLevelLocation(2);
            action.m_action_param.Add("building_pos", pos);
        }

        return action;
    }

    private static int GetTrainBuildingFunction()
    {
        //训练列表
        List<int> traning_function_list = new List<int>()
        { 
            19,
            21,
            20,
            22,
            1
        };

        // Checks functions in list order and returns the first one with a built level, or -1 if
        // none: with 19 absent and 21 built, the result is 21 even if 1 is also built.
        int trainning_function_id = -1;
        int i = 0;
        for (i = 0; i < traning_function_list.Count; i++)
        {
            if (BuildingModel.GetMaxLevelByFunction(traning_function_list[i]) > 0)
            {
                trainning_function_id = traning_function_list[i];
                break;
            }
        }

        return trainning_function_id;
    }

    public static bool IsTargetCateory(int cateory)
    {
        return cateory == 1 ||
               cateory == 2 ||
               cateory == 3;
    }

    public static bool IsStatusFit(int action_status, int target_status)
    {
        // Bit-mask test in which every bit of target_status must be set: action 6 with target 2
        // gives 6&2=2, so true; with target 5 it gives 4, so false; target 0 is always true.
        return (action_status & target_status) == target_status;
    }

    public static bool IsHideTimeLeft(ActionDetail action)
    {
        // Non-march actions always keep their countdown.
        if (ActionModel.IsMarchType(action.m_action_type))
        {
            //出征
            if (action.m_action_status == 3)
            {
                //驻军
                return true;
            }
            else if (ActionModel.IsMarchFakeStatus(action.m_action_status))
            {
                //假状态 -- 准备
                return true;
            }
            else if (action.m_action_status == 14)
            {
                //进入战士祭坛时  不显示倒计时
                return true;
            }
        }
     
        return false;
    }

    public static bool IsLoadingAction(ActionDetail action)
    {
        // Types 13 and 23 count as loading only while in status 4.
        return (action.m_action_type == 13 || action.m_action_type == 23) &&
                action.m_action_status == 4;
    }

    //返回时显示采集量进度
    public static string GetLoadingActionDesc(ActionDetail action)
    {
        string loading_desc = "";
        long loading_total_value = ActionModel.GetCurLoadingRes(action);
        // Formats as current/total, both passed through Util.LongValueToString with argument 1.
        loading_desc = Util.LongValueToString(loading_total_value, 1) + "/" + Util.LongValueToString(action.m_load_total_num, 1);

        return loading_desc;
    }

    public static bool IsWorldMaxStatus()
    {
        return m_is_world_max_status;
    }

    public static void SetWorldMaxStatus(bool value)
    {
        // Apart from this setter, only Init resets the flag.
        m_is_world_max_status = value;
    }
}

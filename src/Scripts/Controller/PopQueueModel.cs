/*
 * Runs named sequences of follow-up UI actions. Each registered queue lists tips, pop windows and
 * animations. After every successful sync request, FillPopQueue tries to attach pending tip and
 * pop-window data to the queued items. A queue that found anything is handed to the PopQueueHelper
 * coroutine and dropped, and the rest wait for the next sync. A per-animation-type on/off map
 * keyed by enum name defaults to on. Init must run first, because it creates the helper and
 * subscribes FillPopQueue.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;
using Debuger = SimpleDebuger;

public class PopQueueModel
{
    /// <summary>
    /// The component on the manager object that runs queue playback coroutines.
    /// </summary>
    public static PopQueueHelper m_pop_helper = null;
    public static List<ActionQueueItem> m_main_action_queue = new List<ActionQueueItem>();
    /// <summary>
    /// Queues waiting for data, by name; FillPopQueue replaces this dictionary with the queues
    /// still waiting.
    /// </summary>
    public static Dictionary<string, List<ActionQueueItem>> m_action_queue_list = new Dictionary<string, List<ActionQueueItem>>();
    /// <summary>
    /// Maps AnimSwitchType.ToString() to a boxed bool.
    /// </summary>
    static Hashtable m_anim_switch_map = new Hashtable();

    /// <summary>
    /// Stops the previous helper's coroutines before adding a new helper component, then clears all
    /// queues and switches.
    /// </summary>
    public static void Init()
    {
        if (PopQueueModel.m_pop_helper != null)
        {
            PopQueueModel.m_pop_helper.StopAllCoroutines();
        }
        MsgManager.AddListener(MsgHelper.Action("system", "action_sync_request_suc"), FillPopQueue);
        m_pop_helper = Manager.GetManagerObj().AddComponent<PopQueueHelper>();
        m_anim_switch_map.Clear();
        m_action_queue_list.Clear();
        m_main_action_queue.Clear();
    }

    /// <summary>
    /// Only "castle_upgrade_finish" is recognised; any other name is ignored.
    /// </summary>
    public static void AddActionQueueByName(string name)
    {
        if (name == "castle_upgrade_finish")
        {
            AddCastleUpgradeFinishQueue(name);
        }
    }

    /// <summary>
    /// The name must not already be pending, because Dictionary.Add throws ArgumentException on a
    /// duplicate key.
    /// </summary>
    static void AddCastleUpgradeFinishQueue(string name)
    {

        List<ActionQueueItem> action_queue = new List<ActionQueueItem>();

        // Fixed order: a tip, the HeroUpgrade window, the CastleReward window, then the animation;
        // the windows stay up to 60 and the others 1.5.
        ActionQueueItem item1 = new ActionQueueItem();
        item1.m_type = ActionQueueType.TIPS;
        item1.m_tip_content_type = 3;
        item1.m_stay_time = 1.5f;
        action_queue.Add(item1);

        ActionQueueItem item2 = new ActionQueueItem();
        item2.m_type = ActionQueueType.POP_WINDOW;
        item2.m_popwindow_name = "HeroUpgrade";
        item2.m_stay_time = 60f;
        action_queue.Add(item2);

        ActionQueueItem item3 = new ActionQueueItem();
        item3.m_type = ActionQueueType.POP_WINDOW;
        item3.m_popwindow_name = "CastleReward";
        item3.m_stay_time = 60f;
        action_queue.Add(item3);

        ActionQueueItem item4 = new ActionQueueItem();
        item4.m_type = ActionQueueType.PLAY_ANIM;
        item4.m_anim_switch_type = AnimSwitchType.MAIN_TASK_NEW;
        // Switches the MAIN_TASK_NEW animation off as soon as the queue is created; it stays off
        // until SetAnimSwitch is called with true.
        SetAnimSwitch(item4.m_anim_switch_type, false);
        item4.m_stay_time = 1.5f;
        action_queue.Add(item4);

        m_action_queue_list.Add(name, action_queue);
    }

    public static void SetAnimSwitch(AnimSwitchType ast, bool open = true)
    {
        // Adds the key or overwrites it, so repeated calls never throw.
        if (m_anim_switch_map.Contains(ast.ToString()))
        {
            m_anim_switch_map[ast.ToString()] = open;
        }
        else
        {
            m_anim_switch_map.Add(ast.ToString(), open);
        }
    }

    public static bool GetAnimSwitch(AnimSwitchType ast)
    {
        // Types never set count as switched on.
        if (m_anim_switch_map.Contains(ast.ToString()))
        {
            return (bool)m_anim_switch_map[ast.ToString()];
        }
        return true;
    }

    public static bool HasAnimSwitch(AnimSwitchType ast)
    {
        if (m_anim_switch_map.Contains(ast.ToString()))
        {
            return true;
        }
        return false;
    }

    static void FillPopQueue(Hashtable hash_param)
    {
        // Pending queues are collected into a new dictionary instead of being removed during the
        // foreach, which would invalidate the enumerator.
        Dictionary<string, List<ActionQueueItem>> new_action_queue_list = new Dictionary<string, List<ActionQueueItem>>();
        foreach (KeyValuePair<string, List<ActionQueueItem>> action_queue in m_action_queue_list)
        {
            bool is_valid = false;
            for (int i = 0; i < action_queue.Value.Count; ++i)
            {
                ActionQueueItem item = action_queue.Value[i];
                // Only TIPS and POP_WINDOW items are checked for data; PLAY_ANIM items never make
                // a queue valid on their own.
                if (item.m_type == ActionQueueType.TIPS)
                {
                    TipDetail tip_detail = TipModel.PopTipsByContentType(item.m_tip_content_type);
                    if (tip_detail != null)
                    {
                        is_valid = true;
                        item.m_param = new Hashtable();
                        item.m_param.Add("tip_detail", tip_detail);
                        // The updated item is written back into the list, so the change is kept
                        // whether ActionQueueItem is a value type or a reference type.
                        action_queue.Value[i] = item;
                    }
                }
                else if (item.m_type == ActionQueueType.POP_WINDOW)
                {
                    PopWindowItem pop_window = PopWindowModel.PopWindowByName(item.m_popwindow_name);
                    if (pop_window != null)
                    {
                        is_valid = true;
                        item.m_param = new Hashtable();
                        item.m_param.Add("pop_window", pop_window);
                        action_queue.Value[i] = item;
                    }
                }
            }
            // One found tip or window is enough to play the whole queue, including items that
            // found nothing.
            if (is_valid)
            {
                PopQueueModel.m_pop_helper.StartCoroutine(PopQueueModel.m_pop_helper.PlayActionQueue(action_queue.Value));
            }
            else
            {
                new_action_queue_list.Add(action_queue.Key, action_queue.Value);
            }
        }
        // Played queues are dropped here; queues with no data wait for the next sync.
        m_action_queue_list = new_action_queue_list;
    }
}

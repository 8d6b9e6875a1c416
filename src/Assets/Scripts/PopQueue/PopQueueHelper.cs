/*
 * Plays a queue of tips, pop-up windows and animation switches as a coroutine, one item at a time.
 * Each item is handed to its model, and the coroutine waits its stay time or, for windows, until
 * the window closes. It then removes the item from the front of the caller's list, so the list is
 * emptied in place.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopQueueHelper : MonoBehaviour
{
    string m_last_pop_window = string.Empty;

    void Update()
    {
        if (Time.frameCount % 5 != 0)
        {
            return;
        }

    }

    public IEnumerator PlayActionQueue(List<ActionQueueItem> action_queue)
    {
        while (action_queue.Count > 0)
        {
            ActionQueueItem aqi = action_queue[0];
            if (aqi.m_type == ActionQueueType.ADD_TIP)
            {
                if (aqi.m_param != null && aqi.m_param.Contains("tip_detail"))
                {
                    TipDetail td = (TipDetail)aqi.m_param[("tip_detail")];
                    // The tip is flagged top and held for m_stay_time seconds, checked every 0.1
                    // s, so the wait rounds up to the next step. Without a tip_detail entry the
                    // item is dropped without waiting.
                    td.m_is_top = true;
                    TipModel.AddTips(td);
                    var start_time = Time.realtimeSinceStartup;
                    while (Time.realtimeSinceStartup - start_time < aqi.m_stay_time)
                    {
                        yield return new WaitForSeconds(0.1f);
                    }
                }
                action_queue.RemoveAt(0);
            }
            else if (aqi.m_type == ActionQueueType.POP_WINDOW)
            {
                if (aqi.m_param != null && aqi.m_param.Contains("pop_window"))
                {
                    PopWindowItem pwi = (PopWindowItem)aqi.m_param[("pop_window")];
                    // Order 0 sorts ahead of items with a larger order, so this window comes next
                    // unless others also have 0.
                    pwi.m_display_order = 0;
                    PopWindowModel.AddPopWindowItem(pwi);
                    var start_time = Time.realtimeSinceStartup;
                    // Waits until the window opens or the stay time passes. Once the window is
                    // open, the item is held until it closes, whatever the stay time. Example:
                    // with a stay of 3 s, a window opened at 0.5 s and closed at 10 s holds the
                    // queue for 10 s.
                    while (Time.realtimeSinceStartup - start_time < aqi.m_stay_time &&
                        !WindowManager.GetAtive(pwi.m_plugin_name))
                    {
                        yield return new WaitForSeconds(0.01f);
                    }
                    if (WindowManager.GetAtive(pwi.m_plugin_name))
                    {
                        while (WindowManager.GetAtive(pwi.m_plugin_name))
                        {
                            yield return new WaitForSeconds(0.01f);
                        }
                    }
                    else
                    {
                        while (Time.realtimeSinceStartup - start_time < aqi.m_stay_time)
                        {
                            yield return new WaitForSeconds(0.01f);
                        }
                    }
                }
                action_queue.RemoveAt(0);
            }
            else if (aqi.m_type == ActionQueueType.PLAY_ANIM)
            {
                AnimSwitchType ast = aqi.m_anim_switch_type;
                PopQueueModel.SetAnimSwitch(ast, true);
                var start_time = Time.realtimeSinceStartup;
                while (Time.realtimeSinceStartup - start_time < aqi.m_stay_time)
                {
                    yield return new WaitForSeconds(0.01f);
                }
                action_queue.RemoveAt(0);
            }
            
        }
        
    }

    
}

/*
 * Keeps the static queues of pop-up windows: an immediate list sorted by display order and a
 * delayed list released by time, plus a global auto-pop switch. Init attaches a PopWindowHelper,
 * which polls these lists every fifth frame. It releases delayed items through
 * ProcessDelayPopWindowItem and opens the item that PopWindow removes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class PopWindowItem
{
    public string m_plugin_name;
    public int m_display_order;
    public long m_stay_time;
    public long m_expired_time;
    /// <summary>
    /// An item in the delayed list is released only once the game clock has reached m_pop_game_time
    /// and the time since startup has reached m_pop_statrt_up_time.
    /// </summary>
    public long m_pop_game_time;
    public float m_pop_statrt_up_time;
    public bool m_force_pop;
    public Hashtable m_param;
    /// <summary>
    /// A null callback counts as always ready; otherwise the item is skipped while the callback
    /// returns false.
    /// </summary>
    public CanPopCallback m_can_pop;
}

public class PopWindowModel {

    public static bool m_auto_pop = true;
    public static List<PopWindowItem> m_pop_window_list = new List<PopWindowItem>();
    public static List<PopWindowItem> m_delay_pop_window_list = new List<PopWindowItem>();

    private static PopWindowHelper m_pop_window_helper = null;

    public static void Init()
    {
        m_pop_window_helper = Manager.GetManagerObj().AddComponent<PopWindowHelper>();
        m_delay_pop_window_list = new List<PopWindowItem>();
        m_pop_window_list.Clear();
    }

     public static PopWindowHelper GetPopWindowHelper()
    {
        return m_pop_window_helper;
    }

     public static void AddDelayPopWindowItem(PopWindowItem pwi)
     {
         m_delay_pop_window_list.Add(pwi);
     }

     public static void RemoveDelayPopWindowItem(PopWindowItem pwi)
     {
         m_delay_pop_window_list.Remove(pwi);
     }

     /// <summary>
     /// Removing an item inside the loop is balanced by stepping i and max_i back, so the next item
     /// is not skipped. With [A, B] and A due, A is removed, i returns to 0 and B is read next.
     /// Released items are broadcast directly, ignoring m_auto_pop, m_can_pop and the immediate
     /// list.
     /// </summary>
     public static void ProcessDelayPopWindowItem()
     {
         for (int i = 0, max_i = m_delay_pop_window_list.Count; i < max_i; ++i)
         {
             PopWindowItem tmp_pwi = m_delay_pop_window_list[i];
             if (tmp_pwi.m_pop_game_time <= TimerManager.GameTime() &&
                 tmp_pwi.m_pop_statrt_up_time <= Time.realtimeSinceStartup)
             {
                 MsgManager.Broadcast(MsgHelper.Action(tmp_pwi.m_plugin_name, "action_open"), tmp_pwi.m_param);
                 m_delay_pop_window_list.RemoveAt(i);
                 --i;
                 --max_i;
             }
         }
     }

    public static void AddPopWindowItem(PopWindowItem pwi)
    {
        m_pop_window_list.Add(pwi);
        SortPopWindow();
    }

    static void SortPopWindow()
    {
        // Sorts in ascending order, so the lowest m_display_order opens first. List.Sort is not
        // stable, so items with equal orders may swap.
        m_pop_window_list.Sort(delegate(PopWindowItem x, PopWindowItem y)
        {
            return x.m_display_order.CompareTo(y.m_display_order);
        }
        );
    }

    public static void SetAutoPop(bool auto_pop = true)
    {
        m_auto_pop = auto_pop;
    }

    public static bool HasPopWindow()
    {
        return m_pop_window_list.Count > 0;
    }

    public static bool HasPopWindow(string name)
    {
        for (int i = 0; i < m_pop_window_list.Count; ++i)
        {
            PopWindowItem tmp_pwi = m_pop_window_list[i];
            if (tmp_pwi.m_plugin_name == name)
            {
                return true;
            }
        }
        return false;
    }

    public static bool SetPopWindowTop(string plugin_name)
    {
        for (int i = 0; i < m_pop_window_list.Count; ++i)
        {
            PopWindowItem tmp_pwi = m_pop_window_list[i];
            if (tmp_pwi.m_plugin_name != plugin_name)
            {
                continue;
            }
            tmp_pwi.m_display_order = 0;
            m_pop_window_list[i] = tmp_pwi;

            SortPopWindow();
            return true;
        }
        return false;
    }

    public static bool SetForcePop(string plugin_name)
    {
        return false;
    }

    /// <summary>
    /// Removes the first item with this name, whatever its m_can_pop or m_force_pop. Unlike
    /// PopWindow, it returns null when no item matches.
    /// </summary>
    public static PopWindowItem PopWindowByName(string name)
    {
        for (int i = 0; i < m_pop_window_list.Count; ++i)
        {
            PopWindowItem pwi = m_pop_window_list[i];
            if (name == pwi.m_plugin_name)
            {
                m_pop_window_list.RemoveAt(i);
                return pwi;
            }
        }
        return null;
    }

    public static PopWindowItem PopWindow()
    {
        PopWindowItem pwi = new PopWindowItem();
        for (int i = 0; i < m_pop_window_list.Count; ++i)
        {
            PopWindowItem tmp_pwi = m_pop_window_list[i];
            // With auto-pop on, every item qualifies; with it off, only m_force_pop items do. The
            // first qualifying item in sorted order whose callback allows it is removed, and
            // blocked items ahead of it stay queued. When none qualifies, a new item with a null
            // name is returned instead of null.
            if ((!m_auto_pop && tmp_pwi.m_force_pop) || m_auto_pop)
            {
                if ((tmp_pwi.m_can_pop != null && tmp_pwi.m_can_pop()) || tmp_pwi.m_can_pop == null)
                {
                    pwi = tmp_pwi;
                    m_pop_window_list.RemoveAt(i);
                    break;
                }
            }
        }
        return pwi;
    }

    public static PopWindowItem TopWindow()
    {
        PopWindowItem pwi = new PopWindowItem();
        for (int i = 0; i < m_pop_window_list.Count; ++i)
        {
            PopWindowItem tmp_pwi = m_pop_window_list[i];
            if ((!m_auto_pop && tmp_pwi.m_force_pop) || m_auto_pop)
            {
                // Uses the same test as PopWindow without removing, so with the list unchanged it
                // names the item PopWindow would take next. The callback runs on every call.
                if ((tmp_pwi.m_can_pop != null && tmp_pwi.m_can_pop()) || tmp_pwi.m_can_pop == null)
                {
                    pwi = tmp_pwi;
                    break;
                }
            }
        }
        return pwi;
    }

    public static bool IsShowingWindow()
    {
        if (m_pop_window_helper != null)
        {
            return m_pop_window_helper.IsShowingWindow();
        }
        return false;
    }

}

/*
 * Runs socket callbacks on Unity's main thread: background code marks a registered SocketItem as
 * ready, and the next Update calls its callback. Each message type has one SocketItem in a static
 * dictionary. SetSocketMsg sets the item's flag, and optionally its param map, under a lock.
 * Update then invokes every flagged callback once and clears the flag. Init must run before the
 * other members, because it creates both the lock and the dictionary.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SocketManagerHelper : MonoBehaviour
{
    static private object this_lock;
    static private Dictionary<int, SocketItem> m_msg_cache;

    static public void AddSocketMsg(SocketItem item)
    {
        int type = item.m_msg_type;
        // A second registration for the same type replaces the first, so only the latest callback
        // is kept.
        if (m_msg_cache.ContainsKey(type))
        {
            m_msg_cache.Remove(type);
        }
        m_msg_cache.Add(type, item);
    }

    static public void SetSocketMsg(int type, bool flag = true, Hashtable map = null)
    {
        lock (this_lock)
        {
            if (m_msg_cache.ContainsKey(type))
            {
                if (map != null)
                {
                    m_msg_cache[type].m_msg_param = map;
                }
                m_msg_cache[type].m_msg_flag = flag;
            }
        }
    }

    static public void Init()
    {
        this_lock = new object();
        m_msg_cache = new Dictionary<int, SocketItem>();
    }

    void Update()
    {
        lock (this_lock)
        {
            foreach (KeyValuePair<int, SocketItem> each in m_msg_cache)
            {
                SocketItem item = each.Value;
                // The flag is cleared before the callback runs, so each SetSocketMsg call leads to
                // at most one call per Update.
                if (item.m_msg_flag)
                {
                    item.m_msg_flag = false;
                    if (item.m_msg_func != null)
                    {
                        item.m_msg_func.Invoke(item.m_msg_param);
                    }
                }
            }
        }
    }
}

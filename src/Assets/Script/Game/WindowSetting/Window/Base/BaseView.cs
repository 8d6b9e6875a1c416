/*
 * Abstract base for a view component: subclasses implement the four lifecycle hooks, and m_param
 * is a keyed table of values that callers fill, clear or replace wholesale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

///<summary>
/// WindowBaseView和SceneBaseView的基类
///</summary>
public abstract class BaseView : MonoBehaviour {

    public Transform m_trans;

    // Base Action
    public abstract void view_init(Hashtable map);
    public abstract void view_uninit(Hashtable map);
    public abstract IEnumerator view_open(Hashtable map);
    public abstract IEnumerator view_close(Hashtable map);
    public Hashtable m_param = new Hashtable();

    /// <summary>
    /// Overwrites any earlier value for the key, where Hashtable.Add alone would throw on a
    /// duplicate.
    /// </summary>
    public void AddParam(object key, object val)
    {
        if (m_param.Contains(key))
        {
            m_param.Remove(key);
        }
        m_param.Add(key, val);
    }

    public void ClearParam()
    {
        m_param.Clear();
    }

    public void SetParam(Hashtable param)
    {
        m_param = param;
    }
}

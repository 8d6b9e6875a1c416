/*
 * Dispatches named actions to controller coroutines and mirrors each one to a view method on the
 * same GameObject. action_execute copies the incoming parameters, stamps them with the action
 * name, resets a per-action table, then runs the coroutine between begin and end broadcasts.
 * Inside an action, AddParam writes into that table, and RenderView turns the action name into a
 * view name and sends the table there. Every helper relies on the stamped name, so they only work
 * on tables that passed through action_execute.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

///<summary>
/// WindowBaseCtl和SceneBaseCtl的基类
///</summary>
public abstract class BaseController : MonoBehaviour {

    public Transform m_trans;

    // Base Action
    public abstract IEnumerator action_init(Hashtable map);
    public abstract IEnumerator action_uninit(Hashtable map);
    public abstract IEnumerator action_open(Hashtable map);
    public abstract IEnumerator action_close(Hashtable map);
    /// <summary>
    /// One parameter table per action name. This table, not the action's own argument, is what view
    /// methods receive: it holds the copied arguments under "action_param" plus every AddParam
    /// value.
    /// </summary>
    private Dictionary<string, Hashtable> m_action_params = new Dictionary<string, Hashtable>();
    /// <summary>
    /// Used with a count of one, so only the first "action" in a name is replaced.
    /// </summary>
    private Regex m_action_regex = new Regex("action");

    private string ACTION_SYSTEM = "controller_current_action";

    /// <summary>
    /// Action协议算法群（主要处理Action协议的基础算法，可以根据需求重写）
    /// </summary>
    protected void RenderView(Hashtable param)
    {
        if (!param.Contains(ACTION_SYSTEM))
        {
            Debuger.LogError("RenderView ERROR! Do not have action.");
            return;
        }
        string cur_action = (string)param[ACTION_SYSTEM];
        string prefix_in_back = "view";
        // For example, action_history_btn becomes view_history_btn, and action_open becomes
        // view_open.
        string view = m_action_regex.Replace(cur_action, prefix_in_back, 1);

        RenderBase(cur_action, view);
    }

    protected void PreRenderView(Hashtable param) 
    {
        if (!param.Contains(ACTION_SYSTEM))
        {
            Debuger.LogError("PreRenderView ERROR! Do not have action.");
            return;
        }
        string cur_action = (string)param[ACTION_SYSTEM];
        string prefix_in_back = "preview";
        string view = m_action_regex.Replace(cur_action, prefix_in_back, 1);

        RenderBase(cur_action, view);
    }

    /// <summary>
    /// 绘制动作
    /// </summary>
    protected void RenderBase(string cur_action, string view) 
    {
        // Throws if no action of this name has passed through action_execute.
        Hashtable cur_action_param = m_action_params[cur_action];

        // A true result from the begin broadcast skips the view call, but the end broadcast below
        // still fires.
        bool closed = MsgManager.Broadcast(transform.name + ":" + view + ":begin", cur_action_param);
        if (!closed)
        {
            try
            {
                // SendMessage reaches every MonoBehaviour on this GameObject that has the method,
                // so the view must share the controller's GameObject. With DontRequireReceiver, a
                // missing method is simply ignored.
                SendMessage(view, cur_action_param, SendMessageOptions.DontRequireReceiver);
            }
            catch (UnityException e)
            {
                Debuger.LogError(e + " RenderView ERROR: " + view);
            }
        }

        MsgManager.Broadcast(transform.name + ":" + view + ":end", cur_action_param);
    }

    /// <summary>
    /// 动作执行器（负责处理前期参数的封装和包装）
    /// </summary>
    public IEnumerator action_execute(Hashtable map) {

        if (m_trans == null)
        {
            m_trans = transform;
        }

        string action = (string)map["action"];
        Hashtable action_param_temp = (Hashtable)map["param"];
        // A shallow copy, so later additions such as the action stamp do not change the caller's
        // table.
        Hashtable action_param = new Hashtable();
        if (action_param_temp != null)
		{
			foreach (DictionaryEntry de in action_param_temp)
			{
				action_param.Add(de.Key, de.Value);
			}
		}

        if (action_param.ContainsKey(ACTION_SYSTEM))
        {
            action_param.Remove(ACTION_SYSTEM);
        }
        action_param.Add(ACTION_SYSTEM, action);

        // 为了支持多个调用的action能够不被其他异步调用action影响而重新赋值
        // 需要为针对不同的action名称，创建一份独立的参数空间
        if (!m_action_params.ContainsKey(action))
        {
            Hashtable new_action = new Hashtable();
            m_action_params.Add(action, new_action);
        }
        // Cleared on every call, so values added by an earlier run of the same action do not leak
        // into this one.
        m_action_params[action].Clear();
        if (!action_param.Contains("module"))
        {
            action_param.Add("module", transform.name.Replace(WindowManager.WINDOW_END, string.Empty));
        }
        if (m_action_params[action].ContainsKey("action_param"))
        {
            m_action_params[action].Remove("action_param");
        }
        m_action_params[action].Add("action_param", action_param);

        Hashtable hash = new Hashtable();
        hash.Add("trans", transform);
        // The window-wide open and close notifications carry only this transform.
        if (action == "action_open" || action == "action_close")
        {
            MsgManager.Broadcast("window_" + action + ":begin", hash);
        }
        bool interrupted = MsgManager.Broadcast(transform.name + ":" + action + ":begin", action_param);
        if (!interrupted)
        {
            // These three are started without waiting, so their end messages can fire before they
            // finish; all other actions are awaited.
            if (action == "action_init" || action == "action_uninit" || action == "action_close")
            {
                StartCoroutine(action, action_param);
            }
            else
            {
                yield return StartCoroutine(action, action_param);
            }
        }
        if (action == "action_open" || action == "action_close")
        {
            MsgManager.Broadcast("window_" + action + ":end", hash);
        }
        MsgManager.Broadcast(transform.name + ":" + action + ":end", action_param);
    }

    public void AddParam(Hashtable param, object key, object val)
    {
        if (!param.Contains(ACTION_SYSTEM))
        {
            Debuger.LogError("AddParam ERROR! Do not have action.");
            return;
        }
        string action = (string) param[ACTION_SYSTEM];
        AddParam(action, key, val);
    }

    private void AddParam(string action, object key, object val)
    {
        // action_execute must already have created the table for this action; otherwise the
        // dictionary lookup throws.
        Hashtable cur_action_param = m_action_params[action];
        if (cur_action_param.Contains(key))
        {
            cur_action_param.Remove(key);
        }
        cur_action_param.Add(key, val);
    }

    public void SetParam(Hashtable param)
    {
        if (!param.Contains(ACTION_SYSTEM))
        {
            Debuger.LogError("ClearParam ERROR! Do not have action.");
            return;
        }
        string action = (string)param[ACTION_SYSTEM];

        // The given table itself becomes the action's table, so later AddParam calls write into it
        // and RenderView sends it to the view.
        m_action_params[action] = param;
    }

    public void ClearParam(Hashtable param)
    {
        if (!param.Contains(ACTION_SYSTEM))
        {
            Debuger.LogError("ClearParam ERROR! Do not have action.");
            return;
        }
        string action = (string)param[ACTION_SYSTEM];
        m_action_params[action].Clear();
    }
}

//-----------------------------------------
//            消息管理类
// 消息的监听与广播，并把"插件:动作"消息派发给插件
//-----------------------------------------

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A static message bus. s_listener_hash keeps, for each message name, listeners that are a plain
/// callback, a callback taking the parameter table, or a forward that rebroadcasts another name.
/// Broadcast first runs the listeners in the order they were added. SendToPlugin then splits a
/// "plugin:action" name and starts that plugin controller's action_execute coroutine. Forwards
/// recurse through Broadcast with their own force flag, and that flag decides whether a closed
/// plugin window may be loaded for the action.
/// </summary>
public class MsgManager
{
	/*
	 * 一个监听：回调函数，或者转发的消息名
	 * */
	class Listener
	{
		/// <summary>
		/// The AddListener overloads set exactly one of m_callback, m_hash_callback or m_action.
		/// Broadcast tests them in the order hash callback, plain callback, then forward.
		/// </summary>
		public Callback m_callback;
		public Callback<Hashtable> m_hash_callback;
		public string m_action;
		/// <summary>
		/// Only forwards use this. It is passed as force when the forward rebroadcasts.
		/// </summary>
		public bool m_force;

		public bool Same(Listener other)
		{
			// Delegates compare equal when they have the same method and target. m_force is left
			// out of the comparison, so adding the same forward again with another isMark only
			// updates the flag.
			return m_callback == other.m_callback && m_hash_callback == other.m_hash_callback && m_action == other.m_action;
		}
	}

	/// <summary>
	/// Maps each message name to its listeners in the order they were added. RemoveListener drops a
	/// name once its list is empty.
	/// </summary>
	static Dictionary<string, List<Listener>> s_listener_hash = new Dictionary<string, List<Listener>>();

	public static void AddListener(string msg, Callback<Hashtable> handler)
	{
		Listener listener = new Listener();
		listener.m_hash_callback = handler;
		AddListener(msg, listener);
	}

	public static void AddListener(string msg, Callback handler)
	{
		Listener listener = new Listener();
		listener.m_callback = handler;
		AddListener(msg, listener);
	}

	/*
	 * 收到msg时转发action消息
	 * isMark   :插件界面不存在时是否加载，关闭时也发(false时只发给打开着或正在打开的界面)
	 * */
	public static void AddListener(string msg, string action, bool isMark = false)
	{
		Listener listener = new Listener();
		listener.m_action = action;
		listener.m_force = isMark;
		AddListener(msg, listener);
	}

	/// <summary>
	/// A listener equal to one already in the list is not added again. A delegate added twice is
	/// therefore stored once, and one RemoveListener call removes it.
	/// </summary>
	static void AddListener(string msg, Listener listener)
	{
		List<Listener> list = null;
		if (!s_listener_hash.TryGetValue(msg, out list))
		{
			list = new List<Listener>();
			s_listener_hash.Add(msg, list);
		}
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].Same(listener))
			{
				list[i].m_force = listener.m_force;
				return;
			}
		}
		list.Add(listener);
	}

	public static void RemoveListener(string msg, Callback<Hashtable> handler)
	{
		Listener listener = new Listener();
		listener.m_hash_callback = handler;
		RemoveListener(msg, listener);
	}

	public static void RemoveListener(string msg, Callback handler)
	{
		Listener listener = new Listener();
		listener.m_callback = handler;
		RemoveListener(msg, listener);
	}

	static void RemoveListener(string msg, Listener listener)
	{
		List<Listener> list = null;
		if (!s_listener_hash.TryGetValue(msg, out list))
		{
			return;
		}
		// Walks backwards so RemoveAt does not shift entries that have not been visited yet.
		for (int i = list.Count - 1; i >= 0; i--)
		{
			if (list[i].Same(listener))
			{
				list.RemoveAt(i);
			}
		}
		if (list.Count == 0)
		{
			s_listener_hash.Remove(msg);
		}
	}

	/*
	 * 广播消息：先通知监听者，再派发给消息名前缀对应的插件
	 * 返回消息是否被中断(没有监听者中断时为false)
	 * */
	public static bool Broadcast(string msg, Hashtable param = null)
	{
		// Public broadcasts always pass force true. A plugin whose window is not open may then be
		// loaded for the action, except for close and uninit.
		return Broadcast(msg, param, true);
	}

	static bool Broadcast(string msg, Hashtable param, bool force)
	{
		// A null or empty name returns before any listener or plugin lookup.
		if (string.IsNullOrEmpty(msg))
		{
			return false;
		}

		List<Listener> list = null;
		if (s_listener_hash.TryGetValue(msg, out list))
		{
			// 回调里可能增删监听，遍历副本
			Listener[] listeners = list.ToArray();
			// 回调可能改动参数(如清空)，转发的消息带广播时的参数
			Hashtable forward_param = param == null ? null : (Hashtable)param.Clone();
			for (int i = 0; i < listeners.Length; i++)
			{
				Listener listener = listeners[i];
				if (listener.m_hash_callback != null)
				{
					// All hash callbacks share this one table. A change made by one is seen by
					// later callbacks and by the plugin dispatch below, but not by forwards.
					listener.m_hash_callback(param);
				}
				else if (listener.m_callback != null)
				{
					listener.m_callback();
				}
				else if (listener.m_action != null)
				{
					// Each forward gets its own shallow clone of the snapshot, so handlers of one
					// forward cannot change another forward's table.
					Broadcast(listener.m_action, forward_param == null ? null : (Hashtable)forward_param.Clone(), listener.m_force);
				}
			}
		}

		// Runs whether or not any listener exists, and after all of them.
		SendToPlugin(msg, param, force);
		return false;
	}

	/*
	 * "插件:动作"派发给插件控制器的action_execute
	 * */
	static void SendToPlugin(string msg, Hashtable param, bool force)
	{
		// Example: "Hero:action_open" has its colon at 4, giving plugin "Hero" and action
		// "action_open". A name with no colon (-1), a leading colon or a trailing colon is
		// dropped.
		int index = msg.IndexOf(':');
		if (index <= 0 || index == msg.Length - 1)
		{
			return;
		}
		string plugin_name = msg.Substring(0, index);
		string action = msg.Substring(index + 1);
		// A second colon, as in the "plugin:action:end" form, keeps the name away from every
		// plugin.
		if (action.IndexOf(':') >= 0)
		{
			return;
		}
		// 动态列表项 "[<参数>]<名>" 的点击：action_[<参数>]<名> -> action__d_<名>，每个参数一个 "_d"（action_[1][2]<名> -> action__d__d_<名>）
		int param_end = action.LastIndexOf(']');
		if (param_end >= 0 && action.StartsWith("action_"))
		{
			string name = action.Substring(param_end + 1);
			int param_num = Util.GetParamList(action.Substring("action_".Length)).Count;
			action = "action_";
			for (int i = 0; i < param_num; i++)
			{
				action += "_d_";
			}
			action += name;
		}

		// The "default" suffix is stripped only when the full name finds no plugin. For example,
		// "Herodefault" falls back to "Hero".
		Plugin plugin = PluginManager.GetPlugin(plugin_name);
		// 气泡窗口上的点击："<插件名>default:action_<按钮>"
		if (plugin == null && plugin_name.EndsWith("default"))
		{
			plugin_name = plugin_name.Substring(0, plugin_name.Length - "default".Length);
			plugin = PluginManager.GetPlugin(plugin_name);
		}
		if (plugin == null)
		{
			return;
		}

		// 未标记(isMark)的监听转发(force为false)只发给打开着或正在打开的界面
		bool only_open = !force;
		// 关闭和卸载不为此加载界面
		if (action == "action_close" || action == "action_uninit")
		{
			force = false;
		}

		BaseController ctl = null;
		// A LUA plugin's controller sits on its window transform. WindowManager looks that
		// transform up by name and is also given the bubble window name. Any other plugin hands
		// out its controller itself.
		if (plugin.GetPluginType() == (int)Plugin.EnumPluginType.LUA)
		{
			// 气泡窗口：<插件名>default_uiwindow
			Transform trans = WindowManager.GetPluginTrans(plugin_name, force, plugin_name + "default" + WindowManager.WINDOW_END);
			if (trans != null)
			{
				ctl = trans.GetComponent<BaseController>();
			}
		}
		else
		{
			ctl = plugin.GetController(force) as BaseController;
		}
		// Without force, the controller must be active in the hierarchy or still opening.
		if (ctl == null || (only_open && !ctl.gameObject.activeInHierarchy && !WindowManager.IsOpening(ctl.transform)))
		{
			return;
		}

		// action_execute receives the action name, which may have been rewritten above, and the
		// same param table the listeners saw, which may be null.
		Hashtable map = new Hashtable();
		map.Add("action", action);
		map.Add("param", param);
		// A Unity coroutine runs at once up to its first yield. Anything after that runs after
		// Broadcast has returned.
		Manager.GetManagerObj().GetComponent<Manager>().StartCoroutine(ctl.action_execute(map));
	}
}

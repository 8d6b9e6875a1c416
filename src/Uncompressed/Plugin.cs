/*
 * Wraps one named plugin of a given kind and gets its controller. The constructor looks up the
 * type named plugin name plus "Ctl" and calls its public static Init if there is one.
 * GetController then returns the UI window's or scene's BaseController, the created instance, or a
 * Lua table.
 */
using LuaInterface;
using System;
using System.Reflection;
using UnityEngine;

public class Plugin
{
	/// <summary>
	/// These values match the int type: UI is 0, SYSTEM 1, LUA 2 and SCENE 3.
	/// </summary>
	public enum EnumPluginType
	{
		UI,
		SYSTEM,
		LUA,
		SCENE
	}

	public static string CONTROLLER_END = "Ctl";

	protected string m_plugin_name;

	private object m_plugin_obj;

	protected int m_plugin_type = -1;

	private string m_init_func_name = "Init";

	public Plugin(string plugin_name, int type, object plugin_obj = null)
	{
		this.m_plugin_name = plugin_name;
		this.m_plugin_type = type;
		if (this.m_plugin_type == 0 || this.m_plugin_type == 3)
		{
			// The type is found by name, so "Shop" looks up the type "ShopCtl".
			Type type2 = Type.GetType(plugin_name + Plugin.CONTROLLER_END);
			if (type2 != null)
			{
				if (type2.GetMethod(this.m_init_func_name) != null)
				{
					type2.InvokeMember(this.m_init_func_name, BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Static, null, null, null);
				}
			}
			else
			{
				Debuger.LogError("[Plugin System not exist.]: " + plugin_name);
			}
		}
		else if (this.m_plugin_type == 1)
		{
			Type type3 = Type.GetType(plugin_name + Plugin.CONTROLLER_END);
			if (type3 != null)
			{
				// SYSTEM plugins keep an instance. A missing type sets the plugin's type to -1.
				this.m_plugin_obj = Activator.CreateInstance(type3);
				if (type3.GetMethod(this.m_init_func_name) != null)
				{
					type3.InvokeMember(this.m_init_func_name, BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Static, null, null, null);
				}
			}
			else
			{
				Debuger.LogError("[Plugin System not exist.]: " + plugin_name);
				this.m_plugin_type = -1;
			}
		}
		else if (this.m_plugin_type == 2)
		{
		}
	}

	public string GetPluginName()
	{
		return this.m_plugin_name;
	}

	public int GetPluginType()
	{
		return this.m_plugin_type;
	}

	public object GetController(bool force)
	{
		if (this.m_plugin_type == 0)
		{
			// force is passed on to the window manager. Returns null when no transform comes back.
			Transform pluginTrans = WindowManager.GetPluginTrans(this.m_plugin_name, force, string.Empty);
			if (null == pluginTrans)
			{
				return null;
			}
			BaseController component = pluginTrans.GetComponent<BaseController>();
			return component;
		}
		else
		{
			if (this.m_plugin_type == 3)
			{
				Transform pluginTrans2 = SceneManager.GetPluginTrans(this.m_plugin_name, force);
				if (null == pluginTrans2)
				{
					return null;
				}
				BaseController component2 = pluginTrans2.GetComponent<BaseController>();
				return component2;
			}
			else
			{
				// On first use, Lua plugins fetch the table named after the plugin and cache it.
				if (this.m_plugin_obj == null)
				{
					LuaTable luaTable = Manager.GameLua.GetLuaTable(this.m_plugin_name);
					this.m_plugin_obj = luaTable;
				}
				return this.m_plugin_obj;
			}
		}
	}
}

/*
 * Registers plugins by name, with at most one plugin per type under each name, and returns the
 * preferred plugin for a name.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class PluginManager : Manager
{
	private static Hashtable s_plugin_table = new Hashtable();

	public static void Init()
	{
		PluginManager.s_plugin_table = new Hashtable();
	}

	public static void UnInit()
	{
		PluginManager.s_plugin_table.Clear();
	}

	public static void RegistPlugin(string plg_name, int type)
	{
		List<Plugin> list = null;
		string key = plg_name;
		if (PluginManager.s_plugin_table.ContainsKey(key))
		{
			list = (List<Plugin>)PluginManager.s_plugin_table[key];
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].GetPluginType() == type)
				{
					Debuger.LogError(string.Concat(new object[]
					{
						"[RegistPlugin]: plugin of this type has exist. ",
						plg_name,
						" , ",
						(Plugin.EnumPluginType)type
					}));
					// A duplicate type is logged and skipped. The existing plugin is kept, and no
					// new Plugin, with its Init call, is built.
					return;
				}
			}
			Plugin item = new Plugin(plg_name, type, null);
			list.Add(item);
			// The list is sorted by descending type, so GetPlugin's list[0] is the highest type.
			// Registering UI (0) and then LUA (2) gives [LUA, UI].
			list.Sort((Plugin a, Plugin b) => b.GetPluginType() - a.GetPluginType());
			PluginManager.s_plugin_table.Remove(key);
			PluginManager.s_plugin_table.Add(key, list);
		}
		else
		{
			Plugin item2 = new Plugin(plg_name, type, null);
			list = new List<Plugin>();
			list.Add(item2);
			PluginManager.s_plugin_table.Add(key, list);
		}
	}

	public static void UnregisterPlugin(string plugin_name, int type = -1)
	{
		try
		{
			// -1 removes every plugin with that name; any other type removes only the first plugin
			// of that type.
			if (type == -1)
			{
				PluginManager.s_plugin_table.Remove(plugin_name);
			}
			else
			{
				// An unknown name gives a null list, and its Count throws. The empty catch turns
				// that into a no-op.
				List<Plugin> list = (List<Plugin>)PluginManager.s_plugin_table[plugin_name];
				for (int i = 0; i < list.Count; i++)
				{
					if (list[i].GetPluginType() == type)
					{
						list.RemoveAt(i);
						break;
					}
				}
			}
		}
		catch
		{
		}
	}

	public static Plugin GetPlugin(string plugin_name)
	{
		if (PluginManager.s_plugin_table.ContainsKey(plugin_name))
		{
			List<Plugin> list = (List<Plugin>)PluginManager.s_plugin_table[plugin_name];
			return list[0];
		}
		// Unknown names return null.
		return null;
	}
}

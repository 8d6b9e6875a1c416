/*
 * Loads icons onto a transform through ResourceManager and falls back to a fixed default icon when
 * the requested one cannot be loaded.
 */
using UnityEngine;
using System;

public class IconUtil
{
	static string m_pkg_name = "dyn_resource_icon";
	static string m_default_icon = "1000-1";
	static string m_bg_default = "1000-1000";

	/// <summary>
	/// A null name is treated as empty. When ResourceManager.LoadIcon returns false, m_default_icon
	/// is loaded with extra arguments, and if the object has a DynamicLoadIcon its texture info is
	/// cached.
	/// </summary>
	public static void LoadIcon(Transform obj, string icon_name)
	{
		if (icon_name == null)
			icon_name = string.Empty;

		if (ResourceManager.LoadIcon(obj, icon_name))
			return;

		ResourceManager.LoadIcon(obj, m_default_icon, String.Empty, true);
		DynamicLoadIcon icon = Util.GetOneWidget<DynamicLoadIcon>(obj);
		if (icon != null)
			icon.CacheTexInfo();
	}

	private static string GetDefaultName(string icon_name)
	{
		if (icon_name.Contains("-"))
		{
			String[] parts = icon_name.Split('-');
			int num = -1;
			int.TryParse(parts[0], out num);
			if (num == -1)
				return icon_name;

			switch (num)
			{
				case 105:
				case 1001:
					return m_bg_default;
				default:
					{
						string prefix = num.ToString();
						for (int i = 0; i < parts.Length - 1; ++i)
						{
							if (i == 0)
							{
								prefix = parts[i];
							}
							else
							{
								prefix = prefix + "-" + parts[i];
							}
						}


						prefix = prefix + "-" + 0;
						bool has_key = AssetUpdateManager.HasAssetKey(prefix);
						if (has_key)
						{
							if (AssetUpdateManager.IsAssetDownloaded(m_pkg_name, prefix+".assetbundle"))
							{
								return prefix;
							}
							else
							{
								return m_default_icon;
							}
						}
						else
						{
							return prefix;
						}
					}
			}
		}
		return icon_name;
    }
}

//-----------------------------------------
//            资源管理类
// 从Resources加载资源、实例化预制体、加载动画和图标
//-----------------------------------------

using System.Collections.Generic;
using System.IO;
using UnityEngine;

using Object = UnityEngine.Object;

/// <summary>
/// Loads assets from Resources through a cache keyed by path, and builds instances, animations and
/// icons on top of Load. Load checks s_asset_hash first and caches only non-null results, so a
/// missing path is retried on every call. LoadInstantiate and LoadAnimation go through Load; UnLoad
/// removes the cache entry and unloads assets that are not GameObjects.
/// </summary>
public class ResourceManager
{
	public static string CLONE_END = "(Clone)";
	static Dictionary<string, Object> s_asset_hash = new Dictionary<string, Object>();

	/*
	 * 加载资源，加载完成时回调call_back
	 * path    :Resources下的路径 eg:prefab/ui/UI_root
	 * */
	public static Object Load(string path, Callback<Object> call_back = null)
	{
		Object asset = null;
		// A null or empty path skips loading and leads to a null result, a warning and
		// call_back(null).
		if (!string.IsNullOrEmpty(path) && !s_asset_hash.TryGetValue(path, out asset))
		{
			asset = Resources.Load(path);
			if (asset != null)
			{
				s_asset_hash.Add(path, asset);
			}
		}
		if (asset == null)
		{
			Debuger.LogWarning("[ResourceManager] asset not exist: " + path);
		}
		if (call_back != null)
		{
			// call_back runs synchronously before the method returns, even with a null asset.
			call_back(asset);
		}
		return asset;
	}

	/*
	 * 加载并实例化预制体，实例与预制体同名
	 * */
	public static GameObject LoadInstantiate(string path)
	{
		GameObject prefab = Load(path) as GameObject;
		if (prefab == null)
		{
			return null;
		}
		GameObject obj = Object.Instantiate(prefab) as GameObject;
		// Removes "(Clone)" so the instance carries the prefab's name; LoadAnimation's Find and
		// SceneManager's "_scene" suffix checks match on that name.
		obj.name = prefab.name.Replace(CLONE_END, string.Empty);
		return obj;
	}

	/*
	 * 在parent下加载动画，已有同名动画时重新显示，加载完成回调call_back
	 * */
	public static void LoadAnimation(Transform parent, string path, Callback call_back = null)
	{
		if (parent == null)
		{
			Debuger.LogError("[LoadAnimation] parent null: " + path);
			return;
		}
		// Looks the child up by the file-name part of path, e.g. "fx/ui/glow" finds child "glow";
		// a match is shown again instead of instantiated again.
		Transform anim = parent.Find(Path.GetFileName(path));
		if (anim == null)
		{
			GameObject obj = LoadInstantiate(path);
			if (obj == null)
			{
				return;
			}
			anim = obj.transform;
			// Assigning parent keeps world position, so the local position and scale are reset
			// afterwards to sit at the parent's origin.
			anim.parent = parent;
			anim.localPosition = Vector3.zero;
			anim.localScale = Vector3.one;
			anim.gameObject.layer = parent.gameObject.layer;
		}
		anim.gameObject.SetActive(true);
		if (call_back != null)
		{
			call_back();
		}
	}

	/*
	 * 给obj加载图标
	 * pkg_name    :图标所在资源包，空为默认包
	 * */
	public static bool LoadIcon(Transform obj, string icon_name, string pkg_name = "", bool is_default = false)
	{
		return IconCtrl.LoadIcon(obj, icon_name, is_default);
	}

	/*
	 * 从本地下载目录加载资源包
	 * */
	public static AssetBundle LoadAssetBundleFormLocal(string pkg_name, string asset_name)
	{
		// For example pkg "ui" and asset "icons" give persistentDataPath/AssetBundles/ui/icons;
		// null is returned when that file does not exist.
		string path = Application.persistentDataPath + "/AssetBundles/" + pkg_name + "/" + asset_name;
		if (!File.Exists(path))
		{
			return null;
		}
		return AssetBundle.LoadFromFile(path);
	}

	/*
	 * 卸载资源
	 * */
	public static void UnLoad(string path)
	{
		Object asset = null;
		if (!s_asset_hash.TryGetValue(path, out asset))
		{
			return;
		}
		s_asset_hash.Remove(path);
		// Resources.UnloadAsset works only on individual assets, not GameObjects, so prefabs are
		// only removed from the cache.
		if (asset != null && !(asset is GameObject))
		{
			Resources.UnloadAsset(asset);
		}
	}
}

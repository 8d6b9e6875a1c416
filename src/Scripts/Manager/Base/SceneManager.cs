//-----------------------------------------
//            场景管理类
// 管理场景插件(FreeMap, WorldMap, ServerMap, DragonScene)的对象和当前场景
//-----------------------------------------

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tracks the scene plugins' root Transforms by plugin name, and the name of the current scene.
/// GetPluginTrans with force instantiates prefab/scene/&lt;name&gt;/&lt;name&gt;_scene, caches it,
/// leaves it inactive and broadcasts &lt;name&gt;/action_init with the transform; the first scene
/// loaded this way becomes current when none is set. UnInit broadcasts action_uninit to every
/// cached plugin before destroying their objects and resetting both statics.
/// </summary>
public class SceneManager : Manager
{
	public static string SCENE_END = "_scene";
	public static string s_scene_path = "prefab/scene/";

	static string s_cur_scene = string.Empty;
	static Dictionary<string, Transform> s_scene_hash = new Dictionary<string, Transform>();

	public static void Init()
	{
		s_cur_scene = string.Empty;
		s_scene_hash.Clear();
	}

	public static void UnInit()
	{
		// Copies the keys first, so a handler that changes s_scene_hash cannot break the loop.
		foreach (var item in new List<string>(s_scene_hash.Keys))
		{
			MsgManager.Broadcast(MsgHelper.Action(item, "action_uninit"), null);
		}
		foreach (var item in s_scene_hash)
		{
			if (item.Value != null)
			{
				// DestroyImmediate removes the objects now rather than at frame end, so nothing of
				// the old session remains after the dictionary is cleared.
				Object.DestroyImmediate(item.Value.gameObject);
			}
		}
		s_scene_hash.Clear();
		s_cur_scene = string.Empty;
	}

	public static string GetCurScene()
	{
		return s_cur_scene;
	}

	public static void SetCurScene(string scene)
	{
		s_cur_scene = scene;
	}

	/*
	 * 当前场景类型(心跳和活动用)：主城为SCENE_TYPE_MAIN_CITY
	 * */
	public static int GetCurSceneType()
	{
		// Only "FreeMap" maps to the main-city type; every other scene, including none, gives 0.
		if (s_cur_scene == "FreeMap")
		{
			return (int)Const.SceneType.SCENE_TYPE_MAIN_CITY;
		}
		return 0;
	}

	/*
	 * 获得场景对象，如果force为true则当场景不存在时会强制加载
	 * plugin_name    :插件名 eg:FreeMap
	 * 资源名          :prefab/scene/FreeMap/FreeMap_scene
	 * */
	public static Transform GetPluginTrans(string plugin_name, bool force = false)
	{
		Transform trans = null;
		// A cached entry whose object was destroyed compares equal to null and falls through, so
		// it is reloaded when force is true.
		if (s_scene_hash.TryGetValue(plugin_name, out trans) && trans != null)
		{
			return trans;
		}
		if (!force)
		{
			return null;
		}

		string obj_name = plugin_name + SCENE_END;
		GameObject obj = ResourceManager.LoadInstantiate(s_scene_path + plugin_name + "/" + obj_name);
		if (obj == null)
		{
			Debuger.LogError("[GetPluginTrans]: scene not exist! : " + plugin_name);
			return null;
		}
		trans = obj.transform;
		trans.localScale = Vector3.one;
		trans.localPosition = Vector3.zero;
		s_scene_hash[plugin_name] = trans;
		// 登录后直接打开的第一个场景(主城)即当前场景
		if (string.IsNullOrEmpty(s_cur_scene))
		{
			s_cur_scene = plugin_name;
		}

		// Left inactive; action_init receives it under "trans".
		obj.SetActive(false);
		Hashtable param = new Hashtable();
		param.Add("trans", trans);
		MsgManager.Broadcast(MsgHelper.Action(plugin_name, "action_init"), param);
		return trans;
	}

	/*
	 * 按钮所在场景的插件名
	 * */
	public static string GetSecneName(Transform trans)
	{
		while (trans != null)
		{
			// Walks up to the first ancestor named with "_scene", e.g. "WorldMap_scene" gives
			// "WorldMap"; Replace removes every "_scene" in the name, not only the suffix.
			if (trans.name.EndsWith(SCENE_END))
			{
				return trans.name.Replace(SCENE_END, string.Empty);
			}
			trans = trans.parent;
		}
		return string.Empty;
	}
}

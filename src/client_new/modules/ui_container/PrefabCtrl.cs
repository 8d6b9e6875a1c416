//-----------------------------------------
//            动态预制体加载
// 场景和界面里按需加载的动画、模型预制体；加载中的父节点挂DynamicLoadPrefab
//-----------------------------------------

using UnityEngine;

/// <summary>
/// Each call below adds another loader component, so several loads can run on one parent at once,
/// and StopLoadPrefab finds them all through GetComponents.
/// </summary>
public class PrefabCtrl
{
	public static string m_pkg_name = "dyn_resource_prefab";   // 预制体资源包
	public static int m_sortting_layer_id_default = 0;          // 加载对象的默认排序层

	/*
	 * 加载预制体实例到parent下，完成后回调
	 * */
	public static void LoadPrefab(Transform parent, string path, Callback<GameObject> call_back)
	{
		// With a null parent nothing loads and call_back is never called, so a caller waiting on
		// it gets no answer.
		if (parent == null)
		{
			return;
		}
		DynamicLoadPrefab loader = parent.gameObject.AddComponent<DynamicLoadPrefab>();
		loader.m_path = path;
		loader.m_call_back = call_back;
		loader.Load();
	}

	/*
	 * 停止parent下未完成的加载
	 * */
	public static void StopLoadPrefab(Transform parent)
	{
		if (parent == null)
		{
			return;
		}
		DynamicLoadPrefab[] loaders = parent.GetComponents<DynamicLoadPrefab>();
		for (int i = 0; i < loaders.Length; i++)
		{
			// The callback is dropped first because Object.Destroy is deferred to the end of the
			// frame, and the component lives until then.
			loaders[i].m_call_back = null;
			Object.Destroy(loaders[i]);
		}
	}

	/*
	 * 加载预制体的一个实例，回调给调用者(失败时为null)
	 * */
	public static void DownloadPrefab(string path, Callback<GameObject> call_back)
	{
		// LoadInstantiate returns the object directly, so call_back runs before this method
		// returns.
		GameObject obj = ResourceManager.LoadInstantiate(path);
		if (call_back != null)
		{
			call_back(obj);
		}
	}
}

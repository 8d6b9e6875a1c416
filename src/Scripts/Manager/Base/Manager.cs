//-----------------------------------------
//            管理器基类
// 管理器对象、插件注册、各管理器的初始化与销毁
//-----------------------------------------

using System.Collections;
using UnityEngine;
using LuaInterface;

/// <summary>
/// Base MonoBehaviour of the managers; it owns the shared host GameObject and the Lua VM as
/// statics. GetManagerObj creates the host once, adds a Manager component and keeps the host across
/// scene loads. ManagerInit creates it first, initialises the managers in a fixed order and then
/// broadcasts system/game_start_load. ManagerUnInit tears the managers down in exactly the reverse
/// order, then PluginManager, stops the host component's coroutines and destroys the host so the
/// next GetManagerObj builds a fresh one.
/// </summary>
public class Manager : MonoBehaviour
{
	public static string MANAGER_NAME = "Manager";
	static GameObject s_manager_obj = null;
	static LuaScriptMgr s_game_lua = null;

	/*
	 * 管理器的宿主对象，各管理器的组件都挂在它上面，切场景不销毁
	 * */
	public static GameObject GetManagerObj()
	{
		if (s_manager_obj == null)
		{
			s_manager_obj = new GameObject(MANAGER_NAME);
			s_manager_obj.AddComponent<Manager>();
			Object.DontDestroyOnLoad(s_manager_obj);
		}
		return s_manager_obj;
	}

	/*
	 * 注册插件
	 * plg_name    :插件名 eg:Login
	 * type        :0 窗口, 1 工具, 2 气泡, 3 场景
	 * */
	public static void RegistPlugin(string plg_name, int type)
	{
		PluginManager.RegistPlugin(plg_name, type);
	}

	public static LuaScriptMgr GameLua
	{
		get
		{
			if (s_game_lua == null)
			{
				s_game_lua = new LuaScriptMgr();
			}
			return s_game_lua;
		}
	}

	/*
	 * 重置lua虚拟机
	 * */
	public static void ResetLua()
	{
		// Later GameLua reads return this new LuaScriptMgr; references taken earlier still point
		// to the previous one.
		s_game_lua = new LuaScriptMgr();
	}

	/*
	 * 初始化各管理器，然后开始加载游戏
	 * */
	public static void ManagerInit()
	{
		GetManagerObj();
		TimerManager.Init();
		DataManager.Init();
		AssetUpdateManager.Init();
		NetProtoBase.Init();
		MusicManager.Init();
		IconCtrl.Init();
		SceneManager.Init();
		WindowManager.Init();

		MsgManager.Broadcast(MsgHelper.Action("system", "game_start_load"), new Hashtable());
	}

	/*
	 * 销毁各管理器（重新加载游戏前）
	 * */
	public static void ManagerUnInit()
	{
		WindowManager.UnInit();
		SceneManager.UnInit();
		IconCtrl.UnInit();
		MusicManager.UnInit();
		NetProtoBase.UnInit();
		AssetUpdateManager.UnInit();
		DataManager.UnInit();
		TimerManager.UnInit();
		PluginManager.UnInit();

		if (s_manager_obj != null)
		{
			Manager manager = s_manager_obj.GetComponent<Manager>();
			if (manager != null)
			{
				manager.StopAllCoroutines();
			}
			Object.Destroy(s_manager_obj);
			// Unity's Destroy takes effect at frame end; clearing the static makes GetManagerObj
			// build a new host immediately.
			s_manager_obj = null;
		}
	}
}

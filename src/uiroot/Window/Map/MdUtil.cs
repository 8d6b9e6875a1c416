/*
 * Static helpers for switching scenes, checking map targets, closing windows and deciding whether
 * a popup may show now. Each SwitchTo method fills a four-entry list of Hashtables and hands it to
 * SwitchScene. SwitchScene reads entry 1 for the target scene's open action, entry 2 for Main and
 * entry 3 for Hero. The validating overloads test the server and the coordinate first; on failure
 * they open the Error window with one shared message instead of switching.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class MdUtil
{
	public MdUtil()
	{
	}
	/// <summary>
	/// On a change of scene it reads entry 1 and either entry 2 or entry 3, and otherwise only
	/// entry 1, so callers always pass four entries.
	/// </summary>
	private static void SwitchScene(string new_scene, List<Hashtable> action_param, bool need_cloud = false)
	{
		List<string> action_list = new List<string>();
		List<string> action_close_list = new List<string>();
		List<Hashtable> action_param_list = new List<Hashtable>();
		string old_scene = SceneManager.GetCurScene();
		Hashtable hash_param = new Hashtable();
		// Set before any window closes or broadcast goes out, so GetCurScene returns the new scene
		// from here on.
		SceneManager.SetCurScene(new_scene);
		// Staying in the same scene without need_cloud closes nothing and only re-sends the
		// scene's open action with entry 1. For example, SwitchToWorldMap(10, 20) while already on
		// WorldMap re-sends WorldMap's open with cur_coord (10, 20).
		if(old_scene != new_scene || need_cloud)
		{
			// Leaving or entering DragonScene removes windows through RemoveAllWindow; any other
			// change only closes them through CloseAllWindow.
			if (old_scene == "DragonScene" || new_scene == "DragonScene")
			{
				MdUtil.RemoveAllWindow();
			}
			else
			{
				MdUtil.CloseAllWindow();
			}
			// action_param_list runs parallel to action_list, with one parameter table per open
			// action.
			action_close_list.Add(MsgHelper.Action(old_scene, "action_close"));
			action_list.Add(MsgHelper.Action(new_scene, "action_open"));
			action_param_list.Add(action_param[1]);

			// Entering DragonScene closes Main and opens Hero with entry 3. Any other target
			// closes Hero and opens Main with entry 2; for FreeMap, that entry carries scene_type
			// MAIN_SCENE.
			if (new_scene == "DragonScene")
			{
				action_close_list.Add(MsgHelper.Action("Main", "action_close"));
				action_list.Add(MsgHelper.Action("Hero", "action_open"));
				action_param_list.Add(action_param[3]);
			}
			else
			{
				action_list.Add(MsgHelper.Action("Main", "action_open"));
				action_close_list.Add(MsgHelper.Action("Hero", "action_close"));
				action_param_list.Add(action_param[2]);
			}
			hash_param.Add("action_list", action_list);
			hash_param.Add("action_close_list", action_close_list);
			hash_param.Add("action_param_list", action_param_list);
			hash_param.Add("new_scene", new_scene);
			// Only the Cloud window's open is broadcast here; the close and open actions travel to
			// it as lists inside hash_param.
			MsgManager.Broadcast(MsgHelper.Action("Cloud", "action_open"), hash_param);
		}
		else
		{
			MsgManager.Broadcast(MsgHelper.Action(new_scene, "action_open"), action_param[1]);
		}
	}

	public static void SwitchToMainScene()
	{
		List<Hashtable> action_param = new List<Hashtable>();
		action_param.Add(new Hashtable());
		action_param.Add(new Hashtable());
		
		Hashtable param_hash = new Hashtable();
		param_hash.Add("scene_type", (int)SceneType.MAIN_SCENE);
		action_param.Add(param_hash);
		action_param.Add(new Hashtable());
		SwitchScene("FreeMap", action_param);
	}

	/// <summary>
	/// Checks nothing itself: the defaults 0, 0 fall outside CheckCoordVaild's range. Two int
	/// arguments pick this overload, and three pick the validating one that takes a server id.
	/// </summary>
	public static void SwitchToWorldMap(int x = 0, int y = 0, bool open_tip = false, bool offs_center = true, bool need_cloud = false)
	{
		List<Hashtable> action_param = new List<Hashtable>();
		action_param.Add(new Hashtable()); 

		Hashtable param_hash = new Hashtable();
		param_hash.Add("cur_coord", new Coord(x, y));
		param_hash.Add("offs_center", offs_center);
		param_hash.Add("open_tip", open_tip);
		action_param.Add(param_hash);

		Hashtable param_hash2 = new Hashtable();
		param_hash2.Add("scene_type", (int)SceneType.WORLD_SCENE);
		action_param.Add(param_hash2);
		action_param.Add(new Hashtable());

		SwitchScene("WorldMap", action_param, need_cloud);
	}

	public static void SwitchToServerMap(int x, int y)
	{
		List<Hashtable> action_param = new List<Hashtable>();
		action_param.Add(new Hashtable()); 
		
		Hashtable param_hash = new Hashtable();
		// A coordinate is sent only when both parts are non-zero, so (0, 5) opens ServerMap with
		// no cur_coord.
		if(x != 0 && y != 0)
		{
			param_hash.Add("cur_coord", new Coord(x, y));
		}
		action_param.Add(param_hash);
		
		Hashtable param_hash2 = new Hashtable();
		param_hash2.Add("scene_type", (int)SceneType.CHANNEL_SCENE);
		action_param.Add(param_hash2);
		action_param.Add(new Hashtable());
		
		SwitchScene("ServerMap", action_param);
	}
	
	/// <summary>
	/// A call with no arguments picks this overload, and -1 means the id from UserData.GetServerId.
	/// </summary>
	public static bool SwitchToServerMap(int k = -1)
	{
		bool ret = true;
		if (k == -1) {
			k = UserData.GetServerId ();
		}
		Coord server_center = ServerModel.GetTileBySvrId(k).m_tile_coord;
		// Same test as CheckSvrIdVaild: a server whose tile sits at (0, 0) gets the coordinate
		// error and false. A centre with one zero part, such as (5, 0), passes here but reaches
		// ServerMap without cur_coord.
		if (server_center.m_x == 0 && server_center.m_y == 0)
		{
			SetErrorWindow(GetCoordErrorDesc());
			ret = false;
		}
		else
		{
			SwitchToServerMap(server_center.m_x, server_center.m_y);
		}
		return ret;
	}

	/// <summary>
	/// open_tip and offset_center default to true and false here, the opposite of the
	/// coordinate-only overload.
	/// </summary>
	public static bool SwitchToWorldMap (int k, int x, int y, bool open_tip = true, bool offset_center = false)
	{
		bool ret;
		// CheckVaild opens the Error window itself on failure, because open_err defaults to true.
		if (CheckVaild (k, x, y))
		{
			int server_svr_id = MapModel.GetMapSvrId();
			bool need_update = false;
			// For a server other than the map's, the new id is stored first and the manor request
			// goes out without waiting for a reply. need_update then forces the cloud switch even
			// when WorldMap is already open.
			if(server_svr_id != k)
			{
				MapModel.SetMapSvrId(k);
				MdNetParam net_param = ManorModel.RequestManorInfo(2500600);
				NetProtocol.AsyncRequest(net_param);
				need_update = true;
			}
			SwitchToWorldMap(x, y, open_tip, offset_center, need_update);
			ret = true;
		}
		else 
		{
			ret = false;
		}

		return ret;
	}

	public static void SwitchToDargonScene()
	{
		List<Hashtable> action_param = new List<Hashtable>();
		action_param.Add(new Hashtable());
		action_param.Add(new Hashtable());
		action_param.Add(new Hashtable());
		action_param.Add(new Hashtable());
		SwitchScene("DragonScene", action_param);
	}

	public static bool CheckCoordVaild(int x, int y, bool include_odd_even = false)
	{
		// Inclusive ranges: x from 1 to 500, y from 1 to 1200. With include_odd_even the sum must
		// also be even, so (3, 5) passes and (3, 4) fails.
		bool ret = (x <= 500) && (x >= 1) && (y <= 1200) && (y >= 1);
		if (include_odd_even)
		{
			ret = ret && ((x + y) % 2 == 0 );
		}
		return ret;
	}

	public static bool CheckSvrIdVaild(int k)
	{
		// Only a (0, 0) centre fails; (0, 5) counts as valid.
		Coord server_center = ServerModel.GetTileBySvrId(k).m_tile_coord;
		if (server_center.m_x == 0 && server_center.m_y == 0)
		{
			return false;
		}
		return true;
	}

	public static string GetCoordErrorDesc()
	{
		string content = DocmData.GetErrorDesc(10155);
		return content;
	}

	public static bool CheckVaild(int k, int x, int y, bool open_err = true)
	{
		bool ret = true;
		// The server is checked first and the coordinate only when it passes. Parity is never
		// checked here, and at most one Error window opens.
		if (!CheckSvrIdVaild(k))
		{
			ret = false;
		}
		else if (!CheckCoordVaild(x, y))
		{
			ret = false;
		}
		if (!ret && open_err)
		{
			SetErrorWindow(GetCoordErrorDesc());
		}
		return ret;
	}

	static void SetErrorWindow(string content)
	{
		Hashtable hash_param = new Hashtable();
		hash_param.Add("content", content);
		MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash_param);
	}

	public static void SelectCenterChild(Coord center)
	{
		MapBlockControl.SetSelectedChild(CityModel.CoordToId(center));
	}

	public static Hashtable CallBackHash(string action, Hashtable param)
	{
		// Wraps param in a one-entry table keyed by the action: ("X", p) gives { "X": p }.
		Hashtable sucess_callback = new Hashtable();
		sucess_callback.Add(action, param);
		return sucess_callback;
	}

	public static void CloseAllWindow(string not_close_window = "")
	{
		List<string> window_list = new List<string>();
		// The list names the windows to spare, as not_close_window joins it; Train_uiwindow is
		// spared only while a guide runs.
		if (GuideModel.IsGuideing())
		{
			window_list.Add("Train_uiwindow");
		}
		window_list.Add("Main_uiwindow");	
		window_list.Add("MainMetro_uiwindow");		
		window_list.Add("Hero_uiwindow");	
		
		window_list.Add("Login_uiwindow");
		window_list.Add("NewHandGuide_uiwindow");	
		window_list.Add("QuestGuide_uiwindow");
		window_list.Add("Effect_uiwindow");
		window_list.Add("Edit_uiwindow");
		window_list.Add("Maintain_uiwindow");
		window_list.Add("Tip_uiwindow");
		window_list.Add("GuideWarning_uiwindow");

		// A null or empty name adds nothing; any other name is added as given, with no suffix
		// appended.
		if(!string.IsNullOrEmpty(not_close_window))
		{
			window_list.Add(not_close_window);
		}
		WindowManager.CloseAllWindow(window_list);
	}

	public static void RemoveAllWindow(List<string> not_remove_list = null)
	{
		// The caller's list is changed: the six names are appended to it, so passing the same list
		// twice repeats them. Fewer windows are spared than in CloseAllWindow; Login_uiwindow, for
		// example, is not.
		if (not_remove_list == null)
		{
			not_remove_list = new List<string>();
		}
		not_remove_list.Add("Main_uiwindow");	
		not_remove_list.Add("MainMetro_uiwindow");	
		not_remove_list.Add("Hero_uiwindow");
		not_remove_list.Add("Effect_uiwindow");
		not_remove_list.Add("Tip_uiwindow");
		not_remove_list.Add("QuestGuide_uiwindow");
		WindowManager.RemoveAllWindow(not_remove_list);
	}
	
	public static void CloseOtherMapWindow(string not_close_window_name = null)
	{
		List<string> map_object_window_list = new List<string>()
		{
			"WorldmapTile",
			"MapMonster",
			"ThroneMap",
			"MapNest",
			"MonsterHelp",
			"NestHelp",
		};
		
		// Pool keys are window names followed by WindowManager.WINDOW_END, so only listed windows
		// found in the pool get a close broadcast. A null name closes every one found.
		Dictionary<string, UnityEngine.Transform> active_window_list = WindowManager.s_window_pool.GetObjectHash();
		for (int i = 0; i < map_object_window_list.Count; i ++)
		{
			if (not_close_window_name != map_object_window_list[i] && active_window_list.ContainsKey(map_object_window_list[i] + WindowManager.WINDOW_END))
			{
				MsgManager.Broadcast(MsgHelper.Action(map_object_window_list[i], "action_close"), new Hashtable());
			}
		}
	}

	public static void IapMail()
	{
		System.DateTime start_time = new System.DateTime(1970, 1, 1);
		start_time = start_time.AddSeconds(TimerManager.GameTime());

		string address = MailModel.GetChargeMailAddress( UserData.GetServerId());
		HelpItem mail = MailModel.GetChargeMailInfo();
		string iap_content = string.Empty;
		string content = string.Empty;
		// The mail body is the charge-mail text plus a newline; the purchase brief goes,
		// encrypted, under label 46076 in "iap_content".
		content += mail.m_content + "\n";
		iap_content = IapModel.GetIapBoughtBrief(1);
		
		string temp = DocmData.GetLabel(46076) + "\n" + ExternalLib.EncryptString(iap_content);

		Hashtable param = new Hashtable();
		List<string> texture = new List<string>();

		param.Add("type", 4);
		param.Add("uid", 1);
		param.Add("content", content);
		param.Add("iap_content", temp);
		// call_back and call_back_param hand MailWrite the Mail window's open action with status
		// 0.
		param.Add("call_back", MsgHelper.Action("Mail", "action_open"));
		Hashtable call_back_param = new Hashtable();
		call_back_param.Add("status", 0);
		param.Add("call_back_param", call_back_param);
		MsgManager.Broadcast(MsgHelper.Action("MailWrite", "action_open"), param);
	}

	public static void IapPromoteServerPurchaseFail()
	{
		Hashtable hash_param = new Hashtable();
		string content = DocmData.GetErrorDesc(10014);
		hash_param.Add("content", content);
		// Status 2 with retry and mail actions that point back at IapPromote; the next method does
		// the same for IapPromoteDefaultMore.
		hash_param.Add("status", 2);
		hash_param.Add("retry", MsgHelper.Action("IapPromote", "action_retry"));
		hash_param.Add("mail", MsgHelper.Action("IapPromote", "action_mail"));
		MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash_param);
	}
	
	public static void IapPromoteDefaultMorePurchaseFail()
	{
		Hashtable hash_param = new Hashtable();
		string content = DocmData.GetErrorDesc(10014);
		hash_param.Add("content", content);
		hash_param.Add("status", 2);
		hash_param.Add("retry", MsgHelper.Action("IapPromoteDefaultMore", "action_retry"));
		hash_param.Add("mail", MsgHelper.Action("IapPromoteDefaultMore", "action_mail"));
		MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash_param);
	}

	public static void ConsumeRemind(string call_back, string content, Hashtable call_back_param = null, string title = "", string left_lb = "", string right_lb = "")
	{
		// Only an empty title is replaced by label 16021; a null title passes through as null.
		if (title == string.Empty)
		{
			title = DocmData.GetLabel(16021);
		}
		if (call_back_param == null)
		{
			call_back_param = new Hashtable();
		}
		Hashtable hash = new Hashtable();
		// Only the right button gets a callback; empty button labels are passed on as empty
		// strings.
		hash.Add("right_callback", call_back);
		hash.Add("call_back_param", call_back_param);
		hash.Add("title", title);
		hash.Add("content", content);
		hash.Add("button_num", 2);
		hash.Add("left_btn_lb", left_lb);
		hash.Add("right_btn_lb", right_lb);
		MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_open"), hash);
	}

	public static bool CanPopWindow()
	{
		// True only after login, with no guide of either kind, no age change and none of six
		// windows active. The checks stop at the first one that fails.
		bool res =  DataManager.LoginOver && !GuideModel.IsGuideing()&& !CityModel.IsAgeChanging() && !GuideModel.IsNotForceGuideing()
			&& !WindowManager.GetAtive("AgeEffect") && !WindowManager.GetAtive("QuestGuide") && !WindowManager.GetAtive("NewHandGuide") && !WindowManager.GetAtive("GuideWarning") && !WindowManager.GetAtive("GiftOpenSuc") && !WindowManager.GetAtive("GiftAnim");

		return res;
	}

	public static bool IsOnlyMainSceneOpen()
	{
		string scene = SceneManager.GetCurScene();

		// Outside FreeMap the answer is false, with no further checks.
		if (scene != "FreeMap")
			return false;

		return DataManager.LoginOver && !GuideModel.IsGuideing()&& !CityModel.IsAgeChanging() && !GuideModel.IsNotForceGuideing()
				&& WindowManager.IsOnlyMainSceneOpen();
	}

	public static bool CanPopIapWindow()
	{
		// Needs an IAP promotion, checks only QuestGuide among the windows, and skips the
		// non-forced guide check.
		return DataManager.LoginOver && IapPromoteModel.HasIapPromote() && !GuideModel.IsGuideing()
			&& !CityModel.IsAgeChanging() && !WindowManager.GetAtive("QuestGuide") ;
	}

	public static void RequestUpdate()
	{
		// Three requests go out back to back without waiting, so the order of their replies is not
		// set here.
		MdNetParam net_param = IapPromoteModel.RequestIapPromote();
		NetProtocol.AsyncRequest(net_param);
		
		net_param = ChatModel.RequestGetMessage(true);
		NetProtocol.AsyncRequest(net_param);
		
		net_param = EventModel.RequestAllEventInfo();
		NetProtocol.AsyncRequest(net_param);
	}

	public static bool CanPopBountyRewardWindow()
	{
		// Unlike CanPopWindow, there is no age-change check, and the Iap and IapPromotedefault
		// windows also block.
		return DataManager.LoginOver && !GuideModel.IsGuideing() 
			&& !WindowManager.GetAtive("AgeEffect") && !WindowManager.GetAtive("QuestGuide") 
				&& !WindowManager.GetAtive("NewHandGuide") && !WindowManager.GetAtive("GuideWarning") && !WindowManager.GetAtive("Iap") && !WindowManager.GetAtive("IapPromotedefault");
	}

	public static bool CanPopSpGuideWindow()
	{
		// As CanPopBountyRewardWindow, plus the age-change check.
		return DataManager.LoginOver && !GuideModel.IsGuideing()
			&& !CityModel.IsAgeChanging()
			&& !WindowManager.GetAtive("QuestGuide")
				&& !WindowManager.GetAtive("AgeEffect") && !WindowManager.GetAtive("NewHandGuide") && !WindowManager.GetAtive("GuideWarning") && !WindowManager.GetAtive("Iap") && !WindowManager.GetAtive("IapPromotedefault");
	}

}

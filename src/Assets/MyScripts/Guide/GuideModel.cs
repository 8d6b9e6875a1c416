/*
 * Fakes server replies for the tutorial by editing DataManager's cached server tables instead of
 * sending the request. HandleRequest sends each command to a handler that changes the action list,
 * city list, player, login, task, bag or tips tables, then calls UpdateTable so listeners refresh.
 * PrepareGuid applies a guide stage's requirement data and empties the action lists.
 * HandleLoginGet is the repeated tick that moves the single pending action forward or completes it
 * once its end time has passed. GetCurStageIndex picks the active stage from the guide trigger
 * table and recomputes only when svr_login's sequence number grows. Most handlers assume one city
 * at index 0 and at most one action.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
/// <summary>
/// Every member is static, so the state is shared across the process and callers never need a
/// component instance. Init is the only reset point for that shared state.
/// </summary>
public class GuideModel : MonoBehaviour {
	/// <summary>
	/// 是否引导中由服务器来根据引导阶段判断是否正在引导中，这样是为了当引导进行到一半的时候重启游戏也能够
	/// 进入相应的引导状态，但是跟随引导阶段的变动而进行相应的引导内容，如果通过user_data来保存这样的值是
	/// 无法满足我们的这个需求的，比如最开始的时候我们可以通过一些代码来控制是否进入引导状态，但是当引导进行
	/// 到中途的时候如果重启游戏，那么我们通过user_data保存的一些常数值将会导致我们无法引导完完整的流程。
	/// </summary>
	/// <returns><c>true</c>, if guideing was ised, <c>false</c> otherwise.</returns>
	static bool m_is_not_force_guiding = false;
	/// <summary>
	/// Last svr_login sequence number that GetCurStageIndex acted on. Starting at -1 makes the
	/// first call recompute whenever the table's sequence number is 0 or higher, instead of
	/// returning the cached stage.
	/// </summary>
	static long m_svr_seq_num = -1;

	/// <summary>
	/// Clears the force-guide flag and both stage caches. After this the next GetCurStageIndex
	/// always rescans the trigger table rather than reusing a stage found for a previous account.
	/// </summary>
	public static void Init() {
		m_is_not_force_guiding = false;
		m_svr_seq_num = -1;
		m_last_stage_index = 0;
	}

	/// <summary>
	/// A guide counts as active whenever GetCurStageIndex yields a nonzero id. 0 is what that
	/// method returns when no trigger is both unclaimed and satisfied, so there is no separate
	/// stored flag to keep in sync.
	/// </summary>
	public static bool IsGuideing() {
		int cur_stage_index = GetCurStageIndex();
		if (cur_stage_index == 0)
			return false;
		return true;
	}
	/// <summary>
	/// 是否是新账户 必须在玩家请求后才能用
	/// </summary>
	/// <returns><c>true</c>, if new user was ised, <c>false</c> otherwise.</returns>
	public static bool IsNewUser(){
		// Only the exact value 0 counts as new. Any other id, including a negative one, is treated
		// as an existing account.
		return UserData.GetUserId()==0;
	}
	public static void SetNotForceGuideing(bool guiding) {
		// The flag is only stored here. Init resets it, and this class reads it back only through
		// IsNotForceGuideing, so any behaviour tied to it is decided by callers.
		m_is_not_force_guiding = guiding;
	}
	
	public static bool IsNotForceGuideing() {
		return m_is_not_force_guiding;
	}
	/// <summary>
	/// 在每一次请求到来的时候不会只进行存储的，而且还需要根据引导内容修改页面资源，这样
	/// 当进行引导的时候玩家并不会对处于引导阶段的东西不满意。
	/// </summary>
	/// <param name="guid_id">Guid identifier.</param>
	public static void PrepareGuid(int guid_id) {
		// The requirement table is keyed by the guide id as a string. When it has no entry for
		// this id, nothing is prepared and no table is cleared, but the task status broadcast at
		// the end is still sent.
		JSONObject require_data = OpData.GetGuidRequirement();
		if(JSONObject.IsValid(require_data) && require_data.HasField(guid_id.ToString())){
			// PrepareGuidData runs while the four action tables still hold their previous
			// contents. For guide ids 2 to 5 it reads pending BUILD_UPGRADE actions through
			// ActionModel to finish the matching building, so it comes before the tables are
			// replaced with empty objects.
			PrepareGuidData(require_data[guid_id.ToString()],guid_id);
			//删除关注界面的任务
			DataManager.SetTable("svr_action_list",new JSONObject(JSONObject.Type.OBJECT));
			DataManager.SetTable("svr_al_action_list",new JSONObject(JSONObject.Type.OBJECT));
			DataManager.SetTable("svr_al_p_action_list",new JSONObject(JSONObject.Type.OBJECT));
			DataManager.SetTable("svr_p_action_list",new JSONObject(JSONObject.Type.OBJECT));

			// The hashtable carrying close=true is passed only to the progress-status broadcast
			// below, after the refreshed tables are in place.
			Hashtable param = new Hashtable();
			param.Add("close", true);
			// Refreshes run after every SetTable, so listeners see the emptied action list
			// together with the resources, buildings and gems PrepareGuidData wrote into
			// svr_city_list and svr_login.
			DataManager.UpdateTable("svr_action_list");
			DataManager.UpdateTable("svr_city_list");
			DataManager.UpdateTable("svr_login");
			MsgManager.Broadcast(MsgHelper.Action("Main", "action_refresh_progress_status"),param);
		}
        // Sent for every guide id, whether or not the requirement table had an entry for it.
        MsgManager.Broadcast(MsgHelper.Action("Main", "action_update_task_status"), null);
	}
	
	/// <summary>
	/// 当引导完成的时候我们需要将引导过的添加到服务器的发送队列里面去并且记录最后发送的阶段，这样当玩家重新
	/// 登陆的时候将会回到这个阶段，可以有效防止引导过程被打断的问题，在引导进行完整的这样的阶段的暂存可以被删除。
	/// </summary>
	/// <param name="param">Net params.</param>
	public static bool HandleRequest(NetParam param){
		// Starts as true; only the default case below clears it, so any recognised command reports
		// success even if its handler changed nothing.
		bool success = true;
		// A NetParam that is not an MdNetParam makes this cast throw InvalidCastException before
		// any error code is recorded.
		MdNetParam net_param = (MdNetParam)param;
		string cmd = net_param.m_command;
		// Each case changes the local tables the way a reply to that command would, so the rest of
		// the client reads the result from DataManager as usual. An unrecognised command touches
		// no table.
		switch (cmd)
		{
		case "item_buy_and_use":
			// item_buy_and_use passes is_use false, so HandleUseItem applies the effect without
			// taking one from the bag. item_use below passes true, so DescItem takes one away.
			HandleUseItem(net_param, false);
			break;
		case "item_use":
			HandleUseItem(net_param, true);
			break;
		case "free_speed_up":
			// free_speed_up and gem_speed_up both finish the pending action at once.
			// HandFreeSpeedUp also empties finished_task and broadcasts action_waiting_task_over,
			// while HandleSpeedUp does neither.
			HandFreeSpeedUp(net_param);
			break;
		case "gem_speed_up":
			HandleSpeedUp(net_param);
			break;
		case "building_upgrade":
			HandleBuild(net_param);
			break;
		case "troop_train":
			HandleTrain(net_param);
			break;
		case "research_upgrade":
			HandleResearch(net_param);
			break;
		case "knight_assign":
			HandleAssignKnight(net_param);
			break;
		case "login_get":
			// login_get ignores the request's parameters. HandleLoginGet works only from the
			// stored action list and the game clock.
			HandleLoginGet();
			break;
		case "task_clear_flag":
			HandleTaskClearFlag(net_param);
			break;
		case "player_level_up":
			HandlePlayerLevelUp(net_param);
			break;
		case "skill_upgrade":
			HandleSkillUpgrade(net_param);
			break;
		case "map_get":
			HandleMapGet(net_param);
			break;
		case "march_occupy":
			HandleMarchOccupy(net_param);
			break;
		case "remove_obstacle":
			HandleRemoveObstacle(net_param);
			break;
		case "age_upgrade":
			HandleAgeUpgrade(net_param);
			break;
		case "quest_claim":
			HandleQuestClaim(net_param);
			break;
		case "open_task_window":
			HandleClearTaskNotiFlag(net_param);
			break;
		default:
			success = false;
			break;
		}
		if (success)
		{
			// The code is stored against the request's sequence number: 0 for a handled command
			// and -1 for one with no case.
			NetProtoBase.SetErrCode(net_param.m_seq_num, 0);
		}
		else
		{
			NetProtoBase.SetErrCode(net_param.m_seq_num, -1);
		}
		// Only these five commands get their success or failure callback called here. For every
		// other command this method never calls m_suc_callback or m_fail_callback.
		if (net_param.m_command == "open_task_window" || net_param.m_command == "quest_claim" || net_param.m_command == "free_speed_up" ||net_param.m_command == "item_use" ||net_param.m_command == "item_buy_and_use")
		{
			NetOverCallBack(param);
		}
		// false only when the command matched no case.
		return success;
	}

	/// <summary>
	/// Calls at most one of the two callbacks: the success one when m_err_code is 0, the failure
	/// one otherwise. A null callback is skipped without error.
	/// </summary>
	static void NetOverCallBack(NetParam param)
	{
		if (param.m_err_code == 0)
		{
			Hashtable massage = new Hashtable();
			massage.Add("net_param", param);
			if (param.m_suc_callback != null)
			{
				param.m_suc_callback(param);
			}
		}
		else
		{
			Hashtable massage2 = new Hashtable();
			massage2.Add("net_param", param);
			if (param.m_fail_callback != null)
			{
				param.m_fail_callback(param);
			}
		}
	}

	/// <summary>
	/// Removes every copy of the claimed quest id from top_quest_list_to_claim by rebuilding the
	/// array, keeping the other ids in order. For example [5, 8, 5] with quest 5 claimed becomes
	/// [8].
	/// </summary>
	public static void HandleQuestClaim(MdNetParam param)
	{
		// key0 must hold a boxed int. Unboxing a long or any other type into int throws
		// InvalidCastException.
		int quest_id = (int)param.m_params["key0"];

		JSONObject svr_quest = DataManager.GetTable("svr_quest").m_data;
		JSONObject top_quest_list_to_claim = svr_quest["top_quest_list_to_claim"];
		JSONObject new_top_list = new JSONObject(JSONObject.Type.ARRAY);
		// A missing or invalid list still results in an empty array being written below, so the
		// field always exists after a claim.
		if(JSONObject.IsValid(top_quest_list_to_claim)){
			for(int i = 0,list_count = top_quest_list_to_claim.list_count;i<list_count;i++){
				// Entries are read as long through .l and cut down to int before the comparison,
				// matching how new entries are rebuilt.
				if(quest_id != (int)(top_quest_list_to_claim[i].l)){
					new_top_list.Add(new JSONObject((int)top_quest_list_to_claim[i].l));
				}
			}
		}
		svr_quest.SetField("top_quest_list_to_claim",new_top_list);
		DataManager.SetTable("svr_quest",svr_quest);
		DataManager.UpdateTable("svr_quest");
	}

	/// <summary>
	/// Sets overall_status in svr_task to NOT_NEW and leaves the rest of the task data as it was.
	/// </summary>
	public static void HandleClearTaskNotiFlag(MdNetParam param)
	{
        Debug.Log("HandleClearTaskNotiFlag");

        JSONObject task = DataManager.GetTable("svr_task").m_data;
        task.SetField("overall_status", new JSONObject((int)(TASK_OVERALL_STATUS.NOT_NEW)));
		DataManager.SetTable("svr_task", task);
		DataManager.UpdateTable("svr_quest");
	}
	
	//用于直接完成任务
	public static void FinishQuestId(int quest_id){
		JSONObject svr_quest = DataManager.GetTable("svr_quest").m_data;
		JSONObject new_top_list = svr_quest["top_quest_list_to_claim"];
		new_top_list.Add(new JSONObject(quest_id));
		svr_quest.SetField("top_quest_list_to_claim",new_top_list);
		DataManager.SetTable("svr_quest",svr_quest);
		DataManager.UpdateTable("svr_quest");
	}
	/// <summary>
	/// Raises the player's age by one, then replaces every building whose attribute m_type is 0
	/// with the building that has the same function type for the new age, at level 1. For example,
	/// at age 2 becoming 3, a building at position "7" with m_type 0 becomes
	/// GetBuildingAttributeByAge(its function type, 3) at level 1. Buildings with any other m_type
	/// are left untouched.
	/// </summary>
	public static void HandleAgeUpgrade(MdNetParam param)
	{
		DataTable player_info_data = DataManager.GetTable("svr_player");
		// The sequence number is raised on the svr_player DataTable object itself; SetTable below
		// receives only the JSON, as in the other player handlers here.
		player_info_data.m_seq_num += 1;
		JSONObject player_info = player_info_data.m_data;
		long player_age = player_info["age"].l+1;
		player_info.SetField("age", new JSONObject(player_age));
		// utime is stamped with the current game time alongside the age change.
		player_info.SetField("utime", new JSONObject(TimerManager.GameTime()));
		DataManager.SetTable("svr_player", player_info, null, null);
		//(City&&town)=>(city&&town),(progress,actionlist,citylist)
		int curIndex = 0;
		JSONObject cityList = DataManager.GetTable("svr_city_list").m_data;
		JSONObject cityAtIndex = cityList[curIndex];
		JSONObject building = cityList[curIndex]["building"];
		// Keys are position ids stored as strings. Int32.Parse below throws FormatException if any
		// key is not numeric.
		BetterList<string> pos_list = building.keys;
		for(int i = 0; i < building.keys_count; i++)
		{
			string pos = pos_list[i];
			// Each building entry is an array of [building id, level], the same layout
			// SetBuildLevel writes.
			int build_id = (int)building[pos][0].l;
			BuildingAttribute back = BuildingModel.GetBuildingAttribute(build_id);
			if(back.m_type==0){
				back = BuildingModel.GetBuildingAttributeByAge(back.m_function_type,(int)player_age);
				SetBuildLevel(System.Int32.Parse(pos),back.m_id,1);
			}
		}
		DataManager.UpdateTable("svr_city_list");
		DataManager.UpdateTable("svr_player");
		DataManager.UpdateTable("svr_login");
		DataManager.UpdateTable("svr_city_list");
	}

	/// <summary>
	/// Only starts a REMOVE_OBSTACLE action and charges its cost. The obstacle leaves the city list
	/// later, when HandleLoginGet sees the action's end time pass or a speed-up finishes it. All
	/// five keys from key0 to key4 are unboxed, so each must be present as an int.
	/// </summary>
	public static void HandleRemoveObstacle(MdNetParam param)
	{
		int idx = (int)param.m_params["key0"];
		int nPos = (int)param.m_params["key1"];
		int building_id = (int)param.m_params["key2"];
		int time = (int)param.m_params["key3"];
		int gem = (int)param.m_params["key4"];
		long cur_time = TimerManager.GameTime();
		// The parameter object is the guide template for this action type. pos and id come from
		// the request, and target_lv is always 0.
		JSONObject obstacle_param = GetActionParam(ACTION_TYPE.REMOVE_OBSTACLE);
		obstacle_param.SetField("pos",new JSONObject(nPos));
		obstacle_param.SetField("id",new JSONObject(building_id));
		obstacle_param.SetField("target_lv",new JSONObject(0));
		// Action id 0 that starts now, lasts time and ends at cur_time + time. With now 1000 and
		// time 20, basic gets 1000, 20 and 1020.
		JSONObject action = GetSelfAction(0, cur_time, time, cur_time+time, ACTION_TYPE.REMOVE_OBSTACLE, ACTION_CATEGORY.BUILD, obstacle_param);
		JSONObject actionsList = new JSONObject(JSONObject.Type.OBJECT);
		// The action list is replaced by a single entry under key "0", dropping any earlier
		// action. Every start handler does this, which keeps at most one action for HandleLoginGet
		// to read.
		actionsList.SetField(0.ToString(), action);
		DataManager.SetTable("svr_action_list",actionsList);
		
		// The cost is found by position rather than by building_id and is charged at start, not
		// when the action completes.
		BuildingDetail building_detail = BuildingModel.GetBuildingDetailByPos(nPos);
		List<Requirement> requir_list = new List<Requirement>();
		requir_list = building_detail.m_requirement;
		HandleDesRequirResource(requir_list);
		DataManager.UpdateTable("svr_action_list");
		DataManager.UpdateTable("svr_login");
		DataManager.UpdateTable("svr_city_list");
	}
	
	/// <summary>
	/// Records a BN_REMOVE_OBS_ONE tip whose parameter is the old building id followed by "&amp;",
	/// then rebuilds the city's building object without that position key. For example, position 12
	/// holding [301, 0] gives the tip parameter "301&amp;" and key "12" disappears.
	/// </summary>
	static void RemoveObstacleInCityList(int pos_id)
	{
		int curIndex = 0;
		JSONObject cityList = DataManager.GetTable("svr_city_list").m_data;
		JSONObject cityAtIndex = cityList[curIndex];
		JSONObject building = cityList[curIndex]["building"];
		int old_build_id = (int)building[""+pos_id][0].l;
		JSONObject allTips = new JSONObject(JSONObject.Type.ARRAY);
		JSONObject fTip = new JSONObject(JSONObject.Type.ARRAY);
		fTip.Add(new JSONObject(TimerManager.GameTime()));
		fTip.Add(new JSONObject((int)(BO_NOTI_TYPE.BN_REMOVE_OBS_ONE)));
		string fParams = old_build_id + "&";
		fTip.Add(new JSONObject(fParams));
		allTips.Add(fTip);
		
		// svr_tips is set to a new array holding only this tip. Every tip written in this class
		// follows the same pattern.
		DataManager.SetTable("svr_tips", allTips);
		DataManager.UpdateTable("svr_tips");
		JSONObject new_building = new JSONObject(JSONObject.Type.OBJECT);
		BetterList<string> pos_list = building.keys;
		// The rebuild copies every other position in its existing key order and skips only the
		// removed one.
		for(int j = 0,max = building.keys_count;j<max;j++){
			if(pos_id.ToString()!=pos_list[j])
			{
				new_building.AddField(pos_list[j], building[pos_list[j]]);
			}
		}
		building = new_building;
		cityAtIndex.SetField("building", building);
		cityList.SetField(curIndex, cityAtIndex);
		// Only SetTable is called here. Callers run UpdateTable("svr_city_list") after it.
		DataManager.SetTable("svr_city_list", cityList);
	}

	/// <summary>
	/// Builds an OCCUPY march from the guide template. key0 is the march duration, key1 the target
	/// position, key2 the knight, key3 the troop list and key4 a value stored in the dragon array.
	/// </summary>
	public static void HandleMarchOccupy(MdNetParam param)
	{
		int idx = (int)param.m_params["key0"];
		int nPos = (int)param.m_params["key1"];
		int nKnightId = (int)param.m_params["key2"];
		string strLegionIdList = (string)param.m_params["key3"];
		int target_is_dragon_in_svr0 = (int)param.m_params["key4"];
		// The duration is capped at 4. A request with key0 10 gives an action that ends at
		// cur_time + 4; values of 4 or less are kept as sent.
		if(idx > 4)
		{
			idx = 4;
		}
		long cur_time = TimerManager.GameTime();
		JSONObject occupy_param = GetActionParam(ACTION_TYPE.OCCUPY);
		JSONObject troop = new JSONObject(JSONObject.Type.ARRAY);
		
		// key3 holds troop config ids separated by colons. Parts that do not parse as int are
		// skipped, so "3:x:5" gives troop [3, 5] and an empty string gives an empty troop array.
		string[] config_id_list = strLegionIdList.Split(':');
		for(int i = 0,max = config_id_list.Length;i<max;i++)
		{
			int nConfigId = 0;
			if(int.TryParse(config_id_list[i], out nConfigId))
			{
				troop.Add(new JSONObject(nConfigId));
			}
		}
		occupy_param.SetField("troop",troop);
		
		JSONObject knightAry = occupy_param["knight"];
		
		knightAry.SetField(0,new JSONObject(nKnightId));//武将ID
		// KnightModel is asked for the knight's detail by id, so the knight in key2 must already
		// exist there for its level to be read.
		knightAry.SetField(1,new JSONObject(KnightModel.GetKnightDetail(nKnightId).m_level));//武将等级
		knightAry.SetField(2,new JSONObject((int)(KNIGHT_MARCH_STATUS.KNIGHT_MARCH_STATUS_DEFENCE)));//武将城内状态
		occupy_param.SetField("knight",knightAry);
		occupy_param.SetField("target_wild_type",new JSONObject((int)(WILD_TYPE.WT_OCCUPY_LOT)));
		occupy_param.SetField("load_time", new JSONObject(5));
		occupy_param.SetField("load_rate", new JSONObject(7200000));
		
		JSONObject dragon_array = occupy_param["dragon"];
		// The dragon array keeps the template's layout. Slot 0 gets the player's dragon name, slot
		// 1 the raw key4 value and slot 2 the dragon icon id.
		var brief = DragonModel.GetSelfDragonBrief();
		dragon_array.SetField(0,new JSONObject(brief.m_name));
		dragon_array.SetField(1,new JSONObject(target_is_dragon_in_svr0));
		dragon_array.SetField(2,new JSONObject(brief.m_icon_id));
		occupy_param.SetField("dragon",dragon_array);

		// Status 0 and the target position nPos go into basic. HandleLoginGet later steps this
		// action by comparing basic[11] with ACTION_STATUS values.
		JSONObject action = GetSelfAction(0, cur_time, idx, cur_time+idx,
	        ACTION_TYPE.OCCUPY, ACTION_CATEGORY.MARCH, occupy_param, 0, null, nPos);
		JSONObject actionsList = new JSONObject(JSONObject.Type.OBJECT);
		actionsList.AddField(0.ToString(), action);
		DataManager.SetTable("svr_action_list", actionsList);
		DataManager.UpdateTable("svr_action_list");
		DataManager.UpdateTable("svr_login");

		DocmBaseData.Tips tip = default(DocmBaseData.Tips);
		// When DocmData has no tips entry for that id, content is set to an empty string, so
		// AddTips gets a string either way.
		if(!DocmData.TryGetTipsById(16, ref tip))
			tip.content = string.Empty;
		TipModel.AddTips(tip.content, 57);
	}

	/// <summary>
	/// 暂时暂时设置成切成金谷,后面可以通过设置相关常量获取地图encodeId
	/// </summary>
	/// <param name="param">Parameter.</param>
	public static void HandleMapGet(MdNetParam param)
	{
		JSONObject guide_param = OpData.GetGuideParam();
		if(JSONObject.IsValid(guide_param)&&guide_param.HasField("svr_map"))
		{
			JSONObject shr_map = guide_param["svr_map"];
			shr_map = UpdateSvrMap(shr_map);
			DataManager.SetTable("svr_map",shr_map,param);
			DataManager.UpdateTable("svr_map");
		}
	}
	
	/// <summary>
	/// Gets block_num coordinates around the current city from FreeMapCreate using its own id
	/// encoding. It then turns each one back into a Coord and encodes it again with
	/// CityModel.CoordToId. The list is rewritten in place, so the returned ids use CityModel's
	/// encoding, which UpdateSvrMap uses as map list keys.
	/// </summary>
	static List<int> GetCurCityAllCoord(int block_num)
	{
		int nCoordEncodeId = FreeMapCreate.CoordToId(CityModel.GetCurrCoord().m_x, CityModel.GetCurrCoord().m_y);
		List<int> allCoords = FreeMapCreate.GetAllCoords(nCoordEncodeId,block_num);
		for(int i = 0,max = allCoords.Count;i<max;i++)
		{
			Coord coord = FreeMapCreate.IdToCoord(allCoords[i]);
			allCoords[i] = CityModel.CoordToId(coord);
		}
		return allCoords;
	}
	
	/// <summary>
	/// Picks a point near the current city: x moves +2 and y moves +4, and each moves back instead
	/// when the forward step would reach 500 for x or 1200 for y. For example (499, 10) becomes
	/// (497, 14), and (100, 1197) becomes (102, 1193).
	/// </summary>
	static int GetPosID()
	{
		int nResId = 0;
		int x = CityModel.GetCurrCoord().m_x;
		int y = CityModel.GetCurrCoord().m_y;
		if (x + 2 >= 500)
		{
			x = x - 2;
		}
		else
		{
			x = x + 2;
		}
		if (y + 4 >= 1200)
		{
			y = y - 4;
		}
		else
		{
			y = y + 4;
		}
		nResId = CityModel.CoordToId(x, y);
		return nResId;
	}
	
	/// <summary>
	/// Sets the lord skill entry for key0 to 1 whatever its earlier value, then raises the
	/// svr_player sequence number without changing that table's data.
	/// </summary>
	public static void HandleSkillUpgrade(MdNetParam param)
	{
		int nId = (int)param.m_params["key0"];
		JSONObject pData = DataManager.GetTable("svr_lord_skill").m_data;
		pData.SetField(nId.ToString(),new JSONObject(1));
		DataManager.SetTable("svr_lord_skill", pData);
		DataManager.UpdateTable("svr_lord_skill");
		DataTable player_info_data = DataManager.GetTable("svr_player");
		player_info_data.m_seq_num += 1;
		TipModel.AddTips(null);
	}
	
	/// <summary>
	/// Raises the level by exactly one whatever the experience is, and stamps utime with the
	/// current game time.
	/// </summary>
	public static void HandlePlayerLevelUp(MdNetParam param)
	{
		DataTable player_info_data = DataManager.GetTable("svr_player");
		player_info_data.m_seq_num += 1;
		JSONObject player_info = player_info_data.m_data;
		long nLevel = player_info["level"].l+1;
		player_info.SetField("level", new JSONObject(nLevel));
		player_info.SetField("utime", new JSONObject(TimerManager.GameTime()));
		DataManager.SetTable("svr_player", player_info);
		DataManager.UpdateTable("svr_player");
		DataManager.UpdateTable("svr_login");
	}

	/// <summary>
	/// Finds the doing_task entry whose key equals key0 and sets its basic[1] to QOC_NONE and
	/// basic[2] to 0. Only the first match is changed. If no key matches, the task table is written
	/// back unchanged. svr_task is not passed to UpdateTable here.
	/// </summary>
	public static void HandleTaskClearFlag(MdNetParam param)
	{
        Debug.Log("HandleTaskClearFlag");
		int nQuestId = (int)param.m_params["key0"];
		JSONObject taskList = DataManager.GetTable("svr_task").m_data;
		JSONObject doingTaskList = taskList["doing_task"];
		BetterList<string> keys = doingTaskList.keys;
		for(int i = 0,max = doingTaskList.keys_count;i<max;i++)
		{
			if(keys[i] == nQuestId.ToString())
			{
				JSONObject temp_quest = doingTaskList[keys[i]];
				JSONObject basic_quest = temp_quest["basic"];
				basic_quest.SetField(1,new JSONObject((int)QUEST_OPEARTE_CLASS.QOC_NONE));
				basic_quest.SetField(2,new JSONObject(0));
				temp_quest.SetField("basic",basic_quest);
				doingTaskList.SetField(keys[i],temp_quest);
				break;
			}
		}
		taskList.SetField("doing_task",doingTaskList);
		DataManager.SetTable("svr_task", taskList);
	}
	/// <summary>
	/// 模拟玩家请求,在领取登陆奖励的时候进行
	/// </summary>
	public static void HandleLoginGet()
	{
		JSONObject action_list = DataManager.GetTable("svr_action_list").m_data;
		if(JSONObject.IsValid(action_list)&&action_list.keys_count>0)
		{
			// Only the first key is read. The start handlers replace the whole list with one
			// action, so there is normally nothing after it.
			JSONObject action = action_list[action_list.keys_at(0)];
			JSONObject basic = action["basic"];
			// Slots follow the layout GetSelfAction writes: 7 begin time, 8 duration, 9 end time,
			// 10 action type, 11 status.
			int action_type = (int)basic[10].l;
			int action_status = (int)basic[11].l;//当前是否在暂停状态
			long nEndTime = basic[9].l;
			long nBTime = basic[7].l;
			long time_cost = basic[8].l;
			if(action_type==(int)ACTION_TYPE.BUILD_UPGRADE){
				if(nEndTime<= TimerManager.GameTime())
				{
					ActionParamBuild cur_param;
					cur_param = new ActionParamBuild();
					ActionDetail action_detail = ActionModel.ParseActionDetail(action);
					cur_param = (ActionParamBuild)(action_detail.m_param);
					// For building id 0 with target level 1 or 2, a finished action is not
					// completed. It gets a new window of the same length starting now, so the
					// upgrade stays pending. With duration 30 and now 1000, begin becomes 1000 and
					// end 1030. The list is then rebuilt to hold just this action under "0".
					if((cur_param.m_id==0&&cur_param.m_target_level==1)||(cur_param.m_id==0&&cur_param.m_target_level==2)){
						nBTime = TimerManager.GameTime();//设定新的起始时间
						nEndTime = (nBTime+time_cost);//结束时间应该重新确定
						basic.SetField(7, new JSONObject(nBTime));
						basic.SetField(9, new JSONObject(nEndTime));
						action.SetField("basic", basic);
						action_list.Clear();
						action_list.SetField(0.ToString(), action);
						//行动的状态不被更改，行动的任务不被更改，地图上是一开始就没有显示这个te但是
						//是actionlist里面是包含这个action的，开始时间也要被更改，但是行动的其他都和
						//API一样，这样的客户端的简单的模拟才能够模拟服务器的真实环境
						
					}else{
						// Any other finished upgrade is applied: position, building id and target
						// level go into the city list and a BN_UPGRADE_ONE tip is written. Rewards
						// come from the detail at target level minus one, so an upgrade to level 3
						// pays level 2's reward_list and buff_list. The action list is then
						// emptied.
						SetBuildLevel(cur_param.m_place_id,cur_param.m_id,cur_param.m_target_level);
						SetBuildLevelTip(cur_param.m_id,cur_param.m_target_level);
						DataManager.UpdateTable("svr_city_list");
						//更新玩家数据 city_list/resource 和 skill 和 troops
						//奖励
						BuildingDetail cur_BuildingDetail = BuildingModel.GetBuildingDetail(cur_param.m_id, cur_param.m_target_level - 1, cur_param.m_place_id);
						AddReward(cur_BuildingDetail.m_reward_list);
						AddBuffReward(cur_BuildingDetail.m_buff_list);
						action_list.Clear();
					}

					DataManager.SetTable("svr_action_list", action_list);

					DataManager.UpdateTable("svr_action_list");
					DataManager.UpdateTable("svr_login");
					DataManager.UpdateTable("svr_city_list");
					// Broadcast only after the tables above are refreshed, and only once the end
					// time has been reached.
					MsgManager.Broadcast(MsgHelper.Action("OnClick", "action_waiting_task_over"), new Hashtable());
				}else{
					// While the upgrade is still running, the finished_task list is emptied and
					// the action list is left as it was.
					ClearFinishTask();
					DataManager.UpdateTable("svr_action_list");
					DataManager.UpdateTable("svr_login");
				}
			//用于攻打野地的行为，查询出行军的信息 第二步是战斗，第一步是行军
			}else if(action_type == (int)ACTION_TYPE.OCCUPY)
			{
				// OCCUPY is a three-step state machine stepped at most once per call: ST_ATK_READY
				// becomes ST_ATK 3 time units after a battle-win tip, ST_ATK becomes ST_GARRISON 4
				// units after a town-info tip, and ST_GARRISON removes the action. A call before
				// basic[9] writes the same action back unchanged. For any other status nothing
				// changes.
				bool need_finish_action = false;
				if(action_status == (int)ACTION_STATUS.ST_ATK_READY)
				{
					if(nEndTime<= TimerManager.GameTime())
					{
						ActionDetail details = ActionModel.ParseActionDetail(action);
						//添加事件信息
						JSONObject all_tips = new JSONObject(JSONObject.Type.ARRAY);
						JSONObject fTip = new JSONObject(JSONObject.Type.ARRAY);
						fTip.Add(new JSONObject(TimerManager.GameTime()));
						fTip.Add(new JSONObject((int)(BO_NOTI_TYPE.BN_BATTLE_CONSEQUENCE_BL)));
						// The tip parameter is the target city id, WT_OCCUPY_LOT and BR_WIN joined
						// by "&", followed by empty fields.
						string fParams = details.m_target_city_id+"&"+
							(int)(WILD_TYPE.WT_OCCUPY_LOT)+"&"+
							(int)(BATTLE_RESULT.BR_WIN)+"&"+"&&";
						fTip.Add(new JSONObject(fParams));
						all_tips.Add(fTip);
						DataManager.SetTable("svr_tips", all_tips);
						DataManager.UpdateTable("svr_tips");
						//模拟开始的时间，也悬着处理的方式相应给starttime和endtime赋值
						nBTime = TimerManager.GameTime();
						time_cost = 3;//到达战斗的时间
						nEndTime = nBTime+time_cost;
						basic.SetField(7, new JSONObject(nBTime));
						basic.SetField(8, new JSONObject(time_cost));
						basic.SetField(9, new JSONObject(nEndTime));
						action_status = (int)ACTION_STATUS.ST_ATK;
						basic.SetField(11, new JSONObject(action_status));
					}
					action.SetField("basic", basic);
					action_list.SetField(0.ToString(), action);
				}else if(action_status == (int)ACTION_STATUS.ST_ATK)
				{
					if(nEndTime<= TimerManager.GameTime())
					{
						ActionDetail details = ActionModel.ParseActionDetail(action);
						//添加事件信息
						JSONObject all_tips = new JSONObject(JSONObject.Type.ARRAY);
						JSONObject fTip = new JSONObject(JSONObject.Type.ARRAY);
						fTip.Add(new JSONObject(TimerManager.GameTime()));
						fTip.Add(new JSONObject((int)(BO_NOTI_TYPE.BN_TOWN_INFO_ONE)));
						string fParams = (int)(WILD_TYPE.WT_OCCUPY_LOT)+"&0&0&0&&&";
						fTip.Add(new JSONObject(fParams));
						all_tips.Add(fTip);
						DataManager.SetTable("svr_tips", all_tips);
						DataManager.UpdateTable("svr_tips");
						//模拟开始的时间，也悬着处理的方式相应给starttime和endtime赋值
						nBTime = TimerManager.GameTime();
						time_cost = 4;//到达战斗的时间
						nEndTime = nBTime+time_cost;
						basic.SetField(7, new JSONObject(nBTime));
						basic.SetField(8, new JSONObject(time_cost));
						basic.SetField(9, new JSONObject(nEndTime));
						action_status = (int)ACTION_STATUS.ST_GARRISON;
						basic.SetField(11, new JSONObject(action_status));
					}
					action.SetField("basic", basic);
					action_list.SetField(0.ToString(), action);
				}else if(action_status == (int)ACTION_STATUS.ST_GARRISON)
				{
					if(nEndTime<= TimerManager.GameTime())
					{
						//引导过程移除该action
						need_finish_action = true;
						// need_finish_action delays the march-over broadcast until after the
						// emptied list has been stored and refreshed.
						action_list.Clear();
					}
				}

				DataManager.SetTable("svr_action_list", action_list);
				DataManager.UpdateTable("svr_action_list");
				DataManager.UpdateTable("svr_login");
				if(need_finish_action)
				{
					MsgManager.Broadcast(MsgHelper.Action("OnClick", "action_waiting_march_over"), new Hashtable());
				}
			//建造移除障碍物的行为，不需要添加tips和任务变化，但是需要完成之后移除该障碍物
			}else if(action_type==(int)ACTION_TYPE.REMOVE_OBSTACLE)
			{
				// Rewards are looked up by position before RemoveObstacleInCityList deletes that
				// position from the city list, so this order has to stay.
				if(nEndTime <= TimerManager.GameTime())
				{
					ActionParamBuild cur_param;
					cur_param = new ActionParamBuild();
					ActionDetail action_detail = ActionModel.ParseActionDetail(action);
					cur_param = (ActionParamBuild)(action_detail.m_param);
					//添加奖励
					BuildingDetail cur_BuildingDetail = BuildingModel.GetBuildingDetailByPos(cur_param.m_place_id);
					AddReward(cur_BuildingDetail.m_reward_list);
					AddBuffReward(cur_BuildingDetail.m_buff_list);
					//城市数据更改
					RemoveObstacleInCityList(cur_param.m_place_id);
					
					action_list.Clear();
					DataManager.SetTable("svr_action_list", action_list);
					
					DataManager.UpdateTable("svr_action_list");
					DataManager.UpdateTable("svr_login");
					DataManager.UpdateTable("svr_city_list");
					MsgManager.Broadcast(MsgHelper.Action("OnClick", "action_waiting_task_over"), new Hashtable());
				}else{
					// As with upgrades, an unfinished removal only empties finished_task and
					// refreshes; the action stays.
					ClearFinishTask();
					DataManager.UpdateTable("svr_action_list");
					DataManager.UpdateTable("svr_login");
				}
			//升级研究的action，添加tips和同时改变research的表中的数据
			}else if(action_type==(int)ACTION_TYPE.RESEARCH)
			{
				// A finished research pays its rewards and buffs, writes the target level into
				// svr_research at the research id's index, records a BN_RESEARCH_ONE tip, then
				// empties the action list.
				if(nEndTime<= TimerManager.GameTime())
				{
					ActionParamResearch cur_param;
					cur_param = new ActionParamResearch();
					ActionDetail action_detail = ActionModel.ParseActionDetail(action);
					cur_param = (ActionParamResearch)(action_detail.m_param);
					//添加奖励
					ResearchDetail cur_ResearchDetail = ResearchModel.GetResearchDetail(cur_param.m_id);
					AddReward(cur_ResearchDetail.m_reward_list);
					AddBuffReward(cur_ResearchDetail.m_buff_list);
					//更改快照数据
					JSONObject researchList = UserData.GetResearchListJson();
					researchList.SetField(cur_param.m_id, new JSONObject(cur_param.m_target_level));
					DataManager.SetTable("svr_research", researchList);
					DataManager.UpdateTable("svr_research");
					//添加事件信息
					JSONObject all_tips = new JSONObject(JSONObject.Type.ARRAY);
					JSONObject fTip = new JSONObject(JSONObject.Type.ARRAY);
					fTip.Add(new JSONObject(TimerManager.GameTime()));
					fTip.Add(new JSONObject((int)(BO_NOTI_TYPE.BN_RESEARCH_ONE)));
					// For research 7 at target level 2 the tip parameter is "7&2&0".
					string fParams = cur_param.m_id.ToString()+
						"&"+cur_param.m_target_level+
						"&"+0;
					fTip.Add(new JSONObject(fParams));
					all_tips.Add(fTip);
					DataManager.SetTable("svr_tips", all_tips);
					DataManager.UpdateTable("svr_tips");
					
					action_list.Clear();
					DataManager.SetTable("svr_action_list", action_list);
					DataManager.UpdateTable("svr_action_list");
					DataManager.UpdateTable("svr_login");
					MsgManager.Broadcast(MsgHelper.Action("OnClick", "action_waiting_task_over"), new Hashtable());
				}else{
					// An unfinished research changes no data; only the refreshes run.
					DataManager.UpdateTable("svr_action_list");
					DataManager.UpdateTable("svr_login");
				}
			//无关操作（如倒计时训练等），进行简单的推进操作，行动起始时间向后延续，结束时间也向后延续
			}else{
				// Any other type, such as troop training, is never completed here. When its end
				// time passes it gets a new window of the same duration. Training results are
				// applied only when HandleUseItem finishes the action with a speed-up item.
				if(nEndTime<= TimerManager.GameTime())
				{
					nBTime = TimerManager.GameTime();
					nEndTime = nBTime+time_cost;
					basic.SetField(7, new JSONObject(nBTime));
					basic.SetField(9, new JSONObject(nEndTime));
				}
				//末尾元素是这个操作的id，开始时间，消耗时间，结束时间
				
				action.SetField("basic", basic);
				// The list is rebuilt so the action sits under key "0" whatever key it had before.
				action_list.Clear();
				action_list.SetField(0.ToString(),action );
				DataManager.SetTable("svr_action_list", action_list);
				DataManager.UpdateTable("svr_action_list");
				DataManager.UpdateTable("svr_login");
			}
		//无操作时，不改变数据
		}else{
			
			// With no valid action there is nothing to change. The refreshes still run so waiting
			// listeners get an update.
			DataManager.UpdateTable("svr_action_list");
			DataManager.UpdateTable("svr_login");
		}
	}
	
	/// <summary>
	/// Empties finished_task and writes doing_task back unchanged, so only the record of finished
	/// tasks is cleared.
	/// </summary>
	public static void ClearFinishTask()
	{
		JSONObject new_tasks_info = DataManager.GetTable("svr_task").m_data;
		JSONObject finished_task_list = new_tasks_info["finished_task"];
		JSONObject doing_task_list = new_tasks_info["doing_task"];
		finished_task_list.Clear();
		new_tasks_info.SetField("doing_task",doing_task_list);
		new_tasks_info.SetField("finished_task",finished_task_list);
		DataManager.SetTable("svr_task", new_tasks_info);
		DataManager.UpdateTable("svr_task");
	}
	
	/// <summary>
	/// task_id -1 skips removal and rewards, and the call then only updates recent_update when that
	/// is nonzero. Otherwise finished_task is set to just this id when show_task_reward is 1, and
	/// empty in any other case. The task is removed from doing_task and display_order, and its
	/// reward_list is granted. For example, display_order [4, 7, 9] with task 7 finished becomes
	/// [4, 9].
	/// </summary>
	public static void FinishTask(int task_id,int show_task_reward, int recent_update_task = 0)
	{
		JSONObject new_tasks_info = DataManager.GetTable("svr_task").m_data;
		JSONObject finished_task_list = new_tasks_info["finished_task"];
		JSONObject doing_task_list = new_tasks_info["doing_task"];
		JSONObject display_order = new_tasks_info["display_order"];
		
		if(task_id != -1)
		{
			finished_task_list.Clear();
			if(show_task_reward==1){
				finished_task_list.Add(new JSONObject(task_id));
			}
			
			// doing_task is rebuilt without the finished key instead of being edited in place,
			// keeping the other tasks in order.
			JSONObject new_doing_task = new JSONObject(JSONObject.Type.OBJECT);
			BetterList<string> keys = doing_task_list.keys;
			for(int i =0,max = doing_task_list.keys_count;i<max;i++){
				if(keys[i]!=task_id.ToString())
				{
					new_doing_task.AddField(keys[i], doing_task_list[keys[i]]);
				}
			}
			doing_task_list = new_doing_task;
			
			JSONObject new_order = new JSONObject(JSONObject.Type.ARRAY);
			for(int i = 0,max = display_order.list_count;i<max;i++){
				if((int)display_order[i].l!=task_id)
				{
					new_order.Add(new JSONObject(display_order[i].l));
				}
			}
			display_order = new_order;
			// Rewards are granted after both lists are filtered but before anything is written
			// back. RealAddReward writes its own tables through SetTable.
			List<Reward> reward_list = TaskModel.GetTaskDetail(task_id).m_reward_list;
			AddReward(reward_list);
		}
		
		if(recent_update_task!=0){
			new_tasks_info.SetField("recent_update",new JSONObject(recent_update_task));
		}
		new_tasks_info.SetField("doing_task",doing_task_list);
		new_tasks_info.SetField("finished_task",finished_task_list);
		new_tasks_info.SetField("display_order",display_order);
		
		DataManager.SetTable("svr_task", new_tasks_info);
		DataManager.UpdateTable("svr_task");
		DataManager.UpdateTable("svr_login");
	}
	
	/// <summary>
	/// 添加奖励,规划在这的奖励应该包括资源，建筑，部队，物品，武将,主城皮肤等等,或者其他服务器常数的更改
	/// </summary>
	static void AddReward(List<Reward> reward_list)
	{
		for(int i = 0;i < reward_list.Count; i++)
		{
			Reward rward = reward_list[i];
			RealAddReward(rward);
		}
	}
	
	/// <summary>
	/// Handles three reward types and ignores all others. Gems are added to svr_login, with a
	/// missing gem field counted as 0. A resource is added to city 0's resource slot at index m_id.
	/// Player experience is added and can raise the level.
	/// </summary>
	static void RealAddReward(Reward reward)
	{
		switch(reward.m_type)
		{
		case (int)(REWARD_TYPE.RWT_GEM):
			JSONObject svr_login = DataManager.GetTable("svr_login").m_data;
			int final_num = 0;
			if(svr_login.HasField("gem"))
			{
				final_num = (int)svr_login["gem"].l;
			}
			svr_login.SetField("gem", new JSONObject(final_num + reward.m_num));
			DataManager.SetTable("svr_login", svr_login);
			break;
		case (int)(REWARD_TYPE.RWT_RESOURCE):
			JSONObject all_cities = DataManager.GetTable("svr_city_list").m_data;
			int idx = 0;
			JSONObject resource = all_cities[idx]["resource"];
			// The stored value is cut down to int before m_num is added, and the sum is written
			// back to the same index.
			int oldVValue = (int)resource[(int)reward.m_id].l;
			resource.SetField((int)reward.m_id, new JSONObject(oldVValue + reward.m_num));
			JSONObject cur_city = all_cities[idx];
			cur_city.SetField("resource", resource);
			all_cities.SetField(idx, cur_city);
			DataManager.SetTable("svr_city_list", all_cities);
			break;
		case (int)(REWARD_TYPE.RWT_PLAYER_EXP):
			DataTable player_info_data = DataManager.GetTable("svr_player");
			player_info_data.m_seq_num += 1;
			JSONObject lordInfo = player_info_data.m_data;
			//添加经验
			long exp = reward.m_num;
			exp += lordInfo["exp"].l;
			
			lordInfo.SetField("exp", new JSONObject(exp));
			//可能会导致升级
			int old_lv = (int)lordInfo["level"].l;
			GameBaseData.LordExp lordExp = default(GameBaseData.LordExp);
			lordExp = new GameBaseData.LordExp();
			// Only one level-up can happen per reward. Experience is compared with the LordExp
			// entry for the next level, and a missing entry sets a0 to int.MaxValue so the level
			// stays. For example, level 3 with 90 + 20 = 110 experience and a0 of 100 for level 4
			// becomes level 4, even if 110 would also pass a later threshold.
			if(!GameData.TryGetLordExpById(old_lv+1, ref lordExp))
			{
				lordExp.a0 = int.MaxValue;
			}
			if(lordExp.a0 <= exp)
			{
				old_lv ++;
			}
			lordInfo.SetField("level", new JSONObject(old_lv));
			DataManager.SetTable("svr_player", lordInfo);
			break;
		default:
			break;
		}
	}
	
	static void AddBuffReward(List<BuffReward> reward_list){
		for( int i = 0; i < reward_list.Count; i ++){
			BuffReward reward = reward_list[i];
			RealAddBuffReward(reward);
		}
	}
	
	/// <summary>
	/// CITY_FORCE adds m_val to the player's force. GLOBLE_CITY_QUEUE_NUM adds m_val to the
	/// svr_buff array slot whose index is the buff id itself. Any other buff id is ignored.
	/// </summary>
	static void RealAddBuffReward(BuffReward reward){
		switch(reward.m_id){
		//玩家等级buff
		case (int)BaseBuff.CITY_FORCE:
			DataTable player_info_data = DataManager.GetTable("svr_player");
			player_info_data.m_seq_num += 1;
			JSONObject player_info = player_info_data.m_data;
			long force = reward.m_val;
			force += player_info["force"].l;
			player_info.SetField("force", new JSONObject(force));
			DataManager.SetTable("svr_player",player_info);
			break;
		case (int)(BaseBuff.GLOBLE_CITY_QUEUE_NUM):
			//NOTE:-BUFF在生效的一方，curindex暂用0而已，但是该字段可用于区分势力
			JSONObject buffs = UserData.GetBuffEffectNumJson();
			long num = (long)buffs[reward.m_id].l;
			buffs.SetField(reward.m_id, new JSONObject(num + reward.m_val));
			DataManager.SetTable("svr_buff", buffs);
			break;
		default:
			break;
		}
	}
	/// <summary>
	/// 模拟手动发送建筑升级的请求API
	/// </summary>
	/// <param name="param">Parameter.</param>
	public static void HandleBuild(MdNetParam param)
	{
		int nPlace_id = (int)param.m_params["key1"];
		int nId = (int)param.m_params["key2"];
		int nTarget_level = (int)param.m_params["key3"];
		int time_cost = (int)param.m_params["key4"];
		long cur_time = TimerManager.GameTime();
		JSONObject build_param = GetActionParam(ACTION_TYPE.BUILD_UPGRADE);
		build_param.SetField("pos",new JSONObject(nPlace_id));
		build_param.SetField("id",new JSONObject(nId));
		build_param.SetField("target_lv",new JSONObject(nTarget_level));
		JSONObject action = GetSelfAction(0, cur_time, time_cost, cur_time+time_cost,
		                                  ACTION_TYPE.BUILD_UPGRADE, ACTION_CATEGORY.BUILD, build_param);
		JSONObject actionsList = new JSONObject(JSONObject.Type.OBJECT);
		actionsList.SetField(0.ToString(), action);
		DataManager.SetTable("svr_action_list",actionsList);
		
		// The cost comes from the detail at target level minus one, the same level whose rewards
		// are paid when the upgrade completes.
		BuildingDetail building_detail = BuildingModel.GetBuildingDetail(nId, nTarget_level - 1, nPlace_id);
		List<Requirement> requir_list = new List<Requirement>();
		requir_list = building_detail.m_requirement;
		HandleDesRequirResource(requir_list);
		ClearTaskFinishTabel();
		DataManager.UpdateTable("svr_login");
		DataManager.UpdateTable("svr_action_list");
		DataManager.UpdateTable("svr_city_list");
	}
	
	/// <summary>
	/// Empties finished_task in svr_task through SetTable only. Callers decide when the task table
	/// is refreshed.
	/// </summary>
	public static void ClearTaskFinishTabel()
	{
		JSONObject new_tasks_info = DataManager.GetTable("svr_task").m_data;
		JSONObject finished_task_list = new_tasks_info["finished_task"];
		finished_task_list.Clear();
		new_tasks_info.SetField("finished_task",finished_task_list);
		DataManager.SetTable("svr_task", new_tasks_info);
	}
	/// <summary>
	/// 模拟手动发送建造兵的请求API
	/// </summary>
	/// <param name="param">Parameter.</param>
	public static void HandleTrain(MdNetParam param)
	{
		int nId = (int)param.m_params["key0"];
		int count = (int)param.m_params["key1"];
		int time_cost = (int)param.m_params["key2"];
		long cur_time = TimerManager.GameTime();
		//根据服务器返回的最后一个行动的actionid，departtime，和需要的时间消耗
		JSONObject build_param = GetActionParam(ACTION_TYPE.TROOP_TRAIN);
		build_param.SetField("id",new JSONObject(nId));
		build_param.SetField("num",new JSONObject(count));
		JSONObject action = GetSelfAction(0, cur_time, time_cost, cur_time+time_cost,
		                                  ACTION_TYPE.TROOP_TRAIN, ACTION_CATEGORY.TRAIN, build_param);
		JSONObject actionsList = new JSONObject(JSONObject.Type.OBJECT);
		actionsList.SetField(0.ToString(), action);
		DataManager.SetTable("svr_action_list",actionsList);
		
		List<Requirement> requir_list = new List<Requirement>();
		requir_list = TrainModel.GetTroopDetail(nId).m_requirement;
		HandleDesRequirResource(requir_list);
		TipModel.AddTips(TipModel.ParseTroopTip((int)(BO_NOTI_TYPE.BN_TRAIN_ONE),nId));
		DataManager.UpdateTable("svr_city_list");
		DataManager.UpdateTable("svr_login");
		DataManager.UpdateTable("svr_action_list");
	}
	/// <summary>
	/// 模拟手动发送研究的请求API
	/// </summary>
	/// <param name="param">Parameter.</param>
	public static void HandleResearch(MdNetParam param)
	{
		int nId = (int)param.m_params["key1"];
		int nTarget_level = (int)param.m_params["key2"];
		int time_cost = (int)param.m_params["key3"];
		long cur_time = TimerManager.GameTime();
		//根据服务器返回的最后一个行动的actionid，departtime，和需要的时间消耗
		JSONObject build_param = GetActionParam(ACTION_TYPE.RESEARCH);
		build_param.SetField("id",new JSONObject(nId));
		build_param.SetField("target_lv",new JSONObject(nTarget_level));
		JSONObject action = GetSelfAction(0, cur_time, time_cost, cur_time+time_cost,
		                                  ACTION_TYPE.RESEARCH, ACTION_CATEGORY.BUILD, build_param);
		JSONObject actionsList = new JSONObject(JSONObject.Type.OBJECT);
		actionsList.SetField(0.ToString(), action);
		DataManager.SetTable("svr_action_list",actionsList);
		
		List<Requirement> requir_list = new List<Requirement>();
		requir_list = ResearchModel.GetResearchDetail(nId).m_requirement;
		HandleDesRequirResource(requir_list);
		DataManager.UpdateTable("svr_action_list");
		DataManager.UpdateTable("svr_login");
	}
	/// <summary>
	/// 指定对于行动的加速手段（金币，条件）
	/// </summary>
	/// <param name="param">Parameter.</param>
	static void HandleSpeedUp(MdNetParam param)
	{
		JSONObject action_list = DataManager.GetTable("svr_action_list").m_data;
		if(action_list.keys_count>0)
		{
			JSONObject mew_action_list = new JSONObject(JSONObject.Type.OBJECT);
			JSONObject single_action = action_list[action_list.keys_at(0)];
			mew_action_list.Clear();
			DataManager.SetTable("svr_action_list", mew_action_list);
			
			ActionDetail action_detail = ActionModel.ParseActionDetail(single_action);
			switch(action_detail.m_action_type)
			{
			case (int)(ACTION_TYPE.BUILD_UPGRADE):
				ActionParamBuild actionParamBuild = (ActionParamBuild)(action_detail.m_param);
				BuildingDetail cur_BuildingDetail = BuildingModel.GetBuildingDetail(actionParamBuild.m_id, actionParamBuild.m_target_level - 1, actionParamBuild.m_place_id);
				AddReward(cur_BuildingDetail.m_reward_list);
				AddBuffReward(cur_BuildingDetail.m_buff_list);
				SetBuildLevel(actionParamBuild.m_place_id,actionParamBuild.m_id,actionParamBuild.m_target_level);
				SetBuildLevelTip(actionParamBuild.m_id,actionParamBuild.m_target_level);
				DataManager.UpdateTable("svr_city_list");
				break;
			case (int)(ACTION_TYPE.TROOP_TRAIN):
				break;
			case (int)(ACTION_TYPE.RESEARCH):
				break;
			case (int)(ACTION_TYPE.REMOVE_OBSTACLE):
				ActionParamBuild cur_param = (ActionParamBuild)(action_detail.m_param);
				BuildingDetail cur_BuildingDetail2 = BuildingModel.GetBuildingDetailByPos(cur_param.m_place_id);
				AddReward(cur_BuildingDetail2.m_reward_list);
				AddBuffReward(cur_BuildingDetail2.m_buff_list);
				RemoveObstacleInCityList(cur_param.m_place_id);
				DataManager.UpdateTable("svr_city_list");
				break;
			default:
				break;
			}
			DataManager.UpdateTable("svr_login");
			DataManager.UpdateTable("svr_action_list");
			DataManager.UpdateTable("svr_display_action");
			Debug.LogError("svr_action_list:"+DataManager.GetTable("svr_action_list").m_data.ToString());
		}
	}
	/// <summary>
	/// 指定对于行动的加速手段（金币，条件）
	/// </summary>
	/// <param name="param">Parameter.</param>
	static void HandFreeSpeedUp(MdNetParam param)
	{
		JSONObject action_list = DataManager.GetTable("svr_action_list").m_data;
		if(action_list.keys_count>0)
		{
			JSONObject mew_action_list = new JSONObject(JSONObject.Type.OBJECT);
			JSONObject single_action = action_list[action_list.keys_at(0)];
			mew_action_list.Clear();
			DataManager.SetTable("svr_action_list", mew_action_list);
			ActionParamBuild actionParamBuild;
			actionParamBuild = new ActionParamBuild();
			ActionDetail action_detail = ActionModel.ParseActionDetail(single_action);
			ClearTaskFinishTabel();
			if(action_detail.m_action_type==(int)(ACTION_TYPE.BUILD_UPGRADE)){
				actionParamBuild = (ActionParamBuild)(action_detail.m_param);
				BuildingDetail cur_BuildingDetail = BuildingModel.GetBuildingDetail(actionParamBuild.m_id, actionParamBuild.m_target_level - 1, actionParamBuild.m_place_id);
				AddReward(cur_BuildingDetail.m_reward_list);
				AddBuffReward(cur_BuildingDetail.m_buff_list);
				SetBuildLevel(actionParamBuild.m_place_id,actionParamBuild.m_id,actionParamBuild.m_target_level);
				SetBuildLevelTip(actionParamBuild.m_id,actionParamBuild.m_target_level);
				DataManager.UpdateTable("svr_city_list");

			}else if(action_detail.m_action_type==(int)(ACTION_TYPE.REMOVE_OBSTACLE)){
				actionParamBuild = (ActionParamBuild)(action_detail.m_param);
				BuildingDetail building_detail = BuildingModel.GetBuildingDetailByPos(actionParamBuild.m_place_id);
				AddReward(building_detail.m_reward_list);
				AddBuffReward(building_detail.m_buff_list);
				RemoveObstacleInCityList(actionParamBuild.m_place_id);
				DataManager.UpdateTable("svr_city_list");
			}
			DataManager.UpdateTable("svr_login");
			DataManager.UpdateTable("svr_action_list");
			DataManager.UpdateTable("svr_display_action");
			
			MsgManager.Broadcast(MsgHelper.Action("OnClick","action_waiting_task_over"), new Hashtable());
		}
	}
	/// <summary>
	/// 使用某种道具，道具的操作结果是根据道具的类型分开的，API也是根据不同的请求
	/// 发送数据的,不同的请求系统构造的不同数据是根据guide requirment构造的，而且我
	/// 们希望是可以自适应增加id的，物品的请求是可以配置的，由物品的类型控制,在需要
	/// 增加的时候，只需要将协议增加到这个里面就好了，这样的效果是服务器获取数据之后
	/// 会进行相关设置数据的自适配，而请求的类型则是通过物品来配置的。
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="is_use">If set to <c>true</c> is_use.</param>
	static void HandleUseItem(MdNetParam param, bool is_use = false)
	{
		int curIndex = 0;
		int item_id = (int)param.m_params["key0"];
		long item_param = (long)param.m_params["key1"];
		Item item = ItemModel.GetItemById(item_id);
		switch(item.m_function_type)
		{
		//加速类道具
		case (int)(ITEM_FUNCTION_TYPES.CUT_SHORT_RESEARCH_BUILD_UPGRADE):
			JSONObject action_list = DataManager.GetTable("svr_action_list").m_data;
			if(action_list.keys_count>0)
			{
				JSONObject mew_action_list = new JSONObject(JSONObject.Type.OBJECT);
				JSONObject single_action = action_list[action_list.keys_at(0)];
				//运用幂等性特征，在任务完成的第一时间发送数据
				long nEndTime = single_action["basic"][9].l;
				Dictionary<int,GameBaseData.Item> cur_Dic = GameData.GetItemDict();
				GameBaseData.Item xxx = cur_Dic[item.m_id];
				GameBaseData.Reward itemE = xxx.a14[0];
				long nReduceB = itemE.list[2];
				nEndTime = nEndTime - nReduceB;
				JSONObject basic2 = single_action["basic"];
				if(nEndTime > TimerManager.GameTime())
				{
					basic2.SetField(9, new JSONObject(nEndTime));
					single_action.SetField("basic", basic2);
					mew_action_list.Clear();
					mew_action_list.SetField("0", single_action);
				}else{
					// When the cut finishes a TROOP_TRAIN action, param[1] troops are added to the
					// city's troop slot param[0] and a BN_TRAIN_END_ONE tip with parameter
					// "type&num" is written, for example "3&50".
					if(basic2[10].l==(int)(ACTION_TYPE.TROOP_TRAIN)){
						//添加行军状态
						JSONObject action_param = single_action["param"];
						int type = (int)(action_param[0]).l;
						int num = (int)(action_param[1]).l;
						JSONObject svr_city_list = DataManager.GetTable("svr_city_list").m_data;
						JSONObject cur_city = svr_city_list[curIndex];
						JSONObject troop = cur_city["troop"];
						int newVauleOfTroop = num + (int)troop[type].l;
						troop.SetField(type, new JSONObject(newVauleOfTroop));
						cur_city.SetField("troop", troop);
						cur_city.SetField("total_troop", new JSONObject(newVauleOfTroop));
						svr_city_list.SetField(curIndex, cur_city);
						DataManager.SetTable("svr_city_list", svr_city_list);
						//添加tips触发
						JSONObject all_tips = new JSONObject(JSONObject.Type.ARRAY);
						JSONObject fTip = new JSONObject(JSONObject.Type.ARRAY);
						fTip.Add(new JSONObject(TimerManager.GameTime()));
						fTip.Add(new JSONObject((int)(BO_NOTI_TYPE.BN_TRAIN_END_ONE)));
						string fParams = type.ToString()+"&"+num;
						fTip.Add(new JSONObject(fParams));
						all_tips.Add(fTip);
						DataManager.SetTable("svr_tips", all_tips);
						DataManager.UpdateTable("svr_tips");
					}
					mew_action_list.Clear();
				}
				
				DataManager.SetTable("svr_action_list", mew_action_list);
				DataManager.UpdateTable("svr_action_list");
				DataManager.UpdateTable("svr_display_action");
				DataManager.UpdateTable("svr_city_list");
				DataManager.UpdateTable("svr_login");
				
			}
			break;
		//武将升级道具
		case (int)(ITEM_FUNCTION_TYPES.KNIGHT_LV_UP):
			JSONObject knight_list = DataManager.GetTable("svr_knight_list").m_data;
			Dictionary<int,GameBaseData.Item> all_Dic = GameData.GetItemDict();
			GameBaseData.Item temp_xxx = all_Dic[item.m_id];
			GameBaseData.Reward temp_itemE = temp_xxx.a14[0];
			long nItemID = temp_itemE.list[2];
			// Only the first knight whose slot 0 equals key1 gets the item's value, read from a14
			// the same way as the time cut, added to slot 3. With no match nothing is written.
			for(int i = 0;i<knight_list.list_count;i++)
			{
				if((int)(knight_list[i][0].l)==item_param)
				{
					long temp_add = knight_list[i][3].l;
					knight_list[i].SetField(3,new JSONObject(nItemID+temp_add));
					DataManager.SetTable("svr_knight_list", knight_list);
					DataManager.UpdateTable("svr_knight_list");
					DataManager.UpdateTable("svr_login");
					break;
				}
			}
			break;
		// Adds the item's value to the player's experience with no level check, unlike the
		// experience reward in RealAddReward, which can raise the level.
		case (int)(ITEM_FUNCTION_TYPES.ADD_PLAYER_EXP):
			DataTable player_info_data = DataManager.GetTable("svr_player");
			player_info_data.m_seq_num += 1;
			JSONObject player_info = player_info_data.m_data;
			Dictionary<int,GameBaseData.Item> all_Dic3 = GameData.GetItemDict();
			GameBaseData.Item xxx3 = all_Dic3[item.m_id];
			GameBaseData.Reward itemE3 = xxx3.a14[0];
			long temp_add3 = itemE3.list[2];
			long old_v = player_info["exp"].l;
			temp_add3 += old_v;
			player_info.SetField("exp", new JSONObject(temp_add3));
			DataManager.SetTable("svr_player",player_info);
			DataManager.UpdateTable("svr_player");
			DataManager.UpdateTable("svr_login");
			break;
		default:
			break;
		}
		// The bag is reduced only after the effect is applied, and only for item_use.
		if(is_use){
			DescItem(item_id,1);
		}
	}

	/// <summary>
	/// Finds the first knight whose slot 0 equals key0, sets slot 1 to KNIGHT_WORK_STATUS_MIN and
	/// slot 2 to key1. With no match nothing is written.
	/// </summary>
	static void HandleAssignKnight(MdNetParam param)
	{
		//将武将分配到某个城市的某个状态中去
		int nKnightId = (int)param.m_params["key0"];
		int nId = (int)param.m_params["key1"];
		JSONObject knightList = DataManager.GetTable("svr_knight_list").m_data;
		for(int i = 0, max = knightList.list_count;i<max;i++)
		{
			if((int)knightList[i][0].l == nKnightId)
			{
				JSONObject set_data = new JSONObject(nId);
				knightList[i].SetField(1, new JSONObject((int)KNIGHT_WORK_STATUS.KNIGHT_WORK_STATUS_MIN));
				knightList[i].SetField(2, set_data);
				DataManager.SetTable("svr_knight_list", knightList);
				DataManager.UpdateTable("svr_login");
				DataManager.UpdateTable("svr_knight_list");
				break;
			}
		}
	}
	/// <summary>
	/// 减少金币
	/// </summary>
	/// <param name="num">Number.</param>
	static void DescGem(int num){
		// The result is not held at zero: with 10 gems, subtracting 15 stores -5.
		JSONObject svr_login = DataManager.GetTable("svr_login").m_data;
		num = (int)svr_login["gem"].l - num;
		svr_login.SetField("gem", new JSONObject(num));
		DataManager.SetTable("svr_login", svr_login);
	}
	/// <summary>
	/// 减少道具
	/// </summary>
	/// <param name="item_id">Item identifier.</param>
	/// <param name="num">Number.</param>
	static void DescItem(int item_id,int num = 1){
		// Subtracts from the bag count and stores the result even when it goes below zero, for
		// example 1 - 3 gives -2. svr_bag is refreshed at once, unlike the city tables the callers
		// refresh later.
		JSONObject cur_bag = DataManager.GetTable("svr_bag").m_data;
		num = (int)cur_bag["item_list"][""+item_id].l - num;
		JSONObject temp_item_list = cur_bag["item_list"];
		temp_item_list.SetField(item_id.ToString(), new JSONObject(num));
		cur_bag.SetField("item_list", temp_item_list);
		DataManager.SetTable("svr_bag", cur_bag);
		DataManager.UpdateTable("svr_bag");
	}
	/// <summary>
	/// 减少资源,暂时只考虑一个城市的情况,城市id是0
	/// </summary>
	/// <param name="requir_list">Requir list.</param>
	static void HandleDesRequirResource(List<Requirement> requir_list)
	{
		JSONObject all_cities = DataManager.GetTable("svr_city_list").m_data;
		int idx = 0;
		JSONObject resource = all_cities[idx]["resource"];
		int i;
		for( i = 0;i<requir_list.Count;i++){
			if(requir_list[i].m_type==(int)REQUIRE_TYPE.RT_RESOURCE)
			{
				int t = (int)requir_list[i].m_id;
				int newVValue = (int)resource[t].l - requir_list[i].m_require;
				resource.SetField(t, new JSONObject(newVValue));
			//扣除道具
			}else if(requir_list[i].m_type == (int)REQUIRE_TYPE.RT_ITEM)
			{
				DescItem((int)requir_list[i].m_id,requir_list[i].m_require);
			}
		}
		JSONObject cur_city = all_cities[idx];
		cur_city.SetField("resource", resource);
		all_cities.SetField(idx, cur_city);
		DataManager.SetTable("svr_city_list", all_cities);
	}
	/// <summary>
	/// 建筑升级之后的城内布景的更改
	/// </summary>
	public static void SetBuildLevel(int pos,int build_id,int level){
		int curIndex = 0;
		JSONObject cityList = DataManager.GetTable("svr_city_list").m_data;
		JSONObject cityAtIndex = cityList[curIndex];
		JSONObject building = cityList[curIndex]["building"];
		JSONObject buildArray = new JSONObject(JSONObject.Type.ARRAY);
		buildArray.Add(new JSONObject(build_id));
		buildArray.Add(new JSONObject(level));
		building.SetField(pos.ToString(), buildArray);
		cityAtIndex.SetField("building", building);
		cityList.SetField(curIndex, cityAtIndex);
		DataManager.SetTable("svr_city_list", cityList);
	}
	/// <summary>
	/// 添加建筑升级的事件提示
	/// </summary>
	/// <param name="build_id">Build identifier.</param>
	/// <param name="level">Level.</param>
	public static void SetBuildLevelTip(int build_id,int level)
	{
		JSONObject all_tips = new JSONObject(JSONObject.Type.ARRAY);
		JSONObject fTip = new JSONObject(JSONObject.Type.ARRAY);
		fTip.Add(new JSONObject(TimerManager.GameTime()));
		fTip.Add(new JSONObject((int)(BO_NOTI_TYPE.BN_UPGRADE_ONE)));
		string fParams = build_id.ToString()+"&"+level;
		fTip.Add(new JSONObject(fParams));
		all_tips.Add(fTip);
		DataManager.SetTable("svr_tips", all_tips);
		DataManager.UpdateTable("svr_tips");
	}
	/// <summary>
	/// 将服务器的数据更改
	/// </summary>
	/// <param name="Require_data">Require data.</param>
	/// <param name="guid_id">Guid identifier.</param>
	public static void PrepareGuidData(JSONObject Require_data,int guid_id)
	{
		JSONObject share_login = DataManager.GetTable("svr_login").m_data;
		JSONObject new_bag = DataManager.GetTable("svr_bag").m_data;
		JSONObject all_cities = DataManager.GetTable("svr_city_list").m_data;
		JSONObject share_research = DataManager.GetTable("svr_research").m_data;
		JSONObject player_info = DataManager.GetTable("svr_player").m_data;
		JSONObject svr_buff = DataManager.GetTable("svr_buff").m_data;
		if(JSONObject.IsValid(Require_data)){
			int curIndex = 0;
			int newVValue = 0;
			
			JSONObject Basic_Resource = Require_data["resource"];
			if(JSONObject.IsValid(Basic_Resource)){
				JSONObject city_resource = all_cities[curIndex]["resource"];
				JSONObject city_info = all_cities[curIndex];
				// Resources are added slot by slot over the requirement's length. For example,
				// city [100, 200] plus requirement [50, 0] gives [150, 200].
				for(int i = 0;i<Basic_Resource.list_count;i++)
				{
					newVValue = (int)Basic_Resource[i].l;
					int oldVValue = (int)city_resource[i].l;
					city_resource.SetField(i, new JSONObject(oldVValue+newVValue));
				}
				city_info.SetField("resource", city_resource);
				all_cities.SetField(curIndex, city_info);
			}
			Basic_Resource = Require_data["item_list"];
			if(JSONObject.IsValid(Basic_Resource)){
				BetterList<string> keys = Basic_Resource.keys;
				for(int i = 0,max = Basic_Resource.keys_count;i<max;i++)
				{
					string node = keys[i];
					newVValue = (int)Basic_Resource[node].l;
					JSONObject temp_item = new_bag["item_list"];
					int temp_num = 0 ;
					// An item missing from the bag is counted as 0, so the requirement amount
					// becomes its new count.
					if(temp_item.HasField(node)){
						temp_num = (int)temp_item[node].l;
					}
					temp_item.SetField(node, new JSONObject(temp_num+newVValue));
					new_bag.SetField("item_list", temp_item);
				}
			}
			Basic_Resource = Require_data["gem"];
			if(JSONObject.IsValid(Basic_Resource)){
				newVValue = (int)Basic_Resource.l;
				int old_gem = 0 ;
				if(share_login.HasField("gem")){
					old_gem = (int)share_login["gem"].l;
				}
				share_login.SetField("gem", new JSONObject(old_gem+newVValue));
			}
			
			Basic_Resource = Require_data["building"];
			if(JSONObject.IsValid(Basic_Resource)){
				BetterList<string> keys = Basic_Resource.keys;
				for(int i = 0; i < Basic_Resource.list_count;i++)
				{
					JSONObject building = all_cities[curIndex]["building"];
					JSONObject city_info = all_cities[curIndex];
					string key = keys[i];
					// Building entries overwrite the position outright with [id, level] from the
					// requirement; they are not added to the existing level.
					int id = (int)Basic_Resource[key][0].l;
					newVValue = (int)Basic_Resource[key][1].l;
					JSONObject building_info = new JSONObject(JSONObject.Type.ARRAY);
					building_info.Add(new JSONObject(id));
					building_info.Add(new JSONObject(newVValue));
					building.SetField(key, building_info);
					city_info.SetField("building", building);
					all_cities.SetField(curIndex, city_info);
				}
			}
			
			Basic_Resource = Require_data["research"];
			if(JSONObject.IsValid(Basic_Resource)){
				for(int i = 0; i < Basic_Resource.list_count;i++)
				{
					// Research levels are copied as absolute values per index, replacing rather
					// than adding to the current level.
					newVValue = (int)Basic_Resource[i].l;
					share_research.SetField(i, new JSONObject(newVValue));
				}
			}
			//守城战力的设置
			Basic_Resource = Require_data["troop"];
			if(JSONObject.IsValid(Basic_Resource)){
				JSONObject troop_info = all_cities[curIndex]["troop"];
				JSONObject city_info = all_cities[curIndex];
				for(int i = 0; i < Basic_Resource.list_count;i++)
				{
					// A troop slot is filled only if it exists in the city, is 0 or below, and is
					// lower than the requirement. City [0, 5] with requirement [10, 20] becomes
					// [10, 5].
					if(i<troop_info.list_count){
						if(troop_info[i].l<Basic_Resource[i].l){
							if(troop_info[i].l<=0)
							{
								troop_info.SetField(i, new JSONObject(Basic_Resource[i].l));
							}
						}
					}
				}
				city_info.SetField("troop", troop_info);
				all_cities.SetField(curIndex, city_info);
			}
			
			Basic_Resource = Require_data["vip_time"];
			if(JSONObject.IsValid(Basic_Resource)){
				// vip_time is relative: 3600 with the game time at 1000 stores vip_etime 4600.
				long newValue = (long)Basic_Resource.l;
				newValue += TimerManager.GameTime();
				player_info.SetField("vip_etime", new JSONObject(newValue));
			}
			Basic_Resource = Require_data["svr_buff"];
			if(JSONObject.IsValid(Basic_Resource)){
				int list_count = svr_buff.list_count;
				BetterList<string> keys = Basic_Resource.keys;;
				for( int i = 0,max = Basic_Resource.keys_count;i<max;i++){
					string key_id = keys[i];
					int cur_index = System.Int32.Parse(key_id);
					// Buff keys are parsed as indices, and Int32.Parse throws on a non-numeric
					// key. Indices at or past the buff array's current length are skipped, so a
					// section can only overwrite existing slots.
					if(list_count>cur_index){
						svr_buff.SetField(cur_index,Basic_Resource[key_id]);
					}
				}
			}

			Basic_Resource = Require_data["svr_knight_list"];
			JSONObject cur_knight_list = DataManager.GetTable("svr_knight_list").m_data;
			if(JSONObject.IsValid(Basic_Resource))
			{
				// Guide 4 adds template knights only when the player has none; any other guide
				// always adds them.
				if(guid_id==4){
					if(cur_knight_list.list_count<=0){
						//战令没有武将的需要指定一下guide_param里面的武将
						for(int i = 0,max = Basic_Resource.list_count;i<max;i++)
						{
							// Each knight is rebuilt from its text so the template entry is never
							// shared. Slot 0 gets the list's count before the add, so new knights
							// continue the numbering: with 2 existing knights, the new ones get 2
							// and 3.
							JSONObject temp_knight =new JSONObject(Basic_Resource[i].ToString());
							temp_knight.SetField(0, new JSONObject(cur_knight_list.list_count));
							cur_knight_list.Add(temp_knight);
							
						}
					}
				}else{
					for(int i = 0,max = Basic_Resource.list_count;i<max;i++)
					{
						JSONObject temp_knight =new JSONObject(Basic_Resource[i].ToString());
						temp_knight.SetField(0, new JSONObject(cur_knight_list.list_count));
						cur_knight_list.Add(temp_knight);
					}
				}
				DataManager.SetTable("svr_knight_list", cur_knight_list);
				DataManager.UpdateTable("svr_knight_list");
			}
		}
		BuildingAttribute m_BuildingAttribute;
		List<ActionDetail> action_list;
		// Guides 2, 3, 4 and 5 each look for a pending BUILD_UPGRADE of one building type
		// (barrack, academy, training grounds, embassy). Only the first match gets its target
		// level and a tip; the action itself stays in the list.
		if(guid_id==3){
			m_BuildingAttribute = BuildingModel.GetBuildingAttrByType((int)(BUILDING_FUNCTION_TYPE.BFT_ACADEMY));
			int building_id = m_BuildingAttribute.m_id;
			action_list = ActionModel.GetActionDetailList((int)(ACTION_TYPE.BUILD_UPGRADE), (int)(DISPLAY_TYPE.CURRENT_CITY));
			for(int i = 0;i<action_list.Count;i++)
			{
				ActionDetail single_action = action_list[i];
				ActionParamBuild actionParamBuild = (ActionParamBuild)(single_action.m_param);
				if(actionParamBuild.m_id==building_id)
				{
					SetBuildLevel(actionParamBuild.m_place_id,actionParamBuild.m_id,actionParamBuild.m_target_level);
					SetBuildLevelTip(actionParamBuild.m_id,actionParamBuild.m_target_level);
					break;
				}
			}
		}else if(guid_id==2)
		{
			m_BuildingAttribute = BuildingModel.GetBuildingAttrByType((int)(BUILDING_FUNCTION_TYPE.BFT_BARRACK));
			int building_id = m_BuildingAttribute.m_id;
			action_list = ActionModel.GetActionDetailList((int)(ACTION_TYPE.BUILD_UPGRADE), (int)(DISPLAY_TYPE.CURRENT_CITY));
			for(int i = 0;i<action_list.Count;i++)
			{
				ActionDetail single_action = action_list[i];
				ActionParamBuild actionParamBuild = (ActionParamBuild)(single_action.m_param);
				if(actionParamBuild.m_id==building_id)
				{
					SetBuildLevel(actionParamBuild.m_place_id,actionParamBuild.m_id,actionParamBuild.m_target_level);
					SetBuildLevelTip(actionParamBuild.m_id,actionParamBuild.m_target_level);
					break;
				}
			}
		}else if(guid_id==4){
			m_BuildingAttribute = BuildingModel.GetBuildingAttrByType((int)(BUILDING_FUNCTION_TYPE.BFT_TRAINING_GROUNDS));
			int building_id = m_BuildingAttribute.m_id;
			action_list = ActionModel.GetActionDetailList((int)(ACTION_TYPE.BUILD_UPGRADE), (int)(DISPLAY_TYPE.CURRENT_CITY));
			for(int i = 0;i<action_list.Count;i++)
			{
				ActionDetail single_action = action_list[i];
				ActionParamBuild actionParamBuild = (ActionParamBuild)(single_action.m_param);
				if(actionParamBuild.m_id==building_id)
				{
					SetBuildLevel(actionParamBuild.m_place_id,actionParamBuild.m_id,actionParamBuild.m_target_level);
					SetBuildLevelTip(actionParamBuild.m_id,actionParamBuild.m_target_level);
					break;
				}
			}
		}
		else if(guid_id==1)
		{
			// Guide 1 takes doing_task, recent_update and display_order from the template and sets
			// next_refresh_time to the current game time plus 24*3600. Task operation records are
			// cleared even when the template has no svr_task.
			JSONObject guid_resource = OpData.GetGuideParam();
			if(JSONObject.IsValid(guid_resource)&&guid_resource.HasField("svr_task"))
			{
				JSONObject new_task_param = guid_resource["svr_task"];
				JSONObject doing_param = new_task_param["doing_task"];
				JSONObject recent_update_param = new_task_param["recent_update"];
				JSONObject diaplay_order_param = new_task_param["display_order"];
				JSONObject new_task = DataManager.GetTable("svr_task").m_data;
				new_task.SetField("doing_task", doing_param);
				new_task.SetField("recent_update", recent_update_param);
				new_task.SetField("display_order", diaplay_order_param);
				new_task.SetField("next_refresh_time", new JSONObject(TimerManager.GameTime()+24*3600));
				DataManager.SetTable("svr_task", new_task);
				DataManager.UpdateTable("svr_task");
			}
			TaskModel.ClearTaskOperateRecord();

		}else if(guid_id == 5)
		{
			MapModel.ClearCache();//请求去除了
			int building_id = BuildingModel.GetBuildingAttrByType((int)(BUILDING_FUNCTION_TYPE.BFT_EMBASSY)).m_id;
			action_list = ActionModel.GetActionDetailList((int)(ACTION_TYPE.BUILD_UPGRADE), (int)(DISPLAY_TYPE.CURRENT_CITY));
			for(int i = 0;i<action_list.Count;i++)
			{
				ActionDetail single_action = action_list[i];
				ActionParamBuild actionParamBuild = (ActionParamBuild)(single_action.m_param);
				if(actionParamBuild.m_id==building_id)
				{
					SetBuildLevel(actionParamBuild.m_place_id,actionParamBuild.m_id,actionParamBuild.m_target_level);
					SetBuildLevelTip(actionParamBuild.m_id,actionParamBuild.m_target_level);
					break;
				}
			}

			// Guide 5 also rebuilds svr_map from the template around the current city, as
			// HandleMapGet does.
			JSONObject guid_resource = OpData.GetGuideParam();
			if(JSONObject.IsValid(guid_resource)&&guid_resource.HasField("svr_map"))
			{
				JSONObject shr_map = guid_resource["svr_map"];
				shr_map = UpdateSvrMap(shr_map);
				DataManager.SetTable("svr_map",shr_map);
				DataManager.UpdateTable("svr_map");
			}
		}
		// svr_login and svr_city_list are stored here but refreshed by PrepareGuid, which calls
		// UpdateTable for both after this returns.
		DataManager.SetTable("svr_player", player_info);
		DataManager.SetTable("svr_login", share_login);
		DataManager.SetTable("svr_bag", new_bag);
		DataManager.SetTable("svr_city_list", all_cities);
		DataManager.SetTable("svr_research", share_research);
		DataManager.UpdateTable("svr_player");
		DataManager.UpdateTable("svr_bag");
		DataManager.UpdateTable("svr_research");
	}
	
	/// <summary>
	/// 模拟完结最后一个阶段请求的发送，这个时候生成模拟的请求消息
	/// </summary>
	public static MdNetParam Finish(int stage){
		//第一个阶段有些特殊比较特殊，服务器要求额外的数据格式
		MdNetParam msg;
		if(stage == 1){
			msg = new MdNetParam(Const.s_server_url, "guide_finish", 0, false, false, false, false, false);
			msg.SetIsLogin();
		}else{
			msg = new MdNetParam(Const.s_server_url, "guide_finish_stage", 0, false, false, false, false, false);
			msg.AddParam("key0", stage);
		}
		msg.m_time_out = 30f;
		return msg;
	}

	/// <summary>
	/// 通过是否是完成引导的请求判断是否完成引导
	/// </summary>
	/// <returns><c>true</c> if is finish request the specified param; otherwise, <c>false</c>.</returns>
	/// <param name="param">Parameter.</param>
	public static bool IsFinishRequest(NetParam param){
		// A null or empty command is never a finish request. Otherwise any command containing
		// guide_finish matches.
		if(!string.IsNullOrEmpty(param.m_command))
		{
			return param.m_command.Contains("guide_finish") || param.m_command.Contains("guide_finish_stage");
		}
		return false;
	}

	/// <summary>
	/// 监控服务器的发送记录，判断当前的整体阶段，
	/// 这里保证返回的不是一个0，方面我们判断当前的引导状态,只有这个数值是对的，其他的数值的判断都是没有意义的
	/// 每一次都是前进的，不会弹出原来的请求
	/// </summary>
	static int m_last_stage_index = 0;
	/// <summary>
	/// Recomputes only when svr_login's sequence number is higher than the last one seen;
	/// otherwise, or when the table is missing, the cached stage is returned. Among trigger entries
	/// not yet claimed and satisfied by player data, the one with the highest priority wins. For
	/// example, triggers 2 (priority 5) and 3 (priority 8) both eligible gives 3; none eligible
	/// gives 0.
	/// </summary>
	public static int GetCurStageIndex(){
		DataTable svr_login = DataManager.GetTable("svr_login");
		if(svr_login!=null&&m_svr_seq_num < svr_login.m_seq_num)
		{
			m_svr_seq_num = svr_login.m_seq_num;
		}else{
			return m_last_stage_index;
		}
		int max_index = 0;
		int temp_priority = -1;
		JSONObject trigger = OpData.GetGuideTrigger();
		if(JSONObject.IsValid(trigger))
		{
			BetterList<string> keys = trigger.keys;
			for(int i = 0;i<trigger.keys_count;i++){
				int cur_id = (int)(trigger[keys[i]]["id"]).l;
				int priority = (int)(trigger[keys[i]]["priority"]).l;
				if(!IsClaim(cur_id)&&IsFinishWithPlayerData(cur_id))
				{
					// Strictly greater, so among equal priorities the first key wins. Because
					// temp_priority starts at -1, an eligible trigger needs priority 0 or more to
					// be chosen.
					if(priority > temp_priority){
						max_index = cur_id;
						temp_priority = priority;
					}
				}
			}
		}		
		m_last_stage_index = max_index;
		return max_index;
	}

	/// <summary>
	/// 从user_data里面获取的引导的数据，这个数据是根据请求结束点来发，当玩家需要从新开始的时候重置
	/// user——data里面的数据
	/// </summary>
	/// <returns><c>true</c> if is dirty the specified guid_id; otherwise, <c>false</c>.</returns>
	/// <param name="guid_id">Guid identifier.</param>
	public static bool IsClaim(int guid_id){
		JSONObject cached_guides = UserData.GetGuideFlagJson();
		if(JSONObject.IsValid(cached_guides)){
			for(int i = 0;i<cached_guides.list_count;i++){
				if(guid_id == (int)cached_guides[i].l ){
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Computes a result value per stage and counts the stage finished when it is at least the
	/// trigger's o.a1. For stages 2 to 5 the result is the highest level of the building function
	/// in o.a0, with a first building still being built counted as 1. With a1 = 1, no built
	/// building but one in progress gives 1, so the stage is finished.
	/// </summary>
	public static bool IsFinishWithPlayerData(int id){
		bool finish = false;
		JSONObject trigger = OpData.GetGuideTrigger();
		
		if(JSONObject.IsValid(trigger)&&trigger.HasField(id.ToString()))
		{
			trigger = trigger[id.ToString()];
			// The fields are read as numbers through .n and cut down to int.
			int data0 = (int)trigger["o"]["a0"].n;
			int data1 = (int)trigger["o"]["a1"].n;
			int data2 = (int)trigger["o"]["a2"].n;
			int result = -1;
			
			// Stage 1 is finished as soon as the trigger table has an entry for it.
			if(id == 1)
			{
				//第一个阶段直接返回true，不用做任何操作
				return true;
			}else if(id == 2	|| id == 4){
				result = BuildingModel.GetMaxLevelByFunction(data0);
				if(result == 0 && BuildingModel.HasBuildingUpgradingByFunction(data0))
				{
					result = 1;
				}
			}else if(id == 3)
			{
				result = BuildingModel.GetMaxLevelByFunction(data0);
				if(result == 0 && BuildingModel.HasBuildingUpgradingByFunction(data0))
				{
					result = 1;
				}
			}else if(id == 5)
			{
				result = BuildingModel.GetMaxLevelByFunction(data0);
				if(result == 0 && BuildingModel.HasBuildingUpgradingByFunction(data0))
				{
					result = 1;
				}
			}else if(id == 6)
			{
				// Stage 6 gives 1 only when the age equals o.a2, points remain, skill 21's brief
				// has no current point, and the scene is FreeMap. Each later check can reset the
				// result to -1. Stages not listed keep -1, so they finish only when a1 is -1 or
				// lower.
				if(DataManager.GetTable("svr_player") == null || DataManager.GetTable("svr_skill") == null)
				{
					result = -1;
				}else{
					if(PlayerModel.Age() == data2)
					{
						result = 1;
					}
					//添加属性点处理问题
					PlayerDetail cur_PlayerDetail = PlayerModel.GetSelfPlayerDetail();
					if(cur_PlayerDetail.m_remain_point <= 0)
					{
						result =  -1;
					}
					HeroSkillBrief single_skill = HeroSkillModel.GetHeroSkillBrief(21, 0, -1);
					if(single_skill.m_cur_point > 0)
					{
						result = -1;
					}
					if(SceneManager.GetCurScene() != "FreeMap")
					{
						result = -1;
					}
				}
			}
			finish = (result < data1 ? false : true);
		}
		return finish;
	}

	/// <summary>
	/// Reads the requirement list r instead of the o thresholds. Every entry must be met through
	/// DataUtil.ParseRequire, and one unmet entry makes the result false. An empty list gives true,
	/// and an id missing from the trigger table gives false.
	/// </summary>
	public static bool IsFinishPlayerData(int id){
		bool finish = false;
		JSONObject trigger = OpData.GetGuideTrigger();
		if(JSONObject.IsValid(trigger)&&trigger.HasField(id.ToString()))
		{
			JSONObject trigger_data = trigger[id.ToString()];
			if(id == 1)
			{
				return true;
			}else{
				finish = true;
				JSONObject m_requirement = trigger_data["r"];
				Requirement Target_attribute;
				for(int i = 0; i<m_requirement.list_count;i ++){
					if( ! (Target_attribute = DataUtil.ParseRequire((m_requirement.list_at(i)),0)).m_meeted)
					{
						finish = false;
					}
				}
			}
		}
		return finish;
	}
	
	/// <summary>
	/// Takes the first action in the guide template's svr_action_list and fills basic: 0 action id,
	/// 1 user id, 2 current city id, 5 target coordinate, 7 to 9 begin, duration and end, 10 type,
	/// 11 status, 17 server id, 18 category. Other basic slots keep their template values. param is
	/// replaced, and map is set only when valid.
	/// </summary>
	static JSONObject GetSelfAction(long action_id,long begin_time,long time_cost,long end_time,ACTION_TYPE action_type,ACTION_CATEGORY action_category,JSONObject param,int action_status = 0,JSONObject map = null, int target_coord = 0)
	{
		//使用的数据是新账户初始化的时候的数据，这样保证数据的一致性，否则部分与服务器相关的数据是找不到的
		JSONObject guide_param = OpData.GetGuideParam();
		JSONObject svr_action_list = guide_param["svr_action_list"];
		JSONObject new_action = svr_action_list[svr_action_list.keys_at(0)];
		//更改id，起始时间，结束时间，状态，类型,任务参数,
		JSONObject push_in = new_action["basic"];
		push_in.SetField(0, new JSONObject(action_id));
		push_in.SetField(1, new JSONObject(UserData.GetUserId()));
		push_in.SetField(2, new JSONObject(CityModel.GetCurrId()));
		push_in.SetField(5, new JSONObject(target_coord));
		push_in.SetField(7, new JSONObject(begin_time));
		push_in.SetField(8, new JSONObject(time_cost));
		push_in.SetField(9, new JSONObject(end_time));
		push_in.SetField(10, new JSONObject((int)action_type));
		push_in.SetField(11, new JSONObject(action_status));
		push_in.SetField(17, new JSONObject(UserData.GetServerId()));
		push_in.SetField(18, new JSONObject((int)action_category));
		new_action.SetField("basic", push_in);
		new_action.SetField("param", param);
		//用于军队的时候需要的map-id，这个较为复杂
		if(JSONObject.IsValid(map))
		{
			new_action.SetField("map", map);
		}
		
		return new_action;
	}
	
	/// <summary>
	/// Rebuilds the map list around the player. A capital entry is placed at GetPosID with
	/// basic[21] set to long.MaxValue and basic[22] to the server id. Each mine entry expands into
	/// one town per nearby coordinate, filled with the player's details. Entries of any other type
	/// are dropped, and num is set to the new count.
	/// </summary>
	static JSONObject UpdateSvrMap(JSONObject svr_map)
	{
		JSONObject _list = svr_map["list"];
		JSONObject new_list = new JSONObject(_list.type);
		PlayerDetail selfDetail = PlayerModel.GetSelfPlayerDetail();
		BaseBasic base_basic = UserData.GetBaseBasic();
		int nResId = BuildingModel.GetMaxLevelByFunction((int)(BUILDING_FUNCTION_TYPE.BFT_CITY));
		int nSvrId = UserData.GetServerId();
		MapModel.SetMapSvrId(nSvrId);
		JSONObject guide_data = OpData.GetGuideParam();
		JSONObject block_num = guide_data["tile_block_num"];
		for(int i = 0;i<_list.list_count;i++)
		{
			//更改剑路，更改起始位置，边界，资源的信息
			JSONObject single_map = _list[i];
			JSONObject basic = single_map["basic"];
			int useType = (int)basic[2].l;
			// tile_block_num is looked up by the wild type as a string. The same count sets how
			// many coordinates a mine covers and is stored as CT_FORCE.
			int nBlockNum = (int)block_num[useType.ToString()].l;
			if(useType==(int)(WILD_TYPE.WT_CAPITAL))
			{
				JSONObject new_city = new JSONObject(single_map.ToString());
				JSONObject new_basic = new_city["basic"];
				int posId = GetPosID();
				new_basic.SetField(0, new JSONObject(posId));
				new_basic.SetField(21, new JSONObject(long.MaxValue));
				new_basic.SetField(22, new JSONObject(nSvrId));
				new_city.SetField("basic", new_basic);
				new_list.AddField(posId.ToString(), new_city);
			}else if(useType==(int)(WILD_TYPE.WT_MINE))
			{
				List<int> coords = GetCurCityAllCoord(nBlockNum);
				int cur_pos_id = CityModel.GetCurrId();
				for(int j = 0;j< coords.Count;j++){
					JSONObject town = new JSONObject(single_map.ToString());
					JSONObject new_basic = town["basic"];
					// The coordinate equal to the current city id is marked CT_SELF and every
					// other one CT_TOWN.
					int city_type = cur_pos_id!=coords[j]?(int)(CITY_TYPE.CT_TOWN):(int)(CITY_TYPE.CT_SELF);
					//长久不更改的状态数值
					long occupy_time = long.MaxValue;
					// Occupy time is long.MaxValue only when bit 4 of the player status is set,
					// otherwise 0. Status 6 gives long.MaxValue; status 3 gives 0.
					occupy_time = ((selfDetail.m_status & 4) != 4)?0:occupy_time;
					new_basic.SetField(0, new JSONObject(coords[j]));
					new_basic.SetField((int)(CITY_PARAM_KEY.CT_PRIVATE_RES_ID), new JSONObject(nResId));
					new_basic.SetField((int)(CITY_PARAM_KEY.CT_PLAYER_STATUS), new JSONObject(selfDetail.m_status));
					new_basic.SetField((int)(CITY_PARAM_KEY.CT_PLAYER_ID), new JSONObject(selfDetail.m_user_id));
					new_basic.SetField((int)(CITY_PARAM_KEY.CT_PLAYER_NAME), JSONObject.StringJson(selfDetail.m_user_name));
					new_basic.SetField((int)(CITY_PARAM_KEY.CT_SVR_NAME), JSONObject.StringJson(base_basic.m_name));
					new_basic.SetField((int)(CITY_PARAM_KEY.CT_TYPE), new JSONObject(city_type));
					new_basic.SetField((int)(CITY_PARAM_KEY.CT_FORCE), new JSONObject(nBlockNum));
					new_basic.SetField((int)(CITY_PARAM_KEY.CT_SVR_ID), new JSONObject(nSvrId));
					new_basic.SetField((int)(CITY_PARAM_KEY.CT_PLAYER_AGE), new JSONObject(selfDetail.m_age));
					new_basic.SetField((int)(CITY_PARAM_KEY.CT_PLAYER_LEVEL), new JSONObject(selfDetail.m_level));
					new_basic.SetField((int)(CITY_PARAM_KEY.CT_OCCUPY_TIME), new JSONObject(occupy_time));
					new_basic.SetField((int)(CITY_PARAM_KEY.CT_FROM_ID), new JSONObject(cur_pos_id));
					town.SetField("basic", new_basic);
					new_list.AddField(coords[j].ToString(), town);
				}
			}
		}
		svr_map.SetField("list", new_list);
		svr_map.SetField("svr_id", new JSONObject(nSvrId));
		svr_map.SetField("num", new JSONObject(new_list.list_count));
		return svr_map;
	}

	/// <summary>
	/// Returns the guide template's parameter object stored under the action type's int value as a
	/// string.
	/// </summary>
	private static JSONObject GetActionParam(ACTION_TYPE action_type)
	{
		JSONObject guide_param = OpData.GetGuideParam();
		JSONObject action_param = guide_param["action_param"];
		return action_param[((int)action_type).ToString()];
	}
}

/*
 * Shows a popup of action buttons over a building slot on the city map and sends each button press
 * to the matching window. action_open finds the building at the given position and loads the popup
 * config once. It follows same_as links to reach the entry for the building's function type, then
 * turns that entry's btns into labels for the view. Each button handler broadcasts an open message
 * to another window, waits 0.1 s, then broadcasts action_close with click_btn true. action_open
 * fills m_building_detail and m_cur_building_config, which every handler reads later, so open must
 * run before any button handler.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 建筑block弹出窗
/// </summary>
public class BuildingBlockPopCtl : WindowBaseCtl
{	
	//建筑详细数据（动态获得）
	private BuildingDetail m_building_detail;
	//弹出配置
	private JSONObject m_pop_config;
	//当前建筑配置
	private JSONObject m_cur_building_config;
	
	public BuildingBlockPopCtl()
	{
		
	}
	
	public static void Init(){
		// Sends free_map click messages to action_click_free_map, so a click on the bare map can
		// close the popup.
		MsgManager.AddListener (MsgHelper.Action("free_map", "click_free_map"), MsgHelper.Action("BuildingBlockPop", "action_click_free_map"), false);	
	}
	
	#region action
	private IEnumerator action_init(Hashtable hash_param){
		yield return StartCoroutine(base.action_init(hash_param));
	}
	
	public override IEnumerator action_open (Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_open (hash_param));
		
		// building_pos must be a boxed int; an unboxing cast to int throws if the caller boxed any
		// other type, such as a long.
		int pos = (int)hash_param["building_pos"];			
		m_building_detail = BuildingModel.GetBuildingDetailByPos(pos);	

		//如果还没读取配置
		if (m_pop_config == null) {
			// Loaded only on the first open. The parsed JSONObject is kept in m_pop_config for
			// later opens, so the TextAsset is unloaded at once.
			TextAsset pop_asset = Resources.Load<TextAsset>("Config/building_block_pop_config");
			m_pop_config = new JSONObject(pop_asset.text);
			Resources.UnloadAsset(pop_asset);			
		}
		//空地，通过职责链方式调用
		if (m_building_detail.m_type == 0) {
			// Type 0 slots show the configured button list, but only if a building transform came
			// in and the config has an entry keyed by the function type as text. Otherwise the
			// else branch closes the popup.
			if (((Transform)hash_param["building_trans"]) != null && m_pop_config.HasField(m_building_detail.m_function_type.ToString())){
				JSONObject building_json = m_pop_config[m_building_detail.m_function_type.ToString()];
				// Follows alias chains. For example, if entry "16" holds same_as 15, lookup moves
				// on to entry "15" and continues until it reaches an entry without same_as.
				while (building_json.HasField("same_as")){
					building_json = m_pop_config[building_json["same_as"].n1.ToString()];
				}
				// An entry with no btns is treated as a config error: it is logged with the slot
				// position and the popup closes without rendering.
				if (!building_json.HasField("btns")) {
					Debug.LogError("config error! pos:" + pos);
					MsgManager.Broadcast (MsgHelper.Action (m_cur_plugin, "action_close"), null); 
					yield break;
				}
				List<string> lb_list = new List<string>();
				m_cur_building_config = building_json["btns"];
				// Labels come out in the same order as btns. GetOpenExtraParam reads
				// btns[function_idx - 1], so function 1 uses the first entry, function 2 the
				// second, and so on.
				for (int i = 0, imax = m_cur_building_config.list_count; i < imax; i ++){
					lb_list.Add(DocmData.GetLabel(m_cur_building_config[i]["lb_id"].n1));
				}
				AddParam(hash_param, "building_lb_list", lb_list);
				AddParam(hash_param, "building_pos", pos);
				AddParam(hash_param, "building_trans", hash_param["building_trans"]);
				AddParam(hash_param, "building_screen_pos", hash_param["building_screen_pos"]);
				RenderView(hash_param);
			}
			//没有配置数据，关闭
			else{
				MsgManager.Broadcast (MsgHelper.Action (m_cur_plugin, "action_close"), null);   
			}
		}
		else if (m_building_detail.m_type == 2){
			AddParam(hash_param, "building_pos", pos);
			AddParam(hash_param, "building_trans", hash_param["building_trans"]);
			AddParam(hash_param, "building_screen_pos", hash_param["building_screen_pos"]);
			RenderView(hash_param);
		}
		//不允许修改
		else{
			MsgManager.Broadcast (MsgHelper.Action (m_cur_plugin, "action_close"), null);
		}		
	}
	
	private IEnumerator action_click_free_map(Hashtable hash_param){
		GameObject go = (GameObject)hash_param["hit_tran"];
		// Only a hit on an object named map_background with no OnClickHandle component closes the
		// popup; clicks on clickable map objects leave it open.
		if (go.name == "map_background" && go.GetComponent<OnClickHandle>() == null) {
			MsgManager.Broadcast (MsgHelper.Action (m_cur_plugin, "action_close"), null);   			
		}
		yield break;
	}
	
	public override IEnumerator action_close (Hashtable hash_param){	
		// click_btn is copied into the render params only when the caller supplied it. Button
		// handlers send true, while the map-click and config-error closes send a null table.
		if (hash_param.Contains("click_btn")){
			AddParam(hash_param, "click_btn", (bool)hash_param["click_btn"]);
		}
		RenderView(hash_param);	
		yield break;
	}
	
	public IEnumerator action_building_function_1_btn(Hashtable hash_param){
		// The target window is opened first; this popup closes only after a 0.1 s wait.
		OpenBuildingFunction(GetOpenExtraParam(1));		
		yield return new WaitForSeconds(0.1f);
		Hashtable map = new Hashtable();
		map.Add ("click_btn", true);
		MsgManager.Broadcast (MsgHelper.Action (m_cur_plugin, "action_close"), map);
	}

	public IEnumerator action_building_function_2_btn(Hashtable hash_param){
		OpenBuildingFunction(GetOpenExtraParam (2));	
		yield return new WaitForSeconds(0.1f);
		Hashtable map = new Hashtable();
		map.Add ("click_btn", true);
		MsgManager.Broadcast (MsgHelper.Action (m_cur_plugin, "action_close"), map);
	}

	public IEnumerator action_building_function_3_btn(Hashtable hash_param){
		OpenBuildingFunction(GetOpenExtraParam (3));	
		yield return new WaitForSeconds(0.1f);
		Hashtable map = new Hashtable();
		map.Add ("click_btn", true);
		MsgManager.Broadcast (MsgHelper.Action (m_cur_plugin, "action_close"), map);
	}
	
	//获得额外打开参数（配置在building_block_pop_config里的参数）
	private Hashtable GetOpenExtraParam(int function_idx){
		Hashtable hash = new Hashtable();		
		hash.Add ("function_idx", function_idx);
		JSONObject btn_json = m_cur_building_config[function_idx - 1];
		if (btn_json.HasField("params")){			
			//读取参数
			btn_json = btn_json["params"];
			for (int i = 0, imax = btn_json.list_count; i < imax; i ++){
				JSONObject param_json = btn_json[i];
				string param_name = param_json[0].str;
				if (!hash.ContainsKey(param_name)){
					string param_type = param_json[1].str;
					switch (param_type){
					case "string":
						hash.Add(param_name, param_json[2].str);
						break;
					case "bool":
						hash.Add(param_name, bool.Parse(param_json[2].str));
						break;
					case "int":
						hash.Add(param_name, int.Parse(param_json[2].str));
						break;
					case "float":
						hash.Add(param_name, float.Parse(param_json[2].str, System.Globalization.CultureInfo.InvariantCulture));
						break;
					}
				}
			}
		}
		
		return hash;
	}
	
	//打开建筑功能
	private void OpenBuildingFunction(Hashtable hash_param){
		// The target window comes from the attribute looked up by building id, not from
		// m_building_detail.m_function_type, which action_open used to choose the config entry.
		int attr_type = BuildingModel.GetBuildingAttribute(m_building_detail.m_id).m_function_type;
		string extra_msg_name = string.Empty;
		int function_idx = (int)hash_param["function_idx"];
		
		// Every target window receives the slot's position id alongside the config params.
		hash_param.Add("building_pos", m_building_detail.m_pos_id);
		
		switch (attr_type){
		case 2:	//Research
			extra_msg_name = "Research";
			break;
		case 19:
		case 20:
		case 21:
		case 22:	//Train
			extra_msg_name = "Train";
			break;
		case 1:	//Citywall
			extra_msg_name = "Citywall";
			break;
		case 0:	//Castle
			extra_msg_name = "Castle";
			break;
		case 14:	//Hospital
			extra_msg_name = "Hospital";
			break;
		case 11:	//Altar
			extra_msg_name = "Altar";
			break;
		case 7:	//GuardTower
			extra_msg_name = "GuardTower";
			break;
		case 4:	//Consulate
			extra_msg_name = "Consulate";
			break;
		case 3:	//KnightHall
			extra_msg_name = "KnightHall";
			break;
		case 12:	//House
			extra_msg_name = "House";
			break;
		case 5:	//WareHouse
			extra_msg_name = "WareHouse";
			break;
		case 10:	//Market
			extra_msg_name = "Market";
			break;
		case 15:
		case 16:
		case 17:
		case 18:	//ResourceBuild
			extra_msg_name = "ResourceBuild";
			break;
		case 8:	//Forge
			extra_msg_name = "Forge";
			break;
		case 6:	//RallyField
			extra_msg_name = "RallyField";
			break;
		case 23:	//Hotel
			extra_msg_name = "Hotel";
			break;
		case 9:	//Jail
			extra_msg_name = "Jail";
			break;
		case 24:	//WebPageHelp
			extra_msg_name = "WebPageHelp";
			break;
		case 201:	//MysteryShoppe/NewMysteryShop
			extra_msg_name = "NewMysteryShop";
			break;
		case 25:	//DragonLair
			// Function 1 on an unlocked dragon switches scenes and returns early, so no open
			// message is broadcast.
			if (function_idx == 1){
				//如果已解锁，进入龙界面，否则弹窗
				if (DragonModel.IsSelfDragonUnlock()) {
					MdUtil.SwitchToDargonScene();
					return;
				}
				else{
					extra_msg_name = "DragonPop";
				}							
			}
			else{
				extra_msg_name = "DragonSkill";
			}
			break;
		case 26://BoardEvent/RegularsGift/DragonTrail
			// "btn" must come from the button's config params as an int. If it is missing,
			// unboxing null throws. For example, 0 opens Event, 1 opens RegularsGift, and any
			// other value goes to the trial branch.
			int cur_btn = (int)hash_param ["btn"];
			if (cur_btn == 0){//BoardEvent
				extra_msg_name = "Event";
				break;
			} else if (cur_btn == 1){//RegularsGift
				extra_msg_name = "RegularsGift";
				break;
			} else {//DragonTrail
				DragonTrialBaseInfo return_info = DragonTrialModel.GetDragonTrialBaseInfo ();
				// The full trial window opens only when the player has a dragon and the trial
				// status is 2; otherwise the tip window opens.
				if (!return_info.m_player_has_dragon || return_info.m_dragon_trial_status != 2){
					extra_msg_name = "DragonTrailTip";
				} else {
					extra_msg_name = "DragonTrial";	
				}
				break;            
			}
		case 27:
			extra_msg_name = "GemMine";
			break;
		default:	//BuildingDetail
			extra_msg_name = "BuildingDetail";
			// Unmapped function types fall back to the detail window and also pass a window_name
			// of FakeWindow.
			hash_param.Add("window_name", "FakeWindow");
			break;
		}	
		if (!string.IsNullOrEmpty(extra_msg_name)) {
			MsgManager.Broadcast (MsgHelper.Action (extra_msg_name, "action_open"), hash_param);
		}
	}
		
	public IEnumerator action_building_information_btn(Hashtable hash_param){
		//打开信息窗
		Hashtable hash_table = new Hashtable();
		// Source type 1000 with the building id boxed as long, plus level and slot, describes the
		// building to HelpInfo.
		hash_table.Add("src_type", 1000);
		hash_table.Add("id", (long)m_building_detail.m_id);
		hash_table.Add("lv", m_building_detail.m_level);
		hash_table.Add("building_pos", m_building_detail.m_pos_id);
		MsgManager.Broadcast (MsgHelper.Action ("HelpInfo", "action_open"), hash_table);
		yield return new WaitForSeconds(0.1f);
		Hashtable map = new Hashtable();
		map.Add ("click_btn", true);       
		MsgManager.Broadcast (MsgHelper.Action (m_cur_plugin, "action_close"), map);
	}
	
	public IEnumerator action_building_upgrade_btn(Hashtable hash_param){
		//if new hand
		if ((WindowManager.GetAtive("QuestGuide")) || (WindowManager.GetAtive("NewHandGuide"))){
			MusicManager.Play(Enum_Music.Click_Common.ToString(), true, 1f, false);
		}
		Hashtable hash_table = new Hashtable();					
		hash_table.Add("building_pos", m_building_detail.m_pos_id);
		MsgManager.Broadcast (MsgHelper.Action("BuildingDetail", "action_open"), hash_table);
		yield return new WaitForSeconds(0.1f);
		Hashtable map = new Hashtable();
		map.Add ("click_btn", true);       
        MsgManager.Broadcast (MsgHelper.Action (m_cur_plugin, "action_close"), map);
	}
	
	public IEnumerator action_building_move_btn(Hashtable hash_param){
		//进入编辑模式
		Hashtable hash = new Hashtable();		
		// Status 1 with the slot id opens the Edit window for moving this building.
		hash.Add("status", 1);
		hash.Add("pos_id", m_building_detail.m_pos_id);		
		MsgManager.Broadcast (MsgHelper.Action("Edit", "action_open"), hash);
		yield return new WaitForSeconds(0.1f);
		Hashtable map = new Hashtable();
		map.Add ("click_btn", true);
        MsgManager.Broadcast (MsgHelper.Action (m_cur_plugin, "action_close"), map);
	}
	
	#endregion
}

/*
 * Runs the controller for the scroll-forging window. Each action_* coroutine takes a Hashtable
 * from a button or message, updates shared state, adds keys to that table and calls RenderView so
 * the view's matching view_* method redraws. The design page builds the owned-scroll list together
 * with two id-keyed dictionaries: the selected quality and whether requirements are expanded.
 * Refreshes pass those dictionaries back so the selections survive. A forge press runs through
 * checks in order: an ongoing smelt may first be sped up with gems, then a free equipment grid
 * slot is required, and only then does the forging details window open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ForgeScrollsForgeCtl : WindowBaseCtl{
	/// <summary>
	/// Message name supplied by the opener. It is broadcast when the window closes and then
	/// cleared, so a later close without a new callback sends nothing.
	/// </summary>
	private string m_callback = string.Empty;
	/// <summary>
	/// Scroll chosen by the last forge button press. The speed-up and grid-unlock callbacks reuse
	/// it, so action_normal_can_forge_btn must run before them.
	/// </summary>
	private ScrollsEquipBrief m_scrolls_equip_brief; 
	/// <summary>
	/// Gem price set when the speed-up prompt opens. action_speed_up_callback later compares it
	/// with the consume-remind threshold.
	/// </summary>
	private int m_gem_cost;

	/// <summary>
	/// Maps scroll id to the selected quality index. The index is 1-based because the view reads
	/// m_buff_list[index - 1].
	/// </summary>
	private Dictionary<int,int> m_select_quality_dic = new Dictionary<int, int> ();
	/// <summary>
	/// Maps scroll id to whether its requirement section is expanded. Entries start false and are
	/// only ever set to true, by action_display_btn.
	/// </summary>
	private Dictionary<int,bool> m_require_display_dic = new Dictionary<int, bool> ();
	private List<ScrollsEquipBrief> m_scrolls_equip_list = new List<ScrollsEquipBrief> ();

	private IEnumerator action_init (Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_init(hash_param));
	}

	public override IEnumerator action_open (Hashtable hash_param)
	{
		yield return StartCoroutine (base.action_open(hash_param));
		m_callback = hash_param.ContainsKey("callback") ? (string)hash_param["callback"] : string.Empty;
		RenderView(hash_param);
	}
	
	public override IEnumerator action_close (Hashtable hash_param)
	{
		yield return StartCoroutine (base.action_close(hash_param));
		if (!string.IsNullOrEmpty (m_callback)) {
			MsgManager.Broadcast(m_callback, new Hashtable ());
		}
		m_callback = string.Empty;
		RenderView (hash_param);
	}

	public IEnumerator action_scrolls_design_page(Hashtable hash_param){
		// Fetches and sorts the owned scrolls again on every call, so the row order the view uses
		// and the ids the buttons look up both come from this snapshot.
		m_scrolls_equip_list = EquipmentModel.GetOwnScrollsEquipBriefList ();
		m_scrolls_equip_list.Sort (EquipmentModel.SortForgeScrollsEquipList);
		AddParam (hash_param, "scrolls_equip_list", m_scrolls_equip_list);

		Dictionary<int,int> select_quality_dic = new Dictionary<int, int> ();
		Dictionary<int,bool> require_display_dic = new Dictionary<int, bool> ();
		// Dictionary.Add throws on a repeated key, so every scroll id in the list must be unique.
		for(int i=0;i<m_scrolls_equip_list.Count;i++){
			select_quality_dic.Add(m_scrolls_equip_list[i].m_sb.m_id,m_scrolls_equip_list[i].m_max_chance_index);
			require_display_dic.Add(m_scrolls_equip_list[i].m_sb.m_id,false);
		}
		// When a refresh passes back the earlier dictionaries, they replace the fresh defaults.
		// This keeps each scroll's chosen quality and expanded state instead of resetting them to
		// m_max_chance_index and false.
		this.m_select_quality_dic = hash_param.ContainsKey("select_quality_dic") ? (Dictionary<int,int>)hash_param ["select_quality_dic"] : select_quality_dic;
		this.m_require_display_dic = hash_param.ContainsKey("require_display_dic") ? (Dictionary<int,bool>)hash_param ["require_display_dic"] : require_display_dic;
		AddParam (hash_param, "select_quality_dic", this.m_select_quality_dic);
		AddParam (hash_param, "require_display_dic", this.m_require_display_dic);

		int scrolls_num = EquipmentModel.GetForgeSrollsNum ();
		AddParam (hash_param, "scrolls_num", scrolls_num);
		// Defaults to true on a first open. Refreshes and in-place clicks pass false so the list
		// keeps its scroll position.
		bool re_pos = hash_param.ContainsKey ("re_pos") ? (bool)hash_param ["re_pos"] : true;
		AddParam (hash_param, "re_pos", re_pos);

		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_scrolls_design_page_back_btn(Hashtable hash_param){
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin,"action_close"), new Hashtable ());
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_detail_btn(Hashtable hash_param){
		Transform tran = (Transform)hash_param["button"];
		// The view renames each item row so its name carries the scroll id. This button sits two
		// levels below that row, and the first parsed parameter is the id.
		List<string> param_list = Util.GetParamList(tran.parent.parent.name);

		int id = 0;
		if(!int.TryParse(param_list[0] ,out id))
		{
			Debug.LogError("param error");
			yield break;
		}

		// If no entry matches, an empty ScrollsEquipBrief is sent; if several match, the last one
		// wins.
		ScrollsEquipBrief scrolls_equip_brief = new ScrollsEquipBrief ();
		for(int i=0;i<m_scrolls_equip_list.Count;i++){
			if(m_scrolls_equip_list[i].m_sb.m_id == id){
				scrolls_equip_brief = m_scrolls_equip_list[i];
			}
		}

		Hashtable param = new Hashtable ();
		param.Add ("srolls_brief", scrolls_equip_brief);
		MsgManager.Broadcast(MsgHelper.Action("ForgeScrollsDetail","action_open"), param);
	}

	public IEnumerator action_refresh(Hashtable hash_param){
		// A reply with is_forge true closes this window. Any other reply rebuilds the page in
		// place with the saved selections and without moving the list.
		bool is_forge = hash_param.ContainsKey("is_forge") && (bool)hash_param["is_forge"];
		if (is_forge) {
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin,"action_close"), new Hashtable ());
			yield break;
		}else{
			Hashtable param = new Hashtable ();
			param.Add("re_pos",false);
			param.Add("select_quality_dic",this.m_select_quality_dic);
			param.Add("require_display_dic",this.m_require_display_dic);
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin,"action_scrolls_design_page"), param);
		}
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_normal_can_forge_btn(Hashtable hash_param){
		Transform tran = (Transform)hash_param["button"];
		// This button sits three levels below the item row that carries the scroll id.
		List<string> param_list = Util.GetParamList(tran.parent.parent.parent.name);
		int id = 0;
		if(!int.TryParse(param_list[0] ,out id))
		{
			Debug.LogError("param error");
			yield break;
		}

		m_scrolls_equip_brief = EquipmentModel.GetScrollsEquipBriefById(id, true);

		//invoke speed_up
		if(EquipmentModel.HasSmeltingEquip()){
			List<ActionDetail> ad_list = ActionModel.GetActionDetailList(18,0);
			if(ad_list.Count > 0){
				long time_left = ad_list[0].m_time_end - TimerManager.GameTime();
				m_gem_cost = DataUtil.TimeToGem((int)(time_left));
				Hashtable hash = new Hashtable();
				hash.Add("gem_cost",m_gem_cost);
				hash.Add("action_callback",MsgHelper.Action (m_cur_plugin, "action_speed_up_callback"));
				MsgManager.Broadcast(MsgHelper.Action("ForgeForgingFinish","action_open"), hash);
				yield break;
			}
		}
		//judgate grid number
		if(EquipmentModel.GetPlayerGridLimit() <= EquipmentModel.GetPlayerCostGrid()){
			Hashtable map = new Hashtable();
			map.Add("call_back",MsgHelper.Action(m_cur_plugin,"action_unlock_gride_callback"));
			MsgManager.Broadcast(MsgHelper.Action("ForgeUnlockEquipGride","action_open"), map);
			yield break;
		}

		Hashtable param = new Hashtable ();
		param.Add ("status", 0);
		param.Add ("scrolls_equip_brief", m_scrolls_equip_brief);
		param.Add ("callback", MsgHelper.Action (m_cur_plugin, "action_refresh"));
		MsgManager.Broadcast (MsgHelper.Action ("ForgeForgingDetails", "action_open"), param);

		RenderView (hash_param);
	}

	private IEnumerator action_speed_up_callback(Hashtable hash_param){
		// Costs below the consume-remind threshold go straight to the real speed-up. Larger costs
		// first show a confirmation whose callback is that same action.
		if(m_gem_cost < DataUtil.GetConsumeRemind()){
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin,"action_speed_up_real_callback"), new Hashtable());
		}else{
			string call_back = MsgHelper.Action(m_cur_plugin , "action_speed_up_real_callback");
			string content = DocmData.GetLabel(16030);
			MdUtil.ConsumeRemind(call_back,content,new Hashtable(),string.Empty,string.Empty,string.Empty);
		}
		yield break;
	}
	
	public IEnumerator action_speed_up_real_callback(Hashtable hash_param){
		
		// The price is recomputed from the current remaining time, not taken from m_gem_cost,
		// because time has passed while the prompt was open.
		List<ActionDetail> ad_list = ActionModel.GetActionDetailList(18,0);
		if(ad_list.Count > 0){
			ActionDetail ad = ad_list[0];
			long time_left = ad.m_time_end - TimerManager.GameTime();
			MdNetParam mdnp = ActionModel.RequestGemSpeedUp(ad_list[0].m_action_id,DataUtil.TimeToGem((int)(time_left)));
			// Waits for the server reply. A nonzero error code ends the whole flow without opening
			// anything.
			yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
			
			int err_code = NetProtocol.GetErrCode(mdnp, true);
			if (err_code != 0) {
				yield break;
			}
		}
		
		// Pauses one second before the grid and smelting checks.
		yield return new WaitForSeconds(1f);
		
		// Same full-grid check as the forge button, routing through the unlock window.
		if(EquipmentModel.GetPlayerGridLimit() <= EquipmentModel.GetPlayerCostGrid()){
			Hashtable map = new Hashtable();
			map.Add("call_back",MsgHelper.Action(m_cur_plugin,"action_unlock_gride_callback"));
			MsgManager.Broadcast(MsgHelper.Action("ForgeUnlockEquipGride","action_open"), map);
			yield break;
		}

		//judge forge
		if(!EquipmentModel.HasSmeltingEquip()){
			Hashtable param = new Hashtable ();
			param.Add ("status", 0);
			param.Add ("scrolls_equip_brief", m_scrolls_equip_brief);
			param.Add ("callback", MsgHelper.Action (m_cur_plugin, "action_refresh"));
			MsgManager.Broadcast(MsgHelper.Action("Forge","action_forge_main_page"), new Hashtable());
			MsgManager.Broadcast(MsgHelper.Action("ForgeForgingDetails","action_open"), param);
		}
	}

	public IEnumerator action_unlock_gride_callback(Hashtable hash_param){
		// Runs when the unlock window replies. If there is still no free slot, nothing opens.
		if(EquipmentModel.GetPlayerGridLimit() <= EquipmentModel.GetPlayerCostGrid()){
			yield break;
		}
		
		Hashtable param = new Hashtable ();
		param.Add ("status", 0);
		param.Add ("scrolls_equip_brief", m_scrolls_equip_brief);
		param.Add ("callback", MsgHelper.Action (m_cur_plugin, "action_refresh"));
		MsgManager.Broadcast (MsgHelper.Action ("ForgeForgingDetails", "action_open"), param);
	}

	public IEnumerator action__d_equip_item_quality_btn(Hashtable hash_param){
		Transform tran = (Transform)hash_param["button"];
		// The quality button's own name holds the chosen index, while the scroll id is on the item
		// row three levels up.
		List<string> param_list = Util.GetParamList(tran.name);
		
		int select_quality_idx = 0;
		if(!int.TryParse(param_list[0] ,out select_quality_idx))
		{
			Debug.LogError("param error");
			yield break;
		}
		
		param_list = Util.GetParamList(tran.parent.parent.parent.name);
		
		int id = 0;
		if(!int.TryParse(param_list[0] ,out id))
		{
			Debug.LogError("param error");
			yield break;
		}
		
		// Remove followed by Add replaces any earlier choice for this scroll.
		if(m_select_quality_dic.ContainsKey(id)){
			m_select_quality_dic.Remove(id);
		}
		m_select_quality_dic.Add(id,select_quality_idx);
		AddParam(hash_param,"select_quality_dic",m_select_quality_dic);

		AddParam (hash_param, "re_pos",false);
		
		ScrollsEquipBrief scrolls_equip_brief = new ScrollsEquipBrief ();
		for(int i=0;i<m_scrolls_equip_list.Count;i++){
			if(m_scrolls_equip_list[i].m_sb.m_id == id){
				scrolls_equip_brief = m_scrolls_equip_list[i];
			}
		}
		AddParam (hash_param, "scrolls_equip_brief", scrolls_equip_brief);
		// Passes the item row so the view redraws only that row instead of the whole list.
		AddParam (hash_param, "trans", tran.parent.parent.parent);
		
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_display_btn(Hashtable hash_param){
		Transform tran = (Transform)hash_param["button"];
		List<string> param_list = Util.GetParamList(tran.parent.parent.name);
		int id = 0;
		if(!int.TryParse(param_list[0] ,out id))
		{
			Debug.LogError("param error");
			yield break;
		}

		// Marks this scroll's requirement section as shown.
		if(m_require_display_dic.ContainsKey(id)){
			m_require_display_dic.Remove(id);
		}
		m_require_display_dic.Add(id,true);
		AddParam (hash_param, "require_display_dic", this.m_require_display_dic);

		AddParam (hash_param, "re_pos",false);
		RenderView(hash_param);
	}

	public IEnumerator action_guide_btn(Hashtable hash_param){
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_scrolls_design_help_btn(Hashtable hash_param){
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_filter_btn(Hashtable hash_param){
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_scrolls_bag_btn(Hashtable hash_param){
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_get_material_btn(Hashtable hash_param){
		Hashtable param = new Hashtable ();
		// Opens the generic Get window for material chests. Its callback, action_refresh, redraws
		// this page in place when the window replies.
		param.Add ("chest_type_status", UI_CHEST_TYPE.MAT);
		List<int> chest_type_list = new List<int> ();
		chest_type_list.Add (7);
		chest_type_list.Add (2);
		param.Add ("chest_type_list", chest_type_list);
		param.Add ("window_title", DocmData.GetLabel (61003));
		param.Add ("callback", MsgHelper.Action (m_cur_plugin, "action_refresh"));
		MsgManager.Broadcast (MsgHelper.Action ("Get", "action_open"), param);

		RenderView (hash_param);
		yield break;
	}

	public IEnumerator action_help_info_btn(Hashtable hash_param){
		Hashtable param = new Hashtable ();
		param.Add ("src_type", SourceEnum.ScrollForge);
		MsgManager.Broadcast (MsgHelper.Action ("HelpInfo", "action_open"), param);
		RenderView (hash_param);
		yield break;
	}
}

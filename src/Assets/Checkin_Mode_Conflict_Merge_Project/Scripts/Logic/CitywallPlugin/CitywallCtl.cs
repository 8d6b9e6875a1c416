/*
 * Drives the city wall building panel. Each action_ coroutine is reached by a broadcast message.
 * It reads counts and training or healing state from CityWallModel, packs them into the Hashtable
 * through ClearParam and AddParam, and hands it to RenderView. Two fields carry state between
 * calls: m_citywall_status picks the main page or the repair page, and m_cur_status picks the
 * troop tab (0, 1 or 2, also the category index passed to CityWallModel). Page changes are
 * broadcasts back to this plugin, so action_repair_btn leads on to action_set_repair_page. Network
 * actions wait on NetProtocol.SyncRequest and refresh the panel only when the error code is 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Panel controller built on BuildingBaseCtl; its action_ coroutines are the message entry points
/// it answers.
/// </summary>
public class CitywallCtl:BuildingBaseCtl
{
	private int m_citywall_status; //0主页面   1修理页面
	private int m_cur_status;  //用于判断当前tab页的
	/// <summary>
	/// Number of tab advances made by CheckCurStatusValid in its current run;
	/// action_set_repair_page sets it back to 0 before each run, so the rotation stops after three
	/// steps.
	/// </summary>
	private int m_check_times = 0;

	private int m_cur_idx = -1;   //当前选中第几个item

	public override IEnumerator action_open(Hashtable hash_param)
	{
		// Callers that pass no position get the wall's position, looked up by building type,
		// before base.action_open receives the table.
		if(!hash_param.ContainsKey("building_pos"))
		{
			int building_pos = BuildingModel.GetPosByType((int)BUILDING_TYPE.CITY_WALL);
			hash_param.Add("building_pos", building_pos);
		}
		// Waits for the base open to finish before activating the object and filling the view
		// data.
		yield return StartCoroutine(base.action_open(hash_param));
		
		if(!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}

		int can_heal_count = CityWallModel.GetWoundedBriefCount();
		// An explicit citywall_status wins. Otherwise the page drops to main only when nothing can
		// be healed; with wounded troops present, the previous page value is kept.
		if(hash_param.ContainsKey("citywall_status"))
		{
			 m_citywall_status = (int)hash_param["citywall_status"];
		}
		else
		{
			if(can_heal_count <= 0)
			{
				m_citywall_status = 0; //进入主页面
			}
		}

		m_cur_status = 0;  //普通 野蛮 精灵 轮训
		if(hash_param.ContainsKey("train_status"))
		{
			m_cur_status = (int)hash_param["train_status"];
		}

		// The incoming keys are read above, before ClearParam, so the values needed later are
		// already held in fields and locals.
		ClearParam(hash_param);

		// Per-category wounded counts for categories 0, 1 and 2, the same indexes the tabs store
		// in m_cur_status.
		int normal_can_heal_count=CityWallModel.GetCityWallWoundedBriefList(0).Count;
		AddParam(hash_param,"normal_can_heal_count",normal_can_heal_count);
		
		int savage_can_heal_count=CityWallModel.GetCityWallWoundedBriefList(1).Count;
		AddParam(hash_param,"savage_can_heal_count",savage_can_heal_count);
		
		int elevs_can_heal_count=CityWallModel.GetCityWallWoundedBriefList(2).Count;
		AddParam(hash_param,"elevs_can_heal_count",elevs_can_heal_count);

		AddParam(hash_param, "train_status", m_cur_status);
		AddParam(hash_param, "citywall_status", m_citywall_status);
		AddParam(hash_param, "can_heal_count", can_heal_count);
		
		bool is_training = CityWallModel.IsTraining();
		AddParam(hash_param, "is_training", is_training);
		bool is_healing = CityWallModel.IsHealing();
		AddParam(hash_param, "is_healing", is_healing);

		CityWallTrain defense_train = CityWallModel.GetTraining();
		AddParam(hash_param, "defense_train", defense_train);
		CityWallTrain defense_heal = CityWallModel.GetHealing();
		AddParam(hash_param, "defense_heal", defense_heal);
		
		CityWallSpace defense_space = CityWallModel.GetSpace();
		AddParam(hash_param, "defense_space", defense_space);
		CityWallSpace heal_space = CityWallModel.GetHealSpace();
		AddParam(hash_param, "heal_space", heal_space);

		bool is_reposition = true;   //是否重置cur_idx
		if(hash_param.ContainsKey("re_position"))
		{
			is_reposition = (bool)hash_param["re_position"];
		}
		AddParam(hash_param, "re_position", is_reposition);
		
		RenderView(hash_param);
	}

	public override IEnumerator action_close(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_close(hash_param));
		
		RenderView(hash_param);
	}
	
	IEnumerator action_back_btn(Hashtable map)
	{
		// On the repair page, back reopens the main page with re_position true; on the main page
		// it closes the panel.
		if(m_citywall_status == 1)
		{
			m_citywall_status = 0;
			Hashtable param = new Hashtable();
			param.Add("re_position", true);
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_open"), param);
		}
		else
		{
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
		}
		
		yield break;
	}

	/// <summary>
	/// The three tab handlers differ only in the index stored in m_cur_status. The current page
	/// decides whether the list comes from the trainable briefs (train_brief) or the wounded briefs
	/// (heal_brief) for that index.
	/// </summary>
	IEnumerator action_normal_tab_btn(Hashtable hash_param)
	{
		ClearParam(hash_param);
		
		m_cur_status = 0;
		AddParam(hash_param, "train_status", m_cur_status);
		AddParam(hash_param, "citywall_status", m_citywall_status);

		bool is_reposition = true;   //是否重置cur_idx
		if(hash_param.ContainsKey("re_position"))
		{
			is_reposition = (bool)hash_param["re_position"];
		}
		AddParam(hash_param, "re_position", is_reposition);

		if(m_citywall_status == 0)
		{
			List<CityWallBrief> brief_list = CityWallModel.GetCityWallBriefList(m_cur_status);
			AddParam(hash_param, "train_brief", brief_list);
		}
		else
		{
			List<CityWallBrief> brief_list = CityWallModel.GetCityWallWoundedBriefList(m_cur_status);
			AddParam(hash_param, "heal_brief", brief_list);
		}
		
		RenderView(hash_param);
		yield break;
	}

	IEnumerator action_savage_tab_btn(Hashtable hash_param)
	{
		ClearParam(hash_param);
		
		m_cur_status = 1;
		AddParam(hash_param, "train_status", m_cur_status);
		AddParam(hash_param, "citywall_status", m_citywall_status);

		bool is_reposition = true;   //是否重置cur_idx
		if(hash_param.ContainsKey("re_position"))
		{
			is_reposition = (bool)hash_param["re_position"];
		}
		AddParam(hash_param, "re_position", is_reposition);

		if(m_citywall_status == 0)
		{
			List<CityWallBrief> brief_list = CityWallModel.GetCityWallBriefList(m_cur_status);
			AddParam(hash_param, "train_brief", brief_list);
		}
		else
		{
			List<CityWallBrief> brief_list = CityWallModel.GetCityWallWoundedBriefList(m_cur_status);
			AddParam(hash_param, "heal_brief", brief_list);
		}
		
		RenderView(hash_param);
		yield break;
	}

	IEnumerator action_elves_tab_btn(Hashtable hash_param)
	{
		ClearParam(hash_param);

		m_cur_status = 2;
		AddParam(hash_param, "train_status", m_cur_status);
		AddParam(hash_param, "citywall_status", m_citywall_status);

		bool is_reposition = true;   //是否重置cur_idx
		if(hash_param.ContainsKey("re_position"))
		{
			is_reposition = (bool)hash_param["re_position"];
		}
		AddParam(hash_param, "re_position", is_reposition);
		
		if(m_citywall_status == 0)
		{
			List<CityWallBrief> brief_list = CityWallModel.GetCityWallBriefList(m_cur_status);
			AddParam(hash_param, "train_brief", brief_list);
		}
		else
		{
			List<CityWallBrief> brief_list = CityWallModel.GetCityWallWoundedBriefList(m_cur_status);
			AddParam(hash_param, "heal_brief", brief_list);
		}
		
		RenderView(hash_param);
		yield break;
	}
	
	IEnumerator action_repair_btn(Hashtable hash_param)
	{
		// Resets the tab to 0 before the repair page is built, so CheckCurStatusValid starts its
		// search from the first category.
		m_cur_status = 0;
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_set_repair_page"), hash_param);
		yield break;
	}

	IEnumerator action_set_repair_page(Hashtable hash_param)
	{
		ClearParam(hash_param);

		m_citywall_status = 1;
		AddParam(hash_param, "citywall_status", m_citywall_status);
		
		int normal_can_heal_count=CityWallModel.GetCityWallWoundedBriefList(0).Count;
		AddParam(hash_param,"normal_can_heal_count",normal_can_heal_count);
		
		int savage_can_heal_count=CityWallModel.GetCityWallWoundedBriefList(1).Count;
		AddParam(hash_param,"savage_can_heal_count",savage_can_heal_count);
		
		int elevs_can_heal_count=CityWallModel.GetCityWallWoundedBriefList(2).Count;
		AddParam(hash_param,"elevs_can_heal_count",elevs_can_heal_count);

		// A fresh budget of three advances for each repair-page open.
		m_check_times = 0;
		CheckCurStatusValid(normal_can_heal_count, savage_can_heal_count, elevs_can_heal_count);
		AddParam(hash_param, "cur_status", m_cur_status);
		
		RenderView(hash_param);
		yield break;
	}

	/// <summary>
	/// Moves m_cur_status forward until it lands on a category with wounded troops. Example: with
	/// counts 0, 0, 5 it checks tab 0 (0), then tab 1 (0), then tab 2 (5), and stops at 2. With all
	/// counts 0 it steps 0→1→2→3, using up its three advances, and falls back to 0. Index 3 has no
	/// case, so its count stays 0.
	/// </summary>
	void CheckCurStatusValid(int normal_can_heal_count, int savage_can_heal_count, int elevs_can_heal_count)
	{
		//切换时需要确认治疗数量
		int count = 0;
		switch (m_cur_status)
		{
			case 0:
			{
				count = normal_can_heal_count;
				break;
			}
			case 1:
			{
				count = savage_can_heal_count;
				break;
			}
			case 2:
			{
				count = elevs_can_heal_count;
				break;
			}
		}
		
		if(count <= 0)
		{
			if(m_check_times < 3)  //设置法则是轮流设置，要设置次数的上限
			{
				m_check_times ++;
				// Wraps to 0 only after 3. Because m_check_times limits the run to three steps, a
				// run starting at 0 reaches at most 3.
				m_cur_status = m_cur_status + 1 <= 3 ? (m_cur_status + 1) : 0;
				CheckCurStatusValid(normal_can_heal_count, savage_can_heal_count, elevs_can_heal_count);
			}
			else
			{
				m_cur_status = 0;
			}
		}
	}

	/// <summary>
	/// The tapped item's GameObject name carries its parameters. Util.GetParamList splits it and
	/// the first entry is parsed as the troop id, so a non-numeric first part makes int.Parse
	/// throw.
	/// </summary>
	IEnumerator action__d_train_list_item(Hashtable hash_param)
	{
		Transform button = (Transform)hash_param["button"];
		List<string> param = Util.GetParamList(button.name);
		
		ClearParam(hash_param);
		AddParam(hash_param, "troop_id", int.Parse(param[0]));
		
		RenderView(hash_param);
		yield break;
	}
	
	/// <summary>
	/// Same as the train list handler, for items in the wounded list.
	/// </summary>
	IEnumerator action__d_heal_list_item(Hashtable hash_param)
	{
		Transform button = (Transform)hash_param["button"];
		List<string> param = Util.GetParamList(button.name);
		
		ClearParam(hash_param);
		AddParam(hash_param, "troop_id", int.Parse(param[0]));
		
		RenderView(hash_param);
		yield break;
	}
	
	/// <summary>
	/// Opens the Error panel with the text for error description 10129. Confirming routes to
	/// action_train_cancel on this plugin, so the cancel runs only after the player agrees.
	/// </summary>
	IEnumerator action_item_cancel_btn(Hashtable hash_param)
	{
		Hashtable err_param = new Hashtable();
		err_param.Add("status", 1);
		err_param.Add("content", DocmData.GetErrorDesc(10129));
		err_param.Add("confirm", MsgHelper.Action(m_cur_plugin, "action_train_cancel"));
		
		MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), err_param);
		yield break;
	}

	IEnumerator action_item_speed_up_btn(Hashtable hash_param)
	{
		// Training takes priority over healing. action_id stays 0 when neither is running, and
		// then no speed-up panel opens.
		long action_id = 0;
		if(CityWallModel.IsTraining())
		{
			CityWallTrain city_wall_train = CityWallModel.GetTraining();
			action_id = city_wall_train.m_action_id;
		}
		else if(CityWallModel.IsHealing())
		{
			action_id = CityWallModel.GetHealing().m_action_id;
		}

		if(action_id != 0)
		{
			Hashtable hash_table = new Hashtable();
			hash_table.Add("action_id", action_id);
			hash_table.Add("status", m_citywall_status);
			// SpeedUp calls back into action_confirm_speed_up, which reopens this panel on the
			// current tab.
			hash_table.Add("action_callback", MsgHelper.Action("Citywall", "action_confirm_speed_up"));
			MsgManager.Broadcast(MsgHelper.Action("SpeedUp", "action_open"), hash_table);
		}
		
		yield break;
	}

	IEnumerator action_confirm_speed_up(Hashtable hash_param)
	{
		ClearParam(hash_param);
		hash_param.Add("status", m_citywall_status);
		hash_param.Add("train_status", m_cur_status);

		MsgManager.Broadcast(MsgHelper.Action("Citywall", "action_open"), hash_param);
		yield break;
	}
	
	private void SetErrorWindow(string content, int status = 0)
	{
		Hashtable hash_error = new Hashtable();
		hash_error.Add("status", status);
		hash_error.Add("content", content);
		MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash_error);
	}
	
	public IEnumerator action_train_cancel(Hashtable map)
	{
		MdNetParam mdnp = null;
		
		// Anything that is not training is treated as healing, so the heal action is the one
		// cancelled.
		if(CityWallModel.IsTraining())
		{
			CityWallTrain cwt = CityWallModel.GetTraining();
			mdnp = CityWallModel.RequestTroopTrainCancel(cwt.m_action_id);
		}
		else
		{
			CityWallTrain cwt = CityWallModel.GetHealing();
			mdnp = CityWallModel.RequestTroopHealCancel(cwt.m_action_id);
		}

		if(mdnp != null)
		{
			yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
			
			int err_code = NetProtocol.GetErrCode(mdnp, true);
			// A nonzero error code ends the coroutine without reopening the panel or refreshing
			// train progress.
			if(err_code != 0)
			{
				yield break;
			}

			Hashtable table_param = new Hashtable();
			table_param.Add("status", m_citywall_status);
			table_param.Add("train_status", m_cur_status);
			
			MsgManager.Broadcast(MsgHelper.Action("Citywall", "action_open"), table_param);

			// After a successful cancel, the system plugin is told to refresh train progress.
			MsgManager.Broadcast(MsgHelper.Action("system", "action_refresh_train_progress"), new Hashtable());
		}
	}

	IEnumerator action_item_help_btn(Hashtable hash_param)
	{
		// The training action comes first. If its action_id is 0 the healing action is used
		// instead, and if that is also 0 no help request is sent.
		CityWallTrain city_wall_train = CityWallModel.GetTraining();
		if(city_wall_train.m_action_id == 0)
		{
			city_wall_train = CityWallModel.GetHealing();
		}

		if(city_wall_train.m_action_id == 0)
		{
			yield break;
		}
		
		MdNetParam mdnp = AllianceModel.RequestHelpSelf(city_wall_train.m_action_id);
		yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
		
		int err_code = NetProtocol.GetErrCode(mdnp, true);
		if(err_code != 0)
		{
			yield break;
		}

		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_open"), null);
	}

	/// <summary>
	/// Rebuilds counts, progress and spaces for the panel after a train or heal update.
	/// </summary>
	IEnumerator action_train_or_heal_callback(Hashtable hash_param)
	{
		List<CityWallBrief> brief_list = CityWallModel.GetCityWallBriefList(m_cur_status);
		AddParam(hash_param, "train_brief", brief_list);

		List<CityWallBrief> wounded_list = CityWallModel.GetCityWallWoundedBriefList(m_cur_status);
		AddParam(hash_param, "heal_brief", wounded_list);

		int can_heal_count = CityWallModel.GetWoundedBriefCount();

		ClearParam(hash_param);
		
		AddParam(hash_param, "can_heal_count", can_heal_count);
		
		int normal_can_heal_count=CityWallModel.GetCityWallWoundedBriefList(0).Count;
		AddParam(hash_param,"normal_can_heal_count",normal_can_heal_count);
		
		int savage_can_heal_count=CityWallModel.GetCityWallWoundedBriefList(1).Count;
		AddParam(hash_param,"savage_can_heal_count",savage_can_heal_count);
		
		int elevs_can_heal_count=CityWallModel.GetCityWallWoundedBriefList(2).Count;
		AddParam(hash_param,"elevs_can_heal_count",elevs_can_heal_count);
		
		bool is_training = CityWallModel.IsTraining();
		AddParam(hash_param, "is_training", is_training);
		bool is_healing = CityWallModel.IsHealing();
		AddParam(hash_param, "is_healing", is_healing);
		
		CityWallTrain defense_train = CityWallModel.GetTraining();
		AddParam(hash_param, "defense_train", defense_train);
		CityWallTrain defense_heal = CityWallModel.GetHealing();
		AddParam(hash_param, "defense_heal", defense_heal);
		
		CityWallSpace defense_space = CityWallModel.GetSpace();
		AddParam(hash_param, "defense_space", defense_space);
		CityWallSpace heal_space = CityWallModel.GetHealSpace();
		AddParam(hash_param, "heal_space", heal_space);

		// When no wounded troops remain while the repair page is showing, the panel moves back to
		// the main page on the first tab, since nothing is left to heal.
		if(can_heal_count <= 0)
		{
			if(m_citywall_status == 1)
			{
				m_citywall_status = 0;
				m_cur_status = 0;  //去第一页
				
				AddParam(hash_param, "cur_status", m_cur_status);
				AddParam(hash_param, "city_status", m_citywall_status);
			}
		}
		
		RenderView(hash_param);
		yield break;
	}
}

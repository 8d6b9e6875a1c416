/*
 * Runs the research building's window as a set of coroutine handlers, reached through broadcasts
 * built with MsgHelper.Action. Each handler puts values into the shared parameter table with
 * AddParam and then calls RenderView. There are three views. The list page loads the categories
 * and the research action in progress. A category click loads that category's techs into
 * m_tech_list and m_last_click_type. The detail page loads m_research_detail for one tech. Each
 * view's buttons act on whatever the previous loader stored, so a view must be loaded before its
 * buttons fire. ResearchModel.m_last_oprate_tech_dic keeps the last tech started per category
 * across all of these handlers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResearchCtl : BuildingBaseCtl
{
	/// <summary>
	/// Records which view was loaded last (list, detail or tree); each page loader sets it on
	/// entry.
	/// </summary>
	private int m_status;
	/// <summary>
	/// Category briefs, filled by the list page. The tree loaders fill it lazily when it is still
	/// null, for example when the window opened straight on a detail.
	/// </summary>
	private List<ResearchCategoryBrief> m_tech_type_list;
	/// <summary>
	/// Techs of the category in m_last_click_type. action__d_tech_item indexes it with the number
	/// taken from the clicked item's name, so a tree page must have loaded it first.
	/// </summary>
	private List<ResearchBrief> m_tech_list;
	/// <summary>
	/// The action shown on the list page. It is reset to a fresh ActionDetail when nothing is
	/// researching, so the researching_* buttons then send that empty action's id.
	/// </summary>
	private ActionDetail m_cur_research_action = new ActionDetail();
	/// <summary>
	/// Message name broadcast once, with an empty table, when the window closes.
	/// </summary>
	private string m_callback;

	/// <summary>
	/// How the window was opened, tree or detail. When it was opened as detail, the detail back
	/// button closes the window instead of returning to a tree.
	/// </summary>
	private int m_page_status;
	private bool m_is_researching = false;
	private ResearchDetail m_research_detail;
	/// <summary>
	/// Category whose tree is shown. It comes from the tech's category on a detail open or from a
	/// clicked category, and the tree refresh and action_last_operate_research_status read it.
	/// </summary>
	private int m_last_click_type;
	/// <summary>
	/// Tech whose detail page was opened last; action_resource_callback reopens it. It stays -1
	/// until a detail page opens.
	/// </summary>
	private int m_cur_tech_id = -1;

	/// <summary>
	/// Routes the prefixed Resource action_refresh message to action_resource_callback, so a
	/// resource refresh reopens the current tech's detail.
	/// </summary>
	public static void Init()
	{
		MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("Resource", "action_refresh"), MsgHelper.Action("Research", "action_resource_callback"), false);
	}

	public override IEnumerator action_init(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_init(hash_param));
	}

	public override IEnumerator action_open(Hashtable hash_param)
	{
		// Callers may leave out the position; it then falls back to the position of the research
		// building type.
		if (!hash_param.ContainsKey("building_pos"))
		{
			int building_pos = BuildingModel.GetPosByType((int)Enum_BuildingType.research);
			hash_param.Add("building_pos", building_pos);
		}
		yield return StartCoroutine(base.action_open(hash_param));

		// Tree is the default. Only an explicit page_status of detail opens straight on one tech.
		m_page_status = (int)Page_status.tree;
		if (hash_param.ContainsKey("page_status"))
		{
			m_page_status = (int)hash_param["page_status"];
		}

		if (m_page_status == (int)Page_status.detail)
		{
			// A detail open requires tech_id; the cast fails when it is missing. Taking the tech's
			// category here gives the tree refresh a category to show.
			int tech_id = (int)hash_param["tech_id"];
			m_last_click_type = ResearchModel.GetResearchCategory(tech_id);
			AddParam(hash_param, "tech_id", tech_id);
		}
		else if (m_page_status == (int)Page_status.tree)
		{
			ClearParam(hash_param);
		}

		AddParam(hash_param, "page_status", m_page_status);

		// Cleared first, so a callback from an earlier open is never broadcast for this one.
		m_callback = null;
		if (hash_param.ContainsKey("callback"))
		{
			m_callback = (string)hash_param["callback"];
		}

		RenderView(hash_param);
	}

	public override IEnumerator action_close(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_close(hash_param));
		ClearParam(hash_param);

		// The stored callback fires after the base close, then is dropped, so it runs at most once
		// per open.
		if (!string.IsNullOrEmpty(m_callback))
		{
			MsgManager.Broadcast(m_callback, new Hashtable());
		}
		m_callback = null;

		RenderView(hash_param); yield return false;
	}

	private IEnumerator action_research_list_page(Hashtable hash_param)
	{
		m_status = (int)Page_Status.List;
		int gems = UserData.GetGems();
		AddParam(hash_param, "gems", gems);
		m_tech_type_list = ResearchModel.GetResearchCategoryBriefList();
		AddParam(hash_param, "tech_type_list", m_tech_type_list);

		// 显示正在研究状态
		m_is_researching = false;
		m_cur_research_action = new ActionDetail();
		// Only the first research action is treated as the current one.
		List<ActionDetail> ad_list = ActionModel.GetActionDetailList((int)Enum_ActionType.research, (int)Enum_ActionSubType.research);
		if (ad_list.Count > 0)
		{
			m_is_researching = true;
			m_cur_research_action = ad_list[0];
			int tech_id = ((ActionParamResearch)m_cur_research_action.m_param).m_id;
			ResearchBrief rb = ResearchModel.GetResearchBrief(tech_id);
			// Adds an entry only when the category has none, so an entry written by a buy or
			// research start is kept.
			if (!ResearchModel.m_last_oprate_tech_dic.ContainsKey(rb.m_category))
			{
				ResearchModel.m_last_oprate_tech_dic.Add(rb.m_category, tech_id);
			}
		}
		AddParam(hash_param, "is_researching", m_is_researching);
		AddParam(hash_param, "cur_research_action", m_cur_research_action);

		RenderView(hash_param);
		yield break;
	}

	/// <summary>
	/// Cancel takes two steps: this opens the error dialog with a confirm message, and only
	/// action_ok_cancel sends the request.
	/// </summary>
	public IEnumerator action_researching_cancel_btn(Hashtable hash_param)
	{
		Hashtable err_param = new Hashtable();
		err_param.Add("status", 1);
		err_param.Add("content", DocmData.GetErrorDesc(10129));
		err_param.Add("confirm", MsgHelper.Action(m_cur_plugin, "action_ok_cancel"));
		MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), err_param);
		yield break;
	}

	public IEnumerator action_ok_cancel(Hashtable hash_param)
	{
		// The progress status and list page are refreshed after the request without reading its
		// error code.
		MdNetParam mdnp = ActionModel.RequestCancel(m_cur_research_action.m_action_id);
		yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
		MsgManager.Broadcast(MsgHelper.Action("Main", "action_refresh_progress_status"), new Hashtable());
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_research_list_page"), new Hashtable());
		RenderView(hash_param);
	}

	public IEnumerator action_researching_speed_up_btn(Hashtable hash_param)
	{
		Hashtable hash = new Hashtable();
		hash.Add("action_id", m_cur_research_action.m_action_id);
		// After a speed-up the SpeedUp window broadcasts this callback, which reloads the list
		// page.
		hash.Add("action_callback", MsgHelper.Action(m_cur_plugin, "action_research_list_page"));
		MsgManager.Broadcast(MsgHelper.Action("SpeedUp", "action_open"), hash);
		yield break;
	}

	public IEnumerator action_researching_help_btn(Hashtable hash_param)
	{
		MdNetParam param = AllianceModel.RequestHelpSelf(m_cur_research_action.m_action_id);
		yield return StartCoroutine(NetProtocol.SyncRequest(param));
		// Any error ends the handler silently; only success reloads the list page.
		int err_code = NetProtocol.GetErrCode(param);
		if (err_code != (int)Enum_ErrorCode.none)
		{
			yield break;
		}

		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_research_list_page"), new Hashtable());
		yield break;
	}

	public IEnumerator action_researching_free_btn(Hashtable hash_param)
	{
		MdNetParam mdnp = ActionModel.RequestFreeSpeedUp(m_cur_research_action.m_action_id);
		yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
		int err_code = NetProtocol.GetErrCode(mdnp);
		if (err_code != (int)Enum_ErrorCode.none)
		{
			yield break;
		}
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_research_list_page"), new Hashtable());
		yield break;
	}

	/// <summary>
	/// hash_param:
	/// tech_id
	/// </summary>
	/// <param name="map"></param>
	/// <returns></returns>
	private IEnumerator action_open_research_detail(Hashtable map)
	{
		m_status = (int)Page_Status.Detail;
		int id = (int)map["tech_id"];
		m_cur_tech_id = id;
		m_research_detail = ResearchModel.GetResearchDetail(id);
		AddParam(map, "tech_detail", m_research_detail);

		// The view gets re_pos true unless the caller passed a value. The help button passes false
		// when it reopens the same tech.
		if (map.ContainsKey("re_pos"))
		{
			AddParam(map, "re_pos", map["re_pos"]);
		}
		else
		{
			AddParam(map, "re_pos", true);
		}
		RenderView(map);
		yield break;
	}

	private IEnumerator action_back_btn(Hashtable hash_param)
	{
		MsgManager.Broadcast(MsgHelper.Action("Research", "action_close"), new Hashtable());
		yield return false;
	}

	private IEnumerator  action_tree_back_btn(Hashtable hash_param)
	{
		RenderView(hash_param);
		yield return false;
	}

	private IEnumerator action_detail_back_btn(Hashtable hash_param)
	{
		// A window opened directly on a detail has no tree to return to, so back closes the whole
		// window.
		if (m_page_status == (int)Page_status.detail)
		{
			MsgManager.Broadcast(MsgHelper.Action("Research", "action_close"), new Hashtable());
		}
		else
		{
			MsgManager.Broadcast(MsgHelper.Action("Research", "action_refresh_tree_page"), new Hashtable());
		}
		yield return false;
	}

	/// <summary>
	/// 取消研究
	/// </summary>
	/// <param name="map"></param>
	/// <returns></returns>
	public IEnumerator action_research_cancel_btn(Hashtable map)
	{
		Hashtable err_param = new Hashtable();
		err_param.Add("status", 1);
		err_param.Add("content", DocmData.GetErrorDesc(10129));
		err_param.Add("confirm", MsgHelper.Action(m_cur_plugin, "action_research_confirm_cancel"));
		MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), err_param);
		yield break;
	}

	public IEnumerator action_research_confirm_cancel(Hashtable map)
	{
		// Acts on the detail page's action id, not the list page's, and loads no page afterwards.
		MdNetParam mdnp = ActionModel.RequestCancel(m_research_detail.m_action_id);
		yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
		yield break;
	}

	public IEnumerator action_research_speed_up_btn(Hashtable map)
	{
		Hashtable hash_table = new Hashtable();
		hash_table.Add("action_id", m_research_detail.m_action_id);
		// No action_callback is passed, unlike the list page's speed-up, so no page is reloaded
		// from here.
		MsgManager.Broadcast(MsgHelper.Action("SpeedUp", "action_open"), hash_table);
		yield break;
	}

	public IEnumerator action_research_help_upgrade_btn(Hashtable map)
	{
		MdNetParam mdnp = AllianceModel.RequestHelpSelf(m_research_detail.m_action_id);
		yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
		int err_code = NetProtocol.GetErrCode(mdnp);
		// On success the same tech is reopened with re_pos false.
		if( err_code == 0 ) {
			Hashtable param = new Hashtable();
			param.Add("re_pos", false);
			param.Add("tech_id", m_research_detail.m_id);
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_open_research_detail"), param);
		}
		yield break;
	}

	public IEnumerator action_research_free_btn(Hashtable map)
	{
		MdNetParam mdnp = ActionModel.RequestFreeSpeedUp(m_research_detail.m_action_id);
		yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
		// Goes back through action_detail_back_btn without reading the error code.
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_detail_back_btn"), new Hashtable());
	}

	private IEnumerator action__d_tech_item(Hashtable param)
	{
		Transform itemTans = (Transform)param["button"];
		// The first parameter in the item's name is an index into m_tech_list, the list the
		// current tree page loaded.
		int index = int.Parse(Util.GetParamList(itemTans.name)[0]);
		ResearchBrief rb = m_tech_list[index];
		Hashtable map = new Hashtable();
		map.Add("tech_id", rb.m_id);
		MsgManager.Broadcast(MsgHelper.Action("Research", "action_open_research_detail"), map);
		yield break;
	}

	private IEnumerator action_buy_btn(Hashtable hash_param)
	{
		ClearParam(hash_param);
		// The request is only built here; key3 is read from it before anything is sent.
		MdNetParam param = ResearchModel.RequestResearchUpgrade(m_research_detail.m_id, (int)Enum_Respond_Type.buy);
		int is_resource = (int)param.m_params["key3"];
		// Compares key3 with the consume-remind threshold. With a threshold of 100, a key3 of 40
		// sends the request at once; a key3 of 100 or more shows the reminder first.
		if (is_resource < DataUtil.GetConsumeRemind())
		{
			Hashtable map = new Hashtable();
			map.Add("param", param);
			MsgManager.Broadcast(MsgHelper.Action("Research", "action_buy_btn_callback"), map);
			yield break;
		}

		// gem cost needs confirmation.
		string call_back = MsgHelper.Action("Research", "action_buy_btn_callback");
		string content = DocmData.GetLabel(16026);
		Hashtable map2 = new Hashtable();
		map2.Add("param", param);
		// The reminder carries the unsent request in map2, and its confirm calls
		// action_buy_btn_callback with that request.
		MdUtil.ConsumeRemind(call_back, content, map2);
	}

	private IEnumerator action_buy_btn_callback(Hashtable hash_param)
	{
		MdNetParam param = (MdNetParam)hash_param["param"];
		yield return StartCoroutine(NetProtocol.SyncRequest(param));
		int err_code = NetProtocol.GetErrCode(param);
		if (err_code != 0)
		{
			yield break;
		}

		// Remove comes before Add because a generic Dictionary's Add throws on an existing key.
		// The category then maps to the tech just bought.
		if (ResearchModel.m_last_oprate_tech_dic.ContainsKey(m_research_detail.m_category))
		{
			ResearchModel.m_last_oprate_tech_dic.Remove(m_research_detail.m_category);
		}
		ResearchModel.m_last_oprate_tech_dic.Add(m_research_detail.m_category, m_research_detail.m_id);

		MusicManager.Play(Enum_Music.kaisyanjiu.ToString());
		MsgManager.Broadcast(MsgHelper.Action("Research", "action_close"), null); yield return false;
	}

	private IEnumerator action_research_btn(Hashtable hash_param)
	{
		ClearParam(hash_param);

		MdNetParam param = ResearchModel.RequestResearchUpgrade(m_research_detail.m_id, (int)Enum_Respond_Type.action);
		yield return StartCoroutine(NetProtocol.SyncRequest(param));
		int err_code = NetProtocol.GetErrCode(param);
		if (err_code != (int)Enum_ErrorCode.none)
		{
			// On failure the detail page of m_cur_tech_id is reopened instead of closing the
			// window.
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_resource_callback"), new Hashtable());
			yield break;
		}

		MusicManager.Play(Enum_Music.kaisyanjiu.ToString());

		if (ResearchModel.m_last_oprate_tech_dic.ContainsKey(m_research_detail.m_category))
		{
			ResearchModel.m_last_oprate_tech_dic.Remove(m_research_detail.m_category);
		}
		ResearchModel.m_last_oprate_tech_dic.Add(m_research_detail.m_category, m_research_detail.m_id);

		// During guide stage 2 the window stays open on the list page; otherwise it closes.
		if (GuideModel.IsGuideing() && GuideModel.GetCurStageIndex() == 2)
		{
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_research_list_page"), null);
		}
		else
		{
			MsgManager.Broadcast(MsgHelper.Action("Research", "action_close"), null);
		}

		MsgManager.Broadcast(MsgHelper.Action("system", "action_refresh_build_progress"), new Hashtable());

        yield return false;
	}

	private IEnumerator action_research_instant_btn(Hashtable hash_param)
	{
		ClearParam(hash_param);

		// A tech in gem_completed status goes through the buy flow instead of an instant upgrade.
		if (m_research_detail.m_research_status == (int)Enum_Research_Status.gem_completed)
		{
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_buy_btn"), null);
			yield break;
		}

		// This request is built only to read key3 and is never sent; the callback builds and sends
		// a new one.
		MdNetParam param = ResearchModel.RequestResearchUpgrade(m_research_detail.m_id, (int)Enum_Respond_Type.user);
		int is_resource = (int)param.m_params["key3"];
		if (is_resource < DataUtil.GetConsumeRemind())
		{
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_research_instant_btn_callback"), new Hashtable());
			yield break;
		}

		// gem cost needs confirmation.
		string call_back = MsgHelper.Action(m_cur_plugin, "action_research_instant_btn_callback");
		string content = DocmData.GetLabel(16026);
		Hashtable call_back_param = new Hashtable();
		// The confirm gets an empty table because action_research_instant_btn_callback rebuilds
		// the request from m_research_detail.
		MdUtil.ConsumeRemind(call_back, content, call_back_param);
	}

	private IEnumerator action_research_instant_btn_callback(Hashtable hash_param)
	{
		MdNetParam param = ResearchModel.RequestResearchUpgrade(m_research_detail.m_id, (int)Enum_Respond_Type.user);
		yield return StartCoroutine(NetProtocol.SyncRequest(param));
		int err_code = NetProtocol.GetErrCode(param);
		if (err_code != (int)Enum_ErrorCode.none)
		{
			// Same failure path as action_research_btn: reopen the current tech's detail.
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_resource_callback"), new Hashtable());
			yield break;
		}

		if (ResearchModel.m_last_oprate_tech_dic.ContainsKey(m_research_detail.m_category))
		{
			ResearchModel.m_last_oprate_tech_dic.Remove(m_research_detail.m_category);
		}
		ResearchModel.m_last_oprate_tech_dic.Add(m_research_detail.m_category, m_research_detail.m_id);

		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_detail_back_btn"), new Hashtable());
		yield break;
	}

	/// <summary>
	/// 播放收取特效
	/// </summary>
	/// <param name="building_detail"></param>
	/// <param name="research_detail"></param>
	private void PlayCollectEffect(BuildingDetail building_detail, ResearchDetail research_detail)
	{
		// Builds the collect-effect parameters from the building's position and the tech's id and
		// level, then hands them to the Effect plugin.
		CollectEffectParam cep = EffectModel.GetResearchCollectParam(building_detail.m_pos_id, research_detail.m_id, research_detail.m_level);
		Hashtable map = new Hashtable();
		map.Add("collect_effect_parma", cep);
		MsgManager.Broadcast(MsgHelper.Action("Effect", "action_collect_effect"), map);
	}

	private IEnumerator action_refresh_tree_page(Hashtable hash_param)
	{
		// Reloads the techs of the remembered category, for example when returning from a detail
		// page.
		m_tech_list = ResearchModel.GetResearchBriefList(m_last_click_type);
		AddParam(hash_param, "tech_list", m_tech_list);

		if(m_tech_type_list == null) {
			m_tech_type_list = ResearchModel.GetResearchCategoryBriefList();
		}
		// Only the first category brief that matches is added. If none matches, the parameter
		// table gets no type_brief.
		for (int i = 0; i < m_tech_type_list.Count; ++i)
		{
			if (m_last_click_type == m_tech_type_list[i].m_category)
			{
				AddParam(hash_param, "type_brief", m_tech_type_list[i]);
				break;
			}
		}

		m_status = (int)Page_Status.Tree;

		// re_pos is false here, where a category click sets true, so a refresh is marked
		// differently from a fresh selection.
		AddParam(hash_param, "re_pos", false);
		AddParam(hash_param, "last_oprate_tech_dic", ResearchModel.m_last_oprate_tech_dic);
		RenderView(hash_param);
		yield break;
	}

	private IEnumerator action__d_research_list_item(Hashtable hash_param)
	{
		ClearParam(hash_param);
		Transform trans = (Transform)hash_param["button"];
		List<string> param = Util.GetParamList(trans.name);
		// The first parameter in the button's name is the category number. A locked category is
		// only logged, and the view stays as it is.
		int category = int.Parse(param[0]);
		string msg = string.Empty;
		if (!ResearchModel.CanResearchCategory(category, ref msg))
		{
			Debug.Log("the research is lock, category=" + category);
			yield break;
		}

		// Set only after the lock check passes, so a locked click leaves the previous category and
		// list in place.
		m_last_click_type = category;
		m_tech_list = ResearchModel.GetResearchBriefList(m_last_click_type);
		AddParam(hash_param, "tech_list", m_tech_list);

		if(m_tech_type_list == null) {
			m_tech_type_list = ResearchModel.GetResearchCategoryBriefList();
		}
		for (int i = 0; i < m_tech_type_list.Count; ++i)
		{
			if (m_last_click_type == m_tech_type_list[i].m_category)
			{
				AddParam(hash_param, "type_brief", m_tech_type_list[i]);
				break;
			}
		}

		m_status = (int)Page_Status.Tree;

		AddParam(hash_param, "re_pos", true);
		AddParam(hash_param, "last_oprate_tech_dic", ResearchModel.m_last_oprate_tech_dic);
		RenderView(hash_param);
		yield return false;
	}

	public IEnumerator action_research_help_btn(Hashtable map)
	{
		Hashtable hash_table = new Hashtable();
		hash_table.Add("src_type", (int)Enum_Request_Source.HELP_REACH);
		// The HelpInfo window receives the tech id widened to long, together with its level.
		hash_table.Add("id", (long)m_research_detail.m_id);
		hash_table.Add("lv", m_research_detail.m_level);
		MsgManager.Broadcast(MsgHelper.Action("HelpInfo", "action_open"), hash_table);
		yield break;
	}

	/// <summary>
	/// hash_param:
	/// button
	/// </summary>
	/// <param name="map"></param>
	/// <returns></returns>
	public IEnumerator action_guide_btn(Hashtable map)
	{
		Transform tran = (Transform)map["button"];
		// The precondition data sits in the name of the button's fourth ancestor: [0] type, [1]
		// id, [2] level.
		List<string> param = Util.GetParamList(tran.parent.parent.parent.parent.name);
		int type = int.Parse(param[0]);
		// A missing resource opens the Resource window, with the research's common-type
		// requirements and a callback that reopens this detail.
		if (type == (int)Enum_PreconditionType.resource)
		{
            System.Collections.Hashtable hash_param = new System.Collections.Hashtable();
            int resource_id = int.Parse(param[1]);
            hash_param.Add("resource_id", resource_id);
            hash_param.Add("require_dic", DataUtil.GetRequireResourceIdList(m_research_detail.m_requirement, (int)Enum_ResourceTypeId.TYPE_COMMON, false));
            hash_param.Add("resource_callback", MsgHelper.Action(m_cur_plugin, "action_resource_callback"));
            MsgManager.Broadcast(MsgHelper.Action("Resource", "action_open"), hash_param);
			yield break;
		}


		// For non-resource types, element 0 is read again as a reward type and mapped to a quest
		// guide type. A building or alliance building with level 0 maps to buildup, any other
		// level to buildup_upgrade, and an unknown reward type to -1.
		int level = int.Parse(param[2]);
		int reward_type = int.Parse(param[0]);
		switch (reward_type)
		{
			case (int)Enum_RewardType.research:
				type = (int)Enum_QuestCompleteGuide.research;
				break;
			case (int)Enum_RewardType.building:
				if (level == 0)
				{
					type = (int)Enum_QuestCompleteGuide.buildup;
				}
				else
				{
					type = (int)Enum_QuestCompleteGuide.buildup_upgrade;
				}
				break;
			case (int)Enum_RewardType.alliance_building:
				if (level == 0)
				{
					type = (int)Enum_QuestCompleteGuide.buildup;
				}
				else
				{
					type = (int)Enum_QuestCompleteGuide.buildup_upgrade;
				}
				break;
			default:
				type = -1;
				break;
		}

		int id = int.Parse(param[1]);
		// A research precondition opens that tech's detail in place, unless the window was opened
		// as a detail; in that case it falls through to the quest guide.
		if((reward_type == (int)Enum_RewardType.research) && (m_page_status != (int)Page_status.detail)) {
			Hashtable hash_param = new Hashtable();
			hash_param.Add("tech_id", id);
			MsgManager.Broadcast(MsgHelper.Action("Research", "action_open_research_detail"), hash_param);
			yield break;
		}

		if (type == (int)Enum_QuestCompleteGuide.buildup || type == (int)Enum_QuestCompleteGuide.buildup_upgrade)
		{
			// For building guides, element 1 holds a building type, and it is replaced by that
			// type's attribute id.
			BuildingAttribute ba = BuildingModel.GetBuildingAttrByType(id);
			id = ba.m_id;
		}

		if (type == (int)Enum_QuestCompleteGuide.buildup)
		{
			int building_pos = BuildingModel.GetUpgradingBuildingPos(id);
			// If that building is already upgrading (a position other than -1), buildup becomes
			// buildup_upgrading. For example, a reward type of building with level 0 and an
			// upgrading building ends as buildup_upgrading.
			if (building_pos != -1)
			{
				type = (int)Enum_QuestCompleteGuide.buildup_upgrading;
			}
		}

		Hashtable hash_table = new Hashtable();
		hash_table.Add("quest_guide_type", type);
		hash_table.Add("id", id);
		MsgManager.Broadcast(MsgHelper.Action("QuestGuide", "action_open"), hash_table);
		// The quest guide opens first, then this window closes.
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
		yield break;
	}

	private IEnumerator action_resource_callback(Hashtable map)
	{
		Hashtable args = new Hashtable();
		// Sends m_cur_tech_id, which is -1 when no detail page has opened since this controller
		// was created.
		args.Add("tech_id", m_cur_tech_id);
		MsgManager.Broadcast(MsgHelper.Action("Research", "action_open_research_detail"), args);
		yield break;
	}

	public IEnumerator action_last_operate_research_status(Hashtable hash_param)
	{
		// Expects an entry for m_last_click_type; entries are written by the list page, buy and
		// research handlers.
		int tech_id = ResearchModel.m_last_oprate_tech_dic[m_last_click_type];
		Hashtable param = new Hashtable();
		param.Add("quest_guide_type", (int)Enum_QuestCompleteGuide.research_status);
		param.Add("id", tech_id);
		MsgManager.Broadcast(MsgHelper.Action("QuestGuide", "action_open"), param);
		yield break;
	}
}

/*
 * Drives the scroll design window: each action_* coroutine reads its Hashtable, updates controller
 * state, adds values with AddParam and hands them to RenderView. action_open loads the full scroll
 * list, then narrows it first by the selected position tab and then by the filter items. Tab,
 * filter and refresh actions repeat that narrowing from m_init_scrolls_equip_list and send the
 * result to action_scrolls_design_page through MsgManager, which owns the shown list and two
 * per-scroll dictionaries keyed by scroll id. A purchase records the scroll id and, on success,
 * triggers action_refresh, which swaps the bought entry into both lists and redraws without
 * resetting position, tab or choices.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ForgeScrollsDesignCtl : WindowBaseCtl
{
	/// <summary>
	/// Filter items that are given to the filter window and applied as the second narrowing step on
	/// every list rebuild.
	/// </summary>
	private List<FilterItem> m_fc_list = new List<FilterItem>();
	/// <summary>
	/// Unfiltered list that tab and filter changes narrow again; action_open sets it, so it must
	/// run before those actions.
	/// </summary>
	private List<ScrollsEquipBrief> m_init_scrolls_equip_list;
	private List<ScrollsEquipBrief> m_cur_show_scrolls_equip_list;
	/// <summary>
	/// Message name broadcast once on close; empty means nothing is broadcast.
	/// </summary>
	private string m_callback = string.Empty;
	
	/// <summary>
	/// Selected position tab, the first narrowing step; action_open resets it to 0 when no
	/// is_filter key is given.
	/// </summary>
	private int m_cur_pos;
	
	/// <summary>
	/// Tab last given to the page action; action_refresh sends it back so the same tab stays
	/// selected.
	/// </summary>
	private int m_cur_select_pos;
	private Transform m_last_click_buy_btn;
	
	/// <summary>
	/// Scroll id (m_sb.m_id) to chosen quality index, defaulting to each scroll's
	/// m_max_chance_index.
	/// </summary>
	private Dictionary<int, int> m_select_quality_dic = new Dictionary<int, int>();
	/// <summary>
	/// Scroll id to a display flag; defaults to false.
	/// </summary>
	private Dictionary<int, bool> m_require_display_dic = new Dictionary<int, bool>();
	/// <summary>
	/// List currently on the page, as last given to action_scrolls_design_page.
	/// </summary>
	private List<ScrollsEquipBrief> m_scrolls_equip_list = new List<ScrollsEquipBrief>();

	/// <summary>
	/// Scroll id of the last purchase; -1 means none, which makes action_refresh skip the entry
	/// swap.
	/// </summary>
	private int m_last_get_scroll_id = -1;

	private IEnumerator action_init(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_init(hash_param));
	}

	public override IEnumerator action_open(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_open(hash_param));

		// Clear first so reopening replaces the filter items instead of appending to them.
		if (hash_param.ContainsKey("fi_list"))
		{
			m_fc_list.Clear();
			m_fc_list.AddRange((List<FilterItem>)hash_param["fi_list"]);
		}
		
		if(hash_param.ContainsKey("scrolls_equip_list"))
		{
			m_init_scrolls_equip_list = (List<ScrollsEquipBrief>)hash_param["scrolls_equip_list"];
		}
		
		bool is_filter = false;
		// When is_filter is present the current tab is kept, and true also pushes the filters to
		// EquipmentModel and forces a reload below; when absent the window starts on tab 0 with
		// is_filter false.
		if(hash_param.Contains("is_filter"))
		{
			AddParam(hash_param, "is_filter", (bool)hash_param["is_filter"]);

			is_filter = (bool)hash_param["is_filter"];

			if (is_filter)
			{
				EquipmentModel.SetScrollFilterList(m_fc_list);
			}
		}
		else
		{
			m_cur_pos = 0;
			AddParam(hash_param, "is_filter", false);
		}
		
		// A list passed by the opener is used as is unless filtering; otherwise the full list
		// comes from EquipmentModel.
		if (m_init_scrolls_equip_list == null || is_filter)
			m_init_scrolls_equip_list = EquipmentModel.GetScrollsList();
		
		// Example: 30 scrolls in the full list, 12 at tab m_cur_pos, 5 of those matching
		// m_fc_list, so the view gets 5.
		List<ScrollsEquipBrief> scrolls_equip_list = EquipmentModel.FilterScrollsEquipBriefList(m_cur_pos, m_init_scrolls_equip_list, false);

		scrolls_equip_list = EquipmentModel.FilterScrollsEquipBriefList(scrolls_equip_list, m_fc_list);

		AddParam(hash_param, "scrolls_equip_list", scrolls_equip_list);
		
		// A missing title_desc reads as null from the Hashtable and is passed on as null.
		string title_desc = (string)hash_param["title_desc"];
		AddParam(hash_param, "title_desc", title_desc);
		
		m_callback = (!hash_param.ContainsKey("callback"))? string.Empty : (string)hash_param["callback"];

		AddParam(hash_param, "cur_select_pos", m_cur_pos);
		
		RenderView(hash_param);
	}
	
	public override IEnumerator action_close(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_close(hash_param));
		
		// Notifies the opener once, then clears the name so a later close without a new open fires
		// nothing.
		if (!string.IsNullOrEmpty(m_callback))
		{
			MsgManager.Broadcast(m_callback, new Hashtable());
		}
		
		m_callback = string.Empty;
		
		RenderView(hash_param);
	}

	public IEnumerator action_scrolls_design_page(Hashtable hash_param)
	{
		// scrolls_equip_list must be present, because the loop below reads its Count.
		m_scrolls_equip_list = (List<ScrollsEquipBrief>)hash_param["scrolls_equip_list"];
		AddParam(hash_param, "scrolls_equip_list", m_scrolls_equip_list);
		
		Dictionary<int, int> select_quality_dic = new Dictionary<int, int>();
		Dictionary<int, bool> require_display_dic = new Dictionary<int, bool>();
		// Builds defaults per scroll; Dictionary.Add throws if two entries share an id, so ids in
		// the list must be unique.
		for (int i = 0; i < m_scrolls_equip_list.Count; i++)
		{
			select_quality_dic.Add(m_scrolls_equip_list[i].m_sb.m_id, m_scrolls_equip_list[i].m_max_chance_index);
			require_display_dic.Add(m_scrolls_equip_list[i].m_sb.m_id, false);
		}
		
		// Passed dictionaries win, so action_refresh keeps the player's choices while tab and
		// filter changes, which pass none, reset them.
		m_select_quality_dic = (!hash_param.ContainsKey("select_quality_dic"))? select_quality_dic : (Dictionary<int, int>)hash_param["select_quality_dic"];
		m_require_display_dic = (!hash_param.ContainsKey("require_display_dic"))? require_display_dic : (Dictionary<int, bool>)hash_param["require_display_dic"];
		
		AddParam(hash_param, "select_quality_dic", m_select_quality_dic);
		AddParam(hash_param, "require_display_dic", m_require_display_dic);
		
		int scrolls_num = EquipmentModel.GetForgeSrollsNum();
		AddParam(hash_param, "scrolls_num", scrolls_num);
		
		// Re-positions by default; callers that only update contents send false.
		bool re_pos = (!hash_param.ContainsKey("re_pos"))? true : (bool)hash_param["re_pos"];
		AddParam(hash_param, "re_pos", re_pos);

		m_cur_select_pos = (!hash_param.ContainsKey("cur_select_pos"))? 0 : (int)hash_param["cur_select_pos"];
		AddParam(hash_param, "cur_select_pos", m_cur_select_pos);

		if(hash_param.Contains("is_filter"))
		{
			AddParam(hash_param, "is_filter", (bool)hash_param["is_filter"]);
		}
		
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_scrolls_design_page_back_btn(Hashtable hash_param)
	{
		// Closing through the message bus runs action_close, which fires the stored callback.
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
		
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_set_filter_btn(Hashtable hash_param)
	{
		Hashtable param = new Hashtable();
		// The filter window receives m_fc_list itself, not a copy, and answers through
		// action_filter_btn_callback.
		param.Add("fi_list", m_fc_list);
		param.Add("call_back_action", MsgHelper.Action(m_cur_plugin, "action_filter_btn_callback"));
		MsgManager.Broadcast (MsgHelper.Action ("ForgeFilter", "action_open"), param);
		yield break;
	}

	public IEnumerator action_refresh(Hashtable hash_param)
	{
		// After a purchase, re-read the bought scroll and swap it into both the shown and the full
		// list, so later tab and filter rebuilds also see the new data.
		if (m_last_get_scroll_id != -1)
		{
			ScrollsEquipBrief seb = EquipmentModel.GetScrollsEquipBriefById(m_last_get_scroll_id, false);

			for (int i = 0; i < m_scrolls_equip_list.Count; i++)
			{
				if (m_scrolls_equip_list[i].m_sb.m_id == m_last_get_scroll_id)
				{
					m_scrolls_equip_list[i] = seb;
				}
			}

			for (int i = 0; i < m_init_scrolls_equip_list.Count; i++)
			{
				if (m_init_scrolls_equip_list[i].m_sb.m_id == m_last_get_scroll_id)
				{
					m_init_scrolls_equip_list[i] = seb;
				}
			}
		}

		// Resends the current state with re_pos false, so position, tab and choices survive the
		// redraw.
		Hashtable param = new Hashtable();
		param.Add("scrolls_equip_list", m_scrolls_equip_list);
		param.Add("re_pos", false);
		param.Add("select_quality_dic", m_select_quality_dic);
		param.Add("require_display_dic", m_require_display_dic);
		param.Add("cur_select_pos", m_cur_select_pos);
		
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_scrolls_design_page"), param);

		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_scrolls_detail_btn(Hashtable hash_param)
	{
		Transform tran = (Transform)hash_param["button"];
		// The scroll id is the first parameter in the name of the button's great-grandparent
		// transform, so the row layout fixes the number of parent hops.
		List<string> param_list = Util.GetParamList(tran.parent.parent.parent.name);
		
		int id = 0;
		if (!int.TryParse (param_list[0], out id))
		{
			Debug.LogError("param error");
			yield break;
		}

		ScrollsEquipBrief sb = EquipmentModel.GetScrollsEquipBriefById(id);
		Hashtable param = new Hashtable();
		param.Add("srolls_brief", sb);
		param.Add("callback", MsgHelper.Action(m_cur_plugin, "action_refresh"));
		MsgManager.Broadcast (MsgHelper.Action ("ForgeScrollsDetail", "action_open"), param);
		
		RenderView(hash_param);
		yield break;
	}
	
	public IEnumerator action_get_scrolls_btn(Hashtable hash_param)
	{
		Transform tran = (Transform)hash_param["button"];
		// Here the id sits four levels up, one more than for the detail button.
		List<string> param_list = Util.GetParamList(tran.parent.parent.parent.parent.name);
		
		int id = 0;
		if (!int.TryParse (param_list[0], out id))
		{
			Debug.LogError("param error");
			yield break;
		}

		// Both are recorded before the request, and the id stays set even when the request fails.
		m_last_click_buy_btn = tran;

		m_last_get_scroll_id = id;

		ScrollsBrief sb = EquipmentModel.GetSrollsBriefById(m_last_get_scroll_id);

		MdNetParam mdnp = EquipmentModel.RequestBuyScroll(sb);
		// Waits for the answer; a non-zero error code ends the action with no tips and no refresh.
		yield return StartCoroutine (NetProtocol.SyncRequest (mdnp));
		int err_code = NetProtocol.GetErrCode (mdnp, true);
		if (err_code != 0)
		{
			Debug.LogError("get scrolls failed, err_code=" + err_code);
			yield break;
		}

		TipModel.AddTips (null);

		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_refresh"), new Hashtable());
	}

	public IEnumerator action_ok_buy_scroll(Hashtable hash_param)
	{

		// Repeats the purchase for the scroll last chosen with action_get_scrolls_btn, with the
		// same error and refresh steps.
		ScrollsBrief sb = EquipmentModel.GetSrollsBriefById(m_last_get_scroll_id);
		
		MdNetParam mdnp = EquipmentModel.RequestBuyScroll(sb);
		yield return StartCoroutine (NetProtocol.SyncRequest (mdnp));
		int err_code = NetProtocol.GetErrCode (mdnp, true);
		if (err_code != 0)
		{
			Debug.LogError("get scrolls failed, err_code=" + err_code);
			yield break;
		}
		
		TipModel.AddTips (null);


		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_refresh"), new Hashtable());
	}

	public IEnumerator action_detail_btn(Hashtable hash_param)
	{
		Transform tran = (Transform)hash_param["button"];
		// Here the id comes from the grandparent's name.
		List<string> param_list = Util.GetParamList(tran.parent.parent.name);
		
		int id = 0;
		if (!int.TryParse (param_list[0], out id))
		{
			Debug.LogError("param error");
			yield break;
		}

		// An id missing from the shown list sends an empty brief, and if several entries match,
		// the last one wins.
		ScrollsEquipBrief scrolls_equip_brief = new ScrollsEquipBrief();

		for (int i = 0; i < m_scrolls_equip_list.Count; i++)
		{
			if (m_scrolls_equip_list[i].m_sb.m_id == id)
			{
				scrolls_equip_brief = m_scrolls_equip_list[i];
			}
		}

		Hashtable param = new Hashtable();
		param.Add("srolls_brief", scrolls_equip_brief);
		MsgManager.Broadcast(MsgHelper.Action("ForgeScrollsDetail", "action_open"), param);

		yield break;
	}
	
	public IEnumerator action__d_equip_item_quality_btn(Hashtable hash_param)
	{
		Transform tran = (Transform)hash_param["button"];
		// The quality index comes from the button's own name and the scroll id from its
		// great-grandparent.
		List<string> param_list = Util.GetParamList(tran.name);
		
		int select_quality_idx = 0;
		if (!int.TryParse (param_list[0], out select_quality_idx))
		{
			Debug.LogError("param error");
			yield break;
		}
		param_list = Util.GetParamList(tran.parent.parent.parent.name);
		
		int id = 0;
		if (!int.TryParse (param_list[0], out id))
		{
			Debug.LogError("param error");
			yield break;
		}

		// Remove then Add overwrites the entry and also accepts ids that had no default.
		if (m_select_quality_dic.ContainsKey(id))
		{
			m_select_quality_dic.Remove(id);
		}
		
		m_select_quality_dic.Add(id, select_quality_idx);
		
		AddParam(hash_param, "select_quality_dic", m_select_quality_dic);
		AddParam(hash_param, "re_pos", false);
		
		ScrollsEquipBrief scrolls_equip_brief = new ScrollsEquipBrief();
		
		for (int i = 0; i < m_scrolls_equip_list.Count; i++)
		{
			if (m_scrolls_equip_list[i].m_sb.m_id == id)
			{
				scrolls_equip_brief = m_scrolls_equip_list[i];
			}
		}
		
		// The brief and the row transform let the view redraw that row; an unknown id sends an
		// empty brief.
		AddParam(hash_param, "scrolls_equip_brief", scrolls_equip_brief);
		AddParam(hash_param, "trans", tran.parent.parent.parent);
		
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action__d_pos_tab_btn(Hashtable hash_param)
	{
		Transform tran = (Transform)hash_param["button"];
		List<string> param_list = Util.GetParamList(tran.name);
		
		int pos = 0;
		if (!int.TryParse (param_list[0], out pos))
		{
			Debug.LogError("param error");
			yield break;
		}

		// Clicking the already selected tab does nothing.
		if (m_cur_pos == pos)
			yield break;

		m_cur_pos = pos;

		// Rebuilds from the unfiltered list for the new tab, then applies the filters.
		List<ScrollsEquipBrief> scrolls_equip_list = EquipmentModel.FilterScrollsEquipBriefList(m_cur_pos, m_init_scrolls_equip_list, false);

		scrolls_equip_list = EquipmentModel.FilterScrollsEquipBriefList(scrolls_equip_list, m_fc_list);

		// No dictionaries or re_pos are sent, so the page resets quality choices and display flags
		// and re-positions.
		Hashtable param = new Hashtable();
		param.Add("cur_select_pos", pos);
		param.Add("scrolls_equip_list", scrolls_equip_list);
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_scrolls_design_page"), param);
		
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_display_btn(Hashtable hash_param)
	{
		Transform tran = (Transform)hash_param["button"];
		List<string> param_list = Util.GetParamList(tran.parent.parent.name);
		
		int id = 0;
		if (!int.TryParse (param_list[0], out id))
		{
			Debug.LogError("param error");
			yield break;
		}
		
		// Only ever sets the flag to true; nothing in this controller turns it back off.
		if (m_require_display_dic.ContainsKey(id))
		{
			m_require_display_dic.Remove(id);
		}
		
		m_require_display_dic.Add(id, true);
		
		AddParam(hash_param, "require_display_dic", m_require_display_dic);
		AddParam(hash_param, "re_pos", false);
		
		RenderView(hash_param);
		yield break;
	}
	
	public IEnumerator action_guide_btn(Hashtable hash_param)
	{
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_scrolls_design_help_btn(Hashtable hash_param)
	{
		Hashtable param = new Hashtable();
		param.Add("src_type", (int)eHelpInfoType.e_help_scrolls_design);
		MsgManager.Broadcast (MsgHelper.Action ("HelpInfo", "action_open"), param);

		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_scrolls_bag_btn(Hashtable hash_param)
	{
		Hashtable param = new Hashtable();
		param.Add("callback", MsgHelper.Action(m_cur_plugin, "action_refresh"));
		MsgManager.Broadcast (MsgHelper.Action ("ForgeScrollsBag", "action_open"), param);
		
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_filter_btn_callback(Hashtable hash_param)
	{
		// Takes the returned filter items, stores them in EquipmentModel as a filtering open does,
		// and rebuilds for the current tab.
		m_fc_list.Clear();
		m_fc_list.AddRange((List<FilterItem>)hash_param["fi_list"]);

		EquipmentModel.SetScrollFilterList(m_fc_list);

		List<ScrollsEquipBrief> scrolls_equip_list = EquipmentModel.FilterScrollsEquipBriefList(m_cur_pos, m_init_scrolls_equip_list, false);
		
		scrolls_equip_list = EquipmentModel.FilterScrollsEquipBriefList(scrolls_equip_list, m_fc_list);
		
		Hashtable param = new Hashtable();

		param.Add("scrolls_equip_list", scrolls_equip_list);
		// The tab is kept, but choices reset just as they do on a tab change.
		param.Add("cur_select_pos", m_cur_pos);
		
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_scrolls_design_page"), param);
		
		RenderView(hash_param);
		yield break;
	}
}

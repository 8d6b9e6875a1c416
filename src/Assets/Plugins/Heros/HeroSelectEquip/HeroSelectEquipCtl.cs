/*
 * Drives the window for choosing equipment for one slot. It keeps the slot, a filtered list of
 * candidates, the current selection with its buff comparison, and the filters, and after each
 * action it pushes them to the view through AddParam and RenderView. action_hero_select_equip_page
 * computes the selection; the detail, filter and unload actions come back through
 * action_refresh_hero_select_equip_page, which re-reads the selection and rebroadcasts the page
 * action. Wearing goes through an optional confirmation to action_ok_wear, whose success closes
 * the window, and action_close then broadcasts the opener's callback once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LuaInterface;
using UnityEngine;

public class HeroSelectEquipCtl : WindowBaseCtl
{
	private int m_equip_pos;

	private string m_callback;

	private List<SvrEquipment> m_svr_equip_list = new List<SvrEquipment>();

	/// <summary>
	/// An m_svr_equip_id of -1 marks no selection; the unload and wear actions refuse to act on it.
	/// </summary>
	private SvrEquipment m_cur_select_equip = default(SvrEquipment);

	private Dictionary<int, List<EquipBuffBrief>> m_equip_compare_dic = new Dictionary<int, List<EquipBuffBrief>>();

	/// <summary>
	/// Filters passed to EquipmentModel.FilterSvrEquipBriefList; the list is cleared on each open
	/// and seeded with all filter items when the filter button finds it empty.
	/// </summary>
	private List<FilterItem> m_fc_list = new List<FilterItem>();

	private IEnumerator action_init(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_init(hash_param));
		yield break;
	}

	public override IEnumerator action_open(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_open(hash_param));
		// "pos" is required: unboxing a missing key throws before the callback is read.
		this.m_equip_pos = (int)hash_param["pos"];
		this.m_callback = null;
		if (hash_param.ContainsKey("callback"))
		{
			this.m_callback = (string)hash_param["callback"];
		}
		this.m_fc_list.Clear();
		this.AddParam(hash_param, "equip_pos", this.m_equip_pos);
		this.RenderView(hash_param);
		yield break;
	}

	public override IEnumerator action_close(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_close(hash_param));
		// Runs after base close and is then dropped, so an opener's callback fires at most once
		// per open, with an empty Hashtable.
		if (!string.IsNullOrEmpty(this.m_callback))
		{
			MsgManager.Broadcast(this.m_callback, new Hashtable());
		}
		this.m_callback = null;
		this.RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_hero_select_equip_page(Hashtable hash_param)
	{
		this.m_equip_pos = (int)hash_param["equip_pos"];
		this.m_cur_select_equip = default(SvrEquipment);
		this.m_cur_select_equip.m_svr_equip_id = -1L;
		this.m_svr_equip_list = EquipmentModel.GetEquipPackageList(this.m_equip_pos);
		this.m_svr_equip_list = EquipmentModel.FilterSvrEquipBriefList(this.m_svr_equip_list, this.m_fc_list);
		// Selection order is an explicit "cur_select_equip", else what GetDressSvrEquip gives for
		// the slot, else the first entry with m_pos 0. E.g. slot 3, list A (id 10, m_pos 0) and B
		// (id 11, m_pos 3), and GetDressSvrEquip gives B: B stays selected and has_dressed is
		// true. If a filter drops B, the check below falls back to A and has_dressed is false.
		if (hash_param.ContainsKey("cur_select_equip"))
		{
			this.m_cur_select_equip = (SvrEquipment)hash_param["cur_select_equip"];
		}
		else
		{
			this.m_cur_select_equip = EquipmentModel.GetDressSvrEquip(this.m_equip_pos);
			if (this.m_cur_select_equip.m_svr_equip_id == -1L)
			{
				int imax = this.m_svr_equip_list.Count;
				for (int i = 0; i < imax; i++)
				{
					SvrEquipment tmp_equip = this.m_svr_equip_list[i];
					if (tmp_equip.m_pos == 0)
					{
						this.m_cur_select_equip = tmp_equip;
						break;
					}
				}
			}
		}
		bool is_in_filter_rs = false;
		for (int k = 0; k < this.m_svr_equip_list.Count; k++)
		{
			if (this.m_svr_equip_list[k].m_svr_equip_id == this.m_cur_select_equip.m_svr_equip_id)
			{
				is_in_filter_rs = true;
			}
		}
		// A selection outside the filtered list falls back to the list's first entry; with an
		// empty list the id stays -1 and has_dressed stays false.
		if (!is_in_filter_rs)
		{
			this.m_cur_select_equip.m_svr_equip_id = -1L;
			if (this.m_svr_equip_list.Count > 0)
			{
				this.m_cur_select_equip = this.m_svr_equip_list[0];
			}
		}
		bool has_dressed = false;
		if (this.m_cur_select_equip.m_svr_equip_id != -1L)
		{
			this.m_equip_compare_dic = new Dictionary<int, List<EquipBuffBrief>>();
			if (this.m_cur_select_equip.m_svr_equip_id != -1L)
			{
				this.m_equip_compare_dic = EquipmentModel.CompareTwoEquipBuffChange(this.m_cur_select_equip, this.m_equip_pos);
			}
			has_dressed = (this.m_cur_select_equip.m_pos == this.m_equip_pos);
		}
		this.AddParam(hash_param, "has_dressed", has_dressed);
		this.AddParam(hash_param, "equip_pos", this.m_equip_pos);
		this.AddParam(hash_param, "svr_equip_list", this.m_svr_equip_list);
		this.AddParam(hash_param, "cur_select_equip", this.m_cur_select_equip);
		this.AddParam(hash_param, "compare_dic", this.m_equip_compare_dic);
		this.RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_refresh_hero_select_equip_page(Hashtable hash_param)
	{
		// "fi_list" is optional; without it the current filters stay as they are.
		if (hash_param.ContainsKey("fi_list"))
		{
			this.m_fc_list.Clear();
			this.m_fc_list.AddRange((List<FilterItem>)hash_param["fi_list"]);
		}
		// Re-reads the selection by id so that changes from ForgePack, a put-off or a filter show
		// up, then replays the page action, which reapplies the filters and the selection order.
		this.m_cur_select_equip = EquipmentModel.GetSvrEquipment(this.m_cur_select_equip.m_svr_equip_id);
		Hashtable param = new Hashtable();
		param.Add("equip_pos", this.m_equip_pos);
		if (this.m_cur_select_equip.m_svr_equip_id != -1L)
		{
			param.Add("cur_select_equip", this.m_cur_select_equip);
		}
		MsgManager.Broadcast(MsgHelper.Action(this.m_cur_plugin, "action_hero_select_equip_page"), param);
		this.RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_hero_select_equip_back_btn(Hashtable hash_param)
	{
		MsgManager.Broadcast(MsgHelper.Action(this.m_cur_plugin, "action_close"), new Hashtable());
		this.RenderView(hash_param);
		yield break;
	}

	public IEnumerator action__d_equip_item(Hashtable hash_param)
	{
		Transform tran = (Transform)hash_param["button"];
		// The clicked item's name carries its equipment id as the first Util.GetParamList entry; a
		// name that does not parse logs an error and changes nothing.
		List<string> param_list = Util.GetParamList(tran.name);
		long equip_id = 0L;
		if (!long.TryParse(param_list[0], out equip_id))
		{
			Debug.LogError("param error");
		}
		else
		{
			this.m_cur_select_equip = EquipmentModel.GetSvrEquipment(equip_id);
			this.m_equip_compare_dic = EquipmentModel.CompareTwoEquipBuffChange(this.m_cur_select_equip, this.m_equip_pos);
			this.AddParam(hash_param, "cur_select_equip", this.m_cur_select_equip);
			this.AddParam(hash_param, "compare_dic", this.m_equip_compare_dic);
			this.RenderView(hash_param);
		}
		yield break;
	}

	public IEnumerator action_check_detail_btn(Hashtable hash_param)
	{
		Hashtable param = new Hashtable();
		// Status 1 matches EquipForgePack.FROM_CONSOLE; the callback names this window's refresh
		// action.
		param.Add("status", 1);
		param.Add("svr_equip", this.m_cur_select_equip);
		param.Add("callback", MsgHelper.Action(this.m_cur_plugin, "action_refresh_hero_select_equip_page"));
		MsgManager.Broadcast(MsgHelper.Action("ForgePack", "action_open"), param);
		this.RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_unload_btn(Hashtable hash_param)
	{
		// Unloading needs a selection whose m_status is 2, the same value action_wear_btn refuses;
		// every other case only logs.
		if (this.m_cur_select_equip.m_svr_equip_id == -1L || this.m_cur_select_equip.m_status != 2)
		{
			Debug.LogError("you must select one equipment or the equipment not wear");
		}
		else
		{
			// Sends the equipment's own m_pos, whereas action_ok_wear sends the window's slot.
			MdNetParam mdnp = EquipmentModel.RequestPutOffEquip(this.m_cur_select_equip.m_svr_equip_id, this.m_cur_select_equip.m_pos);
			yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
			int err_code = NetProtocol.GetErrCode(mdnp, true);
			// 0 is ErrorCode.SUCCESS; only then is the page refreshed.
			if (err_code == 0)
			{
				MsgManager.Broadcast(MsgHelper.Action(this.m_cur_plugin, "action_refresh_hero_select_equip_page"), new Hashtable());
			}
		}
		yield break;
	}

	public IEnumerator action_wear_btn(Hashtable hash_param)
	{
		if (this.m_cur_select_equip.m_svr_equip_id == -1L || this.m_cur_select_equip.m_status == 2)
		{
			Debug.LogError("you must select one equipment or the equipment is already weared ");
		}
		else if (this.m_cur_select_equip.m_ge.m_category == 1 && this.m_cur_select_equip.m_end_time <= 0L)
		{
			// Reached only when m_end_time is 0 or less, so the time shown always comes from
			// SoulEquip.m_up_effect_time, floored at 0. The left button (label 47012) broadcasts
			// action_ok_wear, and label 17 is LabelKey.CANCEL.
			Hashtable err_param = new Hashtable();
			err_param.Add("status", 0);
			long up_effect_time = (this.m_cur_select_equip.m_end_time <= 0L) ? ((SoulEquip)this.m_cur_select_equip.m_ge.m_param).m_up_effect_time : (this.m_cur_select_equip.m_end_time - TimerManager.GameTime());
			if (up_effect_time < 0L)
			{
				up_effect_time = 0L;
			}
			err_param.Add("content", DocmData.GetEscLabel(47218, string.Concat(new object[]
			{
				Util.SecToString(up_effect_time)
			})));
			err_param.Add("button_num", 2);
			err_param.Add("left_btn_lb", DocmData.GetLabel(47012));
			err_param.Add("right_btn_lb", DocmData.GetLabel(17));
			err_param.Add("left_callback", MsgHelper.Action(this.m_cur_plugin, "action_ok_wear"));
			MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), err_param);
		}
		else
		{
			MsgManager.Broadcast(MsgHelper.Action(this.m_cur_plugin, "action_ok_wear"), new Hashtable());
		}
		yield break;
	}

	public IEnumerator action_ok_wear(Hashtable hash_param)
	{
		// Puts the equipment on this window's slot; success broadcasts action_close, so the
		// opener's callback fires next.
		MdNetParam mdnp = EquipmentModel.RequestPutOnEquip(this.m_cur_select_equip.m_svr_equip_id, this.m_equip_pos);
		yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
		int err_code = NetProtocol.GetErrCode(mdnp, true);
		if (err_code == 0)
		{
			MsgManager.Broadcast(MsgHelper.Action(this.m_cur_plugin, "action_close"), new Hashtable());
		}
		yield break;
	}

	public IEnumerator action_soul_help_info_btn(Hashtable hash_param)
	{
		Hashtable param = new Hashtable();
		param.Add("src_type", 14);
		MsgManager.Broadcast(MsgHelper.Action("HelpInfo", "action_open"), param);
		yield break;
	}

	public IEnumerator action_filter_btn(Hashtable hash_param)
	{
		// Seeds the filters with every filter item when the list is empty; the same list object is
		// then handed to ForgeFilter.
		if (this.m_fc_list.Count == 0)
		{
			this.m_fc_list = BuffInfoModel.GetAllFilterItemList();
		}
		Hashtable param = new Hashtable();
		param.Add("fi_list", this.m_fc_list);
		param.Add("call_back_action", MsgHelper.Action(this.m_cur_plugin, "action_refresh_hero_select_equip_page"));
		MsgManager.Broadcast(MsgHelper.Action("ForgeFilter", "action_open"), param);
		yield break;
	}
}

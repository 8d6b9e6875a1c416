/*
 * Drives the forge's equipment pack window: a list of the player's equipment for one slot tab,
 * narrowed by filter items, and a details page for one piece with crystal, slot-unlock and destroy
 * actions. Each action is a coroutine reached by a broadcast message; it writes its results into
 * hash_param with AddParam and then calls RenderView. action_open sets m_page_status, which later
 * decides whether leaving the details returns to the list or closes the window. The tabs set
 * m_cur_equip_pos, the filter window refills m_fc_list, and the detail actions work on
 * m_svr_equip, which only action_forge_equip_details_page sets.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class ForgePackCtl : WindowBaseCtl
{
    // pages of the forge pack window (m_page_status), and the forge's building function
    public enum Status
    {
        FORGE_PACK_PAGE = 0,
        SHOW_EQUIP_INFO = 1,
        /// <summary>
        /// Not a page: this is the building function id that action_ok_unlock_slot uses to check
        /// that the player has a forge.
        /// </summary>
        DEV_FUNC_FORGE = 15,
    }

    // page status
    // 0 : forge entry to window
    // 1 : other window entry to window
    int m_page_status = (int)Status.FORGE_PACK_PAGE;


    // callback action
    string m_callback = null;

	// cur equip pos
	int m_cur_equip_pos = 0;

	// equipment gride limit
	int m_equip_gride_limit = 0;
	// equipment gride cost
	int m_equip_gride_cost = 0;


	// equip package svr_equip list list
	List<SvrEquipment> m_svr_equip_list = new List<SvrEquipment>();

	// cur selected svr equip id
	long m_cur_select_svr_equip_id = -1;

	// cur selected svr equip
	SvrEquipment m_svr_equip = new SvrEquipment();

	// the filter list
	List<FilterItem> m_fc_list = new List<FilterItem>();

    // constructor
    public ForgePackCtl()
    {
    }

    // overwrite init action
    IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));
    }

    // overwrite action open
    public override IEnumerator action_open(Hashtable hash_param)
    {
		// The base open runs first; the page state below is reset after it, on every open.
		yield return StartCoroutine(base.action_open(hash_param));

        // init page status
        m_page_status = (int)Status.FORGE_PACK_PAGE;
		// Cleared on each open, so the list never marks a piece chosen in an earlier visit; the
		// item click sets it again.
		m_cur_select_svr_equip_id = -1;

        // get page status
        if (hash_param.ContainsKey("status"))
        {
            // The value must be a boxed int; any other numeric type boxed here throws
            // InvalidCastException when unboxed.
            m_page_status = (int)hash_param["status"];
        }

        if (m_page_status == (int)Status.SHOW_EQUIP_INFO)
        {
            // Opening to show one piece needs svr_equip; Hashtable gives null for a missing key,
            // and the cast lets null through to the view.
            SvrEquipment svr_equip = (SvrEquipment)hash_param["svr_equip"];
            AddParam(hash_param, "svr_equip", svr_equip);
        }
		else
		{
			// The filter list is rebuilt only when EquipmentModel raises its flag or no list
			// exists yet; clearing the flag keeps the player's filter across later opens.
			if (EquipmentModel.need_reset_equip_pack_filter || m_fc_list.Count == 0)
			{
				m_fc_list = BuffInfoModel.GetAllFilterItemList();
				EquipmentModel.need_reset_equip_pack_filter = false;
			}
		}


        // Reset first, so a callback left over from an earlier open is never fired on this close.
        m_callback = null;
        if (hash_param.ContainsKey("callback"))
        {
            m_callback = (string)hash_param["callback"];
        }

        AddParam(hash_param, "page_status", m_page_status);
		RenderView(hash_param);
    }

    // overwrite action close
    public override IEnumerator action_close(Hashtable hash_param)
    {
		yield return StartCoroutine(base.action_close(hash_param));

        // send callback msg
        if (!String.IsNullOrEmpty(m_callback))
        {
            // Fired once with an empty table, then cleared, so a repeated close does not fire it
            // again.
            MsgManager.Broadcast(m_callback, new Hashtable());
        }
        m_callback = null;


        // reply to forge window
        if (m_page_status == (int)Status.FORGE_PACK_PAGE)
        {
            // Only a window opened from the forge sends Forge back to its main page, and only
            // while Forge is active; a single-piece view leaves its opener alone.
            if (WindowManager.GetAtive("Forge"))
            {
                MsgManager.Broadcast(
                    MsgHelper.Action("Forge", "action_forge_main_page"), 
                    new Hashtable()
                );
            }
        }
        

        RenderView(hash_param);
    }


    public IEnumerator action_forge_pack_page(Hashtable hash_param)
    {
		// Position 0 is the All tab and the default; the tab actions use 1 for head, 2 chest, 3
		// leg, 4 widget and 5 weapon.
		m_cur_equip_pos = 0;
        if (hash_param.ContainsKey("cur_equip_pos"))
        {
            m_cur_equip_pos = (int)hash_param["cur_equip_pos"];
        }

        // re_pos defaults to true; only the details back button passes false, and the value goes
        // to the view unchanged.
        bool re_pos = true;
        if (hash_param.ContainsKey("re_pos"))
        {
            re_pos = (bool)hash_param["re_pos"];
        }

		// The list is read fresh from EquipmentModel for the position and then narrowed by
		// m_fc_list, so pieces added or destroyed elsewhere show on the next call.
		m_svr_equip_list = EquipmentModel.GetEquipPackageList(m_cur_equip_pos);
		m_svr_equip_list = EquipmentModel.FilterSvrEquipBriefList(m_svr_equip_list, m_fc_list);
		// Grid limit and cost are re-read here, so the count reflects an unlock request that has
		// just succeeded.
		m_equip_gride_limit = EquipmentModel.GetPlayerGridLimit();
		m_equip_gride_cost = EquipmentModel.GetPlayerCostGrid();

		AddParam(hash_param, "is_filter_on", IsFilterOn());

		AddParam(hash_param, "svr_equip_list", m_svr_equip_list);
		AddParam(hash_param, "cur_equip_pos", m_cur_equip_pos);
        AddParam(hash_param, "equip_gride_limit", m_equip_gride_limit);
        AddParam(hash_param, "equip_gride_cost", m_equip_gride_cost);
		// This is the id set by the last item click, or -1 after an open.
		AddParam(hash_param, "cur_select_svr_equip_id", m_cur_select_svr_equip_id);
        AddParam(hash_param, "re_pos", re_pos);

		RenderView(hash_param);

        yield break;
    }


    // back btn click
    public IEnumerator action_forge_pack_back_btn(Hashtable hash_param)
    {
        // Closing goes through action_close, which fires m_callback and, on the forge page,
        // returns Forge to its main page.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());

        RenderView(hash_param);
        yield break;
    }


	// all tab btn clicked
	public IEnumerator action_all_tab_btn(Hashtable hash_param)
	{
		// Every tab handler sets its position and reloads the filtered list as
		// action_forge_pack_page does, but sends no grid values, filter state or selection.
		m_cur_equip_pos = 0;
		m_svr_equip_list = EquipmentModel.GetEquipPackageList(m_cur_equip_pos);
		m_svr_equip_list = EquipmentModel.FilterSvrEquipBriefList(m_svr_equip_list, m_fc_list);
		AddParam(hash_param, "svr_equip_list", m_svr_equip_list);
		AddParam(hash_param, "cur_equip_pos", m_cur_equip_pos);
		RenderView(hash_param);

		yield break;
	}

	// head tab btn clicked
	public IEnumerator action_head_tab_btn(Hashtable hash_param)
	{
		m_cur_equip_pos = 1;
		m_svr_equip_list = EquipmentModel.GetEquipPackageList(m_cur_equip_pos);
		m_svr_equip_list = EquipmentModel.FilterSvrEquipBriefList(m_svr_equip_list, m_fc_list);
		AddParam(hash_param, "svr_equip_list", m_svr_equip_list);
		AddParam(hash_param, "cur_equip_pos", m_cur_equip_pos);
		RenderView(hash_param);

		yield break;
	}

	// chest tab btn clicked
	public IEnumerator action_chest_tab_btn(Hashtable hash_param)
	{
		m_cur_equip_pos = 2;
		m_svr_equip_list = EquipmentModel.GetEquipPackageList(m_cur_equip_pos);
		m_svr_equip_list = EquipmentModel.FilterSvrEquipBriefList(m_svr_equip_list, m_fc_list);
		AddParam(hash_param, "svr_equip_list", m_svr_equip_list);
		AddParam(hash_param, "cur_equip_pos", m_cur_equip_pos);
		RenderView(hash_param);

		yield break;
	}

	// leg tab btn clicked
	public IEnumerator action_leg_tab_btn(Hashtable hash_param)
	{
		m_cur_equip_pos = 3;
		m_svr_equip_list = EquipmentModel.GetEquipPackageList(m_cur_equip_pos);
		m_svr_equip_list = EquipmentModel.FilterSvrEquipBriefList(m_svr_equip_list, m_fc_list);
		AddParam(hash_param, "svr_equip_list", m_svr_equip_list);
		AddParam(hash_param, "cur_equip_pos", m_cur_equip_pos);
		RenderView(hash_param);

		yield break;
	}

	// weapon tab btn clicked
	public IEnumerator action_weapon_tab_btn(Hashtable hash_param)
	{
		// Weapon is position 5 and widget is 4, which differs from the order of these handlers.
		m_cur_equip_pos = 5;
		m_svr_equip_list = EquipmentModel.GetEquipPackageList(m_cur_equip_pos);
		m_svr_equip_list = EquipmentModel.FilterSvrEquipBriefList(m_svr_equip_list, m_fc_list);
		AddParam(hash_param, "svr_equip_list", m_svr_equip_list);
		AddParam(hash_param, "cur_equip_pos", m_cur_equip_pos);
		RenderView(hash_param);

		yield break;
	}

	// widget tab btn clicked
	public IEnumerator action_widget_tab_btn(Hashtable hash_param)
	{
		m_cur_equip_pos = 4;
		m_svr_equip_list = EquipmentModel.GetEquipPackageList(m_cur_equip_pos);
		m_svr_equip_list = EquipmentModel.FilterSvrEquipBriefList(m_svr_equip_list, m_fc_list);
		AddParam(hash_param, "svr_equip_list", m_svr_equip_list);
		AddParam(hash_param, "cur_equip_pos", m_cur_equip_pos);
		RenderView(hash_param);

		yield break;
	}


	// package item clicked
	public IEnumerator action__d_equip_pack_item(Hashtable hash_param)
	{
		// get button
		Transform tran = (Transform)hash_param["button"];
		// Util.GetParamList reads the parameters from the button's name; the first one must be the
		// svr equip id, and the list must not be empty.
		List<string> param_list = Util.GetParamList(tran.name);

		// get svr equip id
		long svr_equip_id = 0;
		// A first parameter that isn't a number logs an error and stops.
		if (!long.TryParse(param_list[0], out svr_equip_id))
		{
			Debug.LogError("param error");
			yield break;
		}

        // is svr equip id valid
        if (svr_equip_id < 0)
        {
            Debug.Log("svr equip id is invalid, svr_equip_id=" + svr_equip_id);
            yield break;
        }

		// find svr equip by svr_equip_id
		SvrEquipment svr_equip = EquipmentModel.GetSvrEquipment(svr_equip_id);

		// A result whose id is -1 counts as not found, and the method stops before any state
		// changes.
		if (svr_equip.m_svr_equip_id == -1)
		{
			Debug.LogError("the svr_equip_id is invalid, svr_equip_id=" + svr_equip_id);
			yield break;
		}
		

		// update cur svr equip id
		m_cur_select_svr_equip_id = svr_equip_id;
        // The selection renders before the 0.2 second wait, so the view gets it before the details
        // page is requested.
        AddParam(hash_param, "cur_select_svr_equip_id", m_cur_select_svr_equip_id);
		RenderView(hash_param);

		// delay
		yield return new WaitForSeconds(0.2f);

		// show equip detail page
		Hashtable param = new Hashtable();
		param.Add("svr_equip", svr_equip);
		// The found object is passed on, not its id; the details action still checks it against
		// EquipmentModel.
		MsgManager.Broadcast(MsgHelper.Action("ForgePack", "action_forge_equip_details_page"), param);

		yield break;
	}


	// use item unlock btn click
    IEnumerator action_use_item_unlock_btn(Hashtable map)
	{
		// request unlock
		MdNetParam net_param = EquipmentModel.RequestAddRquipGrid();
		// Awaiting SyncRequest means the error code below is read only after the reply arrives.
		yield return StartCoroutine(NetProtocol.SyncRequest(net_param));

		// check error
		int err = NetProtocol.GetErrCode(net_param, true);
		// Any nonzero code stops here, and the list is not reloaded.
		if (err != 0)
		{
			yield break;
		}

		// update page
		Hashtable param = new Hashtable();
		// Reloads the current tab so the new grid limit shows; re_pos is not passed, so it
		// defaults to true.
		param.Add("cur_equip_pos", m_cur_equip_pos);
		MsgManager.Broadcast(MsgHelper.Action("ForgePack", "action_forge_pack_page"), param);

		yield break;
	}

	// use gem unlock btn click
	IEnumerator action_use_gem_unlock_btn(Hashtable map)
	{
		// Only relays to its callback, which sends the same grid request as the item unlock.
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_use_gem_unlock_btn_callback"), new Hashtable());

		yield break;
	}

	// use gem unlock btn click callback
    IEnumerator action_use_gem_unlock_btn_callback(Hashtable map)
    {
		// request unlock
		MdNetParam net_param = EquipmentModel.RequestAddRquipGrid();
		yield return StartCoroutine(NetProtocol.SyncRequest(net_param));

		// check error
		int err = NetProtocol.GetErrCode(net_param, true);
		if (err != 0)
		{
			yield break;
		}

		// update page
		Hashtable param = new Hashtable();
		param.Add("cur_equip_pos", m_cur_equip_pos);
		MsgManager.Broadcast(MsgHelper.Action("ForgePack", "action_forge_pack_page"), param);

		yield break;
    }


	// show detail page
	public IEnumerator action_forge_equip_details_page(Hashtable hash_param)
	{
		// get svr equip
		m_svr_equip = (SvrEquipment)hash_param["svr_equip"];

		// do check
		if (!EquipmentModel.CheckSvrEquipValid(m_svr_equip.m_svr_equip_id))
		{
			// m_svr_equip is already replaced before this check, so later actions see this object
			// even when the page backs out; backing out returns to the list or closes the window,
			// depending on m_page_status.
			Debug.LogError("the svr_equip id invalid, id = " + m_svr_equip.m_svr_equip_id);
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_forge_equip_details_back_btn"), new Hashtable());
			yield break;
		}

		// do check
        if (m_svr_equip.m_svr_equip_id == -1)
		{
			Debug.LogError("the svr_equip is invalid");
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_forge_equip_details_back_btn"), new Hashtable());
			yield break;
		}

		AddParam(hash_param, "svr_equip", m_svr_equip);

		RenderView(hash_param);
		
		yield break;
	}


	// detail back btn click
	public IEnumerator action_forge_equip_details_back_btn(Hashtable hash_param)
	{
		Hashtable param = new Hashtable();

		// return back to equip pack page
        if (m_page_status == (int)Status.FORGE_PACK_PAGE)
		{
			// Goes back to the list at the same tab, with re_pos false in place of its true
			// default.
			param.Add("cur_equip_pos", m_cur_equip_pos);
			param.Add("re_pos", false);

			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_forge_pack_page"), param);
		}
		else if (m_page_status == (int)Status.SHOW_EQUIP_INFO)
		{
			// A window opened for one piece has no list to return to, so it closes.
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
		}

		RenderView(hash_param);
		yield break;
	}


	// refresh page
	public IEnumerator action_refresh_forge_equip_details(Hashtable hash_param)
	{
		Hashtable param = new Hashtable();
		// Reads the piece again by id, so the details show what the child window changed; if the
		// piece is gone, the details action backs out.
		param.Add("svr_equip", EquipmentModel.GetSvrEquipment(m_svr_equip.m_svr_equip_id));
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_forge_equip_details_page"), param);

		yield break;
	}

	
	// inlay crystal btn clicked
	public IEnumerator action_inlay_crystal_btn(Hashtable hash_param)
	{
		// get button
		Transform tran = (Transform)hash_param["button"];

		// The slot number sits in the name of the button's grandparent, so the button must stay
		// two levels under the slot object.
		List<string> param_list = Util.GetParamList(tran.parent.parent.name);

		int slot_pos = 0;
		if (!int.TryParse(param_list[0], out slot_pos))
		{
			Debug.LogError("param error");
			yield break;
		}


		Hashtable param = new Hashtable();
		// This window takes slot_pos, while ForgeRemoveCrystal takes slot_index; each reads its
		// own key.
		param.Add("slot_pos", slot_pos);
		param.Add("svr_equip", m_svr_equip);
		// Child windows report back through action_refresh_forge_equip_details, which rebuilds the
		// details from the model.
		param.Add("callback", MsgHelper.Action(m_cur_plugin, "action_refresh_forge_equip_details"));

		MsgManager.Broadcast(MsgHelper.Action("ForgeHeroInlaySelectCrystal", "action_open"), param);


		// render view
		RenderView(hash_param);
		yield break;
	}

	
	// move crystal btn clicked
	public IEnumerator action_move_crystal_btn(Hashtable hash_param)
	{
		// get button
		Transform tran = (Transform)hash_param["button"];

		List<string> param_list = Util.GetParamList(tran.parent.parent.name);

		int slot_index = 0;
		if (!int.TryParse(param_list[0], out slot_index))
		{
			Debug.LogError("param error");
			yield break;
		}


		Hashtable param = new Hashtable();
		param.Add("slot_index", slot_index);
		param.Add("svr_equip", m_svr_equip);
		param.Add("callback", MsgHelper.Action(m_cur_plugin, "action_refresh_forge_equip_details"));

		MsgManager.Broadcast(MsgHelper.Action("ForgeRemoveCrystal", "action_open"), param);


		// render view
		RenderView(hash_param);
		yield break;
	}


	// icon crystal btn clicked
	public IEnumerator action_icon(Hashtable hash_param)
	{
		// get button
		Transform tran = (Transform)hash_param["button"];

		// parse param
		List<string> param_list = Util.GetParamList(tran.parent.parent.name);

		// get slot index
		int slot_index = 0;
		if (!int.TryParse(param_list[0], out slot_index))
		{
			Debug.LogError("param error");
			yield break;
		}

		// get crystal
		Matter crystal = m_svr_equip.m_crystal_list[slot_index];

		Hashtable param = new Hashtable();
		// slot_index indexes m_crystal_list directly, so it must lie within the list or the read
		// throws.
		param.Add("matter", crystal);

		// open matter details
		MsgManager.Broadcast(MsgHelper.Action("ForgeMatterDetails", "action_open"), param);
	}


	// unlock slot btn clicked
	public IEnumerator action_unlock_slot_btn(Hashtable hash_param)
	{
		// show prompt info
		Hashtable param = new Hashtable();
		// A one-button prompt whose confirm runs action_ok_unlock_slot.
		param.Add("button_num", 1);
		param.Add("title", DocmData.GetLabel(49218));
		param.Add("content", DocmData.GetLabel(49219));
		param.Add("center_btn_lb", DocmData.GetLabel(49220));
		param.Add("ok_callback", MsgHelper.Action(m_cur_plugin, "action_ok_unlock_slot"));

		MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_open"), param);


		RenderView(hash_param);
		yield break;
	}

	// ok unlock slot
	public IEnumerator action_ok_unlock_slot(Hashtable hash_param)
	{
		// check building exists or not
		if (BuildingModel.GetMaxLevelByFunction((int)Status.DEV_FUNC_FORGE) <= 0)
		{
			// show error
			Hashtable err_param = new Hashtable();
			// With no forge at any level above 0, an error window shows and Research is not
			// opened.
			err_param.Add("status", (int)Error.ERR_GENERIC);
			err_param.Add("content", DocmData.GetErrorDesc(10186));
			MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), err_param);
			yield break;
		}


		// get research tech id
		int tech_id = EquipmentModel.GetSpecialSlotResearchIdByPos(m_svr_equip.m_ge.m_pos);

		// set status to upgrade page
		int page_status = 2;

		Hashtable param = new Hashtable();
		// Page 2 is the detail page of Research (Page_Status.Detail); the tech comes from the slot
		// research for the equipment's position.
		param.Add("page_status", page_status);
		param.Add("tech_id", tech_id);
		param.Add("callback", MsgHelper.Action(m_cur_plugin, "action_refresh_forge_equip_details"));

		MsgManager.Broadcast(MsgHelper.Action("Research", "action_open"), param);

		yield break;
	}


	// get crystal btn click
	public IEnumerator action_get_crystal_btn(Hashtable hash_param)
	{
		Hashtable param = new Hashtable();
		param.Add("chest_type", (int)ChestType.FORGE_WIDGET_CHEST);

		MsgManager.Broadcast(MsgHelper.Action("Get", "action_open"), param);
		yield break;
	}


	// resolve equip btn click
	public IEnumerator action_resolve_equip_btn(Hashtable hash_param)
	{
		Hashtable err_param = new Hashtable();
		err_param.Add("status", (int)Error.ERR_GENERIC);
		err_param.Add("content", DocmData.GetLabel(49215));
		// There are two buttons, but only the left one gets a callback, and it runs
		// action_ok_resolve_equip.
		err_param.Add("button_num", 2);
		err_param.Add("left_btn_lb", DocmData.GetLabel(49216));
		err_param.Add("right_btn_lb", DocmData.GetLabel(49217));
		err_param.Add("left_callback", MsgHelper.Action(m_cur_plugin, "action_ok_resolve_equip"));
		MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), err_param);

		yield break;
	}

	// ok resolve equip
	public IEnumerator action_ok_resolve_equip(Hashtable hash_param)
	{
		// request destroy equipment
		MdNetParam mdnp = EquipmentModel.RequestDestoryEquip(m_svr_equip.m_svr_equip_id);

		// The destroy request is awaited before its error code is read.
		yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

		int err_code = NetProtocol.GetErrCode(mdnp, true);

		// Only on code 0 does the page back out of the details, which reloads the list or, for a
		// single-piece view, closes the window.
		if (err_code != 0)
		{
			yield break;
		}

		// close detail show page
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_forge_equip_details_back_btn"), new Hashtable());
		yield break;
	}
        	
	// advice to scroll store btn clicked
	public IEnumerator action_advice_to_forge_btn(Hashtable hash_param)
	{
		// close detail show page
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());

		// enter scrolls forge store page
		MsgManager.Broadcast(MsgHelper.Action("ForgeScrollsStore", "action_open"), new Hashtable());

		yield break;
	}

	
	// filter btn clicked
	public IEnumerator action_filter_btn(Hashtable hash_param)
	{
		Hashtable param = new Hashtable();
		// The filter window gets the current list and reports its choice back to
		// action_refresh_page under fi_list.
		param.Add("fi_list", m_fc_list);
		param.Add("call_back_action", MsgHelper.Action(m_cur_plugin, "action_refresh_page"));

		MsgManager.Broadcast(MsgHelper.Action("ForgeFilter", "action_open"), param);

		yield break;
	}


	// help info btn clicked
	public IEnumerator action_help_info_btn(Hashtable hash_param)
	{
		Hashtable param = new Hashtable();
		param.Add("src_type", (int)ForgeDocmDataType.FORGE_PACK_HELP);
		MsgManager.Broadcast(MsgHelper.Action("HelpInfo", "action_open"), param);

		yield break;
	}


	// get if filter is on
	bool IsFilterOn()
	{
		// An empty filter list means no filter is applied.
		if (m_fc_list.Count == 0)
		{
			return false;
		}

		// Example: of three items, one selected gives true, while all three or none selected gives
		// false, so selecting everything counts as no filter.
		bool is_one_active = false;
		bool is_all_active = true;

		for (int i = 0; i < m_fc_list.Count; i++)
		{
			is_one_active |= m_fc_list[i].m_selected;
			is_all_active &= m_fc_list[i].m_selected;
		}

		if (is_all_active)
		{
			return false;
		}

		return is_one_active;
	}

	// refresh page
	public IEnumerator action_refresh_page(Hashtable hash_param)
	{
		if (hash_param.ContainsKey("fi_list"))
		{
			// The contents are replaced in place, keeping the same list object; without fi_list
			// the current filter is kept and only the list reloads.
			m_fc_list.Clear();
			m_fc_list.AddRange((List<FilterItem>)hash_param["fi_list"]);
		}

        // Reloads the current tab with the new filter; grid values and the selection are not sent
        // again.
        m_svr_equip_list = EquipmentModel.GetEquipPackageList(m_cur_equip_pos);
        m_svr_equip_list = EquipmentModel.FilterSvrEquipBriefList(m_svr_equip_list, m_fc_list);

		AddParam(hash_param, "is_filter_on", IsFilterOn());
        AddParam(hash_param, "svr_equip_list", m_svr_equip_list);
        AddParam(hash_param, "cur_equip_pos", m_cur_equip_pos);
        RenderView(hash_param);

        yield break;
	}
}

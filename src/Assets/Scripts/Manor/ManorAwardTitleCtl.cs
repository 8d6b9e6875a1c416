/*
 * Drives the honor-title window. action_open reads the request table, picks the Loyola or Traitor
 * title list, stores the viewed user's uid and side, and passes the list with layout flags to
 * RenderView. The dub and dismiss buttons send a request for the title whose id is carried in the
 * clicked row's name, then re-broadcast action_open so the list rebuilds. The tab actions swap
 * between the two lists, and the refresh action re-syncs from the server when a timed title runs
 * out. A callback stored by GetData is broadcast whenever the window is closed by its own buttons.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;

public class ManorAwardTitleCtl : WindowBaseCtl
{
	/// <summary>
	/// Titles currently shown. The tab handlers and the view read the sign of the first buff's
	/// bonus in this list to tell which side is displayed.
	/// </summary>
	private List<Title> m_title_list;
	private PlayerDetail m_player;
	/// <summary>
	/// User that the dub request targets and whose held titles HasTitle and GetData look up; taken
	/// from the player object or from the uid param.
	/// </summary>
	private int m_uid;
	private ManorTileNeedData m_map_tile_data;

	/// <summary>
	/// Message broadcast with m_callback_param after the close or back button. Only GetData assigns
	/// it, so the side branch of action_open keeps any earlier value.
	/// </summary>
	private string m_callback = null;
	private Hashtable m_callback_param = null;
	private int page_state = 0;
	private int m_side; //聯軍 == 0  反賊 == 1

    public ManorAwardTitleCtl()
    {
    }

    private IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));
    }

    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));
        // The unboxing cast throws if page_state is missing. Any value other than HonorPage closes
        // the window and skips rendering.
        page_state = (int)hash_param["page_state"];

        if (page_state == (int)ManorTitlePageState.HonorPage)
        {
			if(hash_param.ContainsKey("side"))
			{
				// When an explicit side is given, the list comes from it directly and GetData is
				// not called, so no callback is stored and no title_index is added.
				int side = (int)hash_param["side"];
				m_side = side; 
				if(side == 0) //聯軍
				{
					m_title_list = (ManorModel.GetTitleList((int)ManorTitleType.Loyola,false));
				}
				else //反賊
				{
					m_title_list = (ManorModel.GetTitleList((int)ManorTitleType.Traitor,false));
				}

				if(hash_param.ContainsKey("player"))
				{
					m_side = 0;
					m_player = (PlayerDetail)hash_param["player"];
					m_uid = m_player.m_user_id;
				}
				else if (hash_param.ContainsKey("uid"))
				{
					m_side = 0;
					m_uid = (int)hash_param["uid"];
				}

				// title_type is always 0 here. re_pos defaults to true unless the caller passed
				// its own value, as the button handlers do with false after a request.
				AddParam(hash_param, "title_list", m_title_list);
				AddParam(hash_param, "title_type", 0);
				if(hash_param.ContainsKey("re_pos"))
				{
					AddParam(hash_param, "re_pos",hash_param["re_pos"]);
				}
				else
				{
					AddParam(hash_param, "re_pos", true);
				}
			}
            else if (hash_param.ContainsKey("player"))
            {
				m_side = 0;
                m_player = (PlayerDetail)hash_param["player"];
                m_uid = m_player.m_user_id;
                GetData(ref hash_param);
            }
            else if (hash_param.ContainsKey("uid"))
            {
				m_side = 0;
                m_uid = (int)hash_param["uid"];
                GetData(ref hash_param);
            }
            else
            {
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
            }

        }
        else
        {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
            yield break;
        }

		AddParam(hash_param, "page_state", page_state);
        RenderView(hash_param);
    }

	/// <summary>
	/// Fills hash_param for the user path. It stores the close callback, then selects the list of
	/// the side whose title the user holds. Example: if the user owns a Traitor title that is third
	/// in that list, title_list is the Traitor list and title_index is 2, which the view scrolls
	/// to. A user with no title gets the Loyola list and no title_index.
	/// </summary>
	public void GetData(ref Hashtable hash_param)
	{
		if (hash_param.ContainsKey("callback"))
		{
			m_callback = (string)hash_param["callback"];
			if (hash_param.ContainsKey("callback_param"))
			{
				m_callback_param = (Hashtable)hash_param["callback_param"];
			}
			else
			{
				m_callback_param = new Hashtable();
			}

		}
		else
		{
			// The close and back handlers skip the callback broadcast for an empty string.
			m_callback = string.Empty;
		}
		List<Title> user_own_list = ManorModel.GetUserOwnTitleInCurrServer(m_uid);
		if (user_own_list.Count > 0)
		{
			if(user_own_list[0].m_type == (int)ManorTitleType.Loyola)
			{
				m_title_list = (ManorModel.GetTitleList((int)ManorTitleType.Loyola,false));
			}
			else
			{
				m_title_list = (ManorModel.GetTitleList((int)ManorTitleType.Traitor,false));
			}
			for (int i = 0; i < m_title_list.Count; i++)
			{
				Title sub_title = m_title_list[i];
				if (sub_title.m_id == user_own_list[0].m_id)
				{
					AddParam(hash_param, "title_index", i);
					break;
				}
			}

		}
		else
		{
			m_title_list = (ManorModel.GetTitleList((int)ManorTitleType.Loyola,false));
		}

		AddParam(hash_param, "title_list",  m_title_list);
		AddParam(hash_param, "title_type",  0);
		if(hash_param.ContainsKey("re_pos"))
		{
			AddParam(hash_param, "re_pos",hash_param["re_pos"]);
		}
		else
		{
			AddParam(hash_param, "re_pos", true);
		}
	}

	public override IEnumerator action_close(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param));
        RenderView(hash_param);
    }

    /// <summary>
    /// Closes this window and, when GetData stored a callback, broadcasts it with its saved
    /// parameter table. The back button below does the same.
    /// </summary>
    public IEnumerator action_close_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        if (!string.IsNullOrEmpty(m_callback))
        {
            MsgManager.Broadcast(m_callback, m_callback_param);
        }
        RenderView(hash_param);
		yield break;
    }

	public IEnumerator action_back_btn(Hashtable hash_param)
	{
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
		if (!string.IsNullOrEmpty(m_callback))
		{
			MsgManager.Broadcast(m_callback, m_callback_param);
		}
		RenderView(hash_param);
		yield break;
	}

    public IEnumerator action_dismiss_btn(Hashtable hash_param)
    {
		// The clicked button sits somewhere inside a row. Walking up the parents reaches the row
		// that the view renamed to the title id plus honor_list_item, and GetParamList reads that
		// id back out.
		Transform button = (Transform)hash_param["button"];
		while (!(button.name.Contains("honor_list_item")))
		{
			button = button.parent;
		}
        List<string> param_list = Util.GetParamList(button.name);
        if (param_list.Count > 0)
        {
            int title_id = int.Parse(param_list[0]);
            Title title = ManorModel.GetTitle(title_id, -1);
            // The dismiss request names the current holder and the title. A nonzero error code
            // closes both this window and PlayerInfo instead of refreshing.
            MdNetParam mdnp = ManorModel.RequestDismissDub(title.m_occupy_player_id, title.m_id);
            yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
            int err_code = NetProtocol.GetErrCode(mdnp, true);
            if (err_code != 0)
            {
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
                MsgManager.Broadcast(MsgHelper.Action("PlayerInfo", "action_close"), null);
                yield break;
            }
			// Reopens through action_open with the same side, page_state 0 and re_pos false.
			// action_open renders only if 0 equals ManorTitlePageState.HonorPage.
			Hashtable param = new Hashtable();
			param.Add("side",m_side);
			param.Add("re_pos", false);
			param.Add("page_state",0);
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_open"), param);
			RenderView(hash_param);
        }
    }

    public IEnumerator action_entitle_btn(Hashtable hash_param)
    {
		// A user who already holds a Normal title gets the error text with id 10175, and no
		// request is sent.
		if(HasTitle())
		{
			string content = DocmData.GetErrorDesc(10175);
			SetErrorWindow(content);
		}
		else
		{
			Transform button = (Transform)hash_param["button"];
			while (!(button.name.Contains("honor_list_item")))
			{
				button = button.parent;
			}
			List<string> param_list = Util.GetParamList(button.name);
			int title_id = int.Parse(param_list[0]);
			Title title = ManorModel.GetTitle(title_id, -1);

			// Requests that m_uid be given the clicked title. Errors and success are handled the
			// same way as for the dismiss button.
			MdNetParam mdnp = ManorModel.RequestDub(m_uid, title_id);

			yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
			int err_code = NetProtocol.GetErrCode(mdnp, true);
			if (err_code != 0)
			{
				MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
				MsgManager.Broadcast(MsgHelper.Action("PlayerInfo", "action_close"), null);
				yield break;
			}
			Hashtable param = new Hashtable();
			param.Add("side", m_side);
			param.Add("re_pos", false);
			param.Add("page_state", 0);
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_open"), param);
			RenderView(hash_param);
		}
    }

	/// <summary>
	/// Scans the Normal title list for one held by m_uid. The positive check keeps titles without a
	/// holder from matching when m_uid is 0.
	/// </summary>
	private bool HasTitle()
	{
		List<Title> list = ManorModel.GetTitleList((int)ManorTitleType.Normal,false);

		bool hasTitle = false;
		foreach(Title title in list)
		{
			if(title.m_occupy_player_id > 0 && title.m_occupy_player_id == m_uid)
			{
				hasTitle = true;
				break;
			}
		}
		return hasTitle;
	}

    #region ----------Title----------
    /// <summary>
    /// The view names brief rows with their title id. Clicking one opens PlayerInfo for the holder,
    /// but only when the title is occupied.
    /// </summary>
    public IEnumerator action__d_honor_brief_list_item(Hashtable hash_param)
    {
        Transform button = (Transform)hash_param["button"];
        List<string> param_list = Util.GetParamList(button.name);
        
        if(param_list.Count > 0)
        {
            int title_id = int.Parse(param_list[0]);
            Title title = ManorModel.GetTitle(title_id, -1);
            if (title.m_has_occupy)
            {
                Hashtable param = new Hashtable();
                param.Add("status", (int)PlayerInfoStatus.PlayerInfoAttack);
                param.Add("player_id", title.m_occupy_player_id);
                MsgManager.Broadcast(MsgHelper.Action("PlayerInfo", "action_open"), param);
            }
        }
        RenderView(hash_param);
        yield break;
    }
	
	/// <summary>
	/// Triggered by the view when a timed title expires. A login_get request reloads server state,
	/// then the list of the same type as the current first entry is fetched again. A nonzero error
	/// closes the window.
	/// </summary>
	public IEnumerator action_refresh_title_page(Hashtable hash_param)
	{
		MdNetParam param = new MdNetParam(Const.s_server_url, "login_get");
		yield return StartCoroutine(NetProtocol.SyncRequest(param));
		int  ret = NetProtocol.GetErrCode(param, true);
		if (ret == 0)
		{
			// Needs a non-empty m_title_list. If the first entry is neither Loyola nor Traitor,
			// the old list is rendered unchanged.
			Title sub_title = m_title_list[0];
			if(sub_title.m_type == (int)ManorTitleType.Loyola)
			{
				m_title_list = (ManorModel.GetTitleList((int)ManorTitleType.Loyola,false));
				AddParam(hash_param, "title_list", m_title_list);
			}
			else if(m_title_list[0].m_type == (int)ManorTitleType.Traitor)
			{
				m_title_list = (ManorModel.GetTitleList((int)ManorTitleType.Traitor,false));
				AddParam(hash_param, "title_list", m_title_list);
			}
			AddParam(hash_param, "page_state", page_state);
			RenderView(hash_param);
		}
		else
		{
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
		}
	}

	public IEnumerator action_loyola_tab_btn(Hashtable hash_param)
	{
		// Returns without rendering when the shown list already has a positive first bonus, which
		// this window reads as Loyola. An empty list always switches.
		if (m_title_list.Count > 0)
		{
			if (m_title_list[0].m_buff_list[0].m_bonus > 0)
			{
				yield break;
			}
		}

		m_side = 0;
		m_title_list  = ManorModel.GetTitleList((int)ManorTitleType.Loyola,false);
		AddParam(hash_param, "title_list", m_title_list);
		RenderView(hash_param);
	}

	public IEnumerator action_traitor_tab_btn(Hashtable hash_param)
	{
		// Mirrors the Loyola tab: a negative first bonus means Traitor is already shown. A zero
		// bonus lets either tab switch.
		if (m_title_list.Count > 0)
		{
			if (m_title_list[0].m_buff_list[0].m_bonus < 0)
			{
				yield break;
			}
		}
		
		m_side =1;
		m_title_list  = ManorModel.GetTitleList((int)ManorTitleType.Traitor,false);
		AddParam(hash_param, "title_list", m_title_list);
		RenderView(hash_param);
	}
    #endregion

	/// <summary>
	/// Opens the shared Error window with the given text and status.
	/// </summary>
	private void SetErrorWindow(string content, int status = (int)ErrorStatus.None)
	{
		Hashtable param = new Hashtable();
		param.Add("status", status);
		param.Add("content", content);
		MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), param);
	}
}

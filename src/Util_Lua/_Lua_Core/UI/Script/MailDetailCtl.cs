/*
 * Drives the mail detail window: it reads what the caller passed to action_open, loads the
 * conversation or single mail from MailModel and hands the result to RenderView. Every later
 * action is a coroutine invoked by a broadcast name, and most of them work on the current mail in
 * m_mail_detail, the thread in m_detail_mail_list or the parsed conversation in m_player_mail.
 * m_player_mail only exists after action_player_mail_page has run, so the star, block and reply
 * handlers that read it depend on that page being shown first. Server calls either wait inside the
 * coroutine through NetProtocol.SyncRequest, or go through NetParamCtlModel.AsyncRequest with the
 * success and fail callbacks registered in Init. Delete, reply and gift flows end by reopening
 * this window or the mail list so the views reload.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Handlers are addressed elsewhere in this file by name strings built with MsgHelper.Action, such
/// as MsgHelper.Action(m_cur_plugin, "action_mail_detail_page"), so renaming a handler also means
/// changing every string that names it.
/// </summary>
public class MailDetailCtl : WindowBaseCtl {

	//按钮状态类型
	private const BUTTON_TYPE m_cur_btn_type = BUTTON_TYPE.MAIL_DETAIL_COLLECT;

	//邮件数据
	private MailDetail m_mail_detail = new MailDetail(); 
	/// <summary>
	/// Whole thread for mail_brief as returned by MailModel.GetDetailMailList; it is replaced
	/// wholesale on open, on paging in more items and on reopen, so never keep references to its
	/// old contents.
	/// </summary>
	private DetailMailList m_detail_mail_list = new DetailMailList();          //所有列表
	/// <summary>
	/// Source for the previous and next buttons, with m_idx_in_list pointing into it; action_open
	/// resets it to an empty list unless the caller passes "cache_detail_mail".
	/// </summary>
	private DetailMailList m_cache_detail_mail = new DetailMailList();         //缓存邮件
	/// <summary>
	/// Stays -1 until action_open reads the required "mail_type"; nearly every handler branches on
	/// it, treating 0 and 10 as thread views and 4 as a single mail taken from the thread.
	/// </summary>
	private int m_display_type = -1;                       //邮件类型
	/// <summary>
	/// Key for GetDetailMailList and for the second-level list requests; it keeps its previous
	/// value when an open call omits "mail_brief".
	/// </summary>
	private MailBrief mail_brief = new MailBrief();
	/// <summary>
	/// Position of m_mail_detail inside m_cache_detail_mail; -1 when the caller gave no index.
	/// </summary>
	private int m_idx_in_list;
    /// <summary>
    /// Written by action_item_delete_btn and read by action_item_confirm_delete_btn. -1 means no
    /// item delete has been started, while int.TryParse stores 0 when the parsed name segment isn't
    /// a number.
    /// </summary>
    private int m_item_mail_id = -1;

    /// <summary>
    /// Built by MailModel.ParsePlayerMail in action_player_mail_page; its star and block flags are
    /// changed here and sent back to the view.
    /// </summary>
    private PlayerMail m_player_mail;

    /// <summary>
    /// Reset to false on every open unless the caller passes "open_from_event"; it is forwarded to
    /// the collect callback and decides re_pos in the back button.
    /// </summary>
    private bool m_open_from_event = false;

    /// <summary>
    /// Only assigned for display type 5 mails with event type 999, in action_mail_detail_page.
    /// </summary>
    private bool m_is_event_active = false;

    /// <summary>
    /// Previous list item clicked, kept so each click can send both the old and the new transform
    /// to the view.
    /// </summary>
    private Transform last_tran;

    public MailDetailCtl() : base() {}

	/// <summary>
	/// Registers three handlers under names prefixed with Const.ASY_REQ_PREFIX; action_collect_btn
	/// passes the success and fail names to NetParamCtlModel.AsyncRequest, so Init must run before
	/// any collect request.
	/// </summary>
	public static new void Init()
	{
		MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("MailDetail", "action_reset_btn"), MsgHelper.Action("MailDetail", "action_reset_btn"), false);
		MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("MailDetail", "action_success_callback"), MsgHelper.Action("MailDetail", "action_success_callback"), false);
		MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("MailDetail", "action_fail_callback"), MsgHelper.Action("MailDetail", "action_fail_callback"), false);
	}

	public override IEnumerator action_open( Hashtable hash_param )
	{
		// The base open finishes before any parameter is read or any list is fetched.
		yield return StartCoroutine(base.action_open(hash_param));

		// "mail_type" is required: the unboxing cast throws if the key is missing or does not hold
		// an int.
		m_display_type = (int)hash_param["mail_type"];
		AddParam(hash_param, "mail_type", m_display_type);

		// Defaults to false when absent and is always written back, so the view can read the key
		// without checking for it.
		bool delete_refresh = false;
		if (hash_param.ContainsKey("delete_refresh"))
		{
			delete_refresh = (bool)hash_param["delete_refresh"];
		}
        m_open_from_event = false;
        if(hash_param.ContainsKey("open_from_event")){
            m_open_from_event = (bool)hash_param["open_from_event"];
        }

		AddParam(hash_param, "delete_refresh", delete_refresh);

		// A fresh list on every open stops paging state from an earlier mail from leaking into
		// this one when no cache is passed.
		m_cache_detail_mail = new DetailMailList();
		m_idx_in_list = -1;
		if (hash_param.ContainsKey("idx_in_list"))
		{
			m_idx_in_list = (int)hash_param["idx_in_list"];
		}
		if (hash_param.ContainsKey("cache_detail_mail"))
		{
			m_cache_detail_mail = (DetailMailList)hash_param["cache_detail_mail"];
		}

		if (hash_param.ContainsKey("mail_detail"))
		{
			m_mail_detail = (MailDetail)hash_param["mail_detail"];
			AddParam(hash_param, "mail_detail", m_mail_detail);
		}

		if (hash_param.ContainsKey("mail_brief"))
		{
			mail_brief = (MailBrief)hash_param["mail_brief"];
		}

		// Only used by the early-close paths below.
		Hashtable map = new Hashtable();
		// Thread types fetch the whole conversation. An empty result closes this window and
		// refreshes the mail tab with need_update true and re_pos false, and yield break skips
		// RenderView entirely.
		if (m_display_type == 0 || m_display_type == 10)
		{
			m_detail_mail_list = MailModel.GetDetailMailList(mail_brief);
			if (m_detail_mail_list.m_mail_detail_list.Count == 0)
			{
				map.Add("status", 0);
				map.Add("re_pos", false);
				map.Add("need_update", true);
				MsgManager.Broadcast(MsgHelper.Action("MailDetail", "action_close"), map);
				MsgManager.Broadcast(MsgHelper.Action("Mail", "action_mail_tab_btn"), map);

				yield break;
			}

			AddParam(hash_param, "detail_mail_list", m_detail_mail_list);
		}
		else if (m_display_type == 4)
		{
			// Type 4 uses the same empty check, but instead of showing a thread it shows the first
			// entry as the single current mail.
			m_detail_mail_list = MailModel.GetDetailMailList(mail_brief);
			if (m_detail_mail_list.m_mail_detail_list.Count == 0)
			{
				map.Add("status", 0);
				map.Add("re_pos", false);
				map.Add("need_update", true);
				MsgManager.Broadcast(MsgHelper.Action("MailDetail", "action_close"), map);
				MsgManager.Broadcast(MsgHelper.Action("Mail", "action_mail_tab_btn"), map);

				yield break;
			}

			// Index 0 is always present here because an empty list already left the method above.
			m_mail_detail = m_detail_mail_list.m_mail_detail_list[0];
			AddParam(hash_param, "mail_detail", m_mail_detail);
		}

		// For every other display type the view renders the mail_detail the caller supplied, or
		// the one kept from an earlier open.
		RenderView(hash_param);
	}

    //邮件详细页面(外链)
	private IEnumerator action_mail_detail_page(Hashtable hash_param)
	{
        // The theme event lookup happens only for this one type and event combination, and the
        // event brief is added only when the event is active.
        if(m_display_type == 5 && m_mail_detail.m_event_type == 999){
            m_is_event_active = ThemeEventModel.IsThemeEventActive(m_mail_detail.m_event_id);
            if(m_is_event_active){
                ThemeBasicEventBrief event_brief = ThemeEventModel.GetEventBrief();
                AddParam(hash_param, "event_brief", event_brief);
            }
            AddParam(hash_param, "is_event_active", m_is_event_active);
        }

		// Marks the shown mail as read by id each time a page is shown, including when arriving
		// through previous or next.
		List<long> list = new List<long>();
		list.Add(m_mail_detail.m_id);
		MailModel.DetailMailListRead(m_display_type, list, true);

		// The current mail, index and cache are re-added so the view receives the paging state
		// together with the mail.
		AddParam(hash_param, "mail_detail", m_mail_detail);
		AddParam(hash_param, "idx_in_list", m_idx_in_list);
		AddParam(hash_param, "cache_detail_mail", m_cache_detail_mail);
		RenderView(hash_param);
		yield return null;
	}

	//邮件详细页面 上一页
	private IEnumerator action_last_page_btn(Hashtable hash_param)
	{
		// Precondition: m_idx_in_list > 0 and within the cache, with no range check here; for
		// example index 3 becomes 2 and cache entry 2 becomes the current mail.
		m_idx_in_list--;
		m_mail_detail = m_cache_detail_mail.m_mail_detail_list[m_idx_in_list];

		// Goes back through action_mail_detail_page so the newly selected mail is marked read and
		// rendered the same way as a first view.
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_mail_detail_page"), null);
		yield return null;
	}

		//邮件详细页面 下一页
	private IEnumerator action_next_page_btn(Hashtable hash_param)
	{
		// Precondition: m_idx_in_list + 1 < cache count; for example index 2 becomes 3 and shows
		// cache entry 3.
		m_idx_in_list++;
		m_mail_detail = m_cache_detail_mail.m_mail_detail_list[m_idx_in_list];

		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_mail_detail_page"), null);
		yield return null;
	}

    //玩家邮件详细情况(一个一个的消息流)
	private IEnumerator action_player_mail_page(Hashtable hash_param)
	{
		bool delete_refresh = false;
		// Only when the thread has unread mail, every id in it is marked read: type 0 marks under
		// type 0 and any other type marks under 10.
		if (m_detail_mail_list.m_unread_num > 0)
		{
			List<long> list = new List<long>();
			foreach (MailDetail md in m_detail_mail_list.m_mail_detail_list)
			{
				list.Add(md.m_id);
			}

			if (m_display_type == 0)
			{
				MailModel.DetailMailListRead(0, list,true);
			}
			else
			{
				MailModel.DetailMailListRead(10, list,true);
			}
		}

		//delete_refresh的时候需要re_pos = false
		bool re_pos = true;
		if (hash_param.ContainsKey("delete_refresh"))
		{
			delete_refresh = (bool)hash_param["delete_refresh"];
			if (delete_refresh)
			{
				re_pos = false;
			}
		}
		if (hash_param.ContainsKey("re_pos"))
		{
			re_pos = (bool)hash_param["re_pos"];
		}

		// Parsed after the read marking, and it sets the m_player_mail that the star, delete,
		// reply and block handlers rely on.
		m_player_mail = MailModel.ParsePlayerMail(m_detail_mail_list);

		AddParam(hash_param, "re_pos", re_pos);
		AddParam(hash_param, "delete_refresh", delete_refresh);
		AddParam(hash_param, "detail_mail_list", m_detail_mail_list);
		RenderView(hash_param);

		yield return null;
	}

	//详细信息页 收藏按钮
	private IEnumerator action_mark_btn(Hashtable map)
	{
		// Star toggle for one mail: the call is chosen by the current flag and uses the mail's own
		// display type, not m_display_type.
		List<long> list = new List<long>();
		list.Add(m_mail_detail.m_id);

		if (m_mail_detail.m_star)
		{
			MailModel.DetailMailListUnStar(m_mail_detail.m_display_type, list);
		}
		else
		{
			MailModel.DetailMailListStar(m_mail_detail.m_display_type, list);
		}
		// The local flag is flipped right away, without waiting for a server reply, so the view
		// updates at once.
		m_mail_detail.m_star = !m_mail_detail.m_star;

		RenderView(map);
		yield return null;
	}

	//详细信息页 领取奖励按钮
	private IEnumerator action_collect_btn(Hashtable map)
	{
		// "button" must be present; it is handed to AsyncRequest, and the button reset comes back
		// later through action_reset_btn.
		Transform btn_tran = (Transform)map["button"];
		MdNetParam param = MailModel.RequestCollectMailReward(m_mail_detail.m_id);

		AddParam(map, "button", btn_tran);
		RenderView(map);

        //等到动作播完后再发送请求,后面的处理在回掉函数中,submit前
        param.m_wait_time = 0.9f;

		// Snapshot of the mail at request time; action_success_callback compares its id with
		// whatever mail is current when the reply arrives.
		Hashtable succ_param = new Hashtable();
		succ_param.Add("mail_detail", m_mail_detail);
		succ_param.Add("display_type", m_display_type);
		succ_param.Add("mail_brief", mail_brief);
        succ_param.Add("open_from_event",m_open_from_event);

		// Success goes to action_success_callback and failure to action_fail_callback, both
		// registered in Init.
		NetParamCtlModel.AsyncRequest(param, m_cur_plugin, BUTTON_TYPE.MAIL_DETAIL_COLLECT, btn_tran, MsgHelper.Action(m_cur_plugin, "action_success_callback"), succ_param, MsgHelper.Action(m_cur_plugin, "action_fail_callback"));
        yield return null;
	}

	private IEnumerator action_reset_btn(Hashtable map)
	{
		// "type" must hold a SeqType; it is re-added so the view can restore the button.
		SeqType rst = (SeqType)map["type"];
		AddParam(map, "type", rst);
		RenderView(map);
		yield return null;
	}

	//请求领取物品成功回调函数
	private IEnumerator action_success_callback(Hashtable hash_param)
	{
		//如果是正在领取的邮件
		MailDetail mail_detail = (MailDetail)hash_param["mail_detail"];
		// If the user paged to another mail while the request was running, the ids differ and the
		// result is not drawn; for example collecting id 7 and then moving to id 8 skips the
		// render.
		if (m_mail_detail.m_id == mail_detail.m_id)
		{
			RenderView(hash_param);
		}
		yield return null;
	}

	//请求领取物品失败回调函数
	private void action_fail_callback(Hashtable hash_param)
	{
		// Any failed collect closes the window rather than staying on the mail.
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
	}

	//情报页 跳转按钮
	private IEnumerator action_jump_btn(Hashtable map)
	{
		// Stays empty for the NONE type, so nothing opens.
		string val = string.Empty;
		switch (m_mail_detail.m_jump_type)
		{
			case (int)Const.MAIL_JUMP_TYPE.NONE:
				break;

			case (int)Const.MAIL_JUMP_TYPE.OPEN_URL:
				// The jump text is escaped with Uri.EscapeUriString before Application.OpenURL
				// receives it.
				val = Uri.EscapeUriString(m_mail_detail.m_jump_result);
				Application.OpenURL(val);
				break;

			case (int)Const.MAIL_JUMP_TYPE.OPEN_IAP:
				// Each window jump opens the target first and then closes this window, always in
				// that order.
				MsgManager.Broadcast(MsgHelper.Action("Iap", "action_open"), new Hashtable());

				MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
				break;

			case (int)Const.MAIL_JUMP_TYPE.OPEN_EVENT:
				MsgManager.Broadcast(MsgHelper.Action("Event", "action_open"), new Hashtable());

				MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
				break;

			case (int)Const.MAIL_JUMP_TYPE.OPEN_PLAYERINFO:
				MsgManager.Broadcast(MsgHelper.Action("Account", "action_open"), new Hashtable());

				MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
				break;

			case (int)Const.MAIL_JUMP_TYPE.OPEN_URL_BASE64:
				val = Uri.EscapeUriString(m_mail_detail.m_jump_result);
				Application.OpenURL(val);
				break;

			case (int)Const.MAIL_JUMP_TYPE.OPEN_HELP_VIEW:
				MsgManager.Broadcast(MsgHelper.Action("WebPageHelp", "action_open"), new Hashtable());
				MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
				break;
		}

		yield return null;
	}

	//情报页 联盟栏按钮
	private IEnumerator action_alliance_btn(Hashtable map)
	{
        // Opens the mail's alliance only when the player has an alliance id > 0; otherwise it
        // shows an error popup and stops. The id is narrowed from its stored type to int.
        if (UserData.GetAllianceId() > 0) {
            Hashtable param = new Hashtable();
            param.Add("aid", (int)m_mail_detail.m_alliance_info.m_al_id);
            MsgManager.Broadcast(MsgHelper.Action("AllianceDetails", "action_open"), param);
        } else {
            Hashtable err_param = new Hashtable();
            err_param.Add("status", 0);
            err_param.Add("content", DocmData.GetErrorDesc(10184));
            MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), err_param);
            yield break;
        }

        yield break;
    }

	//详细信息页 删除按钮
	private IEnumerator action_delete_btn(Hashtable hash_param)
	{
		//判断是否是有奖励但是未领取
		if (m_mail_detail.m_has_reward && !m_mail_detail.m_has_collect_reward)
		{
			// An unclaimed reward blocks deletion before the starred check is reached, so a mail
			// that is both unclaimed and starred shows only this error.
			Hashtable param = new Hashtable();
			param.Add("status", 0);
			param.Add("content", DocmData.GetErrorDesc(10146));
			MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), param);
			yield break;
		}

		//判断是否是收藏状态
		if (m_mail_detail.m_star)
		{
			Hashtable param = new Hashtable();
			param.Add("status", 0);
			param.Add("content", DocmData.GetErrorDesc(10138));
			MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), param);
			yield break;
		}

		// Unlike the guards above, this popup uses status 1 and carries callbacks: OK broadcasts
		// action_confirm_delete and cancel reaches the empty action_cancel.
		Hashtable err_param = new Hashtable();
		err_param.Add("status", 1);
		err_param.Add("content", DocmData.GetErrorDesc(10140));
		err_param.Add("ok_callback", MsgHelper.Action("MailDetail", "action_confirm_delete"));
		err_param.Add("cancel_callback", MsgHelper.Action("MailDetail", "action_cancel"));
		MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), err_param);
        yield return null;
    }

	//详细信息页 删除按钮 确认
	private IEnumerator action_confirm_delete(Hashtable hash_param)
	{
		// Sends one id with op type 0 and waits for the reply; on a nonzero error code the window
		// stays open and the local list is left untouched.
		List<long> list = new List<long>();
		list.Add(m_mail_detail.m_id);

		Hashtable map = new Hashtable();

		List<MailParam> mp_list = new List<MailParam>();
		MailParam mp = new MailParam();

		mp.m_mail_id = m_mail_detail.m_id;
		mp.m_op_type = 0;
		mp_list.Add(mp);
		MdNetParam net_param = MailModel.RequestDeleteMailList(mp_list);
		yield return StartCoroutine( NetProtocol.SyncRequest(net_param) );

		int err_code = NetProtocol.GetErrCode(net_param);
		if (err_code != 0)
		{
			yield break;
		}

		// The local copy is removed only after the server accepts the delete.
		bool result = MailModel.DetailMailListDelete(m_mail_detail.m_display_type, list);

		// List types reopen MailListInfo with delete_need_update so the removed row disappears,
		// and type 4 refreshes the mail tab. Types 0 and 10 match no case and only get the close
		// below.
		switch (m_mail_detail.m_display_type)
		{
			case 1:
			case 2:
			case 3:
			case 5:
			case 6:
			case 7:
			case 8:
			case 9:
			case 11: {
				map.Add("mail_type", m_mail_detail.m_display_type);
				map.Add("re_pos", true);
				map.Add("delete_need_update", true);
				map.Add("mail_brief", mail_brief);
				MsgManager.Broadcast(MsgHelper.Action("MailListInfo", "action_open"), map);

			} break;

			case 4: {
				map.Add("re_pos", true);
				map.Add("need_update", true);
				MsgManager.Broadcast(MsgHelper.Action("Mail", "action_mail_tab_btn"), map);
			} break;
		}

		// Closes with the incoming hash_param whichever branch ran.
		MsgManager.Broadcast(MsgHelper.Action("MailDetail", "action_close"), hash_param);

		yield return null;
	}

	//增加更多数据
	private IEnumerator action_add_more_mail_item(Hashtable hash_param)
	{
		// Precondition: the thread holds at least one mail, since index 0 is read unconditionally;
		// action_open ensures this for types 0, 4 and 10.
		bool m_request_mail = MailModel.DetailMailListIsNeedUpdate(m_detail_mail_list.m_mail_detail_list[0]);
		if (m_request_mail)
		{
			MailDetail md = m_detail_mail_list.m_mail_detail_list[0];

			// Asks for page m_cur_page + 1; for example with page 2 loaded it requests page 3,
			// then rereads the merged list from MailModel.
			MdNetParam param = MailModel.RequestSecondMailList(md, m_detail_mail_list.m_cur_page + 1);
			yield return StartCoroutine( NetProtocol.SyncRequest(param) );

			int err_code = NetProtocol.GetErrCode(param);
			if (err_code != 0)
			{
				yield break;
			}

			m_detail_mail_list = MailModel.GetDetailMailList(mail_brief);
			AddParam(hash_param, "detail_mail_list", m_detail_mail_list);
			AddParam(hash_param, "refresh_flag", true);
			AddParam(hash_param, "re_pos", false);
		}
		else
		{
			// With no newer page to fetch, refresh_flag false tells the view nothing was added.
			AddParam(hash_param, "refresh_flag", false);
		}

		RenderView(hash_param);
		yield return null;
	}

	//返回邮件详细页面消息列表
	public IEnumerator action_mail_page_list_back_btn(Hashtable hash_param )
	{
		// Closes this window before reopening the list it came from.
		MsgManager.Broadcast(MsgHelper.Action("MailDetail", "action_close"), null);

		Hashtable map = new Hashtable();
        // Coming from an event always sets re_pos true; otherwise the list keeps its scroll
        // position.
        if(m_open_from_event){
            map.Add("open_from_event",true);
            map.Add("re_pos", true);
        } else {
            map.Add("re_pos", false);
        }

		// Types 0, 4 and 10 return to the mail tab without reloading; the others reopen
		// MailListInfo with their type and brief.
		if (m_display_type == 0 || m_display_type == 4 || m_display_type == 10)
		{
			map.Add("need_update", false);
			map.Add("open_from_maildetail", true);
			MsgManager.Broadcast(MsgHelper.Action("Mail", "action_mail_tab_btn"), map);
		}
		else
		{
			map.Add("mail_type", m_display_type);
			map.Add("mail_brief", mail_brief);
			MsgManager.Broadcast(MsgHelper.Action("MailListInfo", "action_open"), map);
		}

		RenderView(hash_param);

		yield return null;
	}

	public IEnumerator action__d__d__d_mail_list_item(Hashtable hash_param)
	{
		// The previous item is added before last_tran is overwritten, so the view gets both the
		// old and the new transform.
		AddParam(hash_param, "last_click_transform", last_tran);
		Transform tran = (Transform)hash_param["button"];
		AddParam(hash_param, "item_click_transform", tran);
		last_tran = tran;
		RenderView(hash_param);
		yield return null;
	}

	//玩家邮件 收藏按钮
	public IEnumerator action_mail_mark_btn(Hashtable hash_param)
	{
		// Stars or unstars every message of the conversation as one list under m_display_type,
		// then mirrors the result in m_player_mail.m_star.
		List<long> list = new List<long>();
		foreach (MailChat mc in m_player_mail.m_mail_detail_list)
		{
			list.Add(mc.m_id);
		}

		if (m_player_mail.m_star)
		{
			MailModel.DetailMailListUnStar(m_display_type, list);
			m_player_mail.m_star = false;
		}
		else
		{
			MailModel.DetailMailListStar(m_display_type, list);
			m_player_mail.m_star = true;
		}

		RenderView(hash_param);
		yield return null;
	}

	//玩家邮件 删除按钮
	public IEnumerator action_mail_delete_btn(Hashtable map)
	{
		// A starred conversation can't be deleted.
		if (m_player_mail.m_star)
		{
			Hashtable param = new Hashtable();
			param.Add("status", 0);
			param.Add("content", DocmData.GetErrorDesc(10138));
			MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), param);
			yield break;
		}

		foreach (MailDetail mail in m_detail_mail_list.m_mail_detail_list)
		{
			// An unclaimed gift blocks the delete unless it is a pick type or was sent by the
			// current user.
			if (!mail.m_has_collect_reward && GiftModel.IsGift(mail) && !mail.m_is_pick_type && mail.m_player_id.m_sender_id != UserData.GetUserId())
			{
				Hashtable param = new Hashtable();
				param.Add("status", 0);
				param.Add("content", DocmData.GetErrorDesc(10146));
				MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), param);
				yield break;
			}
		}

		Hashtable err_param = new Hashtable();
		err_param.Add("status", 1);
		err_param.Add("content", DocmData.GetErrorDesc(8));
		err_param.Add("ok_callback", MsgHelper.Action("MailDetail", "action_mail_confirm_delete"));
		err_param.Add("cancel_callback", MsgHelper.Action("MailDetail", "action_cancel"));
		MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), err_param);
		yield return null;
	}

	//玩家邮件 删除按钮 确认
	public IEnumerator action_mail_confirm_delete(Hashtable map)
	{
		Hashtable hash_param = new Hashtable();
		List<long> list = new List<long>();
		foreach (MailChat mc in m_player_mail.m_mail_detail_list)
		{
			list.Add(mc.m_id);
		}

		List<MailParam> mp_list = new List<MailParam>();
		MailParam mp = new MailParam();

		// The request carries only the first message id with op type 1, so m_player_mail must hold
		// at least one message; the local cache is not changed, and the mail tab reload uses
		// need_update true.
		mp.m_mail_id = list[0];
		mp.m_op_type = 1;
		mp_list.Add(mp);
		MdNetParam md_param = MailModel.RequestDeleteMailList(mp_list);
		yield return StartCoroutine( NetProtocol.SyncRequest(md_param) );

		int err_code = NetProtocol.GetErrCode(md_param);
		if (err_code != 0)
		{
			yield break;
		}

		MsgManager.Broadcast(MsgHelper.Action("MailDetail", "action_close"), map);

		hash_param.Add("re_pos", true);
		hash_param.Add("need_update", true);
		MsgManager.Broadcast(MsgHelper.Action("Mail", "action_mail_tab_btn"), hash_param);
		yield return null;
	}

	/// <summary>
	/// Target for the cancel button of the confirmation popups; it does nothing.
	/// </summary>
	public IEnumerator action_cancel(Hashtable param)
	{
		yield return null;
	}

	//单条消息 删除按钮
	public IEnumerator action_item_delete_btn(Hashtable hash_param)
	{
		if (m_player_mail.m_star)
		{
			Hashtable error_param = new Hashtable();
			error_param.Add("status", 0);
			error_param.Add("content", DocmData.GetErrorDesc(10138));
			MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), error_param);
			yield break;
		}

		// The popup is broadcast before m_item_mail_id is set. This works because the confirm
		// handler only runs later, on the user's tap.
		Hashtable err_param = new Hashtable();
		err_param.Add("status", 1);
		err_param.Add("content", DocmData.GetErrorDesc(8));
		err_param.Add("ok_callback", MsgHelper.Action("MailDetail", "action_item_confirm_delete_btn"));
		err_param.Add("cancel_callback", MsgHelper.Action("MailDetail", "action_cancel"));
		MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), err_param);

		Transform tran = (Transform)hash_param["button"];
		// Precondition: some ancestor of the button has a name containing "["; the second
		// parameter parsed from that name is the mail id.
		while (!tran.name.Contains("["))
		{
			tran = tran.parent;
		}
		List<string> param = Util.GetParamList(tran.name);
		int.TryParse(param[1], out m_item_mail_id);
		yield return null;
	}

	//单条消息 删除按钮 确认
	public IEnumerator action_item_confirm_delete_btn(Hashtable hash_param)
	{
		// -1 means no item delete was started, so nothing is sent.
		if (m_item_mail_id == -1)
		{
			Debug.LogError("invalid playermail id");
			yield break;
		}

		List<long> list = new List<long>();
		list.Add(m_item_mail_id);

		List<MailParam> mp_list = new List<MailParam>();
		MailParam mp = new MailParam();

		mp.m_mail_id = m_item_mail_id;
		mp.m_op_type = 0;
		mp_list.Add(mp);
		MdNetParam net_param = MailModel.RequestDeleteMailList(mp_list);
		yield return StartCoroutine( NetProtocol.SyncRequest(net_param) );

		int err_code = NetProtocol.GetErrCode(net_param);
		if (err_code != 0)
		{
			yield break;
		}

		// After the server removes the item, the local copy is removed under type 0 or 10,
		// matching action_player_mail_page.
		if (m_display_type == 0)
		{
			MailModel.DetailMailListDelete(0, list);
		}
		else
		{
			MailModel.DetailMailListDelete(10, list);
		}

		// Reopening with delete_refresh true refetches the thread in action_open, which closes the
		// window if the last item was deleted.
		Hashtable map = new Hashtable();
		map.Add("delete_refresh", true);
		map.Add("mail_type", m_display_type);
		map.Add("mail_brief", mail_brief);
		MsgManager.Broadcast(MsgHelper.Action("MailDetail", "action_open"), map);
		yield return null;
	}

	//回复按钮
	public IEnumerator action_reply_btn(Hashtable hash_param)
	{
		Hashtable map = new Hashtable();
		List<string> address_list = new List<string>();
		// A private reply takes the last space-separated part of the player name as the address;
		// for example "A B C" gives "C". The uid comes from m_receive_id.
		if (m_display_type == 0)
		{
			string[] player_name = m_player_mail.m_playname.Split(' ');
			string real_name = player_name[player_name.Length - 1];

			address_list.Add(real_name);
			map.Add("uid", (int)m_player_mail.m_receive_id);
			map.Add("call_back", MsgHelper.Action(m_cur_plugin, "action_reply_call_back"));
		}
        else if (m_display_type == 10)
		{
			// Type 10 replies go out with uid 0, type 4 and an empty address list.
			map.Add("uid", 0);
			map.Add("type", 4);
			map.Add("call_back", MsgHelper.Action(m_cur_plugin, "action_reply_call_back"));
		}
		else
		{
			// Any other type replies to the mail's sender and uses the alliance reply callback.
			address_list.Add(m_mail_detail.m_from);
			map.Add("uid", (int)m_mail_detail.m_player_id.m_sender_id);
			map.Add("call_back", MsgHelper.Action(m_cur_plugin, "action_alliance_mail_reply_call_back"));
			map.Add("type", 0);
		}

		// can_addr_edit false locks the prefilled address in MailWrite.
		map.Add("address_list", address_list);
		map.Add("can_addr_edit", false);

		MsgManager.Broadcast(MsgHelper.Action("MailWrite", "action_open"), map);

		yield return null;
	}

	public IEnumerator action_reply_call_back(Hashtable hash_param)
	{
		// Reloads page 1 of the main list and then page 1 of this conversation. If either request
		// fails, the whole Mail window closes; only when both succeed is this window reopened with
		// re_pos false.
		MdNetParam param = MailModel.RequestMainMailList(1);
		yield return StartCoroutine( NetProtocol.SyncRequest(param) );

		int err_code = NetProtocol.GetErrCode(param);
		if (err_code != 0)
		{
			MsgManager.Broadcast(MsgHelper.Action("Mail", "action_close"), null);
			yield break;
		}

		param = MailModel.RequestSecondMailList(mail_brief, 1);
		yield return StartCoroutine( NetProtocol.SyncRequest(param) );

		err_code = NetProtocol.GetErrCode(param);
		if (err_code != 0)
		{
			MsgManager.Broadcast(MsgHelper.Action("Mail", "action_close"), null);
			yield break;
		}

		Hashtable map = new Hashtable();
		map.Add("re_pos", false);
		map.Add("mail_type", m_display_type);
		MsgManager.Broadcast(MsgHelper.Action("MailDetail", "action_open"), map);
	}

    /// <summary>
    /// Same two-step reload as the reply callback, but this window is not reopened afterward.
    /// </summary>
    public IEnumerator action_gift_send_call_back(Hashtable hash_param) {
		MdNetParam param = MailModel.RequestMainMailList(1);
		yield return StartCoroutine( NetProtocol.SyncRequest(param) );

		int err_code = NetProtocol.GetErrCode(param);
		if (err_code != 0)
		{
			MsgManager.Broadcast(MsgHelper.Action("Mail", "action_close"), null);
			yield break;
		}

		param = MailModel.RequestSecondMailList(mail_brief, 1);
		yield return StartCoroutine( NetProtocol.SyncRequest(param) );

		err_code = NetProtocol.GetErrCode(param);
		if (err_code != 0)
		{
			MsgManager.Broadcast(MsgHelper.Action("Mail", "action_close"), null);
			yield break;
		}
    }

    /// <summary>
    /// Same reload and reopen as action_reply_call_back.
    /// </summary>
    public IEnumerator action_gift_open_call_back(Hashtable hash_param) {
		MdNetParam param = MailModel.RequestMainMailList(1);
		yield return StartCoroutine( NetProtocol.SyncRequest(param) );

		int err_code = NetProtocol.GetErrCode(param);
		if (err_code != 0)
		{
			MsgManager.Broadcast(MsgHelper.Action("Mail", "action_close"), null);
			yield break;
		}

		param = MailModel.RequestSecondMailList(mail_brief, 1);
		yield return StartCoroutine( NetProtocol.SyncRequest(param) );

		err_code = NetProtocol.GetErrCode(param);
		if (err_code != 0)
		{
			MsgManager.Broadcast(MsgHelper.Action("Mail", "action_close"), null);
			yield break;
		}

		Hashtable map = new Hashtable();
		map.Add("re_pos", false);
		map.Add("mail_type", m_display_type);
		MsgManager.Broadcast(MsgHelper.Action("MailDetail", "action_open"), map);
    }

	public IEnumerator action_alliance_mail_reply_call_back(Hashtable hash_param)
	{
		// Reloads only the main list; this window is not reopened.
		MdNetParam param = MailModel.RequestMainMailList(1);
		yield return StartCoroutine( NetProtocol.SyncRequest(param) );

		int err_code = NetProtocol.GetErrCode(param);
		if (err_code != 0)
		{
			MsgManager.Broadcast(MsgHelper.Action("Mail", "action_close"), null);
			yield break;
		}
	}

	//复制
	public IEnumerator action_item_copy_btn(Hashtable hash_param)
	{
		Transform tran = (Transform)hash_param["button"];
		// Walks up to the ancestor whose name contains "[" and parses its second parameter as the
		// mail id.
		while (!tran.name.Contains("["))
		{
			tran = tran.parent;
		}

		List<string> param = Util.GetParamList(tran.name);
		long mail_id;
		long.TryParse(param[1], out mail_id);

		// If no mail in the thread matches, a new blank MailDetail is passed on, so MailWrite
		// receives its default content.
		MailDetail m_detail = new MailDetail();
		for (int i = 0; i < m_detail_mail_list.m_mail_detail_list.Count; i++)
		{
			if (mail_id == m_detail_mail_list.m_mail_detail_list[i].m_id)
			{
				m_detail = m_detail_mail_list.m_mail_detail_list[i];
				break;
			}
		}

		Hashtable hash_table = new Hashtable();

		List<string> addr_list = new List<string>();

		hash_table.Add("content", m_detail.m_content);
		hash_table.Add("from", m_detail.m_from);
		hash_table.Add("to", m_detail.m_to);
		hash_table.Add("call_back", MsgHelper.Action(m_cur_plugin, "action_reply_call_back"));

		MsgManager.Broadcast(MsgHelper.Action("MailWrite", "action_open"), hash_table);

		yield return null;
	}

	//玩家信息
	public IEnumerator action_player_icon(Hashtable hash_param)
	{
		Transform tran = (Transform)hash_param["button"];
		// Here the id is read from the button's grandparent at a fixed depth, not found by the "["
		// walk used in the other item handlers.
		List<string> param = Util.GetParamList(tran.parent.parent.name);
		long mail_id;
		long.TryParse(param[1], out mail_id);

		MailDetail m_detail = new MailDetail();
		for (int i = 0; i < m_detail_mail_list.m_mail_detail_list.Count; i++)
		{
			if (mail_id == m_detail_mail_list.m_mail_detail_list[i].m_id)
			{
				m_detail = m_detail_mail_list.m_mail_detail_list[i];
				break;
			}
		}

		// Mails with send type 5 open no player card.
		if (m_detail.m_send_type == 5) {
			yield break;
		}

		Hashtable hash_table = new Hashtable();
		hash_table.Add("player_id", (int)m_detail.m_player_id.m_sender_id);
		hash_table.Add("callback", MsgHelper.Action(m_cur_plugin, "action_playerinfo_callback"));
        Hashtable map = new Hashtable();
        // The sender id is sent back as callback_param so action_playerinfo_callback knows which
        // player was shown.
        map.Add("player_id",(int)m_detail.m_player_id.m_sender_id);
        hash_table.Add("callback_param",map);
		MsgManager.Broadcast(MsgHelper.Action("PlayerInfo", "action_open"), hash_table);

		yield return null;
	}

	public IEnumerator action_playerinfo_callback(Hashtable hash_param)
	{
        int player_id = (int)hash_param["player_id"];
        // Viewing your own card changes nothing; for anyone else the block flag is refreshed from
        // the blacklist before rendering.
        if (player_id == UserData.GetUserId()) {
            yield break;
        }

        if (BlackListModel.IsInBlackList(player_id)) {
            m_player_mail.m_block = true;
        } else {
            m_player_mail.m_block = false;
        }

        AddParam(hash_param, "player_mail", m_player_mail);
        RenderView(hash_param);
        yield return null;
    }

	public IEnumerator action_accept_btn(Hashtable hash_param)
    {
        // A player already in an alliance must confirm first; otherwise the accept goes straight
        // to action_confirm_accept.
        if (UserData.GetAllianceId() > 0) {
            Hashtable err_param = new Hashtable();
            err_param.Add("status", 1);
            err_param.Add("content", DocmData.GetErrorDesc(10198));
            err_param.Add("ok_callback", MsgHelper.Action("MailDetail", "action_confirm_accept"));
            err_param.Add("cancel_callback", MsgHelper.Action("MailDetail", "action_cancel"));
            MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), err_param);
        } else {
            MsgManager.Broadcast(MsgHelper.Action("MailDetail", "action_confirm_accept"), new Hashtable());
        }
        yield return null;
    }

	public IEnumerator action_confirm_accept(Hashtable hash_param)
	{
		// Waits for the join request and stops on any error, so nothing closes when the join
		// fails.
		MdNetParam mdnp = MailModel.RequestAlInvitedJoin(m_mail_detail.m_alliance_info.m_al_id);
		yield return StartCoroutine( NetProtocol.SyncRequest(mdnp) );

		int err_code = NetProtocol.GetErrCode(mdnp);
        if (err_code != 0) {
            yield break;
        }

		//邮件界面关闭之后tips上来
		TipModel.AddTips(null);
		// All windows close before the alliance window opens, so the new window is not among those
		// closed.
		MdUtil.CloseAllWindow();
		//打开联盟主页
		MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_open"), new Hashtable());
		MailModel.CacheAcceptAllianceInvite(m_mail_detail);
	}

	//点击窗口关闭按钮
	public override IEnumerator action_close(Hashtable map)
	{
		// Closing only renders; the shared fields keep their values until the next open.
		RenderView(map);
		yield return null;
	}

	//点击联盟背景图
	public IEnumerator action_alliance_bg(Hashtable hash_param)
	{
		// Unlike action_alliance_btn, this opens the alliance details without checking the
		// player's own alliance.
		Hashtable param = new Hashtable();
		param.Add("aid", (int)m_mail_detail.m_alliance_info.m_al_id);
		MsgManager.Broadcast(MsgHelper.Action("AllianceDetails", "action_open"), param);
		yield return null;
	}

	public IEnumerator action_item_translate_btn(Hashtable hash_param)
	{
		Transform tran = (Transform)hash_param["button"];
		// Same ancestor walk as the copy handler; the parsed id tells the view which message to
		// translate.
		while (!tran.name.Contains("["))
		{
			tran = tran.parent;
		}
		List<string> param = Util.GetParamList(tran.name);
		long mail_id;
		long.TryParse(param[1], out mail_id);

		AddParam(hash_param, "mail_id", mail_id);
		RenderView(hash_param);
		yield return null;
	}

	public IEnumerator action_translate_btn(Hashtable hash_param)
	{
		// Translates the current single mail rather than a list item.
		long mail_id = m_mail_detail.m_id;
		
		AddParam(hash_param, "mail_id", mail_id);
		RenderView(hash_param);
		yield return null;
	}

    public IEnumerator action_block_btn(Hashtable hash_param)
    {
        // The other party is taken from the first thread mail: the receiver unless the receiver is
        // the current user, otherwise the sender. If both are the current user, an error is shown.
        long other_player_id = m_detail_mail_list.m_mail_detail_list[0].m_player_id.m_receiver_id != UserData.GetUserId() ? m_detail_mail_list.m_mail_detail_list[0].m_player_id.m_receiver_id : m_detail_mail_list.m_mail_detail_list[0].m_player_id.m_sender_id;
        if(other_player_id == UserData.GetUserId()) {
            SetErrorWindow(DocmData.GetErrorDesc(10202));
            yield break;
        }

        // Unblocking is sent without waiting, and the flag is cleared and rendered immediately.
        if (BlackListModel.IsInBlackList((int)other_player_id)) {
            MdNetParam md_param = BlackListModel.RequestRemoveBlackList(other_player_id);
            NetProtocol.AsyncRequest(md_param);
            m_player_mail.m_block = false;
            RenderView(hash_param);
            yield break;
        }

        string call_back = MsgHelper.Action("MailDetail", "action_block_btn_callback");
        Hashtable call_back_param = new Hashtable();
        call_back_param.Add("other_player_id", other_player_id);
        string content = DocmData.GetLabel(31046);
        string title = DocmData.GetLabel(31054);
        // Blocking needs a confirmation; the callback receives the other player's id as a long.
        MdUtil.ConsumeRemind(call_back, content, call_back_param, title);
    }

    public IEnumerator action_block_btn_callback(Hashtable hash_param)
    {
        // The blacklist is checked again, since its state can change while the confirmation is
        // open.
        long other_player_id = (long)hash_param["other_player_id"];

        // The name is the part after the last ')'; for example "(x)Bob" gives "Bob".
        string[] player_name = m_player_mail.m_playname.Split(')');
        string real_name = player_name[player_name.Length - 1];

        if (BlackListModel.IsInBlackList((int)other_player_id)) {
            MdNetParam md_param = BlackListModel.RequestRemoveBlackList(other_player_id);
            NetProtocol.AsyncRequest(md_param);
            m_player_mail.m_block = false;
        } else {
            string icon_name = mail_brief.m_icon_name;
            // The icon id is the second '-' segment of the brief's icon name; for example "x-12"
            // gives 12, and int.Parse throws when the segment isn't a number.
            int icon_id = int.Parse(icon_name.Split('-')[1]);
            MdNetParam md_param = BlackListModel.RequestInsertBlackList(other_player_id, real_name, icon_id);
            yield return StartCoroutine( NetProtocol.SyncRequest(md_param) );
            int err_code = NetProtocol.GetErrCode(md_param);
            if (err_code != 0) {
                yield break;
            }

            // Unlike the unblock path, the flag is set only after the server accepts the insert.
            m_player_mail.m_block = true;
        }

        RenderView(hash_param);
        yield return null;
    }

    private IEnumerator action_event_brief_root(Hashtable map){
        // Opens the event detail page for the current mail's event type, with top set to true.
        EVENT_PAGE page_state = EVENT_PAGE.EVENT_DETAIL_PAGE;
        int event_type = m_mail_detail.m_event_type;

        AddParam(map, "page_state", page_state);
        AddParam(map, "event_type", event_type);
        AddParam(map, "top", true);

        RenderView(map);
        yield return null;
    }

    private IEnumerator action_theme_event_brief_root(Hashtable hash_param){
        RenderView(hash_param);
        yield return null;
    }

    /// <summary>
    /// Shared popup helper; status defaults to 0, the value the guards above use for message-only
    /// popups.
    /// </summary>
    private void SetErrorWindow(string content, int status=0) {
        Hashtable map = new Hashtable();
        map.Add("status", status);
        map.Add("content", content);
        MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), map);
    }

    private IEnumerator action_gift_open_btn (Hashtable map){
		// "gift", "cur_btn", "is_self" and "callback" are all required; the casts throw if any key
		// is missing or holds another type.
		MailChat mail_chat = (MailChat)map["gift"];
		Transform cur_tran = (Transform)map["cur_btn"];
		int is_self = (int)map["is_self"];
        string callback = (string)map["callback"];

		MdNetParam param = MailModel.RequestCollectMailReward(mail_chat.m_id);
		yield return StartCoroutine( NetProtocol.SyncRequest(param ));

        // The top tip is removed whether or not the request succeeded.
        TipModel.RemoveTopTips();
		int err_code = NetProtocol.GetErrCode(param);
		if (err_code != 0)
		{
			yield break;
		}

        Hashtable hash = new Hashtable();
        hash.Add("gift",mail_chat);
        hash.Add("cur_btn",cur_tran);
        hash.Add("is_self",is_self);

		// The gift animation plays for 2.5 seconds before the named callback receives the gift,
		// button and is_self values.
		MsgManager.Broadcast(MsgHelper.Action("GiftAnim","action_mail_gift_open"), null);
        yield return new WaitForSeconds(2.5f);
        MsgManager.Broadcast(MsgHelper.Action("MailDetail", callback), hash);

        // Marks the matching thread mail as collected in the cache so later views show it claimed.
        foreach (MailDetail md in m_detail_mail_list.m_mail_detail_list)
        {
            if (md.m_id == mail_chat.m_id)
            {
                MailModel.CacheCollectMailReward(md);
                break;
            }
        }

        RenderView(map);
        yield return null;
    }

    private IEnumerator action_gift_open_btn_callback (Hashtable map){
		MailChat mail_chat = (MailChat)map["gift"];
		Transform cur_tran = (Transform)map["cur_btn"];
		int is_self = (int)map["is_self"];

		// Passes the gift data back with is_collect set to 1 so the view draws the gift as opened.
		AddParam(map, "gift", mail_chat);
		AddParam(map, "is_self", is_self);
		AddParam(map, "cur_btn", cur_tran);
		AddParam(map, "is_collect", 1);
        RenderView(map);
		yield return null;
    }

} // endof class MailDetailCtl

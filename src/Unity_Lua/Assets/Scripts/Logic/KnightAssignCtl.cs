/*
 * Controls a popup where the player picks an unassigned knight for a position and confirms the
 * choice with the server. action_open reads the position id and an optional callback message,
 * fetches the unassigned list, preselects its first knight and hands the list to the view. The
 * check box handler changes the selection. The assign handler sends the request and, on success,
 * broadcasts the callback and closes. m_cur_select_id and m_pos_id are set in action_open, which
 * must run before the button handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KnightAssignCtl : WindowBaseCtl
{
	private List<KnightDetail> m_unassign_list;

	private int m_cur_select_id;

	private int m_pos_id;

	private string m_assign_callback;

	public KnightAssignCtl()
	{
	}

	public override IEnumerator action_init(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_init(hash_param));
		yield break;
	}

	public override IEnumerator action_open(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_open(hash_param));
		// "pos_id" is required, because the unboxing cast throws if the key is missing.
		m_pos_id = (int)hash_param["pos_id"];
		// Reset on every open, so a callback from an earlier opening is never fired again.
		m_assign_callback = string.Empty;
		if (hash_param.ContainsKey("assign_callback"))
		{
			m_assign_callback = (string)hash_param["assign_callback"];
		}
		m_unassign_list = KnightModel.GetUnAssignKnightList();
		if (m_unassign_list.Count > 0)
		{
			// Preselects the first knight, matching the view, which checks the first row by
			// default.
			m_cur_select_id = m_unassign_list[0].m_id;
		}
		AddParam(hash_param, "unassign_list", m_unassign_list);
		RenderView(hash_param);
		yield break;
	}

	public override IEnumerator action_close(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_close(hash_param));
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_close_btn(Hashtable hash_param)
	{
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"));
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_item_check_box_btn(Hashtable hash_param)
	{
		Transform trans = (Transform)hash_param["button"];
		// The button sits inside a row whose name carries the knight id as its first parameter,
		// written there by KnightAssignView.SetItemsListItem.
		trans = trans.parent;
		List<string> str_list = Util.GetParamList(trans.name);
		m_cur_select_id = int.Parse(str_list[0]);
		AddParam(hash_param, "knight_id", m_cur_select_id);
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_cancel_btn(Hashtable hash_param)
	{
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"));
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_assign_btn(Hashtable hash_param)
	{
		MdNetParam mdnp = KnightModel.RequestAssignKnight(m_cur_select_id, m_pos_id);
		yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
		int err_code = NetProtocol.GetErrCode(mdnp, true);
		// Any non-zero error code leaves the window open and sends no callback.
		if (err_code != 0)
		{
			yield break;
		}
		if (!string.IsNullOrEmpty(m_assign_callback))
		{
			MsgManager.Broadcast(m_assign_callback);
		}
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"));
		RenderView(hash_param);
		yield break;
	}
}

/*
 * Controls a popup that lists assigned knights and lets the player recall one through the server.
 * action_open fetches the assigned list, sorts it, preselects the first knight and passes the list
 * to the view. The check box handler moves the selection, and the call handler sends the unassign
 * request and closes on success. The optional callback message is broadcast from action_close, so
 * it fires on every close, whether after a recall or a cancel.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class KnightCallCtl : WindowBaseCtl
{
	private List<KnightDetail> m_assign_list;

	private int m_cur_select_knight_id;

	private string m_call_knight_callback;

	public KnightCallCtl()
	{
	}

	private IEnumerator action_init(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_init(hash_param));
		yield break;
	}

	public override IEnumerator action_open(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_open(hash_param));
		m_assign_list = KnightModel.GetAssignKnightList();
		// Sorts the returned list in place, highest level first, with the lower id first within a
		// level. For example (level 5, id 9), (level 5, id 3), (level 7, id 1) becomes (7, 1), (5,
		// 3), (5, 9).
		m_assign_list.Sort((KnightDetail x, KnightDetail y) => (x.m_level != y.m_level) ? y.m_level.CompareTo(x.m_level) : x.m_id.CompareTo(y.m_id));
		// Cleared on every open, so a callback from an earlier opening is not broadcast on this
		// close.
		m_call_knight_callback = string.Empty;
		if (hash_param.ContainsKey("call_knight_callback"))
			m_call_knight_callback = (string)hash_param["call_knight_callback"];
		// The first entry after sorting becomes the default selection, matching the row the view
		// checks.
		if (m_assign_list.Count > 0)
			m_cur_select_knight_id = m_assign_list[0].m_id;
		AddParam(hash_param, "assign_list", m_assign_list);
		RenderView(hash_param);
		yield break;
	}

	public override IEnumerator action_close(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_close(hash_param));
		if (!string.IsNullOrEmpty(m_call_knight_callback))
			MsgManager.Broadcast(m_call_knight_callback);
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
		var trans = (UnityEngine.Transform)hash_param["button"];
		trans = trans.parent;
		List<string> param_list = Util.GetParamList(trans.name);

		// The first parameter of the row name is the knight id, written by
		// KnightCallView.SetItemsListItem.
		m_cur_select_knight_id = int.Parse(param_list[0]);
		AddParam(hash_param, "knight_id", m_cur_select_knight_id);
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_cancel_btn(Hashtable hash_param)
	{
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"));
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_call_btn(Hashtable hash_param)
	{
		MdNetParam mdnp = KnightModel.RequestUnAssignKnight(m_cur_select_knight_id);
		yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
		int err_code = NetProtocol.GetErrCode(mdnp, true);
		// A non-zero error code keeps the window open.
		if (err_code != 0) yield break;
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"));
		RenderView(hash_param);
		yield break;
	}
}

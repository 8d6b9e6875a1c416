/*
 * Controls the knight detail popup. action_open loads the knight given by "knight_id" and renders
 * it. The upgrade button opens the KnightExp window and passes this window's
 * action_knight_upgrade_callback as its callback; that callback reloads the knight and re-renders.
 * A listener set at init also routes knight list updates to the same callback. The optional
 * upgrade callback from the opener is broadcast when this window closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KnightDetailCtl : WindowBaseCtl
{
	private KnightDetail m_knight_detail;

	private string m_upgrade_callback;

	public KnightDetailCtl()
	{
	}

	public override IEnumerator action_init(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_init(hash_param));
		// Registered once at init, so every knight list update from "data" re-reads the shown
		// knight through the KnightDetail callback.
		MsgManager.AddListener(MsgHelper.Action("data", "action_svr_knight_list_update"), MsgHelper.Action("KnightDetail", "action_knight_upgrade_callback"));
		yield break;
	}

	public override IEnumerator action_open(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_open(hash_param));
		if (!hash_param.ContainsKey("knight_id"))
		{
			// Without a knight id, the window's object is deactivated and nothing is rendered.
			Util.SetActive(base.gameObject, false);
			yield break;
		}
		int knight_id = (int)hash_param["knight_id"];
		m_upgrade_callback = string.Empty;
		if (hash_param.ContainsKey("upgrade_callback"))
		{
			m_upgrade_callback = (string)hash_param["upgrade_callback"];
		}
		m_knight_detail = KnightModel.GetKnightDetail(knight_id);
		AddParam(hash_param, "knight_detail", m_knight_detail);
		RenderView(hash_param);
		yield break;
	}

	public override IEnumerator action_close(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_close(hash_param));
		if (!string.IsNullOrEmpty(m_upgrade_callback))
		{
			MsgManager.Broadcast(m_upgrade_callback);
		}
		RenderView(hash_param);
		yield break;
	}

	private IEnumerator action_ui_mask(Hashtable map)
	{
		// A mask click is forwarded to the close button action with an empty table.
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close_btn"), new Hashtable());
		yield break;
	}

	public IEnumerator action_knight_upgrade_btn(Hashtable hash_param)
	{
		Hashtable param = new Hashtable();
		// KnightExp gets the current knight's id and this window's own refresh action as its
		// upgrade callback.
		param.Add("knight_id", m_knight_detail.m_id);
		param.Add("upgrade_callback", MsgHelper.Action(m_cur_plugin, "action_knight_upgrade_callback"));
		MsgManager.Broadcast(MsgHelper.Action("KnightExp", "action_open"), param);
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_close_btn(Hashtable hash_param)
	{
		Hashtable param = new Hashtable();
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), param);
		RenderView(hash_param);
		yield break;
	}

	private IEnumerator action_knight_upgrade_callback(Hashtable hash_param)
	{
		// Re-reads the knight by its stored id, so action_open must have set m_knight_detail
		// first.
		m_knight_detail = KnightModel.GetKnightDetail(m_knight_detail.m_id);
		AddParam(hash_param, "knight_detail", m_knight_detail);
		RenderView(hash_param);
		yield break;
	}
}

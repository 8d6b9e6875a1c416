/*
 * Drives a confirmation prompt window. action_open reads the caller's options from the hashtable:
 * title, content, button labels, button count, buy mode, callback message names and a callback
 * payload. It keeps the callbacks and payload in fields, writes normalized keys back into the
 * table and renders the view. Each later button action asks this plugin to close, broadcasts the
 * stored message name with the stored payload, then clears both. action_buy_btn instead decides
 * from the gem cost whether to broadcast directly or go through the consume reminder.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class PromptInfoCtl : WindowBaseCtl
{
	private int m_status;

	/// <summary>
	/// Gem cost shown in buy mode; reset to 0 on every open so a missing "cost_gems" never reuses
	/// the last value.
	/// </summary>
	private int cost_gems;

	/// <summary>
	/// Message name broadcast by both the center button and the buy button.
	/// </summary>
	private string m_ok_callback;

	private string m_left_call_back;

	private string m_right_call_back;

	private string m_consume_content = string.Empty;

	/// <summary>
	/// Payload sent with every callback broadcast; replaced by a new empty table on open and after
	/// each left, right or center click.
	/// </summary>
	private Hashtable m_call_back_param = new Hashtable();

	private IEnumerator action_init(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_init(hash_param));
	}

	public override IEnumerator action_open(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_open(hash_param));
		// Default title, used only when the caller gives no "title".
		string title_desc = DocmData.GetLabel(124);
		cost_gems = 0;
		if (hash_param.ContainsKey("cost_gems"))
		{
			cost_gems = (int)hash_param["cost_gems"];
		}
		if (hash_param.Contains("title"))
		{
			title_desc = (string)hash_param["title"];
		}
		string content = (!hash_param.ContainsKey("content")) ? string.Empty : ((string)hash_param["content"]);
		// A missing key yields null here; the view keeps the prefab's label when the value is null
		// or empty.
		string left_lb = (string)hash_param["left_btn_lb"];
		string right_lb = (string)hash_param["right_btn_lb"];
		string center_lb = (string)hash_param["center_btn_lb"];
		// Defaults to 1, a single center button. The view shows the two-button layout for any
		// other value, so 0 and 3 also give two buttons.
		int button_num = 1;
		bool buy_status = false;
		if (hash_param.Contains("button_num"))
		{
			button_num = (int)hash_param["button_num"];
		}
		if (hash_param.Contains("buy_status"))
		{
			buy_status = (bool)hash_param["buy_status"];
		}
		// Reset before reading, so a payload from an earlier open is never sent with this prompt's
		// callbacks.
		m_call_back_param = new Hashtable();
		if (hash_param.Contains("call_back_param"))
		{
			m_call_back_param = (Hashtable)hash_param["call_back_param"];
		}
		m_ok_callback = (string)hash_param["ok_callback"];
		m_left_call_back = (string)hash_param["left_callback"];
		m_right_call_back = (string)hash_param["right_callback"];
		m_consume_content = (string)hash_param["consume_content"];
		// The view reads these derived keys, not the caller's raw keys, so every key it casts is
		// present after this point.
		AddParam(hash_param, "title_desc", title_desc);
		AddParam(hash_param, "content_desc", content);
		AddParam(hash_param, "left_lb", left_lb);
		AddParam(hash_param, "right_lb", right_lb);
		AddParam(hash_param, "center_lb", center_lb);
		AddParam(hash_param, "button_num", button_num);
		AddParam(hash_param, "cost_gems", cost_gems);
		AddParam(hash_param, "buy_status", buy_status);
		RenderView(hash_param);
	}

	private IEnumerator action_buy_btn(Hashtable map)
	{
		// Example: with a threshold of 50, a cost of 20 broadcasts the ok callback at once, while
		// a cost of 50 or 80 hands the callback name and consume_content to MdUtil.ConsumeRemind.
		if (cost_gems < DataUtil.GetConsumeRemind())
		{
			MsgManager.Broadcast(m_ok_callback, m_call_back_param);
		}
		else
		{
			MdUtil.ConsumeRemind(m_ok_callback, m_consume_content, null, string.Empty, string.Empty, string.Empty);
		}
		yield break;
	}

	public override IEnumerator action_close(Hashtable hash_param)
	{
		ClearParam(hash_param);
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_close_btn(Hashtable hash_param)
	{
		// The window is closed by broadcasting to this plugin's own action_close rather than by
		// calling it directly.
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_right_btn(Hashtable hash_param)
	{
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
		// The callback name is nulled after use, so a second click on this button broadcasts only
		// the close message.
		if (!string.IsNullOrEmpty(m_right_call_back))
		{
			MsgManager.Broadcast(m_right_call_back, m_call_back_param);
		}
		m_right_call_back = null;
		m_call_back_param = new Hashtable();
		yield break;
	}

	public IEnumerator action_left_btn(Hashtable hash_param)
	{
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
		if (!string.IsNullOrEmpty(m_left_call_back))
		{
			MsgManager.Broadcast(m_left_call_back, m_call_back_param);
		}
		m_left_call_back = null;
		m_call_back_param = new Hashtable();
		yield break;
	}

	public IEnumerator action_center_btn(Hashtable hash_param)
	{
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
		if (!string.IsNullOrEmpty(m_ok_callback))
		{
			MsgManager.Broadcast(m_ok_callback, m_call_back_param);
		}
		m_ok_callback = null;
		m_call_back_param = new Hashtable();
		yield break;
	}
}

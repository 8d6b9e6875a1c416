/*
 * Runs the skill reset window. Opening reads skill_type and picks the item: 0 gives item 350, 2
 * gives item 213, and any other value gives item 297. Buying first compares the price with a
 * reminder threshold and may ask the player to confirm; either way it ends in
 * action_buy_use_btn_callback. That handler and action_use_btn send a hero, dragon or monster
 * reset request, chosen by skill_type, and on success close the window and refresh the skill tree.
 * m_skill_type and m_item are set on open, and every later handler depends on them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LuaInterface;
using UnityEngine;

public class HeroResetSkillCtl : WindowBaseCtl
{
	private Item m_item;

	private int m_skill_type;

	public override IEnumerator action_open(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_open(hash_param));
		if (!base.gameObject.activeSelf)
		{
			base.gameObject.SetActive(true);
		}
		this.ClearParam(hash_param);
		// The map must hold a boxed int under skill_type, or the cast throws.
		this.m_skill_type = (int)hash_param["skill_type"];
		if (this.m_skill_type == 0)
		{
			this.m_item = ItemModel.GetItemById(350);
		}
		else if (this.m_skill_type == 2)
		{
			this.m_item = ItemModel.GetItemById(213);
		}
		else
		{
			this.m_item = ItemModel.GetItemById(297);
		}
		this.AddParam(hash_param, "item", this.m_item);
		this.RenderView(hash_param);
		yield break;
	}

	public override IEnumerator action_close(Hashtable hash_param)
	{
		this.ClearParam(hash_param);
		this.RenderView(hash_param);
		yield break;
	}

	private IEnumerator action_topright_button(Hashtable hash_param)
	{
		// Uses the plugin's own name from m_cur_plugin rather than a fixed string.
		MsgManager.Broadcast(MsgHelper.Action(this.m_cur_plugin, "action_close"), new Hashtable());
		yield break;
	}

	private IEnumerator action_buy_use_btn(Hashtable hash_param)
	{
		// A price below the threshold skips the reminder; a price equal to or above it shows label
		// 16023 and waits for the player's confirmation.
		if (ItemModel.GetItemNowPrice(this.m_item.m_id) < DataUtil.GetConsumeRemind())
		{
			MsgManager.Broadcast(MsgHelper.Action(this.m_cur_plugin, "action_buy_use_btn_callback"), new Hashtable());
		}
		else
		{
			string call_back = MsgHelper.Action(this.m_cur_plugin, "action_buy_use_btn_callback");
			string content = DocmData.GetLabel(16023);
			// The reminder broadcasts call_back when confirmed, so the same callback runs as on
			// the cheap path.
			MdUtil.ConsumeRemind(call_back, content, new Hashtable(), string.Empty, string.Empty, string.Empty);
		}
		yield break;
	}

	/// <summary>
	/// Reached either directly from action_buy_use_btn or through the reminder; it depends on
	/// m_skill_type and m_item from action_open.
	/// </summary>
	private IEnumerator action_buy_use_btn_callback(Hashtable hash_param)
	{
		MdNetParam mdnp;
		if (this.m_skill_type == 0)
		{
			// The first argument is 1 on this paid path and 0 in action_use_btn; both pass the
			// current price and the item id.
			mdnp = HeroModel.RequestResetSkill(1, ItemModel.GetItemNowPrice(this.m_item.m_id), this.m_item.m_id);
		}
		else if (this.m_skill_type == 2)
		{
			mdnp = DragonModel.RequestResetDragonSkill(1, ItemModel.GetItemNowPrice(this.m_item.m_id), this.m_item.m_id);
		}
		else
		{
			mdnp = DragonModel.RequestResetMonsterSkill(1, ItemModel.GetItemNowPrice(this.m_item.m_id), this.m_item.m_id);
		}
		yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
		int error_code = NetProtocol.GetErrCode(mdnp, true);
		// Only code 0 closes the window and refreshes; any other code leaves it open.
		if (error_code == 0)
		{
			MsgManager.Broadcast(MsgHelper.Action("HeroResetSkill", "action_close"), null);
			Hashtable param = new Hashtable();
			// The refresh carries re_pos set to true for the skill tree tab.
			param.Add("re_pos", true);
			MsgManager.Broadcast(MsgHelper.Action("refresh", "hero_skill_tree_tab"), param);
		}
		yield break;
	}

	private IEnumerator action_use_btn(Hashtable hash_param)
	{
		MdNetParam mdnp;
		if (this.m_skill_type == 0)
		{
			mdnp = HeroModel.RequestResetSkill(0, ItemModel.GetItemNowPrice(this.m_item.m_id), this.m_item.m_id);
		}
		else if (this.m_skill_type == 2)
		{
			mdnp = DragonModel.RequestResetDragonSkill(0, ItemModel.GetItemNowPrice(this.m_item.m_id), this.m_item.m_id);
		}
		else
		{
			mdnp = DragonModel.RequestResetMonsterSkill(0, ItemModel.GetItemNowPrice(this.m_item.m_id), this.m_item.m_id);
		}
		yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
		int error_code = NetProtocol.GetErrCode(mdnp, true);
		if (error_code == 0)
		{
			MsgManager.Broadcast(MsgHelper.Action("HeroResetSkill", "action_close"), null);
			Hashtable param = new Hashtable();
			param.Add("re_pos", true);
			MsgManager.Broadcast(MsgHelper.Action("refresh", "hero_skill_tree_tab"), param);
		}
		yield break;
	}
}

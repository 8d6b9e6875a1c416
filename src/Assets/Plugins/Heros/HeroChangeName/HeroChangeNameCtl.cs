/*
 * Runs the hero rename window. Opening stores an optional callback message name and its parameters
 * in static fields, loads item 208 and the player's current name from the dragon brief, and passes
 * them with a first_open flag to the view. Both button handlers check the typed name, reject an
 * unchanged one, send a rename request, and on success broadcast a refresh and then a close.
 * Closing broadcasts the stored callback, if any, before rendering the view. Because the callback
 * fields are static, they are shared by all instances and outlive a single opening.
 */
using System;
using System.Collections;
using LuaInterface;
using UnityEngine;

public class HeroChangeNameCtl : WindowBaseCtl
{
	/// <summary>
	/// Static, so it keeps whatever the last opening that supplied callback_param stored.
	/// </summary>
	private static Hashtable action_hash;

	private Item item = new Item();

	/// <summary>
	/// An empty string means no callback; action_close tests for exactly this value.
	/// </summary>
	private static string action_name = string.Empty;

	public override IEnumerator action_open(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_open(hash_param));
		if (!base.gameObject.activeSelf)
		{
			base.gameObject.SetActive(true);
		}
		// These keys are optional, and each static is overwritten only when its key is present, so
		// an opening without them reuses the values from an earlier one.
		if (hash_param.Contains("callback"))
		{
			HeroChangeNameCtl.action_name = (string)hash_param["callback"];
		}
		if (hash_param.Contains("callback_param"))
		{
			HeroChangeNameCtl.action_hash = (Hashtable)hash_param["callback_param"];
		}
		// The item's m_id and current price feed the buy request below, and its m_own count
		// decides which button panel the view shows.
		this.item = ItemModel.GetItemById(208);
		DragonBrief brief = DragonModel.GetSelfDragonBrief();
		this.AddParam(hash_param, "first_open", true);
		this.AddParam(hash_param, "item", this.item);
		this.AddParam(hash_param, "name", brief.m_name);
		this.RenderView(hash_param);
		yield break;
	}

	public override IEnumerator action_close(Hashtable hash_param)
	{
		// When there are no stored parameters, an empty Hashtable is sent, so listeners always
		// receive a table.
		if (HeroChangeNameCtl.action_name != string.Empty)
		{
			if (HeroChangeNameCtl.action_hash != null)
			{
				MsgManager.Broadcast(HeroChangeNameCtl.action_name, HeroChangeNameCtl.action_hash);
			}
			else
			{
				MsgManager.Broadcast(HeroChangeNameCtl.action_name, new Hashtable());
			}
		}
		this.RenderView(hash_param);
		yield break;
	}

	private IEnumerator action_topright_button(Hashtable hash_param)
	{
		// Closing goes through the message bus instead of a direct call, so the same action_close
		// path runs as for any other close.
		MsgManager.Broadcast(MsgHelper.Action("HeroChangeName", "action_close"), null);
		yield break;
	}

	private IEnumerator action_buy_use_btn(Hashtable hash_param)
	{
		string new_name = (string)hash_param["label"];
		// A failed name check and an empty name both show error 10123, and no request is sent.
		if (Util.CheckInputName(new_name, 3) != EnumErrType.none)
		{
			this.SetErrorWindow(DocmData.GetErrorDesc(10123), 0);
		}
		else if (string.IsNullOrEmpty(new_name))
		{
			this.SetErrorWindow(DocmData.GetErrorDesc(10123), 0);
		}
		else
		{
			// An unchanged name shows error 10032 and sends no request.
			if (!new_name.Equals(DragonModel.GetSelfDragonBrief().m_name))
			{
				// The paid path passes 1, the item's current price and -1; action_use_btn passes
				// 0, 0 and the item id instead.
				MdNetParam mdnp = HeroModel.RequestChangeHeroName(new_name, 1, ItemModel.GetItemNowPrice(this.item.m_id), -1);
				yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
				int error_code = NetProtocol.GetErrCode(mdnp, true);
				// Only code 0 counts as success; any other code leaves the window open with the
				// typed name.
				if (error_code == 0)
				{
					// The refresh is broadcast before the close, so listeners see the new name
					// before the window shuts.
					MsgManager.Broadcast(MsgHelper.Action("refresh", "hero_name_changed"), null);
					yield return MsgManager.Broadcast(MsgHelper.Action("HeroChangeName", "action_close"), null);
				}
			}
			else
			{
				this.SetErrorWindow(DocmData.GetErrorDesc(10032), 0);
			}
		}
		yield break;
	}

	private IEnumerator action_use_btn(Hashtable hash_param)
	{
		string new_name = (string)hash_param["label"];
		if (Util.CheckInputName(new_name, 3) != EnumErrType.none)
		{
			this.SetErrorWindow(DocmData.GetErrorDesc(10123), 0);
		}
		else if (string.IsNullOrEmpty(new_name))
		{
			this.SetErrorWindow(DocmData.GetErrorDesc(10123), 0);
		}
		else
		{
			if (!new_name.Equals(DragonModel.GetSelfDragonBrief().m_name))
			{
				MdNetParam mdnp = HeroModel.RequestChangeHeroName(new_name, 0, 0, this.item.m_id);
				yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
				int error_code = NetProtocol.GetErrCode(mdnp, true);
				if (error_code == 0)
				{
					MsgManager.Broadcast(MsgHelper.Action("refresh", "hero_name_changed"), null);
					yield return MsgManager.Broadcast(MsgHelper.Action("HeroChangeName", "action_close"), null);
				}
			}
			else
			{
				this.SetErrorWindow(DocmData.GetErrorDesc(10032), 0);
			}
		}
		yield break;
	}

	/// <summary>
	/// Packs the text and status (default 0) into the table that the Error window's action_open
	/// receives.
	/// </summary>
	private void SetErrorWindow(string content, int status = 0)
	{
		Hashtable hashtable = new Hashtable();
		hashtable.Add("status", status);
		hashtable.Add("content", content);
		MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hashtable);
	}
}

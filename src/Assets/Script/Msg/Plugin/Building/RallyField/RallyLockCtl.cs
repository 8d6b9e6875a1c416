/*
 * Runs the popup that locks a rally slot. On open it saves the caller's callback message, side,
 * main action id and payload table. It then takes the private and public unlock items from
 * RallyWarModel and passes them to the view. Each button sends a buy or unseal request for one of
 * the two items and waits for the reply. On success it closes the popup and broadcasts the saved
 * callback with the saved table. Open must run first, because every handler reads the fields it
 * fills.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class RallyLockCtl : WindowBaseCtl
{
	/// <summary>
	/// Message name broadcast after a successful request. It stays empty until action_open sets it.
	/// </summary>
	string m_call_back = string.Empty;
	long m_main_action = -1;
	Item m_private_item = new Item ();
	Item m_public_item = new Item ();
	/// <summary>
	/// Payload sent with m_call_back. The caller's table replaces it on open.
	/// </summary>
	Hashtable m_hash = new Hashtable ();
	int m_side;
	
	public RallyLockCtl ()
	{
	}
	IEnumerator action_init (Hashtable hash_param)
	{
		yield return StartCoroutine (base.action_init (hash_param));
	}

	public override IEnumerator action_open (Hashtable hash_param)
	{
		yield return StartCoroutine (base.action_open (hash_param));
		m_call_back = (string)hash_param ["m_call_back"];
		// These are direct unboxing casts. "side" must hold a boxed int and "main_action" a boxed
		// long. A boxed int under "main_action" throws InvalidCastException, and a missing key
		// gives null, which throws NullReferenceException.
		m_side = (int)hash_param ["side"];
		m_main_action = (long)hash_param ["main_action"];
		m_hash = (Hashtable)hash_param ["m_hash"];

		m_private_item = RallyWarModel.GetPrivateUnLockItem ();
		m_public_item = RallyWarModel.GetPublicUnLockItem ();
		// The items go into the shared table so the view can read them under these keys.
		AddParam (hash_param, "private_item", m_private_item);
		AddParam (hash_param, "public_item", m_public_item);
		RenderView (hash_param);
	}

	public override IEnumerator action_close (Hashtable hash_param)
	{
		yield return StartCoroutine (base.action_close (hash_param));
		RenderView (hash_param);
	}

	public IEnumerator action_close_btn (Hashtable hash_param)
	{
		// The popup closes through its own broadcast close action, the same path the success
		// branches use.
		MsgManager.Broadcast (MsgHelper.Action ("RallyLock", "action_close"), null);
		yield break;
	}

	public IEnumerator action_private_btn (Hashtable hash_param)
	{
		MdNetParam param = null;
		// If the side already has a private slot, an error popup opens and no request is sent.
		if( RallyWarModel.HasPrivateSlot(m_main_action, m_side) )
		{
			Hashtable err_param = new Hashtable ();
			err_param.Add ("status", (int)ERROR_TYPE.ERROR);
			err_param.Add ("content", DocmData.GetErrorDesc (10154));
			MsgManager.Broadcast (MsgHelper.Action ("Error", "action_open"), err_param);
			yield break;
		}

		// Private purchases go under UNDER_GUILD, and public ones under UNDER_UNIT.
		param = RallyWarModel.RequestRallyBuySlot (m_main_action, (int)S2C_ACTION.ACTION_BUY, m_private_item.m_id, m_private_item.m_price, (int)ALLANCE_SIDE.UNDER_GUILD, m_side);
		yield return StartCoroutine (NetProtocol.SyncRequest (param));
		int err_code = NetProtocol.GetErrCode (param, true);
		// A non-zero code ends the handler, so the popup stays open and the callback is not sent.
		if (err_code != 0)
		{
			yield break;
		}

		// The popup closes first, and only then is the caller's callback broadcast with the table
		// it supplied.
		MsgManager.Broadcast (MsgHelper.Action ("RallyLock", "action_close"), null);
		MsgManager.Broadcast (m_call_back, m_hash);

	}

	public IEnumerator action_unlock_btn (Hashtable hash_param)
	{
		MdNetParam param = null;
		if( RallyWarModel.HasPrivateSlot(m_main_action,m_side) )
		{
			Hashtable err_param = new Hashtable ();
			err_param.Add ("status", (int)ERROR_TYPE.ERROR);
			err_param.Add ("content", DocmData.GetErrorDesc (10153));
			MsgManager.Broadcast (MsgHelper.Action ("Error", "action_open"), err_param);
			yield break;
		}
		// Same private item and price as the private button, but sent with ACTION_UNSEAL instead
		// of ACTION_BUY.
		param = RallyWarModel.RequestRallyBuySlot (m_main_action, (int)S2C_ACTION.ACTION_UNSEAL, m_private_item.m_id, m_private_item.m_price, (int)ALLANCE_SIDE.UNDER_GUILD, m_side);
		yield return StartCoroutine (NetProtocol.SyncRequest (param));
		int err_code = NetProtocol.GetErrCode (param, true);
		if (param.m_err_code != 0)
		{
			yield break;
		}

		MsgManager.Broadcast (MsgHelper.Action ("RallyLock", "action_close"), null);
		MsgManager.Broadcast (m_call_back, m_hash);
	}

	public IEnumerator action_public_btn (Hashtable hash_param)
	{
		// Unlike the private path, the public buy runs no HasPrivateSlot pre-check before the
		// request.
		MdNetParam param = RallyWarModel.RequestRallyBuySlot (m_main_action, (int)S2C_ACTION.ACTION_BUY, m_public_item.m_id, m_public_item.m_price, (int)ALLANCE_SIDE.UNDER_UNIT, m_side);
		yield return StartCoroutine (NetProtocol.SyncRequest (param));
		int err_code = NetProtocol.GetErrCode (param, true);
		if (err_code != 0)
		{
			yield break;
		}

		MsgManager.Broadcast (MsgHelper.Action ("RallyLock", "action_close"), null);
		MsgManager.Broadcast (m_call_back, m_hash);
	}

	public IEnumerator action_buy_btn (Hashtable hash_param)
	{
		MdNetParam param = null;
		// The public item goes through ACTION_UNSEAL under UNDER_UNIT, the public counterpart of
		// action_unlock_btn.
		param = RallyWarModel.RequestRallyBuySlot (m_main_action, (int)S2C_ACTION.ACTION_UNSEAL, m_public_item.m_id, m_public_item.m_price, (int)ALLANCE_SIDE.UNDER_UNIT, m_side);
		yield return StartCoroutine (NetProtocol.SyncRequest (param));
		int err_code = NetProtocol.GetErrCode (param, true);
		if (err_code != 0)
		{
			yield break;
		}

		MsgManager.Broadcast (MsgHelper.Action ("RallyLock", "action_close"), null);
		MsgManager.Broadcast (m_call_back, m_hash);
	}
}

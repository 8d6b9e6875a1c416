/*
 * Controls the alliance description window: on open it passes the player's own alliance details to
 * the view. Saving sends a change request only when the text differs, then reopens the window to
 * show it, and cancel also reopens it from the stored details.
 */
using System;
using System.Collections;

public class AllianceDescriptionCtl : WindowBaseCtl
{
	public override IEnumerator action_open(Hashtable hash_param)
	{
		yield return base.StartCoroutine(base.action_open(hash_param));
		AllianceDetail cur_detail = AllianceModel.GetSelfAlliance();
		base.AddParam(hash_param, "alliance_detail", cur_detail);
		this.RenderView(hash_param);
		yield break;
	}

	public override IEnumerator action_close(Hashtable hash_param)
	{
		this.RenderView(hash_param);
		yield break;
	}

	private IEnumerator action_desc_edit_btn(Hashtable param)
	{
		this.RenderView(param);
		yield break;
	}

	private IEnumerator action_close_button(Hashtable param)
	{
		base.ClearParam(param);
		MsgManager.Broadcast(MsgHelper.Action(this.m_cur_plugin, "action_close"), new Hashtable());
		yield break;
	}

	public IEnumerator action_desc_cancel_button(Hashtable map)
	{
		MsgManager.Broadcast(MsgHelper.Action(this.m_cur_plugin, "action_open"), new Hashtable());
		this.RenderView(map);
		yield break;
	}

	public IEnumerator action_desc_save_button(Hashtable map)
	{
		string str = (string)map["alliance_desc_lb"];
		// Unchanged text skips the request and goes straight to reopening.
		if (str != AllianceModel.GetSelfAlliance().m_desc)
		{
			MdNetParam param = AllianceModel.RequestChangeDescription(str);
			yield return base.StartCoroutine(NetProtocol.SyncRequest(param));
			int ret = NetProtocol.GetErrCode(param, true);
			// A non-zero code closes the window instead of reopening it.
			if (ret != 0)
			{
				MsgManager.Broadcast(MsgHelper.Action(this.m_cur_plugin, "action_close"), new Hashtable());
				yield break;
			}
		}
		MsgManager.Broadcast(MsgHelper.Action(this.m_cur_plugin, "action_open"), new Hashtable());
		yield break;
	}
}

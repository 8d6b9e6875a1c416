/*
 * Controls the rename window for both the alliance name and the nickname. action_open stores a
 * status (0 for name, 1 for nickname) for the view, which broadcasts back to the matching page
 * action; that action loads the price and current value and renders them. The two button actions
 * check the typed text, send the change request, and close the window only when the server returns
 * 0.
 */
using System;
using System.Collections;

public class AllianceChangeNameCtl : WindowBaseCtl
{
	public override IEnumerator action_open(Hashtable hash_param)
	{
		yield return base.StartCoroutine(base.action_open(hash_param));
		// A missing status defaults to 0, which the view treats as the name page.
		int statuse = 0;
		if (hash_param.ContainsKey("status"))
		{
			statuse = (int)hash_param["status"];
		}
		base.AddParam(hash_param, "status", statuse);
		this.RenderView(hash_param);
		yield break;
	}

	public override IEnumerator action_close(Hashtable hash_param)
	{
		base.ClearParam(hash_param);
		this.RenderView(hash_param);
		yield break;
	}

	private IEnumerator action_close_btn(Hashtable hash_param)
	{
		MsgManager.Broadcast(MsgHelper.Action(this.m_cur_plugin, "action_close"), new Hashtable());
		yield break;
	}

	private IEnumerator action_change_name_page(Hashtable hash_param)
	{
		// Price argument 0 is used for the name page and 1 for the nickname page; notice is the
		// current value that prefills the input.
		int price = AllianceModel.GetChangeNamePrice(0);
		string notice = AllianceModel.GetSelfAlliance().m_name;
		base.AddParam(hash_param, "price", price);
		base.AddParam(hash_param, "notice", notice);
		this.RenderView(hash_param);
		yield break;
	}

	private IEnumerator action_change_nick_name_page(Hashtable hash_param)
	{
		int price = AllianceModel.GetChangeNamePrice(1);
		string notice = AllianceModel.GetSelfAlliance().m_nick_name;
		base.AddParam(hash_param, "price", price);
		base.AddParam(hash_param, "notice", notice);
		this.RenderView(hash_param);
		yield break;
	}

	private IEnumerator action_change_name_btn(Hashtable hash_param)
	{
		string name = (string)hash_param["change_name_label"];
		// Sending the unchanged name again shows an error instead of making a request.
		if (name == AllianceModel.GetSelfAlliance().m_name)
		{
			this.SetErrorWindow(DocmData.GetErrorDesc(10032), 0);
			yield break;
		}
		EnumErrType err_type = Util.CheckInputName(name, 3);
		if (err_type != EnumErrType.none)
		{
			this.SetErrorWindow(DocmData.GetErrorDesc(10008), 0);
		}
		else
		{
			MdNetParam mdp = AllianceModel.RequestChangeAlName(name);
			yield return base.StartCoroutine(NetProtocol.SyncRequest(mdp));
			int ret = NetProtocol.GetErrCode(mdp, true);
			// On a non-zero code the window stays open so the text can be edited and sent again.
			if (ret == 0)
			{
				MsgManager.Broadcast(MsgHelper.Action(this.m_cur_plugin, "action_close"), new Hashtable());
			}
		}
		yield break;
	}

	private IEnumerator action_change_nick_name_btn(Hashtable hash_param)
	{
		string name = (string)hash_param["change_nick_name_label"];
		if (name == AllianceModel.GetSelfAlliance().m_nick_name)
		{
			this.SetErrorWindow(DocmData.GetErrorDesc(10032), 0);
			yield break;
		}
		// Nicknames use their own check and their own error text, unlike the name check with
		// argument 3.
		EnumErrType err_type = Util.CheckInputNickName(name);
		if (err_type != EnumErrType.none)
		{
			this.SetErrorWindow(DocmData.GetErrorDesc(10148), 0);
		}
		else
		{
			MdNetParam mdp = AllianceModel.RequestChangeAlNickName(name);
			yield return base.StartCoroutine(NetProtocol.SyncRequest(mdp));
			int ret = NetProtocol.GetErrCode(mdp, true);
			if (ret == 0)
			{
				MsgManager.Broadcast(MsgHelper.Action(this.m_cur_plugin, "action_close"), new Hashtable());
			}
		}
		yield break;
	}

	private void SetErrorWindow(string content, int status = 0)
	{
		Hashtable hash_param = new Hashtable();
		hash_param.Add("status", status);
		hash_param.Add("content", content);
		MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash_param);
	}
}

/*
 * Controls the maintenance window through static state that all instances share. Init resets the
 * two show flags, attaches a MaintainHelper to the manager object and listens for the data update
 * action. On each update, OpMaintainUpdate reads the current MaintainInfo and broadcasts Maintain
 * open or close. When status 4 or 1 must wait, it hands the check to a helper coroutine instead.
 * Opening clears the matching flag, so a later update with the same status is deferred rather than
 * reopened at once. Status 2 starts a repeating poll that closes the window once the status
 * changes.
 */
using UnityEngine;
using System.Collections;
using System;

public class MaintainCtl : WindowBaseCtl
{
	public static void Init()
	{
		// Init must run before any update message arrives, because OpMaintainUpdate starts
		// coroutines on m_maintain_helper, which is null until this line runs.
		m_show_advice_update = true;
		m_show_to_maintain = true;
		
		m_maintain_helper = Manager.GetManagerObj().AddComponent<MaintainHelper>();
		MsgManager.AddListener(MsgHelper.Action("data", "action_op_new_maintain_update"), OpMaintainUpdate);
	}

	static PlayerDetail detail;
	static MaintainHelper m_maintain_helper;
	static bool m_show_advice_update = true;
	static bool m_show_to_maintain = true;

	public override IEnumerator action_open(Hashtable hash_param)
	{
		// close_sound is added only when it is absent, so a value supplied by the caller is kept.
		if(!hash_param.Contains("close_sound"))
		{
			hash_param.Add("close_sound", true);
		}
		yield return StartCoroutine(base.action_open(hash_param));
		if(!gameObject.activeSelf)
			gameObject.SetActive(true);

		// Any poll left from an earlier open is cancelled before deciding whether to start a new
		// one, so reopening never runs two polls.
		this.CancelInvoke("CheckMaintainOver");
		MaintainInfo maintain = MaintainModel.GetMaintain();
		if(maintain.m_status == 4)
		{
			m_show_advice_update = false;
		}
		if(maintain.m_status == 1)
		{
			m_show_to_maintain = false;
		}
		if(maintain.m_status == 2)
		{
			// The first check runs after 5 seconds and then every 10 seconds, until
			// CheckMaintainOver cancels it.
			InvokeRepeating("CheckMaintainOver", 5.0f, 10.0f);
		}
		AddParam(hash_param, "maintain", maintain);
		RenderView(hash_param);
	}

	public override IEnumerator action_close(Hashtable hash_param)
	{

		RenderView(hash_param);
		yield break;
	}

	static void OpMaintainUpdate(Hashtable hash_param)
	{
		Debuger.LogError("MaintainUpdate");
		MaintainInfo maintain = MaintainModel.GetMaintain();
		if(maintain.m_status != 0)
		{
			if (maintain.m_status == 4)
			{
				// If login is unfinished, the flag is cleared or a guide is running, the prompt is
				// deferred to a helper coroutine and not opened.
				if (!DataManager.LoginOver || !m_show_advice_update || GuideModel.IsGuideing())
				{
					m_maintain_helper.StartCoroutine("CheckOpenAdviceUpdate");
					return;
				}
			}
			if (maintain.m_status == 1)
			{
				if (!DataManager.LoginOver || !m_show_to_maintain || GuideModel.IsGuideing())
				{
					m_maintain_helper.StartCoroutine("CheckOpenToMaintain");
					return;
				}
			}
			MsgManager.Broadcast(MsgHelper.Action("Maintain", "action_open"), new Hashtable());
		}
		else
		{
			MsgManager.Broadcast(MsgHelper.Action("Maintain", "action_close"), new Hashtable());
		}
	}

	/// <summary>
	/// Uses the same gating as OpMaintainUpdate, except that a blocked status just ends with
	/// nothing deferred, and status 0 hides this window directly instead of broadcasting close.
	/// </summary>
	public IEnumerator action_op_maintain_update(Hashtable map)
	{
		Debuger.LogWarning("action_op_maintain_update");
		MaintainInfo maintain = MaintainModel.GetMaintain();
		if(maintain.m_status != 0)
		{
			if(maintain.m_status == 4)
			{
				if(!DataManager.LoginOver || !m_show_advice_update ||GuideModel.IsGuideing())
				{
					yield break;
				}
			}
			if(maintain.m_status == 1)
			{
				if(!DataManager.LoginOver || !m_show_to_maintain || GuideModel.IsGuideing())
				{
					yield break;
				}
			}
			MsgManager.Broadcast(MsgHelper.Action("Maintain", "action_open"), new Hashtable());
		}
		else
		{
			Util.SetActive(this.transform, false);
		}
	}

	IEnumerator action_ok_btn(Hashtable hash_param)
	{
		RenderView(hash_param);
		yield break;
	}

	IEnumerator action_cancel_btn(Hashtable hash_param)
	{
		RenderView(hash_param);
		yield break;
	}

	void CheckMaintainOver()
	{
		// The poll cancels itself once the window is hidden.
		if(!m_trans.gameObject.activeSelf)
		{
			this.CancelInvoke("CheckMaintainOver");
			return;
		}
		// When the status is no longer 2, the cached sid is reset to -1, maintenance-over and
		// close are broadcast, and an update is requested only after login. While the status is
		// still 2, a new new_maintain query is sent instead.
		if(MaintainModel.GetMaintain().m_status != 2)
		{
			MaintainModel.m_cur_sid = -1;
			MsgManager.Broadcast(MsgHelper.Action("system", "action_maintain_over"), new Hashtable());
			MsgManager.Broadcast(MsgHelper.Action("Maintain", "action_close"), new Hashtable());

			if(DataManager.LoginOver)
			{
				MdUtil.RequestUpdate();
			}
		}
		else
		{
			RefreshUpdate();
		}
	}

	static void RefreshUpdate()
	{
		MdNetParam param = new MdNetParam(Const.s_static_url, "getdata", 16, false, false, false, false, false);
		param.AddParam("key0", "new_maintain");
		param.AddParam("key1", AccountUtil.AccountMail);
		NetProtocol.AsyncRequest(param);
	}
}

/*
 * Shows one event reward tip at a time from a list passed in on open. The claim button leads
 * either to the alliance window or to a mail fetched from the server. action_open takes the list
 * from "reward_tip_list", moves its first entry into m_tip_detail and hands that to the view as
 * "tip_detail". The button handlers later read that same m_tip_detail. Closing clears
 * PopTipsCtl.PopTipsShowing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ThemeEventRewardTipCtl : WindowBaseCtl {
	private EventRewardTipDetail m_tip_detail;
	private List<EventRewardTipDetail> m_tip_detail_list = null;

	private IEnumerator action_init (Hashtable hash_param) {
			
		yield return StartCoroutine (base.action_init (hash_param));

	}
	
	public override IEnumerator action_open (Hashtable hash_param) {
		// "close_sound" is added before base.action_open runs. Hashtable.Add throws if the key is
		// already there, so the caller's table must not carry it.
		hash_param.Add ("close_sound", true);
		yield return StartCoroutine (base.action_open (hash_param));
		m_tip_detail_list = (List<EventRewardTipDetail>)hash_param ["reward_tip_list"];
		// Removes the first entry from the list that was passed in, so the caller's list shrinks
		// by one.
		this.GetAnEventRewardTipDetail ();
		AddParam (hash_param, "tip_detail", m_tip_detail);
		RenderView (hash_param);

		yield break;		
	}
	
	public override IEnumerator action_close (Hashtable hash_param) {
		yield return StartCoroutine (base.action_close (hash_param));	
		RenderView (hash_param);
		PopTipsCtl.PopTipsShowing = false;
		yield break;
	}

	public IEnumerator action_ok_btn(Hashtable hash_param) {
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin,"action_close"), new Hashtable());
		yield break;
	}

	public IEnumerator action_go_to_claim_btn(Hashtable hash_param) {
		// Event type 1000 opens the alliance window and closes every other window. All other types
		// go through the mail path.
		if(m_tip_detail.m_event_type == 1000) {			
			hash_param.Clear ();
			hash_param.Add ("status", 2);
			hash_param.Add ("page_status", 0);		
			MsgManager.Broadcast(MsgHelper.Action("Alliance","action_open"), hash_param);	
			MdUtil.CloseAllWindow ("Alliance");
		}
		else {
			// Requests the type-5 mail list for the tip's sender and mail id and waits for the
			// reply. A nonzero error code ends the handler without opening anything.
			MdNetParam mdnp = MailModel.RequestSecondMailList(5, m_tip_detail.m_mail_sender_id, UserData.GetUserId(), m_tip_detail.m_mail_id, 1);
			yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
			if(NetProtocol.GetErrCode(mdnp, true) != 0) {
				yield break;	
			}
			DetailMailList detail_mail_list = MailModel.GetDetailMailList(5);
			MailBrief mb = new MailBrief();
			MailDetail detail = new MailDetail();
			List<MailDetail> detail_list = detail_mail_list.m_mail_detail_list;
			// Picks the first mail whose event type is 999. If none matches, the empty MailBrief
			// and MailDetail created above are passed on.
			for(int i = 0;i < detail_list.Count;i++)
			{
				if(detail_list[i].m_event_type == 999)
				{
					mb = MailModel.ParseMailBrief(detail_mail_list.m_mail_detail_list[i]);
					detail = detail_mail_list.m_mail_detail_list[i];
					break;
				}
			}
			Hashtable map = new Hashtable();
			map.Add("cache_detail_mail", detail_mail_list);
			map.Add("mail_detail", detail);
			map.Add("idx_in_list", (int)0);
			map.Add("mail_type", (int)5);
			map.Add("mail_brief", mb);
			map.Add ("open_from_event", true);
			MsgManager.Broadcast (MsgHelper.Action ("MailDetail", "action_open"), map);
			MdUtil.CloseAllWindow ("MailDetail");
		}
	}

	public IEnumerator action_close_btn(Hashtable hash_param) {
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin,"action_close"), new Hashtable());
		yield break;
	}

	/// <summary>
	/// Moves the head of m_tip_detail_list into m_tip_detail. It returns true only if entries
	/// remain after the removal. A list of 2 gives true with 1 left, and a list of 1 gives false
	/// with 0 left. On an empty list m_tip_detail keeps its old value and false is returned.
	/// </summary>
	public bool GetAnEventRewardTipDetail () {
		if (m_tip_detail_list.Count > 0) {
			m_tip_detail = m_tip_detail_list [0];
			m_tip_detail_list.RemoveAt (0);
			if(m_tip_detail_list.Count > 0) {
				return true;
			}
			else {
				return false;
			}
		}
		return false;
	}
}

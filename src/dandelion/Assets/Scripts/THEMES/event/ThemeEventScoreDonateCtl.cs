/*
 * Controller for the score donation popup. action_open copies "total_score", "target_uid" and
 * "goal" from the caller into the view parameters. The view sends the chosen amount back through
 * action_donate_btn_callback. That callback posts the donation, refreshes the ThemeEvent window
 * only on success, and always closes the member picker and this window.
 */
using System.Collections;
using UnityEngine;

public class ThemeEventScoreDonateCtl : WindowBaseCtl {
	private int m_event_total_scores = 0;
	private int m_event_score_donate = 0;
	private int m_goal = 0;
	private int m_target_uid = -1;

	private IEnumerator action_init (Hashtable hash_param) {
		
		yield return StartCoroutine (base.action_init (hash_param));

	}
	
	public override IEnumerator action_open (Hashtable hash_param) {
		yield return StartCoroutine (base.action_open (hash_param));
		// These keys must be present and must hold boxed ints, or the casts throw.
		m_event_total_scores = (int)hash_param ["total_score"];
		m_target_uid = (int)hash_param ["target_uid"];
		m_goal = (int)hash_param["goal"];
		AddParam (hash_param, "total_score", m_event_total_scores);
		AddParam (hash_param, "target_uid", m_target_uid);
		AddParam (hash_param, "goal", m_goal);
		RenderView (hash_param);
	}
	
	public override IEnumerator action_close (Hashtable hash_param) {
		yield return StartCoroutine (base.action_close (hash_param));	
		RenderView (hash_param);

		yield break;
	}

	public IEnumerator action_back_btn(Hashtable hash_param) {
		MsgManager.Broadcast (MsgHelper.Action (m_cur_plugin, "action_close"), null);
		yield break;
	}

	public IEnumerator action_donate_btn(Hashtable hash_param) {
		RenderView (hash_param);
		yield break;
	}
	
	public IEnumerator action_donate_btn_callback(Hashtable hash_param) {
		// The amount chosen in the view is sent as is. The view's slider and input handlers keep
		// it between 0 and the total score.
		int donate_score = (int)hash_param ["donate_score"];
		MdNetParam mdnp = ThemeEventModel.RequestDonateScore(m_target_uid, donate_score);
		yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
		bool has_net_error = (NetProtocol.GetErrCode(mdnp, true) != 0);
		if (!has_net_error) {
			MsgManager.Broadcast (MsgHelper.Action ("ThemeEvent", "action_refresh_window"), null);
		}
		// Both close broadcasts run whether or not the request failed.
		MsgManager.Broadcast (MsgHelper.Action ("GiftSelectMember", "action_close"), null);
		MsgManager.Broadcast (MsgHelper.Action (m_cur_plugin, "action_close"), null);
		yield break;
	}
}

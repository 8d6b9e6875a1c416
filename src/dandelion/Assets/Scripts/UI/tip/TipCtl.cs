/*
 * Shows a tip popup that closes itself after a delay. action_open cancels any pending auto-close,
 * renders the new tip, then starts DelayCloseSelf by name. Because it is started by name, a later
 * open or a background event can stop it with StopCoroutine. "showing" tells the view whether a
 * tip was already on screen. m_is_showing turns true after PreRenderView and false on close.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TipCtl : WindowBaseCtl {
	private bool m_is_showing = false;

	public override IEnumerator action_init (Hashtable map) {
		yield return StartCoroutine (base.action_init (map));
		m_is_showing = false;
	}
	
	public override IEnumerator action_open (Hashtable map) {
		// Stopping by string works here because DelayCloseSelf is always started by string.
		StopCoroutine ("DelayCloseSelf");
		map.Add ("close_sound", true);
		yield return StartCoroutine(base.action_open(map));

		TipDetail tip_detail = (TipDetail)map["tip_detail"];
		AddParam(map, "tip_detail", tip_detail);
		// Recorded before m_is_showing is set, so the view gets the state from before this open.
		AddParam(map, "showing", m_is_showing);
		PreRenderView(map);
		m_is_showing = true;
		RenderView(map);
		StartCoroutine("DelayCloseSelf", tip_detail.m_stay_time);

		yield break;
	}

	public override IEnumerator action_close (Hashtable map) {
		// Passes the "immedate" flag on to the view, which then hides without the closing tween.
		if(map.Contains("immedate")) {
			AddParam(map, "immedate", (bool)map["immedate"]);
		}
		m_is_showing = false;
		RenderView (map);
		yield break;
	}

	private IEnumerator action_background(Hashtable map) {
		StopCoroutine ("DelayCloseSelf");
		MsgManager.Broadcast (MsgHelper.Action ("Tip", "action_close"), new Hashtable ());
		yield break;
	}

	/// <summary>
	/// Waits m_stay_time seconds of scaled game time, then broadcasts the close.
	/// </summary>
	private IEnumerator DelayCloseSelf(float time) {
		yield return new WaitForSeconds(time);
		MsgManager.Broadcast (MsgHelper.Action ("Tip", "action_close"), new Hashtable());
	}
}

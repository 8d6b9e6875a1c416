/*
 * Controls the countdown window. Opening and closing call RenderView after the base steps, and the
 * centre button broadcasts action_close to the window's own plugin with an empty table.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class CountDownCtl : WindowBaseCtl {
	public CountDownCtl() {
	}

	IEnumerator action_init(Hashtable hash_param) {
		yield return StartCoroutine(base.action_init(hash_param));
		yield break;
	}

	public override IEnumerator action_open(Hashtable hash_param) {
		yield return StartCoroutine(base.action_open(hash_param));
		RenderView (hash_param);
		yield break;
	}

	public override IEnumerator action_close(Hashtable hash_param) {
		yield return StartCoroutine(base.action_close(hash_param));
		RenderView (hash_param);
		yield break;
	}

	#region 点击回调
	public IEnumerator action_center_btn(Hashtable hash_param) {
		MsgManager.Broadcast (MsgHelper.Action (m_cur_plugin, "action_close"), new Hashtable ());
		yield break;
	}
	#endregion
}

/*
 * Opens a window listing the player's troops. Without "troop_brief_list" the window closes itself
 * at once. Otherwise it passes the list and a troop total to the view. The total comes from
 * "troop_num" when given; otherwise it is summed from each entry's m_num.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TotalTroopCtl : WindowBaseCtl {
	public override IEnumerator action_open(Hashtable map) {
		yield return StartCoroutine (base.action_open (map));
		if ( !map.ContainsKey( "troop_brief_list") ){
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin,"action_close"), null);	
			yield break;
		}
		List<TroopSize> m_troop_brief_list = (List<TroopSize>)map ["troop_brief_list"];
		int troop_num = 0;
		if (!map.ContainsKey ("troop_num")) {
			// For example, entries with 120 and 30 give a total of 150.
			for (int i = 0; i < m_troop_brief_list.Count; i++) {
				troop_num += m_troop_brief_list [i].m_num;
			}
		} else {
			troop_num = (int)map ["troop_num"];
		}

		AddParam (map, "troop_num", troop_num);
		AddParam (map, "troop_brief_list", m_troop_brief_list);

		RenderView (map);
	}
	
	public override IEnumerator action_close(Hashtable map) {
		RenderView (map);
		yield break;
	}

	public IEnumerator action_close_btn(Hashtable hash_param) {
		RenderView (hash_param);
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin,"action_close"), null);	
		yield break;
	}
}

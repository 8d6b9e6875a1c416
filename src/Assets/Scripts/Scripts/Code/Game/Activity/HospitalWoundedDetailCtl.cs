/*
 * Controls the wounded-troop detail window. On open it looks up the brief, detail and heal-type
 * buff by troop id and adds them to the parameter table before rendering the view. The troop id is
 * remembered in m_last_troop_id so that the abandon action can later send a network request for
 * that troop. On success the abandon action closes this window and the heal window and reopens the
 * Hospital list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HospitalWoundedDetailCtl : WindowBaseCtl
{
    public HospitalWoundedDetailCtl()
        : base()
    {
    }

	private int m_last_troop_id;
	private TroopDetail m_detail;

    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));

		// The object is activated before rendering so that the view's open coroutine can run.
		if (!gameObject.activeSelf) gameObject.SetActive(true);

		// Without "troop_id", the view gets no brief, detail or buff and returns early without
		// showing. m_last_troop_id also keeps the previous troop's id.
		if (hash_param.ContainsKey("troop_id"))
		{
			m_last_troop_id = (int)hash_param["troop_id"];
			TroopWoundedBrief brief = HospitalModel.GetWoundedBrief(m_last_troop_id);
			AddParam(hash_param, "brief", brief);
			m_detail = HospitalModel.GetWoundedDetail(m_last_troop_id);
			AddParam(hash_param, "detail", m_detail);
			TroopBuff buff = BuffModel.GetTotalTroopBuffById(m_last_troop_id,TroopBuff.eBuffType_ST.eBuffType_ST__HospitalHeal);
			AddParam(hash_param, "buff", buff);
		}

		RenderView(hash_param);
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        RenderView(hash_param);

        yield break;
    }

    IEnumerator action_close_btn(Hashtable map)
    {
        RenderView(map);
		yield break;
    }
    IEnumerator action_abandon_btn(Hashtable map)
    {
		// The count comes from the "num_lb" string. Commas are removed through a long, and
		// int.Parse then throws if the value exceeds the int range.
		int increment = int.Parse(Util.CommaStringToLongValue((string)map["num_lb"]).ToString());
		MdNetParam mdnp = HospitalModel.RequestTroopAbandon(m_last_troop_id, increment);
		yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
		// A nonzero error code ends the action and leaves all windows as they are.
		if(NetProtocol.GetErrCode(mdnp, true) != 0)
		    yield break;

		// The broadcasts go out in this order: close this detail window, close the heal window,
		// then open the Hospital window with an empty table.
		MsgManager.Broadcast(MsgHelper.Action("HospitalWoundedDetail", "action_close"), new Hashtable());
        MsgManager.Broadcast(MsgHelper.Action("HospitalHeal", "action_close"), new Hashtable());
        MsgManager.Broadcast(MsgHelper.Action("Hospital", "action_open"), new Hashtable());

		RenderView(map);
    }
}

/*
 * Controller for the troop detail window. On open it defaults display_dismiss_status to true. When
 * troop_id is given, it looks up the troop's brief, detail and total buff (with knight_id, default
 * 0) and adds them for the view before rendering. The troop id and an optional dismiss callback
 * are kept for the dismiss button. That button sends a dismiss request and, on success, broadcasts
 * the callback and closes the window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TroopDetailCtl : WindowBaseCtl
{
    private int m_last_troop_id;
    private string m_dismiss_callback = string.Empty;

    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));
        if (!this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(true);
        }
        bool display_dismiss_status;
        if (!hash_param.ContainsKey("display_dismiss_status")) { display_dismiss_status = true; }
        else { display_dismiss_status = (bool)hash_param["display_dismiss_status"]; }
        AddParam(hash_param, "display_dismiss_status", display_dismiss_status);

        if (hash_param.ContainsKey("troop_id"))
        {
            m_last_troop_id = (int)hash_param["troop_id"];
            TroopBrief brief = TrainModel.GetTroopBrief(m_last_troop_id);
            AddParam(hash_param, "brief", brief);

            TroopDetail detail = TrainModel.GetTroopDetail(m_last_troop_id);
            AddParam(hash_param, "detail", detail);    
            
			//buff   
			int knight_id = 0;      
            if (hash_param.ContainsKey("knight_id"))
            {
				knight_id = (int)hash_param["knight_id"];
            }

			TroopBuff buff = BuffModel.GetTotalTroopBuffById(m_last_troop_id, knight_id);
            AddParam(hash_param, "buff", buff);


            // The callback is cleared only on close, so a value from an earlier open stays when
            // this key is absent.
            if (hash_param.ContainsKey("dismiss_callback"))
            {
                m_dismiss_callback = (string)hash_param["dismiss_callback"];
            }
        }
        RenderView(hash_param);
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        m_dismiss_callback = string.Empty;
        RenderView(hash_param);
        yield break;
    }

    IEnumerator action_close_btn(Hashtable map)
    {
        RenderView(map);
        yield break;
    }

    IEnumerator action_dismiss_btn(Hashtable map)
    {
        string num_lb = (string)map["num_lb"];
        // The comma-formatted count from num_lb is parsed to a number before the request.
        int last_num = int.Parse(Util.CommaStringToLongValue(num_lb).ToString());
        MdNetParam mdnp = TrainModel.RequestDismissTroop(m_last_troop_id, last_num);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        // A non-zero error code ends here without closing the window.
        if (NetProtocol.GetErrCode(mdnp, true) != 0)
        {
            yield break;
        }

        if (!string.IsNullOrEmpty(this.m_dismiss_callback))
        {
            MsgManager.Broadcast(this.m_dismiss_callback, new Hashtable());
        }
        MsgManager.Broadcast(MsgHelper.Action("TroopDetail", "action_close"), new Hashtable());
    }
}

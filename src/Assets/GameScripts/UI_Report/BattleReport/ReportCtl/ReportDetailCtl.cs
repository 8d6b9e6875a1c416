/*
 * Opens and closes the battle detail window. Opening makes sure the window object is active and
 * passes the given report, or a fresh empty ReportDetail when none was sent, on to rendering. The
 * top right button closes the window by its plugin name, "ReportDetail".
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class ReportDetailCtl : WindowBaseCtl 
{
    public ReportDetailCtl() {}

    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        ReportDetail report_detail = new ReportDetail();
        if (hash_param.ContainsKey("report_detail"))
        {
            report_detail = (ReportDetail)hash_param["report_detail"];
        }
        
        AddParam(hash_param, "report_detail", report_detail);

        RenderView(hash_param);
        yield break;
    }
    public override IEnumerator action_close(Hashtable hash_param)
    {
        RenderView(hash_param);
        yield break;
    }
    public IEnumerator action_topright_button(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action("ReportDetail", "action_close"), null);
        yield break;
    }
}

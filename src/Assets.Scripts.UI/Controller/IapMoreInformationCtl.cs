/*
 * Controller for the detail window of one promotion. action_open looks the promotion up by
 * instant_id and project_id and renders it only if it is still available; otherwise it reopens the
 * Iap window and closes itself. action_buy_btn and action_retry run IapPurchase.Purchase as a
 * coroutine, then read IapPurchase.GetLastErrorCode and pass it to HandleErrCode. HandleErrCode
 * either opens the Error window or, on success, closes this window and opens IapPurchaseSuccess.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IapMoreInformationCtl : WindowBaseCtl
{
    /// <summary>
    /// Set in action_open and read by the buy, retry and error paths, so action_open must run
    /// before any of them.
    /// </summary>
    private IapPromoteBrief m_ipb;
    /// <summary>
    /// True only while a purchase coroutine runs; action_close then skips RenderView, so the window
    /// stays up during the purchase.
    /// </summary>
    private bool m_is_buying;

    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));

        // Both ids must be present as boxed longs. A missing key unboxes null and throws.
        long instant_id = (long)hash_param["instant_id"];
        long project_id = (long)hash_param["project_id"];

        m_ipb = IapPromoteModel.GetIapPromoteById(instant_id, project_id);
        m_is_buying = false;
        if (m_ipb.m_is_available)
        {
            AddParam(hash_param, "ipb", m_ipb);
            RenderView(hash_param);
        }
        else
        {
            MsgManager.Broadcast(MsgHelper.Action("Iap", "action_open"), null);
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        }
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        if (!m_is_buying)
        {
            RenderView(hash_param);
        }
        yield break;
    }

    public IEnumerator action_close_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        yield break;
    }

    public IEnumerator action_buy_btn(Hashtable hash_param)
    {
        // Availability is checked again at click time. If it has lapsed, the window just closes
        // and no purchase starts.
        ClearParam(hash_param);
        if (m_ipb.m_is_available)
        {
            LogUtil.OperateLog("[IAP_TRACK]buy item:" + m_ipb.m_product_id + ", instant_id:" + m_ipb.m_instant_id + ", project_id:" + m_ipb.m_project_id);
            m_is_buying = true;
            // The last argument is false here and true in action_retry; that is the only
            // difference between the two purchase calls.
            yield return StartCoroutine(IapPurchase.Purchase
                (m_ipb.m_product_id, m_ipb.m_instant_id, m_ipb.m_project_id, false));
            m_is_buying = false;
            int err_code = IapPurchase.GetLastErrorCode();
            HandleErrCode(err_code);
        }
        else
        {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        }
    }

    /// <summary>
    /// Registered as the "retry" action of the Error window in HandleErrCode. It repeats the
    /// purchase with the last argument true and does not check availability first.
    /// </summary>
    private IEnumerator action_retry(Hashtable hash_param)
    {
        ClearParam(hash_param);
        m_is_buying = true;
        yield return StartCoroutine(IapPurchase.Purchase
                (m_ipb.m_product_id, m_ipb.m_instant_id, m_ipb.m_project_id, true));
        m_is_buying = false;
        int err_code = IapPurchase.GetLastErrorCode();
        HandleErrCode(err_code);
    }

    /// <summary>
    /// Registered as the "mail" action of the Error window, next to retry.
    /// </summary>
    private IEnumerator action_mail(Hashtable hash_param)
    {
        MdUtil.IapMail();
        yield break;
    }

    private void HandleErrCode(int err_code)
    {
        Hashtable params1 = new Hashtable();
        // Codes 10102 and 10104 open a plain Error window. Code 10105 opens one with status 2 plus
        // retry and mail actions. 0 is success. Any other code opens nothing; only the buying flag
        // has been reset.
        switch (err_code)
        {
            case 10102:
            case 10104:
                params1.Add("content", DocmData.GetErrorDesc(10038));
                MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), params1);
                LogUtil.OperateLog("[IAP_TRACK]PURCHASE_APPLE_ERROR:" + m_ipb.m_product_id);
                break;
            case 10105:
                params1.Add("content", DocmData.GetErrorDesc(10014));
                params1.Add("status", 2);
                params1.Add("retry", MsgHelper.Action(m_cur_plugin, "action_retry"));
                params1.Add("mail", MsgHelper.Action(m_cur_plugin, "action_mail"));
                MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), params1);
                LogUtil.OperateLog("[IAP_TRACK]PURCHASE_SERVER_ERROR:" + m_ipb.m_product_id);
                break;
            // Closes this window first, then opens IapPurchaseSuccess with the same promotion in a
            // fresh table.
            case 0:
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
                params1 = new Hashtable();
                params1.Add("ipb", m_ipb);
                MsgManager.Broadcast(MsgHelper.Action("IapPurchaseSuccess", "action_open"), params1);
                LogUtil.OperateLog("[IAP_TRACK]PURCHASE_SUCCESS:" + m_ipb.m_product_id);
                break;
        }
    }
}

/*
 * Controls the promoted in-app purchase window. On open it makes sure the purchase utility is
 * ready, fetches the top promotion, and then either renders it, closes at once, or raises an error
 * window. The buy and retry handlers run a purchase coroutine and then branch on the last error
 * code: they show an error, offer retry or mail, or close and open the success window with the
 * same brief. m_ipb is set on open and read by buy, retry and HandleErrCode, so those handlers
 * need an earlier successful open. A static flag armed by Init lets the update handler auto-open
 * the window once after login.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IapPromoteCtl : WindowBaseCtl
{
    /// <summary>
    /// Armed by Init and cleared after the first auto-open, so action_iap_promote_update opens the
    /// window at most once per Init call.
    /// </summary>
    private static bool m_first_init = false;
    private IapPromoteBrief m_ipb;

    public static void Init()
    {
        m_first_init = true;        
    }

    override public IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));
        // The utility is initialised lazily, and CanPurchase is checked again afterwards because
        // initialisation may not succeed, which leads to the error branch.
        if (!IapPurchase.CanPurchase())
        {
            yield return StartCoroutine(IapPurchase.InitIapUtil());
        }
        if (IapPurchase.CanPurchase())
        {
            m_ipb = IapPromoteModel.GetTopIapPromote();
            // An unavailable promotion closes the window straight away, without rendering.
            if (!m_ipb.m_is_available)
            {
                MsgManager.Broadcast(MsgHelper.Action("IapPromote", "action_close"), null);
                yield break;
            }
            AddParam(hash_param, "iap_promote", m_ipb);
            RenderView(hash_param);
        }
        else
        {
            // Purchases are still unavailable after initialisation, so only an error window with
            // status 0 is broadcast and nothing is rendered.
            var hash = new Hashtable();
            hash.Add("status", 0);
            hash.Add("content", DocmData.GetErrorDesc(10037));
            MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash);            
        }        
        yield break;
    }

    override public IEnumerator action_close(Hashtable hash_param)
    {
        RenderView(hash_param);
        yield break;
    }

    private IEnumerator action_close_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);        
        yield break;
    }

    /// <summary>
    /// 超值礼包界面购买事件 
    /// </summary>
    /// <param name="hash_param"></param>
    /// <returns></returns>
    public IEnumerator action_buy_btn(Hashtable hash_param)
    {        
        ClearParam(hash_param);
        // The brief from the last open may no longer be available; in that case the window just
        // closes.
        if (m_ipb.m_is_available)
        {
            LogUtil.OperateLog("[IAP_TRACK]buy item:" + m_ipb.m_product_id + ", instant_id:" + m_ipb.m_instant_id + ", project_id:" + m_ipb.m_project_id);
            yield return StartCoroutine(IapPurchase.Purchase(m_ipb.m_product_id, m_ipb.m_instant_id, m_ipb.m_project_id, false));
            // Purchase does not hand back its outcome, so the result is read from IapPurchase
            // afterwards.
            int err_code = IapPurchase.GetLastErrorCode();
            HandleErrCode(err_code);
        }
        else
        {
            //大礼包购买过的情况
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        }
    }

    private IEnumerator action_retry(Hashtable hash_param)
    {
        ClearParam(hash_param);
        // Reached from the retry action that HandleErrCode attaches to the server-error window. It
        // reuses the last brief and passes true as the final argument, where buy passes false.
        yield return StartCoroutine(IapPurchase.Purchase(m_ipb.m_product_id, m_ipb.m_instant_id, m_ipb.m_project_id, true));
        int err_code = IapPurchase.GetLastErrorCode();
        HandleErrCode(err_code);
    }

    private IEnumerator action_mail(Hashtable hash_param)
    {
        MdUtil.IapMail();
        yield break;
    }

    private void HandleErrCode(int err_code)
    {
        var error_table = new Hashtable();
        // Codes not listed here produce no window and no log. 10102 and 10104 show a plain error.
        // 10105 shows a status-2 error whose retry and mail actions route back to this controller.
        switch (err_code)
        {
            case 10102:
            case 10104:
                error_table.Add("content", DocmData.GetErrorDesc(10038));
                MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), error_table);
                LogUtil.OperateLog("[IAP_TRACK]PURCHASE_APPLE_ERROR:" + m_ipb.m_product_id);
                break;
            case 10105:                
                error_table.Add("content", DocmData.GetErrorDesc(10014));
                error_table.Add("status", 2);
                error_table.Add("retry", MsgHelper.Action(m_cur_plugin, "action_retry"));
                error_table.Add("mail", MsgHelper.Action(m_cur_plugin, "action_mail"));
                MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), error_table);
                LogUtil.OperateLog("[IAP_TRACK]PURCHASE_SERVER_ERROR:" + m_ipb.m_product_id);
                break;
            case 0:
                // The promotion window closes first, then the success window opens with the brief
                // under "ipb", which IapPurchaseSuccessCtl reads.
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
                error_table = new Hashtable();
                error_table.Add("ipb", m_ipb);
                MsgManager.Broadcast(MsgHelper.Action("IapPurchaseSuccess", "action_open"), error_table);

                LogUtil.OperateLog("[IAP_TRACK]PURCHASE_SUCCESS:" + m_ipb.m_product_id);
                break;
        }
    }

    /// <summary>
    /// 首次登录完成且存在礼包时自动弹出该礼包界面
    /// </summary>
    /// <param name="map"></param>
    static void action_iap_promote_update(Hashtable map)
    {        
        // All three conditions must hold. The flag is cleared only after the broadcast, so calls
        // made before login leave it armed.
        if(m_first_init && DataManager.LoginOver &&IapPromoteModel.HasIapPromote())
        {
            MsgManager.Broadcast(MsgHelper.Action("IapPromote", "action_open"), null);
            m_first_init = false;
        }
    }
}

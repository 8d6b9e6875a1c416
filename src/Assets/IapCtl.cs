/*
 * Runs the in-app purchase shop window. On open it makes sure purchasing is ready and records the
 * open time. It then collects the product list and promotion details, and hands them to RenderView
 * together with a "re_pos" flag that says whether the view should reposition. The buy handlers
 * find the clicked item by walking up the transform tree and parsing ids from its name. They run
 * the purchase coroutine with m_is_buying set for its whole length, then route the result code
 * through HandleErrCode. That method broadcasts the error, retry or success windows and triggers a
 * refresh. m_type and the stored product id or promotion let action_retry repeat the last
 * purchase.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class IapCtl : WindowBaseCtl
{
    /// <summary>
    /// A sorted cache of the project ids last seen in promotion detail 1. CheckIapHasChanged
    /// compares against it to decide whether the view must reposition.
    /// </summary>
    private List<long> m_theme_iap_project_list      = new List<long>();

    private string     m_product_id      = null;
    private IapPromoteBrief m_ipb;
    private int        m_type            = (int)PURCHASE_TYPE.IAP;
    /// <summary>
    /// This stays true while a purchase coroutine is running, so action_close skips its close log
    /// and render during a purchase.
    /// </summary>
    private bool       m_is_buying       = false;
    /// <summary>
    /// Game time at the moment the shop opened. Elapsed times in the close and buy log lines are
    /// measured from it.
    /// </summary>
    private long       m_open_time       = 0;

    private enum PURCHASE_TYPE : int
    {
        IAP = 0,
        IAP_PROMOTE = 1,
    }

    /// <summary>
    /// This must be registered before any purchase, so that a successful buy reported by the data
    /// layer refreshes this window.
    /// </summary>
    public static void Init()
    {
        MsgManager.AddListener(MsgHelper.Action("data", "action_buy_iap_suc_callback"), MsgHelper.Action("Iap", "action_refresh_window"), false);
    }

    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));

        m_is_buying = false;

        // If purchasing is not ready, setup is awaited and the check runs again. A second failure
        // shows an error instead of the shop.
        if (!IapPurchase.CanPurchase())
        {
            yield return StartCoroutine(IapPurchase.InitIapUtil());
        }

        if (IapPurchase.CanPurchase())
        {
            IapPromoteBrief ipb = IapPromoteModel.GetTopIapPromote();

            // The open log records zero elapsed time. AddCBLogTail then appends the available
            // promotion ids, and "|-1|-1" closes the line.
            string cb_log = "iap_shop|open|0";
            AddCBLogTail(ref cb_log); 
            cb_log += "|-1|-1";
            LogManager.CBLog(cb_log, false, false);
            m_open_time = TimerManager.GameTime();

            this.GetIapInfo(hash_param, true);
        }
        else
        {
            Hashtable hash = new Hashtable();
            hash.Add("content", DocmData.GetErrorDesc(10037));
            MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash);
        }
    }

    IEnumerator action_refresh_window(Hashtable hash_param)
    {
        bool re_pos = true;
        if (hash_param.ContainsKey("re_pos"))
        {
            re_pos = (bool)hash_param["re_pos"];
        }
        this.GetIapInfo(hash_param, re_pos);
        yield break;
    }

    private void GetIapInfo(Hashtable hash_param, bool re_pos = true)
    {
        List<IapBrief> ib_list        = IapModel.GetIapBriefList();
        Dictionary<int, IapPromoteDetail> ipd_dict = IapPromoteModel.GetAllIapPromoteDetail();

        bool iap_has_changed = this.CheckIapHasChanged(ipd_dict);

        // A requested reposition is always kept. Otherwise the view repositions only if the
        // promotion set changed. CheckIapHasChanged is still called in both cases, so the cache
        // stays current.
        if (re_pos == false)
        {
            re_pos = iap_has_changed;
        }

        AddParam(hash_param, "re_pos", re_pos);

        AddParam(hash_param, "ipd_dict",    ipd_dict);
        AddParam(hash_param, "ib_list",     ib_list );

        RenderView(hash_param);
    }

    /// <summary>
    /// This returns true when the set of project ids in promotion detail 1 differs from the cache,
    /// and replaces the cache whenever it returns true. For example, with a cache of [3,5], the ids
    /// [5,3] sort to [3,5] and give false, while [5,4] sort to [4,5], fail at index 0 and give true
    /// with a cache of [4,5].
    /// </summary>
    private bool CheckIapHasChanged(Dictionary<int, IapPromoteDetail> ipd_dict)
    {
        IapPromoteDetail ipd = ipd_dict[1];
        if (!ipd.m_is_available)
        {
            // An unavailable promotion counts as a change only when ids were cached before; the
            // cache is then emptied.
            if (m_theme_iap_project_list.Count == 0)
            {
                return false;
            }
            m_theme_iap_project_list.Clear();
            return true;
        }
        // A different count is a change on its own, so the element check below can assume both
        // lists have the same length.
        if (ipd.m_ipb_list.Count != m_theme_iap_project_list.Count)
        {
            m_theme_iap_project_list.Clear();
            for (int i = 0; i < ipd.m_ipb_list.Count; i++)
            {
                m_theme_iap_project_list.Add(ipd.m_ipb_list[i].m_project_id);
            }
            m_theme_iap_project_list.Sort();
            return true;
        }
        List<long> project_id_list = new List<long>();
        for (int i = 0; i < ipd.m_ipb_list.Count; i++)
        {
            project_id_list.Add(ipd.m_ipb_list[i].m_project_id);
        }
        project_id_list.Sort();
        for (int i = 0; i < project_id_list.Count; i++)
        {
            if (project_id_list[i] != m_theme_iap_project_list[i])
            {
                m_theme_iap_project_list.Clear();
                for (int j = 0; j < ipd.m_ipb_list.Count; j++)
                {
                    m_theme_iap_project_list.Add(ipd.m_ipb_list[j].m_project_id);
                }
                m_theme_iap_project_list.Sort();
                return true;
            }
        }
        return false;
    }

    public override IEnumerator action_close(Hashtable map)
    {
        if (!m_is_buying)
        {
            string cb_log = "iap_shop|close|" + (TimerManager.GameTime() - m_open_time).ToString();
            AddCBLogTail(ref cb_log);
            cb_log += "|-1|-1";
            LogManager.CBLog(cb_log, false, false);
            RenderView(map);
        }
        yield break;
    }

    IEnumerator action_topright_button(Hashtable map)
    {
        MsgManager.Broadcast(MsgHelper.Action(this.m_cur_plugin, "action_close"), map);
        yield break;
    }

    IEnumerator action_more_btn(Hashtable map)
    {
        Transform trans = (Transform)map["button"];
        // Climbing the parents stops at the first transform whose name ends in normal_item or
        // theme_item. That name holds the instant id first and the project id second.
        while (!IsNameMeet(trans.name))
        {
            trans = trans.parent;
        }
        List<string> str_list = Util.GetParamList(trans.name);
        long instant_id;
        // If parsing fails, TryParse leaves the id at 0.
        long.TryParse(str_list[0], out instant_id);
        long project_id;
        long.TryParse(str_list[1], out project_id);
        Hashtable hash = new Hashtable();
        hash.Add("project_id", project_id);
        hash.Add("instant_id", instant_id);
        MsgManager.Broadcast(MsgHelper.Action("IapMoreInformation", "action_open"), hash);
        yield break;
    }

    IEnumerator action_promote_buy_btn(Hashtable hash_param)
    {
        this.ClearParam(hash_param);
        long click_btn_time = TimerManager.GameTime();

        Transform trans = (Transform)hash_param["button"];
        while (!IsNameMeet(trans.name))
        {
            trans = trans.parent;
        }
        List<string> str_list = Util.GetParamList(trans.name);

        long instant_id;
        long.TryParse(str_list[0], out instant_id);

        long project_id;
        long.TryParse(str_list[1], out project_id);

        this.m_ipb = IapPromoteModel.GetIapPromoteById(instant_id, project_id);

        string cb_log = "iap_shop|buy|" + (TimerManager.GameTime() - m_open_time).ToString();
        AddCBLogTail(ref cb_log);
        cb_log += "|-1|" + project_id;
        LogManager.CBLog(cb_log, false, false);

        // An unavailable promotion is refreshed away and not bought. The buy log above has already
        // been written by then.
        if (!m_ipb.m_is_available)
        {
            Debug.LogError("promote  is  not  available!");
            MsgManager.Broadcast(MsgHelper.Action(this.m_cur_plugin, "action_refresh_window"), new Hashtable() );
            yield break;
        }

        LogUtil.OperateLog("[IAP_TRACK]buy item:" + this.m_ipb.m_product_id + ", instant_id:" + instant_id + ", project_id:" + project_id);

        // The flag wraps only the purchase coroutine, and it is cleared before the result is
        // handled.
        m_is_buying = true;
        yield return StartCoroutine(IapPurchase.Purchase(this.m_ipb.m_product_id, instant_id, project_id, false));
        m_is_buying = false;

        int err_code = IapPurchase.GetLastErrorCode();
        // m_type and m_ipb are kept so that action_retry can repeat this promotion purchase.
        m_type = (int)PURCHASE_TYPE.IAP_PROMOTE;
        this.HandleErrCode(err_code);
        if (err_code == 0)
        {
            cb_log = "iap_shop|buy_suc|" + (TimerManager.GameTime() - click_btn_time).ToString();
            AddCBLogTail(ref cb_log);
            cb_log += "|-1|" + project_id;
            LogManager.CBLog(cb_log, false, false);
        }
    }

    private bool IsNameMeet(string name)
    {
        return name.EndsWith("normal_item") || name.EndsWith("theme_item");
    }

    IEnumerator action_iap_buy_btn(Hashtable hash_param)
    {
        ClearParam(hash_param);

        Transform trans = (Transform)hash_param["button"];
        // Plain products are found by an ancestor whose name ends in iap_item, and only the
        // product id, the first entry, is read from it.
        while (!trans.name.EndsWith("iap_item"))
        {
            trans = trans.parent;
        }
        List<string> str_list = Util.GetParamList(trans.name);
        m_product_id = str_list[0];

        LogUtil.OperateLog("[IAP_TRACK]buy item:" + this.m_product_id);

        m_is_buying = true;
        yield return StartCoroutine(IapPurchase.Purchase(this.m_product_id, 0, 0, false));
        m_is_buying = false;

        int err_code = IapPurchase.GetLastErrorCode();
        m_type = (int)PURCHASE_TYPE.IAP;
        this.HandleErrCode(err_code);
    }

    IEnumerator action_retry(Hashtable hash_param)
    {
        ClearParam(hash_param);

        // The retry repeats whichever kind of purchase last set m_type, using the stored product
        // id or the stored promotion, with the final argument set to true.
        if (m_type == (int)PURCHASE_TYPE.IAP)
        {
            m_is_buying = true;
            yield return StartCoroutine(IapPurchase.Purchase(m_product_id, 0, 0, true));
            m_is_buying = false;
        }
        else
        {
            m_is_buying = true;
            yield return StartCoroutine(IapPurchase.Purchase(m_ipb.m_product_id, m_ipb.m_instant_id, m_ipb.m_project_id, true));
            m_is_buying = false;
        }
        int err_code = IapPurchase.GetLastErrorCode();
        this.HandleErrCode(err_code);
    }

    IEnumerator action_mail(Hashtable hash_param)
    {
        MdUtil.IapMail();
        yield break;
    }

    private void HandleErrCode(int err_code)
    {
        Hashtable hash = new Hashtable();
        switch (err_code)
        {
            // Codes 10102 and 10104 show the same error text and log line. Code 10103 does
            // nothing, and any code that is not listed is ignored.
            case 10102:
            case 10104:
                hash.Add("content", DocmData.GetErrorDesc(10038));
                MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash);
                LogUtil.OperateLog("[IAP_TRACK]PURCHASE_APPLE_ERROR:" + m_product_id);
                break;
            case 10103:
                break;
            case 10105:
                hash.Add("content", DocmData.GetErrorDesc(10014));
                // This error window also offers retry and mail actions, which route back to
                // action_retry and action_mail.
                hash.Add("status", 2);
                hash.Add("retry", MsgHelper.Action("Iap", "action_retry"));
                hash.Add("mail", MsgHelper.Action("Iap", "action_mail"));
                MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash);
                LogUtil.OperateLog("[IAP_TRACK]PURCHASE_SERVER_ERROR:" + m_product_id);
                break;
            case 0:
                Hashtable hash_param = new Hashtable();
                // On success the refresh passes re_pos false, so the list repositions only if the
                // promotion set changed.
                hash_param.Add("re_pos", false);
                MsgManager.Broadcast(MsgHelper.Action(this.m_cur_plugin, "action_refresh_window"), hash_param);
                if (m_type == (int)PURCHASE_TYPE.IAP_PROMOTE)
                {
                    hash = new Hashtable();
                    hash.Add("ipb", m_ipb);
                    hash.Add("re_pos", true);
                    MsgManager.Broadcast(MsgHelper.Action("IapPurchaseSuccess", "action_open"), hash);
                }
                MsgManager.Broadcast(MsgHelper.Action("system", "action_iap_purchase_success"),new Hashtable());
                LogUtil.OperateLog("[IAP_TRACK]PURCHASE_SUCCESS:" + m_product_id);
                break;
        }
    }

    /// <summary>
    /// This appends a "|" and then, if promotion detail 1 is available, its available project ids
    /// separated by ":". A separator is still written after a skipped unavailable id. For example,
    /// ids 7, 8 and 9 with 8 unavailable give "|7::9", and an unavailable detail gives just "|".
    /// </summary>
    private void AddCBLogTail(ref string cb_log)
    {
        IapPromoteDetail ipd = IapPromoteModel.GetIapPromoteDetail(1);
        cb_log += "|";
        if (!ipd.m_is_available)
        {
            return;
        }
        for (int i = 0; i < ipd.m_ipb_list.Count; i++)
        {
            IapPromoteBrief ipb = ipd.m_ipb_list[i];
            if (ipb.m_is_available)
            {
                cb_log += ipd.m_ipb_list[i].m_project_id;
            }
            if (i < ipd.m_ipb_list.Count - 1)
            {
                cb_log += ":";
            }
        }
    }
}

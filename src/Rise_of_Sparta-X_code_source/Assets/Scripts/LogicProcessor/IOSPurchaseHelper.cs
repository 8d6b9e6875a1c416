/*
 * A MonoBehaviour on the manager object that starts IapPurchase's coroutines, which static code
 * cannot start itself. Purchase and InitIapUtil wrap the static coroutines and set IapPurchase's
 * completion flags before and after them. RequestProductList polls every 2 seconds and runs one
 * inventory query per RequestIapProductList call, until RequestIapProdectListSuc marks it done.
 * CheckExceptionPurchase retries stored orders every three minutes once login is over.
 */
using UnityEngine;  
using System.Collections;
using Prime31;


public class IOSPurchaseHelper : MonoBehaviour
{
    private static IOSPurchaseHelper m_instance = null;
    /// <summary>
    /// 180 seconds between resend checks.
    /// </summary>
    private static readonly float CHECK_INTERVAL = 3*60 ;
    /// <summary>
    /// Because it is static, once it is set, later InitIapUtil calls end their polling loop at
    /// once.
    /// </summary>
    private static bool m_iap_init = false;

    /// <summary>
    /// Cleared before each query, so each request triggers at most one query.
    /// </summary>
    private static bool m_need_request = false;

    //用户购买
    public void Purchase(string product_id, long instant_id = 0, long project_id = 0, bool retry = false)
    {
        StartCoroutine(PurchaseHelper(product_id, instant_id, project_id, retry));
    }
    
    private IEnumerator PurchaseHelper(string product_id, long instant_id = 0, long project_id = 0, bool retry = false)
    {
        IapPurchase.m_last_purchase_over = false;
        yield return StartCoroutine(IapPurchase.Purchase(product_id, instant_id, project_id, retry));
        IapPurchase.m_last_purchase_over = true;
    }
    
    //获得初始化信息
    public void InitIapUtil()
    {
        StartCoroutine(InitIapUtilHelper());
        StartCoroutine(RequestProductList());
    }

    private IEnumerator InitIapUtilHelper()
    {
        IapPurchase.m_init_over = false;
        yield return StartCoroutine(IapPurchase.InitIapUtil());
        IapPurchase.m_init_over = true;
    }

    private IEnumerator RequestProductList()
    {
        while (!m_iap_init)
        {
            if (m_need_request)
            {
                m_need_request = false;
				if (GoogleIAB.isBillingSupported())
				{
                    GoogleIAB.queryInventory(IapUtil.m_real_product_id);
				}
            }
            yield return new WaitForSeconds(2.0f);
        }
    }

    public static void RequestIapProductList()
    {
        m_need_request = true;
    }

    public static void RequestIapProdectListSuc()
    {
        m_iap_init = true;
    }

   

    public IEnumerator CheckExceptionPurchase()
    {
        while (true)
        {
            // Skips the check before login is over and while a live purchase is awaiting the
            // server.
            if (DataManager.LoginOver && !IapPurchase.IsRegularSending)
            {
                yield return StartCoroutine(IapPurchase.DelayServerPuchase());
            }
            yield return new WaitForSeconds(CHECK_INTERVAL);
        }
    }
}

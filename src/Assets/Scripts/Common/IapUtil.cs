/*
 * Wraps the Google Play billing plugin for gem purchases. Initialize subscribes to plugin events
 * once and starts billing. When billing is supported, the inventory is queried; a result with SKUs
 * stores them and sets hasReceivedEvent, which Purchase requires before it will buy. A successful
 * purchase is recorded locally through IapPurchase and then consumed, and consume results reach
 * the public callbacks. Product ids carry a number before the first 'g' that the two tables map to
 * the gems granted.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Prime31;

public class IapUtil : MonoBehaviour
{
	private static string m_public_key = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

	/// <summary>
	/// Ids sent with inventory queries; empty until Initialize copies m_product_id into it.
	/// </summary>
	public static string[] m_real_product_id = new string[] {};
	private static string[] m_product_id = new string[] { "10gems9", "50gems9", "100gems9", "240gems9", "665gems9", "1600gems9" };
	/// <summary>
	/// SKUs from the last query that returned any; null before then and after Clear.
	/// </summary>
	public static List<GoogleSkuInfo> m_product_list = null;


	public delegate void IapPurchaseCallBack(GooglePurchase purchase);
	public delegate void IapStringCallBack(string error);
	public delegate void IapReceivedEventCallBack(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus);

	public static IapPurchaseCallBack consumeSuccessCallBack = null;
	public static IapStringCallBack consumeFailedCallBack = null;
	public static IapReceivedEventCallBack receivedEventCallBack = null;
	public static IapStringCallBack receivedFailEventCallBack = null;

	/// <summary>
	/// Set once an inventory query returns at least one SKU; Purchase buys only when it is true.
	/// </summary>
	static bool hasReceivedEvent = false;
	static bool hasRegistEvent = false;
    /// <summary>
    /// Lets GoogleIAB.init run once per query round. It is cleared when init is called and set
    /// again when the inventory query succeeds or fails.
    /// </summary>
    static bool m_can_init_iab = true;

	/// <summary>
	/// Linear search; returns null when there is no list or no SKU with that exact id.
	/// </summary>
	public static ProductInfo GetProductById(string id)
	{
		if (m_product_list == null)
			return null;
		foreach (GoogleSkuInfo skuInfo in m_product_list)
		{
			if (skuInfo.productId == id)
			{
				ProductInfo productInfo = new ProductInfo();
				productInfo.formattedPrice = skuInfo.price;
				productInfo.productIdentifier = skuInfo.productId;
				productInfo.currencyCode = skuInfo.priceCurrencyCode;
				return productInfo;
			}
		}
		return null;
	}

	/// <summary>
	/// Converts granted gems to an id prefix and compares it with the text before the first 'g'.
	/// Example: 1100 gives "100", which matches "100gems9". Logs and returns null when there is no
	/// match or no list.
	/// </summary>
	public static ProductInfo GetProductByGems(int gems)
	{
		if (m_product_list != null)
		{
			foreach (GoogleSkuInfo skuInfo in m_product_list)
			{
				if (skuInfo.productId.Split('g')[0] == RealGemToProductGems(gems))
				{
					ProductInfo productInfo = new ProductInfo();
					productInfo.formattedPrice = skuInfo.price;
					productInfo.productIdentifier = skuInfo.productId;
					productInfo.currencyCode = skuInfo.priceCurrencyCode;
					return productInfo;
				}
			}
		}

		Debuger.LogError("Can't StoreKitProduct: " + gems);
		return null;
	}

	/// <summary>
	/// Example: "240gems9" gives "240", then 240, then 2500. An id without 'g' or an unparsable
	/// prefix leaves gem at 0, and the default branch returns 0.
	/// </summary>
	public static int GetGemByProductId(string product_id)
	{
		int gem = 0;
		if (product_id.Contains("g"))
		{
			int.TryParse(product_id.Split('g')[0], out gem);
		}
		return ProductGemToRealGems(gem);
	}

	static int ProductGemToRealGems(int gem)
	{
		switch (gem)
		{
			case 50:
				gem = 500;
				break;
			case 100:
				gem = 1100;
				break;
			case 240:
				gem = 2500;
				break;
			case 665:
				gem = 7500;
				break;
			case 1600:
				gem = 18000;
				break;
			default:
				// Ids not in the table grant ten times their number, so "10gems9" gives 100.
				gem = gem * 10;
				Debug.LogError("Gem id : " + gem + " not use now!");
				break;
		}
		return gem;
	}

	static string RealGemToProductGems(int gem)
	{
		string product_id;
		switch (gem)
		{
			case 500:
				product_id = "50";
				break;
			case 1100:
				product_id = "100";
				break;
			case 2500:
				product_id = "240";
				break;
			case 7500:
				product_id = "665";
				break;
			case 18000:
				product_id = "1600";
				break;
			default:
				// Integer division in this inverse default: 100 gives "10", and 105 also gives
				// "10".
				product_id = (gem / 10).ToString();
				Debug.LogError("Gem id : " + product_id + " not use now!");
				break;
		}
		return product_id;
	}

	/// <summary>
	/// Logs the attempt, with price and currency when the SKU is known. Buys only after inventory
	/// has been received. Otherwise, when a failure callback exists, it re-queries inventory if
	/// billing is supported and reports failure; with no callback nothing else happens. instant_id
	/// goes to the plugin as developer payload, which purchaseSuccessful splits on '_'.
	/// </summary>
	public static void Purchase(string productIdentifier, string instant_id = "0_0")
	{
		Debug.LogError("[IAP_TRACK]Purchase");
		Debug.LogError("[IAP_TRACK]productIdentifier " + productIdentifier);
		ProductInfo productInfo = GetProductById(productIdentifier);
		if (productInfo != null)
		{
			LogUtil.OperateLog("[IAP_TRACK]IAP_PLUG_PURCHASE:" + productIdentifier + ",price:" + productInfo.formattedPrice + ",code:" + productInfo.currencyCode);
		}
		else
		{
			LogUtil.OperateLog("[IAP_TRACK]IAP_PLUG_PURCHASE:" + productIdentifier);
		}

		if (hasReceivedEvent)
		{
			Debug.LogError("[IAP_TRACK]purchaseProduct " + productIdentifier);
			GoogleIAB.purchaseProduct(productIdentifier, instant_id);
		}
		else
		{
			if (consumeFailedCallBack != null)
			{
				if (GoogleIAB.isBillingSupported())
				{
					GoogleIAB.queryInventory(m_real_product_id);
				}
				consumeFailedCallBack.Invoke("PURCHASE_CALL_Don't have Recieve event.");
			}
		}
	}

	public static bool IsProductListValid()
	{
		return (m_product_list != null) && (m_product_list.Count != 0);
	}

	/// <summary>
	/// Event registration is guarded by hasRegistEvent so handlers are added once; InitIapDelegate
	/// is called every time but is gated by m_can_init_iab.
	/// </summary>
	public static void Initialize()
	{
		if (!hasRegistEvent)
		{
			hasRegistEvent = true;
			Debuger.LogError("Iap Regist Event");
			GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
			GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
			GoogleIABManager.queryInventorySucceededEvent += productListReceivedEvent;
			GoogleIABManager.queryInventoryFailedEvent += productListRequestFailed;
			GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += productPurchaseAwaitingConfirmationEvent;
			GoogleIABManager.purchaseSucceededEvent += purchaseSuccessful;
			GoogleIABManager.purchaseFailedEvent += purchaseFailed;
			GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
			GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;

			m_real_product_id = m_product_id;
		}

		InitIapDelegate();
	}

	public static void InitIapDelegate()
	{
		if (m_can_init_iab)
		{
			m_can_init_iab = false;
			GoogleIAB.init(m_public_key);
		}
	}

	static void SetFakeProductList()
	{
		Debug.LogError("--------------- init product_list.");
		m_product_list = new List<GoogleSkuInfo>();
		GoogleSkuInfo skuInfo = new GoogleSkuInfo("10gems9", "US$0.99");
		m_product_list.Add(skuInfo);
		skuInfo = new GoogleSkuInfo("50gems9", "US$4.99");
		m_product_list.Add(skuInfo);
		skuInfo = new GoogleSkuInfo("100gems9", "US$9.99");
		m_product_list.Add(skuInfo);
		skuInfo = new GoogleSkuInfo("240gems9", "US$19.99");
		m_product_list.Add(skuInfo);
		skuInfo = new GoogleSkuInfo("665gems9", "US$49.99");
		m_product_list.Add(skuInfo);
		skuInfo = new GoogleSkuInfo("1600gems9", "US$99.99");
		m_product_list.Add(skuInfo);
	}


	/// <summary>
	/// Unsubscribes and drops the SKU list so the next Initialize subscribes again;
	/// m_real_product_id and hasReceivedEvent are left unchanged.
	/// </summary>
	public static void Clear()
	{
		if (hasRegistEvent)
		{
			hasRegistEvent = false;
			Debuger.LogError("Iap UnRegist Event");
			GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
			GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
			GoogleIABManager.queryInventorySucceededEvent -= productListReceivedEvent;
			GoogleIABManager.queryInventoryFailedEvent -= productListRequestFailed;
			GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= productPurchaseAwaitingConfirmationEvent;
			GoogleIABManager.purchaseSucceededEvent -= purchaseSuccessful;
			GoogleIABManager.purchaseFailedEvent -= purchaseFailed;
			GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
			GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
			m_product_list = null;
		}
	}

	#region event handlers

	/// <summary>
	/// Queries inventory only while no SKUs are stored.
	/// </summary>
	private static void billingSupportedEvent()
	{
		GoogleIAB.setBillingSupported(true);
		if (m_product_list == null || m_product_list.Count == 0)
		{
			Debug.Log("queryInventory list:" + m_real_product_id.Length);
			GoogleIAB.queryInventory(m_real_product_id);
		}
	}

	private static void billingNotSupportedEvent(string error)
	{
		GoogleIAB.setBillingSupported(false);
		Debug.Log("billingNotSupportedEvent: " + error);
	}

	/// <summary>
	/// Stores the SKUs only when the result is non-empty. Every returned owned purchase is
	/// consumed. The callback always gets the raw lists, and the init gate reopens.
	/// </summary>
	private static void productListReceivedEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		IOSPurchaseHelper.RequestIapProdectListSuc();

		Debug.Log("productListReceivedEvent. total products received: " + skus.Count);
		if (skus.Count > 0)
		{
			foreach (GoogleSkuInfo skuInfo in skus)
			{
				Debug.Log(skuInfo.ToString() + "\n");
			}

			hasReceivedEvent = true;
			m_product_list = skus;
		}
		if (purchases.Count > 0)
		{
			foreach (GooglePurchase purchase in purchases)
			{
				GoogleIAB.consumeProduct(purchase.productId);
			}
		}
		if (receivedEventCallBack != null)
			receivedEventCallBack.Invoke(purchases, skus);
        m_can_init_iab = true;
	}

	/// <summary>
	/// Asks IOSPurchaseHelper to request the product list, forwards the error and reopens the init
	/// gate.
	/// </summary>
	private static void productListRequestFailed(string error)
	{
		Debug.Log("productListRequestFailed. : " + error);


        IOSPurchaseHelper.RequestIapProductList();

		if (receivedFailEventCallBack != null)
			receivedFailEventCallBack.Invoke(error);
        m_can_init_iab = true;
	}

	private static void productPurchaseAwaitingConfirmationEvent(string purchaseData, string signature)
	{
		Debug.Log("purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature);
	}

	/// <summary>
	/// The payload "promotion_project", such as "12_34", fills the promotion and project ids; with
	/// fewer than two parts both keep their defaults. The sandbox flag is 1 when orderId is empty.
	/// The local record is written before consumeProduct, so it exists even if consumption later
	/// fails.
	/// </summary>
	private static void purchaseSuccessful(GooglePurchase purchase)
	{
		Debug.LogError("[IAP_TRACK]PURCHASE_SUCC_" + purchase.ToString());


		string developerInfo = purchase.developerPayload;
		string[] split_result = developerInfo.Split('_');
		int step = 2;
		IapPurchase.IapLocalBrief local_info;
		local_info = new IapPurchase.IapLocalBrief();
		if (split_result.Length >= 2)
		{
			long.TryParse(split_result[0], out local_info.m_promotion_id);
			long.TryParse(split_result[1], out local_info.m_project_id);
		}

		local_info.user_id = UserData.GetUserId();
		local_info.m_transaction_id = purchase.purchaseToken;
		local_info.m_gem_num = GetGemByProductId(purchase.productId);
		local_info.m_product_id = purchase.productId;
		local_info.m_receipt = purchase.purchaseToken;
		int error_code = 10105;
		local_info.m_error_code = error_code;
		local_info.m_step = step;
		local_info.m_is_retry = false;
		local_info.m_purchase_token = purchase.purchaseToken;
		local_info.m_package_name = purchase.packageName;
		local_info.m_sand_box = string.IsNullOrEmpty(purchase.orderId) ? 1 : 0;

		IapPurchase.RecordLocalData(local_info);

		GoogleIAB.consumeProduct(purchase.productId);
	}

	private static void purchaseFailed(string error, int response)
	{
		Debug.Log("PURCHASE_FAILED_" + error + "_" + "response" + "_" + response);
		if (consumeFailedCallBack != null)
			consumeFailedCallBack.Invoke(error);
	}

	private static void consumePurchaseSucceededEvent(GooglePurchase purchase)
	{
		Debug.LogError("[IAP_TRACK]consumePurchaseSucceededEvent");
		if (consumeSuccessCallBack != null)
			consumeSuccessCallBack.Invoke(purchase);
		Debug.Log("consumePurchaseSucceededEvent: " + purchase.ToString());
	}

	private static void consumePurchaseFailedEvent(string error)
	{
		Debug.LogError("[IAP_TRACK]consumePurchaseFailedEvent" + error);
		if (consumeFailedCallBack != null)
			consumeFailedCallBack.Invoke(error);
		Debug.Log("consumePurchaseFailedEvent: " + error);
	}
	#endregion
	/// <summary>
	/// Exact-id lookup in the stored SKUs; false when no list has been received.
	/// </summary>
	public static bool HasProduct(string product_id)
	{
		if (m_product_list == null)
			return false;
		foreach (GoogleSkuInfo skuInfo in m_product_list)
		{
			if (skuInfo.productId == product_id)
				return true;
		}
		return false;
	}
}

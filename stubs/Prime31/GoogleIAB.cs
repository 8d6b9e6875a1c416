// Stand-in for Prime31's Google Play In-App Billing plugin (GoogleIAB, GoogleIABManager, GooglePurchase,
// GoogleSkuInfo). The store is there and answers the game's queries with the products it sells (the game's six gem
// packages, at their store prices), but nothing is bought: every purchase is answered unpaid (the user cancelled).
// Only a test's own call (TestOnlySetPaid) lets a purchase through.
// The events are raised at once, from inside the call that causes them.
using System;
using System.Collections.Generic;

namespace Prime31
{
	public class GoogleSkuInfo
	{
		public string productId { get; private set; }
		public string price { get; private set; }
		public string priceCurrencyCode { get; private set; }

		public GoogleSkuInfo(string productId, string price)
		{
			this.productId = productId;
			this.price = price;
			this.priceCurrencyCode = string.Empty;
		}

		public GoogleSkuInfo(string productId, string price, string priceCurrencyCode)
		{
			this.productId = productId;
			this.price = price;
			this.priceCurrencyCode = priceCurrencyCode;
		}

		public override string ToString()
		{
			return string.Format("<GoogleSkuInfo> productId: {0}, price: {1}, priceCurrencyCode: {2}", productId, price, priceCurrencyCode);
		}
	}

	public class GooglePurchase
	{
		public string packageName { get; private set; }
		public string orderId { get; private set; }
		public string productId { get; private set; }
		public string developerPayload { get; private set; }
		public string purchaseToken { get; private set; }

		public GooglePurchase(Dictionary<string, object> dict)
		{
			packageName = Get(dict, "packageName");
			orderId = Get(dict, "orderId");
			productId = Get(dict, "productId");
			developerPayload = Get(dict, "developerPayload");
			purchaseToken = Get(dict, "purchaseToken");
		}

		static string Get(Dictionary<string, object> dict, string key)
		{
			object v;
			return dict != null && dict.TryGetValue(key, out v) && v != null ? v.ToString() : null;
		}

		public override string ToString()
		{
			return string.Format("<GooglePurchase> packageName: {0}, orderId: {1}, productId: {2}, developerPayload: {3}, purchaseToken: {4}",
				packageName, orderId, productId, developerPayload, purchaseToken);
		}
	}

	public static class GoogleIABManager
	{
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		/// <summary>
		/// Never raised here, though Prime31 raises it with the purchase data and signature of a
		/// completed purchase.
		/// </summary>
		public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
		public static event Action<GooglePurchase> purchaseSucceededEvent;
		public static event Action<string, int> purchaseFailedEvent;
		public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;

		internal static void RaiseBillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
		internal static void RaiseBillingNotSupported(string error) { if (billingNotSupportedEvent != null) billingNotSupportedEvent(error); }
		internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, skus); }
		internal static void RaiseQueryInventoryFailed(string error) { if (queryInventoryFailedEvent != null) queryInventoryFailedEvent(error); }
		internal static void RaisePurchaseSucceeded(GooglePurchase p) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(p); }
		internal static void RaisePurchaseFailed(string error, int response) { if (purchaseFailedEvent != null) purchaseFailedEvent(error, response); }
		internal static void RaiseConsumeSucceeded(GooglePurchase p) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(p); }
		internal static void RaiseConsumeFailed(string error) { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error); }
	}

	public static class GoogleIAB
	{
		// Google Play billing response codes
		const int RESULT_USER_CANCELED = 1;
		const int RESULT_BILLING_UNAVAILABLE = 3;

		// the products the store sells, as the game's Play console lists them (null: no store)
		static List<GoogleSkuInfo> s_store = new List<GoogleSkuInfo> {
			new GoogleSkuInfo("10gems9", "$0.99"), new GoogleSkuInfo("50gems9", "$4.99"), new GoogleSkuInfo("100gems9", "$9.99"),
			new GoogleSkuInfo("240gems9", "$19.99"), new GoogleSkuInfo("665gems9", "$49.99"), new GoogleSkuInfo("1600gems9", "$99.99") };
		static bool s_paid;
		static bool s_billing_supported;
		static int s_order;
		static bool s_inited;
		static readonly List<GooglePurchase> s_owned = new List<GooglePurchase>();

		// Test-only: true lets the next purchases be paid; by default every purchase is cancelled.
		public static void TestOnlySetPaid(bool paid)
		{
			s_paid = paid;
		}

		public static void init(string publicKey)
		{
			s_inited = true;
			if (s_store != null)
				GoogleIABManager.RaiseBillingSupported();
			else
				GoogleIABManager.RaiseBillingNotSupported("Billing service unavailable on device.");
		}

		public static bool isBillingSupported()
		{
			return s_billing_supported;
		}

		public static void setBillingSupported(bool supported)
		{
			s_billing_supported = supported;
		}

		public static void queryInventory(string[] skus)
		{
			if (s_store == null)
			{
				GoogleIABManager.RaiseQueryInventoryFailed("Billing service unavailable on device.");
				return;
			}
			List<GoogleSkuInfo> found = new List<GoogleSkuInfo>();
			foreach (GoogleSkuInfo info in s_store)
				if (Array.IndexOf(skus, info.productId) >= 0)
					found.Add(info);
			GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(s_owned), found);
		}

		public static void purchaseProduct(string sku, string developerPayload)
		{
			if (s_store == null)
			{
				GoogleIABManager.RaisePurchaseFailed("Billing service unavailable on device.", RESULT_BILLING_UNAVAILABLE);
				return;
			}
			// A product the store does not sell is also answered as cancelled here, where Google
			// Play answers that the item is unavailable (response 4).
			if (!s_paid || s_store.Find(x => x.productId == sku) == null)
			{
				GoogleIABManager.RaisePurchaseFailed("User canceled.", RESULT_USER_CANCELED);
				return;
			}
			// A product already owned and not yet consumed can be bought again here, adding a
			// second purchase to s_owned, where Google Play refuses it as already owned (response
			// 7).
			s_order++;
			Dictionary<string, object> dict = new Dictionary<string, object>();
			dict["packageName"] = "test.package";
			dict["orderId"] = "TEST." + s_order;
			dict["productId"] = sku;
			dict["developerPayload"] = developerPayload;
			dict["purchaseToken"] = "test-token-" + s_order;
			GooglePurchase purchase = new GooglePurchase(dict);
			s_owned.Add(purchase);
			GoogleIABManager.RaisePurchaseSucceeded(purchase);
		}

		public static void consumeProduct(string sku)
		{
			GooglePurchase owned = s_owned.Find(x => x.productId == sku);
			if (owned == null)
			{
				GoogleIABManager.RaiseConsumeFailed("Item not owned: " + sku);
				return;
			}
			s_owned.Remove(owned);
			GoogleIABManager.RaiseConsumeSucceeded(owned);
		}
	}
}

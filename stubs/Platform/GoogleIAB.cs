// Stands in for the Google Play billing plug-in (GoogleIAB, GoogleIABManager, GooglePurchase, GoogleSkuInfo): supported, owns nothing, takes no payment.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

[assembly: InternalsVisibleTo("Game.Tests")]

public class GoogleIAB {
	/// <summary>
	/// False: every purchase answers purchase failed. Only the tests (Game.Tests) can set it, to make a purchase paid.
	/// </summary>
	public static bool PurchasesPaid { get; internal set; }

	static readonly List<GooglePurchase> owned = new List<GooglePurchase>();

	static GoogleIAB() {
		Player.ResetHooks.Add(() => {
			PurchasesPaid = false;
			owned.Clear();
		});
	}

	public static void init(string publicKey) {
		GoogleIABManager.Fire(() => GoogleIABManager.billingSupported());
	}

	/// <summary>Answers the purchases owned and no product details: the stand-in store has no catalogue.</summary>
	public static void queryInventory(string[] skus) {
		List<GooglePurchase> purchases = new List<GooglePurchase>(owned);
		GoogleIABManager.Fire(() => GoogleIABManager.queryInventorySucceeded(purchases, new List<GoogleSkuInfo>()));
	}

	public static void purchaseProduct(string sku, string developerPayload) {
		if (!PurchasesPaid) {
			GoogleIABManager.Fire(() => GoogleIABManager.purchaseFailed("Purchase not paid: " + sku));
			return;
		}
		GooglePurchase purchase = new GooglePurchase();
		purchase.productId = sku;
		purchase.developerPayload = developerPayload;
		purchase.orderId = "test-order-" + Guid.NewGuid().ToString("N");
		purchase.purchaseToken = Guid.NewGuid().ToString("N");
		purchase.purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		purchase.purchaseState = 0;
		owned.Add(purchase);
		string purchaseData = MiniJSON.jsonEncode(new Dictionary<string, object> {
			{ "orderId", purchase.orderId }, { "productId", sku }, { "purchaseTime", purchase.purchaseTime },
			{ "purchaseState", 0 }, { "developerPayload", developerPayload }, { "purchaseToken", purchase.purchaseToken }
		});
		GoogleIABManager.Fire(() => {
			GoogleIABManager.purchaseCompleteAwaitingVerification(purchaseData, "test-signature");
			GoogleIABManager.purchaseSucceeded(purchase);
		});
	}

	public static void consumeProduct(string sku) {
		GooglePurchase purchase = owned.Find(p => p.productId == sku);
		if (purchase == null) {
			GoogleIABManager.Fire(() => GoogleIABManager.consumePurchaseFailed("Item not owned: " + sku));
			return;
		}
		owned.Remove(purchase);
		GoogleIABManager.Fire(() => GoogleIABManager.consumePurchaseSucceeded(purchase));
	}
}

public class GoogleIABManager {
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	/// <summary>Events reach the game on the main thread in a later frame.</summary>
	internal static void Fire(Action a) {
		Player.Post(a);
	}

	internal static void billingSupported() {
		if (billingSupportedEvent != null) billingSupportedEvent();
	}

	internal static void queryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) {
		if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, skus);
	}

	internal static void purchaseCompleteAwaitingVerification(string purchaseData, string signature) {
		if (purchaseCompleteAwaitingVerificationEvent != null) purchaseCompleteAwaitingVerificationEvent(purchaseData, signature);
	}

	internal static void purchaseSucceeded(GooglePurchase purchase) {
		if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase);
	}

	internal static void purchaseFailed(string error) {
		if (purchaseFailedEvent != null) purchaseFailedEvent(error);
	}

	internal static void consumePurchaseSucceeded(GooglePurchase purchase) {
		if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(purchase);
	}

	internal static void consumePurchaseFailed(string error) {
		if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error);
	}
}

public class GooglePurchase {
	public string orderId;
	public string productId;
	public string developerPayload;
	public string purchaseToken;
	public long purchaseTime;
	public int purchaseState;
}

public class GoogleSkuInfo {
	public string productId;
	public string title;
	public string description;
	public string price;
	public string type;
}

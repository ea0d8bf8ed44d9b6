// Stands in for the Google Play billing plug-in (GoogleIAB, GoogleIABManager, GooglePurchase, GoogleSkuInfo): supported, owns nothing, takes no payment.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoogleIAB {
	public static void init(string publicKey) {
		// The public key is ignored and billing is always reported supported; the plug-in checks
		// with Google Play and can raise billingNotSupportedEvent instead.
		GoogleIABManager.Fire(() => GoogleIABManager.billingSupported());
	}

	/// <summary>Answers no purchases owned and no product details: the stand-in store has no catalogue.</summary>
	public static void queryInventory(string[] skus) {
		GoogleIABManager.Fire(() => GoogleIABManager.queryInventorySucceeded(new List<GooglePurchase>(), new List<GoogleSkuInfo>()));
	}

	/// <summary>
	/// Always fails in a later frame and shows no purchase screen, unlike the plug-in, which opens
	/// Google Play's purchase flow for the sku.
	/// </summary>
	public static void purchaseProduct(string sku, string developerPayload) {
		GoogleIABManager.Fire(() => GoogleIABManager.purchaseFailed("Purchase not paid: " + sku));
	}

	public static void consumeProduct(string sku) {
		GoogleIABManager.Fire(() => GoogleIABManager.consumePurchaseFailed("Item not owned: " + sku));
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

	internal static void purchaseFailed(string error) {
		if (purchaseFailedEvent != null) purchaseFailedEvent(error);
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

/*
 * Runs Google Play in-app billing through GoogleIAB calls and the static events on
 * GoogleIABManager, and turns those events into single IIAPPlatformManager callbacks. Initialize
 * subscribes its listeners and calls GoogleIAB.init. Once billing is supported it queries
 * inventory for the given SKUs and caches the returned purchases and SKU infos in
 * _completedPurchases and _lastSkuInfos. PurchaseIAP reuses a cached purchase for the product when
 * there is one. Otherwise it buys with a random payload and waits for both the purchase event and
 * a server receipt check before it succeeds or consumes. UpdateIAPsWithServerData reads the cached
 * SKU infos, so it only has data after Initialize succeeded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Security.Cryptography;
using System.Text;

public class AndroidIAPPlatformManager : IIAPPlatformManager 
{
	/// <summary>
	/// Found on IAPManager.Current's GameObject or one of its children; stays null when neither has
	/// one.
	/// </summary>
	private AndroidIAPPlatformManagerConfig _config = null;
	
	/// <summary>
	/// Joined to receiptVerificationEndpoint as is, with no separator added, so the endpoint has to
	/// keep its leading slash.
	/// </summary>
	public string receiptVerificationHost = "https://receipts.example";
	public string receiptVerificationEndpoint = "/iab";
	
	/// <summary>
	/// IAPManager.Current must already be set when this runs, because the config lookup reads its
	/// GameObject.
	/// </summary>
	public AndroidIAPPlatformManager()
	{
		_config = FindConfigObject();
	}
	
	/// <summary>
	/// Checks the component on IAPManager's own GameObject first and only then searches its
	/// children, returning the first found or null.
	/// </summary>
	private AndroidIAPPlatformManagerConfig FindConfigObject()
	{
		AndroidIAPPlatformManagerConfig config = IAPManager.Current.gameObject.GetComponent<AndroidIAPPlatformManagerConfig>();
		if(config == null) {
			config = IAPManager.Current.gameObject.GetComponentInChildren<AndroidIAPPlatformManagerConfig>();
		}
		return config;
	}
	
	/// <summary>
	/// Posts signedData and signature as one JSON object to the verification URL. The callback gets
	/// true when the HTTP layer calls the response delegate and false when it calls the error
	/// delegate.
	/// </summary>
	public void VerifyPurchase(string signedData, string signature, Action<bool> verifyCallback) {
		
		Hashtable postData = new Hashtable();
		postData.Add("signedData", signedData);
		postData.Add("signature", signature);
		
		BribetiaHTTP.Current.Post (receiptVerificationHost +receiptVerificationEndpoint, MiniJSON.jsonEncode(postData), delegate(HTTP.Response response) {
			// response was ok, verification succeeded
			verifyCallback.Invoke (true);
		}, delegate(BribetiaHTTPError error) {
			verifyCallback.Invoke (false);
		});
	}
	
	private System.Collections.IEnumerator DebugSimulateSlowServerCallback(bool result, Action<bool> callback, int delay)
	{
		yield return new WaitForSeconds(delay);
		callback.Invoke(result);
	}
	
	public void Initialize(IAP[] iaps, Action<InitializeStatus> initializeCallback) {
		
		// Keeps the order of iaps; an empty array leads to an inventory query for no SKUs.
		string[] skus = new string[iaps.Length];
		for(int i = 0; i < iaps.Length; i++) {
			skus[i] = iaps[i].ProductIdentifier;
			Dbg.Log("Adding Sku: " + skus[i]);
		}
		
		
		// Declared as null first so that unregisterAllInitListeners and the handlers capture the
		// variables themselves. By the time any handler runs, all four hold their delegates, and
		// -= removes the same instances that += added below.
		Action billingSupportedEvent = null;
		Action<string> billingNotSupportedEvent = null;
		Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent = null;
		Action<string> queryInventoryFailedEvent = null;
		
		
		
		Action unregisterAllInitListeners = delegate() {
			GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
			GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
			GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
			GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
		};
		
		// Does not unsubscribe: the flow continues with the inventory query, and its success or
		// failure handler ends it.
		billingSupportedEvent = delegate() {
			Dbg.Log("billingSupportedEvent");
			GoogleIAB.queryInventory( skus );
		};
		
		billingNotSupportedEvent = delegate(string result) {
			Dbg.Log ("billingNotSupportedEvent - " + result);
			unregisterAllInitListeners.Invoke();
			initializeCallback.Invoke(new InitializeStatus(InitializeStatusType.Failed) { serverResponseMessage = result});
		};
		
		queryInventorySucceededEvent = delegate(List<GooglePurchase> purchases, List<GoogleSkuInfo> skuInfos) {
			Dbg.Log ("queryInventorySucceededEvent - " + purchases.Count + " - >" + skuInfos.Count);
			
			// PurchaseIAP looks up earlier purchases here and UpdateIAPsWithServerData reads the
			// SKU infos; a later successful query replaces both lists.
			_completedPurchases = purchases;
			_lastSkuInfos = skuInfos;
			
			foreach( GooglePurchase gp in purchases ) {
				Dbg.Log("------ PURCHASE -----");
				Dbg.Log(gp.developerPayload);
				Dbg.Log(gp.orderId);
				Dbg.Log(gp.productId);
				Dbg.Log(gp.purchaseState);
				Dbg.Log(gp.purchaseTime);
			}
			
			foreach( GoogleSkuInfo info in skuInfos ) {
				Dbg.Log("------ SKU -----");
				Dbg.Log(info.description);
				Dbg.Log(info.price);
				Dbg.Log(info.productId);
				Dbg.Log(info.title);
				Dbg.Log(info.type);
			}
			
			// Every handler that calls back unsubscribes first, because these events are static
			// and stale handlers would react to later queries.
			unregisterAllInitListeners.Invoke();
			initializeCallback.Invoke(new InitializeStatus(InitializeStatusType.Success));
		};
		
		queryInventoryFailedEvent = delegate(string result) {
			Dbg.Log ("queryInventoryFailedEvent - " + result);
			unregisterAllInitListeners.Invoke();
			initializeCallback.Invoke(new InitializeStatus(InitializeStatusType.Failed) { serverResponseMessage = result});
		};
		
		
		// Subscribed before GoogleIAB.init at the end of the method, so the billing events that
		// follow init reach these handlers.
		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
		GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		
		// FindObjectOfType gives null when the scene has no YetiMother; the loop then throws
		// before init, and initializeCallback is never called.
		YetiMother ym = UnityEngine.Object.FindObjectOfType(typeof(YetiMother)) as YetiMother;
		
		// Concatenates childNames in array order with no separator, so {"ab", "cd"} gives "abcd".
		var publicKey = string.Empty;
		foreach (var item in ym.childNames) {
			publicKey += item;
		}
		
		// WARNING Use this with extreme caution! This leaves you completely vulnerable to attack.
        // The secure system is to pass the public key to the Play store from a remote server you control, then call queryInventory at initialization and make sure you verify each signed purchase.
        //see: http://developer.android.com/google/play/billing/billing_integrate.html#billing-initialize-testing
		GoogleIAB.init( StringEncryptorDecryptor.EncryptDecrypt(publicKey) );
	}
	
	/// <summary>
	/// Maps each random byte to byte % 27 + 65, which yields char codes 65 to 91. For example, byte
	/// 200 gives 200 % 27 = 11, and 11 + 65 = 76 ('L'); byte 26 gives 91 ('['). A negative size
	/// creates an empty array, skips the loop and returns "".
	/// </summary>
	private string GetRandomString(int size){
		StringBuilder builder = new StringBuilder();
		byte[] randomBytes = new byte[Math.Max(size, 0)];
		using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider()) {
			rng.GetBytes(randomBytes);
		}
		for (int i = 0; i < size; i++){
			char ch = System.Convert.ToChar(randomBytes[i] % 27 + 65);
			builder.Append(ch);
		}
		return builder.ToString();
	}
	
	/// <summary>
	/// Null until an inventory query succeeds in Initialize.
	/// </summary>
	private List<GooglePurchase> _completedPurchases = null;
	/// <summary>
	/// Returns the first cached purchase with this productId, or null when the cache is unset or
	/// nothing matches.
	/// </summary>
	private GooglePurchase TryGetPreviousPurchase(string productId)
	{
		if(_completedPurchases != null) {
			foreach(var purchase in _completedPurchases) {
				if(purchase.productId == productId) { 
					return purchase;
				}
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Walks backwards so RemoveAt never shifts an entry that has not been visited yet; every entry
	/// with the id is removed.
	/// </summary>
	private void RemovePurchaseWithId(string productId)
	{
		if(_completedPurchases != null) {
			for(int i = _completedPurchases.Count-1; i >= 0; i--) {
				if(_completedPurchases[i].productId == productId) {
					_completedPurchases.RemoveAt(i);
				}
			}
		}
	}
	
	/// <summary>
	/// Subscribes five listeners for this one call, and each of them closes over the local flags
	/// and payload below. The call ends through returnSuccess or returnFailed, and both of these
	/// unsubscribe all five listeners before calling back.
	/// </summary>
	public void PurchaseIAP(IAP iap, Action<PurchaseStatus> iapPurchasedCallback) {
		
		string productId = iap.ProductIdentifier;
		bool isConsumable = iap.isConsumable;
		
		// Fifteen random characters, compared in purchaseSucceededEvent with the payload the store
		// returns, so the purchase can be matched to this call.
		string developerPayload = GetRandomString(15);
		bool debugSimulateInterrupt = false;

		Action<GooglePurchase> purchaseSucceededEvent = null;
		Action<string> purchaseFailedEvent = null;
		Action<string, string> purchaseCompleteAwaitingVerificationEvent = null;
		Action<string> consumePurchaseFailedEvent = null;
		Action<GooglePurchase> consumePurchaseSucceededEvent = null;
		// Shared by the handlers and read only by tryFinalizePurchase, which decides once both
		// events have set their Fired flag.
		bool verificationPassed = false;
		bool purchasePassed = false;
		bool purchaseSucceededEventFired = false;
		bool purchaseCompleteAwaitingVerificationEventFired = false;

		Action unregisterAllPurchaseListeners = delegate() {
			GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
			GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
			GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
			GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
			GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		};
		
		Action returnSuccess = delegate() {
			var status = new PurchaseStatus(PurchaseStatusType.Success);
			unregisterAllPurchaseListeners();
			iapPurchasedCallback(status);
		};
		
		// A result containing "1005", such as "Purchase failed: 1005", becomes Cancelled. A null
		// or any other result gets the given statusType, and the text is kept in
		// serverResponseMessage.
		Action<string, PurchaseStatusType> returnFailed = delegate(string result, PurchaseStatusType statusType) {
			PurchaseStatus status = null;
			if(result != null && result.ToLower().Contains("1005")) { // 1005 - cancelled error
				status = new PurchaseStatus(PurchaseStatusType.Cancelled);
			} else {
				status = new PurchaseStatus(statusType);
			}
			status.serverResponseMessage = result;
			
			unregisterAllPurchaseListeners();
			iapPurchasedCallback(status);
		};

		// The two events can come in either order; nothing happens until both flags are set. If
		// both checks passed, a consumable is consumed and a non-consumable succeeds at once. A
		// failed server check gives reason 1, and a passed check with a payload mismatch gives
		// reason 2.
		Action tryFinalizePurchase = delegate() {
			if(purchaseSucceededEventFired && purchaseCompleteAwaitingVerificationEventFired) {
				
				// verification passed and purchase passed
				if(verificationPassed && purchasePassed) {
					
					// if consumable, then consume now that verification has passed
					if(isConsumable) {
						// The outcome arrives later through consumePurchaseSucceededEvent or
						// consumePurchaseFailedEvent.
						GoogleIAB.consumeProduct( productId );
						
					} else { // if non-consumable then we're done
						returnSuccess();
					}
										
				// verification failed
				} else if(!verificationPassed) { 	
					returnFailed("Verification failed (reason 1)", PurchaseStatusType.VerificationFailed);

				// purchase failed
				} else {  
					returnFailed("Verification failed (reason 2)", PurchaseStatusType.VerificationFailed);
					
				}
			} else {
				// wait for events to both fire
			}
			
		};
		
		consumePurchaseFailedEvent = delegate(string result) {
			Dbg.Log ("consumePurchaseFailedEvent - " + result);
			returnFailed(result, PurchaseStatusType.Failed);
		};
		
		consumePurchaseSucceededEvent = delegate(GooglePurchase purchase) {
			Dbg.Log ("consumePurchaseSucceededEvent");
			// Drops the cached inventory entry, so the next PurchaseIAP for this product buys anew
			// instead of consuming again.
			RemovePurchaseWithId(productId);
			returnSuccess();
		};
		
		purchaseCompleteAwaitingVerificationEvent = delegate(string purchaseData, string dataSignature) {
			Dbg.Log ("purchaseCompleteAwaitingVerificationEvent - " + purchaseData + " - " + dataSignature);
			// this events comes from JAVA...
			if(!debugSimulateInterrupt) {
				
				// The server result arrives asynchronously. Only after it arrives is the flag set,
				// so tryFinalizePurchase cannot decide before verification ends.
				VerifyPurchase( purchaseData, dataSignature, delegate(bool verifyResult) {	
					Dbg.Log("VerifyPurchase returned: " + verifyResult);
					
					// the purchase counts as verified only when the server accepted the receipt
					verificationPassed = verifyResult;
					purchaseCompleteAwaitingVerificationEventFired = true;
					tryFinalizePurchase();
				});
				
			}
		};
		
		purchaseSucceededEvent = delegate(GooglePurchase purchase) {
			// Set before the payload comparison, so a mismatch still counts as the event having
			// fired and lets tryFinalizePurchase end with a failure.
			purchaseSucceededEventFired = true;
			Dbg.Log ("purchaseSucceededEvent - " + purchase.productId + " " + purchase.developerPayload + " " + purchase.purchaseTime);
			
			if(developerPayload == purchase.developerPayload) {
				purchasePassed = true;
			} else {
				purchasePassed = false;
			}
			
			tryFinalizePurchase();
		};
		
		purchaseFailedEvent = delegate(string result) {
			Dbg.Log ("purchaseFailedEvent - " + result);
			returnFailed(result, PurchaseStatusType.Failed);
		};
		
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;	
		GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;

		Dbg.Log ("About to purchase: " + productId);
		
		// A purchase cached from inventory skips buying and server verification. A consumable one
		// is consumed and finishes through the consume events, while a non-consumable one succeeds
		// at once with no store call.
		var previousPurchase = TryGetPreviousPurchase(productId);
		if(previousPurchase == null) {
			// no purchase to retry, purchase anew
			Dbg.Log("FOUND NO PREVIOUS PURCHASE!");
			GoogleIAB.purchaseProduct( productId, developerPayload );
		} else {
			Dbg.Log("FOUND PREVIOUS PURCHASE!" + previousPurchase.productId + " " + previousPurchase.purchaseTime);
			Dbg.Log("Purchase token: " + previousPurchase.purchaseToken);
			
			if(isConsumable) {
				
				Dbg.Log("Will consume: " + productId);
				
				GoogleIAB.consumeProduct(productId);
			} else {
				returnSuccess();
			}
			
		}
		
	}
	
	public void RestoreAllPurchasedIAPs(Action<RestoreStatus> allIAPsRestoredCallback) {
		
	}
	
	private List<GoogleSkuInfo> _lastSkuInfos = null;
	/// <summary>
	/// Returns the first cached SKU info with this productId, or null before a successful inventory
	/// query or when none matches.
	/// </summary>
	private GoogleSkuInfo GetSkuInfoFromProductIdentifier(string productId)
	{
		if(_lastSkuInfos != null) {
			foreach(var skuInfo in _lastSkuInfos) {
				if(skuInfo.productId == productId) {
					return skuInfo;
				}
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Skips IAPs with no cached SKU info and reports Success even when the list ends up empty.
	/// Both price and formattedPrice get skuInfo.price, and the currency fields keep their
	/// defaults.
	/// </summary>
	public void UpdateIAPsWithServerData(IAP[] iaps, Action<UpdateIAPsWithServerDataStatus> updatedIAPsWithServerDataCallback) {
		
		Dbg.Log("UpdateIAPsWithServerData");
		
		var data = new List<UpdatedIAPsServerData>(iaps.Length);
		foreach(var iap in iaps) {
			var skuInfo = GetSkuInfoFromProductIdentifier(iap.ProductIdentifier);
			if(skuInfo != null) {
				var iapdata = new UpdatedIAPsServerData(iap);
				iapdata.formattedPrice = skuInfo.price;
				iapdata.description = skuInfo.description;
				iapdata.price = skuInfo.price;
				iapdata.title = skuInfo.title;
				data.Add(iapdata);
			}
		}
		
		updatedIAPsWithServerDataCallback(new UpdateIAPsWithServerDataStatus(UpdateIAPsWithServerDataStatusType.Success, data));
	}
}

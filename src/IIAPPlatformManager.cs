using System;

/// <summary>
/// One platform's store, as IAPManager drives it. Every call answers through its callback.
/// </summary>
public interface IIAPPlatformManager {
	void Initialize(IAP[] iaps, Action<InitializeStatus> initializeCallback);

	void PurchaseIAP(IAP iap, Action<PurchaseStatus> iapPurchasedCallback);

	void RestoreAllPurchasedIAPs(Action<RestoreStatus> allIAPsRestoredCallback);

	void UpdateIAPsWithServerData(IAP[] iaps, Action<UpdateIAPsWithServerDataStatus> updatedIAPsWithServerDataCallback);
}

using System;

/// <summary>
/// The other half of CanvasIAPPlatformManager, the web canvas platform's store. This build never
/// creates it; it answers as a store that sells nothing: initialising fails and every other call
/// reports the store not initialised.
/// </summary>
public partial class CanvasIAPPlatformManager
{
	public void Initialize(IAP[] iaps, Action<InitializeStatus> initializeCallback)
	{
		initializeCallback(new InitializeStatus(InitializeStatusType.Failed));
	}

	public void PurchaseIAP(IAP iap, Action<PurchaseStatus> iapPurchasedCallback)
	{
		iapPurchasedCallback(new PurchaseStatus(PurchaseStatusType.NotInitialized));
	}

	public void RestoreAllPurchasedIAPs(Action<RestoreStatus> allIAPsRestoredCallback)
	{
		allIAPsRestoredCallback(new RestoreStatus(RestoreStatusType.NotInitialized, null));
	}

	public void UpdateIAPsWithServerData(IAP[] iaps, Action<UpdateIAPsWithServerDataStatus> updatedIAPsWithServerDataCallback)
	{
		updatedIAPsWithServerDataCallback(new UpdateIAPsWithServerDataStatus(UpdateIAPsWithServerDataStatusType.NotInitialized, null));
	}
}

/*
 * Implements IIAPPlatformManager without contacting any store: every call completes synchronously,
 * invoking its callback with a Success status before returning. Purchases always succeed, and
 * restore reports two fixed product ids. The server update returns one entry per IAP, with only
 * price set.
 */
#region UnityScripting


using System;
using System.Collections.Generic;
using UnityEngine;

#endregion

public class UnityEditorIAPPlatformManager : IIAPPlatformManager
{
    //By default, just do nothing and return a success message.

    private bool _purchasing;

    /// <summary>
    /// Initializes an empty instance of UnityEditorIAPPlatformManager.
    /// </summary>
    public UnityEditorIAPPlatformManager()
    {
        // nothing to do here in the editor implementation
    }

    public void Initialize(IAP[] iaps, Action<InitializeStatus> initializeCallback)
    {
        // nothing to do here
        initializeCallback(new InitializeStatus(InitializeStatusType.Success));
    }

    public void PurchaseIAP(IAP iap, Action<PurchaseStatus> iapPurchasedCallback)
    {
        PurchaseStatus status = new PurchaseStatus(PurchaseStatusType.Success);
        status.serverResponseMessage = "Test purchase from Unity";
        _purchasing = false;
        // Because the callback runs inside this call, IAPManager's own purchasing flag is cleared
        // before PurchaseIAP returns.
        iapPurchasedCallback(status);
    }

    public void RestoreAllPurchasedIAPs(Action<RestoreStatus> allIAPsRestoredCallback)
	{
        List<string> restoredProducts = new List<string>();
        // IAPManager skips any of these ids that are not in its IAP list.
        restoredProducts.Add("magic_well");
        restoredProducts.Add("magic_well_3");
        RestoreStatus status = new RestoreStatus(RestoreStatusType.Success, restoredProducts);
        allIAPsRestoredCallback(status);
    }

    public void UpdateIAPsWithServerData(IAP[] iaps, Action<UpdateIAPsWithServerDataStatus> updatedIAPsWithServerDataCallback)
	{
        List<UpdatedIAPsServerData> list = new List<UpdatedIAPsServerData>();
        // iaps must be non-null; each entry wraps its IAP so that IAPManager can write the data
        // back onto it.
        for (int i = 0; i < iaps.Length; ++i)
        {
            UpdatedIAPsServerData test = new UpdatedIAPsServerData(iaps[i]);
            test.price = "1.99";
            list.Add(test);
        }
        UpdateIAPsWithServerDataStatus status = new UpdateIAPsWithServerDataStatus(UpdateIAPsWithServerDataStatusType.Success, list);
        updatedIAPsWithServerDataCallback(status);
    }

}

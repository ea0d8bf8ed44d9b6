/*
 * Owns the game's IAP list and coordinates store work. Initialize fetches the IAPs from IGameIAPs
 * and builds a platform manager; once that manager's initialization callback fires, it merges
 * saved state and can refresh server data. Purchases, restores and server refreshes go to the
 * platform manager and are answered through callbacks. Each has its own in-progress flag, so an
 * overlapping request gets AlreadyInProgress. Successful purchases and restores mark IAPs as
 * purchased, send a Messenger event and rewrite the whole list to EncryptedPlayerPrefs under
 * "IAPs", which SyncWithLocalIAPs reads back. Purchase, restore, server refresh and lookup by id
 * require Initialize to have completed.
 */
using System;
using System.Collections.Generic;

#region UnityScripting


using UnityEngine;

#endregion

public class IAPManager : MonoBehaviour
{
    /// <summary>
    /// Each flag is set just before its platform call and cleared inside the callback, before the
    /// caller's callback runs. If the platform never answers, the flag stays set and every later
    /// request of that kind reports AlreadyInProgress.
    /// </summary>
    private bool _restoring;
    private bool _purchasing;
    private bool _updatingIAPsWithServerData;

    /// <summary>
    /// When true, UpdateIAPs skips merging saved data, so the IAPs keep the values GetAvailableIAPs
    /// returned; OnPrepareForRelease clears it.
    /// </summary>
    public bool debugDoNotSyncWithLocalData;

    private bool _initialized;
    private bool _initializing;
    private IAP[] _iaps;
    private IIAPPlatformManager _iapPlatformManager;
    
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so Current is null before an instance wakes; a second
    /// instance's Awake replaces it.
    /// </summary>
    private static IAPManager _current = null;
    public bool IsInitialized
    {
        get
        {
            return _initialized;
        }
    }
    public static IAPManager Current
    {
        get
        {
            return _current;
        }
    }
    
    
//----------------------------------------------------

    private void Awake()
    {
        _current = this;
    }

    private void OnDestroy()
    {
        _current = null;
    }

    //----------------------------------------------------

    #region Public interface

    public void Initialize(IGameIAPs gameIAPs, bool updateIAPsWithServerData, Action<InitializeStatus> initializeCallback, Action<UpdateIAPsWithServerDataStatus> updatedIAPsWithServerDataCallback)
    {
        // There are three outcomes: already initialized, already in progress, or start. The two
        // refusals call back at once, while a started initialization calls back only when the
        // platform manager answers.
        if (!_initialized)
        {
            if (!_initializing)
            {
                _initializing = true;
                // gameIAPs must not be null; this array is the one list that every lookup, save
                // and merge works on.
                _iaps = gameIAPs.GetAvailableIAPs();
			
                #region Platform specific initialization
			
                _iapPlatformManager = new AndroidIAPPlatformManager();
			
                #endregion

                if (_iapPlatformManager != null)
                {
                        // This only warns; initialization goes on either way.
                        if (!EncryptedPlayerPrefs.Initialized)
                        {
                            Debug.Log("Warning! The encrypted player prefs are not initialized! Check the execution order and make sure a script initializes it before this is run!");
                            MsgBox.Show("Warning! The encrypted player prefs are not initialized! Check the execution order and make sure a script initializes it before this is run!");
                        }

                        _iapPlatformManager.Initialize(_iaps, (initStatus) =>
                                                           {
                                                               // Both flags are set whatever initStatus reports,
                                                               // and before initializeCallback, so the caller can
                                                               // purchase or look up IAPs from inside that
                                                               // callback.
                                                               _initializing = false;
                                                               _initialized = true;

                                                               // callback
                                                               initializeCallback(initStatus);

                                                               // whether or not our callback gets called, we always
                                                               // go out to the server to validate our IAP's so they stay up-to-date.
                                                               UpdateIAPs(updateIAPsWithServerData, updatedIAPsWithServerDataCallback);
                                                           });
                }
            }
            else
            {
                initializeCallback(new InitializeStatus(InitializeStatusType.AlreadyInProgress));
            }
        }
        else
        {
            initializeCallback (new InitializeStatus (InitializeStatusType.AlreadyInitialized));
        }
    }
	
	public void UpdateIAPs(bool updateIAPsWithServerData, Action<UpdateIAPsWithServerDataStatus> updatedIAPsWithServerDataCallback)
	{
        // Lookups during the merge need _initialized. Before Initialize completes, each lookup
        // logs an error and returns null, so nothing is merged.
        if (!debugDoNotSyncWithLocalData)
        {
            SyncWithLocalIAPs();
        }
		
		// When this is false, the callback passed in is never invoked.
		if(updateIAPsWithServerData)
		{
			UpdateIAPsWithServerData(updatedIAPsWithServerDataCallback);	
		}
	}
	
	public IAP[] IAPs
	{
		get
		{
			return _iaps;
		}
	}
	
	/// <summary>
	/// Answers NotInitialized, AlreadyInProgress or InternetUnreachable at once. Otherwise it
	/// passes the platform manager's status through after updating the IAP.
	/// </summary>
	public void PurchaseIAP( IAP iap, Action<PurchaseStatus> iapPurchasedCallback)
	{
		// Not initialized
		if(!_initialized)
		{
			iapPurchasedCallback (new PurchaseStatus (PurchaseStatusType.NotInitialized));
			return;
		}
		
		// Game is already making a purchase
		if(_purchasing)
		{
			iapPurchasedCallback (new PurchaseStatus (PurchaseStatusType.AlreadyInProgress));
			return;
		}

		// Start purchase
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			_purchasing = false;
			
			iapPurchasedCallback (new PurchaseStatus (PurchaseStatusType.InternetUnreachable));
		}
		else
		{
			_purchasing = true;
			_iapPlatformManager.PurchaseIAP (iap, (purchaseStatus) =>
			{
				// Only Success marks the IAP purchased and saves; any other status leaves it
				// unchanged. The flag is cleared before the caller's callback, so that callback
				// can start another purchase.
				if (purchaseStatus.statusType == PurchaseStatusType.Success)
				{
					SetIAPAsPurchasedOrRestored(iap, false);
				}
				
				_purchasing = false;
				iapPurchasedCallback (purchaseStatus);
			});
		}
	}
	
	
	public IAP[] GetIAPsFromCategory(string categoryName)
	{
		// Returns null before Initialize and an empty array when nothing matches.
		if(_iaps == null) return null;
		
		
		// Only the argument is lowercased and the stored category is compared exactly. So "Coins"
		// matches an IAP whose category is "coins" but not one stored as "Coins", and a null name
		// throws.
		categoryName = categoryName.ToLower(); 
		List<IAP> iaps = new List<IAP>();
		foreach(IAP iap in _iaps)
		{
			if(iap.category == categoryName)
			{
				iaps.Add(iap);
			}
		}
		
		return iaps.ToArray ();
	}
	
	#endregion
	
	//----------------------------------------------------
	#region Local data
	
	private void SaveIAPsLocally()
	{
        // Rebuilds and overwrites the whole saved list on each call; _iaps must already be set.
        SerializeItem serializedIAPs = new SerializeItem("iaps", null, "1.0");
		
		foreach(IAP iap in _iaps)
		{
			serializedIAPs.AddItem(SerializeIAP(iap));
		}
		
        EncryptedPlayerPrefs.SetString("IAPs", serializedIAPs.Serialize());
	}


    /// <summary>
    /// Passes each named StoreKitManager event to MemoryLeakAnalyzer, which logs its handler hooks.
    /// </summary>
    public void _DEBUG_LogStoreKitEventHandlerHooks()
    {
        MemoryLeakAnalyzer.LogEventHandlerHooks(typeof(StoreKitManager), "productListReceivedEvent");
        MemoryLeakAnalyzer.LogEventHandlerHooks(typeof(StoreKitManager), "purchaseCancelledEvent");
        MemoryLeakAnalyzer.LogEventHandlerHooks(typeof(StoreKitManager), "purchaseFailedEvent");
        MemoryLeakAnalyzer.LogEventHandlerHooks(typeof(StoreKitManager), "restoreTransactionsFailedEvent");
        MemoryLeakAnalyzer.LogEventHandlerHooks(typeof(StoreKitManager), "purchaseSuccessfulEvent");
        MemoryLeakAnalyzer.LogEventHandlerHooks(typeof(StoreKitManager), "restoreTransactionsFinishedEvent");
        MemoryLeakAnalyzer.LogEventHandlerHooks(typeof(StoreKitManager), "restoreTransactionsFinishedEvent");
        MemoryLeakAnalyzer.LogEventHandlerHooks(typeof(StoreKitManager), "receiptValidationSuccessfulEvent");
        MemoryLeakAnalyzer.LogEventHandlerHooks(typeof(StoreKitManager), "receiptValidationRawResponseReceivedEvent");
        MemoryLeakAnalyzer.LogEventHandlerHooks(typeof(StoreKitManager), "productPurchaseAwaitingConfirmationEvent");
        MemoryLeakAnalyzer.LogEventHandlerHooks(typeof(StoreKitManager), "paymentQueueUpdatedDownloadsEvent");
    }

    /// <summary>
    /// Overwrites the saved IAP data with a string that is not a serialized item.
    /// </summary>
    void _DEBUG_TestCorruptingIAPData()
    {
        EncryptedPlayerPrefs.SetString("IAPs", "dfadfsgjdfsuyqwwehjdsbadscbmczmcxzzcbmbxzmcxzadjksuyeqwi");
    }

    //-----------------------------------------
    // GET IAP DATA FROM LOCAL DEVICE
    //-----------------------------------------
    private void SyncWithLocalIAPs()
    {
        string serializedIAPs = EncryptedPlayerPrefs.GetString("IAPs", null);
        // Missing or empty data only logs an error, and the in-memory IAPs keep their current
        // values.
        if (serializedIAPs != null && serializedIAPs != string.Empty)
        {
            SerializeItem deserializedIAPs = SerializeItem.Deserialize(serializedIAPs);
            // Each saved entry is merged on its own; entries whose id is not in the current list
            // are skipped.
            foreach (SerializeItem serializedIAP in deserializedIAPs.Items)
            {
                DeserializeAndMergeWithLocalIAPs(serializedIAP);
            }
        }
        else
        {
            Debug.LogError("Warning! Could not find any encrypted IAP data.");
        }
    }

    // Wrapper to get data from player prefs
    private bool DeserializeAndMergeWithLocalIAPs(SerializeItem serializedItem)
    {
        if (serializedItem != null)
        {
            // A missing id falls back to "error", which matches no IAP unless one has that id.
            string productIdentifier =
                (string)serializedItem.GetItemStringValue("productIdentifier", "error");

            IAP iap = GetIAPFromProductIdentifier(productIdentifier);
            if (iap != null)
            {
                // Only purchase state and server data come back. isPurchased falls back to false,
                // while each server field falls back to its current value, so a missing key leaves
                // that field as it was.
                iap.isPurchased = serializedItem.GetItemBoolValue("isPurchased", false);
                iap.ServerData.currencyCode = serializedItem.GetItemStringValue("serverData.currencyCode", iap.ServerData.currencyCode);
                iap.ServerData.currencySymbol = serializedItem.GetItemStringValue("serverData.currencySymbol", iap.ServerData.currencySymbol);
                iap.ServerData.description = serializedItem.GetItemStringValue("serverData.description", iap.ServerData.description);
                iap.ServerData.formattedPrice = serializedItem.GetItemStringValue("serverData.formattedPrice", iap.ServerData.formattedPrice);
                iap.ServerData.price = serializedItem.GetItemStringValue("serverData.price", iap.ServerData.price);
                iap.ServerData.title = serializedItem.GetItemStringValue("serverData.title", iap.ServerData.title);
                iap.ServerData.lastUpdate = serializedItem.GetItemLongValue("serverData.lastUpdate", iap.ServerData.lastUpdate);
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Uses the same guard order as PurchaseIAP: not initialized, already restoring, then
    /// reachability.
    /// </summary>
    public void RestoreAllPurchasedIAPs(Action<RestoreStatus> allIAPsRestoredCallback)
    {
        // Not initialized
        if (!_initialized)
        {
            allIAPsRestoredCallback(new RestoreStatus(RestoreStatusType.NotInitialized, null));
            return;
        }

        // already restoring
        if (_restoring)
        {
            allIAPsRestoredCallback(new RestoreStatus(RestoreStatusType.AlreadyInProgress, null));
            return;
        }

        // Start Restoration
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            _restoring = false;

            allIAPsRestoredCallback(new RestoreStatus(RestoreStatusType.InternetUnreachable, null));
        }
        else
        {
            _restoring = true;
            _iapPlatformManager.RestoreAllPurchasedIAPs(restoreStatus =>
                                                        {
                if (restoreStatus.successfullyRestoredIAPIds != null)
                {
                    // Each known id triggers its own NotifyIAPRestored message and a full save, so
                    // three restored IAPs write the list three times; unknown ids are skipped.
                    foreach (string productIdentifer in restoreStatus.successfullyRestoredIAPIds)
                    {
                        IAP iap = GetIAPFromProductIdentifier(productIdentifer);
                        if (iap != null)
                        {
                            SetIAPAsPurchasedOrRestored(iap, true);
                        }
                    }
                }

                _restoring = false;
                allIAPsRestoredCallback(restoreStatus);
            });
        }
    }

    /// <summary>
    /// The keys here must match those read in DeserializeAndMergeWithLocalIAPs, or the merge will
    /// not find them.
    /// </summary>
    private SerializeItem SerializeIAP(IAP iap)
    {
        SerializeItem serializedItem = new SerializeItem("iap");

        // build our item
        serializedItem.AddItem("productIdentifier", iap.ProductIdentifier);
        serializedItem.AddItem("isPurchased", iap.isPurchased);
        serializedItem.AddItem("isConsumable", iap.isConsumable);
        serializedItem.AddItem("displayName", iap.displayName);
        serializedItem.AddItem("description", iap.description);
        serializedItem.AddItem("category", iap.category);
        // The payload is stored as JSON text produced by MiniJsonExtensions.
        serializedItem.AddItem("jsonPayload", MiniJsonExtensions.toJson(iap.payload));
        serializedItem.AddItem("serverData.currencyCode", iap.ServerData.currencyCode);
        serializedItem.AddItem("serverData.currencySymbol", iap.ServerData.currencySymbol);
        serializedItem.AddItem("serverData.description", iap.ServerData.description);
        serializedItem.AddItem("serverData.formattedPrice", iap.ServerData.formattedPrice);
        serializedItem.AddItem("serverData.price", iap.ServerData.price);
        serializedItem.AddItem("serverData.title", iap.ServerData.title);
        serializedItem.AddItem("serverData.lastUpdate", iap.ServerData.lastUpdate);

        return serializedItem;
    }
	
	private void SetIAPAsPurchasedOrRestored(IAP iap, bool restored)
	{
		if (iap != null)
		{
            // Set before the message so listeners already see the IAP as purchased; the restored
            // flag only picks the message name.
            iap.isPurchased = true;

            // Notify listeners
            if (restored == false)
            {
                Messenger<IAP>.Invoke("NotifyIAPPurchased", iap);
            }
            else
            {
                Messenger<IAP>.Invoke("NotifyIAPRestored", iap);
            }

            // Save data
            SaveIAPsLocally();		
		}

	}
	
	#endregion
	
	//----------------------------------------------------
	#region Remote Data

    public void OnPrepareForRelease()
    {
        debugDoNotSyncWithLocalData = false;
        MsgBox.Show("IAPManager prepared for release!");
    }
	
	/// <summary>
	/// Guards like the other operations, then hands the platform manager the full IAP array; it
	/// answers with updates for each IAP.
	/// </summary>
	public void UpdateIAPsWithServerData(Action<UpdateIAPsWithServerDataStatus> updatedIAPsWithServerDataCallback)
	{
		// Not initialized
		if(!_initialized)
		{
			updatedIAPsWithServerDataCallback (new UpdateIAPsWithServerDataStatus(UpdateIAPsWithServerDataStatusType.NotInitialized, null));
			return;
		}
		
		// Game is already bringing the server data
		if(_updatingIAPsWithServerData)
		{
			updatedIAPsWithServerDataCallback (new UpdateIAPsWithServerDataStatus(UpdateIAPsWithServerDataStatusType.AlreadyInProgress, null));
			return;
		}

		// Make server call
		_updatingIAPsWithServerData = true;
		_iapPlatformManager.UpdateIAPsWithServerData(_iaps, status => 
		{
			// Only Success applies updates and saves, and a null update list still saves. On any
			// status the flag is cleared and NotifyIAPsUpdatedWithServerData is sent before the
			// caller's callback, so listeners see the new data first.
			if(status.statusType == UpdateIAPsWithServerDataStatusType.Success)
			{
                if (status.updatedIAPsServerData != null)
                {
			        foreach(UpdatedIAPsServerData updatedData in status.updatedIAPsServerData)
			        {
				        UpdateIAPWithServerData (updatedData);
			        }
                }
				SaveIAPsLocally();
			}
			
            Dbg.Log("Messenger.Invoke (IAPMessages.NotifyIAPsUpdatedWithServerData)");
			_updatingIAPsWithServerData = false;
			
			Messenger.Invoke ("NotifyIAPsUpdatedWithServerData");

			updatedIAPsWithServerDataCallback (status);
		});
	}
	
	private void UpdateIAPWithServerData (UpdatedIAPsServerData updatedData)
	{
		// Writes straight into the IAP object the update refers to, with no lookup by id.
		IAP iap = updatedData.Iap;

		iap.ServerData.currencyCode = updatedData.currencyCode;
		iap.ServerData.currencySymbol = updatedData.currencySymbol;
		iap.ServerData.description =  updatedData.description;
		iap.ServerData.formattedPrice = updatedData.formattedPrice;
		iap.ServerData.price = updatedData.price;
		iap.ServerData.title = updatedData.title;
		// Stamped with the local UTC time of receipt, in DateTime ticks, not a value from the
		// update.
		iap.ServerData.lastUpdate = DateTime.UtcNow.Ticks;
	}
	
	/// <summary>
	/// Removes only the saved copy. The in-memory IAPs are unchanged, and the next save writes the
	/// key again.
	/// </summary>
	public void ResetIAPsLocally()
	{
		//Clear the local iap data
        EncryptedPlayerPrefs.DeleteKey("IAPs");
    }
	
	#endregion
	
	#region Helpers
	
	public IAP GetIAPFromProductIdentifier(string productIdentifier)
	{
		if (!_initialized)
		{
            Debug.LogError("IAPManager not initialized!");
			return null;
		}

		// A linear search with an exact, case-sensitive match; the first IAP with that id wins.
		foreach (IAP iap in _iaps)
		{
			if (iap.ProductIdentifier == productIdentifier)
				return iap;
		}

		return null;
	}
	
	#endregion
}

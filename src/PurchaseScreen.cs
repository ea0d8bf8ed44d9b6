/*
 * Builds a scrollable shop list for one category out of in-game coin items and store IAPs, and
 * runs the two purchase flows started from its rows. Setting Category changes only the caption.
 * UpdateItems destroys every row made by the previous call and rebuilds the list in order: coin
 * items, then IAPs, then an optional Tapjoy row. Each purchase row gets a reference to this
 * screen. TryToBuyInGameCoinItem and TryToBuyIAP both show the activity view, finish later, hide
 * it, and then either log an analytics event or deal with the failure. Rebuilds are triggered by
 * messenger notifications, which are only registered while the component is enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 * @brief	Purchase screen.
 */
public class PurchaseScreen : GameScreen {
    /*
     	 * @var	UIScrollList
     	 * @brief	The scroll list
     	 */
    public        UIScrollList scrollList;
    /*
     	 * @var	GameObject
     	 * @brief	The purchase scroll list item prefab
     	 */
    public        GameObject   purchaseScrollListItemPrefab;
    /*
     	 * @var	GameObject
     	 * @brief	The tapjoy scroll list item prefab
     	 */
    public        GameObject   tapjoyScrollListItemPrefab;

    /*
     	 * @var	List<PurchaseScrollListItem>
     	 * @brief	The available scroll list items
     	 */
    private List<PurchaseScrollListItem> _availableScrollListItems = new List<PurchaseScrollListItem>();
    /*
     	 * @var	List<TapjoyScrollListItem>
     	 * @brief	The available tap joy scroll list items
     	 */
    private List<TapjoyScrollListItem>   _availableTapJoyScrollListItems = new List<TapjoyScrollListItem>();
    /*
     	 * @var	string
     	 * @brief	The category
     	 */
    private string _category;

    /*
     	 * @brief	Gets or sets the category.  */
    public string Category {
        get { return _category; }
        // Only the caption changes here, and an unrecognised category leaves the old caption in
        // place. Rows are not rebuilt, so UpdateItems must run after a category change for the
        // list to show that category.
        set {
            _category = value;

            switch (_category) {
            case "coins":
                panelCaption.Text = LocalizationManager.Current.PURCHASE_COINS_PANEL_CAPTION;
                break;
            case "energy":
                panelCaption.Text = LocalizationManager.Current.PURCHASE_ENERGY_PANEL_CAPTION;
                break;
            case "diamonds":
                panelCaption.Text = LocalizationManager.Current.PURCHASE_DIAMONDS_PANEL_CAPTION;
                break;
            }
        }
    }

    /// <summary>
    /// Becomes true in Start. Before then, IAP server updates are ignored, but game-settings
    /// updates still rebuild at once.
    /// </summary>
    private bool _initialized;

    /*
     	 * @brief	Event, called when the enable.
     	 */
    private void OnEnable() {
        // Paired with the removals in OnDisable, so a disabled screen never reacts to these
        // notifications.
        Messenger.AddListener("NotifyIAPsUpdatedWithServerData", OnNotifyIAPsUpdatedWithServerData);
        Messenger.AddListener("NotifyUpdateGameSettings",        OnNotifyUpdateGameSettings);
    }

    /*
     	 * @brief	Event, called when the disable.
     	 */
    private void OnDisable() {
        Messenger.RemoveListener("NotifyIAPsUpdatedWithServerData", OnNotifyIAPsUpdatedWithServerData);
        Messenger.RemoveListener("NotifyUpdateGameSettings",        OnNotifyUpdateGameSettings);
    }

    /*
     	 * @brief	Starts this object.
     	 */
    private void Start() {
        _initialized = true;
    }

    /*
     	 * @brief	Raises the notify IA ps updated with server data event.
     	 */
    private void OnNotifyIAPsUpdatedWithServerData() {
        if (_initialized) {
            UpdateItems();
        }
    }

    /*
     	 * @brief	Raises the notify update game settings event.
     	 */
    private void OnNotifyUpdateGameSettings() {
        UpdateItems();
    }


    /*
     	 * @brief	Try to buy in game coin item.
     	 * @param [in,out]	item	If non-null, the item.
     	 */
    public void TryToBuyInGameCoinItem(InGameCoinItem item) {
        CutiesActivityView.Current.ShowActivityView();

        // The result is checked 0.4 seconds later while the activity view is showing. If the
        // profile refuses the purchase, the player goes to the diamonds screen and sees no error
        // message. A successful purchase is logged under its product identifier and plays the
        // purchase sound.
        InvokeUtility.RunActionDelayed(() => {
            CutiesActivityView.Current.HideActivityView();

            if (!AppManager.Current.cutiesPlayerProfile.TryToBuyInGameCoinItem(item)) {
                MenuManager.Current.GoToPurchaseDiamondsScreen();
            }
            else {
                Hashtable props = new Hashtable();
                props.Add("IGIPItem", item.productIdentifier);
                HummingbirdTracker.Current.TrackEvent("IGIP", props);

                SoundManager.Current.Play(GameSounds.MenuTapBuySomething);
            }
        }, 0.4f, this);
    }

    /*
     	 * @brief	Bring in completed.
     	 */
    public override void BringInCompleted() {
        scrollList.RepositionItems();
    }


    /*
     	 * @brief	Try to buy iap.
     	 * @param	iap	The iap.
     	 */
    public void TryToBuyIAP(IAP iap) {
        CutiesActivityView.Current.ShowActivityView();

        // The activity view stays up until the IAP manager calls back with a status. On success
        // the profile is credited first, and then the event is logged.
        IAPManager.Current.PurchaseIAP(iap, (PurchaseStatus purchaseStatus) => {
            CutiesActivityView.Current.HideActivityView();

            if (purchaseStatus.success) {
                AppManager.Current.cutiesPlayerProfile.IAPPurchased(iap);

                Hashtable props = new Hashtable();
                props.Add("IAPItem", iap.ProductIdentifier);
                HummingbirdTracker.Current.TrackEvent("IAP", props);
            }
            else {
                // How failures are reported: no internet gets its own message, and a cancelled
                // purchase shows nothing. Failed shows only the generic text. Any other status
                // adds ": ", the status name, a space and the server response code. For example, a
                // response code of 500 makes the message end in that status name followed by "
                // 500".
                if (purchaseStatus.statusType == PurchaseStatusType.InternetUnreachable) {
                    CutiesMessageView.Current.ShowMessageView("Purchase Failed",
                                                              LocalizationManager.Current.PURCHASE_IAP_NO_INTERNET_ERROR);
                }
                else {
                    if (purchaseStatus.statusType != PurchaseStatusType.Cancelled) {
                        string statusTypeText = String.Empty;
                        if (purchaseStatus.statusType != PurchaseStatusType.Failed) {
                            statusTypeText = String.Concat(": ", purchaseStatus.statusType, " ",
                                                           purchaseStatus.serverResponseCode);
                        }

                        CutiesMessageView.Current.ShowMessageView("Purchase Failed",
                                                                  String.Concat(LocalizationManager.Current.
                                                                                PURCHASE_IAP_GENERIC_ERROR, statusTypeText));
                    }
                }
            }
        });
    }


    /*
     	 * @brief	Updates the items.
     	 */
    public void UpdateItems() {
        // With no scroll list assigned, nothing is cleared or built.
        if (scrollList == null) {
            return;
        }

        // Everything from the previous call is torn down first, so repeated calls don't pile up
        // rows. Tapjoy rows are only cleared when the prefab is assigned, and that is also the
        // only case in which one is created.
        scrollList.ClearList(false);

        foreach (PurchaseScrollListItem purchaseScrollListItem in _availableScrollListItems) {
            InstantiateUtility.Destroy(purchaseScrollListItem.gameObject);
        }
        _availableScrollListItems.Clear();

        if (tapjoyScrollListItemPrefab != null) {
            foreach (TapjoyScrollListItem tapjoyScrollListItem in _availableTapJoyScrollListItems) {
                InstantiateUtility.Destroy(tapjoyScrollListItem.gameObject);
            }
            _availableTapJoyScrollListItems.Clear();
        }

        // Scrolls back to the top before the list is refilled.
        scrollList.ScrollPosition = 0;

        // The list shows rows in the order they are added, so coin items always come before IAPs.
        InGameCoinItem[] inGameCoinItems = GameSettingsManager.Current.GetInGameCoinItemsFromCategory(Category);
        foreach (InGameCoinItem inGameCoinItem in inGameCoinItems) {
            PurchaseScrollListItem scrollListItem =
                InstantiateUtility.Instantiate<PurchaseScrollListItem>(purchaseScrollListItemPrefab, true);
            scrollListItem.ConfigurePurchaseScrollListItemWithInGameCoinItem(inGameCoinItem, this);

            _availableScrollListItems.Add(scrollListItem);

            // Add Item to scroll list
            UIListItemContainer inventoryItemContainer = scrollListItem.GetComponent<UIListItemContainer>();
            scrollList.AddItem(inventoryItemContainer);
        }

        // A null IAP array is skipped, which leaves only the coin rows. Each IAP row also gets the
        // save bonus found by its product identifier.
        IAP[] iaps = IAPManager.Current.GetIAPsFromCategory(Category);
        if (iaps != null) {
            foreach (IAP iap in iaps) {
                PurchaseScrollListItem scrollListItem =
                    InstantiateUtility.Instantiate<PurchaseScrollListItem>(purchaseScrollListItemPrefab, true);
                scrollListItem.ConfigurePurchaseScrollListItemWithIAP(iap, this,
                                                                      GameSettingsManager.Current.GetIAPSaveBonus(
                                                                              iap.ProductIdentifier));

                _availableScrollListItems.Add(scrollListItem);

                // Add Item to scroll list
                UIListItemContainer inventoryItemContainer =
                    scrollListItem.GetComponent<UIListItemContainer>();
                scrollList.AddItem(inventoryItemContainer);
            }
        }

        // Tapjoy: http://tjvg.tapjoy.com
        if (tapjoyScrollListItemPrefab != null) {
            // Only one Tapjoy row is added per rebuild, and it always goes at the end of the list.
            // It is tracked separately so the next rebuild can destroy it.
            TapjoyScrollListItem tapJoyPurchaseScrollListItem =
                InstantiateUtility.Instantiate<TapjoyScrollListItem>(
                                                                     tapjoyScrollListItemPrefab, true);
            _availableTapJoyScrollListItems.Add(tapJoyPurchaseScrollListItem);

            UIListItemContainer tapJoyContainer = tapJoyPurchaseScrollListItem.GetComponent<UIListItemContainer>();
            scrollList.AddItem(tapJoyContainer);
        }
    }
}

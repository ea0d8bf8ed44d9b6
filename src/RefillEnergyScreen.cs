using System.Collections;
using UnityEngine;

/**
 * @brief	Refill energy screen.
 */
public class RefillEnergyScreen : GameScreen {
    /*
     	 * @var	PackedSprite
     	 * @brief	The happy sad sprite
     	 */
    public PackedSprite happySadSprite;
    /*
     	 * @var	PackedSprite
     	 * @brief	The bubble sprite no energy
     	 */
    public PackedSprite bubbleSpriteNoEnergy;
    /*
     	 * @var	PackedSprite
     	 * @brief	The bubble sprite energy present
     	 */
    public PackedSprite bubbleSpriteEnergyPresent;
    /*
     	 * @var	UIActionBtn
     	 * @brief	The buy button
     	 */
    public UIActionBtn  buyButton;
    /*
     	 * @var	SpriteText
     	 * @brief	The amount of energy
     	 */
    public SpriteText   amountOfEnergy;
    /*
     	 * @var	SpriteText
     	 * @brief	The cost of energy
     	 */
    public SpriteText   costOfEnergy;
    private bool        _initialized;

    /*
     	 * @brief	Event, called when the enable.
     	 */
    private void OnEnable() {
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
     	 * @brief	Try to buy energy item.
     	 */
    public void TryToBuyEnergyItem() {
        // Uses the active settings' inGameCoinItems directly, not a category lookup as in
        // PurchaseScreen.
        InGameCoinItem[] items = GameSettingsManager.Current.GetActiveGameSettings().inGameCoinItems;

        // No items in settings
        if (items.Length == 0) {
            // With an empty array nothing happens: no activity view and no purchase.
            return;
        }

        // Should always be just one item in this array
        InGameCoinItem item = items[0];

        // Same 0.4 second delayed purchase flow as PurchaseScreen.TryToBuyInGameCoinItem; a
        // failure sends the player to buy diamonds.
        CutiesActivityView.Current.ShowActivityView();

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
     	 * @brief	Sets a happy.
     	 * @param	happy	true to happy.
     	 */
    public void SetHappy(bool happy) {
        // The caption and bubble sprites switch together, so exactly one bubble is shown in each
        // state.
        if (happy) {
            panelCaption.Text = "Refill Energy";
            happySadSprite.PlayAnim("Happy");
            bubbleSpriteNoEnergy.Hide(true);
            bubbleSpriteEnergyPresent.Hide(false);
        }
        else {
            panelCaption.Text = "Out of Energy";
            happySadSprite.PlayAnim("Sad");
            bubbleSpriteNoEnergy.Hide(false);
            bubbleSpriteEnergyPresent.Hide(true);
        }
    }


    /*
     	 * @brief	Updates the items.
     	 */
    public void UpdateItems() {
        // With no items the cost and amount labels keep their previous text.
        InGameCoinItem[] items = GameSettingsManager.Current.GetActiveGameSettings().inGameCoinItems;

        // No items in settings
        if (items.Length == 0) {
            return;
        }

        // Should always be just one item in this array
        InGameCoinItem item = items[0];

        // Cost is shown with thousands formatting; the description text is shown as the energy
        // amount.
        string costText = StringFormatter.GetThousandFormattedText(item.cost);
        costOfEnergy.Text = costText;

        amountOfEnergy.Text = item.description;
    }
}

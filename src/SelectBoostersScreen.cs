using System;
using System.Collections.Generic;
using UnityEngine;

/**
 * @brief	Select boosters screen.
 */
public class SelectBoostersScreen : GameScreen {
    /*
     	 * @var	UIActionBtn
     	 * @brief	The go button
     	 */
    public UIActionBtn           goButton;
    /*
     	 * @var	SelectedBoostersBar
     	 * @brief	The selected boosters bar
     	 */
    public SelectedBoostersBar   selectedBoostersBar;
    /*
     	 * @var	UIScrollList
     	 * @brief	The scroll list
     	 */
    public UIScrollList          scrollList;
    /*
     	 * @var	GameObject
     	 * @brief	The booster scroll list item prefab
     	 */
    public GameObject            boosterScrollListItemPrefab;

    /*
     	 * @var	List<BoosterScrollListItem>
     	 * @brief	The available scroll list items
     	 */
    private List<BoosterScrollListItem> _availableScrollListItems;


    /*
     	 * @brief	Starts this object.
     	 */
    private void Start() {
        // The list is created and filled once in Start; later showings reuse these items.
        panelCaption.Text = LocalizationManager.Current.BOOSTERS_PANEL_CAPTION;
        _availableScrollListItems = new List<BoosterScrollListItem>();

        CreateBoosterItems();
    }

    /*
     	 * @brief	Bring in completed.
     	 */
    public override void BringInCompleted() {
        // Reservations are cleared first, then every selected booster is reselected below, so each
        // one reserves its cost again against the current coin total.
        AppManager.Current.cutiesPlayerProfile.ClearReservedCoins();
        foreach (BoosterScrollListItem boosterScrollListItem in _availableScrollListItems) {
            boosterScrollListItem.UpdateCostAndLevelRequirement();
        }

        scrollList.RepositionItems();

        // The types are copied before ClearAll frees the buttons, because GetSelectedBoosters
        // reads those buttons.
        List<BoosterType> typesToTryToAdd = new List<BoosterType>();
        foreach (BoosterType boosterType in selectedBoostersBar.GetSelectedBoosters()) {
            typesToTryToAdd.Add(boosterType);
        }
        selectedBoostersBar.ClearAll();

        foreach (BoosterType boosterType in typesToTryToAdd) {
            // No error on replay: a booster the player can no longer afford is silently dropped.
            TryToSelectBooster(boosterType, false);
        }
    }

    /*
     	 * @brief	Goes the back.
     	 */
    private void GoBack() {
        // Leaving the screen frees every slot and returns all reserved coins.
        selectedBoostersBar.ClearAll();
        AppManager.Current.cutiesPlayerProfile.ClearReservedCoins();
        GameScreensManager.Current.GoBackInScreens();
    }


    /*
     	 * @brief	Mark booster as un selected.
     	 * @param	boosterType	Type of the booster.
     	 */
    public void MarkBoosterAsUnSelected(BoosterType boosterType) {
        // Unreserves once per list item that has this type, so the coins are returned once if the
        // type appears once in the list.
        foreach (BoosterScrollListItem boosterScrollListItem in _availableScrollListItems) {
            if (boosterScrollListItem.BoosterType == boosterType) {
                boosterScrollListItem.Selected = false;
                AppManager.Current.cutiesPlayerProfile.UnreserveCoins(GameSettingsManager.Current.GetBoosterCost(boosterType));
            }
        }
    }

    /*
     	 * @brief	Gets the selected boosters.
     	 * @return	The selected boosters.
     	 */
    public BoosterType[] GetSelectedBoosters() {
        return selectedBoostersBar.GetSelectedBoosters();
    }


    /*
     	 * @brief	Try to select booster.
     	 * @param	boosterType	Type of the booster.
     	 * @param	showError  	true to show error.
     	 */
    public void TryToSelectBooster(BoosterType boosterType, bool showError) {
        // Selecting the same booster twice only plays the wrong-tap sound.
        if (selectedBoostersBar.IsBoosterSelectedAlready(boosterType)) {
            SoundManager.Current.Play(GameSounds.MenuTapWrong);
            return;
        }

        // Coins are reserved only when a free slot is available; with a full bar nothing is
        // reserved and no sound plays.
        if (IsBoosterAffordable(boosterType)) {
            if (selectedBoostersBar.TryToAddBooster(boosterType)) {
                foreach (BoosterScrollListItem boosterScrollListItem in _availableScrollListItems) {
                    if (boosterScrollListItem.BoosterType == boosterType) {
                        SoundManager.Current.Play(GameSounds.MenuTap);
                        boosterScrollListItem.Selected = true;
                        AppManager.Current.cutiesPlayerProfile.ReserveCoins(GameSettingsManager.Current.GetBoosterCost(boosterType));
                        break;
                    }
                }
            }
        }
        else {
            // Only a direct tap (showError) leads to the coin store; replays from BringInCompleted
            // do not.
            if (showError) {
                MenuManager.Current.GoToPurchaseCoinsScreen();
            }
        }
    }


    /*
     	 * @brief	Query if 'boosterType' is booster affordable.
     	 * @param	boosterType	Type of the booster.
     	 * @return	true if booster affordable, false if not.
     	 */
    private bool IsBoosterAffordable(BoosterType boosterType) {
        // Affordable when total coins minus coins already reserved minus this cost is at least
        // zero. Example: 500 coins with 300 reserved allows a booster costing 200 but not one
        // costing 201.
        int totalDeficit = AppManager.Current.cutiesPlayerProfile.GetTotalReservedCoins() + GameSettingsManager.Current.GetBoosterCost(boosterType);
        if (AppManager.Current.cutiesPlayerProfile.GetTotalCoins() - totalDeficit >= 0) {
            return true;
        }

        return false;
    }


    /*
     	 * @brief	Creates the booster items.
     	 */
    private void CreateBoosterItems() {
        scrollList.ClearList(false);

        // delete items from last invokation
        foreach (BoosterScrollListItem boosterScrollListItem in _availableScrollListItems) {
            // Items from an earlier build are destroyed before rebuilding.
            Destroy(boosterScrollListItem.gameObject);
        }
        _availableScrollListItems.Clear();
        selectedBoostersBar.ClearAll();

        BoosterType[] boosterTypes = GameSettingsManager.Current.GetBoosterTypes();
        for (int i = 0; i < boosterTypes.Length; i++) {
            BoosterScrollListItem scrollListItem =
                    InstantiateUtility.Instantiate<BoosterScrollListItem>(boosterScrollListItemPrefab, true);
            BoosterType theType = boosterTypes[i];
            scrollListItem.ConfigureBoosterScrollListItem(theType);
            scrollListItem.selectBoostersScreen = this;

            _availableScrollListItems.Add(scrollListItem);
        }

        // Rows are ordered by ascending level requirement before they are added to the list.
        _availableScrollListItems.Sort((BoosterScrollListItem a, BoosterScrollListItem b) => {
            return a.levelReq.CompareTo(b.levelReq);
        });

        // Add scroll list items to scroll list
        foreach (BoosterScrollListItem boosterScrollListItem in _availableScrollListItems) {
            UIListItemContainer itemContainer = boosterScrollListItem.GetComponent<UIListItemContainer>();
            scrollList.AddItem(itemContainer);
        }
    }
}

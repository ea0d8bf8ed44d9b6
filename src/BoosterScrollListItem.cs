/*
 * Shows one booster as a row of a selection list, with its name, icon, cost and level lock.
 * ConfigureBoosterScrollListItem stores the booster type, names this component as the select
 * button's scriptWithMethodToInvoke target, and fills in the name and icon. It then calls
 * UpdateCostAndLevelRequirement, which shows either the unlock level with a locked icon and a
 * disabled button, or the cost, the info button and an enabled button. The select handler passes
 * the type to selectBoostersScreen, and the info handler opens the info screen with a callback
 * that goes back one screen.
 */
using UnityEngine;

public class BoosterScrollListItem : MonoBehaviour {
    public SpriteText boosterName;
    public PackedSprite buyCostIcon;
    public ExtendedSpriteText buyCostLabel;
    public SpriteText levelReqText;
    public UIActionBtn selectBoosterButton;
    public PackedSprite boosterIcon;
    public SelectBoostersScreen selectBoostersScreen;
    public UIActionBtn infoButton;
    public int levelReq;

    private bool _selected;
    private BoosterType _boosterType;

    public bool Selected { get; set; }
    public BoosterType BoosterType { get { return _boosterType; } }



    public void ConfigureBoosterScrollListItem(BoosterType boosterType) {
        _selected = false;
        _boosterType = boosterType;
        
        selectBoosterButton.scriptWithMethodToInvoke = this;

        boosterName.Text = Booster.GetFormattedName(_boosterType);
        boosterIcon.PlayAnim(_boosterType.ToString());

        UpdateCostAndLevelRequirement();
    }

    public void UpdateCostAndLevelRequirement() {
        levelReq = Booster.GetLevelRequirement(_boosterType);
        // The item is locked only when the requirement is strictly above the player's total level.
        // A requirement of 5 locks the item at level 4 and unlocks it at level 5.
        if(Booster.GetLevelRequirement(_boosterType) > AppManager.Current.cutiesPlayerProfile.GetTotalLevel()) {
            levelReqText.Text = LocalizationManager.Current.BOOSTER_UNLOCK_AT + " " + levelReq;
            levelReqText.Hide(false);
            buyCostLabel.Hide(true);
            buyCostIcon.Hide(true);
            infoButton.Hide(true);
            boosterIcon.PlayAnim("Locked");
            selectBoosterButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        }
        else {
            levelReqText.Hide(true);
            buyCostLabel.Text = Booster.GetFormattedCost(_boosterType);
            buyCostLabel.Hide(false);
            buyCostIcon.Hide(false);
            infoButton.Hide(false);
            boosterIcon.PlayAnim(_boosterType.ToString());
            selectBoosterButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
        }
    }

    private void ShowBoosterDetails() {
        MenuManager.Current.ShowBoosterInfoScreen(_boosterType, () => {
            GameScreensManager.Current.GoBackInScreens();
        });
    }

    private void SelectBoosterButtonPressed() {
        selectBoostersScreen.TryToSelectBooster(_boosterType, true);
    }
}

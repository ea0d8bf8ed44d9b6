/*
 * Shows a once-per-level level-up modal and pays out that level's bonus. Show decides from the
 * whole-number level and a PlayerPrefs flag whether to show, and calls notShownCallback when it
 * does not. BringInCompleted then grants diamonds or coins while freezing the profile bar at the
 * pre-reward totals. AnimateLevelBonus flies icons and counts the bar up to the new total. GoBack
 * and BringOutCompleted stop the animation and release the profile bar override.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelUpScreen : GameScreen
{
    public SpriteText newLevel;

    public PackedSprite rewardTypeIcon;
    public SpriteText rewardAmount;
    public SpriteText rewardAmountX;
    
    Action _shownCallback;
    Action _notShownCallback;

    void Start()
    {
        panelCaption.Text = LocalizationManager.Current.LEVEL_UP_PANEL_CAPTION;
    }

    public void Show(Action shownCallback, Action notShownCallback)
    {
        _shownCallback = shownCallback;
        _notShownCallback = notShownCallback;

        // The fractional part of the total level is progress toward the next level; floor keeps
        // the whole level, so 4.7 gives 4.
        int newLevelInt = (int) Math.Floor(AppManager.Current.cutiesPlayerProfile.GetTotalLevel());

        // Hide the rewards until we get what reward is set.
        rewardAmount.Hide(true);
        rewardAmountX.Hide(true);
        rewardTypeIcon.Hide(true);


        if (ShouldShowLevelUpScreenForLevel(newLevelInt))
        {
            newLevel.Text = newLevelInt.ToString();
            GameScreensManager.Current.ShowModalScreen(GameScreenType.MenuLevelUp);
            // Marks this level as shown so later calls for the same level skip the modal.
            PlayerPrefs.SetInt("SHOWN_LEVEL_UP_" + newLevelInt, 1);
            SoundManager.Current.Play(GameSounds.LevelUp);
        }
        else
        {
            if (_notShownCallback != null)
                _notShownCallback();
        }
    }

    public override void BringInCompleted()
    {
        int newLevelInt = (int)Math.Floor(AppManager.Current.cutiesPlayerProfile.GetTotalLevel());
        // Give the reward if the player has gained a level and collected the reward from the level up screen.
        LevelUpBonus levelupBonus = GameSettingsManager.Current.GetLevelupBonusForLevel(newLevelInt);
        // Diamonds take precedence, so a bonus with both pays only the diamonds; a bonus with
        // neither shows no reward and animates nothing.
        if (levelupBonus != null)
        {
            if (levelupBonus.diamonds > 0)
            {
                ShowReward(Currencies.Currency.Diamonds, (int)levelupBonus.diamonds);
            }
            else if (levelupBonus.coins > 0)
            {
                ShowReward(Currencies.Currency.Coins, (int)levelupBonus.coins);
            }

            StartCoroutine(AnimateLevelBonus(levelupBonus));
        }
    }

    public override void BringOutCompleted()
    {
        StopAllCoroutines();
        MenuManager.Current.profileBar.StopOverrideProfileBar();
    }

    void ShowReward(Currencies.Currency currency, int reward)
    {
        switch (currency)
        {
            case Currencies.Currency.Diamonds:
                int totalDiamonds = AppManager.Current.cutiesPlayerProfile.GetTotalDiamonds();
                // The bar is frozen at totals read before the reward is added, so it keeps the old
                // amount until AnimateLevelBonus counts it up; OverideProfileBar ignores this if
                // an override is already active.
                MenuManager.Current.profileBar.OverideProfileBar(
                        AppManager.Current.cutiesPlayerProfile.GetTotalCoins(),
                        AppManager.Current.cutiesPlayerProfile.GetTotalLevel(),
                        totalDiamonds);
                AppManager.Current.cutiesPlayerProfile.TryToAddDiamonds(reward);                
                break;
            case Currencies.Currency.Coins:
                int totalCoins = AppManager.Current.cutiesPlayerProfile.GetTotalCoins();
                MenuManager.Current.profileBar.OverideProfileBar(totalCoins,
                        AppManager.Current.cutiesPlayerProfile.GetTotalLevel(),
                        AppManager.Current.cutiesPlayerProfile.GetTotalDiamonds());
                AppManager.Current.cutiesPlayerProfile.TryToAddCoins(reward);
                break;
        }
        rewardTypeIcon.PlayAnim(Currencies.GetCurrencyKeyFromType(currency));
        rewardAmount.Text = StringFormatter.GetThousandFormattedTextWithK(reward);
        rewardAmount.Hide(false);
        rewardAmountX.Hide(false);
        rewardTypeIcon.Hide(false);
    }

    private IEnumerator AnimateLevelBonus(LevelUpBonus levelupBonus)
    {
        if (levelupBonus.diamonds > 0)
        {
            yield return new WaitForSeconds(0.5f);
            // Half the diamonds, truncated, become flying icons: 5 diamonds give 2 icons and 0.2 s
            // of counting.
            int numberOfIcons = (int)(levelupBonus.diamonds * 0.5);
            int endAmount = AppManager.Current.cutiesPlayerProfile.GetTotalDiamonds();
            // The total already includes the reward, so the count runs from total minus bonus up
            // to total; 110 with a bonus of 10 counts from 100 to 110.
            int startAmount = endAmount - (int)levelupBonus.diamonds;
            float incrementTotalTime = numberOfIcons * 0.1f;
            MenuManager.Current.profileBar.OverrideAndIncrementCurrencyOverTime(
                Currencies.Currency.Diamonds, startAmount, endAmount,
                numberOfIcons, rewardTypeIcon.transform.position, 0.6f, incrementTotalTime);
        }
        else if (levelupBonus.coins > 0)
        {
            yield return new WaitForSeconds(0.5f);
            // Coins always fly 16 icons and count over 1.6 s.
            int numberOfIcons = 16;
            int endAmount = AppManager.Current.cutiesPlayerProfile.GetTotalCoins();
            int startAmount = endAmount - (int)levelupBonus.coins;
            float incrementTotalTime = numberOfIcons * 0.1f;
            MenuManager.Current.profileBar.OverrideAndIncrementCurrencyOverTime(
                Currencies.Currency.Coins, startAmount, endAmount,
                numberOfIcons, rewardTypeIcon.transform.position, 0.6f, incrementTotalTime);
        }
    }
    
    public bool ShouldShowLevelUpScreen()
    {
        int newLevelInt = (int) Math.Floor(AppManager.Current.cutiesPlayerProfile.GetTotalLevel());
        return ShouldShowLevelUpScreenForLevel(newLevelInt);
    }

    private bool ShouldShowLevelUpScreenForLevel(int level)
    {
        // With no GameManager, or a whole level equal to the truncated level before the game
        // started, no level was gained.
        if (GameManager.Current == null || level == (int)GameManager.Current.LevelBeforeGameStart)
        {
            return false;
        }

        int shown = PlayerPrefs.GetInt("SHOWN_LEVEL_UP_" + level, 0);
        // Levels 1 and below count as already shown.
        if (level <= 1) {
            shown = 1;
        }
        return shown == 0;
    }

    // This method is hooked to the onClick event of the back button in the screen.
    void GoBack()
    {
        // Stops a pending AnimateLevelBonus and releases the bar back to live totals before
        // handing control back.
        StopAllCoroutines();
        MenuManager.Current.profileBar.StopOverrideProfileBar();
        if (_shownCallback != null) _shownCallback();
    }
}

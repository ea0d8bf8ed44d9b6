/*
 * Shows the results of a finished match and plays the reward count-up. SetScore works out the
 * coins and XP earned from the score, fills the labels and picks a tip. The first bring-in after
 * SetScore rewinds the profile bar to its pre-match coins and level. It then runs a coroutine that
 * pulses the score, counts coins and then level into the bar, and finally offers the level-up
 * screen. Leaving the screen or opening a modal stops the coroutine and releases the profile bar
 * override. LoadMenu and Replay ignore repeated presses and go through the level-up screen before
 * leaving.
 */
using UnityEngine;
using System;
using System.Collections;

public class GameOverModal : GameScreen {

    public ExtendedSpriteText scoreText;
    public ExtendedSpriteText coinsText;
    public ExtendedSpriteText xpText;
    public PackedSprite xpIcon;
    public PackedSprite coinIcon;
    public SpriteText tipText;
    public UIActionBtn playButton;

    public LevelUpScreen levelUpScreen;

    private int _score;
    private int _newCoins;
    private int _newXp;
    private double _levelGained;
    private double _startLevelWhenMatchStarted;
    private bool _haveRunAnimation;
    private bool _havePushedPlayButton;

    /// <summary>
    /// Registering here lets GameScreensManager find the level-up screen by its type; a second
    /// registration of the same instance is ignored.
    /// </summary>
    private void Start() {
        GameScreensManager.Current.RegisterScreen(this.levelUpScreen);
    }

    /// <summary>
    /// Computes and shows the rewards for a finished match, and clears the animation flag so the
    /// next BringInCompleted plays the count-up once. XP uses the profile's current total level
    /// both to pick the config and inside the formula, and is floored, so 12.9 becomes 12.
    /// </summary>
    public void SetScore(int score, double startLevelWhenMatchStarted) {
        this._score = score;
        this._startLevelWhenMatchStarted = startLevelWhenMatchStarted;

        this._newCoins = GameSettingsManager.Current.GetCoinsEarnedBasedOnScore(this._score);
        ExperienceConfig experienceConfig = GameSettingsManager.Current.GetExperienceConfigForLevel(AppManager.Current.cutiesPlayerProfile.GetTotalLevel());
        this._newXp = Mathf.FloorToInt( experienceConfig.GetXPForScore(AppManager.Current.cutiesPlayerProfile.GetTotalLevel(), this._score) );

        this.coinsText.Text = this._newCoins.ToString();
        this.xpText.Text = this._newXp.ToString();

        this.scoreText.Text = StringFormatter.GetThousandFormattedText(this._score);

        this.tipText.Text = GameSettingsManager.Current.GetRandomTip();

        this._haveRunAnimation = false;
    }

    public override void BringInCompleted() {
        // Cleared on every bring-in so the menu and replay actions work again after returning to
        // this screen.
        this._havePushedPlayButton = false;

        if (!this._haveRunAnimation) {
            this._haveRunAnimation = true;
            // The profile total is taken to already include this match's coins, so a total of 1500
            // with 300 earned starts the bar at 1200.
            int oldCoins = (AppManager.Current.cutiesPlayerProfile.GetTotalCoins() - this._newCoins);

            MenuManager.Current.profileBar.OverideProfileBar(oldCoins, this._startLevelWhenMatchStarted, AppManager.Current.cutiesPlayerProfile.GetTotalDiamonds());
            GameScreensManager.Current.ShowProfileBar(0.5f);

            StartCoroutine(this.UpdateLabelsCR(oldCoins, this._score, AppManager.Current.cutiesPlayerProfile.GetTotalCoins(), this._newXp));
        }
        else {
            this.coinsText.Text = this._newCoins.ToString();
            this.xpText.Text = this._newXp.ToString();
        }
    }

    public override void BringOutCompleted() {
        this.StopIncrement();
    }

    public override void StopStuffWhenMovingToModal() {
        this.StopIncrement();
    }

    /// <summary>
    /// Runs the reward sequence on a fixed timeline, with icon counts scaled by score. A score of
    /// 60000 gives ceil(2.4) = 3 coin icons over 0.3 s and ceil(1.71) = 2 XP icons over 0.2 s, each
    /// followed by one more second; a score of 0 gives no icons and zero count time.
    /// </summary>
    private IEnumerator UpdateLabelsCR(int oldCoins, int score, int newCoins, int xpForScore) {
        yield return new WaitForSeconds(0.7f);

        SoundManager.Current.Play(GameSounds.Pulsating);

        this.scoreText.SetTextAndPulsate(StringFormatter.GetThousandFormattedText(score), true);

        yield return new WaitForSeconds(1f);

        int numberOfCoinIcons = Mathf.CeilToInt(score / 25000f);
        float incrementCoinTotalTime = numberOfCoinIcons * 0.1f;

        MenuManager.Current.profileBar.OverrideAndIncrementCurrencyOverTime(Currencies.Currency.Coins, oldCoins, newCoins, numberOfCoinIcons, this.coinIcon.transform.position, 0.6f, incrementCoinTotalTime);

        yield return new WaitForSeconds(incrementCoinTotalTime + 1f);

        //XP
        int numberOfXPIcons = Mathf.CeilToInt(score / 35000f);
        float incrementXPTotalTime = numberOfXPIcons * 0.1f;

        MenuManager.Current.profileBar.OverrideAndIncrementCurrencyOverTime(Currencies.Currency.Level, this._startLevelWhenMatchStarted, AppManager.Current.cutiesPlayerProfile.GetTotalLevel(), numberOfXPIcons, this.xpIcon.transform.position, 0.6f, incrementXPTotalTime);

        yield return new WaitForSeconds(incrementXPTotalTime + 1f);

        // Only a shown level-up screen leads back; with no not-shown callback, this modal
        // otherwise stays open.
        this.TryToShowLevelUpScreen(delegate {
            GameScreensManager.Current.GoBackInScreens();
        }, null);
    }

    private void TryToShowLevelUpScreen(Action shownCallback, Action notShownCallback) {
        // Stopping first ends any count-up still running, for example after a mid-sequence button
        // press, and hands the profile bar back before the level-up check.
        this.StopIncrement();

        if (this.levelUpScreen.ShouldShowLevelUpScreen()) {
            this.levelUpScreen.Show(shownCallback, notShownCallback);
        }
        else if (notShownCallback != null) {
            notShownCallback.Invoke();
        }
    }

    private void StopIncrement() {
        this.StopAllCoroutines();
        MenuManager.Current.profileBar.StopOverrideProfileBar();
    }

    private void LoadMenu() {
        // The flag ignores repeated presses until the next bring-in; the menu loads whether or not
        // the level-up screen appears.
        if (!this._havePushedPlayButton) {
            this._havePushedPlayButton = true;

            this.TryToShowLevelUpScreen(delegate {
                GameManager.Current.LoadMenu();
            }, delegate {
                GameManager.Current.LoadMenu();
            });
        }
    }

    private void Replay() {
        if (!this._havePushedPlayButton) {
            this._havePushedPlayButton = true;

            this.TryToShowLevelUpScreen(delegate {
                // Below the lowest booster level, a replay after levelling up goes back and
                // replays instead of opening the booster info.
                if (AppManager.Current.cutiesPlayerProfile.GetTotalLevel() < GameSettingsManager.Current.GetLowestBoosterLevel()) {
                    GameScreensManager.Current.GoBackInScreens();
                    GameManager.Current.Replay();
                }
                else {
                    MenuManager.Current.ShowBoosterInfoUnlockedScreen(delegate {
                        GameManager.Current.Replay();
                    });
                }
            }, delegate {
                MenuManager.Current.ShowBoosterInfoUnlockedScreen(delegate {
                    GameManager.Current.Replay();
                });
            });
        }
    }
}

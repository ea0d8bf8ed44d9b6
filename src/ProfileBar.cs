/*
 * Keeps the profile bar's coins, diamonds, level, level progress and energy displays in step with
 * the player profile, refreshing when an EnergyBought or CutiesPlayerProfileUpdated message
 * arrives. Reward screens can switch it into an override mode through OverideProfileBar or
 * OverrideAndIncrementCurrencyOverTime. In that mode live refreshes are skipped and the shown
 * values are frozen or animated instead: icons fly along a curve while the matching counter steps
 * toward its end value. StopOverrideProfileBar ends the mode, cancels this bar's coroutines and
 * redraws from the profile; until it runs, live updates stay blocked.
 */
using System;
using System.Collections;
using UnityEngine;

public class ProfileBar : GameScreen
{
    private const string LAST_KNOWN_PROFILE_KEY = "LAST_KNOWN_PROFILE";

    public ScreenAnchor profileBarPlacer;

    public IconCurveAnimation xpCurveAnimation;
    public IconCurveAnimation coinsCurveAnimation;
    public IconCurveAnimation diamondsCurveAnimation;

    public Transform levelIconEndCurvePosition;
    public Transform coinsIconEndCurvePosition;
    public Transform diamondsIconEndCurvePosition;
    
    public SpriteText levelText;
    public ExtendedSpriteText levelProgressText;
    public ExtendedSpriteText coinsText;
    public ExtendedSpriteText diamondsText;
    public PowerBar levelBar;
    public EnergyBar energyBar;
    
    /// <summary>
    /// True while shown values are frozen or animating; UpdateProfileBar and any further
    /// OverideProfileBar call do nothing while it is set.
    /// </summary>
    private bool _overrideProfileBar;
    /// <summary>
    /// Level captured by OverideProfileBar; SetOverrideLevelProgressOverTimeCR starts its steps
    /// from here.
    /// </summary>
    private double _levelOverriddenTo;

    private void OnEnable()
    {
        // Subscribed on every enable and removed on every disable, so a disabled bar receives no
        // refreshes.
        Messenger.AddListener("EnergyBought", OnEnergyBought);
        Messenger.AddListener("CutiesPlayerProfileUpdated", OnCutiesPlayerProfileUpdated);
    }

    private void OnDisable()
    {
        Messenger.RemoveListener("EnergyBought", OnEnergyBought);
        Messenger.RemoveListener("CutiesPlayerProfileUpdated", OnCutiesPlayerProfileUpdated);
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
    }

    private void OnEnergyBought()
    {
        UpdateProfileBar();
    }

    private void OnCutiesPlayerProfileUpdated()
    {
        UpdateProfileBar();
    }

    private void Start()
    {
        // The bar only ever holds the fractional level progress, in the range 0 to 1.
        levelBar.SetMaximum(1f);
        UpdateProfileBar(false);
    }

    public void OverrideAndIncrementCurrencyOverTime(Currencies.Currency currency, double startAmount, double endAmount, int numberOficons,
        Vector3 startPosition, float iconAnimationTime, float incrementTotalTime)
    {
        StartCoroutine(OverrideAndIncrementCurrencyOverTimeCR(currency, startAmount, endAmount, numberOficons,
            startPosition, iconAnimationTime, incrementTotalTime));
    }

    private IEnumerator OverrideAndIncrementCurrencyOverTimeCR(Currencies.Currency currency, double startAmount, double endAmount, int numberOficons,
        Vector3 startPosition, float iconAnimationTime, float incrementTotalTime)
    {
        // Equal amounts do nothing and leave the override flag untouched.
        if (startAmount != endAmount)
        {
            _overrideProfileBar = true;

            IconCurveAnimation curveAnimation = null;
            ExtendedSpriteText profileCurrencyText = null;
            GameSounds curveSound = GameSounds.None;
            switch (currency)
            {
                case Currencies.Currency.Coins:
                    curveAnimation = coinsCurveAnimation;
                    profileCurrencyText = coinsText;
                    // The curve ends at the x and y of the matching icon, keeping the animation's
                    // own z.
                    curveAnimation.endPoint.position = new Vector3(coinsIconEndCurvePosition.position.x,
                        coinsIconEndCurvePosition.position.y,
                        coinsCurveAnimation.endPoint.position.z);
                    curveSound = GameSounds.Coin;

                    break;
                case Currencies.Currency.Diamonds:
                    curveAnimation = diamondsCurveAnimation;
                    profileCurrencyText = diamondsText;
                    curveAnimation.endPoint.position = new Vector3(diamondsIconEndCurvePosition.position.x,
                        diamondsIconEndCurvePosition.position.y,
                        diamondsCurveAnimation.endPoint.position.z);
                    curveSound = GameSounds.Coin;
                    break;
                case Currencies.Currency.Level:
                    curveAnimation = xpCurveAnimation;
                    profileCurrencyText = levelProgressText;
                    curveAnimation.endPoint.position = new Vector3(levelIconEndCurvePosition.position.x,
                        levelIconEndCurvePosition.position.y,
                        xpCurveAnimation.endPoint.position.z);
                    curveSound = GameSounds.Stars;
                    break;
            }

            // A currency outside the three cases leaves these null and skips the animation.
            if (curveAnimation != null && profileCurrencyText != null)
            {
                curveAnimation.startPoint.position = startPosition;
                curveAnimation.animationTime = iconAnimationTime;

                if (currency == Currencies.Currency.Level)
                {
                    // For level, the bar jumps to startAmount right away.
                    SetLevelProgress(startAmount);
                }

                // Counting starts after iconAnimationTime, when the first icon lands; level steps
                // begin from _levelOverriddenTo, not from startAmount.
                InvokeUtility.RunActionDelayed(() =>
                {
                    switch (currency)
                    {
                        case Currencies.Currency.Coins:
                        case Currencies.Currency.Diamonds:
                            profileCurrencyText.SetAndIncrementIntOverTime((int)startAmount, (int)endAmount, incrementTotalTime);
                            break;
                        case Currencies.Currency.Level:
                            SetOverrideLevelProgressOverTime(endAmount, numberOficons, incrementTotalTime);
                            break;
                    }
                }, iconAnimationTime, this);

                // Icons launch 0.1 s apart; from LevelUpScreen with 16 icons and 0.6 s flights,
                // launches end at 1.5 s and the last lands at 2.1 s, while counting runs from 0.6
                // s to 2.2 s.
                for (int i = 0; i < numberOficons; i++)
                {
                    curveAnimation.DoAnimation();
                    if (curveSound != GameSounds.None)
                    {
                        SoundManager.Current.Play(curveSound);
                    }
                    yield return new WaitForSeconds(0.1f);
                }
            }
        }
    }

    public void RunEnergyAnimation(Transform endPoint, float animationTime)
    {
        energyBar.RunEnergyAnimation(endPoint, animationTime);
    }

    public void UpdateProfileBar()
    {
        UpdateProfileBar(true);
    }

    public void OverideProfileBar(int coins, double level, int diamonds)
    {
        // Only the first call takes effect; later calls are ignored until StopOverrideProfileBar
        // clears the flag.
        if (!_overrideProfileBar)
        {
            _overrideProfileBar = true;

            coinsText.Text = StringFormatter.GetThousandFormattedTextWithK(coins);
            diamondsText.Text = StringFormatter.GetThousandFormattedTextWithK(diamonds);

            _levelOverriddenTo = level;
            SetLevelProgress(level);
        }
    }

    public void StopOverrideProfileBar()
    {
        // The curve animations are stopped whether or not an override is active.
        xpCurveAnimation.StopAndDestroy();
        coinsCurveAnimation.StopAndDestroy();
        diamondsCurveAnimation.StopAndDestroy();

        if (_overrideProfileBar)
        {
            // The flag is cleared before the redraw, which is skipped while it is set;
            // StopAllCoroutines also cancels this bar's icon and level-step coroutines.
            _overrideProfileBar = false;
            StopAllCoroutines();
            UpdateProfileBar(false);
        }
    }

    public void UpdateProfileBar(bool pulsate)
    {
        // While overriding, live values are not drawn; otherwise coins show the total minus
        // reserved coins.
        if (!_overrideProfileBar)
        {
            energyBar.UpdateEnergyBar();

            if (pulsate)
            {
                coinsText.SetTextAndPulsate(
                    StringFormatter.GetThousandFormattedTextWithK(AppManager.Current.cutiesPlayerProfile.GetTotalCoinsMinusReserved()), false);
                diamondsText.SetTextAndPulsate(
                    StringFormatter.GetThousandFormattedTextWithK(AppManager.Current.cutiesPlayerProfile.GetTotalDiamonds()), false);
            }
            else
            {
                coinsText.Text = StringFormatter.GetThousandFormattedTextWithK(AppManager.Current.cutiesPlayerProfile.GetTotalCoinsMinusReserved());
                diamondsText.Text = StringFormatter.GetThousandFormattedTextWithK(AppManager.Current.cutiesPlayerProfile.GetTotalDiamonds());
            }

            SetLevelProgress(AppManager.Current.cutiesPlayerProfile.GetTotalLevel());
        }
    }

    private void SetLevelProgress(double currentLevel)
    {
        // Example: 12.375 shows level 12, progress 37% (truncated from 37.5) and a bar at 0.375.
        int levelFullAmount = (int)Math.Floor(currentLevel);
        levelText.Text = StringFormatter.GetThousandFormattedTextWithK(levelFullAmount);
        double levelDecimal = currentLevel - levelFullAmount;
        int levelDecimalPercent = (int)(levelDecimal * 100);
        levelProgressText.Text = levelDecimalPercent + "%";
        levelBar.SetPower((float)levelDecimal);
    }

    public void SetOverrideLevelProgressOverTime(double finalLevel, int numberOfSteps, float totalTime)
    {
        if (_overrideProfileBar)
        {
            // Level stepping runs only during an override.
            StartCoroutine(SetOverrideLevelProgressOverTimeCR(finalLevel, numberOfSteps, totalTime));
        }
    }

    private IEnumerator SetOverrideLevelProgressOverTimeCR(double finalLevel, int numberOfSteps, float totalTime)
    {
        double totalLevelAmount = finalLevel - _levelOverriddenTo;
        // Steps are linear: going from 4.5 to 5.1 in 6 steps adds 0.1 per step, waiting totalTime
        // / 6 between steps; with zero steps the loop never runs.
        double levelPerStep = totalLevelAmount / numberOfSteps;
        double currentLevel = _levelOverriddenTo;
        float timePerStep = totalTime / numberOfSteps;

        for (int i = 0; i < numberOfSteps; i++)
        {
            // Ends early once StopOverrideProfileBar clears the flag.
            if (!_overrideProfileBar)
            {
                break;
            }

            currentLevel += levelPerStep;
            // Overshoot from accumulated rounding is clamped to finalLevel, which ends the loop.
            if (currentLevel > finalLevel)
            {
                currentLevel = finalLevel;
                SetLevelProgress(currentLevel);
                break;
            }
            SetLevelProgress(currentLevel);

            yield return new WaitForSeconds(timePerStep);
        }
    }
}

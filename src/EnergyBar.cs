/*
 * Draws the player's energy as a row of slots, with a text for any energy beyond the slot count.
 * It also runs two countdowns that tick once a second: the time until the next energy and the time
 * left on a pass. While the component is enabled, Messenger events call UpdateEnergyBar and the
 * two Update...Running methods. Those methods compare the profile with the _countdownIsRunning and
 * _passCountdownIsRunning flags, and start or stop the matching coroutine and labels only when the
 * state changes. Coroutines are started by name, so StopCoroutine with the same name can end them.
 * The energy countdown runs only without a valid pass and below maxGeneratedEnergy; the pass
 * countdown runs only with a valid pass.
 */
using UnityEngine;
using System.Collections;
using System;

public class EnergyBar : MonoBehaviour {
    public EnergySlot[] energySlots;
    public ExtendedSpriteText energyText;
    public IconCurveAnimation energyCurveAnimation;
    public SpriteText nextEnergyInTime;
    public SpriteText moreInEnergyLabel;
    public PackedSprite passActiveSprite;
    public SpriteText passActiveCountdown;

    private bool _countdownIsRunning;
    private bool _passCountdownIsRunning;

    void OnEnable() {
        Messenger<int>.AddListener("EnergyGenerated", OnEnergyGenerated);
        Messenger<int>.AddListener("EnergyUsed", OnEnergyUsed);
        Messenger.AddListener("EnergyBought", OnEnergyBought);
        Messenger.AddListener("CutiesPlayerProfileUpdated", OnCutiesPlayerProfileUpdated);
        // Deactivation stops the countdowns while their flags stay set, so they start again here.
        if(_countdownIsRunning) StartCoroutine("UpdateCountdownTime");
        if(_passCountdownIsRunning) StartCoroutine("UpdatePassCountdownTime");
    }

    void OnDisable() {
        Messenger<int>.RemoveListener("EnergyGenerated", OnEnergyGenerated);
        Messenger<int>.RemoveListener("EnergyUsed", OnEnergyUsed);
        Messenger.RemoveListener("EnergyBought", OnEnergyBought);
        Messenger.RemoveListener("CutiesPlayerProfileUpdated", OnCutiesPlayerProfileUpdated);
        StopCoroutine("UpdateCountdownTime");
        StopCoroutine("UpdatePassCountdownTime");
    }

    void OnDestroy() {
        StopAllCoroutines();
    }


    /// <summary>
    /// The passed value is not used; the total is read again from the profile.
    /// </summary>
    private void OnEnergyGenerated(int newEnergy) {
        UpdateEnergyBar();
        UpdateCoundownBarRunning();
    }

    private void OnEnergyUsed(int newEnergy) {
        UpdateEnergyBar();
        UpdateCoundownBarRunning();
    }

    private void OnEnergyBought() {
        UpdateCoundownBarRunning();
        UpdatePassCountdownBarRunning();
    }

    private void OnCutiesPlayerProfileUpdated() {
        UpdateCoundownBarRunning();
        UpdatePassCountdownBarRunning();
    }

    void Start() {
        moreInEnergyLabel.Text = LocalizationManager.Current.ENERGY_MORE_IN;
        // Both flags are cleared and every countdown label is hidden, so the two calls below start
        // from a stopped, hidden state and show only what applies.
        _countdownIsRunning = false;
        _passCountdownIsRunning = false;
        nextEnergyInTime.Hide(true);
        moreInEnergyLabel.Hide(true);
        passActiveSprite.Hide(true);
        passActiveCountdown.Hide(true);

        UpdateCoundownBarRunning();
        UpdatePassCountdownBarRunning();
    }

    public void UpdateEnergyBar() {
        int totalEnergy = AppManager.Current.cutiesPlayerProfile.GetTotalEnergy();
        for(int i = 0; i < energySlots.Length; i++) {
            // Slots below the total are full. With 5 slots and 3 energy, slots 0 to 2 are full and
            // slots 3 and 4 are empty.
            if(i < totalEnergy)
                energySlots[i].SetFull();
            else
                energySlots[i].SetEmpty();
        }

        // This is the energy past the slot count. 7 energy on 5 slots gives 2, shown as "+" plus
        // the formatted 2. At or below the slot count the value is 0 and the text hides.
        int extraEnergy = Mathf.Clamp(totalEnergy - energySlots.Length, 0, totalEnergy);
        if(extraEnergy > 0) {
            energyText.Text = "+" + StringFormatter.GetThousandFormattedTextWithK(extraEnergy) + " EXTRA ENERGY";
            energyText.Hide(false);
        }
        else {
            energyText.Hide(true);
        }
    }

    public void RunEnergyAnimation(Transform endPoint, float animationTime) {
        int totalEnergy = AppManager.Current.cutiesPlayerProfile.GetTotalEnergy();
        if(totalEnergy >= 0 && energySlots.Length > 0) {
            Vector3 startPoint = energySlots[energySlots.Length - 1].transform.position;
            // The curve starts at the first empty slot while there is another slot after it, and
            // otherwise at the last slot. With 5 slots, 2 energy starts at slot 2 and 4 energy
            // starts at slot 4.
            if(totalEnergy + 1 < energySlots.Length) {
                startPoint = energySlots[totalEnergy].transform.position;
            }

            energyCurveAnimation.animationTime = animationTime;
            energyCurveAnimation.startPoint.position = startPoint;
            // The end point keeps the start's z so the curve runs at one depth.
            energyCurveAnimation.endPoint.position = new Vector3(endPoint.position.x, endPoint.position.y, energyCurveAnimation.startPoint.position.z);
            energyCurveAnimation.DoAnimation();
        }
    }

    private void UpdatePassCountdownBarRunning() {
        if(AppManager.Current.cutiesPlayerProfile.HaveValidPass() && !_passCountdownIsRunning) {
            _passCountdownIsRunning = true;
            StartCoroutine("UpdatePassCountdownTime");

            if(passActiveSprite.IsHidden()) {            
                passActiveSprite.Hide(false);
                passActiveCountdown.Hide(false);
            }
        
        }
        else if(!AppManager.Current.cutiesPlayerProfile.HaveValidPass() && _passCountdownIsRunning) {
            _passCountdownIsRunning = false;
            StopCoroutine("UpdatePassCountdownTime");
            
            if(!passActiveSprite.IsHidden()) {
                passActiveSprite.Hide(true);
                passActiveCountdown.Hide(true);
            }
            // With the pass gone the energy countdown may need to run, so it is checked again.
            UpdateCoundownBarRunning();
        }

    }

    private void UpdateCoundownBarRunning() {
        int totalEnergy = AppManager.Current.cutiesPlayerProfile.GetTotalEnergy();
        if(AppManager.Current.cutiesPlayerProfile.HaveValidPass() || totalEnergy >= GameSettingsManager.Current.GetActiveGameSettings().maxGeneratedEnergy) {
            if(_countdownIsRunning) {
                StopCoroutine("UpdateCountdownTime");
                _countdownIsRunning = false;
            }
            
            if(!nextEnergyInTime.IsHidden()) {
                nextEnergyInTime.Hide(true);
                moreInEnergyLabel.Hide(true);
            }
        }
        else if(!AppManager.Current.cutiesPlayerProfile.HaveValidPass() && totalEnergy < GameSettingsManager.Current.GetActiveGameSettings().maxGeneratedEnergy) {
            if(!_countdownIsRunning) {
                StartCoroutine("UpdateCountdownTime");
                _countdownIsRunning = true;                
            }
            
            if(nextEnergyInTime.IsHidden()) {
                nextEnergyInTime.Hide(false);
                moreInEnergyLabel.Hide(false);
            }
        }
    }

    IEnumerator UpdateCountdownTime() {
        yield return null;
        while(true) {
            // The remaining time becomes a DateTime only so it can be formatted. Only minutes and
            // seconds show, so 3 min 7 s reads 03:07 and 1 h 5 min would read 05:00.
            DateTime timeLeft = new DateTime(EnergyManager.Current.GetTimeLeftUntilEnergy().Ticks);
            nextEnergyInTime.Text = timeLeft.ToString("mm:ss");
            yield return new WaitForSeconds(1.0f);
        }
    }

    IEnumerator UpdatePassCountdownTime() {
        yield return null;
        while(true) {
            TimeSpan timeLeftOnPass = AppManager.Current.cutiesPlayerProfile.GetTicksLeftOnPass();
            // Above 2 days the days are rounded up, so 2.3 days reads 3 DAYS. Above 2 hours the
            // hours are rounded up, so 5.2 hours reads 6 HOURS.
            if(timeLeftOnPass.TotalDays > 2.0d) {
                passActiveCountdown.Text = ((int)Math.Ceiling(timeLeftOnPass.TotalDays)).ToString() + " " + LocalizationManager.Current.DAYS;
            }
            else if(timeLeftOnPass.TotalHours > 2.0d) {
                 passActiveCountdown.Text = ((int)Math.Ceiling(timeLeftOnPass.TotalHours)).ToString() + " " + LocalizationManager.Current.HOURS;
            }
            else if(timeLeftOnPass.TotalHours > 1.0d) {
                // Between one and two hours, rounding up would also give 2, so the text is fixed.
                passActiveCountdown.Text = 2 + " " + LocalizationManager.Current.HOUR;
            }
            else if(timeLeftOnPass.TotalSeconds >= 0.0d) {
                passActiveCountdown.Text = string.Format("{0:D2}:{1:D2}", timeLeftOnPass.Minutes, timeLeftOnPass.Seconds);
            }
            else {
                // On negative time, the running check stops this coroutine once the profile no
                // longer reports a valid pass.
                UpdatePassCountdownBarRunning();
            }

            yield return new WaitForSeconds(1.0f);
        }
    }
}

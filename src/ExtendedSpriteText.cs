/*
 * Extends SpriteText with two effects: a scale pulse that grows to pulsateSize and shrinks back
 * when the text changes, and a coroutine that counts a number up from an old value to a new one.
 * Setting Text cancels any running count. The count writes base.Text directly so that it does not
 * cancel itself.
 */
using UnityEngine;
using System.Collections;

public class ExtendedSpriteText : SpriteText {

    public float pulsateSize;
    public float pulsateSpeed;

    private Vector3 _originalScale;
    private bool _pulsateIsRunning;

    void Start() {
        // Captured before any pulse runs and used as the shrink target.
        _originalScale = transform.localScale;
        base.Start();
    }

    public string Text {
        get { return base.Text; }
        set {
            StopAllCoroutines();
            base.Text = value;
        }
    }

    public void SetTextAndPulsate(string txt, bool force) {
        // Without force, unchanged text returns early with no pulse.
        if (!force && txt == Text) return;
        StopAllCoroutines();

        Text = txt;
        // The flag is set when the grow step starts and cleared when the shrink step ends. A
        // change in mid-pulse therefore updates the text without starting a second pulse.
        if (!_pulsateIsRunning) {
            AnimateScale.Do(this.gameObject, 
                            EZAnimation.ANIM_MODE.To, 
                            new Vector3(pulsateSize, pulsateSize, pulsateSize), 
                            EZAnimation.quarticOut, 
                            pulsateSpeed * 0.5f, 
                            0.0f, 
                            delegate(EZAnimation anim) {
                                _pulsateIsRunning = true;
                            }, 
                            delegate(EZAnimation anim) {
                                // Each step takes half of pulsateSpeed, so a whole pulse lasts
                                // pulsateSpeed seconds.
                                AnimateScale.Do(this.gameObject, 
                                                EZAnimation.ANIM_MODE.To, 
                                                _originalScale, 
                                                EZAnimation.quarticOut, 
                                                pulsateSpeed * 0.5f, 
                                                0.0f, 
                                                null, 
                                                delegate(EZAnimation anim2) {
                                                    _pulsateIsRunning = false;
                                                    transform.localScale = _originalScale;
                                                });
                            }
            );
        }
    }

    public void SetAndIncrementIntOverTime(int oldValue, int newValue, float totalTime) {
        StopAllCoroutines();
        StartCoroutine(SetAndIncrementTextOverTimeCR(newValue, oldValue, totalTime));
    }

    private IEnumerator SetAndIncrementTextOverTimeCR(int newValue, int oldValue, float totalTime) {
        float endTime = Time.time + totalTime;
        float timeLeft = endTime - Time.time;
        // Counting from 1000 to 2000 over 2 s, at 0.5 s progress is 0.25 and 1250 is shown. Lerp
        // clamps its factor, so the last pass shows newValue. If totalTime is 0 the loop never
        // runs and the text is left unchanged.
        float progress = 1 - (timeLeft / totalTime);
        while (timeLeft > 0) {
            timeLeft = endTime - Time.time;
            progress = 1 - (timeLeft / totalTime);
            
            base.Text = StringFormatter.GetThousandFormattedTextWithK((int)Mathf.Lerp(oldValue, newValue, progress));
                        
            yield return new WaitForEndOfFrame();
        }
    }


}

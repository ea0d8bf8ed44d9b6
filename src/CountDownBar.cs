/*
 * Switches a bar between two displays: a live countdown to the end of the current week, counted in
 * UTC with the week ending on Sunday, and the player's all-time high score. ShowCountDownBar
 * starts the UpdateTime coroutine, which recomputes the time left once a second and writes days,
 * hours, minutes and seconds into their labels. HideCoundDownBar stops the coroutine and shows the
 * high score again. The _visible flag makes a repeated call to either method do nothing, and a
 * profile update message rewrites the high score text.
 */
using UnityEngine;
using System.Collections;
using System;

public class CountDownBar : MonoBehaviour {
    public PackedSprite countDownCaption;
    public SpriteText daysLabel;
    public SpriteText hoursLabel;
    public SpriteText minsLabel;
    public SpriteText secsLabel;
    public SpriteText offlineHighscoreCaption;
    public SpriteText offlineHighscoreText;

    private bool _visible;

    void OnEnable() {
        Messenger.AddListener("CutiesPlayerProfileUpdated", OnCutiesPlayerProfileUpdated);
    }

    void OnDisable() {
        Messenger.RemoveListener("CutiesPlayerProfileUpdated", OnCutiesPlayerProfileUpdated);
    }

    private void OnCutiesPlayerProfileUpdated() {
        // The high score labels are hidden while the countdown shows, so their text is refreshed
        // only while they are visible.
        if(!_visible) {
            offlineHighscoreText.Text = StringFormatter.GetThousandFormattedText(AppManager.Current.cutiesPlayerProfile.AllTimeHighScore);
        }
    }

	// Use this for initialization
	void Start () {
        offlineHighscoreText.Text = StringFormatter.GetThousandFormattedText(AppManager.Current.cutiesPlayerProfile.AllTimeHighScore);
	}
	
	public void ShowCountDownBar() {
        if(!_visible) {
            // Stops any earlier UpdateTime loop so that only one loop writes the labels.
            StopAllCoroutines();
            StartCoroutine(UpdateTime());
            offlineHighscoreCaption.Hide(true);
            offlineHighscoreText.Hide(true);
            countDownCaption.Hide(false);
            daysLabel.Hide(false);
            hoursLabel.Hide(false);
            minsLabel.Hide(false);
            secsLabel.Hide(false);
            _visible = true;
        }
	}

    public void HideCoundDownBar() {
        if(_visible) {
            countDownCaption.Hide(true);
            daysLabel.Hide(true);
            hoursLabel.Hide(true);
            minsLabel.Hide(true);
            secsLabel.Hide(true);
            offlineHighscoreCaption.Hide(false);
            offlineHighscoreText.Hide(false);
            StopAllCoroutines();
            _visible = false;
        }
    }

    IEnumerator UpdateTime() {
        while(true) {
            DateTime today = DateTime.UtcNow;
            // GetLastDateOfWeek returns the next date with this weekday, the week's last day.
            DateTime lastDayOfWeek = GetLastDateOfWeek(today, DayOfWeek.Sunday);
            // Moves from midnight of that Sunday to 23:59:59 UTC. On a Wednesday at 10:00:00 UTC
            // this leaves 4 days 13 h 59 min 59 s. On a Sunday the target is the same day.
            lastDayOfWeek = lastDayOfWeek.AddHours(23);
            lastDayOfWeek = lastDayOfWeek.AddMinutes(59);
            lastDayOfWeek = lastDayOfWeek.AddSeconds(59);
            TimeSpan ts = lastDayOfWeek.Subtract(today);
            int days = ts.Days;
            int hours = ts.Hours;
            int mins = ts.Minutes;
            int secs = ts.Seconds;

            daysLabel.Text = days.ToString();
            hoursLabel.Text = hours.ToString();
            minsLabel.Text = mins.ToString();
            secsLabel.Text = secs.ToString();

            yield return new WaitForSeconds(1.0f);
        }
    }

    public DateTime GetLastDateOfWeek(DateTime dayInWeek, DayOfWeek lastDay) {
        DateTime lastDayInWeek = dayInWeek.Date;
        while(lastDayInWeek.DayOfWeek != lastDay)
            lastDayInWeek = lastDayInWeek.AddDays(1);

        return lastDayInWeek;
    }

    void OnDestroy() {
        StopAllCoroutines();
    }
}

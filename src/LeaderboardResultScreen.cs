/*
 * Shows last week's leaderboard result as a modal, at most once per week and never during the
 * install week. Show builds a week key, checks and records PlayerPrefs flags, then fetches last
 * week's scores. The success callback sorts them, places up to four rows on the fixed
 * leaderboardPositions slots through AddItem, and shows the modal. BringInCompleted then reveals
 * each row's image and faded background.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LeaderboardResultScreen : GameScreen
{
    private List<ScoreLeaderboardItem> _listItems = new List<ScoreLeaderboardItem>();

    public GameObject leaderboardRowPrefab;
    public Transform[] leaderboardPositions;

    private int _lastKnownPlayerPlacement;

    void Start()
    {
        panelCaption.Text = LocalizationManager.Current.LEADERBOARD_WEEK_RESULTS_CAPTION;
    }

    public void Show()
    {
        // Setting this true skips both the install-week guard and the once-per-week flag.
        bool debugAlwaysShow = false;
        DateTime dtAmerica = DateTime.UtcNow;
        // The week number is taken two hours behind UTC; year and week are joined without padding,
        // so weeks 7 and 17 end the key in 7 and 17.
        dtAmerica = dtAmerica.AddHours(-2);
        string week = dtAmerica.Year.ToString() + dtAmerica.WeekNumber().ToString();
        // The default "-1" means no install week has been stored yet.
        string installWeek = PlayerPrefs.GetString("INSTALL_WEEK_OF_APP", "-1");
        // Guard so that player don't see the result screen at his / hers first week out
        // In the awesome case when the player plays on the week change over we don't want the current 
        // week's results to show so create a key that is stable for the entire week and show the result
        // screen with last week's data.
        if (!debugAlwaysShow && installWeek == "-1")
        {
            // First time, set and return and get out.
            PlayerPrefs.SetString("INSTALL_WEEK_OF_APP", week);
            PlayerPrefs.Save();
            return;
        }
        else if (!debugAlwaysShow && installWeek == week)
        {
            // Still the install week: nothing is shown and no flag is set.
            return;
        }

        // Keyed by year and week number, like the install week.
        string key = "SHOWN_LEADERBOARD_" + week;
        // 0 means this week's result has not been shown yet.
        int shown = PlayerPrefs.GetInt(key, 0);
        if (debugAlwaysShow || shown == 0)
        {
            BribetiaManager.Current.GetLastLeaderboardScores((leaderboardObjects) =>
            {
                // With no scores, or outside the menu scene, this returns without showing and
                // without setting the flag, so a later Show tries again.
                if (leaderboardObjects.scores.Count <= 0 || GameBasicsManager.Current.ActiveGameScene != GameScenes.Menu)
                {
                    return;
                }

                // Sorted by weekScore, highest first, because b is compared to a.
                leaderboardObjects.scores.Sort(delegate(BribetiaLeaderboardObject a, BribetiaLeaderboardObject b) 
                                               { return b.bribetiaProfile.weekScore.CompareTo(a.bribetiaProfile.weekScore); });
                // At most four rows; leaderboardPositions needs at least as many entries as rows
                // placed.
                int numberOfItems = Mathf.Clamp(leaderboardObjects.scores.Count, 0, 4);
                bool inTopList = false;
                // The first numberOfItems - 1 entries take the upper slots and the last slot is
                // filled below; with four scores, indexes 0 to 2 go to slots 0 to 2.
                for (int i = 0; i < numberOfItems - 1; i++)
                {
                    var score = leaderboardObjects.scores[i];
                    AddItem(score, score.rank, leaderboardPositions[i]);
                    if (score.bribetiaProfile.facebookId == AppManager.Current.cutiesPlayerProfile.lastKnownBribetiaProfile.facebookId)
                    {
                        inTopList = true;
                        _lastKnownPlayerPlacement = score.rank;
                    }
                }

                // If the player is already among those rows, the last slot gets the next entry.
                // Otherwise it gets the player's own row wherever they rank, or stays empty if the
                // player's id is not in the list.
                if (inTopList)
                {
                    var score = leaderboardObjects.scores[numberOfItems - 1];
                    AddItem(score, score.rank, leaderboardPositions[numberOfItems - 1]);
                }
                else
                {
                    for (int i = 0; i < leaderboardObjects.scores.Count; i++)
                    {
                        var score = leaderboardObjects.scores[i];
                        if (score.bribetiaProfile.facebookId == AppManager.Current.cutiesPlayerProfile.lastKnownBribetiaProfile.facebookId)
                        {
                            AddItem(score, score.rank, leaderboardPositions[numberOfItems - 1]);
                            _lastKnownPlayerPlacement = score.rank;
                            break;
                        }
                    }
                }
                
                GameScreensManager.Current.ShowModalScreen(GameScreenType.LeaderboardResult);

                if (!debugAlwaysShow)
                {
                    // The shown flag is written only after the modal has been shown.
                    PlayerPrefs.SetInt(key, 1);
                }
            }, (error) =>
            {
                return;
            });
        }
    }

    public override void BringInCompleted()
    {
        if (_listItems != null)
        {
            foreach(ScoreLeaderboardItem scoreItem in _listItems)
            {
                // Once the screen has come in, each row's image is revealed if hidden, along with
                // its faded background.
                if (scoreItem.imageTile.facebookImage.IsHidden())
                {
                    scoreItem.imageTile.facebookImage.Hide(false);
                }
                scoreItem.fadedWeekResultBg.Hide(false);
            }
        }
    }

    private void AddItem(BribetiaLeaderboardObject score, int rank, Transform pos)
    {
        ScoreLeaderboardItem newScoreLeaderboardListItem = 
                InstantiateUtility.Instantiate<ScoreLeaderboardItem> (leaderboardRowPrefab, true);
        newScoreLeaderboardListItem.SetScoreLeaderboardItem(score);
        newScoreLeaderboardListItem.SetRank(rank, false);
        // Gift buttons are hidden on result rows; each row is parented to this screen and placed
        // at its slot's world position.
        newScoreLeaderboardListItem.giftEnergyButton.Hide(true);
        newScoreLeaderboardListItem.giftEnergyButtonSent.Hide(true);
        
        newScoreLeaderboardListItem.transform.parent = transform;
        newScoreLeaderboardListItem.transform.position = pos.position;

        _listItems.Add(newScoreLeaderboardListItem);
    }
    
    // This method is hooked to the onClick event of the back button in the screen.
    void GoBack()
    {
        GameScreensManager.Current.GoBackInScreens();
    }
}

/*
 * Shows the friends' weekly score list. Rows are redrawn from the player profile's cached
 * leaderboard objects, optionally after refreshing them from the Bribetia service; existing rows
 * are reused and surplus ones removed. Pictures missing from the disk cache go into a static
 * queue, which a looping coroutine downloads one at a time and pauses while gameplay runs. Login
 * and energy-gift messages trigger a refresh or a gift-button update. A second coroutine samples
 * the scroll position so other code can ask whether the list is moving.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScoreLeaderboard : MonoBehaviour
{
    public CountDownBar countDownBar;
    public FacebookLoginPromo facebookLoginPromo;
    public GameObject leaderboardRowPrefab;
    public GameObject inviteFriendsRowPrefab;
    public SpriteText allTimeHighscoreCaption;
    public UIScrollList leaderbaordScrollList;
    /// <summary>
    /// Rows in draw order, reused by index on each redraw, so a refresh only creates or removes the
    /// difference.
    /// </summary>
    private List<ScoreLeaderboardItem> _listItems = new List<ScoreLeaderboardItem>();
    private float _lastScrollPosition = 0;
    /// <summary>
    /// Distance scrolled during the last 0.1-second sample, read by IsScrollListMoving.
    /// </summary>
    private float _lastScrollDistance = 0;
    int run = 1;
    
    /// <summary>
    /// Listeners are added here and removed in OnDisable, so a disabled leaderboard ignores login
    /// and gift messages.
    /// </summary>
    void OnEnable() { 
        Messenger.AddListener("NotifyLoggedIn", OnNotifyLoggedIn);
        Messenger<string>.AddListener ("NotifyGiftedEnergyToFacebookId", OnNotifyGiftedEnergyToFacebookId);
    }
       
    void OnDisable() {
        Messenger.RemoveListener("NotifyLoggedIn", OnNotifyLoggedIn);
        Messenger<string>.RemoveListener ("NotifyGiftedEnergyToFacebookId", OnNotifyGiftedEnergyToFacebookId);
    }
    
    void Start()
    {
        // Starts the endless image download loop and the scroll sampler; OnDestroy stops both.
        StartCoroutine(fetchAndCacheImageFromUrl());
        allTimeHighscoreCaption.Text = LocalizationManager.Current.LEADERBOARD_ALL_TIME_HIGHSCORE_CAPTION;
        StartCoroutine (CalculateIsScrollListMoving());
        if (BribetiaManager.Current.IsLoggedIn){
            HideLoginButtons(true);
        }
        else {
            HideLoginButtons(false);
        }
    }
    void OnDestroy(){
        StopAllCoroutines ();
    }
    
    private void OnNotifyLoggedIn(){
        // After login the promo is hidden and the list is refreshed from the server.
        HideLoginButtons(true);
        UpdateScrollListDataAndRedraw(true, null);
    }
    
    private void OnNotifyGiftedEnergyToFacebookId(string facebookId){
        // Updates only the first row whose profile has the gifted Facebook id; invite rows have no
        // score object and are skipped.
        foreach(ScoreLeaderboardItem uiItem in _listItems) {
            if (uiItem.bribetiaScoreObject != null && uiItem.bribetiaScoreObject.bribetiaProfile != null && uiItem.bribetiaScoreObject.bribetiaProfile.facebookId == facebookId){
                uiItem.UpdateGiftedButton();
                break;
            }
        }
    }
    
    /// <summary>
    /// Runs on resume only; the list is refreshed from the server only while the main menu, where the
    /// leaderboard is, is the active screen.
    /// </summary>
    void OnApplicationPause(bool pause) {
        if (pause){
            return;
        }
        
        // Skips the refresh until a player profile exists, since the redraw reads it.
        if (AppManager.Current == null || AppManager.Current.cutiesPlayerProfile == null){
            return;
        }
        
        if (GameScreensManager.Current.GetActiveGameScreenType() == GameScreenType.MenuMain){
            UpdateScrollListDataAndRedraw(true, null);
        }
    }
    
    private void HideLoginButtons(bool hide)
    {
        // Both states show the countdown bar; in this class only ClearAndHideScrolllist hides it.
        countDownBar.ShowCountDownBar();
        facebookLoginPromo.Hide(hide);
    }
    
    private void FacebookLoginButtonPressed()
    {
        CutiesActivityView.Current.ShowActivityView();
        // The success callback is empty. A failure hides the activity view, shows either an update
        // prompt whose action opens a download link or the error type, and brings the login promo
        // back.
        BribetiaManager.Current.Login(()=>{
        }, (BribetiaHTTPError error) => {         
            CutiesActivityView.Current.HideActivityView();
            if (error.type == "VersionOutdated"){
                CutiesMessageView.Current.ShowMessageView(LocalizationManager.Current.UPDATE_AVAILABLE_CAPTION, 
                                                          LocalizationManager.Current.UPDATE_AVAILABLE_TEXT, 
                                                          ()=>{Application.OpenURL("http://get.game.example/android");});
            }else{
                CutiesMessageView.Current.ShowMessageView("Oops", "Could not login: " + error.type);
            }
            HideLoginButtons(false);
        });
    }

    public void UpdateScrollListDataAndRedraw(bool updateFromBribetia, System.Action listDrawCompletedCallback)
    {
        // A server refresh happens only when asked for and logged in. Either result then redraws,
        // so on error the cached leaderboard is drawn again.
        if(updateFromBribetia && BribetiaManager.Current.IsLoggedIn){
            // refresh leaderboard from bribetia
            BribetiaManager.Current.GetFriendsScores(( bribetiaLeaderboardObjects) => {
                CutiesActivityView.Current.HideActivityView();
                // Stores the fresh scores in the profile, where UpdateListItemsAndRedraw reads
                // them.
                AppManager.Current.cutiesPlayerProfile.UpdateLeaderboardObjects(bribetiaLeaderboardObjects, true);
                StartCoroutine(UpdateListItemsAndRedraw(listDrawCompletedCallback));
            }, ( error) => {
                CutiesActivityView.Current.HideActivityView();
                StartCoroutine(UpdateListItemsAndRedraw(listDrawCompletedCallback));
            });
        }else{
            // just update scores locally
            StartCoroutine(UpdateListItemsAndRedraw(listDrawCompletedCallback));
        }
    }
    
    private IEnumerator UpdateListItemsAndRedraw(System.Action listDrawCompletedCallback)
    {
        // With no cached leaderboard, rows are left untouched and only the reposition-or-clear
        // step below runs.
        if(AppManager.Current.cutiesPlayerProfile.bribetiaLeaderboardObjects != null){
            int count = 0;
            int rank = 1;
            int spaceBetweenInviteFriendRows = 5;
            // count is the next row index and rank the player's place; they drift apart by one for
            // each invite row inserted.
            foreach(BribetiaLeaderboardObject score in AppManager.Current.cutiesPlayerProfile.bribetiaLeaderboardObjects.scores)
            {
                ScoreLeaderboardItem item = GetListItemToUse(count);
                item.SetScoreLeaderboardItem(score);
                item.SetRank(rank, true);
                // inQueue stops a picture from being queued twice while a download for the same id
                // is pending.
                if (!item.HasCachedImage(score.bribetiaProfile.facebookId) && !inQueue.Contains(score.bribetiaProfile.facebookId)){
                    inQueue.Add(score.bribetiaProfile.facebookId);
                    imagesToFetch.Enqueue(new ImageFetchJob<ScoreLeaderboardItem>(score.bribetiaProfile.image, score.bribetiaProfile.facebookId, item));
                }
                                
                // Adds an invite row after ranks 3, 8, 13 and so on. For rank 3, (3-1)%5 == 2, so
                // the player row takes index 2, the invite row index 3, and rank 4 index 4.
                if ((rank-1)% spaceBetweenInviteFriendRows == 2){
                    count++;
                    ScoreLeaderboardItem friendItem = GetListItemToUse(count);
                    friendItem.SetInviteFriendsButtonItem();
                }
                
                rank++;
                count++;
                // Waits one frame per player row, so a long list is filled over several frames
                // instead of one.
                yield return new WaitForEndOfFrame();
            }
            
            // clear out old items
            int numberOfListItemsToRemove = Mathf.Clamp(_listItems.Count - count, 0, _listItems.Count);
            // Removes surplus rows from the end. With 10 existing rows and count 7, indices 9, 8
            // and 7 are removed from both lists and destroyed.
            int startListSize = _listItems.Count;
            for(int i = startListSize-1; i > startListSize -1 -numberOfListItemsToRemove; i--){
                UIListItemContainer container = _listItems[i].GetComponent<UIListItemContainer>();
                if(container != null){
                    _listItems.RemoveAt(i);
                    leaderbaordScrollList.RemoveItem(container, false);
                    InstantiateUtility.Destroy(container.gameObject);
                }
            }
        }
        
        // reposition items even if they aren't visible because we want to know how far to scroll.
        if(_listItems != null && _listItems.Count > 0)
        {
            // A non-empty list hides the login promo. An empty one goes through
            // ClearAndHideScrolllist, which shows the promo again and hides the countdown bar.
            HideLoginButtons(true);
            leaderbaordScrollList.RepositionItems();
        }
        else
        {
            ClearAndHideScrolllist();
        }
        
        // The callback runs after rows are repositioned but before the final frame wait.
        if(listDrawCompletedCallback != null){
            listDrawCompletedCallback();
        }
        
        yield return new WaitForEndOfFrame();
    }
    
    private ScoreLeaderboardItem GetListItemToUse(int count){
        ScoreLeaderboardItem uiListItem;

        // Reuses the row at this index if there is one. Otherwise it instantiates a row and
        // appends it to both the scroll list and _listItems; a new row without a
        // UIListItemContainer is returned but tracked in neither.
        if(count < _listItems.Count){
           uiListItem = _listItems[count];
        }else{
            uiListItem = InstantiateUtility.Instantiate<ScoreLeaderboardItem>(leaderboardRowPrefab, true);
            UIListItemContainer container = uiListItem.GetComponent<UIListItemContainer>();
            if(container != null){
                leaderbaordScrollList.AddItem(container);
                _listItems.Add(uiListItem);
            }
        }
        return uiListItem;
    }

    /// <summary>
    /// These three are static, so the queue, the pending ids and the one-at-a-time flag are shared
    /// by every leaderboard instance.
    /// </summary>
    private static bool fetching = false;
    private static HashSet<string> inQueue = new HashSet<string>();
    private static Queue<ImageFetchJob<ScoreLeaderboardItem>> imagesToFetch = new Queue<ImageFetchJob<ScoreLeaderboardItem>>();
    System.Collections.IEnumerator fetchAndCacheImageFromUrl() {
        while (true) {
            // Waits while a download is running, the queue is empty or gameplay is running; during
            // gameplay it polls every 5 seconds, otherwise every 0.1 seconds.
            while (fetching || imagesToFetch.Count == 0 || GameManager.Current != null && GameManager.Current.GamePlayIsRunning) {
                if (GameManager.Current != null && GameManager.Current.GamePlayIsRunning){
                    yield return new WaitForSeconds(5.0f);
                } else {
                    yield return new WaitForSeconds(0.1f);
                }
            }

            // Set before the request and cleared in both callbacks, so only one download is in
            // flight.
            fetching = true;

            ImageFetchJob<ScoreLeaderboardItem> job = imagesToFetch.Dequeue();
            BribetiaHTTP.Current.Get(job.url, ( response ) => {
                // Only a non-empty response is written to the disk cache and shown on the row that
                // queued it. The id leaves inQueue either way, so a failed picture can be queued
                // again on a later redraw.
                if (response.Bytes != null && response.Bytes.Length > 0){
                    // save file to disk
                    ScoreLeaderboardItemImageTile.CacheImage(job.id, response.Bytes);
                    job.item.SetImage(job.id);
                }
                inQueue.Remove(job.id);
                fetching = false;
            }, ( error ) => {
                inQueue.Remove(job.id);
                fetching = false;
            });
        }
    }

    public void ClearAndHideScrolllist(){
        // Removes every row from the scroll list, deactivates and destroys it, then empties
        // _listItems before showing the promo and hiding the countdown bar.
        foreach(ScoreLeaderboardItem uiListItem in _listItems){
            UIListItemContainer container = uiListItem.GetComponent<UIListItemContainer>();
            if(container != null)
            {
                leaderbaordScrollList.RemoveItem(container, false);
            }
            uiListItem.gameObject.SetActiveRecursively(false);
            InstantiateUtility.Destroy(uiListItem.gameObject);            
        }
        _listItems.Clear();
        
        HideLoginButtons(false);
        countDownBar.HideCoundDownBar();
    }
    
    private IEnumerator CalculateIsScrollListMoving()
    {
        while (true)
        {
            // Every 0.1 seconds, stores how far the list scrolled since the previous sample.
            float currentScrollPosition = leaderbaordScrollList.ScrollPosition;
            float currentScrollDistance = Mathf.Abs (_lastScrollPosition - currentScrollPosition);
            _lastScrollPosition = currentScrollPosition;
            _lastScrollDistance = currentScrollDistance;
            yield return new WaitForSeconds(.1f); // faster = better accuracy
        }
    }
    
    public bool IsScrollListMoving()
    {
        // Counts as moving when the last sample moved more than 0.005.
        if (_lastScrollDistance > 0.005f)
                return true;
            else
                return false;
    }
}

/*
 * Shows the player's inbox as a scroll list. Show, or a resume while the inbox is open, clears the
 * rows, can reload messages from the server behind an activity indicator, and then hands off to
 * UpdateListItemsAndRedraw. Two coroutines started in Start run for the component's lifetime. One
 * drains a static queue of row image jobs, one request at a time; the other samples the scroll
 * position every 0.1 s so IsScrollListMoving can answer. Leaving through GoBack or
 * BringOutCompleted ends any profile bar override, and GoBack then returns control to the callback
 * given to Show.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class InboxScreen : GameScreen
{
    /// <summary>
    /// Rows currently placed in inboxScrollList; ClearAndHideScrolllist removes and destroys each
    /// one, then empties this list.
    /// </summary>
    private List<InboxMessageListItem> _listItems = new List<InboxMessageListItem>();
    private System.Action _modalDoneCallback;
    /// <summary>
    /// Last fetched messages; replaced by a successful fetch and emptied in place by
    /// ClearAndHideScrolllist.
    /// </summary>
    private List<BribetiaMessage> messages;
    public GameObject inboxRowPrefab;
    public UIScrollList inboxScrollList;

    // Used to calculate whether the list is moving.
    private float _lastScrollPosition;
    /// <summary>
    /// Distance moved between the last two samples, read by IsScrollListMoving.
    /// </summary>
    private float _lastScrollDistance;

    public void Show(System.Action modalDoneCallback)
    {
        _modalDoneCallback = modalDoneCallback;
        // Rows are cleared and reloaded before the screen is brought in.
        UpdateScrollListDataAndRedraw(true, null);
        GameScreensManager.Current.ShowGameScreen(GameScreenType.InboxList);
    }

    public override void BringOutCompleted()
    {
        MenuManager.Current.profileBar.StopOverrideProfileBar();
    }

    // This method is hooked to the onClick event of the back button in the screen.
    void GoBack()
    {
        MenuManager.Current.profileBar.StopOverrideProfileBar();
        if (_modalDoneCallback != null) _modalDoneCallback();
    }

    void Start()
    {
        StartCoroutine(fetchAndCacheImageFromUrl());
        StartCoroutine(CalculateIsScrollListMoving());
    }

    void OnDestroy()
    {
        StopAllCoroutines();
    }

    void OnApplicationPause(bool pause)
    {
        if (!pause && AppManager.Current != null && AppManager.Current.cutiesPlayerProfile != null 
            && GameScreensManager.Current.GetActiveGameScreenType() == GameScreenType.InboxList)
        {
            // Runs only on resume (pause false), with a loaded player profile, and only while the
            // inbox is the active screen.
            UpdateScrollListDataAndRedraw(true, null);
        }
    }

    public void UpdateScrollListDataAndRedraw(bool updateFromBribetia, System.Action listDrawCompletedCallback)
    {
        // Clearing first empties messages in place, so every path except a successful fetch
        // redraws from that empty list, or from null if nothing was ever fetched.
        ClearAndHideScrolllist();
        if (updateFromBribetia && BribetiaManager.Current.IsLoggedIn)
        {
            CutiesActivityView.Current.ShowActivityView();
            BribetiaManager.Current.GetNumberOfUnreadMessages((count) => {}, 
                (error) => { });
            BribetiaManager.Current.GetMessages((messages) =>
            {
                this.messages = messages;
                CutiesActivityView.Current.HideActivityView();
                // Broadcast before the redraw; MainScreen answers it by resetting its unread badge
                // to zero.
                Messenger.Invoke("MessagesRead");
                StartCoroutine(UpdateListItemsAndRedraw(listDrawCompletedCallback));
            }, 
            (error) =>
            {
                CutiesActivityView.Current.HideActivityView();
                StartCoroutine(UpdateListItemsAndRedraw(listDrawCompletedCallback));
            });
        }
        else
        {
            StartCoroutine(UpdateListItemsAndRedraw(listDrawCompletedCallback));
        }
    }

    // A cache of events waiting to update the imageTile when the image is fetched.
    private static HashSet<string> inQueue = new HashSet<string>();

    // A queue of requests gathered in the list that should be fetched.
    // When the queue is empty and there are no currently executing 
    // requests we'll build up a new queue of things to fetch.
    private static Queue<ImageFetchJob<InboxMessageListItem>> imagesToFetch =
                new Queue<ImageFetchJob<InboxMessageListItem>>();

    /// <summary>
    /// Set while one request is in flight; being static, it gates the fetch loop of every
    /// InboxScreen, so only one download runs at a time.
    /// </summary>
    private static bool fetching = false;

    private IEnumerator fetchAndCacheImageFromUrl()
    {
        while (true)
        {
            // Waits while a request is running, nothing is queued, or gameplay is running; during
            // gameplay it polls every 5 s, otherwise every 0.1 s.
            while (fetching || imagesToFetch.Count == 0 || (GameManager.Current != null && GameManager.Current.GamePlayIsRunning))
            {
                // If we're in game play then just wait for quite some time
                if (GameManager.Current != null && GameManager.Current.GamePlayIsRunning)
                {
                    yield return new WaitForSeconds(5f);
                }
                else
                {
                    yield return new WaitForSeconds(0.1f);
                }
            }

            fetching = true;
                
            var job = imagesToFetch.Dequeue();
            BribetiaHTTP.Current.Get(job.url, (response) =>
            {
                // Missing or empty bytes leave the row's image unchanged; only a non-empty body is
                // cached under job.id and applied to the row.
                if (response.Bytes != null && response.Bytes.Length > 0)
                {
                    ScoreLeaderboardItemImageTile.CacheImage(job.id, response.Bytes);
                    job.item.SetImage(job.id);
                }
                // Both outcomes drop the id from inQueue and clear fetching, which releases the
                // wait loop for the next job.
                inQueue.Remove(job.id);
                fetching = false;
            }, (error) =>
            {
                inQueue.Remove(job.id);
                fetching = false;
            });
        }
    }

    // Clears the data in the scrollist, removes all items and takes out the scrolllist.
    public void ClearAndHideScrolllist()
    {
        if (messages != null)
        {
            messages.Clear();
        }

        // Each row is detached from the scroll list when it has a UIListItemContainer, then
        // deactivated and destroyed either way.
        foreach (InboxMessageListItem listItem in _listItems)
        {
            UIListItemContainer listItemContainer = listItem.GetComponent<UIListItemContainer>();
            if (listItemContainer != null) 
            {
                inboxScrollList.RemoveItem(listItemContainer, false);
            }
            listItem.gameObject.SetActiveRecursively(false);
            InstantiateUtility.Destroy(listItem.gameObject);
        }

        _listItems.Clear();
    }
    
    private IEnumerator CalculateIsScrollListMoving()
    {
        while (true)
        {
            float currentScrollPosition = inboxScrollList.ScrollPosition;
            // Distance since the previous sample about 0.1 s earlier; the first sample measures
            // from 0, the field's default.
            float currentScrollDistance = Mathf.Abs(_lastScrollPosition - currentScrollPosition);
            _lastScrollPosition = currentScrollPosition;
            _lastScrollDistance = currentScrollDistance;
            yield return new WaitForSeconds(0.1f);
        }
    }

    public bool IsScrollListMoving()
    {
        // Example: positions 0.300 then 0.302 give 0.002, so not moving; 0.300 then 0.310 give
        // 0.010, so moving.
        if (_lastScrollDistance > 0.005f)
            return true;
            
        return false;
    }
}

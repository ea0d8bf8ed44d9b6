using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainScreen : GameScreen
{
    public float inboxUpdateInterval = 5.0f;

    public ScoreLeaderboard scoreLeaderboard;
    public ExtendedSpriteText inboxCount;
    public PackedSprite badgeSprite;
    public UIActionBtn inboxButton;

    int _lastKnownUnreadCount = 0;
    private bool _initialized = false;

    private static System.Action<BribetiaHTTPError> DefaultErrorCallback = 
        (error) => { };

    void Start()
    {
        // Badge hidden at start; _initialized is set afterwards so earlier messages do not touch
        // the badge.
        updateInboxCount(0);
        _initialized = true;
    }

    void OnDestroy()
    {
        Messenger.RemoveListener("NotifyLoggedOut", OnNotifyLoggedOut);
        Messenger.RemoveListener("NotifyLoggedIn", OnNotifyLoggedIn);
        Messenger.RemoveListener("MessagesRead", OnMessagesRead);
        StopAllCoroutines();
    }

    void OnEnable()
    {
        // Listeners are added on every enable and removed on every disable.
        Messenger.AddListener("NotifyLoggedOut", OnNotifyLoggedOut);
        Messenger.AddListener("NotifyLoggedIn", OnNotifyLoggedIn);
        Messenger.AddListener("MessagesRead", OnMessagesRead);
    }

    void OnDisable()
    {
        Messenger.RemoveListener("NotifyLoggedOut", OnNotifyLoggedOut);
        Messenger.RemoveListener("NotifyLoggedIn", OnNotifyLoggedIn);
        Messenger.RemoveListener("MessagesRead", OnMessagesRead);
    }

    private void OnNotifyLoggedIn()
    {
        UpdateInboxButton();
    }

    private void OnNotifyLoggedOut()
    {
        // The next login's count shows again, even when it equals the last one.
        _lastKnownUnreadCount = 0;
        UpdateInboxButton();
    }

    public override void BringInCompleted()
    {
        scoreLeaderboard.leaderbaordScrollList.RepositionItems();
        // Polling runs only while the screen is in and stops on bring-out.
        StartCoroutine(KeepUpdatingInboxButtonCR());
    }

    public override void BringOutCompleted()
    {
        StopAllCoroutines();
    }

    // Periodically checks for new unread messages
    IEnumerator KeepUpdatingInboxButtonCR()
    {
        while (true)
        {
            UpdateInboxButton();
            yield return new WaitForSeconds(inboxUpdateInterval);
        }
    }

    // Update the inbox button in the main menu with the correct message count and visibility states.
    // If there are message the button will be shown, if not it will be hidden.
    void UpdateInboxButton()
    {
        if (_initialized && BribetiaManager.Current != null && BribetiaManager.Current.IsConnected && BribetiaManager.Current.IsLoggedIn)
        {
            BribetiaManager.Current.GetNumberOfUnreadMessages(updateInboxCount, 
                    DefaultErrorCallback);

            // The button is shown before the count reply arrives; the badge follows in
            // updateInboxCount.
            inboxButton.Hide(false);
        }
        else if (!inboxButton.IsHidden())
        {
            inboxButton.Hide(true);
            inboxCount.Hide(true);
            badgeSprite.Hide(true);
        }
    }

    public void updateInboxCount(int count)
    {
        // The count only pulses when it rises; a lower nonzero count is shown without it.
        if (count > _lastKnownUnreadCount)
        {
            if (count > 0)
            {
                inboxCount.Hide(false);
                badgeSprite.Hide(false);
                inboxCount.SetTextAndPulsate(count.ToString(), false);
            }
        }
        else if (count > 0)
        {
            inboxCount.Text = count.ToString();
        }
        // Zero always hides the badge, whatever the previous count.
        if (count == 0)
        {
            inboxCount.Hide(true);
            badgeSprite.Hide(true);
        }
        _lastKnownUnreadCount = count;
    }

    public void OnMessagesRead()
    {
        if (_initialized)
        {
            updateInboxCount(0);
        }
    }
}

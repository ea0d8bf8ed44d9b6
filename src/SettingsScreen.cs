using System;
using System.Collections;
using UnityEngine;

/**
 * @brief	Settings screen.
 */
public class SettingsScreen : GameScreen {
    /*
     	 * @var	GameObject
     	 * @brief	The settings scroll list item prefab
     	 */
    public GameObject   settingsScrollListItemPrefab;
    /*
     	 * @var	UIScrollList
     	 * @brief	The scroll list
     	 */
    public UIScrollList scrollList;

    /*
     	 * @var	SettingsScrollListItem
     	 * @brief	The settings scroll list item
     	 */
    private SettingsScrollListItem _settingsScrollListItem;

    /*
     	 * @var	bool
     	 * @brief	true if have received other push notification status from server
     	 */
    private bool _haveReceivedOtherPushNotificationStatusFromServer;


    /*
     	 * @brief	Event, called when the enable.
     	 */
    private void OnEnable() {
        Messenger.AddListener("NotifyLoggedIn", OnNotifyLoggedIn);
    }

    /*
     	 * @brief	Event, called when the disable.
     	 */
    private void OnDisable() {
        Messenger.RemoveListener("NotifyLoggedIn", OnNotifyLoggedIn);
    }

    /*
     	 * @brief	Raises the notify logged in event.
     	 */
    private void OnNotifyLoggedIn() {
        SetOtherPushFromServer();
    }

    /*
     	 * @brief	Bring in completed.
     	 */
    public override void BringInCompleted() {
        // Layout waits one frame, so the rows are positioned after the item has settled; the list
        // then scrolls to the top.
        InvokeUtility.RunActionDelayedOneFrame(() => {
            scrollList.RepositionItems();
            scrollList.ScrollPosition = 0;
        }, this);
    }


    /*
     	 * @brief	Sets the other push from server.
     	 */
    private void SetOtherPushFromServer() {
        // Set Other notification
        if (BribetiaManager.Current.IsLoggedIn && BribetiaManager.Current.IsConnected
            && _haveReceivedOtherPushNotificationStatusFromServer == false) {
            // Set before the request is made, so the server is asked at most once even if the
            // request fails.
            _haveReceivedOtherPushNotificationStatusFromServer = true;

            // The toggle is on only when the server list contains "other"; an error turns it off.
            BribetiaManager.Current.GetSubscribedPushNotifications((ArrayList notifications) => {
                                                        _settingsScrollListItem.notificationsOtherToggleButton.SetButtonState(
                                                                                                                              notifications.Contains("other"));
                                                    }, (BribetiaHTTPError error) => {
                                                        _settingsScrollListItem.notificationsOtherToggleButton
                                                               .SetButtonState(false);
                                                    });
        }
    }

    /*
     	 * @brief	Starts this object.
     	 */
    private void Start() {
        // Start runs the calls below in order; SetOtherPushFromServer needs
        // _settingsScrollListItem, so the item is created first.
        panelCaption.Text = LocalizationManager.Current.SETTINGS_PANEL_CAPTION;

        // Add scroll list items to scroll list
        _settingsScrollListItem =
            InstantiateUtility.Instantiate<SettingsScrollListItem>(settingsScrollListItemPrefab, false);
        _settingsScrollListItem.SetScriptToInvoke(this);
        UIListItemContainer itemContainer = _settingsScrollListItem.GetComponent<UIListItemContainer>();
        scrollList.AddItem(itemContainer);


        // Start the first time the app has been started
        if (AppManager.Current.FirstAppStart) {
            // Turn on New Week notification
            TurnNewWeekNotificationOn();
            // Turn off Full Energy notification
            TurnFullEnergyNotificationOff();
        }


        // Set Other notification
        SetOtherPushFromServer();


        // Register for notifications on iPhone
        BribetiaPushNotificationsManager.Current.RegisterForRemotePushNotifications(P31RemoteNotificationType.Alert | P31RemoteNotificationType.Badge | P31RemoteNotificationType.Sound);


        // Set button states
        _settingsScrollListItem.musicOnOffButton.SetButtonState(MusicManager.Current.IsMusicEnabled);
        // Toggles show the current manager state, set after any first-start defaults.
        _settingsScrollListItem.soundOnOffButton.SetButtonState(SoundManager.Current.IsSoundEnabled);

        _settingsScrollListItem.notificationsFullEnergyToggleButton.SetButtonState(
                                                                                   LocalNotificationsManager.Current.IsSubscribedToNotification("full_energy"));
        _settingsScrollListItem.notificationsNewWeekToggleButton.SetButtonState(
                                                                                LocalNotificationsManager.Current.IsSubscribedToNotification("new_week"));
    }


    #region Methods that can be run by items from scrolllist

    /*
     	 * @brief	Toggle music.
     	 */
    private void ToggleMusic() {
        if (MusicManager.Current.IsMusicEnabled) {
            MusicManager.Current.DisableMusic();
        }
        else {
            MusicManager.Current.EnableMusic(true);
        }
    }


    /*
     	 * @brief	Toggle sound.
     	 */
    private void ToggleSound() {
        if (SoundManager.Current.IsSoundEnabled) {
            SoundManager.Current.DisableSound();
        }
        else {
            SoundManager.Current.EnableSound();
        }
    }


    /*
     	 * @brief	Logout from facebook button pressed.
     	 */
    private void LogoutFromFacebookButtonPressed() {
        // When not logged in the button does nothing.
        if (BribetiaManager.Current.IsLoggedIn) {
            CutiesActivityView.Current.ShowActivityView();
            BribetiaManager.Current.Logout();

            // Waits 0.7 seconds after Logout before hiding the activity view and leaving the
            // screen.
            InvokeUtility.RunActionDelayed(() => {
                                               CutiesActivityView.Current.HideActivityView();
                                               GameScreensManager.Current.GoBackInScreens();
                                           }, 0.7f, this);
        }
    }


    /*
     	 * @brief	Opens the galtanix.
     	 */
    private void OpenGaltanix() {
        Application.OpenURL("http://www.studio.example");
    }


    /*
     	 * @brief	Opens the more games.
     	 */
    private void OpenMoreGames() {
        Application.OpenURL("http://www.studio.example/#work");
    }
	#endregion


    #region Toggle notification methods

    /*
     	 * @brief	Turn full energy notification on.
     	 */
    public void TurnFullEnergyNotificationOn() {
        LocalNotificationsManager.Current.SubscribeToNotification("full_energy");
        // Every subscription change reschedules the device's local notifications so that they
        // match.
        AppManager.Current.ScheduleLocalNotificationsOnDevice();
    }


    /*
     	 * @brief	Turn full energy notification off.
     	 */
    public void TurnFullEnergyNotificationOff() {
        LocalNotificationsManager.Current.UnsubscribeToNotification("full_energy");
        AppManager.Current.ScheduleLocalNotificationsOnDevice();
    }

    /*
     	 * @brief	Turn new week notification on.
     	 */
    public void TurnNewWeekNotificationOn() {
        LocalNotificationsManager.Current.SubscribeToNotification("new_week");
        AppManager.Current.ScheduleLocalNotificationsOnDevice();
    }


    /*
     	 * @brief	Turn new week notification off.
     	 */
    public void TurnNewWeekNotificationOff() {
        LocalNotificationsManager.Current.UnsubscribeToNotification("new_week");
        AppManager.Current.ScheduleLocalNotificationsOnDevice();
    }


    /*
     	 * @brief	Turn other notification on.
     	 */
    public void TurnOtherNotificationOn() {
        // The toggle follows the server result; on error it shows off.
        BribetiaManager.Current.PostSubscribedPushNotifications("other", (object response) => {
                                  _settingsScrollListItem.notificationsOtherToggleButton.SetButtonState(true);
                              }, (BribetiaHTTPError error) => {
                                  _settingsScrollListItem.notificationsOtherToggleButton.SetButtonState(false);
                              });
    }


    /*
     	 * @brief	Turn other notification off.
     	 */
    public void TurnOtherNotificationOff() {
        BribetiaManager.Current.DeleteSubscribedPushNotifications("other", (object response) => {
                                  _settingsScrollListItem.notificationsOtherToggleButton.SetButtonState(false);
                              }, (BribetiaHTTPError error) => {
                                  // Shows off whether or not the server call succeeds.
                                  _settingsScrollListItem.notificationsOtherToggleButton.SetButtonState(false);
                              });
    }

    #endregion
}

using UnityEngine;

/**
 * @brief	Settings scroll list item.
 */
public class SettingsScrollListItem : MonoBehaviour {
    /*
     	 * @var	OnOffButton
     	 * @brief	The notifications full energy toggle button
     	 */
    public OnOffButton notificationsFullEnergyToggleButton;
    /*
     	 * @var	OnOffButton
     	 * @brief	The notifications new week toggle button
     	 */
    public OnOffButton notificationsNewWeekToggleButton;
    /*
     	 * @var	OnOffButton
     	 * @brief	The notifications other toggle button
     	 */
    public OnOffButton notificationsOtherToggleButton;
    /*
     	 * @var	OnOffButton
     	 * @brief	The music on off button
     	 */
    public OnOffButton musicOnOffButton;
    /*
     	 * @var	OnOffButton
     	 * @brief	The sound on off button
     	 */
    public OnOffButton soundOnOffButton;
    /*
     	 * @var	UIActionBtn
     	 * @brief	The sign out button
     	 */
    public UIActionBtn signOutButton;
    /*
     	 * @var	UIActionBtn
     	 * @brief	The about galtanix button
     	 */
    public UIActionBtn aboutGaltanixButton;
    /*
     	 * @var	UIActionBtn
     	 * @brief	The more games button
     	 */
    public UIActionBtn moreGamesButton;
    /*
     	 * @var	SpriteText
     	 * @brief	The notifications caption
     	 */
    public SpriteText  notificationsCaption;
    /*
     	 * @var	PackedSprite
     	 * @brief	The notifications divider
     	 */
    public PackedSprite notificationsDivider;


    /// <summary>
    /// Labels are set in Awake, before Start and before the screen sets button states.
    /// </summary>
    private void Awake() {
        notificationsFullEnergyToggleButton.onText = LocalizationManager.Current.SETTINGS_NOTIFICATION_FULL_ENERGY;
        // The notification toggles show the same label when on and off.
        notificationsFullEnergyToggleButton.offText = LocalizationManager.Current.SETTINGS_NOTIFICATION_FULL_ENERGY;
        notificationsNewWeekToggleButton.onText = LocalizationManager.Current.SETTINGS_NOTIFICATION_NEW_WEEK;
        notificationsNewWeekToggleButton.offText = LocalizationManager.Current.SETTINGS_NOTIFICATION_NEW_WEEK;
        notificationsOtherToggleButton.onText = LocalizationManager.Current.SETTINGS_NOTIFICATION_OTHER;
        notificationsOtherToggleButton.offText = LocalizationManager.Current.SETTINGS_NOTIFICATION_OTHER;

        musicOnOffButton.onText = LocalizationManager.Current.SETTINGS_MUSIC_ON;
        musicOnOffButton.offText = LocalizationManager.Current.SETTINGS_MUSIC_OFF;
        soundOnOffButton.onText = LocalizationManager.Current.SETTINGS_SOUND_ON;
        soundOnOffButton.offText = LocalizationManager.Current.SETTINGS_SOUND_OFF;

        notificationsCaption.Text = LocalizationManager.Current.SETTINGS_NOTIFICATIONS_CAPTION;
    }


    /*
     	 * @brief	Starts this object.
     	 */
    private void Start() {
        Vector3 captionPosition = notificationsCaption.transform.localPosition;

        // The whole notifications section is hidden, its toggles are moved 100 units to the side,
        // and the buttons below move up into the space.
        notificationsCaption.Hide(true);
        notificationsFullEnergyToggleButton.Hide(true);
        notificationsNewWeekToggleButton.Hide(true);
        notificationsOtherToggleButton.Hide(true);
        notificationsDivider.Hide(true);

        notificationsFullEnergyToggleButton.transform.Translate(100, 0, 0);
        notificationsNewWeekToggleButton.transform.Translate(100, 0, 0);
        notificationsOtherToggleButton.transform.Translate(100, 0, 0);

        // Offset equals caption height minus sign-out height minus 0.1, so the sign-out button
        // lands 0.1 below where the caption was. Example: caption at 2.0 and sign-out at -1.0
        // gives a move of 2.9.
        float moveFornotificationsMadeAppearVisible = ( captionPosition.y - signOutButton.transform.localPosition.y ) - 0.1f;
        signOutButton.transform.Translate(0, moveFornotificationsMadeAppearVisible, 0);
        aboutGaltanixButton.transform.Translate(0, moveFornotificationsMadeAppearVisible, 0);
        moreGamesButton.transform.Translate(0, moveFornotificationsMadeAppearVisible, 0);
    }


    /*
     	 * @brief	Sets the script to invoke.
     	 * @param	script	The script.
     	 */
    public void SetScriptToInvoke(MonoBehaviour script) {
        // Every button calls its methods on this one script, so method names must exist on the
        // screen passed in.
        notificationsFullEnergyToggleButton.scriptWithMethodToInvoke = script;
        notificationsNewWeekToggleButton.scriptWithMethodToInvoke = script;
        notificationsOtherToggleButton.scriptWithMethodToInvoke = script;
        musicOnOffButton.scriptWithMethodToInvoke = script;
        soundOnOffButton.scriptWithMethodToInvoke = script;

        signOutButton.scriptWithMethodToInvoke = script;
        aboutGaltanixButton.scriptWithMethodToInvoke = script;
        moreGamesButton.scriptWithMethodToInvoke = script;
    }
}

/*
 * Supplies the game's visible text as read-only properties, reached through the static Current.
 * Each property returns a fixed English string. Current is set in Awake and cleared in OnDestroy,
 * so it is null before this component wakes and after it is destroyed. A second instance replaces
 * the first when it wakes, and destroying either instance clears Current.
 */
using UnityEngine;

public class LocalizationManager : MonoBehaviour {

    #region Singleton
    private static LocalizationManager _current = null;

    public static LocalizationManager Current {
        get { return _current; }
    }

    /// <summary>
    /// Unity runs Awake on the objects loaded with a scene before their Start methods. This lets
    /// Start methods such as EnergyBar's read these strings.
    /// </summary>
    void Awake() {
        _current = this;
    }

    void OnDestroy() {
        _current = null;
    }
    #endregion
	
	/// <summary>
	/// Callers add a space and the level number: for a requirement of 5, BoosterScrollListItem
	/// builds UNLOCK AT LEVEL 5.
	/// </summary>
	public string BOOSTER_UNLOCK_AT {
		get { return "UNLOCK AT LEVEL"; }
	}
    public string BOOSTERS_PANEL_CAPTION {
        get { return "SELECT BOOSTERS"; }
    }
	/// <summary>
	/// EnergyBar's pass countdown puts these words after a number, as in 3 DAYS or 6 HOURS. HOUR
	/// follows the fixed 2 shown between one and two hours.
	/// </summary>
	public string DAYS {
		get { return "DAYS"; }
	}
	public string DAY {
		get { return "DAY"; }
	}
	public string HOURS {
		get { return "HOURS"; }
	}
	public string HOUR {
		get { return "HOUR"; }
	}
	/// <summary>
	/// Read once in EnergyBar.Start for the label beside the energy countdown.
	/// </summary>
	public string ENERGY_MORE_IN {
		get { return "MORE IN"; }
	}
	public string LEADERBOARD_ALL_TIME_HIGHSCORE_CAPTION {
		get { return "HIGH SCORE"; }
	}
    public string SETTINGS_PANEL_CAPTION {
        get { return "SETTINGS"; }
    }
	public string PURCHASE_COINS_PANEL_CAPTION {
		get { return "ADD COINS"; }
	}
	public string PURCHASE_ENERGY_PANEL_CAPTION {
		get { return "REFILL ENERGY"; }
	}
	public string PURCHASE_DIAMONDS_PANEL_CAPTION {
		get { return "ADD DIAMONDS"; }
	}
	public string PROFILE_PANEL_ALL_TIME_HIGH_CAPTION {
		get { return "ALL TIME HIGH"; }
	}
	public string PROFILE_PANEL_EARNED_MEDALS_CAPTION {
		get { return "EARNED MEDALS"; }
	}
	public string LEVEL_UP_PANEL_CAPTION {
		get { return "LEVEL UP"; }
	}
	public string BOOSTERS_UNLOCKED_PANEL_CAPTION {
		get { return "BOOSTER UNLOCKED!"; }
	}
    public string LEADERBOARD_WEEK_RESULTS_CAPTION {
        get { return "LAST TOURNAMENT"; }
    }
	public string OUT_OF_ENERGY_PANEL_CAPTION {
		get { return "NO ENERGY"; }
	}
	public string OUT_OF_ENERGY_PANEL_BODY {
		// The two \n pairs leave a blank line between the sentences on the panel.
		get { return "YOUR ENERGY RESERVE IS DEPLETED.\n\nWHY DON'T YOU REFILL IT?"; }
	}
	public string OUT_OF_COINS_PANEL_CAPTION {
		get { return "OUT OF COINS"; }
	}
	public string OUT_OF_COINS_PANEL_TEXT {
		get { return "NOT ENOUGH COINS TO ADD BOOSTER.\n\nWHY DON'T YOU GET SOME MORE?"; }
	}
	public string OUT_OF_DIAMONDS_PANEL_CAPTION {
		get { return "OUT OF DIAMONDS"; }
	}
	public string OUT_OF_DIAMONDS_PANEL_TEXT {
		get { return "NOT ENOUGH DIAMONDS.\n\nWHY DON'T YOU GET SOME MORE?"; }
	}
	public string SETTINGS_SOUND_ON {
		get { return "SOUND ON"; }
	}
	public string SETTINGS_SOUND_OFF {
		get { return "SOUND OFF"; }
	}
	public string SETTINGS_MUSIC_ON {
		get { return "MUSIC ON"; }
	}
	public string SETTINGS_MUSIC_OFF {
		get { return "MUSIC OFF"; }
	}

	public string SETTINGS_NOTIFICATIONS_CAPTION {
		get { return "NOTIFICATIONS"; }
	}
	
	public string SETTINGS_NOTIFICATION_FULL_ENERGY {
		get { return "FULL ENERGY"; }
	}
	public string SETTINGS_NOTIFICATION_NEW_WEEK {
		get { return "NEW WEEK"; }
	}
	public string SETTINGS_NOTIFICATION_OTHER {
		get { return "REMINDERS"; }
	}

	/// <summary>
	/// The notification texts use sentence case, unlike the uppercase panel captions.
	/// </summary>
	public string NOTIFICATION_FULL_ENERGY_TEXT {
		get { return "Your energy has been recharged!"; }
	}
	public string NOTIFICATION_FULL_ENERGY_BUTTON_TEXT {
		get { return "Play"; }
	}
	public string NOTIFICATION_NEW_WEEK_TEXT {
		get { return "Last week's tournament is over. Let's see how you did and while you're at it, raise the bar for this week!"; }
	}
	public string NOTIFICATION_NEW_WEEK_BUTTON_TEXT {
		get { return "Play"; }
	}
	
	public string TUTORIAL_PANEL_TITLE {
		get { return "GET STARTED"; }
    }

	public string COMBAT_TEXT_PERFECT_TEXT {
		get { return "NEAT"; }
	}
	
	public string COMBAT_TEXT_PLUS_SECONDS {
		get { return "SECONDS!"; }
	}

	public string PURCHASE_IAP_NO_INTERNET_ERROR {
		get { return "Internet connectivity is required to purchase items"; }
	}

	public string PURCHASE_IAP_GENERIC_ERROR {
		get { return "Something went wrong"; }
	}

	public string NO_INTERNET_CAPTION {
		get { return "NO INTERNET"; }
	}

	public string NO_INTERNET_TEXT {
		get { return "Internet connectivity is required"; }
	}

	public string UPDATE_AVAILABLE_CAPTION {
		get { return "NEW VERSION"; }
	}

	public string UPDATE_AVAILABLE_TEXT {
		get { return "UPDATE NOW AND GET A BONUS!"; }
	}
	
	public string ANDROID_EXIT_CAPTION {
		get { return "Confirm Exit"; }
	}
	
	public string ANDROID_EXIT_MESSAGE {
		get { return "Are you sure that you want to exit Wild Blocks Rush?"; }
	}
}

using UnityEngine;
using System;

/// <summary>
/// Singleton set in Awake that tracks first start and version changes, wires up startup services in
/// Start and schedules notifications when the app goes to the background.
/// </summary>
public class AppManager : MonoBehaviour 
{
	// Constants
	const string FIRST_LOAD_KEY = "FIRST_LOAD_KEY";
	const string LAST_PLAYED_VERSION_KEY = "LAST_PLAYED_VERSION";

	// Static
	static AppManager _current = null;

	// Public
	public int vMAJOR;
	public int vMINOR = 1;
	public int vPATCH;
	/// <summary>
	/// Appended after a hyphen in gameVersionNumber when not empty.
	/// </summary>
	public string vPRERELEASE = string.Empty; // For Bribetia releases should contain "b#" (e.g. "b0","b1","b2", ... "b50", etc) 
	public string vBUILD = string.Empty; // For Bribetia releases should contain "Build#" (e.g "Build512")
	public Transform splashAndMenuBg;
	public Transform splashElements;
	public string gameNameIdentifier;
	public CutiesPlayerProfile cutiesPlayerProfile;
	public BoosterType[] selectedBoosterTypes;
	public AskForReview askForReview;

	// Private
	GameIAPs _gameIaps;
	bool _firstAppStart = false;
	bool _gameWasUpdated = false;

	/// <summary>
	/// Example: 1.2.3 with prerelease "b4" and build "Build512" gives "1.2.3-b4+Build512"; with
	/// both empty it gives "1.2.3".
	/// </summary>
	public string gameVersionNumber
	{
		get
		{
			return string.Format("{0}.{1}.{2}{3}{4}", vMAJOR, vMINOR, vPATCH, string.IsNullOrEmpty(vPRERELEASE) ? string.Empty:"-"+vPRERELEASE, string.IsNullOrEmpty(vBUILD) ? string.Empty:"+"+vBUILD);
		}
	}

	public bool FirstAppStart { get { return _firstAppStart; } }
	public bool GameWasUpdated { get { return _gameWasUpdated; } }
	
	public static AppManager Current 
	{
		get 
		{
			return _current;
		}
	}

	void OnEnable()
	{		
		// Listen for messages
		Messenger.AddListener("NotifyUpdateGameSettings", OnNotifyUpdateGameSettings);
	}

	void OnDisable()
	{		
		// Message are not destroyed when game restarts
		// we need to unsubscribe
		Messenger.RemoveListener("NotifyUpdateGameSettings", OnNotifyUpdateGameSettings);
	}
	
	/// <summary>
	/// Awake runs before any Start, so _current and the start/update flags are ready before other
	/// scripts read them in Start.
	/// </summary>
	void Awake()
	{
		// Set up Encrypted Preferences
		EncryptedPlayerPrefs.Initialize(new string[] {
			"ENCRYPTION_KEY_PLACEHOLDER_01", 
			"ENCRYPTION_KEY_PLACEHOLDER_02", 
			"ENCRYPTION_KEY_PLACEHOLDER_03", 
			"ENCRYPTION_KEY_PLACEHOLDER_04",
			"ENCRYPTION_KEY_PLACEHOLDER_05",
			"ENCRYPTION_KEY_PLACEHOLDER_06",
			"ENCRYPTION_KEY_PLACEHOLDER_07",
			"ENCRYPTION_KEY_PLACEHOLDER_08",
			"ENCRYPTION_KEY_PLACEHOLDER_09",
			"ENCRYPTION_KEY_PLACEHOLDER_10"
		});

		// Starts with no boosters selected, so UsingBooster returns false until a selection is
		// assigned.
		this.selectedBoosterTypes = new BoosterType[0];
		
		_gameIaps = new GameIAPs();
		_current = this;
		
		// A missing key defaults to 1, so only the very first launch sees 1 before it is
		// overwritten with 0.
		int firstLoad = PlayerPrefs.GetInt(FIRST_LOAD_KEY, 1);

		if(firstLoad == 1)
		{
			_firstAppStart = true;
			
			PlayerPrefs.SetInt(FIRST_LOAD_KEY, 0);
			PlayerPrefs.Save();
		}
		
		// "-1" marks that no version has been stored yet, so a first install does not count as an
		// update.
		string lastPlayedVersion = PlayerPrefs.GetString(LAST_PLAYED_VERSION_KEY, "-1");
		
		if(lastPlayedVersion == "-1")
		{
			// First Load, set current version
			PlayerPrefs.SetString(LAST_PLAYED_VERSION_KEY, AppManager.Current.gameVersionNumber);
		}
		else if(lastPlayedVersion != AppManager.Current.gameVersionNumber)
		{
			// Game Updated
			_gameWasUpdated = true;
			// Stored versions are compared as whole strings, so a change to prerelease or build
			// alone also sets _gameWasUpdated.
			PlayerPrefs.SetString(LAST_PLAYED_VERSION_KEY, AppManager.Current.gameVersionNumber);
		}
	}

	void OnNotifyUpdateGameSettings()
	{
		UpdateAndInitializeIAPs();
	}
	
	// Use this for initialization
	void Start() 
	{		
		// Clean App icon badge
		EtceteraBinding.setBadgeCount( 0 );
		
		// Initialize Local Notifications
		LocalNotificationsManager.Current.Initialize(new LocalNotifications().GetAvailableNotifications());
		
		// Initialize the Bribetia HTTP API
		BribetiaHTTP.Current.Initialize(GameSettingsManager.Current.GetActiveGameSettings().settingsCellKey, AppManager.Current.gameNameIdentifier, AppManager.Current.gameVersionNumber);		

		// Track the start of the App
		if(_firstAppStart)
		{
			HummingbirdTracker.Current.TrackEvent("FirstAppStart", null);
		}
		else
		{
			HummingbirdTracker.Current.TrackEvent("AppStart", null);
		}

		// Load local game settings and start getting the server ones
		GameSettingsManager.Current.Initialize();		
		
		// Initialize Player Profiles
		PlayerProfileManager.Current.Initialize();
		if(PlayerProfileManager.Current.playerProfiles.Count > 0 )
		{
			// cutiesPlayerProfile stays at its inspector value when there are no profiles, and the
			// energy setup below reads from it.
			cutiesPlayerProfile = (CutiesPlayerProfile) PlayerProfileManager.Current.playerProfiles[0];
		}

		// Initialize Transactions
		TransactionManager.Current.Initialize();
		
		// Start Bribetia Stuff
		BribetiaManager.Current.Initialize();

		// Initialize Energy System
		EnergyManager.Current.Initialize(cutiesPlayerProfile.LastTimeGeneratedEnergy);

		// Ask for review feature
		askForReview.Initialize(gameVersionNumber);
	}

	/// <summary>
	/// Runs again on every settings update message, so it must handle both a first and a repeated
	/// call.
	/// </summary>
	public void UpdateAndInitializeIAPs()
	{
		// Set Available IAPs from Game Settings
		if(_gameIaps != null)
		{
			_gameIaps.SetAvailableIAPs(GameSettingsManager.Current.GetActiveGameSettings().iapConfigs);
		}
		
		if(IAPManager.Current.IsInitialized)
		{
			// IAPM already initialized, update the service with current products
			IAPManager.Current.UpdateIAPs(true, (updateServerDataStatus)=>
              {
		      });
		}
		else
		{
			// IAPM not initialized, initialize it and update the service
			IAPManager.Current.Initialize(_gameIaps, true, (initStatus)=>
			  {
			  },(updateDataStatus)=>
			  {
			  });
		}
	}

	public bool UsingBooster(BoosterType boosterType)
	{
		foreach(BoosterType booster in selectedBoosterTypes)
		{
			if(booster == boosterType)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Cancelling first keeps repeated backgrounding from stacking duplicate notifications; unknown
	/// tags are ignored.
	/// </summary>
	public void ScheduleLocalNotificationsOnDevice()
	{
		// Cancel all previous notifications
		EtceteraTwoBinding.cancelAllLocalNotifications();
		
		foreach(string localNotificationTag in LocalNotificationsManager.Current.SubscribedNotifications )
		{
			switch(localNotificationTag)
			{
			case "full_energy":
				ScheduleLocalNotificationForNextFullEnergy();
				break;
				
			case "new_week":
				ScheduleLocalNotificationForNewWeek();
				break;
				
			default:
				break;
			}
		}
	}
	
	void ScheduleLocalNotificationForNextFullEnergy()
	{
		// Check if currently we have enough energy to play and if not fill we create a notification
		int currentEnergy = Current.cutiesPlayerProfile.GetTotalEnergy();
		
		// Check if we can schedule a notification
		int fullEnergyNeeded = GameSettingsManager.Current.GetActiveGameSettings().maxGeneratedEnergy - currentEnergy;
		
		// Example: max 5 and current 2 gives 3 needed; the wait is the time left for the next
		// point, plus 2 full regen cycles, plus 30 seconds. With 1 or fewer needed, nothing is
		// scheduled.
		if(fullEnergyNeeded > 1) // To have full energy we need to wait for 2 full regeneration cycles at least
		{
			// Get initial time left for next energy
			TimeSpan timeLeftForNextEnergy = EnergyManager.Current.GetTimeLeftUntilEnergy();
			
			// Calculate seconds after time left to have full energy
			int seconds = (int)timeLeftForNextEnergy.TotalSeconds;
			
			// Calculate full generation needed to get full energy
			seconds += (fullEnergyNeeded - 1) * (int)GameSettingsManager.Current.GetActiveGameSettings().energyRegenTimeInSeconds;
			
			// Add the time that we lost between getting last energy and notification
			seconds += 30;
			
			// Initialize Local Notification
			string fullEnergyNotificationText = LocalizationManager.Current.NOTIFICATION_FULL_ENERGY_TEXT;
			string fullEnergyNotificationButton = LocalizationManager.Current.NOTIFICATION_FULL_ENERGY_BUTTON_TEXT;
			int fullEnergyNotificationBadgeNumber = 1;
			string fullEnergyNotificationSound = "Data/Raw/Ping.caf";
			string fullEnergyNotificationId = string.Empty;
			EtceteraTwoBinding.scheduleLocalNotification(seconds, fullEnergyNotificationText, fullEnergyNotificationButton, fullEnergyNotificationBadgeNumber, fullEnergyNotificationSound, fullEnergyNotificationId);
		}
	}
	
	void ScheduleLocalNotificationForNewWeek()
	{
		if( !BribetiaManager.Current.IsLoggedIn  )
		{
			return;
		}
		
		// Monday start plus 7 days plus 15 hours lands on the following Monday at 15:00.
		DateTime nextMondayAtThreePM = DateTimeExtensions.StartOfWeek(DateTime.Now, DayOfWeek.Monday);
		nextMondayAtThreePM = nextMondayAtThreePM.AddDays(7);
		nextMondayAtThreePM = nextMondayAtThreePM.AddHours(15);
		
		TimeSpan difference = nextMondayAtThreePM - DateTime.Now;
		int seconds = (int)difference.TotalSeconds;
		
		string text = LocalizationManager.Current.NOTIFICATION_NEW_WEEK_TEXT;
		string button = LocalizationManager.Current.NOTIFICATION_NEW_WEEK_BUTTON_TEXT;
		int badgeNumber = 1;
		string notificationSound = "Data/Raw/Ping.caf";
		string notificationId = string.Empty;
		
		int minScheduleNotificationInSeconds = 54000; // Seconds for 15 hrs
		
		// Skips scheduling when the target is 15 hours or less away.
		if(seconds > minScheduleNotificationInSeconds)
		{
			EtceteraTwoBinding.scheduleLocalNotification(seconds, text, button, badgeNumber, notificationSound, notificationId);
		}
	}
	
	void OnApplicationPause(bool pause)
	{
		// True when the app goes to the background, false when it returns.
		if(pause) // parameter "pause" is TRUE if the app went into the background, FALSE if it went into the foreground
		{
			ScheduleLocalNotificationsOnDevice();
		}
		else
		{	
			// Clean App icon badge
			EtceteraBinding.setBadgeCount( 0 );
		}
	}
	
	void OnDestroy()
	{
		_current = null;
	}
}

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Keeps the player's profiles in EncryptedPlayerPrefs. Initialize loads them, or makes the first
/// one on a first install; the server profile that arrives with NotifyProfileUpdated is handed to
/// each of them, and NotifyLoggedOut clears their stored leaderboard.
/// </summary>
public class PlayerProfileManager : MonoBehaviour {
	private const string PLAYER_PROFILES_KEY = "PLAYER_PROFILES";

	private static PlayerProfileManager _current = null;

	[HideInInspector]
	public List<PlayerProfile> playerProfiles = new List<PlayerProfile>();

	public static PlayerProfileManager Current {
		get {
			return _current;
		}
	}

	void Awake() {
		_current = this;
	}

	void OnDestroy() {
		if (_current == this) {
			_current = null;
		}
	}

	void OnEnable() {
		Messenger<BribetiaProfileObject>.AddListener("NotifyProfileUpdated", OnNotifyProfileUpdated);
		Messenger.AddListener("NotifyLoggedOut", OnNotifyLoggedOut);
	}

	void OnDisable() {
		Messenger<BribetiaProfileObject>.RemoveListener("NotifyProfileUpdated", OnNotifyProfileUpdated);
		Messenger.RemoveListener("NotifyLoggedOut", OnNotifyLoggedOut);
	}

	/// <summary>
	/// Loads the saved profiles; with none saved, makes the first one with the settings' start
	/// energy and saves it.
	/// </summary>
	public void Initialize() {
		playerProfiles.Clear();
		ArrayList saved = MiniJSON.jsonDecode(EncryptedPlayerPrefs.GetString(PLAYER_PROFILES_KEY, string.Empty)) as ArrayList;
		if (saved != null) {
			foreach (object item in saved) {
				if (item is Hashtable) {
					CutiesPlayerProfile profile = new CutiesPlayerProfile();
					profile.SetFromHashtable((Hashtable)item);
					playerProfiles.Add(profile);
				}
			}
		}

		if (playerProfiles.Count == 0) {
			playerProfiles.Add(CutiesPlayerProfile.CreateNew(GameSettingsManager.Current.GetActiveGameSettings().firstInstallStartEnergy));
			SaveProfiles();
		}
	}

	public void SaveProfiles() {
		ArrayList list = new ArrayList();
		foreach (PlayerProfile profile in playerProfiles) {
			list.Add(profile.GetHashtable());
		}
		EncryptedPlayerPrefs.SetString(PLAYER_PROFILES_KEY, MiniJSON.jsonEncode(list));
		EncryptedPlayerPrefs.Save();
	}

	private void OnNotifyProfileUpdated(BribetiaProfileObject profile) {
		foreach (PlayerProfile playerProfile in playerProfiles) {
			if (playerProfile is CutiesPlayerProfile) {
				((CutiesPlayerProfile)playerProfile).UpdateLastKnownBribetiaProfile(profile);
			}
		}
	}

	// The signed-out account's leaderboard is forgotten, so the menu offers sign-in again.
	private void OnNotifyLoggedOut() {
		foreach (PlayerProfile playerProfile in playerProfiles) {
			if (playerProfile is CutiesPlayerProfile) {
				((CutiesPlayerProfile)playerProfile).UpdateLeaderboardObjects(null, true);
			}
		}
	}
}

// Stands in for the Facebook for Android plug-in (FacebookAndroid, FacebookManager): sign-in as this install's player, app-request dialogs.
using System;
using System.Collections.Generic;
using UnityEngine;

public class FacebookAndroid {
	const string PLAYER_ID_KEY = "FacebookStandInPlayerId";
	const string TOKEN_PREFIX = "fbtoken.";

	static bool loggedIn;

	static FacebookAndroid() {
		Player.ResetHooks.Add(() => loggedIn = false);
	}

	/// <summary>This install's player: a random id kept in PlayerPrefs.</summary>
	static string PlayerId() {
		string id = PlayerPrefs.GetString(PLAYER_ID_KEY, string.Empty);
		if (id == string.Empty) {
			id = Guid.NewGuid().ToString("N").Substring(0, 16);
			PlayerPrefs.SetString(PLAYER_ID_KEY, id);
			PlayerPrefs.Save();
		}
		return id;
	}

	public static void init(string appId) {
	}

	public static void loginWithSingleSignOn(string[] permissions) {
		Player.Post(() => {
			loggedIn = true;
			Player.Say("Facebook: signed in as " + PlayerId());
			FacebookManager.loginSucceeded();
		});
	}

	/// <summary>
	/// "fbtoken." followed by this install's player id; the game's server stand-in takes the whole token as the player's sign-in token, so the same install is always the same player. Empty while signed out.
	/// </summary>
	public static string getAccessToken() {
		return loggedIn ? TOKEN_PREFIX + PlayerId() : string.Empty;
	}

	public static void logout() {
		Player.Post(() => {
			loggedIn = false;
			FacebookManager.loggedOut();
		});
	}

	/// <summary>
	/// Completes with "fbconnect://success?to=RECIPIENTS&amp;request=ID&amp;count=N": the recipients given in "to"
	/// (comma separated), a new request id and how many recipients there were.
	/// </summary>
	public static void showDialog(string dialogType, Dictionary<string, string> parameters) {
		Player.Post(() => {
			if (!loggedIn) {
				FacebookManager.dialogFailed("Not signed in");
				return;
			}
			string to;
			if (!parameters.TryGetValue("to", out to)) {
				to = string.Empty;
			}
			int count = to == string.Empty ? 0 : to.Split(',').Length;
			string requestId = Guid.NewGuid().ToString("N").Substring(0, 12);
			Player.Say("Facebook: " + dialogType + " sent to " + (count == 0 ? "nobody" : to));
			FacebookManager.dialogCompletedWithUrl("fbconnect://success?to=" + Uri.EscapeDataString(to) + "&request=" + requestId + "&count=" + count);
		});
	}
}

public class FacebookManager {
	public static event Action loginSucceededEvent;
	public static event Action<string> loginFailedEvent;
	public static event Action loggedOutEvent;
	public static event Action<DateTime> accessTokenExtendedEvent;
	public static event Action sessionInvalidatedEvent;
	public static event Action facebookReauthorizationWithReadPermissionsSucceededEvent;
	public static event Action<string> facebookReauthorizationWithReadPermissionsFailedEvent;
	public static event Action<string> dialogCompletedWithUrlEvent;
	public static event Action<string> dialogFailedEvent;
	public static event Action dialogDidNotCompleteEvent;

	internal static void loginSucceeded() {
		if (loginSucceededEvent != null) loginSucceededEvent();
	}

	internal static void loggedOut() {
		if (loggedOutEvent != null) loggedOutEvent();
	}

	internal static void dialogCompletedWithUrl(string url) {
		if (dialogCompletedWithUrlEvent != null) dialogCompletedWithUrlEvent(url);
	}

	internal static void dialogFailed(string error) {
		if (dialogFailedEvent != null) dialogFailedEvent(error);
	}
}

// Stands in for the Game Center plug-in (GameCenterBinding, GameCenterManager, GameCenterLeaderboardTimeScope): no player is signed in.
using System;
using UnityEngine;

public enum GameCenterLeaderboardTimeScope {
	Today
}

public class GameCenterBinding {
	const string PLAYER_ID_KEY = "GameCenterStandInPlayerId";

	public static bool isPlayerAuthenticated() {
		return false;
	}

	/// <summary>The id of the device's Game Center account (kept in PlayerPrefs), though it is not signed in.</summary>
	public static string playerIdentifier() {
		string id = PlayerPrefs.GetString(PLAYER_ID_KEY, string.Empty);
		if (id == string.Empty) {
			id = "G:" + Guid.NewGuid().ToString("N").Substring(0, 10);
			PlayerPrefs.SetString(PLAYER_ID_KEY, id);
			PlayerPrefs.Save();
		}
		return id;
	}

	/// <summary>Fails through reportScoreFailed in a later frame: no player is signed in.</summary>
	public static void reportScore(long score, string leaderboardId) {
		Player.Post(() => GameCenterManager.reportScoreFailedNow("No player signed in to Game Center"));
	}

	public static void showLeaderboardWithTimeScopeAndLeaderboard(GameCenterLeaderboardTimeScope timeScope, string leaderboardId) {
		Player.Say("Game Center: no player signed in; leaderboard " + leaderboardId + " not shown");
	}
}

public class GameCenterManager {
	public static event Action<string> reportScoreFinished;
	public static event Action<string> reportScoreFailed;
	public static event Action playerAuthenticated;

	internal static void reportScoreFailedNow(string error) {
		if (reportScoreFailed != null) reportScoreFailed(error);
	}
}

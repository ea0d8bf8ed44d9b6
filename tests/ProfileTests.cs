using System;
using System.Collections;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// The player's profile, its transactions and the server client, joined as the host's start joins them
// (the GameBasics scene), against the game-server stand-in started in-process.
public class ProfileTests : IDisposable {
	GameWorld world = new GameWorld();

	BribetiaServer server { get { return world.Server; } }

	public void Dispose() {
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		world.Dispose();
	}

	static CutiesPlayerProfile Profile { get { return AppManager.Current.cutiesPlayerProfile; } }

	bool WaitFor(Func<bool> condition, float seconds) {
		return world.WaitFor(condition, seconds);
	}

	// The start, as the host loads the game.
	void StartGame() {
		world.Start();
		Assert.NotNull(PlayerProfileManager.Current.playerProfiles.FirstOrDefault());
	}

	void SignIn() {
		bool ok = false;
		string failed = null;
		BribetiaManager.Current.Login(() => ok = true, e => failed = e.type + ": " + e.message);
		Assert.True(WaitFor(() => ok || failed != null, 5));
		Assert.True(ok, failed);
		Assert.True(WaitFor(() => Profile.lastKnownBribetiaProfile != null, 2));
	}

	// The same player's access token on the server, for looking at it from outside.
	string ServerTokenOfThisInstall() {
		return server.SignIn("fbtoken." + PlayerPrefs.GetString("FacebookStandInPlayerId"));
	}

	void Sync() {
		TransactionManager.Current.SyncUnsyncedTransactionsAndCleanup();
		Assert.True(WaitFor(() => TransactionManager.Current.GetUnsyncedCoins() == 0 && TransactionManager.Current.GetUnsyncedHighscore() == 0, 5));
	}

	// A round's end, as GameManager.StopAndRegisterMatchStats books it.
	static void PlayRound(int score) {
		MatchStat stat = MatchStat.CreateEmpty();
		stat.finalScore = score;
		stat.SetTimeStampToUTCNow();
		Profile.RegisterMatchStat(stat);
		Profile.RegisterSessionPlayed();
		Profile.TryToAddCoinsBasedOnScore(score);
		Profile.TryToAddLevelGainBasedOnScore(score);
		TransactionManager.Current.SyncUnsyncedTransactionsAndCleanup();
	}

	// ---- The jobs ----

	[Fact]
	public void ASyncSendsTheUnsyncedChangesAndOfflineKeepsThem() {
		StartGame();
		SignIn();
		string token = ServerTokenOfThisInstall();

		Application.internetReachability = NetworkReachability.NotReachable;
		Profile.TryToAddCoins(100);
		Profile.TryToAddDiamonds(3);
		PlayRound(700);
		WaitFor(() => false, 0.5f);
		Assert.Equal((170, 3, 700), (TransactionManager.Current.GetUnsyncedCoins(), TransactionManager.Current.GetUnsyncedDiamonds(), TransactionManager.Current.GetUnsyncedHighscore()));
		Assert.Equal(500.0, (double)server.Me(token)["currencies"]["coins"]);

		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Sync();
		JObject me = server.Me(token);
		Assert.Equal((670.0, 13.0, 700, 700, 1), ((double)me["currencies"]["coins"], (double)me["currencies"]["diamonds"], (int)me["highscore"], (int)me["score"], (int)me["sessions_played"]));
		Assert.Equal((0, 0.0), (TransactionManager.Current.GetUnsyncedDiamonds(), TransactionManager.Current.GetUnsyncedLevelGain()));
		Assert.Equal((670, 13), (Profile.GetTotalCoins(), Profile.GetTotalDiamonds()));
	}

	[Fact]
	public void OfflineOneReconnectLoopRetriesEachInterval() {
		StartGame();
		BribetiaManager.Current.KeepTryingToConnectIfLoggedInInterval = 1;
		SignIn();
		// The server's place now drops every connection, so each /auth retry fails to connect (HttpClient
		// tries a dropped request four times); the /auth attempts are counted.
		System.Net.Sockets.TcpListener dropper = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		dropper.Start();
		typeof(BribetiaManager).GetField("_host", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
			.SetValue(BribetiaManager.Current, "http://127.0.0.1:" + ((System.Net.IPEndPoint)dropper.LocalEndpoint).Port);
		int attempts = 0;
		// A thread of its own: a busy pool would leave the connections unanswered.
		new System.Threading.Thread(() => {
			try {
				while (true) {
					using (System.Net.Sockets.TcpClient client = dropper.AcceptTcpClient()) {
						byte[] start = new byte[9];
						if (client.GetStream().Read(start, 0, 9) == 9 && System.Text.Encoding.ASCII.GetString(start) == "GET /auth") attempts++;
					}
				}
			} catch (Exception) { }
		}) { IsBackground = true }.Start();
		try {
			BribetiaManager.Current.GetProfile(p => { }, e => { });
			Assert.True(WaitFor(() => !BribetiaManager.Current.IsConnected, 10));
			int before = attempts;
			WaitFor(() => false, 5.5f);
			Assert.InRange(attempts - before, 4, 30);
		} finally {
			dropper.Stop();
		}
	}

	[Fact]
	public void AProfileWithoutSomeCurrenciesTakesTheirDefaults() {
		Hashtable ht = (Hashtable)MiniJSON.jsonDecode("{\"name\":\"Ann\",\"facebook_id\":\"1\",\"currencies\":{\"coins\":5.0}}");
		BribetiaProfileObject profile = BribetiaProfileObject.CreateFromHashtable(ht);
		Assert.Equal(5d, profile.currencies["coins"]);
		Assert.Equal(0d, profile.currencies["diamonds"]);
		Assert.Equal(1d, profile.currencies["level"]);
	}
}

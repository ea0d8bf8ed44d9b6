using System;
using System.Collections;
using System.Collections.Generic;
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
	public void SignInGetsTheServerProfile() {
		StartGame();
		Assert.False(BribetiaManager.Current.IsLoggedIn);
		SignIn();
		Assert.True(BribetiaManager.Current.IsConnected);
		Assert.NotEqual(string.Empty, Profile.lastKnownBribetiaProfile.facebookId);
		Assert.Equal((500, 10, 1.0), (Profile.GetTotalCoins(), Profile.GetTotalDiamonds(), Profile.GetTotalLevel()));
		Assert.NotEqual(string.Empty, EncryptedPlayerPrefs.GetString(BribetiaManager.CACHED_AUTHENTICATION_TOKEN_KEY, string.Empty));
	}

	[Fact]
	public void ARoundsRewardsRaiseCoinsAndLevelAndSurviveARestart() {
		StartGame();
		SignIn();
		PlayRound(1000);
		Sync();
		// 1000 points at 0.1 coins a point; level 1 needs 400 XP, the round gives 50 + 5 + 50 = 105.
		int coins = Profile.GetTotalCoins();
		double level = Profile.GetTotalLevel();
		Assert.Equal(600, coins);
		Assert.Equal(1 + 105.0 / 400, level, 3);
		Assert.Equal(600.0, (double)server.Me(ServerTokenOfThisInstall())["currencies"]["coins"]);

		world.Restart();
		Assert.Equal((coins, 1000), (Profile.GetTotalCoins(), Profile.AllTimeHighScore));
		Assert.Equal(level, Profile.GetTotalLevel(), 6);
		// The cached token logs in again on its own.
		Assert.True(WaitFor(() => BribetiaManager.Current.IsLoggedIn && BribetiaManager.Current.IsConnected, 5));
		Assert.Equal(coins, Profile.GetTotalCoins());
	}

	[Fact]
	public void ReservingAndDeductingCoins() {
		StartGame();
		int updates = 0;
		Callback counted = () => updates++;
		Messenger.AddListener("CutiesPlayerProfileUpdated", counted);
		try {
			Assert.True(Profile.TryToAddCoins(300));
			Profile.ReserveCoins(200);
			Profile.UnreserveCoins(50);
			Assert.Equal((300, 150, 150), (Profile.GetTotalCoins(), Profile.GetTotalReservedCoins(), Profile.GetTotalCoinsMinusReserved()));
			// Starting a round pays the reserved coins, as MenuManager.StartGame does.
			Assert.True(Profile.TryToDeductCoins(Profile.GetTotalReservedCoins()));
			Profile.ClearReservedCoins();
			Assert.Equal((150, 0), (Profile.GetTotalCoins(), Profile.GetTotalReservedCoins()));
			Assert.False(Profile.TryToDeductCoins(151));
			Assert.Equal(150, Profile.GetTotalCoins());
			Assert.True(updates >= 5);
		} finally {
			Messenger.RemoveListener("CutiesPlayerProfileUpdated", counted);
		}
	}

	[Fact]
	public void EnergyIsUsedGeneratedUpToTheMaximumAndBought() {
		world.Config(c => c["energyRegenTimeInSeconds"] = 1);
		StartGame();
		Assert.True(WaitFor(() => GameSettingsManager.Current.GetActiveGameSettings().energyRegenTimeInSeconds == 1f, 3));
		Assert.Equal(5, Profile.GetTotalEnergy());

		List<string> heard = new List<string>();
		Callback<int> used = n => heard.Add("used " + n), generated = n => heard.Add("generated " + n);
		Callback bought = () => heard.Add("bought");
		Messenger<int>.AddListener("EnergyUsed", used);
		Messenger<int>.AddListener("EnergyGenerated", generated);
		Messenger.AddListener("EnergyBought", bought);
		try {
			Assert.True(Profile.TryToDeductEnergy());
			Assert.True(Profile.TryToDeductEnergy());
			Assert.Equal(3, Profile.GetTotalEnergy());
			Assert.True(WaitFor(() => Profile.GetTotalEnergy() == 5, 6));
			WaitFor(() => false, 1.5f);
			Assert.Equal(5, Profile.GetTotalEnergy());
			Assert.False(Profile.TryToAddGeneratedEnergy(1));

			Assert.True(Profile.TryToAddBoughtEnergy(3));
			Assert.Equal(8, Profile.GetTotalEnergy());
			Assert.Equal(new[] { "used 4", "used 3", "generated 4", "generated 5", "bought" }, heard);
		} finally {
			Messenger<int>.RemoveListener("EnergyUsed", used);
			Messenger<int>.RemoveListener("EnergyGenerated", generated);
			Messenger.RemoveListener("EnergyBought", bought);
		}
	}

	[Fact]
	public void BuyingACoinItemWithDiamondsAndFailingWhenShort() {
		StartGame();
		InGameCoinItem[] items = GameSettingsManager.Current.GetActiveGameSettings().inGameCoinItems;
		InGameCoinItem coins = items.First(i => i.productIdentifier == "coins_1000");
		InGameCoinItem refill = items.First(i => i.productIdentifier == "energy_refill");
		Profile.TryToAddDiamonds(12);

		Assert.True(Profile.TryToBuyInGameCoinItem(coins));
		Assert.Equal((7, 1000), (Profile.GetTotalDiamonds(), Profile.GetTotalCoins()));
		Assert.False(Profile.TryToBuyInGameCoinItem(refill));
		Assert.Equal((7, 5), (Profile.GetTotalDiamonds(), Profile.GetTotalEnergy()));
	}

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
	public void AMessageFromAnotherPlayerIsListedClaimedAndCreditsTheCurrency() {
		StartGame();
		SignIn();
		string bob = server.SignIn("bob", "Bob");
		server.SendMessage(bob, Profile.lastKnownBribetiaProfile.facebookId, "gift", "diamonds", 10);

		int unread = -1;
		BribetiaManager.Current.GetNumberOfUnreadMessages(n => unread = n, e => unread = -2);
		Assert.True(WaitFor(() => unread != -1, 3));
		Assert.Equal(1, unread);
		List<BribetiaMessage> messages = null;
		BribetiaManager.Current.GetMessages(m => messages = m, e => Assert.Fail(e.message));
		Assert.True(WaitFor(() => messages != null, 3));
		BribetiaMessage gift = Assert.Single(messages);
		Assert.Equal((BribetiaMessage.Type.Gift, "Bob"), (gift.type, gift.senderName));

		// As the inbox row's claim button does: claim on the server, then credit the payload.
		bool claimed = false;
		BribetiaManager.Current.ClaimMessagePayload(gift, () => {
			Hashtable payload = (Hashtable)gift.payload[0];
			Assert.Equal(Currencies.Currency.Diamonds, Currencies.GetCurrencyFromString(payload["currency"].ToString()));
			claimed = Profile.TryToAddDiamonds((int)(double)payload["transaction"]);
		}, e => Assert.Fail(e.message));
		Assert.True(WaitFor(() => claimed, 3));
		Assert.Equal(20, Profile.GetTotalDiamonds());
	}

	[Fact]
	public void TheWeeklyLeaderboardRanksTwoPlayers() {
		StartGame();
		SignIn();
		PlayRound(900);
		Sync();
		server.PostScore(server.SignIn("bob", "Bob"), 1500);

		bool done = false;
		BribetiaManager.Current.GetFriendsScores(scores => {
			Profile.UpdateLeaderboardObjects(scores, true);
			done = true;
		}, e => Assert.Fail(e.message));
		Assert.True(WaitFor(() => done, 3));
		List<BribetiaLeaderboardObject> board = Profile.bribetiaLeaderboardObjects.scores;
		Assert.Equal(2, board.Count);
		Assert.Equal((1, "Bob", 1500), (board[0].rank, board[0].bribetiaProfile.name, board[0].bribetiaProfile.weekScore));
		Assert.Equal((2, Profile.lastKnownBribetiaProfile.facebookId, 900), (board[1].rank, board[1].bribetiaProfile.facebookId, board[1].bribetiaProfile.weekScore));
	}

	[Fact]
	public void AnOldVersionGetsTheUpgradeMessage() {
		world.Dispose();
		world = new GameWorld("9.0.0");
		int outdated = 0;
		Callback heard = () => outdated++;
		Messenger.AddListener("NotifyVersionOutdated", heard);
		try {
			StartGame();
			string failed = null;
			BribetiaManager.Current.Login(() => failed = "none", e => failed = e.type);
			Assert.True(WaitFor(() => failed != null, 5));
			Assert.Equal("VersionOutdated", failed);
			Assert.False(BribetiaManager.Current.IsLoggedIn);
			Assert.True(BribetiaManager.Current.VersionOutdated);
			Assert.Contains("new version", BribetiaManager.Current.VersionOutdatedMessage);
			Assert.True(outdated > 0);
		} finally {
			Messenger.RemoveListener("NotifyVersionOutdated", heard);
		}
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

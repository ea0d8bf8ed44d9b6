/*
 * Each test gets its own GameWorld, with a server started in-process and a temporary data
 * directory. It drives the loaded scenes through taps, typed commands and waits, then checks what
 * the player would read in labels, the server's records and the managers' state. Disposing the
 * test disposes the world, which fails the test if the game's code threw. Where a step depends on
 * a hidden detail, such as a private handler, a private event or the camera's height, the test
 * reaches it directly or through reflection.
 */
using System;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// The menus' jobs, one a test, played through GameBasics and Menu as the host loads them: taps,
// looks and the labels the player reads.
public class MenuTests : IDisposable {
	/// <summary>
	/// xUnit builds one instance of this class per test, so every Fact starts on a fresh server and
	/// an empty data directory.
	/// </summary>
	readonly GameWorld world = new GameWorld();

	public void Dispose() { world.Dispose(); }

	// Taps and gives the screens half a second to move: while one moves, no other takes its place.
	void Tap(string button) {
		world.Tap(button);
		// Where a test must act before the screens settle, it calls world.Tap directly instead.
		world.Wait(0.5f);
	}

	[Fact]
	public void FirstStartAndAVersionChangeAreRecorded() {
		world.Start();
		Assert.True(world.WaitFor(() => world.Server.TrackedEvents.Any(e => (string)e["Event"] == "FirstAppStart"), 5));
		Assert.True(AppManager.Current.FirstAppStart);

		// Restart keeps the same data directory, so the preferences from the first start survive
		// and it no longer counts as a first start.
		world.Restart();
		Assert.False(AppManager.Current.FirstAppStart);
		Assert.False(AppManager.Current.GameWasUpdated);
		Assert.True(world.WaitFor(() => world.Server.TrackedEvents.Any(e => (string)e["Event"] == "AppStart"), 5));

		// The version this device played last was an older one.
		Player.Reset();
		// The world was unloaded with Player.Reset instead of Restart, so this older version can
		// be written before the next Start reads it.
		PlayerPrefs.SetString("LAST_PLAYED_VERSION", "0.9.0");
		PlayerPrefs.Save();
		world.Start();
		Assert.True(AppManager.Current.GameWasUpdated);
		// Once it has detected the update, the game writes its own version back.
		Assert.Equal("1.0.0", PlayerPrefs.GetString("LAST_PLAYED_VERSION"));
	}

	[Fact]
	public void TheServersSettingsAreUsedAndKeptForOfflineStarts() {
		// The first settings fetch happens inside Start, so the server's JSON is changed before
		// it.
		world.Config(c => c["inGameCoinItems"][0]["cost"] = 12);
		world.Start();
		Tap("EnergyButton");
		Assert.True(world.WaitForLabel("RefillCost", "12", 5));

		// With the server down, the restart only passes if the fetched settings were kept on the
		// device, because Start waits for a settings cell other than DEFAULT.
		world.Server.Stop();
		world.Restart();
		Tap("EnergyButton");
		Assert.True(world.WaitForLabel("RefillCost", "12", 5));
	}

	[Fact]
	public void TheMenuShowsLevelCoinsDiamondsAndEnergy() {
		world.Start();
		// A fresh device shows level 1 at 0%, with no coins or diamonds.
		Assert.Equal(("1", "0%", "0", "0"), (world.Label("LevelText"), world.Label("LevelProgressText"), world.Label("CoinsText"), world.Label("DiamondsText")));
		Assert.Equal(5, UnityEngine.Object.FindObjectsOfType<EnergySlot>().Count(s => s.IsFull));
		// With all five slots full there is nothing to regenerate, so no countdown label is shown.
		Assert.Null(world.Label("NextEnergyIn"));
		world.SignIn();
		// The coins and diamonds come from the server's profile after sign-in: 500 coins and 10
		// diamonds.
		Assert.True(world.WaitForLabel("CoinsText", "500", 3));
		Assert.Equal("10", world.Label("DiamondsText"));
	}

	[Fact]
	public void SignInThroughThePromoAndSignOutInTheSettings() {
		world.Start();
		Assert.False(world.Sees("button InboxButton"));
		world.SignIn();
		Assert.True(world.WaitToSee("button FirstRowButton", 3));
		Assert.True(world.Sees("button InboxButton"));
		Assert.False(world.Sees("button LoginButton"));

		Tap("SettingsButton");
		Assert.True(world.WaitToSee("button SignOutButton", 2));
		Tap("SignOutButton");
		Assert.True(world.WaitToSee("button LoginButton", 3));
		Assert.False(BribetiaManager.Current.IsLoggedIn);
		Assert.False(world.Sees("Row"));

		// Signed in again, and the leaderboard's request fails: the busy overlay goes all the same.
		world.Tap("LoginButton");
		Assert.True(world.WaitFor(() => BribetiaManager.Current.IsLoggedIn, 5));
		world.Server.Stop();
		world.Wait(2f);
		// The assertion counts the overlay as gone when it sits anywhere other than (0, 0,
		// zIndex).
		Assert.NotEqual(new Vector3(0f, 0f, CutiesActivityView.Current.zIndex), CutiesActivityView.Current.transform.position);
	}

	[Fact]
	public void AfterSigningOutANewStartOffersSignInAgain() {
		world.Start();
		world.SignIn();
		Tap("SettingsButton");
		Tap("SignOutButton");
		// Signing out has to survive the restart, so the promo's LoginButton comes back.
		world.Restart();
		Assert.True(world.WaitToSee("button LoginButton", 3));
		Assert.False(world.Sees("Row"));
	}

	[Fact]
	public void TheWeeksLeaderboardAProfileAGiftOfEnergyAndAnInvite() {
		string alice = world.OtherPlayer("alice", "Alice Smith", 4200);
		world.OtherPlayer("bob", "Bob", 1500);
		// Alice's facebook_id is read from the server, to match the recipient the game prints for
		// the energy request.
		string aliceId = (string)world.Server.Me(alice)["facebook_id"];
		world.Start();
		world.SignIn();
		Assert.True(world.WaitFor(() => world.Sees("text \"ALICE\"") && world.Sees("text \"BOB\"") && world.Sees("button MyRowButton"), 3));

		Tap("FirstRowButton");
		Assert.True(world.WaitForLabel("ProfileName", "ALICE SMITH", 2));
		// The profile shows the high score 4200 with a thousands separator.
		Assert.Equal("4,200", world.Label("AllTimeHighText"));
		Tap("ProfileBackButton");
		Assert.True(world.WaitToSee("button GiftEnergyButton", 2));

		Tap("GiftEnergyButton");
		Assert.True(world.WaitFor(() => world.Said.Contains("apprequests sent to " + aliceId), 2));
		string body, token;
		// Polls Alice's inbox through a signed GET /messages until the energy_request the game
		// sent shows up.
		Assert.True(world.WaitFor(() => {
			world.Server.Call("GET", "/messages", alice, null, out body, out token);
			return body.Contains("energy_request");
		}, 3));

		// Every few rows an invite row follows the third.
		Tap("InviteFriendsButton");
		Assert.True(world.WaitFor(() => world.Said.Contains("apprequests sent to nobody"), 2));
	}

	[Fact]
	public void TheInboxBadgeListAGiftClaimedAndEnergyAcceptedAndSentBack() {
		string alice = world.OtherPlayer("alice", "Alice Smith", 4200);
		world.Start();
		world.SignIn();
		// Both messages go from Alice to this install's id; the badge counts them once the game
		// polls its inbox, which is given up to 8 seconds.
		world.Server.SendMessage(alice, world.MyId, "gift", "coins", 2500);
		world.Server.SendMessage(alice, world.MyId, "energy_request", "energy", 1);
		Assert.True(world.WaitForLabel("InboxCount", "2", 8));

		Tap("InboxButton");
		Assert.True(world.WaitToSee("SENT YOU A GIFT", 3));
		Assert.True(world.Sees("text \"x2500\""));
		// Accepting the energy request grants +1 extra energy and sends an energy_accepted message
		// back to Alice.
		Tap("AcceptAndSendButton");
		Assert.True(world.WaitForLabel("ExtraEnergyText", "+1 EXTRA ENERGY", 3));
		string body, token;
		world.Server.Call("GET", "/messages", alice, null, out body, out token);
		Assert.Contains("energy_accepted", body);

		// While the coins count up, the diamonds keep their own total.
		Tap("AcceptButton");
		world.Wait(0.8f);
		Assert.Equal("10", world.Label("DiamondsText"));
		// The gift of 2500 is added to the 500 coins from sign-in, giving 3,000.
		Assert.True(world.WaitForLabel("CoinsText", "3,000", 5));
		Tap("InboxBackButton");
		Assert.True(world.WaitToSee("button PlayButton", 2));
		// With the inbox emptied, the badge's label is no longer shown.
		Assert.Null(world.Label("InboxCount"));
	}

	[Fact]
	public void BoostersAreSelectedAndRemovedWithTheirCoinsReserved() {
		// Lowering the level requirement to 1 unlocks the extra-time booster at once, so Play
		// opens its unlock notice first.
		world.Config(c => c["boosterExtraTime"]["levelRequirement"] = 1);
		world.Start();
		world.SignIn();
		Assert.True(world.WaitForLabel("CoinsText", "500", 3));
		Tap("PlayButton");
		Assert.True(world.WaitToSee("BOOSTER UNLOCKED!", 2));
		Tap("BoosterInfoOKButton");
		Assert.True(world.WaitToSee("SELECT BOOSTERS", 2));
		Assert.True(world.Sees("text \"UNLOCK AT LEVEL 3\""));

		Tap("SelectBoosterButton");
		// Selecting the booster reserves its cost, all 500 coins here, and removing it gives them
		// back.
		Assert.True(world.WaitForLabel("CoinsText", "0", 2));
		Tap("RemoveBoosterButton");
		Assert.True(world.WaitForLabel("CoinsText", "500", 2));

		Tap("BoosterInfoButton");
		Assert.True(world.WaitToSee("Every clock gives 2 more seconds.", 2));
		Tap("BoosterInfoOKButton");
		Assert.True(world.WaitToSee("SELECT BOOSTERS", 2));
		Tap("BoostersBackButton");
		Assert.True(world.WaitToSee("button PlayButton", 2));
	}

	[Fact]
	public void TheShopsSellCoinsForDiamondsAndAStorePurchaseFailsUnpaid() {
		world.Start();
		world.SignIn();
		Tap("DiamondsButton");
		Assert.True(world.WaitToSee("Handful of Diamonds", 2));
		// The purchase is paid with real money, so here it ends in the Purchase Failed message.
		Tap("MoneyBuyButton");
		Assert.True(world.WaitToSee("Purchase Failed", 3));
		Tap("MessageOKButton");
		Tap("DiamondsShopCloseButton");
		Assert.True(world.WaitToSee("button PlayButton", 2));

		Tap("CoinsButton");
		Assert.True(world.WaitToSee("Stack of Coins", 2));
		Tap("InGameCoinBuyButton");
		// The coin pack costs 5 of the 10 diamonds and adds 1000 coins to the 500.
		Assert.True(world.WaitForLabel("CoinsText", "1,500", 3));
		Assert.Equal("5", world.Label("DiamondsText"));
	}

	[Fact]
	public void AShopOpenedASecondTimeShowsItsRows() {
		world.Start();
		Tap("CoinsButton");
		Assert.True(world.WaitToSee("button InGameCoinBuyButton", 2));
		Tap("CoinsShopCloseButton");
		Tap("CoinsButton");
		Assert.True(world.WaitToSee("button InGameCoinBuyButton", 2));
	}

	[Fact]
	public void TheRefillEnergyModalBuysEnergyOrSendsToTheDiamondShop() {
		world.Start();
		world.SignIn();
		Tap("EnergyButton");
		Assert.True(world.WaitToSee("Refill Energy", 2));
		// A refill costs 10 diamonds; buying it takes all 10 and adds 5 extra energy.
		Assert.Equal(("10", "Fill up your energy"), (world.Label("RefillCost"), world.Label("RefillAmount")));
		Tap("RefillEnergyBuyButton");
		Assert.True(world.WaitForLabel("ExtraEnergyText", "+5 EXTRA ENERGY", 3));
		Assert.Equal("0", world.Label("DiamondsText"));

		// With 0 diamonds the second purchase cannot be paid, so the game offers the diamond shop.
		Tap("RefillEnergyBuyButton");
		Assert.True(world.WaitToSee("ADD DIAMONDS", 3));
	}

	[Fact]
	public void MusicAndSoundAreSwitchedOffAndStayOff() {
		world.Start();
		Tap("SettingsButton");
		Assert.True(world.WaitForLabel("MusicLabel", "MUSIC ON", 2));
		Tap("MusicButton");
		Tap("SoundButton");
		Assert.Equal(("MUSIC OFF", "SOUND OFF"), (world.Label("MusicLabel"), world.Label("SoundLabel")));
		Assert.False(MusicManager.Current.IsMusicEnabled || SoundManager.Current.IsSoundEnabled);
		// A finger let go off a switch changes nothing; a tapped button's picture is as before.
		OnOffButton music = UnityEngine.Object.FindObjectsOfType<OnOffButton>().Single(b => b.name == "MusicToggle");
		// Calls the switch's private input handler with a release off the button, as if the finger
		// slid away before lifting.
		typeof(OnOffButton).GetMethod("InputDelegate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(music, new object[] { new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.RELEASE_OFF } });
		Assert.Equal("MUSIC OFF", world.Label("MusicLabel"));
		// White means the settings button's sprite is untinted again after being pressed.
		Assert.Equal(Color.white, UnityEngine.Object.FindObjectsOfType<UIActionBtn>().Single(b => b.name == "SettingsButton").GetComponent<PackedSprite>().Color);

		world.Restart();
		Tap("SettingsButton");
		Assert.True(world.WaitForLabel("MusicLabel", "MUSIC OFF", 2));
		Assert.Equal("SOUND OFF", world.Label("SoundLabel"));
	}

	[Fact]
	public void PausingSchedulesTheNewWeeksNotification() {
		world.Start();
		world.SignIn();
		Assert.DoesNotContain(world.Look(), l => l.StartsWith("notification"));
		// The pause command sends the app to the background, where the game schedules its new-week
		// notification.
		world.Command("pause");
		Assert.Contains(world.Look(), l => l.StartsWith("notification due") && l.Contains(LocalizationManager.Current.NOTIFICATION_NEW_WEEK_TEXT));
		world.Command("resume");
	}

	[Fact]
	public void TheBackKeyGoesBackAndOnTheMainMenuAsksToQuit() {
		world.Start();
		Tap("SettingsButton");
		Assert.True(world.WaitToSee("button SignOutButton", 2));
		world.Command("key escape");
		Assert.True(world.WaitToSee("button PlayButton", 2));

		// On the main menu, escape has no screen to go back to, so it raises the exit
		// confirmation.
		Assert.Contains("alert: Confirm Exit", world.Command("key escape"));
		Tap("No");
		Assert.DoesNotContain(world.Look(), l => l.StartsWith("alert"));
		world.Command("key escape");
		Tap("Yes");
		Assert.True(world.WaitFor(() => world.Said.Contains("application quits"), 1));
	}

	[Fact]
	public void AnOutdatedVersionShowsTheUpgradeModal() {
		// A minimum above the game's 1.0.0 makes the server answer VersionOutdated, which Start
		// accepts in place of new settings.
		world.Server.MinVersion = "9.0.0";
		world.Start();
		Assert.True(world.WaitToSee("button UpgradeButton", 5));
		Assert.Equal("A new version of the game is out. Please update to keep playing online.", world.Label("UpgradeText"));
		Assert.False(world.Sees("button PlayButton"));
		Tap("UpgradeButton");
		Assert.Contains("open URL", world.Said);

		// The next start shows it at once.
		world.Restart();
		Assert.True(world.WaitToSee("button UpgradeButton", 1));
	}

	[Fact]
	public void EnergyRegeneratesOverTime() {
		// With a cap of 7 and one unit every 2 seconds, the 5 full slots grow to +1 after about 2
		// seconds and +2 after about 4, and then the cap stops the countdown.
		world.Config(c => {
			c["maxGeneratedEnergy"] = 7;
			c["energyRegenTimeInSeconds"] = 2;
		});
		world.Start();
		Assert.True(world.WaitFor(() => GameSettingsManager.Current.GetActiveGameSettings().maxGeneratedEnergy == 7, 3));
		// The next start runs the energy clock on the settings the first one kept.
		world.Restart();
		Assert.True(world.WaitForLabel("MoreInLabel", "MORE IN", 2));
		Assert.True(world.WaitForLabel("ExtraEnergyText", "+1 EXTRA ENERGY", 4));
		// The countdown goes on after the bar's object is switched off and on.
		EnergyBar bar = UnityEngine.Object.FindObjectOfType<EnergyBar>();
		bar.gameObject.SetActive(false);
		world.Wait(0.1f);
		bar.gameObject.SetActive(true);
		// Blanking the countdown text and waiting for it to be rewritten shows the bar is still
		// updating after being reactivated.
		bar.nextEnergyInTime.Text = "";
		Assert.True(world.WaitFor(() => bar.nextEnergyInTime.Text != "", 1.5f), "the countdown stopped");
		Assert.True(world.WaitForLabel("ExtraEnergyText", "+2 EXTRA ENERGY", 4));
		Assert.True(world.WaitFor(() => world.Label("MoreInLabel") == null, 2));
	}

	[Fact]
	public void TheLeaderboardRefreshesWhenTheAppResumes() {
		world.Start();
		world.SignIn();
		Assert.True(world.WaitToSee("button FirstRowButton", 3));
		world.OtherPlayer("alice", "Alice Smith", 4200);
		// Alice was added after the leaderboard loaded, and a second's wait shows the board does
		// not refresh on its own.
		world.Wait(1f);
		Assert.False(world.Sees("ALICE"));
		world.Command("pause");
		world.Command("resume");
		Assert.True(world.WaitToSee("text \"ALICE\"", 3));
	}

	[Fact]
	public void SettingsArrivingTwiceBeforeTheStoreAnswersStartOneInitialisation() {
		// Counts the handlers on the store's private static event, to see how many initialisations
		// are waiting for its answer.
		FieldInfo handlers = typeof(GoogleIABManager).GetField("billingSupportedEvent", BindingFlags.Static | BindingFlags.NonPublic);
		Func<int> count = () => handlers.GetValue(null) is Delegate d ? d.GetInvocationList().Length : 0;
		int before = count();
		world.Load();
		// What GameSettingsManager sends for each settings answer, twice before a frame runs.
		Messenger.Invoke("NotifyUpdateGameSettings");
		Messenger.Invoke("NotifyUpdateGameSettings");
		// The second notification added no handler, and once the store is initialised the count
		// drops back to where it started.
		Assert.Equal(before + 1, count());
		Assert.True(world.WaitFor(() => IAPManager.Current.IsInitialized, 2));
		Assert.Equal(before, count());
	}

	[Fact]
	public void OnAnIPhone5ScreenTheLeaderboardTakesThatScreensOffset() {
		// The camera's height is set before Start, so the leaderboard is laid out for a 1136-pixel
		// screen; its y is compared to 3 decimal places.
		Camera.PixelHeight = 1136;
		world.Start();
		Assert.Equal(-0.4f, UnityEngine.Object.FindObjectOfType<ScoreLeaderboard>().transform.localPosition.y, 3);
	}
}

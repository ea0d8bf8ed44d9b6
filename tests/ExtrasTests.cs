/*
 * Each test gets its own GameWorld, because xUnit builds a new class instance for every test and
 * calls Dispose after it. Start boots the game, and Restart boots it again over what was saved, so
 * checks made after Restart read persisted state. WaitFor, WaitToSee and WaitForLabel poll for up
 * to the given seconds, and Look, Sees and Said read what the game shows or logged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The jobs no screen names (Game Center reports, local top scores, players' pictures, the debug
// overlays), one a test, through GameBasics and Menu as the host loads them.
public class ExtrasTests : IDisposable {
	readonly GameWorld world = new GameWorld();

	public void Dispose() { world.Dispose(); }

	[Fact]
	public void AReportWhileSignedOutIsQueuedAndSurvivesARestart() {
		world.Start();
		// No SignIn has happened, so the report is queued, and showing the board only logs that it
		// was not shown.
		LeaderboardManager.Current.ReportScore(12.34f, "weekly");
		LeaderboardManager.Current.ShowLeaderboard("weekly");
		Assert.Contains("leaderboard weekly not shown", world.Said);

		// Started again, a new report joins the queue saved before.
		world.Restart();
		LeaderboardManager.Current.ReportScore(3f, "daily");
		// The plain value under the queue's key must not reveal the category name, while
		// EncryptedPlayerPrefs reads it back.
		Assert.DoesNotContain("weekly", PlayerPrefs.GetString("UnsyncedLeaderboardScores"));
		List<LeaderboardScore> queued = SerializeItem.Deserialize(EncryptedPlayerPrefs.GetString("UnsyncedLeaderboardScores")).Items.Select(LeaderboardScore.Deserialize).ToList();
		// Scores are queued in hundredths, so 12.34 becomes 1234 and 3 becomes 300, with the one
		// saved before the restart first.
		Assert.Equal(new[] { ("weekly", 1234f), ("daily", 300f) }, queued.Select(q => (q.categoryId, q.score)));
		Assert.Equal(GameCenterBinding.playerIdentifier(), queued[0].playerId);
	}

	[Fact]
	public void TheEleventhLocalScoreDropsTheLowest() {
		world.Start();
		for (int i = 1; i <= 10; i++) {
			LocalScoreManager.Current.AddLocalScore("Player " + i, i);
		}
		world.Restart();
		// 5.5 beats the lowest kept score, 1, which is dropped, and the new entry ranks sixth
		// behind 10 down to 6.
		LocalScore mine = LocalScoreManager.Current.AddLocalScore("Me", 5.5f);
		LocalScoreManager.Current.UpdateLocalScoreAlias("Renamed", mine);

		world.Restart();
		LocalScore[] scores = LocalScoreManager.Current.GetLocalScores();
		Assert.Equal(new float[] { 10, 9, 8, 7, 6, 5.5f, 5, 4, 3, 2 }, scores.Select(s => s.score));
		// Ranks count from 1, so index 5 holds rank 6.
		Assert.Equal(("Renamed", 6), (scores[5].alias, scores[5].rank));
		Assert.Equal("$10.00", LocalScoreManager.Current.GetHighestScore().GetFormattedValue());
	}

	[Fact]
	public void ALeaderboardRowsPictureIsFetchedOnceAndCached() {
		world.Start();
		world.SignIn();
		string images = Path.Combine(Application.persistentDataPath, "Images");
		Assert.True(world.WaitFor(() => Directory.Exists(images) && Directory.GetFiles(images).Length > 0, 5), "no picture cached");
		string file = Assert.Single(Directory.GetFiles(images));
		// The write time lets the second run show that the file was not fetched or rewritten.
		DateTime written = File.GetLastWriteTimeUtc(file);
		AssertMyRowShowsThePicture();

		// Started again, the row shows the cached picture and fetches none.
		world.Restart();
		Assert.True(world.WaitToSee("Row", 5));
		// Waiting a second past the row appearing gives any fetch time to rewrite the file.
		world.Wait(1f);
		AssertMyRowShowsThePicture();
		Assert.Equal(written, File.GetLastWriteTimeUtc(file));
	}

	void AssertMyRowShowsThePicture() {
		// Single fails unless exactly one row holds the signed-in player's profile.
		ScoreLeaderboardItem row = Object.FindObjectsOfType<ScoreLeaderboardItem>().Single(r => r.bribetiaScoreObject != null && r.bribetiaScoreObject.bribetiaProfile.facebookId == world.MyId);
		Assert.True(world.WaitFor(() => !row.imageTile.facebookImage.IsHidden(), 2), "the picture is not shown");
		Texture picture = row.imageTile.facebookImage.renderer.material.mainTexture;
		Assert.Equal((64, 64), (picture.width, picture.height));
	}

	[Fact]
	public void TheOverlayShowsTheSameTotalsAsTheProfile() {
		world.Start();
		Assert.True(world.Sees("label \"Profile null\""));
		world.SignIn();
		Assert.True(world.WaitForLabel("CoinsText", "500", 3));

		CutiesPlayerProfile profile = AppManager.Current.cutiesPlayerProfile;
		List<string> look = world.Look();
		foreach (string total in new[] { "Tot Energy: " + profile.GetTotalEnergy(), "Tot Level: " + profile.GetTotalLevel(), "Tot Coins: " + profile.GetTotalCoins(), "Tot Diamonds: " + profile.GetTotalDiamonds() }) {
			Assert.Contains(look, l => l.StartsWith("label \"" + total + "\""));
		}
		// Coins are pinned to 500 as well, so the overlay and the profile agreeing on some other
		// value still fails.
		Assert.Contains(look, l => l.StartsWith("label \"Tot Coins: 500\""));
		Assert.True(world.WaitForLabel("FPSCounter", "30.00 FPS", 2));
	}
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// A round's jobs as a player does them: from the menu through the scenes the host loads, tapping
// buttons and dragging the mouse over the blocks' screen positions as `drag` does.
public class GamePlayTests {
	static CutiesPlayerProfile Profile { get { return AppManager.Current.cutiesPlayerProfile; } }

	[Fact]
	public void PlayShowsTheTutorialOnceThenGetReadyAndChainsOfThreeScore() {
		using (GameWorld w = new GameWorld()) {
			w.Config(c => c["gameSessionLength"] = 60);
			w.Start();
			Assert.Equal(5, Profile.GetTotalEnergy());
			w.Tap("PlayButton");
			Assert.Equal(4, Profile.GetTotalEnergy());

			// The tutorial's three steps, each showing its own pictures, then the get-ready countdown.
			Assert.True(w.WaitToSee("button TutorialNextButton", 5), "no tutorial");
			for (int step = 1; step <= 3; step++) {
				Assert.Equal(new[] { step }, new[] { 1, 2, 3 }.Where(s => !SpriteNamed("Step" + s + "Picture").IsHidden()));
				w.Wait(0.4f);
				w.Tap("TutorialNextButton");
			}
			Assert.True(w.WaitToSee("text \"GET READY\"", 2));
			Assert.False(w.Sees("TutorialNextButton"));
			Assert.True(w.WaitToSee("text \"GO!\"", 3));
			Round.WaitUntilPlaying(w);
			Assert.True(w.Sees("text \"01:00\""));
			// A minute is more than the last ten seconds: no warning.
			Assert.False(Round.Game.gameEndingWarning.WarningRunning);

			// A chain of three: removed, scored, shown where it ended, the grid refilled, both bars fed.
			List<ColorBlock> chain = Round.FindChain(3);
			int score = Round.ChainScore(chain);
			Vector3 end = Round.ScreenOf(chain[2]);
			Round.Drag(w, chain);
			Assert.All(chain, b => Assert.True(b.Despawned));
			Assert.Equal(score.ToString(), w.Label("ScoreLabel"));
			Assert.Contains(w.Look(), line => Round.IsTextNear(line, score.ToString(), end));
			Assert.Equal((score, score), ((int)Round.Game.powerBarClock.CurrentPower, (int)Round.Game.multiplier2XClock.CurrentPower));
			Round.WaitStill(w);
			Assert.Equal(42, Round.Grid.AllColorBlocks.Count);
			// Every block's glow or drop shadow sits on the block.
			Assert.All(Round.Grid.AllColorBlocks, b => Assert.True(Vector3.Distance(Flat(b.glowSprite.transform.position), Flat(b.transform.position)) < 0.1f, b + " glow at " + b.glowSprite.transform.position + ", block at " + b.transform.position));
			// A shake moves the camera about its place.
			Vector3 at = Camera.main.transform.position;
			Object.FindObjectOfType<CameraShaker>().ShakeIt();
			w.Wait(0.15f);
			Assert.True(Vector3.Distance(Camera.main.transform.position, at) <= 1.01f, "the camera left its place");
			// The score popup fades and goes.
			w.Wait(1.5f);
			Assert.DoesNotContain(w.Look(), line => Round.IsTextNear(line, score.ToString(), end));

			// Two blocks are let go.
			List<ColorBlock> pair = Round.FindChain(2);
			Round.Drag(w, pair);
			Assert.All(pair, b => Assert.False(b.Despawned));
			Assert.All(pair, b => Assert.Equal(ColorBlock.SelectState.Unselected, b.SelectionState));
			Assert.Equal(score.ToString(), w.Label("ScoreLabel"));

			// The next round shows no tutorial.
			w.Tap("PauseButton");
			w.Tap("PauseMenuButton");
			Assert.True(w.WaitToSee("button PlayButton", 3));
			w.Wait(0.4f);
			w.Tap("PlayButton");
			Assert.True(w.WaitToSee("text \"GET READY\"", 5));
			Assert.False(w.Sees("TutorialNextButton"));
			Assert.Equal(3, Profile.GetTotalEnergy());
		}
	}

	[Fact]
	public void PauseAndResumeFromTheButtonsTheAppAndTheBackKey() {
		using (GameWorld w = new GameWorld()) {
			w.Config(c => c["gameSessionLength"] = 60);
			w.Start();
			Round.Play(w);

			w.Tap("PauseButton");
			Assert.True(w.Sees("text \"PAUSED\""));
			string time = w.Label("TimeLabel");
			List<ColorBlock> chain = Round.FindChain(3);
			Round.Drag(w, chain);
			w.Wait(1.5f);
			Assert.Equal(time, w.Label("TimeLabel"));
			Assert.All(chain, b => Assert.False(b.Despawned));
			w.Tap("ResumeButton");
			Assert.False(w.Sees("PAUSED"));
			Assert.True(w.WaitFor(() => w.Label("TimeLabel") != time, 1.5f), "the clock did not go on");

			w.Command("pause");
			w.Command("resume");
			Assert.True(w.Sees("text \"PAUSED\""));
			time = w.Label("TimeLabel");
			w.Wait(1.2f);
			Assert.Equal(time, w.Label("TimeLabel"));
			w.Tap("ResumeButton");

			// The back key pauses a round, and again leaves the paused round for the menu.
			w.Command("key escape");
			Assert.True(w.Sees("text \"PAUSED\""));
			w.Command("key escape");
			Assert.True(w.WaitToSee("button PlayButton", 3));
			Assert.False(w.Sees("PauseButton"));
			Assert.Equal(1f, Time.timeScale);
		}
	}

	[Fact]
	public void BoostersPickedBeforeGoActInTheRoundAndAgainOnReplay() {
		using (GameWorld w = new GameWorld()) {
			w.Config(c => {
				c["gameSessionLength"] = 4;
				foreach (string booster in Boosters) {
					c[booster]["levelRequirement"] = 1;
					c[booster]["cost"] = 100;
				}
			});
			w.Server.StartCoins = 1000;
			w.Start();
			w.SignIn();
			int coins = Profile.GetTotalCoins();
			Assert.Equal(1000, coins);

			GoToBoosters(w);
			PickBooster(w, BoosterType.StartWithBombs);
			PickBooster(w, BoosterType.FinalBang);
			PickBooster(w, BoosterType.ExplodeColorAtEnd);
			w.Tap("GoButton");
			Round.ToPlaying(w);
			Assert.Equal((700, 4), (Profile.GetTotalCoins(), Profile.GetTotalEnergy()));

			// Three bombs to start with; at the end the commonest colour explodes (red wins a tie),
			// then every power-up left.
			Assert.Equal(3, Round.Grid.AllColorBlocks.Count(b => b.blockType == BlockType.BombCircle));
			BlockColor commonest = Round.Commonest();
			List<ColorBlock> ofColor = Round.Grid.AllColorBlocks.Where(b => b.blockColor == commonest).ToList();
			List<ColorBlock> powerups = Round.Grid.AllColorBlocks.Where(b => ColorBlockUtility.IsPowerupBlock(b.blockType)).ToList();
			Assert.True(w.WaitToSee("text \"TIME'S UP!\"", 8), "no time's up");
			Assert.All(ofColor.Concat(powerups), b => Assert.True(b.Despawned, b + " is left"));
			Assert.NotEqual("", Round.Game.scoreLabel.Text);
			coins = Profile.GetTotalCoins();

			// Replay: the same boosters again if affordable; swapped for the other three.
			Assert.True(w.WaitToSee("button ReplayButton", 5));
			w.Wait(0.4f);
			w.Tap("ReplayButton");
			Assert.True(w.WaitToSee("button GoButton", 3));
			w.Wait(0.4f);
			Assert.Equal(3, Object.FindObjectsOfType<SelectedBoosterButton>().Length);
			foreach (SelectedBoosterButton selected in Object.FindObjectsOfType<SelectedBoosterButton>()) {
				Round.TapButton(w, selected.GetComponentInChildren<UIButton>());
			}
			PickBooster(w, BoosterType.LongerMatch);
			PickBooster(w, BoosterType.StartWithMultiplier);
			PickBooster(w, BoosterType.ExtraTime);
			w.Tap("GoButton");
			Round.ToPlaying(w);
			Assert.Equal((coins - 300, 3), (Profile.GetTotalCoins(), Profile.GetTotalEnergy()));
			// Ten seconds more, and a 2X block.
			Assert.Equal("00:14", w.Label("TimeLabel"));
			ColorBlock multiplier = Assert.Single(Round.Grid.AllColorBlocks, b => b.blockType == BlockType.Multiplier2X);
			Assert.Equal("2X", multiplier.multiplierText.Text);
			Assert.True(w.Sees("text \"2X\""));
		}
	}

	[Fact]
	public void TimesUpRegistersTheRoundGivesItsRewardsAndTheLeaderboardShowsTheScore() {
		using (GameWorld w = new GameWorld()) {
			w.Config(ShortRoundThatLevelsUp);
			w.Start();
			w.SignIn();
			int coins = Profile.GetTotalCoins();
			Round.Play(w);
			Round.Game.showDebugInfoAfterGame = true;

			// All of a 4 s round is its last ten seconds: the edges flash.
			Assert.True(Round.Game.gameEndingWarning.WarningRunning);
			Assert.True(w.WaitFor(() => Round.Game.gameEndingWarning.flashSprites.All(s => !s.IsHidden()), 1), "no warning");

			List<ColorBlock> chain = Round.FindChain(3);
			int score = Round.ChainScore(chain);
			Round.Drag(w, chain);
			Assert.True(w.WaitToSee("text \"TIME'S UP!\"", 6), "no time's up");
			Assert.False(Round.Game.gameEndingWarning.WarningRunning);

			// Registered: coins at 0.1 a point, the level by the round's XP, the round's stats.
			int earned = (int)Math.Ceiling(score * 0.1);
			double level = 1 + (50 + 5 + score * 0.05) / 20;
			Assert.Equal(coins + earned, Profile.GetTotalCoins());
			Assert.Equal(level, Profile.GetTotalLevel(), 4);
			Assert.Equal(score, Profile.AllTimeHighScore);
			Assert.Contains("message box: TimePlayed: ", w.Said);
			Assert.Contains("FinalScore: " + score + "\n", w.Said);

			// The modal shows the round; the bar counts the coins up from before the round.
			Assert.True(w.WaitToSee("text \"GAME OVER\"", 4), "no game over");
			Assert.Equal((score.ToString(), earned.ToString()), (w.Label("FinalScore"), w.Label("EarnedCoins")));
			Assert.Equal(((int)(50 + 5 * level + score * 0.05)).ToString(), w.Label("EarnedXp"));
			Assert.True(w.WaitForLabel("CoinsText", coins.ToString(), 2), "the bar does not start from the coins before the round");
			Assert.True(w.WaitForLabel("CoinsText", (coins + earned).ToString(), 4), "no count-up");

			// Level 3 is reached: its reward is 300 coins.
			Assert.True(w.WaitToSee("button LevelUpBackButton", 6), "no level up");
			w.Wait(0.4f);
			Assert.Equal(("3", "300"), (w.Label("NewLevel"), w.Label("RewardAmount")));
			Assert.Equal(coins + earned + 300, Profile.GetTotalCoins());
			w.Tap("LevelUpBackButton");
			Assert.True(w.WaitToSee("button GameOverMenuButton", 2));
			w.Wait(0.4f);

			// The round's results are synced (the level's reward with the next sync): the server has
			// the score as this week's, and the menu's leaderboard shows it.
			Assert.True(w.WaitFor(() => TransactionManager.Current.GetUnsyncedHighscore() == 0, 5), "not synced");
			JObject me = w.Server.Me(w.Server.SignIn("fbtoken." + PlayerPrefs.GetString("FacebookStandInPlayerId")));
			Assert.Equal((score, score, coins + earned), ((int)me["highscore"], (int)me["score"], (int)(double)me["currencies"]["coins"]));
			w.Tap("GameOverMenuButton");
			Assert.True(w.WaitToSee("button PlayButton", 3));
			Assert.True(w.WaitForLabel("WeekScore", score.ToString(), 5), "the leaderboard has no score");
		}
	}

	[Fact]
	public void ReplayTappedBeforeTheLevelUpBelowTheBoostersLevelStartsTheRoundAfterIt() {
		using (GameWorld w = new GameWorld()) {
			// Every booster at level 10.
			w.Config(c => {
				ShortRoundThatLevelsUp(c);
				foreach (string booster in Boosters) {
					c[booster]["levelRequirement"] = 10;
				}
			});
			w.Start();
			Round.Play(w);
			Assert.True(w.WaitToSee("button ReplayButton", 10), "no game over");
			w.Wait(0.4f);
			w.Tap("ReplayButton");
			Assert.True(w.WaitToSee("button LevelUpBackButton", 3), "no level up");
			w.Wait(0.4f);
			w.Tap("LevelUpBackButton");
			Assert.True(w.WaitToSee("text \"GET READY\"", 5), "no new round");
		}
	}

	// The boosters' names in the settings.
	static readonly string[] Boosters = { "boosterExtraTime", "boosterFinalBang", "boosterStartWithBombs", "boosterStartWithMultiplier", "boosterLongerMatch", "boosterExplodeColorAtEnd" };

	// A short round; level 1 needs 20 XP, so the round's 55 and more level the player up.
	static void ShortRoundThatLevelsUp(JObject c) {
		c["gameSessionLength"] = 4;
		c["experienceConfigs"]["experienceConfig0"]["aValue"] = 20;
		c["experienceConfigs"]["experienceConfig0"]["bValue"] = 0;
	}

	// From the main menu's play button to the booster screen, past the modal of a newly unlocked booster.
	static void GoToBoosters(GameWorld w) {
		w.Tap("PlayButton");
		Assert.True(w.WaitFor(() => w.Sees("button GoButton") || w.Sees("button BoosterInfoOKButton"), 3), "no boosters");
		if (w.Sees("button BoosterInfoOKButton")) {
			w.Wait(0.4f);
			w.Tap("BoosterInfoOKButton");
			Assert.True(w.WaitToSee("button GoButton", 3), "no boosters");
		}
		w.Wait(0.4f);
	}

	// Taps the select button on the booster's row.
	static void PickBooster(GameWorld w, BoosterType type) {
		BoosterScrollListItem row = Object.FindObjectsOfType<BoosterScrollListItem>().Single(r => r.BoosterType == type);
		Round.TapButton(w, row.selectBoosterButton);
		Assert.True(row.Selected, type + " not selected");
	}

	static PackedSprite SpriteNamed(string name) {
		return Object.FindObjectsOfType<PackedSprite>().Single(s => s.name == name);
	}

	static Vector3 Flat(Vector3 v) {
		return new Vector3(v.x, v.y, 0f);
	}
}

// Driving a round: its manager and grid, the chains on it, and the mouse over its blocks.
static class Round {
	public static GameManager Game { get { return GameManager.Current; } }
	public static BlocksGrid Grid { get { return GameManager.Current.blocksGrid; } }

	// From the main menu's play button to the running round.
	public static void Play(GameWorld w) {
		w.Tap("PlayButton");
		ToPlaying(w);
	}

	// Through the tutorial (the first time) and the get-ready countdown.
	public static void ToPlaying(GameWorld w) {
		Assert.True(w.WaitFor(() => w.Sees("button TutorialNextButton") || w.Sees("GET READY"), 5), "the round did not start");
		for (int i = 0; i < 3 && w.Sees("button TutorialNextButton"); i++) {
			w.Wait(0.4f);
			w.Tap("TutorialNextButton");
		}
		WaitUntilPlaying(w);
	}

	public static void WaitUntilPlaying(GameWorld w) {
		Assert.True(w.WaitFor(() => Game != null && Game.GamePlayIsRunning, 5), "not playing");
		WaitStill(w);
	}

	// Until no block is falling into place.
	public static void WaitStill(GameWorld w) {
		Assert.True(w.WaitFor(() => Grid.AllColorBlocks.All(b => !b.IsFallingInPlace), 3), "blocks still falling");
	}

	// The first run of that many adjacent plain blocks of one colour.
	public static List<ColorBlock> FindChain(int length) {
		List<ColorBlock> blocks = Grid.AllColorBlocks.Where(b => b.blockType == BlockType.Normal && b.blockColor != BlockColor.Wildcard).ToList();
		foreach (ColorBlock start in blocks) {
			List<ColorBlock> chain = Extend(new List<ColorBlock> { start }, length, blocks);
			if (chain != null) {
				return chain;
			}
		}
		throw new InvalidOperationException("no chain of " + length);
	}

	static List<ColorBlock> Extend(List<ColorBlock> chain, int length, List<ColorBlock> blocks) {
		if (chain.Count == length) {
			return chain;
		}
		foreach (ColorBlock b in blocks) {
			if (!chain.Contains(b) && b.blockColor == chain[0].blockColor && Grid.IsBlockAdjacent(chain[chain.Count - 1], b)) {
				List<ColorBlock> longer = Extend(new List<ColorBlock>(chain) { b }, length, blocks);
				if (longer != null) {
					return longer;
				}
			}
		}
		return null;
	}

	// The blocks of the first one's colour joined to it, diagonals included.
	public static HashSet<ColorBlock> Group(ColorBlock start) {
		HashSet<ColorBlock> group = new HashSet<ColorBlock> { start };
		Stack<ColorBlock> open = new Stack<ColorBlock>(group);
		while (open.Count > 0) {
			ColorBlock b = open.Pop();
			foreach (ColorBlock n in Grid.AllColorBlocks.Where(n => n.blockColor == start.blockColor && Grid.IsBlockAdjacent(b, n))) {
				if (group.Add(n)) {
					open.Push(n);
				}
			}
		}
		return group;
	}

	// A chain's points at multiplier 1 with the shipped settings: 10 a block past two (20 when the
	// chain takes its whole group), times (n - 2)^0.5, to the nearest 5.
	public static int ChainScore(List<ColorBlock> chain) {
		int n = chain.Count;
		float perBlock = Group(chain[0]).SetEquals(chain) ? 20f : 10f;
		return (int)(Math.Round(perBlock * Math.Pow(n - 2, 1.5) / 5, MidpointRounding.AwayFromZero) * 5);
	}

	public static BlockColor Commonest() {
		BlockColor best = BlockColor.Red;
		foreach (BlockColor c in new[] { BlockColor.Yellow, BlockColor.Green, BlockColor.Blue, BlockColor.Purple }) {
			if (Grid.AllColorBlocks.Count(b => b.blockColor == c) > Grid.AllColorBlocks.Count(b => b.blockColor == best)) {
				best = c;
			}
		}
		return best;
	}

	public static Vector3 ScreenOf(Component c) {
		return Camera.main.WorldToScreenPoint(c.transform.position);
	}

	static string Point(Vector3 s) {
		return string.Format(CultureInfo.InvariantCulture, "{0:F0},{1:F0}", s.x, s.y);
	}

	// The player's drag over the blocks' places on screen.
	public static void Drag(GameWorld w, IEnumerable<ColorBlock> blocks) {
		w.Drag(string.Join(" ", blocks.Select(b => Point(ScreenOf(b)))));
	}

	// A look line showing that text within 40 pixels of the point.
	public static bool IsTextNear(string line, string text, Vector3 s) {
		string head = "text \"" + text + "\" at ";
		if (!line.StartsWith(head)) {
			return false;
		}
		string[] xy = line.Substring(head.Length).Split(',');
		return Math.Abs(float.Parse(xy[0], CultureInfo.InvariantCulture) - s.x) < 40 && Math.Abs(float.Parse(xy[1], CultureInfo.InvariantCulture) - s.y) < 40;
	}

	// A tap on that very button by the name look gives it (NAME#2, ... where rows repeat a name).
	public static void TapButton(GameWorld w, UIButton button) {
		string at = " at " + Point(ScreenOf(button));
		string line = w.Look().FirstOrDefault(l => (l.StartsWith("button " + button.name + " ") || l.StartsWith("button " + button.name + "#")) && l.Contains(at));
		Assert.True(line != null, button.name + " is not seen");
		w.Tap(line.Substring("button ".Length, line.IndexOf(" at ") - "button ".Length));
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The game as the host runs it, kept for the rules tests: a long round, so none ends by itself.
public sealed class RulesWorld : IDisposable {
	public readonly GameWorld World = new GameWorld();

	public RulesWorld() {
		World.Config(c => c["gameSessionLength"] = 600);
		World.Start();
	}

	public void Dispose() {
		World.Dispose();
	}
}

// The rules a round rests on, each group in a fresh round on a grid laid out for it: no two
// neighbours share a colour but the purple blocks placed, so the chains are the ones dragged.
public class GameRulesTests : IClassFixture<RulesWorld> {
	readonly GameWorld w;

	public GameRulesTests(RulesWorld world) {
		w = world.World;
	}

	static GameManager Game { get { return Round.Game; } }
	static CutiesPlayerProfile Profile { get { return AppManager.Current.cutiesPlayerProfile; } }

	// A new round as the menu starts one, with those boosters.
	void NewRound(params BoosterType[] boosters) {
		if (GameBasicsManager.Current.ActiveGameScene == GameScenes.Game) {
			// As a player would, once any screen has come in.
			w.Wait(0.5f);
			Game.LoadMenuNow();
			Assert.True(w.WaitToSee("button PlayButton", 3));
			w.Wait(0.3f);
		}
		AppManager.Current.selectedBoosterTypes = boosters;
		GameBasicsManager.Current.StartGameSession();
		Round.ToPlaying(w);
	}

	// Lays the grid out: rows of red and yellow, then green and blue, and at the cells given a purple
	// block of a kind: P plain, W wild guy, T clock, M multiplier, O round bomb, H row bomb, V column
	// bomb, X diagonal bomb, C cross bomb; or at Z a transparent block.
	ColorBlock[,] Lay(params (int row, int col, char kind)[] cells) {
		Round.WaitStill(w);
		ColorBlockSpawnInfo[] spawn = new ColorBlockSpawnInfo[BlocksGrid.ROWS * BlocksGrid.COLUMNS];
		BlockColor[] pattern = { BlockColor.Red, BlockColor.Yellow, BlockColor.Green, BlockColor.Blue };
		for (int i = 0; i < spawn.Length; i++) {
			spawn[i].blockColor = pattern[(i / BlocksGrid.COLUMNS % 2) * 2 + i % BlocksGrid.COLUMNS % 2];
		}
		foreach (var cell in cells) {
			int i = cell.row * BlocksGrid.COLUMNS + cell.col;
			spawn[i].blockColor = cell.kind == 'Z' ? BlockColor.Transparent : BlockColor.Purple;
			spawn[i].blockType = Kind(cell.kind);
			spawn[i].currentMultiplier = Game.GlobalScoreMultiplier + 1;
		}
		Round.Grid.Clear();
		Round.Grid.Initialize(0, spawn);
		ColorBlock[,] grid = new ColorBlock[BlocksGrid.ROWS, BlocksGrid.COLUMNS];
		for (int r = 0; r < BlocksGrid.ROWS; r++) {
			for (int c = 0; c < BlocksGrid.COLUMNS; c++) {
				grid[r, c] = Round.Grid.GetColorBlock(r, c, 0);
			}
		}
		w.Wait(0.1f);
		return grid;
	}

	static BlockType Kind(char kind) {
		switch (kind) {
		case 'W': return BlockType.WildBomb;
		case 'T': return BlockType.TimePowerup;
		case 'M': return BlockType.Multiplier2X;
		case 'O': return BlockType.BombCircle;
		case 'H': return BlockType.BombHorizontal;
		case 'V': return BlockType.BombVertical;
		case 'X': return BlockType.BombX;
		case 'C': return BlockType.BombPlus;
		default: return BlockType.Normal;
		}
	}

	void Drag(ColorBlock[,] grid, params (int row, int col)[] cells) {
		Round.Drag(w, cells.Select(c => grid[c.row, c.col]));
	}

	static int BombsInStats() {
		MatchStat s = (MatchStat)typeof(GameManager).GetField("_currentMatchStat", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Game);
		return s.amountOfSmallBombs + s.amountOfLineBombs + s.amountOfCrossBombs + s.amountOfHybercubes;
	}

	int Score() {
		return Game.scoreLabel.Text == "" ? 0 : int.Parse(Game.scoreLabel.Text.Replace(",", ""));
	}

	// The cells whose blocks are gone.
	static HashSet<(int, int)> Gone(ColorBlock[,] grid) {
		HashSet<(int, int)> gone = new HashSet<(int, int)>();
		for (int r = 0; r < BlocksGrid.ROWS; r++) {
			for (int c = 0; c < BlocksGrid.COLUMNS; c++) {
				if (grid[r, c].Despawned) {
					gone.Add((r, c));
				}
			}
		}
		return gone;
	}

	static HashSet<(int, int)> Cells(Func<int, int, bool> which) {
		HashSet<(int, int)> cells = new HashSet<(int, int)>();
		for (int r = 0; r < BlocksGrid.ROWS; r++) {
			for (int c = 0; c < BlocksGrid.COLUMNS; c++) {
				if (which(r, c)) {
					cells.Add((r, c));
				}
			}
		}
		return cells;
	}

	[Fact]
	public void AChainIsThreeOrMoreNeighboursOfOneColourAndTheGridAlwaysHasOne() {
		NewRound();
		ColorBlock[,] g = Lay((3, 1, 'P'), (3, 2, 'P'), (2, 3, 'P'), (5, 0, 'P'), (5, 2, 'P'));
		// Two are let go; a block of another colour or out of reach does not join.
		Drag(g, (3, 1), (3, 2));
		Drag(g, (5, 0), (5, 1), (5, 2));
		Drag(g, (3, 1), (3, 2), (3, 3));
		Assert.Empty(Gone(g));
		Assert.All(g.Cast<ColorBlock>(), b => Assert.Equal(ColorBlock.SelectState.Unselected, b.SelectionState));
		// Diagonals count.
		Drag(g, (3, 1), (3, 2), (2, 3));
		Assert.Equal(new HashSet<(int, int)> { (3, 1), (3, 2), (2, 3) }, Gone(g));

		// A wild guy joins any colour, and then the colour of the chain.
		g = Lay((4, 1, 'P'), (4, 2, 'W'), (4, 3, 'P'), (5, 4, 'P'));
		Drag(g, (4, 1), (4, 2), (5, 3));
		Assert.Empty(Gone(g));
		Drag(g, (4, 2), (4, 3), (5, 4));
		Assert.Equal(new HashSet<(int, int)> { (4, 1), (4, 2), (4, 3), (5, 4) }, Gone(g));

		// With no chain of three the grid is mended: a pair on the bottom row gets its third to the
		// right, a pair ending in the right column its third below.
		g = Lay((6, 2, 'P'), (6, 3, 'P'));
		Game.CheckGridAndFixToValid();
		Assert.Equal(BlockColor.Purple, g[6, 4].blockColor);
		g = Lay((2, 4, 'P'), (2, 5, 'P'));
		Game.CheckGridAndFixToValid();
		Assert.Equal((BlockColor.Purple, BlockColor.Green), (g[3, 5].blockColor, g[3, 2].blockColor));

		// A transparent block keeps its cell when the grid refills; the block above it stays.
		g = Lay((6, 0, 'Z'), (3, 1, 'P'), (3, 2, 'P'), (3, 3, 'P'));
		Drag(g, (3, 1), (3, 2), (3, 3));
		Round.WaitStill(w);
		Assert.Equal((g[6, 0], g[5, 0]), (Round.Grid.GetColorBlock(6, 0, 0), Round.Grid.GetColorBlock(5, 0, 0)));
	}

	[Fact]
	public void AChainScoresTenABlockPastTwoGrowingWithItsLengthAndDoubleForAWholeGroup() {
		NewRound();
		// (points, chain): a whole group of three, three of four, five of six, a whole group of four.
		var chains = new (int points, (int, int)[] dragged, (int, int, char)[] laid)[] {
			(20, new[] { (3, 1), (3, 2), (3, 3) }, new[] { (3, 1, 'P'), (3, 2, 'P'), (3, 3, 'P') }),
			(10, new[] { (3, 1), (3, 2), (3, 3) }, new[] { (3, 1, 'P'), (3, 2, 'P'), (3, 3, 'P'), (3, 4, 'P') }),
			(50, new[] { (3, 0), (3, 1), (3, 2), (3, 3), (3, 4) }, Enumerable.Range(0, 6).Select(c => (3, c, 'P')).ToArray()),
			(55, new[] { (2, 1), (2, 2), (2, 3), (2, 4) }, new[] { (2, 1, 'P'), (2, 2, 'P'), (2, 3, 'P'), (2, 4, 'P') }),
			// a wild guy between the only two of its colour, scored as three
			(20, new[] { (3, 1), (3, 2), (3, 3) }, new[] { (3, 1, 'P'), (3, 2, 'W'), (3, 3, 'P') })
		};
		foreach (var chain in chains) {
			ColorBlock[,] g = Lay(chain.laid);
			int score = Score();
			Game.powerBarClock.Clear();
			Game.multiplier2XClock.Clear();
			Drag(g, chain.dragged);
			Assert.Equal(score + chain.points, Score());
			// Both bars get the chain's points.
			Assert.Equal((chain.points, chain.points), ((int)Game.powerBarClock.CurrentPower, (int)Game.multiplier2XClock.CurrentPower));
		}
		Assert.Contains(w.Look(), line => line.StartsWith("text \"NEAT\""));
	}

	[Fact]
	public void EachBombClearsItsPattern() {
		NewRound();
		var bombs = new (char kind, HashSet<(int, int)> cleared)[] {
			('O', Cells((r, c) => Math.Abs(r - 3) <= 1 && Math.Abs(c - 2) <= 1)),
			('H', Cells((r, c) => r == 3)),
			('V', Cells((r, c) => c == 2 || (r == 3 && c == 1) || (r == 3 && c == 3))),
			('C', Cells((r, c) => r == 3 || c == 2)),
			('X', Cells((r, c) => Math.Abs(r - 3) == Math.Abs(c - 2) || (r == 3 && Math.Abs(c - 2) == 1))),
			('W', new HashSet<(int, int)> { (3, 1), (3, 2), (3, 3), (0, 0), (6, 5) })
		};
		foreach (var bomb in bombs) {
			ColorBlock[,] g = Lay((3, 1, 'P'), (3, 2, bomb.kind), (3, 3, 'P'), (0, 0, 'P'), (6, 5, 'P'));
			int before = BombsInStats();
			Drag(g, (3, 1), (3, 2), (3, 3));
			Assert.Equal(bomb.cleared, Gone(g));
			// Once in the round's stats, however often the drag showed its blast.
			Assert.Equal(before + 1, BombsInStats());
		}
	}

	[Fact]
	public void AClockAddsFiveSecondsAndAMultiplierRaisesTheMultiplier() {
		NewRound();
		// Once, also when a bomb of the same drag blasts the clock too.
		foreach (var laid in new[] { new[] { (3, 1, 'P'), (3, 2, 'T'), (3, 3, 'P') }, new[] { (3, 1, 'P'), (3, 2, 'O'), (3, 3, 'T') } }) {
			ColorBlock[,] clock = Lay(laid);
			float left = Game.countDownTimer.GetTimeRemaining();
			Drag(clock, (3, 1), (3, 2), (3, 3));
			Assert.InRange(Game.countDownTimer.GetTimeRemaining() - left, 4.4f, 5f);
		}

		// The raised multiplier counts from the chain that raises it; a multiplier block left
		// shows the next.
		ColorBlock[,] g = Lay((3, 1, 'P'), (3, 2, 'M'), (3, 3, 'P'), (0, 0, 'M'));
		Assert.Equal("2X", g[0, 0].multiplierText.Text);
		int score = Score();
		Drag(g, (3, 1), (3, 2), (3, 3));
		Assert.Equal(2, Game.GlobalScoreMultiplier);
		Assert.Equal("2X", Game.globalScoreMultiplierLabel.Text);
		Assert.Equal("3X", g[0, 0].multiplierText.Text);
		Assert.Equal(score + 40, Score());
		g = Lay((3, 1, 'P'), (3, 2, 'P'), (3, 3, 'P'));
		Drag(g, (3, 1), (3, 2), (3, 3));
		Assert.Equal(score + 80, Score());
	}
}

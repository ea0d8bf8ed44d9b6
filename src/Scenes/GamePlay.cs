/*
 * Builds the round's scene in code from GameBasicsScene's helpers. First come the prefabs, under
 * an inactive container. Then comes the inactive GameScene root, whose GameManager is wired field
 * by field to the HUD labels, bars, grid, modals and effect managers. Last comes an
 * ObjectPoolPrespawner at the root listing how many clones of each prefab to prepare. The same
 * prefab references handed to the grid and the effect managers are the ones given to the
 * prespawner.
 */
using UnityEngine;

// The GamePlay scene, loaded next to GameBasics when a round starts: an active object tagged
// DisabledGameSceneRef pointing at the game's root, which is loaded inactive and started by
// GameBasicsManager.StartGameSession; the prefabs the round clones are kept apart, inactive.
public static class GamePlayScene {
	/// <summary>
	/// Every colour is joined with every look to make the face's state names. That gives 5 × 7 = 35
	/// names, such as "Red" for the empty look and "BlueBomb", on top of its first state, WildGuy.
	/// </summary>
	static readonly string[] blockColors = { "Red", "Yellow", "Green", "Blue", "Purple" };
	static readonly string[] blockLooks = { "", "Happy", "Blinking", "Bomb", "Cross", "Clock", "MultiplierPowerup" };

	public static void Build() {
		Transform prefabs = GameBasicsScene.Container("GamePlayPrefabs").transform;
		GameObject colorBlockPrefab = ColorBlockPrefab(prefabs);
		CombatText combatTextPrefab = GameBasicsScene.Add<CombatText>(prefabs, "CombatText", 0f, 0f);
		// The combat text's label sits on the same object as CombatText, not on a child.
		combatTextPrefab.gameObject.AddComponent<SpriteText>();
		GameObject pulseRingPrefab = EffectPrefab<BombPulseRing>(prefabs, "BombPulseRing");
		GameObject beamPrefab = EffectPrefab<CrossBombEnergyBeam>(prefabs, "CrossBombEnergyBeam");
		GameObject wildguyPrefab = EffectPrefab<WildguyEffect>(prefabs, "WildguyEffect");

		GameObject game = GameBasicsScene.Container("GameScene");
		GameObject sceneRef = new GameObject("DisabledGameSceneRef");
		sceneRef.tag = "DisabledGameSceneRef";
		sceneRef.AddComponent<DisabledGameSceneRef>().gameScene = game;

		// The board (HUD, grid, pause modal) moves between the middle and the hide marker.
		GameManager manager = game.AddComponent<GameManager>();
		Transform board = GameBasicsScene.Child(game.transform, "Board", 0f, 0f).transform;
		manager.gameSceneParentObject = board;
		// The hide marker hangs under the scene reference, not under the board, so it stays put
		// while the board moves toward it.
		manager.gameSceneParentHidePosition = GameBasicsScene.Child(sceneRef.transform, "GameHidePosition", 20f, 0f).transform;
		manager.gameBg = GameBasicsScene.Sprite(board, "GameBackground", 0f, 0f);

		Transform topBar = GameBasicsScene.Child(board, "TopBar", 0f, 4.2f).transform;
		manager.topMenuBar = topBar.gameObject;
		manager.timeRemainingLabel = GameBasicsScene.Label(topBar, "TimeLabel", -2.2f, 0.3f, "");
		manager.scoreLabel = GameBasicsScene.Label(topBar, "ScoreLabel", 0f, 0.3f, "");
		manager.globalScoreMultiplierLabel = GameBasicsScene.Label(topBar, "MultiplierLabel", 2.2f, 0.3f, "");
		manager.timeLeftBar = Bar(topBar, "TimeBar", -1f, -0.2f);
		manager.powerBarClock = Bar(topBar, "ClockBar", -2.2f, -0.6f);
		manager.multiplier2XClock = Bar(topBar, "MultiplierBar", 0.2f, -0.6f);
		GameBasicsScene.Button(topBar, "PauseButton", 2.8f, -0.4f, manager, "PauseGame", true);

		// Six columns and seven rows from the top left block, centred under the HUD.
		BlocksGrid grid = GameBasicsScene.Add<BlocksGrid>(board, "BlocksGrid", -2.5f * BlocksGrid.BLOCK_WIDTH, 3f * BlocksGrid.BLOCK_HEIGHT - 0.2f);
		grid.colorBlockPrefab = colorBlockPrefab;
		// New blocks start 1.5 units above the grid's origin, which is the top-left block.
		grid.newBlocksFallFromPosition = GameBasicsScene.Child(grid.transform, "NewBlocksFallFrom", 0f, 1.5f).transform;
		manager.blocksGrid = grid;

		GameEndingWarning warning = GameBasicsScene.Add<GameEndingWarning>(board, "GameEndingWarning", 0f, 0f);
		// The two warning flashes sit at x -3 and x +3, on either side of the grid.
		warning.flashSprites = new PackedSprite[] {
			GameBasicsScene.Sprite(warning.transform, "WarningFlashLeft", -3f, 0f),
			GameBasicsScene.Sprite(warning.transform, "WarningFlashRight", 3f, 0f)
		};
		manager.gameEndingWarning = warning;

		Transform pauseModal = GameBasicsScene.Child(board, "PauseModal", 0f, 20f).transform;
		// Child always uses z 0, so the position is set again to bring the modal to z -5. That
		// places it in front of the board's objects, nearer the camera at -10, and twenty units
		// above them.
		pauseModal.localPosition = new Vector3(0f, 20f, -5f);
		GameBasicsScene.Label(pauseModal, "PausedCaption", 0f, 1.5f, "PAUSED");
		GameBasicsScene.Button(pauseModal, "ResumeButton", 0f, 0f, manager, "ResumeGame", true);
		GameBasicsScene.Button(pauseModal, "PauseMenuButton", 0f, -1.2f, manager, "LoadMenu", true);
		manager.pauseModal = pauseModal;
		manager.blackDimOverlayBlocker = GameBasicsScene.Sprite(board, "DimBlocker", 0f, 30f).transform;

		manager.countDownTimer = GameBasicsScene.Add<CountdownTimer>(game.transform, "CountdownTimer", 0f, 0f);

		GetReadyCountdown getReady = GameBasicsScene.Add<GetReadyCountdown>(game.transform, "GetReadyCountdown", 0f, 30f);
		// The countdown's zIndex is set to -3.
		getReady.zIndex = -3f;
		getReady.readyText = GameBasicsScene.Label(getReady.transform, "ReadyText", 0f, 0f, "GET READY");
		getReady.goText = GameBasicsScene.Label(getReady.transform, "GoText", 0f, 0f, "GO!");
		getReady.timesUpText = GameBasicsScene.Label(getReady.transform, "TimesUpText", 0f, 0f, "TIME'S UP!");
		manager.getReadyCountdown = getReady;

		manager.gameOverModal = BuildGameOverModal(game.transform);

		PowerupEffectManager effects = GameBasicsScene.Add<PowerupEffectManager>(game.transform, "PowerupEffectManager", 0f, 0f);
		effects.bombPulseRingPrefab = pulseRingPrefab;
		effects.crossBombEnergyBeamPrefab = beamPrefab;
		effects.wildguyEffectPrefab = wildguyPrefab;

		CombatTextManager combatTexts = GameBasicsScene.Add<CombatTextManager>(game.transform, "CombatTextManager", 0f, 0f);
		combatTexts.combatTextPrefab = combatTextPrefab.gameObject;
		combatTexts.leftXBound = -2.8f;
		combatTexts.rightXBound = 2.8f;

		// Camera.main is read at build time and is null unless a camera tagged MainCamera already
		// exists, such as the one GameBasicsScene.Build creates.
		GameBasicsScene.Add<CameraShaker>(game.transform, "CameraShaker", 0f, 0f).cam = Camera.main;

		// Destroys its own object once the pools are warm.
		ObjectPoolPrespawner prespawner = GameBasicsScene.Add<ObjectPoolPrespawner>(null, "ObjectPoolPrespawner", 0f, 0f);
		// The counts are 50 blocks, 6 combat texts, 4 pulse rings, 2 beams and 4 wildguy effects,
		// each keyed to the same prefab object used above.
		prespawner.objectsToPrespawn = new ObjectPoolPrespawnItem[] {
			new ObjectPoolPrespawnItem { obj = colorBlockPrefab, numberOfItemsToSpawn = 50 },
			new ObjectPoolPrespawnItem { obj = combatTextPrefab.gameObject, numberOfItemsToSpawn = 6 },
			new ObjectPoolPrespawnItem { obj = pulseRingPrefab, numberOfItemsToSpawn = 4 },
			new ObjectPoolPrespawnItem { obj = beamPrefab, numberOfItemsToSpawn = 2 },
			new ObjectPoolPrespawnItem { obj = wildguyPrefab, numberOfItemsToSpawn = 4 }
		};
	}

	// A block: its collider on the block itself, so look names it by its colour; its body, which
	// shakes, holds the face (a state for each colour and kind), the selection, the glow or drop
	// shadow and the multiplier label.
	static GameObject ColorBlockPrefab(Transform prefabs) {
		ColorBlock block = GameBasicsScene.Add<ColorBlock>(prefabs, "ColorBlock", 0f, 0f);
		BoxCollider box = block.gameObject.AddComponent<BoxCollider>();
		// The collider covers one grid cell, BLOCK_WIDTH by BLOCK_HEIGHT, and is 0.2 deep. It is
		// the only entry in blockColliders.
		box.size = new Vector3(BlocksGrid.BLOCK_WIDTH, BlocksGrid.BLOCK_HEIGHT, 0.2f);
		block.blockColliders = new BoxCollider[] { box };
		block.bodyObject = GameBasicsScene.Child(block.transform, "Body", 0f, 0f);
		Transform body = block.bodyObject.transform;
		block.backgroundSprite = GameBasicsScene.Sprite(body, "Face", 0f, 0f, "WildGuy");
		foreach (string color in blockColors) {
			foreach (string look in blockLooks) {
				// One animation is added per colour and look name, all on the single face sprite.
				block.backgroundSprite.AddAnim(color + look);
			}
		}
		block.selectionSprite = GameBasicsScene.Sprite(body, "Selection", 0f, 0f, "Selection");
		// One sprite carries both the glow and the drop shadow as two states.
		block.glowSprite = GameBasicsScene.Sprite(body, "Glow", 0f, 0f, "WhiteGlow", "DropShadow");
		block.multiplierText = GameBasicsScene.Label(body, "MultiplierText", 0f, 0f, "");
		return block.gameObject;
	}

	static GameObject EffectPrefab<T>(Transform prefabs, string name) where T : Component {
		// Each effect is a sprite whose only state has the prefab's own name, with the effect
		// component added on the same object.
		GameObject effect = GameBasicsScene.Sprite(prefabs, name, 0f, 0f, name).gameObject;
		effect.AddComponent<T>();
		return effect;
	}

	// The results screen, off screen until the screens manager brings it in, and its level-up modal.
	static GameOverModal BuildGameOverModal(Transform parent) {
		// The results screen starts at x -10, like the other screens.
		GameOverModal modal = GameBasicsScene.Add<GameOverModal>(parent, "GameOverModal", -10f, 0f);
		modal.gameScreenType = GameScreenType.GameOver;
		Transform t = modal.transform;
		modal.panelCaption = GameBasicsScene.Label(t, "GameOverCaption", 0f, 3.4f, "GAME OVER");
		modal.scoreText = GameBasicsScene.PulsingLabel(t, "FinalScore", 0f, 2.2f);
		modal.coinIcon = GameBasicsScene.Sprite(t, "EarnedCoinsIcon", -1.6f, 1f, "coins");
		modal.coinsText = GameBasicsScene.PulsingLabel(t, "EarnedCoins", -1f, 1f);
		modal.xpIcon = GameBasicsScene.Sprite(t, "EarnedXpIcon", 0.6f, 1f, "xp");
		modal.xpText = GameBasicsScene.PulsingLabel(t, "EarnedXp", 1.2f, 1f);
		modal.tipText = GameBasicsScene.Label(t, "Tip", 0f, -0.5f, "");
		GameBasicsScene.Button(t, "GameOverMenuButton", -1.4f, -3f, modal, "LoadMenu", true);
		// Only the replay button is kept in a field. The menu button is reached only through its
		// method name.
		modal.playButton = GameBasicsScene.Button(t, "ReplayButton", 1.4f, -3f, modal, "Replay", true);

		// The level-up screen is a sibling of the results screen under the same parent, not its
		// child. The two are joined only through modal.levelUpScreen.
		LevelUpScreen levelUp = GameBasicsScene.Add<LevelUpScreen>(parent, "LevelUpScreen", -10f, 0f);
		levelUp.gameScreenType = GameScreenType.MenuLevelUp;
		t = levelUp.transform;
		levelUp.panelCaption = GameBasicsScene.Label(t, "LevelUpCaption", 0f, 2.4f, "");
		levelUp.newLevel = GameBasicsScene.Label(t, "NewLevel", 0f, 1.4f, "");
		// The reward icon has two states, coins and diamonds.
		levelUp.rewardTypeIcon = GameBasicsScene.Sprite(t, "RewardIcon", -0.8f, 0f, "coins", "diamonds");
		levelUp.rewardAmountX = GameBasicsScene.Label(t, "RewardX", -0.3f, 0f, "X");
		levelUp.rewardAmount = GameBasicsScene.Label(t, "RewardAmount", 0.4f, 0f, "");
		GameBasicsScene.Button(t, "LevelUpBackButton", 0f, -1.6f, levelUp, "GoBack", true);
		modal.levelUpScreen = levelUp;
		return modal;
	}

	// A bar two units wide that the power truncates from the right, with its edge marker.
	static PowerBar Bar(Transform parent, string name, float x, float y) {
		PowerBar bar = GameBasicsScene.Add<PowerBar>(parent, name, x, y);
		// The fill is 2 units wide and 0.2 high. The edge marker starts at the same origin as the
		// fill.
		bar.barSprite = GameBasicsScene.Sprite(bar.transform, name + "Fill", 0f, 0f);
		bar.barSprite.width = 2f;
		bar.barSprite.height = 0.2f;
		bar.barEdgeSprite = GameBasicsScene.Sprite(bar.transform, name + "Edge", 0f, 0f);
		return bar;
	}
}

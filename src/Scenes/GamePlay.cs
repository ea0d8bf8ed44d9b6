using UnityEngine;

// The GamePlay scene: an active object tagged DisabledGameSceneRef pointing at the game's root, which
// is loaded inactive and started by GameBasicsManager.StartGameSession; the prefabs the game clones
// are kept under an inactive object of their own.
public static class GamePlayScene {
	static readonly string[] BlockColors = { "Red", "Yellow", "Green", "Blue", "Purple" };

	public static void Build() {
		GameObject prefabs = new GameObject("GamePlayPrefabs");
		prefabs.SetActive(false);
		GameObject colorBlockPrefab = ColorBlockPrefab(prefabs.transform);
		GameObject combatTextPrefab = Child(prefabs.transform, "CombatText", Vector3.zero);
		combatTextPrefab.AddComponent<SpriteText>();
		combatTextPrefab.AddComponent<CombatText>();
		GameObject pulseRingPrefab = EffectPrefab<BombPulseRing>(prefabs.transform, "BombPulseRing");
		GameObject beamPrefab = EffectPrefab<CrossBombEnergyBeam>(prefabs.transform, "CrossBombEnergyBeam");
		GameObject wildguyPrefab = EffectPrefab<WildguyEffect>(prefabs.transform, "WildguyEffect");

		GameObject game = new GameObject("GameScene");
		game.SetActive(false);
		GameObject sceneRef = new GameObject("DisabledGameSceneRef");
		sceneRef.tag = "DisabledGameSceneRef";
		sceneRef.AddComponent<DisabledGameSceneRef>().gameScene = game;
		Transform hidePosition = Child(sceneRef.transform, "GameHidePosition", new Vector3(20f, 0f, 0f)).transform;

		GameManager manager = game.AddComponent<GameManager>();
		Transform board = Child(game.transform, "Board", Vector3.zero).transform;
		manager.gameSceneParentObject = board;
		manager.gameSceneParentHidePosition = hidePosition;
		manager.gameBg = Sprite(board, "Background", new Vector3(0f, 0f, 5f), "GameBackground");

		// The HUD along the top: labels, the three bars and the pause button.
		GameObject topBar = Child(board, "TopBar", new Vector3(0f, 4.2f, -1f));
		manager.topMenuBar = topBar;
		manager.scoreLabel = Label(topBar.transform, "ScoreLabel", new Vector3(0f, 0.3f, 0f), "");
		manager.timeRemainingLabel = Label(topBar.transform, "TimeLabel", new Vector3(-2.2f, 0.3f, 0f), "");
		manager.globalScoreMultiplierLabel = Label(topBar.transform, "MultiplierLabel", new Vector3(2.2f, 0.3f, 0f), "");
		manager.timeLeftBar = Bar(topBar.transform, "TimeBar", new Vector3(-1.5f, -0.3f, 0f));
		manager.powerBarClock = Bar(topBar.transform, "ClockBar", new Vector3(-1.5f, -0.6f, 0f));
		manager.multiplier2XClock = Bar(topBar.transform, "MultiplierBar", new Vector3(0.5f, -0.6f, 0f));
		Button<UIButton>(topBar.transform, "Pause", new Vector3(2.8f, -0.3f, 0f), manager, "PauseGame");

		// The grid: 6 columns of 0.557 and 7 rows of 0.56 from its top left block, centred on screen.
		BlocksGrid grid = Child(board, "BlocksGrid", new Vector3(-2.5f * BlocksGrid.BLOCK_WIDTH, 3f * BlocksGrid.BLOCK_HEIGHT - 0.2f, 0f)).AddComponent<BlocksGrid>();
		grid.colorBlockPrefab = colorBlockPrefab;
		grid.newBlocksFallFromPosition = Child(grid.transform, "NewBlocksFallFrom", new Vector3(0f, 1.5f, 0f)).transform;
		manager.blocksGrid = grid;

		GameEndingWarning warning = Child(board, "GameEndingWarning", new Vector3(0f, 0f, -1.5f)).AddComponent<GameEndingWarning>();
		warning.flashSprites = new PackedSprite[] {
			Sprite(warning.transform, "FlashLeft", new Vector3(-3f, 0f, 0f), "RedFlash"),
			Sprite(warning.transform, "FlashRight", new Vector3(3f, 0f, 0f), "RedFlash")
		};
		manager.gameEndingWarning = warning;

		// Paused: the modal comes down to the middle of the board, the dim blocker behind it.
		Transform pauseModal = Child(board, "PauseModal", new Vector3(0f, 20f, -5f)).transform;
		Label(pauseModal, "PausedCaption", new Vector3(0f, 1.5f, 0f), "Paused");
		Button<UIButton>(pauseModal, "Resume", new Vector3(0f, 0f, 0f), manager, "ResumeGame");
		Button<UIButton>(pauseModal, "Menu", new Vector3(0f, -1f, 0f), manager, "LoadMenu");
		manager.pauseModal = pauseModal;
		manager.blackDimOverlayBlocker = Sprite(board, "DimBlocker", new Vector3(0f, 30f, 0f), "Black").transform;

		CountdownTimer timer = Child(game.transform, "CountdownTimer", Vector3.zero).AddComponent<CountdownTimer>();
		manager.countDownTimer = timer;

		GetReadyCountdown getReady = Child(game.transform, "GetReadyCountdown", new Vector3(0f, 30f, -3f)).AddComponent<GetReadyCountdown>();
		getReady.zIndex = -3f;
		getReady.readyText = Label(getReady.transform, "ReadyText", Vector3.zero, "Get ready");
		getReady.goText = Label(getReady.transform, "GoText", Vector3.zero, "Go!");
		getReady.timesUpText = Label(getReady.transform, "TimesUpText", Vector3.zero, "Time's up!");
		manager.getReadyCountdown = getReady;

		manager.gameOverModal = BuildGameOverModal(game.transform);

		PowerupEffectManager effects = Child(game.transform, "PowerupEffectManager", Vector3.zero).AddComponent<PowerupEffectManager>();
		effects.bombPulseRingPrefab = pulseRingPrefab;
		effects.crossBombEnergyBeamPrefab = beamPrefab;
		effects.wildguyEffectPrefab = wildguyPrefab;

		CombatTextManager combatTexts = Child(game.transform, "CombatTextManager", Vector3.zero).AddComponent<CombatTextManager>();
		combatTexts.combatTextPrefab = combatTextPrefab;
		combatTexts.leftXBound = -2.8f;
		combatTexts.rightXBound = 2.8f;

		CameraShaker shaker = Child(game.transform, "CameraShaker", Vector3.zero).AddComponent<CameraShaker>();
		shaker.cam = Camera.main;

		ObjectPoolPrespawner prespawner = new GameObject("ObjectPoolPrespawner").AddComponent<ObjectPoolPrespawner>();
		prespawner.objectsToPrespawn = new ObjectPoolPrespawnItem[] {
			new ObjectPoolPrespawnItem { obj = colorBlockPrefab, numberOfItemsToSpawn = 50 },
			new ObjectPoolPrespawnItem { obj = combatTextPrefab, numberOfItemsToSpawn = 6 },
			new ObjectPoolPrespawnItem { obj = pulseRingPrefab, numberOfItemsToSpawn = 4 },
			new ObjectPoolPrespawnItem { obj = beamPrefab, numberOfItemsToSpawn = 2 },
			new ObjectPoolPrespawnItem { obj = wildguyPrefab, numberOfItemsToSpawn = 4 }
		};
	}

	// A block: its collider on the block itself (so look names it by its colour), its body holding
	// the background, selection and glow sprites and the multiplier label.
	static GameObject ColorBlockPrefab(Transform parent) {
		GameObject go = Child(parent, "ColorBlock", Vector3.zero);
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = new Vector3(BlocksGrid.BLOCK_WIDTH, BlocksGrid.BLOCK_HEIGHT, 0.2f);
		ColorBlock block = go.AddComponent<ColorBlock>();
		block.blockColliders = new BoxCollider[] { box };
		block.bodyObject = Child(go.transform, "Body", Vector3.zero);
		string[] states = new string[BlockColors.Length * 7 + 1];
		int i = 0;
		foreach (string c in BlockColors) {
			foreach (string suffix in new[] { "", "Happy", "Blinking", "Bomb", "Cross", "Clock", "MultiplierPowerup" }) {
				states[i++] = c + suffix;
			}
		}
		states[i] = "WildGuy";
		block.backgroundSprite = Sprite(block.bodyObject.transform, "Background", Vector3.zero, states);
		block.selectionSprite = Sprite(block.bodyObject.transform, "Selection", new Vector3(0f, 0f, -0.001f), "Selection");
		block.glowSprite = Sprite(block.bodyObject.transform, "Glow", new Vector3(0f, 0f, 0.002f), "WhiteGlow", "DropShadow");
		block.multiplierText = Label(block.bodyObject.transform, "MultiplierText", new Vector3(0f, 0f, -0.01f), "");
		return go;
	}

	static GameObject EffectPrefab<T>(Transform parent, string name) where T : Component {
		GameObject go = Child(parent, name, Vector3.zero);
		go.AddComponent<PackedSprite>().states = new string[] { name };
		go.AddComponent<T>();
		return go;
	}

	// The results screen, off screen until the screens manager brings it in, with its level-up modal.
	static GameOverModal BuildGameOverModal(Transform parent) {
		GameOverModal modal = Child(parent, "GameOverModal", new Vector3(0f, -30f, -4f)).AddComponent<GameOverModal>();
		modal.gameScreenType = GameScreenType.GameOver;
		modal.panelCaption = Label(modal.transform, "Caption", new Vector3(0f, 3f, 0f), "Game Over");
		modal.scoreText = Label<ExtendedSpriteText>(modal.transform, "ScoreText", new Vector3(0f, 1.8f, 0f), "");
		modal.coinIcon = Sprite(modal.transform, "CoinIcon", new Vector3(-1.5f, 0.8f, 0f), "coins");
		modal.coinsText = Label<ExtendedSpriteText>(modal.transform, "CoinsText", new Vector3(-1f, 0.8f, 0f), "");
		modal.xpIcon = Sprite(modal.transform, "XpIcon", new Vector3(0.5f, 0.8f, 0f), "level");
		modal.xpText = Label<ExtendedSpriteText>(modal.transform, "XpText", new Vector3(1f, 0.8f, 0f), "");
		foreach (ExtendedSpriteText t in new[] { modal.scoreText, modal.coinsText, modal.xpText }) {
			t.pulsateSize = 1.2f;
			t.pulsateSpeed = 0.3f;
		}
		modal.tipText = Label(modal.transform, "TipText", new Vector3(0f, -0.5f, 0f), "");
		Button<UIButton>(modal.transform, "Menu", new Vector3(-1.2f, -2.5f, 0f), modal, "LoadMenu");
		modal.playButton = Button<UIActionBtn>(modal.transform, "Replay", new Vector3(1.2f, -2.5f, 0f), modal, "Replay");

		LevelUpScreen levelUp = Child(parent, "LevelUpScreen", new Vector3(0f, -40f, -6f)).AddComponent<LevelUpScreen>();
		levelUp.gameScreenType = GameScreenType.MenuLevelUp;
		levelUp.panelCaption = Label(levelUp.transform, "Caption", new Vector3(0f, 2f, 0f), "");
		levelUp.newLevel = Label(levelUp.transform, "NewLevel", new Vector3(0f, 1f, 0f), "");
		levelUp.rewardTypeIcon = Sprite(levelUp.transform, "RewardIcon", new Vector3(-0.6f, 0f, 0f), "coins", "diamonds");
		levelUp.rewardAmountX = Label(levelUp.transform, "RewardX", new Vector3(-0.2f, 0f, 0f), "x");
		levelUp.rewardAmount = Label(levelUp.transform, "RewardAmount", new Vector3(0.4f, 0f, 0f), "");
		Button<UIButton>(levelUp.transform, "GoBack", new Vector3(0f, -1.5f, 0f), levelUp, "GoBack");
		modal.levelUpScreen = levelUp;
		return modal;
	}

	static PowerBar Bar(Transform parent, string name, Vector3 position) {
		PowerBar bar = Child(parent, name, position).AddComponent<PowerBar>();
		bar.barSprite = Sprite(bar.transform, "Bar", Vector3.zero, "Bar");
		bar.barSprite.width = 2f;
		bar.barSprite.height = 0.2f;
		bar.barEdgeSprite = Sprite(bar.transform, "Edge", Vector3.zero, "Edge");
		return bar;
	}

	static GameObject Child(Transform parent, string name, Vector3 localPosition) {
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = localPosition;
		return go;
	}

	static PackedSprite Sprite(Transform parent, string name, Vector3 localPosition, params string[] states) {
		PackedSprite sprite = Child(parent, name, localPosition).AddComponent<PackedSprite>();
		sprite.states = states;
		sprite.PlayAnim(states[0]);
		return sprite;
	}

	static SpriteText Label(Transform parent, string name, Vector3 localPosition, string text) {
		return Label<SpriteText>(parent, name, localPosition, text);
	}

	static T Label<T>(Transform parent, string name, Vector3 localPosition, string text) where T : SpriteText {
		T label = Child(parent, name, localPosition).AddComponent<T>();
		label.Text = text;
		return label;
	}

	static T Button<T>(Transform parent, string name, Vector3 localPosition, MonoBehaviour script, string method) where T : UIButton {
		T button = Child(parent, name, localPosition).AddComponent<T>();
		button.scriptWithMethodToInvoke = script;
		button.methodToInvoke = method;
		return button;
	}
}

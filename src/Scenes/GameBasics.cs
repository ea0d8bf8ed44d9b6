/*
 * Builds the first scene entirely in code: a main camera and one GameObject per manager, each made
 * by Add, which creates a named object, parents and places it, then attaches the component. Build
 * reads the server address from the environment once and feeds the parsed Uri to two consumers:
 * BribetiaManager's private _host field, which gets scheme and authority, and the tracker, which
 * gets the authority and an https flag. The default settings come from a JSON file beside the
 * binary, and the sound and music clips are created from names. The internal helpers below are
 * shared with GamePlayScene.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using UnityEngine;

// The GameBasics scene, the first the game loads: the camera and the managers every other scene
// uses, created in the order their Awake reads one another's Current. The game's server and the
// tracker are the host BRIBETIA_HOST names (this machine's server stand-in by default).
public static class GameBasicsScene {
	public static void Build() {
		string host = Environment.GetEnvironmentVariable("BRIBETIA_HOST");
		if (string.IsNullOrEmpty(host)) {
			host = "http://127.0.0.1:5080";
		}
		// TrimEnd makes a value with trailing slashes parse the same as one without. The Uri
		// constructor throws if the variable is not an absolute URI.
		Uri hostUri = new Uri(host.TrimEnd('/'));
		// The tutorial screen is built under this inactive container, so it serves only as the
		// template handed to TutorialManager.
		GameObject prefabs = Container("GameBasicsPrefabs");

		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		// Ten units back on z puts the camera in front of everything Child creates, which always
		// sits at local z 0.
		camera.transform.position = new Vector3(0f, 0f, -10f);

		AppManager app = Add<AppManager>(null, "AppManager", 0f, 0f);
		// The version is set as its three parts, giving 1.0.0.
		app.vMAJOR = 1;
		app.vMINOR = 0;
		app.vPATCH = 0;
		app.gameNameIdentifier = "blocks";
		// The splash elements are parented under the background so they move with it. Only the
		// elements get a renderer, with a material built from a shader looked up by name.
		app.splashAndMenuBg = Add<PackedSprite>(null, "SplashAndMenuBg", 0f, 0f).transform;
		app.splashElements = Add<PackedSprite>(app.splashAndMenuBg, "SplashElements", 0f, 0f).transform;
		app.splashElements.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Texture"));
		app.askForReview = app.gameObject.AddComponent<AskForReview>();
		app.cutiesPlayerProfile = new CutiesPlayerProfile();

		GameSettingsManager settings = Add<GameSettingsManager>(null, "GameSettingsManager", 0f, 0f);
		settings.loadSettingsFromBribetia = true;
		settings.defaultSettings = DefaultSettings();

		Add<LocalizationManager>(null, "LocalizationManager", 0f, 0f);
		Add<LocalNotificationsManager>(null, "LocalNotificationsManager", 0f, 0f);
		Add<BribetiaHTTP>(null, "BribetiaHTTP", 0f, 0f);
		BribetiaManager bribetia = Add<BribetiaManager>(null, "BribetiaManager", 0f, 0f);
		bribetia.fbAppId = "100000000000001";
		// The server's address is no inspector field; the scene sets it for this machine.
		typeof(BribetiaManager).GetField("_host", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(bribetia, hostUri.GetLeftPart(UriPartial.Authority));
		Add<BribetiaPushNotificationsManager>(null, "BribetiaPushNotificationsManager", 0f, 0f);
		Add<FacebookAuthenticationManager>(null, "FacebookAuthenticationManager", 0f, 0f);
		Add<FacebookDialogs>(null, "FacebookDialogs", 0f, 0f);
		HummingbirdTracker tracker = Add<HummingbirdTracker>(null, "HummingbirdTracker", 0f, 0f);
		tracker.host = hostUri.Authority;
		// Uri lower-cases the scheme, so an upper-case HTTPS in the variable still sets this flag.
		tracker.useHttps = hostUri.Scheme == "https";

		IAPManager iap = Add<IAPManager>(null, "IAPManager", 0f, 0f);
		iap.gameObject.AddComponent<AndroidIAPPlatformManagerConfig>();
		// The store's key is kept in no scene of this project.
		YetiMother yeti = iap.gameObject.AddComponent<YetiMother>();
		yeti.childNames = new string[0];
		yeti.attacks = new string[0];

		Add<PlayerProfileManager>(null, "PlayerProfileManager", 0f, 0f);
		Add<TransactionManager>(null, "TransactionManager", 0f, 0f);
		Add<EnergyManager>(null, "EnergyManager", 0f, 0f);
		// TutorialScreenPrefab builds the modal under the inactive prefabs container, not at the
		// scene root.
		Add<TutorialManager>(null, "TutorialManager", 0f, 0f).tutorialScreenPrefab = TutorialScreenPrefab(prefabs.transform);

		SoundManager sound = Add<SoundManager>(null, "SoundManager", 0f, 0f);
		sound.initialAudioSources = 20;
		SoundCategory category = new SoundCategory();
		GameSounds[] names = (GameSounds[])Enum.GetValues(typeof(GameSounds));
		// Index 0 of the enum's values is skipped, so the category holds one entry fewer than the
		// enum. For N values, sounds[0] is the second value and sounds[N-2] is the last.
		category.sounds = new SoundFile[names.Length - 1];
		for (int i = 1; i < names.Length; i++) {
			category.sounds[i - 1] = new SoundFile { soundName = names[i], soundFile = AudioClip.Create(names[i].ToString(), 0.5f) };
		}
		sound.soundCategories = new SoundCategory[] { category };
		MusicManager music = Add<MusicManager>(null, "MusicManager", 0f, 0f);
		// Each music list holds a single looping source made by Music, none of which plays on
		// awake.
		music.menuAudioSources = new AudioSource[] { Music(music.transform, "MenuMusic") };
		music.gameAudioSources = new AudioSource[] { Music(music.transform, "GameMusic") };
		music.tutorialAudioSources = new AudioSource[] { Music(music.transform, "TutorialMusic") };

		GameScreensManager screens = Add<GameScreensManager>(null, "GameScreensManager", 0f, 0f);
		// The three screen markers lie ten units apart on x. The screen prefabs built in these
		// files start at x -10, the same spot as the off-screen marker.
		screens.blackBlocker = Add<PackedSprite>(screens.transform, "BlackBlocker", 0f, 30f).transform;
		screens.moveInFromScreenCenterPosition = Child(screens.transform, "MoveInFromScreenCenterPosition", 10f, 0f).transform;
		screens.activeScreenCenterPosition = Child(screens.transform, "ActiveScreenCenterPosition", 0f, 0f).transform;
		screens.offScreenCenterPosition = Child(screens.transform, "OffScreenCenterPosition", -10f, 0f).transform;
		// The visible position is carried by a ScreenAnchor set to UpperCenter. The hidden
		// position is a plain child at y 7.
		ScreenAnchor barAnchor = Add<ScreenAnchor>(screens.transform, "ProfileBarVisiblePosition", 0f, 5f);
		barAnchor.anchorPosition = ScreenAnchorPosition.UpperCenter;
		screens.profileBarVisiblePosition = barAnchor.transform;
		screens.profileBarHiddenPosition = Child(screens.transform, "ProfileBarHiddenPosition", 0f, 7f).transform;

		CutiesActivityView activity = Add<CutiesActivityView>(null, "ActivityView", 0f, 40f);
		// The spinner sprite is given two states, Spinner and Hourglass.
		activity.loadingSpinner = Sprite(activity.transform, "LoadingSpinner", 0f, 0f, "Spinner", "Hourglass").transform;
		Label(activity.transform, "LoadingText", 0f, -0.8f, "LOADING...");
		CutiesMessageView message = Add<CutiesMessageView>(null, "MessageView", 0f, 45f);
		message.captionText = Label(message.transform, "MessageCaption", 0f, 1f, "");
		message.bodyText = Label(message.transform, "MessageBody", 0f, 0f, "");
		// UIActionBtn names its target method by string. HideMessageView must keep that exact name
		// on CutiesMessageView, or the button finds nothing to call.
		Button(message.transform, "MessageOKButton", 0f, -1.2f, message, "HideMessageView", true);

		Add<LeaderboardManager>(null, "LeaderboardManager", 0f, 0f);
		Add<LocalScoreManager>(null, "LocalScoreManager", 0f, 0f);
		Add<AndroidExitGameChecker>(null, "AndroidExitGameChecker", 0f, 0f);
		// A development build's overlays: the frame rate on a label at the bottom right, the currencies drawn by OnGUI.
		Label(null, "FPSCounter", 2.6f, -4.75f, "").gameObject.AddComponent<FPSCounter>();
		Add<CurrenciesDebug>(null, "CurrenciesDebug", 0f, 0f);
		// The start scene is set last, on the final object created, after every manager above
		// already exists.
		Add<GameBasicsManager>(null, "GameBasicsManager", 0f, 0f).startScene = "Menu";
	}

	// The settings shipped with the game (Data/GameSettings.json, in the server's config form), as the
	// inspector holds them: Deserialize's fields plus the defaults GameSettingsManager.Awake builds
	// the payloads and level-up bonuses from.
	static GameSettings DefaultSettings() {
		// File.ReadAllText throws if the file is missing. The cast throws if the JSON root is not
		// an object.
		Hashtable json = (Hashtable)MiniJSON.jsonDecode(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "GameSettings.json")));
		GameSettings s = new GameSettings();
		s.Deserialize(json);
		// Each store item's payload type and amount are copied as strings into its default fields.
		// A payload lacking either key throws here.
		foreach (IAPConfig c in s.iapConfigs) {
			c.defaultPayloadType = c.payload["type"].ToString();
			c.defaultPayloadAmount = c.payload["amount"].ToString();
		}
		foreach (InGameCoinItem i in s.inGameCoinItems) {
			i.defaultPayloadAmount = i.payload["amount"].ToString();
		}
		// Only the levelUpBonuses part of the file is re-encoded, back into a JSON string.
		s.levelUpBonusesDefaultJson = MiniJSON.jsonEncode(json["levelUpBonuses"]);
		return s;
	}

	// The tutorial's modal: three steps of pictures and a button to the next step.
	static GameObject TutorialScreenPrefab(Transform prefabs) {
		// Like the other screens, the tutorial is built at x -10, matching the off-screen marker.
		TutorialScreen tutorial = Add<TutorialScreen>(prefabs, "TutorialScreen", -10f, 0f);
		tutorial.gameScreenType = GameScreenType.Tutorial;
		tutorial.panelCaption = Label(tutorial.transform, "TutorialCaption", 0f, 3.2f, "");
		// Each step pairs a picture at (0, 0.5) with a hand at (0.5, 0).
		tutorial.step1Sprites = new PackedSprite[] { Sprite(tutorial.transform, "Step1Picture", 0f, 0.5f), Sprite(tutorial.transform, "Step1Hand", 0.5f, 0f) };
		tutorial.step2Sprites = new PackedSprite[] { Sprite(tutorial.transform, "Step2Picture", 0f, 0.5f), Sprite(tutorial.transform, "Step2Hand", 0.5f, 0f) };
		tutorial.step3Sprites = new PackedSprite[] { Sprite(tutorial.transform, "Step3Picture", 0f, 0.5f), Sprite(tutorial.transform, "Step3Hand", 0.5f, 0f) };
		Button(tutorial.transform, "TutorialNextButton", 0f, -3f, tutorial, "GoToNextStep", true);
		return tutorial.gameObject;
	}

	static AudioSource Music(Transform parent, string name) {
		AudioSource source = Add<AudioSource>(parent, name, 0f, 0f);
		source.clip = AudioClip.Create(name, 120f);
		source.loop = true;
		source.playOnAwake = false;
		return source;
	}

	// ---- Helpers the scene builders share ----

	// An inactive object to keep prefabs under: each prefab is active, and so are its clones.
	internal static GameObject Container(string name) {
		// The container is deactivated at creation, so everything later parented under it is
		// inactive in the hierarchy even while active itself.
		GameObject container = new GameObject(name);
		container.SetActive(false);
		return container;
	}

	internal static GameObject Child(Transform parent, string name, float x, float y) {
		GameObject go = new GameObject(name);
		// With no parent the object stays at the root, and its local position is its world
		// position.
		if (parent != null) {
			go.transform.parent = parent;
		}
		go.transform.localPosition = new Vector3(x, y, 0f);
		return go;
	}

	internal static T Add<T>(Transform parent, string name, float x, float y) where T : Component {
		return Child(parent, name, x, y).AddComponent<T>();
	}

	internal static SpriteText Label(Transform parent, string name, float x, float y, string text) {
		SpriteText label = Add<SpriteText>(parent, name, x, y);
		label.Text = text;
		return label;
	}

	internal static ExtendedSpriteText PulsingLabel(Transform parent, string name, float x, float y) {
		ExtendedSpriteText label = Add<ExtendedSpriteText>(parent, name, x, y);
		label.pulsateSize = 1.2f;
		label.pulsateSpeed = 0.3f;
		return label;
	}

	/// <summary>
	/// States are passed straight through. With none given, the sprite gets an empty array.
	/// </summary>
	internal static PackedSprite Sprite(Transform parent, string name, float x, float y, params string[] states) {
		PackedSprite sprite = Add<PackedSprite>(parent, name, x, y);
		sprite.states = states;
		return sprite;
	}

	// A button with its picture, which darkens while pressed, invoking method on script when tapped;
	// with sound, it plays the menu's tap.
	internal static UIActionBtn Button(Transform parent, string name, float x, float y, MonoBehaviour script, string method, bool sound) {
		UIActionBtn button = Add<UIActionBtn>(parent, name, x, y);
		HighlightOnButtonClick highlight = button.gameObject.AddComponent<HighlightOnButtonClick>();
		highlight.uiButton = button;
		// The highlighted sprite is a new PackedSprite on the button's own object, so the button's
		// picture and the darkened picture are the same sprite.
		highlight.spriteToHighlight = button.gameObject.AddComponent<PackedSprite>();
		if (sound) {
			// Only the sound flag decides whether a tap sound component is added at all.
			button.gameObject.AddComponent<PlaySoundOnButtonClick>().soundNameToPlayOnTap = GameSounds.MenuTap;
		}
		button.scriptWithMethodToInvoke = script;
		button.methodToInvoke = method;
		return button;
	}
}

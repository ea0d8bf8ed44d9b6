using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The studio's own small classes, through the calls the game makes.
public class OwnClassesTests : IDisposable {
	public void Dispose() { Player.Reset(); }

	class AwakeCounter : MonoBehaviour {
		public int awakes;
		void Awake() { awakes++; }
	}

	[Fact]
	public void SerializeItemRoundTripsNestedItemsOfEveryValueType() {
		SerializeItem wrapper = new SerializeItem("iaps", null, "1.0");
		SerializeItem iap = new SerializeItem("iap");
		iap.AddItem("productIdentifier", "coins_1\n\"<&>\" é");
		iap.AddItem("category", (string)null);
		iap.AddItem("isPurchased", true);
		iap.AddItem("numberOfTimesTried", -7);
		iap.AddItem("serverData.lastUpdate", 638000000000000001L);
		iap.AddItem("score", 1234.5678f);
		wrapper.AddItem(iap);
		wrapper.AddItem("full_energy");

		SerializeItem back = SerializeItem.Deserialize(wrapper.Serialize());
		Assert.Equal(2, back.Items.Count);
		SerializeItem item = back.Items[0];
		Assert.Equal("iap", item.Key);
		Assert.Equal("coins_1\n\"<&>\" é", item.GetItemStringValue("productIdentifier", "error"));
		Assert.Null(item.GetItemStringValue("category", "error"));
		Assert.True(item.GetItemBoolValue("isPurchased", false));
		Assert.Equal(-7, item.GetItemIntValue("numberOfTimesTried", -1));
		Assert.Equal(638000000000000001L, item.GetItemLongValue("serverData.lastUpdate", 0));
		Assert.Equal(1234.5678f, item.GetItemFloatValue("score", 0));
		Assert.Equal(3f, item.GetItemFloatValue("missing", 3f));
		Assert.Equal("full_energy", back.Items[1].Key);

		Assert.Empty(SerializeItem.Deserialize(string.Empty).Items);
		Assert.Empty(SerializeItem.Deserialize("dfadfsgjdfsuyqwwehjdsbadscbmczm").Items);
	}

	[Fact]
	public void EncryptedPlayerPrefsStoreCipherTextAndReadBackThePlainValue() {
		EncryptedPlayerPrefs.Initialize(new string[] { "key one", "key two" });
		Assert.True(EncryptedPlayerPrefs.Initialized);
		EncryptedPlayerPrefs.SetString("OwnClassesTestsValue", "{\"coins\":120}");
		string stored = PlayerPrefs.GetString("OwnClassesTestsValue");
		Assert.NotEqual("{\"coins\":120}", stored);
		Assert.DoesNotContain("coins", stored);
		Assert.Equal("{\"coins\":120}", EncryptedPlayerPrefs.GetString("OwnClassesTestsValue", null));

		EncryptedPlayerPrefs.DeleteKey("OwnClassesTestsValue");
		Assert.Equal("gone", EncryptedPlayerPrefs.GetString("OwnClassesTestsValue", "gone"));
	}

	[Fact]
	public void InstantiateUtilityHandsOutAPooledObjectAgainActive() {
		GameObject prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);
		GameObject prefab = new GameObject("Row");
		prefab.transform.parent = prefabs.transform;
		prefab.AddComponent<AwakeCounter>();

		AwakeCounter first = InstantiateUtility.Instantiate<AwakeCounter>(prefab, true);
		Assert.True(first.gameObject.activeInHierarchy);
		InstantiateUtility.Destroy(first.gameObject);
		Assert.False(first.gameObject.activeSelf);

		AwakeCounter again = InstantiateUtility.Instantiate<AwakeCounter>(prefab, true);
		Assert.Same(first, again);
		Assert.True(again.gameObject.activeInHierarchy);
		Assert.Equal(1, again.awakes);
		Assert.NotSame(again, InstantiateUtility.Instantiate<AwakeCounter>(prefab, true));
	}

	[Fact]
	public void StringFormatterWritesThousandsKAndPercentages() {
		Assert.Equal("12,345", StringFormatter.GetThousandFormattedText(12345));
		Assert.Equal("999", StringFormatter.GetThousandFormattedText(999));
		Assert.Equal("12,345", StringFormatter.GetThousandFormattedTextWithK(12345));
		Assert.Equal("1,234K", StringFormatter.GetThousandFormattedTextWithK(1234567));
		Assert.Equal("20%", StringFormatter.GetPercentage(20.0));
		Assert.Equal("1,234,567", CustomStringFormatter.FormatNumbersWithComma(1234567));
		Assert.True(StringFormatter.ContainsUnicodeCharacter("Zoë"));
		Assert.False(StringFormatter.ContainsUnicodeCharacter("Zoe"));
	}

	[Fact]
	public void SplineRunsFromStartThroughTheMiddleToTheEnd() {
		Vector3[] pts = { new Vector3(0, 0, 0), new Vector3(1, 2, 0), new Vector3(2, 0, 0) };
		Assert.Equal(pts[0], Spline.InterpConstantSpeed(pts, 0f, EasingType.Linear, false, true));
		Vector3 middle = Spline.InterpConstantSpeed(pts, 0.5f, EasingType.Linear, false, true);
		Assert.InRange(middle.x, 0.99f, 1.01f);
		Assert.InRange(middle.y, 0.99f, 1.01f);
		Vector3 end = Spline.InterpConstantSpeed(pts, 1f, EasingType.Linear, false, true);
		Assert.InRange((end - pts[2]).magnitude, 0f, 0.001f);
	}

	[Fact]
	public void TutorialShowsBeforeTheFirstRoundOnlyThenCallsBackAtOnce() {
		PlayerPrefs.DeleteKey("TutorialShown");
		new GameObject("App").AddComponent<AppManager>();
		new GameObject("Localization").AddComponent<LocalizationManager>();
		GameScreensManager screens = new GameObject("Screens").AddComponent<GameScreensManager>();
		screens.registeredGameScreens = new List<GameScreen>();
		screens.activeScreenCenterPosition = new GameObject("Center").transform;
		GameObject prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);
		GameObject screenPrefab = new GameObject("TutorialScreen");
		screenPrefab.transform.parent = prefabs.transform;
		TutorialScreen prefabScreen = screenPrefab.AddComponent<TutorialScreen>();
		prefabScreen.gameScreenType = GameScreenType.Tutorial;
		prefabScreen.panelCaption = screenPrefab.AddComponent<SpriteText>();
		prefabScreen.step1Sprites = prefabScreen.step2Sprites = prefabScreen.step3Sprites = new PackedSprite[0];
		TutorialManager tutorial = new GameObject("Tutorial").AddComponent<TutorialManager>();
		tutorial.tutorialScreenPrefab = screenPrefab;
		GameObject menuObject = new GameObject("Menu");
		menuObject.SetActive(false);
		MenuManager menu = menuObject.AddComponent<MenuManager>();
		menu.loadingGameUIBlocker = new GameObject("Blocker").transform;
		// As the menu's first load does while the tutorial has not been shown.
		Assert.Equal(0, TutorialManager.Current.HaveWeShownTutorial());
		menu.tutorialScreen = InstantiateUtility.Instantiate<TutorialScreen>(TutorialManager.Current.tutorialScreenPrefab, false);
		screens.RegisterScreen(menu.tutorialScreen);
		menuObject.SetActive(true);

		int rounds = 0;
		TutorialManager.Current.ShowTutorial(() => rounds++);
		Assert.Equal(GameScreenType.Tutorial, screens.GetActiveGameScreenType());
		Assert.Equal(0, rounds);
		for (int step = 0; step < 3; step++) menu.tutorialScreen.gameObject.SendMessage("GoToNextStep");
		Assert.Equal(1, rounds);

		TutorialManager.Current.ShowTutorial(() => rounds++);
		Assert.Equal(2, rounds);
		Assert.Empty(Player.Errors);
	}
}

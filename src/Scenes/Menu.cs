/*
 * Build makes the whole menu object tree in one pass and fills each screen's fields with the
 * objects it uses. Every screen comes from Screen<T>, which parks it at x = -10, left of the view.
 * Row and icon prefabs are made under the MenuPrefabs container, and the same prefab object goes
 * to every screen that uses it. Build's order matters where one part reads another: the
 * leaderboard row prefab exists before the main and results screens take it, and the main screen
 * exists before its leaderboard is copied to the manager.
 */
using UnityEngine;

// The Menu scene, loaded next to GameBasics: the MenuManager with every screen it shows, each off
// screen until GameScreensManager brings it in, the profile bar and the rows the screens make from
// prefabs. Screen space is 6.67 x 10 world units around the origin.
public static class MenuScene {
	/// <summary>
	/// Each name does two jobs: it is an animation name on the booster icon sprites, and Enum.Parse
	/// in Build turns it into a BoosterType. Every entry must therefore match a BoosterType member
	/// exactly, or Enum.Parse throws. The array's order also sets the order of
	/// BoosterInfoScreen.boosterInfoSprites.
	/// </summary>
	static readonly string[] boosterStates = { "ExtraTime", "FinalBang", "StartWithBombs", "StartWithMultiplier", "LongerMatch", "ExplodeColorAtEnd" };

	public static void Build() {
		Transform root = new GameObject("Menu").transform;
		Transform prefabs = GameBasicsScene.Container("MenuPrefabs").transform;
		MenuManager menu = GameBasicsScene.Add<MenuManager>(root, "MenuManager", 0f, 0f);
		// y = 30 puts the blocker far above the 10-unit-high view, whose top edge is at y = 5, so
		// it is out of sight until moved.
		menu.loadingGameUIBlocker = GameBasicsScene.Add<PackedSprite>(root, "LoadingBlocker", 0f, 30f).transform;

		// One row prefab serves the main screen's leaderboard, as both its player row and its
		// invite row, and the week results screen, so a change to it shows in all three uses.
		GameObject leaderboardRow = LeaderboardRowPrefab(prefabs);
		menu.mainScreen = BuildMainScreen(root, menu, leaderboardRow);
		// The cast holds because BuildMainScreen returns a MainScreen; the manager keeps its own
		// reference to that same leaderboard object.
		menu.scoreLeaderboard = ((MainScreen)menu.mainScreen).scoreLeaderboard;
		menu.profileBar = BuildProfileBar(root, menu, prefabs);

		menu.profileScreen = Screen<ProfileScreen>(root, "ProfileScreen", GameScreenType.MenuProfile, "PROFILE");
		Transform t = menu.profileScreen.transform;
		// The name gets both a sprite-font label and a system-font text at the same spot;
		// StringFormatter.ContainsUnicodeCharacter marks text the sprite fonts cannot draw.
		menu.profileScreen.nameSpriteText = GameBasicsScene.Label(t, "ProfileName", 0f, 2.4f, "");
		menu.profileScreen.nameSysfontText = GameBasicsScene.Add<SysFontText>(t, "ProfileNameSysFont", 0f, 2.4f);
		menu.profileScreen.allTimeHighCaption = GameBasicsScene.Label(t, "AllTimeHighCaption", 0f, 1.5f, "");
		menu.profileScreen.allTimeHighText = GameBasicsScene.Label(t, "AllTimeHighText", 0f, 1f, "");
		menu.profileScreen.earnedMedalsCaption = GameBasicsScene.Label(t, "EarnedMedalsCaption", 0f, 0.2f, "");
		// The medal counts sit 1.2 units apart: gold on the left, silver in the centre, bronze on
		// the right.
		menu.profileScreen.numberOfGoldMedals = GameBasicsScene.Label(t, "GoldMedals", -1.2f, -0.5f, "");
		menu.profileScreen.numberOfSilverMedals = GameBasicsScene.Label(t, "SilverMedals", 0f, -0.5f, "");
		menu.profileScreen.numberOfBronzeMedals = GameBasicsScene.Label(t, "BronzeMedals", 1.2f, -0.5f, "");
		// The back button is bottom-left at (-2.4, -4.2), the spot where the main, boosters, inbox
		// and settings screens also put their left-hand buttons.
		GameBasicsScene.Button(t, "ProfileBackButton", -2.4f, -4.2f, menu, "GoBackInScreens", true);

		// Both shops share these two row prefabs; BuildPurchaseScreen only stores the references
		// to them.
		GameObject purchaseRow = PurchaseRowPrefab(prefabs);
		GameObject tapjoyRow = TapjoyRowPrefab(prefabs);
		menu.purchaseCoinsScreen = BuildPurchaseScreen(root, menu, "CoinsShop", GameScreenType.MenuPurchaseCoins, purchaseRow, tapjoyRow);
		menu.purchaseDiamondsScreen = BuildPurchaseScreen(root, menu, "DiamondsShop", GameScreenType.MenuPurchaseDiamonds, purchaseRow, tapjoyRow);

		RefillEnergyScreen refill = Screen<RefillEnergyScreen>(root, "RefillEnergy", GameScreenType.MenuRefillEnergy, "");
		menu.refillEnergyScreen = refill;
		t = refill.transform;
		// The HappySad sprite carries two animations, Happy and Sad; the two bubbles below are
		// stacked on one spot at (1, 2.4).
		refill.happySadSprite = GameBasicsScene.Sprite(t, "HappySad", 0f, 1.8f, "Happy", "Sad");
		refill.bubbleSpriteNoEnergy = GameBasicsScene.Sprite(t, "BubbleNoEnergy", 1f, 2.4f);
		refill.bubbleSpriteEnergyPresent = GameBasicsScene.Sprite(t, "BubbleEnergyPresent", 1f, 2.4f);
		refill.amountOfEnergy = GameBasicsScene.Label(t, "RefillAmount", 0f, 0.4f, "");
		refill.costOfEnergy = GameBasicsScene.Label(t, "RefillCost", 0.3f, -0.4f, "");
		// The cost icon is not stored on the screen, so its diamonds animation is chosen here at
		// build time.
		GameBasicsScene.Sprite(t, "RefillCostIcon", -0.3f, -0.4f, "diamonds").PlayAnim("diamonds");
		// The buy button calls the refill screen's own method, while the close button below calls
		// the menu.
		refill.buyButton = GameBasicsScene.Button(t, "RefillEnergyBuyButton", 0f, -1.2f, refill, "TryToBuyEnergyItem", false);
		// The close button is top-right at (2.4, 3.4), level with the caption, the same spot the
		// shops use for their close buttons.
		GameBasicsScene.Button(t, "RefillEnergyCloseButton", 2.4f, 3.4f, menu, "GoBackInScreens", true);

		menu.selectBoostersScreen = BuildSelectBoostersScreen(root, menu, prefabs);
		menu.settingsScreen = BuildSettingsScreen(root, menu, prefabs);

		LeaderboardResultScreen results = Screen<LeaderboardResultScreen>(root, "WeekResults", GameScreenType.LeaderboardResult, "");
		menu.leaderboardResultScreen = results;
		results.leaderboardRowPrefab = leaderboardRow;
		// The four positions run top to bottom at y = 2, 1.2, 0.4 and -0.4 (2 - 0.8 * i); the
		// array length must match the loop bound of 4.
		results.leaderboardPositions = new Transform[4];
		for (int i = 0; i < 4; i++) {
			results.leaderboardPositions[i] = GameBasicsScene.Child(results.transform, "ResultPosition" + (i + 1), 0f, 2f - 0.8f * i).transform;
		}
		GameBasicsScene.Button(results.transform, "ResultsBackButton", 0f, -3f, results, "GoBack", true);

		InboxScreen inbox = Screen<InboxScreen>(root, "Inbox", GameScreenType.InboxList, "INBOX");
		menu.inboxScreen = inbox;
		// Inbox rows are 0.9 units apart, in a list placed at y = 2.4 with the 6-unit view height
		// that List sets.
		inbox.inboxScrollList = List(inbox.transform, "InboxList", 2.4f, 0.9f);
		inbox.inboxRowPrefab = InboxRowPrefab(prefabs);
		GameBasicsScene.Button(inbox.transform, "InboxBackButton", -2.4f, -4.2f, inbox, "GoBack", true);

		UpgradeScreen upgrade = Screen<UpgradeScreen>(root, "Upgrade", GameScreenType.Upgrade, "");
		menu.upgradeScreen = upgrade;
		upgrade.bodyText = GameBasicsScene.Label(upgrade.transform, "UpgradeText", 0f, 0.5f, "");
		GameBasicsScene.Button(upgrade.transform, "UpgradeButton", 0f, -1.5f, upgrade, "OKButtonPressed", true);

		BoosterInfoScreen info = Screen<BoosterInfoScreen>(root, "BoosterInfo", GameScreenType.BoosterInfo, "");
		menu.boosterInfoScreen = info;
		// The icon has one animation per booster name, in boosterStates order.
		info.boosterInfoIcon = GameBasicsScene.Sprite(info.transform, "BoosterInfoIcon", 0f, 1.8f, boosterStates);
		info.boosterDescription = GameBasicsScene.Label(info.transform, "BoosterDescription", 0f, 0.5f, "");
		info.boosterInfoSprites = new BoosterInfoSprites[boosterStates.Length];
		for (int i = 0; i < boosterStates.Length; i++) {
			info.boosterInfoSprites[i] = new BoosterInfoSprites();
			// One string gives the type, the icon animation and the example sprite's name:
			// "ExtraTime" yields BoosterType.ExtraTime and a sprite named ExtraTimeExample.
			info.boosterInfoSprites[i].boosterType = (BoosterType)System.Enum.Parse(typeof(BoosterType), boosterStates[i]);
			// All example sprites sit on one spot at (0, -0.6), one per booster.
			info.boosterInfoSprites[i].sprites = new PackedSprite[] { GameBasicsScene.Sprite(info.transform, boosterStates[i] + "Example", 0f, -0.6f) };
		}
		GameBasicsScene.Button(info.transform, "BoosterInfoOKButton", 0f, -2f, info, "OKButtonPressed", true);
	}

	// A screen off to the side with its caption at the top.
	static T Screen<T>(Transform root, string name, GameScreenType type, string caption) where T : GameScreen {
		// x = -10 lies beyond the left edge of the 6.67-wide view (edges at about ±3.33), so every
		// screen starts hidden.
		T screen = GameBasicsScene.Add<T>(root, name, -10f, 0f);
		screen.gameScreenType = type;
		// The caption sits at y = 3.4, near the top edge at 5, and is named after the screen, for
		// example ProfileScreenCaption; most screens pass an empty caption text.
		screen.panelCaption = GameBasicsScene.Label(screen.transform, name + "Caption", 0f, 3.4f, caption);
		return screen;
	}

	static UIScrollList List(Transform parent, string name, float y, float spacing) {
		UIScrollList list = GameBasicsScene.Add<UIScrollList>(parent, name, 0f, y);
		list.itemSpacing = spacing;
		// Every list gets the same 6-unit view height; with a spacing of 1, that is room for six
		// rows.
		list.viewHeight = 6f;
		return list;
	}

	// A row prefab: the object a scroll list holds, with the row's script on it.
	static T Row<T>(Transform prefabs, string name) where T : Component {
		// Row prefabs sit at x = -10 under the prefabs container, like the screens, so they stay
		// out of view.
		GameObject row = GameBasicsScene.Child(prefabs, name, -10f, 0f);
		row.AddComponent<UIListItemContainer>();
		// Each row gets a UIListItemContainer next to its own script. Row returns the script so
		// callers can fill its fields and then hand row.gameObject to the screen.
		return row.AddComponent<T>();
	}

	static MainScreen BuildMainScreen(Transform root, MenuManager menu, GameObject leaderboardRow) {
		MainScreen main = Screen<MainScreen>(root, "MainScreen", GameScreenType.MenuMain, "");
		Transform t = main.transform;

		ScoreLeaderboard board = GameBasicsScene.Add<ScoreLeaderboard>(t, "ScoreLeaderboard", 0f, 0f);
		main.scoreLeaderboard = board;
		// These are per-platform nudges for the leaderboard: up 0.4 on iPhone, down 0.6 on
		// widescreen and widescreen monitors, and down 0.4 on small widescreen monitors.
		PerPlatformPositioner positioner = board.gameObject.AddComponent<PerPlatformPositioner>();
		positioner.iPhoneOffset = new Vector3(0f, 0.4f, 0f);
		positioner.widescreenOffset = new Vector3(0f, -0.6f, 0f);
		positioner.widescreenMonitorOffset = new Vector3(0f, -0.6f, 0f);
		positioner.smallWidescreenMonitorOffset = new Vector3(0f, -0.4f, 0f);
		// The countdown sits 3.1 above the leaderboard. Its four time labels are one unit apart,
		// at x = -1.5, -0.5, 0.5 and 1.5.
		CountDownBar countDown = GameBasicsScene.Add<CountDownBar>(board.transform, "CountDownBar", 0f, 3.1f);
		board.countDownBar = countDown;
		countDown.countDownCaption = GameBasicsScene.Sprite(countDown.transform, "WeekEndsInCaption", 0f, 0.35f);
		countDown.daysLabel = GameBasicsScene.Label(countDown.transform, "Days", -1.5f, 0f, "");
		countDown.hoursLabel = GameBasicsScene.Label(countDown.transform, "Hours", -0.5f, 0f, "");
		countDown.minsLabel = GameBasicsScene.Label(countDown.transform, "Minutes", 0.5f, 0f, "");
		countDown.secsLabel = GameBasicsScene.Label(countDown.transform, "Seconds", 1.5f, 0f, "");
		// One caption: the leaderboard sets its text, the countdown bar shows it while offline.
		countDown.offlineHighscoreCaption = GameBasicsScene.Label(countDown.transform, "HighscoreCaption", -0.8f, 0f, "");
		board.allTimeHighscoreCaption = countDown.offlineHighscoreCaption;
		// The offline caption and text share the countdown's row at x = -0.8 and 0.8, inside the
		// span of the time labels.
		countDown.offlineHighscoreText = GameBasicsScene.Label(countDown.transform, "HighscoreText", 0.8f, 0f, "");

		FacebookLoginPromo promo = GameBasicsScene.Add<FacebookLoginPromo>(board.transform, "FacebookLoginPromo", 0f, 0.6f);
		board.facebookLoginPromo = promo;
		// These three names are also the promo image's animation names, passed straight to Sprite
		// below.
		promo.promoTypes = new string[] { "friends", "energy", "progress" };
		promo.promoImage = GameBasicsScene.Sprite(promo.transform, "PromoImage", 0f, 1f, promo.promoTypes);
		promo.promoMessage = GameBasicsScene.Label(promo.transform, "PromoMessage", 0f, 0f, "");
		// The login button calls the leaderboard, not the promo.
		promo.loginButton = GameBasicsScene.Button(promo.transform, "LoginButton", 0f, -0.8f, board, "FacebookLoginButtonPressed", true);

		board.leaderbaordScrollList = List(board.transform, "LeaderboardList", 2.3f, 0.75f);
		board.leaderboardRowPrefab = leaderboardRow;
		// The invite row reuses the leaderboard row prefab, which has an InviteFriendsButton for
		// that use.
		board.inviteFriendsRowPrefab = leaderboardRow;

		main.inboxButton = GameBasicsScene.Button(t, "InboxButton", 2.4f, -4.2f, menu, "ShowInboxScreen", true);
		// The badge and count share (2.7, -3.9), 0.3 up and to the right of the inbox button at
		// (2.4, -4.2).
		main.badgeSprite = GameBasicsScene.Sprite(t, "InboxBadge", 2.7f, -3.9f);
		main.inboxCount = GameBasicsScene.PulsingLabel(t, "InboxCount", 2.7f, -3.9f);
		// The bottom row holds settings at x = -2.4, play at 0 and inbox at 2.4, all at y = -4.2.
		menu.playButton = GameBasicsScene.Button(t, "PlayButton", 0f, -4.2f, menu, "StartOrGotoPowerupScreen", true);
		ScreenDevicePlacementModifier placement = menu.playButton.gameObject.AddComponent<ScreenDevicePlacementModifier>();
		// On tablets the play button moves 0.3 up; no other device family is listed.
		placement.deviceModifiers = new DeviceModifier[] { new DeviceModifier { deviceFamily = DeviceFamily.Tablet, yOffset = 0.3f } };
		GameBasicsScene.Button(t, "SettingsButton", -2.4f, -4.2f, menu, "GoToSettingsScreen", true);
		return main;
	}

	static ProfileBar BuildProfileBar(Transform root, MenuManager menu, Transform prefabs) {
		// y = 7 lies above the view's top edge at 5. The bar's rows at -0.4 and -0.85 end up at
		// 6.6 and 6.15, so they are out of sight until moved.
		Transform t = GameBasicsScene.Child(root, "ProfileBar", 0f, 7f).transform;
		// The energy slots come before the bar's script: their Start empties them, the bar's fills them.
		EnergyBar energy = GameBasicsScene.Add<EnergyBar>(t, "EnergyBar", 2.2f, -0.4f);
		energy.energySlots = new EnergySlot[5];
		for (int i = 0; i < energy.energySlots.Length; i++) {
			// The five slots are 0.4 apart and centred on the energy bar: x = -0.8, -0.4, 0, 0.4
			// and 0.8 (-0.8 + 0.4 * i).
			energy.energySlots[i] = GameBasicsScene.Add<EnergySlot>(energy.transform, "EnergySlot" + (i + 1), -0.8f + 0.4f * i, 0f);
			// Each slot sprite has Full and Empty animations.
			energy.energySlots[i].energySprite = GameBasicsScene.Sprite(energy.energySlots[i].transform, "EnergySprite", 0f, 0f, "Full", "Empty");
		}
		energy.energyText = GameBasicsScene.PulsingLabel(energy.transform, "ExtraEnergyText", 0f, 0.35f);
		energy.moreInEnergyLabel = GameBasicsScene.Label(energy.transform, "MoreInLabel", -0.4f, -0.45f, "");
		energy.nextEnergyInTime = GameBasicsScene.Label(energy.transform, "NextEnergyIn", 0.4f, -0.45f, "");
		energy.passActiveSprite = GameBasicsScene.Sprite(energy.transform, "PassActive", -0.4f, -0.45f);
		energy.passActiveCountdown = GameBasicsScene.Label(energy.transform, "PassCountdown", 0.4f, -0.45f, "");
		energy.energyCurveAnimation = Curve(energy.transform, "EnergyCurve", prefabs, "energy");
		// The energy button sits just under the energy bar at the same x = 2.2. It opens the
		// refill screen through the menu.
		GameBasicsScene.Button(t, "EnergyButton", 2.2f, -0.85f, menu, "GoToRefillEnergyScreenVoluntarily", true);

		// The bar's script goes on the ProfileBar object itself, not on a child, and is
		// gameScreenType MenuProfileBar.
		ProfileBar bar = t.gameObject.AddComponent<ProfileBar>();
		bar.gameScreenType = GameScreenType.MenuProfileBar;
		bar.energyBar = energy;
		bar.levelText = GameBasicsScene.Label(t, "LevelText", -2.7f, -0.4f, "");
		bar.levelProgressText = GameBasicsScene.PulsingLabel(t, "LevelProgressText", -2.7f, -0.85f);
		// The level bar starts at x = -2.2, beside the progress text at -2.7 on the same line.
		bar.levelBar = GameBasicsScene.Add<PowerBar>(t, "LevelBar", -2.2f, -0.85f);
		bar.levelBar.barSprite = GameBasicsScene.Sprite(bar.levelBar.transform, "LevelBarFill", 0f, 0f);
		bar.coinsText = GameBasicsScene.PulsingLabel(t, "CoinsText", -1.1f, -0.4f);
		GameBasicsScene.Button(t, "CoinsButton", -1.1f, -0.85f, menu, "GoToPurchaseCoinsScreen", true);
		bar.diamondsText = GameBasicsScene.PulsingLabel(t, "DiamondsText", 0.5f, -0.4f);
		GameBasicsScene.Button(t, "DiamondsButton", 0.5f, -0.85f, menu, "GoToPurchaseDiamondsScreen", true);
		bar.xpCurveAnimation = Curve(t, "XpCurve", prefabs, "xp");
		bar.coinsCurveAnimation = Curve(t, "CoinsCurve", prefabs, "coins");
		bar.diamondsCurveAnimation = Curve(t, "DiamondsCurve", prefabs, "diamonds");
		// Each curve's icon end position is the transform of the label it counts into: the level,
		// coins and diamonds texts.
		bar.levelIconEndCurvePosition = bar.levelText.transform;
		bar.coinsIconEndCurvePosition = bar.coinsText.transform;
		bar.diamondsIconEndCurvePosition = bar.diamondsText.transform;
		return bar;
	}

	// Icons flying along a curve to the bar; the icon is a prefab.
	static IconCurveAnimation Curve(Transform parent, string name, Transform prefabs, string icon) {
		// The curve sits at its parent's origin. Its three points are children, so they move with
		// the parent.
		IconCurveAnimation curve = GameBasicsScene.Add<IconCurveAnimation>(parent, name, 0f, 0f);
		// The start is 3 units below, the control point (-1.5, -1.5) is down and to the left, and
		// the end is at the origin itself.
		curve.startPoint = GameBasicsScene.Child(curve.transform, "Start", 0f, -3f).transform;
		curve.controlPoint = GameBasicsScene.Child(curve.transform, "Control", -1.5f, -1.5f).transform;
		curve.endPoint = GameBasicsScene.Child(curve.transform, "End", 0f, 0f).transform;
		// The icon prefab goes under the prefabs container at x = -10. It is named after the
		// curve, for example EnergyCurveIcon, and has the icon name as its one animation.
		curve.iconSpritePrefab = GameBasicsScene.Sprite(prefabs, name + "Icon", -10f, 0f, icon);
		curve.fadeOutTime = 0.3f;
		return curve;
	}

	static PurchaseScreen BuildPurchaseScreen(Transform root, MenuManager menu, string name, GameScreenType type, GameObject row, GameObject tapjoyRow) {
		PurchaseScreen shop = Screen<PurchaseScreen>(root, name, type, "");
		// Shop rows are 1 unit apart.
		shop.scrollList = List(shop.transform, name + "List", 2.4f, 1f);
		shop.purchaseScrollListItemPrefab = row;
		shop.tapjoyScrollListItemPrefab = tapjoyRow;
		// The close button's name comes from the shop name, for example CoinsShopCloseButton, and
		// it calls the menu.
		GameBasicsScene.Button(shop.transform, name + "CloseButton", 2.4f, 3.4f, menu, "GoBackInScreens", true);
		return shop;
	}

	static GameObject PurchaseRowPrefab(Transform prefabs) {
		PurchaseScrollListItem row = Row<PurchaseScrollListItem>(prefabs, "PurchaseRow");
		Transform t = row.transform;
		// The icon animations cover coins, diamonds, energy and energypass items.
		row.icon = GameBasicsScene.Sprite(t, "ItemIcon", -2.6f, 0f, "coins", "diamonds", "energy", "energypass");
		row.name = GameBasicsScene.Label(t, "ItemName", -1.2f, 0.15f, "");
		row.description = GameBasicsScene.Label(t, "ItemDescription", -1.2f, -0.2f, "");
		// The in-game cost and the money price below share (1.6, 0.15); the cost icon sits 0.4 to
		// the left of them.
		row.inGameCoinCost = GameBasicsScene.Label(t, "ItemCost", 1.6f, 0.15f, "");
		row.inGameCoinCostIcon = GameBasicsScene.Sprite(t, "ItemCostIcon", 1.2f, 0.15f, "coins", "diamonds");
		row.moneyCost = GameBasicsScene.Label(t, "ItemPrice", 1.6f, 0.15f, "");
		row.saveBadge = GameBasicsScene.Sprite(t, "SaveBadge", 0.4f, 0.3f);
		// The SAVE caption sits above the save text, both on the badge's x = 0.4.
		row.moreSaveLabel = GameBasicsScene.Label(t, "SaveCaption", 0.4f, 0.45f, "SAVE");
		row.saveLabel = GameBasicsScene.Label(t, "SaveText", 0.4f, 0.2f, "");
		// The two buy buttons overlap at (2.5, -0.15), each calling its own handler on the row.
		row.inGameCoinBuyButton = GameBasicsScene.Button(t, "InGameCoinBuyButton", 2.5f, -0.15f, row, "InGameCoinBuyButtonPressed", false);
		row.moneyBuyButton = GameBasicsScene.Button(t, "MoneyBuyButton", 2.5f, -0.15f, row, "MoneyBuyButtonPressed", false);
		return row.gameObject;
	}

	static GameObject TapjoyRowPrefab(Transform prefabs) {
		TapjoyScrollListItem row = Row<TapjoyScrollListItem>(prefabs, "TapjoyRow");
		row.icon = GameBasicsScene.Sprite(row.transform, "OfferIcon", -2.6f, 0f);
		// The Tapjoy row's name and description are fixed texts, unlike the purchase row's empty
		// labels.
		row.name = GameBasicsScene.Label(row.transform, "OfferName", -1.2f, 0.15f, "FREE COINS");
		row.description = GameBasicsScene.Label(row.transform, "OfferDescription", -1.2f, -0.2f, "TRY AN OFFER");
		// The Tapjoy button is not stored in a field; it calls the row's handler.
		GameBasicsScene.Button(row.transform, "TapjoyButton", 2.5f, -0.15f, row, "TapJoyButtonPressed", true);
		return row.gameObject;
	}

	static SelectBoostersScreen BuildSelectBoostersScreen(Transform root, MenuManager menu, Transform prefabs) {
		SelectBoostersScreen screen = Screen<SelectBoostersScreen>(root, "SelectBoosters", GameScreenType.MenuPowerups, "");
		Transform t = screen.transform;
		// Booster rows are 0.8 apart.
		screen.scrollList = List(t, "BoosterList", 2.6f, 0.8f);
		BoosterScrollListItem row = Row<BoosterScrollListItem>(prefabs, "BoosterRow");
		row.boosterIcon = GameBasicsScene.Sprite(row.transform, "BoosterIcon", -2.6f, 0f, boosterStates);
		// Locked is added after the per-booster animations, so the icon has one more animation
		// than boosterStates has names.
		row.boosterIcon.AddAnim("Locked");
		row.infoButton = GameBasicsScene.Button(row.transform, "BoosterInfoButton", -2f, 0f, row, "ShowBoosterDetails", true);
		row.boosterName = GameBasicsScene.Label(row.transform, "BoosterName", -0.6f, 0.15f, "");
		row.levelReqText = GameBasicsScene.Label(row.transform, "BoosterLevelRequirement", -0.6f, -0.2f, "");
		row.buyCostIcon = GameBasicsScene.Sprite(row.transform, "BoosterCostIcon", 1f, 0.15f, "coins");
		row.buyCostLabel = GameBasicsScene.PulsingLabel(row.transform, "BoosterCost", 1.5f, 0.15f);
		row.selectBoosterButton = GameBasicsScene.Button(row.transform, "SelectBoosterButton", 2.5f, 0f, row, "SelectBoosterButtonPressed", false);
		screen.boosterScrollListItemPrefab = row.gameObject;

		SelectedBoostersBar selected = GameBasicsScene.Add<SelectedBoostersBar>(t, "SelectedBoostersBar", 0f, -2.6f);
		screen.selectedBoostersBar = selected;
		// This back-reference lets the bar reach its screen.
		selected.selectBoostersScreen = screen;
		selected.boosterButtonPositions = new System.Collections.Generic.List<Transform>();
		for (int i = 0; i < 3; i++) {
			// Three slot positions sit at x = -1.2, 0 and 1.2 (-1.2 + 1.2 * i), at the bar's
			// height of -2.6.
			selected.boosterButtonPositions.Add(GameBasicsScene.Child(selected.transform, "SlotPosition" + (i + 1), -1.2f + 1.2f * i, 0f).transform);
		}
		// The slot prefab lives under prefabs. It uses the same icon animations as the rows, and
		// its remove icon is offset 0.35 up and to the right.
		SelectedBoosterButton slot = GameBasicsScene.Add<SelectedBoosterButton>(prefabs, "SelectedBoosterSlot", -10f, 0f);
		slot.buttonIcon = GameBasicsScene.Sprite(slot.transform, "SlotBoosterIcon", 0f, 0f, boosterStates);
		slot.removeIcon = GameBasicsScene.Sprite(slot.transform, "SlotRemoveIcon", 0.35f, 0.35f);
		GameBasicsScene.Button(slot.transform, "RemoveBoosterButton", 0f, 0f, slot, "RemoveBoosterFromSelected", true);
		selected.boosterButtonPrefab = slot.gameObject;

		// The Go button calls the menu, while the back button below calls the boosters screen.
		screen.goButton = GameBasicsScene.Button(t, "GoButton", 1.8f, -4.2f, menu, "TryToStartGameAndCheckForEnergyAnimation", true);
		GameBasicsScene.Button(t, "BoostersBackButton", -2.4f, -4.2f, screen, "GoBack", true);
		return screen;
	}

	static SettingsScreen BuildSettingsScreen(Transform root, MenuManager menu, Transform prefabs) {
		SettingsScreen screen = Screen<SettingsScreen>(root, "Settings", GameScreenType.MenuSettings, "");
		screen.scrollList = List(screen.transform, "SettingsList", 2.4f, 1f);
		GameBasicsScene.Button(screen.transform, "SettingsBackButton", -2.4f, -4.2f, menu, "GoBackInScreens", true);

		// One settings item prefab holds every setting, stacked downwards: sound toggles, then
		// notification toggles, then three link buttons.
		SettingsScrollListItem item = Row<SettingsScrollListItem>(prefabs, "SettingsItem");
		Transform t = item.transform;
		// Music and sound pass the same method for on and off, while each notification toggle gets
		// a separate On and an Off method.
		item.musicOnOffButton = Toggle(t, "Music", -1.2f, 0f, "ToggleMusic", "ToggleMusic");
		item.soundOnOffButton = Toggle(t, "Sound", 1.2f, 0f, "ToggleSound", "ToggleSound");
		item.notificationsDivider = GameBasicsScene.Sprite(t, "NotificationsDivider", 0f, -0.6f);
		item.notificationsCaption = GameBasicsScene.Label(t, "NotificationsCaption", 0f, -0.8f, "");
		item.notificationsFullEnergyToggleButton = Toggle(t, "FullEnergyNotification", -1.6f, -1.5f, "TurnFullEnergyNotificationOn", "TurnFullEnergyNotificationOff");
		item.notificationsNewWeekToggleButton = Toggle(t, "NewWeekNotification", 0f, -1.5f, "TurnNewWeekNotificationOn", "TurnNewWeekNotificationOff");
		item.notificationsOtherToggleButton = Toggle(t, "OtherNotification", 1.6f, -1.5f, "TurnOtherNotificationOn", "TurnOtherNotificationOff");
		item.signOutButton = GameBasicsScene.Button(t, "SignOutButton", 0f, -2.4f, null, "LogoutFromFacebookButtonPressed", true);
		item.aboutGaltanixButton = GameBasicsScene.Button(t, "AboutButton", -1.2f, -3.2f, null, "OpenGaltanix", true);
		item.moreGamesButton = GameBasicsScene.Button(t, "MoreGamesButton", 1.2f, -3.2f, null, "OpenMoreGames", true);
		screen.settingsScrollListItemPrefab = item.gameObject;
		return screen;
	}

	// An on/off switch: two buttons of one name in one place, the one showing the state visible.
	static OnOffButton Toggle(Transform parent, string name, float x, float y, string whenOn, string whenOff) {
		OnOffButton toggle = GameBasicsScene.Add<OnOffButton>(parent, name + "Toggle", x, y);
		toggle.onOffLabel = GameBasicsScene.Label(toggle.transform, name + "Label", 0f, 0.3f, "");
		// Both buttons get no target or method here; the two method names are kept on the toggle
		// instead.
		toggle.onButton = GameBasicsScene.Button(toggle.transform, name + "Button", 0f, 0f, null, "", true);
		toggle.offButton = GameBasicsScene.Button(toggle.transform, name + "Button", 0f, 0f, null, "", true);
		toggle.methodToInvokeWhenOn = whenOn;
		toggle.methodToInvokeWhenOff = whenOff;
		return toggle;
	}

	// A leaderboard row: rank, picture, name, level and week score; the row's background button
	// (one per kind of row) opens the player's profile, and an invite row shows only its button.
	static GameObject LeaderboardRowPrefab(Transform prefabs) {
		ScoreLeaderboardItem row = Row<ScoreLeaderboardItem>(prefabs, "LeaderboardRow");
		Transform t = row.transform;
		// Three background buttons are stacked at the row's centre, and all of them call
		// OpenProfile.
		row.generalRowBgButton = GameBasicsScene.Button(t, "RowButton", 0f, 0f, row, "OpenProfile", false);
		row.firstRowBgButton = GameBasicsScene.Button(t, "FirstRowButton", 0f, 0f, row, "OpenProfile", false);
		row.meRowBgButton = GameBasicsScene.Button(t, "MyRowButton", 0f, 0f, row, "OpenProfile", false);
		row.fadedWeekResultBg = GameBasicsScene.Sprite(t, "WeekResultBg", 0f, 0f);
		row.rankText = GameBasicsScene.Label(t, "Rank", -2.9f, 0f, "");
		// The rank text and the medal share x = -2.9; the medal has animations 1, 2 and 3.
		row.rankedSprite = GameBasicsScene.Sprite(t, "RankMedal", -2.9f, 0f, "1", "2", "3");
		row.imageTile = ImageTile(t, -2.3f);
		row.nameSpriteText = GameBasicsScene.Label(t, "PlayerName", -1.3f, 0.15f, "");
		// As on the profile screen, the name has a sprite label and a system-font text at one
		// spot.
		row.nameSysfontText = GameBasicsScene.Add<SysFontText>(t, "PlayerNameSysFont", -1.3f, 0.15f);
		row.levelText = GameBasicsScene.Label(t, "PlayerLevel", -1.3f, -0.2f, "");
		row.scoreText = GameBasicsScene.Label(t, "WeekScore", 1f, 0f, "");
		row.giftEnergyButton = GameBasicsScene.Button(t, "GiftEnergyButton", 2.6f, 0f, row, "GiftEnergy", false);
		// The gift button and the sent mark share (2.6, 0).
		row.giftEnergyButtonSent = GameBasicsScene.Sprite(t, "GiftEnergySent", 2.6f, 0f);
		row.inviteFriendsButton = GameBasicsScene.Button(t, "InviteFriendsButton", 0f, 0f, row, "InviteFriendsButtonPressed", true);
		return row.gameObject;
	}

	/// <summary>
	/// The image tile is shared by leaderboard rows at x = -2.3 and inbox rows at x = -2.5.
	/// </summary>
	static ScoreLeaderboardItemImageTile ImageTile(Transform parent, float x) {
		ScoreLeaderboardItemImageTile tile = GameBasicsScene.Add<ScoreLeaderboardItemImageTile>(parent, "PlayerPicture", x, 0f);
		// Shader.Find returns null when the shader is not present at run time.
		tile.shaderToUse = Shader.Find("Unlit/Transparent");
		// Four sprites are stacked at the tile's centre, created in this order: back, fallback,
		// picture, frame.
		tile.backImage = GameBasicsScene.Sprite(tile.transform, "PictureBack", 0f, 0f);
		tile.fallbackImage = GameBasicsScene.Sprite(tile.transform, "PictureFallback", 0f, 0f);
		tile.facebookImage = GameBasicsScene.Sprite(tile.transform, "Picture", 0f, 0f);
		tile.frontImage = GameBasicsScene.Sprite(tile.transform, "PictureFrame", 0f, 0f);
		return tile;
	}

	// An inbox row: the sender (or the gift's kind and amount), the text, and the claim buttons.
	static GameObject InboxRowPrefab(Transform prefabs) {
		InboxMessageListItem row = Row<InboxMessageListItem>(prefabs, "InboxRow");
		Transform t = row.transform;
		row.imageTile = ImageTile(t, -2.5f);
		// The gift icon shares the picture tile's x, with the amount 0.3 below it; the icon's
		// animations are coins and diamonds.
		row.giftTypeSprite = GameBasicsScene.Sprite(t, "GiftType", -2.5f, 0f, "coins", "diamonds");
		row.giftAmount = GameBasicsScene.Label(t, "GiftAmount", -2.5f, -0.3f, "");
		row.nameSpriteText = GameBasicsScene.Label(t, "MessageTitle", -0.6f, 0.15f, "");
		row.nameSysfontText = GameBasicsScene.Add<SysFontText>(t, "MessageTitleSysFont", -0.6f, 0.15f);
		// The message text is stored in the field named scoreText.
		row.scoreText = GameBasicsScene.Label(t, "MessageText", -0.6f, -0.2f, "");
		// Accept-and-send and plain accept overlap at (2.3, 0), each calling its own row method.
		row.acceptAndSendButton = GameBasicsScene.Button(t, "AcceptAndSendButton", 2.3f, 0f, row, "AcceptAndSend", true);
		row.acceptButton = GameBasicsScene.Button(t, "AcceptButton", 2.3f, 0f, row, "ClaimPayload", true);
		return row.gameObject;
	}
}

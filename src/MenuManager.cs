/*
 * Controls the menu scene as a singleton reachable through Current. Awake sets the instance, and
 * Start registers every screen with GameScreensManager and then calls ResetAndShowMenu. That
 * method either stops at the upgrade modal when the version is outdated or shows the main screen,
 * first without animation and afterwards with it. The login, logout and version-outdated
 * notifications are subscribed in OnEnable and removed in OnDestroy. To start a game, the player
 * goes through the boosters screen or straight to TryToStartGameAndCheckForEnergyAnimation, which
 * uses a pass or deducts energy. StartGame then charges the reserved booster coins.
 */
using System;
using System.Collections;
using UnityEngine;

public class MenuManager : MonoBehaviour
{
	public GameScreen mainScreen;
	public ProfileBar profileBar;
	public ProfileScreen profileScreen;
	public PurchaseScreen purchaseCoinsScreen;
	public RefillEnergyScreen refillEnergyScreen;
	public PurchaseScreen purchaseDiamondsScreen;
	public SelectBoostersScreen selectBoostersScreen;
	public SettingsScreen settingsScreen;
	public LeaderboardResultScreen leaderboardResultScreen;
	public TutorialScreen tutorialScreen;
	public InboxScreen inboxScreen;
	public UpgradeScreen upgradeScreen;
	public BoosterInfoScreen boosterInfoScreen;
	public UIActionBtn playButton;
	public Transform menuBackground;
	public ScoreLeaderboard scoreLeaderboard;
	public Transform loadingGameUIBlocker;
	private bool _firstLoad = true;
	private EZAnimation _profileBarAnimatePosition;
	private Vector3 _loadingGameUIBlockerOffPosition;
	private static MenuManager _current = null;

	public static MenuManager Current
	{
		get
		{
			return _current;
		}
	}

	private void Awake()
	{
		_current = this;
		menuBackground = AppManager.Current.splashAndMenuBg;
		// The blocker's scene position is remembered as its hidden spot; starting a game moves it
		// to the origin to cover the menu.
		_loadingGameUIBlockerOffPosition = loadingGameUIBlocker.position;
		GameScreensManager.Current.RegisterScreen(profileBar);
		GameScreensManager.Current.HideProfileBar(0f);
	}

	private void OnDestroy()
	{
		Messenger.RemoveListener("NotifyLoggedOut", OnNotifyLoggedOut);
		Messenger.RemoveListener("NotifyLoggedIn", OnNotifyLoggedIn);
		Messenger.RemoveListener("NotifyVersionOutdated", OnNotifyVersionOutdated);
		if (BribetiaManager.Current != null)
		{
			BribetiaManager.Current.StopAllBribetiaRequests();
		}
		// Clearing the static reference keeps Current from returning a destroyed menu.
		_current = null;
	}

	private void OnEnable()
	{
		Messenger.AddListener("NotifyLoggedOut", OnNotifyLoggedOut);
		Messenger.AddListener("NotifyLoggedIn", OnNotifyLoggedIn);
		Messenger.AddListener("NotifyVersionOutdated", OnNotifyVersionOutdated);
	}

	private void OnNotifyLoggedIn()
	{
		if (BribetiaManager.Current.IsConnected)
		{
			// The leaderboard result appears half a second after login, and only while connected.
			InvokeUtility.RunActionDelayed(delegate
			{
				ShowLeaderboardResult();
			}, 0.5f, this);
		}
	}

	private void OnNotifyLoggedOut()
	{
		scoreLeaderboard.ClearAndHideScrolllist();
	}

	private void OnNotifyVersionOutdated()
	{
		HideAndDisableGameIfOutdated();
	}

	/// <summary>
	/// Returns true after replacing the menu with the upgrade modal, which happens only in the menu
	/// scene with an outdated version. ResetAndShowMenu then stops early.
	/// </summary>
	private bool HideAndDisableGameIfOutdated()
	{
		if (GameBasicsManager.Current.ActiveGameScene == GameScenes.Menu && BribetiaManager.Current.VersionOutdated)
		{
			HideMenu(false);
			ClearSplashElements();
			upgradeScreen.panelCaption.Text = LocalizationManager.Current.UPDATE_AVAILABLE_CAPTION;
			upgradeScreen.bodyText.Text = BribetiaManager.Current.VersionOutdatedMessage;
			GameScreensManager.Current.ShowModalScreen(GameScreenType.Upgrade);
			return true;
		}
		return false;
	}

	public void HideMenu(bool hideBackground)
	{
		if (hideBackground)
		{
			menuBackground.gameObject.SetActiveRecursively(false);
			// The background is also moved off-screen to x = 20, and ResetAndShowMenu moves it
			// back to the origin.
			menuBackground.position = new Vector3(20f, 0f, 0f);
		}
		// The screens are left alone while the upgrade modal is up, so the modal stays visible.
		if (!GameScreensManager.Current.IsScreenAlreadyActive(GameScreenType.Upgrade))
		{
			GameScreensManager.Current.ClearAllScreens();
		}
		GameScreensManager.Current.HideProfileBar(0f);
	}

	public void DisableUIBlocker()
	{
		loadingGameUIBlocker.position = _loadingGameUIBlockerOffPosition;
	}

	public void ResetAndShowMenu()
	{
		// Coins reserved for boosters in an earlier visit are released each time the menu is
		// shown.
		AppManager.Current.cutiesPlayerProfile.ClearReservedCoins();
		menuBackground.gameObject.SetActiveRecursively(true);
		menuBackground.position = Vector3.zero;
		if (HideAndDisableGameIfOutdated())
		{
			return;
		}
		MusicManager.Current.StopAndResetMusic();
		MusicManager.Current.StartMenuMusic();
		// The first show also tears down the splash, shows the main screen without animation and
		// may load the tutorial. Later shows hide the spinner, clear the screens and animate the
		// main screen in.
		if (_firstLoad)
		{
			_firstLoad = false;
			scoreLeaderboard.UpdateScrollListDataAndRedraw(false, null);
			ClearSplashElements();
			if (!BribetiaManager.Current.VersionOutdated)
			{
				GameScreensManager.Current.ShowGameScreenWithoutAnimation(GameScreenType.MenuMain);
				GameScreensManager.Current.ShowProfileBar(0f);
				LoadTutorialIfNeeded();
				PreloadGamePlayScene();
			}
		}
		else
		{
			CutiesActivityView.Current.HideActivityView();
			GameScreensManager.Current.ClearAllScreens();
			scoreLeaderboard.UpdateScrollListDataAndRedraw(true, null);
			GameScreensManager.Current.ShowGameScreen(GameScreenType.MenuMain);
			GameScreensManager.Current.ShowProfileBar(0f);
		}
	}

	private void ClearSplashElements()
	{
		if (AppManager.Current.splashElements != null)
		{
			// Only the texture of the first splash element with a renderer and a material is
			// unloaded. The whole splash root is then destroyed.
			foreach (Transform splashElement in AppManager.Current.splashElements)
			{
				if (splashElement.renderer != null && splashElement.renderer.sharedMaterial != null)
				{
					IglooAppManager.UnloadDynamicallyLoadedTextureForMaterial(splashElement.renderer.sharedMaterial);
					break;
				}
			}
			UnityEngine.Object.Destroy(AppManager.Current.splashElements.gameObject);
		}
	}

	private void LoadTutorialIfNeeded()
	{
		// A result of zero means the tutorial has not been shown yet, so its screen is created and
		// registered.
		if (TutorialManager.Current.HaveWeShownTutorial() == 0)
		{
			tutorialScreen = InstantiateUtility.Instantiate<TutorialScreen>(TutorialManager.Current.tutorialScreenPrefab, false);
			GameScreensManager.Current.RegisterScreen(tutorialScreen);
		}
	}

	private void PreloadGamePlayScene()
	{
	}

	private void Start()
	{
		GameScreensManager.Current.RegisterScreen(mainScreen);
		GameScreensManager.Current.RegisterScreen(profileScreen);
		GameScreensManager.Current.RegisterScreen(purchaseCoinsScreen);
		GameScreensManager.Current.RegisterScreen(refillEnergyScreen);
		GameScreensManager.Current.RegisterScreen(purchaseDiamondsScreen);
		GameScreensManager.Current.RegisterScreen(selectBoostersScreen);
		GameScreensManager.Current.RegisterScreen(settingsScreen);
		GameScreensManager.Current.RegisterScreen(leaderboardResultScreen);
		GameScreensManager.Current.RegisterScreen(upgradeScreen);
		GameScreensManager.Current.RegisterScreen(boosterInfoScreen);
		GameScreensManager.Current.RegisterScreen(inboxScreen);
		purchaseCoinsScreen.Category = "coins";
		purchaseDiamondsScreen.Category = "diamonds";
		ResetAndShowMenu();
	}

	public void ShowTutorialScreen(Action modalDoneCallback)
	{
		// Without a tutorial screen the callback runs at once, so callers continue the same way
		// either way.
		if (tutorialScreen == null)
		{
			modalDoneCallback();
			return;
		}
		tutorialScreen.Show(delegate
		{
			GameScreensManager.Current.GoBackInScreens();
			modalDoneCallback();
		});
	}

	public void ShowInboxScreen()
	{
		inboxScreen.Show(delegate
		{
			GameScreensManager.Current.GoBackInScreens();
		});
		GameScreensManager.Current.ShowModalScreen(GameScreenType.InboxList);
	}

	public void DestroyTutorialScreen()
	{
		if (tutorialScreen != null && tutorialScreen.gameObject != null)
		{
			InstantiateUtility.Destroy(tutorialScreen.gameObject);
		}
	}

	public void ShowBoosterInfoUnlockedScreen(Action modalDoneCallback)
	{
		BoosterType boosterType = BoosterType.ExplodeColorAtEnd;
		// The initial value is replaced by the out argument. If nothing unlocks at the current
		// level, the callback runs straight away.
		if (GameSettingsManager.Current.TryToGetBoosterTypeUnlockedOnCurrentLevel(out boosterType))
		{
			boosterInfoScreen.ShowAsUnlocked(boosterType, modalDoneCallback);
		}
		else
		{
			modalDoneCallback();
		}
	}

	public void ShowBoosterInfoScreen(BoosterType boosterType, Action modalDoneCallback)
	{
		boosterInfoScreen.Show(boosterType, modalDoneCallback);
	}

	public void ShowLeaderboardResult()
	{
		if (GameBasicsManager.Current.ActiveGameScene == GameScenes.Menu)
		{
			leaderboardResultScreen.Show();
		}
	}

	public void GoBackInScreens()
	{
		GameScreensManager.Current.GoBackInScreens();
	}

	public void GoToMainScreen()
	{
		GameScreensManager.Current.ShowGameScreen(GameScreenType.MenuMain);
	}

	public void GoToSettingsScreen()
	{
		settingsScreen.scrollList.RepositionItems();
		GameScreensManager.Current.ShowGameScreen(GameScreenType.MenuSettings);
	}

	private void GoToPowerupsScreen()
	{
		ShowBoosterInfoUnlockedScreen(delegate
		{
			GameScreensManager.Current.ShowGameScreen(GameScreenType.MenuPowerups);
		});
	}

	public void GoToProfileScreen(BribetiaLeaderboardObject scoreObject)
	{
		// Taps are ignored while the leaderboard is scrolling, so dragging the list does not open
		// a profile.
		if (!scoreLeaderboard.IsScrollListMoving())
		{
			profileScreen.UpdateProfileScreen(scoreObject.bribetiaProfile);
			GameScreensManager.Current.ShowGameScreen(GameScreenType.MenuProfile);
		}
	}

	public void GoToPurchaseCoinsScreen()
	{
		purchaseCoinsScreen.UpdateItems();
		GameScreensManager.Current.ShowModalScreen(GameScreenType.MenuPurchaseCoins);
	}

	public void GoToRefillEnergyScreenVoluntarily()
	{
		refillEnergyScreen.SetHappy(true);
		refillEnergyScreen.UpdateItems();
		GameScreensManager.Current.ShowModalScreen(GameScreenType.MenuRefillEnergy);
	}

	private void GoToRefillEnergyScreenInVoluntarily()
	{
		refillEnergyScreen.SetHappy(false);
		refillEnergyScreen.UpdateItems();
		GameScreensManager.Current.ShowModalScreen(GameScreenType.MenuRefillEnergy);
	}

	public void GoToPurchaseDiamondsScreen()
	{
		purchaseDiamondsScreen.UpdateItems();
		GameScreensManager.Current.ShowModalScreen(GameScreenType.MenuPurchaseDiamonds);
	}

	public void StartOrGotoPowerupScreen()
	{
		// Players at or above the lowest booster level go to the boosters screen. Otherwise any
		// chosen boosters are cleared and the game starts directly.
		if (AppManager.Current.cutiesPlayerProfile.GetTotalLevel() >= GameSettingsManager.Current.GetLowestBoosterLevel())
		{
			GoToPowerupsScreen();
		}
		else
		{
			selectBoostersScreen.selectedBoostersBar.ClearAll();
			TryToStartGameAndCheckForEnergyAnimation();
		}
	}

	public void TryToStartGameAndCheckForEnergyAnimation()
	{
		// A valid pass is checked first, so pass holders start at once without spending energy or
		// seeing the energy animation. The blocker covers the menu while the game loads.
		if (AppManager.Current.cutiesPlayerProfile.HaveValidPass())
		{
			loadingGameUIBlocker.position = new Vector3(0f, 0f, _loadingGameUIBlockerOffPosition.z);
			StartGame();
		}
		else if (AppManager.Current.cutiesPlayerProfile.TryToDeductEnergy())
		{
			loadingGameUIBlocker.position = new Vector3(0f, 0f, _loadingGameUIBlockerOffPosition.z);
			StartCoroutine(StartAndRunEnergyAnimation());
		}
		else
		{
			// With no pass and no energy to deduct, the refill screen opens in its unhappy state.
			GoToRefillEnergyScreenInVoluntarily();
		}
	}

	private IEnumerator StartAndRunEnergyAnimation()
	{
		Transform endPoint = playButton.transform;
		bool boostersEnabled = false;
		if (AppManager.Current.cutiesPlayerProfile.GetTotalLevel() >= GameSettingsManager.Current.GetLowestBoosterLevel())
		{
			boostersEnabled = true;
		}
		if (boostersEnabled)
		{
			// The energy icon flies to the button that started the game: the boosters go button,
			// else the game-over modal's play button in the game scene, else the menu play button.
			endPoint = selectBoostersScreen.goButton.transform;
		}
		else if (GameBasicsManager.Current.ActiveGameScene == GameScenes.Game)
		{
			endPoint = GameManager.Current.gameOverModal.playButton.transform;
		}
		float energyAnimationTime = 0.7f;
		profileBar.RunEnergyAnimation(endPoint, energyAnimationTime);
		// The wait is 0.7 × 0.8 = 0.56 s, so the button pulse begins just before the icon lands.
		yield return new WaitForSeconds(energyAnimationTime * 0.8f);
		Vector3 startScale = endPoint.localScale;
		AnimateScale.Do(endPoint.gameObject, EZAnimation.ANIM_MODE.To, startScale * 1.1f, EZAnimation.spring, 0.2f, 0f, null, null);
		// The button grows to 1.1× over 0.2 s, then shrinks back over 0.1 s after a 0.2 s delay.
		// The 0.5 s wait covers both steps, and the scale is then reset exactly.
		AnimateScale.Do(endPoint.gameObject, EZAnimation.ANIM_MODE.To, startScale, EZAnimation.linear, 0.1f, 0.2f, null, null);
		yield return new WaitForSeconds(0.5f);
		endPoint.localScale = startScale;
		yield return new WaitForEndOfFrame();
		StartGame();
	}

	private void StartGame()
	{
		AppManager.Current.selectedBoosterTypes = selectBoostersScreen.GetSelectedBoosters();
		// If the reserved coins cannot be deducted, the game still starts but with an empty
		// booster list.
		if (AppManager.Current.cutiesPlayerProfile.TryToDeductCoins(AppManager.Current.cutiesPlayerProfile.GetTotalReservedCoins()))
		{
			AppManager.Current.cutiesPlayerProfile.ClearReservedCoins();
		}
		else
		{
			AppManager.Current.selectedBoosterTypes = new BoosterType[0];
		}
		MusicManager.Current.FadeVolume(0f, 0.3f);
		GameBasicsManager.Current.StartGameSession();
	}
}

/// <summary>
/// The screens and modal screens the GameScreensManager shows; None is no screen.
/// </summary>
public enum GameScreenType {
	None,
	MenuMain,
	MenuProfile,
	MenuProfileBar,
	MenuPurchaseCoins,
	MenuPurchaseDiamonds,
	MenuRefillEnergy,
	MenuPowerups,
	MenuSettings,
	MenuLevelUp,
	BoosterInfo,
	Upgrade,
	Tutorial,
	InboxList,
	LeaderboardResult,
	GameOver
}

/*
 * A debug overlay drawn with immediate-mode GUI each frame. For energy, level, coins and diamonds
 * it shows side by side the server value from the last known Bribetia profile, the local unsynced
 * amount from TransactionManager, and the player profile's total. A last row shows the
 * EnergyManager's time left until energy. When that profile is null it draws only a notice.
 */
using UnityEngine;


public class CurrenciesDebug : MonoBehaviour
{
	public GUIStyle customButton;

	#region PUBLIC MEMBER METHODS

	void OnGUI()
	{
		double energy = 0f;
		
		// Everything below reads AppManager.Current, TransactionManager.Current and
		// EnergyManager.Current, so all three must exist whenever this profile is non-null.
		if(AppManager.Current.cutiesPlayerProfile.lastKnownBribetiaProfile != null)
		{
			AppManager.Current.cutiesPlayerProfile.lastKnownBribetiaProfile.currencies.TryGetValue( Currencies.GetCurrencyKeyFromType(Currencies.Currency.Energy), out energy);

			// Rows sit 30 px apart (y = 10, 40, 70, 100, 130), one per currency, with columns
			// mostly 150 px apart.
			GUI.Label(new Rect(10, 10, 150, 30), "Srv Bought Energy: " + energy, customButton);
			GUI.Label(new Rect(160, 10, 150, 30), "Lcl Bought Energy: " + TransactionManager.Current.GetUnsyncedEnergy(), customButton);
			// Energy is the only currency with a fourth column, for locally generated energy,
			// which pushes its total out to x = 470.
			GUI.Label(new Rect(310, 10, 150, 30), "Lcl Gen. Energy: " + AppManager.Current.cutiesPlayerProfile.GeneratedEnergy, customButton);
			GUI.Label(new Rect(470, 10, 150, 30), "Tot Energy: " + AppManager.Current.cutiesPlayerProfile.GetTotalEnergy(), customButton);

			double level = 0;

			AppManager.Current.cutiesPlayerProfile.lastKnownBribetiaProfile.currencies.TryGetValue( Currencies.GetCurrencyKeyFromType(Currencies.Currency.Level), out level);
			GUI.Label(new Rect(10, 40, 150, 30), "Srv Level: " + level, customButton);
			GUI.Label(new Rect(160, 40, 150, 30), "Lcl Level: " + TransactionManager.Current.GetUnsyncedLevelGain(), customButton);
			GUI.Label(new Rect(310, 40, 150, 30), "Tot Level: " + AppManager.Current.cutiesPlayerProfile.GetTotalLevel(), customButton);

			double coins = 0;

			AppManager.Current.cutiesPlayerProfile.lastKnownBribetiaProfile.currencies.TryGetValue( Currencies.GetCurrencyKeyFromType(Currencies.Currency.Coins), out coins);
			GUI.Label(new Rect(10, 70, 150, 30), "Srv Coins: " + coins, customButton);
			GUI.Label(new Rect(160, 70, 150, 30), "Lcl Coins: " + TransactionManager.Current.GetUnsyncedCoins(), customButton);
			GUI.Label(new Rect(310, 70, 150, 30), "Tot Coins: " + AppManager.Current.cutiesPlayerProfile.GetTotalCoins(), customButton);

			double diamonds = 0f;

			AppManager.Current.cutiesPlayerProfile.lastKnownBribetiaProfile.currencies.TryGetValue( Currencies.GetCurrencyKeyFromType(Currencies.Currency.Diamonds), out diamonds);
			GUI.Label(new Rect(10, 100, 150, 30), "Srv Diamonds: " + diamonds, customButton);
			GUI.Label(new Rect(160, 100, 150, 30), "Lcl Diamonds: " + TransactionManager.Current.GetUnsyncedDiamonds(), customButton);
			GUI.Label(new Rect(310, 100, 150, 30), "Tot Diamonds: " + AppManager.Current.cutiesPlayerProfile.GetTotalDiamonds(), customButton);

			GUI.Label(new Rect(10, 130, 150, 30), "Time left: " + EnergyManager.Current.GetTimeLeftUntilEnergy().ToString(), customButton);
		}
		else
		{
			// This label passes no style, so it uses the default GUI skin rather than
			// customButton.
			GUI.Label(new Rect(10, 10, 150, 30), "Profile null");
		}


	}

	#endregion

	#region PRIVATE MEMBER METHODS
	#endregion
	
}

using UnityEngine;

/// <summary>
/// Maps the Android back key to exit, back-navigation, pause or return-to-menu depending on the
/// active scene and game state.
/// </summary>
public class AndroidExitGameChecker : MonoBehaviour
{
	const string _yes = "Yes";
	const string _no = "No";

	
	/// <summary>
	/// Unsubscribing here pairs with OnEnable so a disabled or destroyed checker never receives
	/// alert clicks.
	/// </summary>
	void OnDisable()
	{
		EtceteraAndroidManager.alertButtonClickedEvent -= ExitAlertPressed;
	}
	
	
	void OnEnable()
	{
		EtceteraAndroidManager.alertButtonClickedEvent += ExitAlertPressed;
	}
	

	void Update() 
	{
		// Escape is the key Unity reports for the Android back button.
		if( Input.GetKeyDown( KeyCode.Escape ) )
		{
			// Check if we are in the main menu
			if( GameBasicsManager.Current.ActiveGameScene == GameScenes.Menu )
			{
				// If we in the main screen, show alert box to quit
				if( GameScreensManager.Current.GetActiveGameScreenType() == GameScreenType.MenuMain || GameScreensManager.Current.GetActiveGameScreenType() == GameScreenType.None )
				{
					// The button labels are passed as _yes and _no, and ExitAlertPressed compares
					// the clicked text against _yes, so both must stay identical.
					EtceteraAndroid.showAlert( LocalizationManager.Current.ANDROID_EXIT_CAPTION, LocalizationManager.Current.ANDROID_EXIT_MESSAGE, _yes, _no );
				}
				// If we are in other screen, go back to main
				else
				{
					GameScreensManager.Current.GoBackInScreens();
				}
			}
			// If we are in a game
			else if( GameBasicsManager.Current.ActiveGameScene == GameScenes.Game )
			{
				// Paused and over are tested before running, so a paused game goes to the menu
				// whether or not gameplay is flagged as running.
				if( !GameManager.Current.GameIsPaused && !GameManager.Current.GamePlayIsRunning && !GameManager.Current.IsGameOver )
				{
					// Pause
					GameManager.Current.PauseGame();
				}
				else if( GameManager.Current.GameIsPaused && !GameManager.Current.IsGameOver )
				{
					// Unpause and go to menu
					GameManager.Current.LoadMenuNow();
				}
				else if( !GameManager.Current.GameIsPaused && GameManager.Current.GamePlayIsRunning && !GameManager.Current.IsGameOver )
				{
					// Pause
					GameManager.Current.PauseGame();
				}
				// If game is over
				else if( !GameManager.Current.GameIsPaused && !GameManager.Current.GamePlayIsRunning && GameManager.Current.IsGameOver )
				{
					// Go to menu
					GameManager.Current.LoadMenuNow();
				}
			}
		}
	}
	

	/// <summary>
	/// Any button text other than _yes, including "No", leaves the alert closed with no further
	/// action.
	/// </summary>
	public void ExitAlertPressed( string buttonText )
	{
		if( buttonText == _yes )
		{
			Application.Quit();
		}
	}
}

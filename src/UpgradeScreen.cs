using UnityEngine;

/**
 * @brief	Upgrade screen.
 */
public class UpgradeScreen : GameScreen {
    /*
     	 * @var	SpriteText
     	 * @brief	The body text
     	 */
    public SpriteText bodyText;


    /*
     	 * @brief	Ok button pressed.
     	 */
    private void OKButtonPressed() {
        // Opens the store page in the browser.
        Application.OpenURL("http://get.game.example/android");
    }
}

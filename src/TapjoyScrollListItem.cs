using UnityEngine;

/**
 * @brief	Tapjoy scroll list item.
 */
public class TapjoyScrollListItem : MonoBehaviour {
    /*
     	 * @var	SpriteText
     	 * @brief	Name of this object
     	 */
    public SpriteText  name;
    /*
     	 * @var	SpriteText
     	 * @brief	The description
     	 */
    public SpriteText  description;
    /*
     	 * @var	PackedSprite
     	 * @brief	The icon
     	 */
    public PackedSprite icon;


    /*
     	 * @brief	Tap joy button pressed.
     	 */
    private void TapJoyButtonPressed() {
    }
}

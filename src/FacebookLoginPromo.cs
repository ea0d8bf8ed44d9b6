/*
 * Shows a login promo that changes on each reveal. Hide(false) with a non-empty promoTypes plays
 * the current type's animation, shows the promo text for the same index, and moves the index on
 * with wraparound, so three types show 0, 1, 2, 0. Hide(true) hides the message, button and image.
 */
using UnityEngine;

public class FacebookLoginPromo : MonoBehaviour {
    public string[] promoTypes;
    public PackedSprite promoImage;
    public SpriteText promoMessage;
    public UIActionBtn loginButton;

    private int _lastShownPromo;

	// Use this for initialization
	void Start () {
        _lastShownPromo = 0;
	}
	
	public void Hide(bool hide) {
        if(hide) {
            promoMessage.Hide(hide);
            loginButton.Hide(hide);
            promoImage.Hide(hide);
        }
        else if(promoTypes.Length > 0 && !hide) {
            ShowPromo();
        }
	}

    private void ShowPromo() {
        string promoType = promoTypes[_lastShownPromo];

        loginButton.Hide(false);
        promoImage.PlayAnim(promoType);
        promoImage.Hide(false);
        promoMessage.Text = GameSettingsManager.Current.GetFacebookPromoText(_lastShownPromo);
        promoMessage.Hide(false);

        _lastShownPromo = (_lastShownPromo + 1) % promoTypes.Length;
    }
}

/*
 * Tints a sprite with highlightColor while its button is pressed, and restores the saved color on
 * release, release-off or tap. It does this through an input delegate that is registered on the
 * button only while the component is enabled.
 */
using UnityEngine;

public class HighlightOnButtonClick : MonoBehaviour {

    public UIButton uiButton;
    public AutoSpriteBase spriteToHighlight;
    public Color highlightColor = new Color(0.6f, 0.6f, 0.6f, 1.0f);
    private Color _originalColor;

    // Use this for initialization
    void Start() {
        FetchUIButton();
    }

    void FetchUIButton() {
        if (uiButton == null) {
            // When no button is assigned, a UIActionBtn on the same object is used.
            uiButton = this.gameObject.GetComponent<UIActionBtn>();
        }

        if (spriteToHighlight == null) {
            spriteToHighlight = this.gameObject.GetComponent<AutoSpriteBase>();
        }
        if (spriteToHighlight != null) {
            // The original color is captured whether the sprite is found here or assigned in the
            // Inspector.
            _originalColor = spriteToHighlight.Color;
        }
    }

    void OnEnable() {
        // OnEnable runs before Start, so the lookup normally happens here first.
        if (uiButton == null || spriteToHighlight == null) {
            FetchUIButton();
        }

        if (uiButton != null) {
            uiButton.AddInputDelegate(ButtonInputDelegate);
        }
    }

    void OnDisable() {
        if (uiButton != null) {
            uiButton.RemoveInputDelegate(ButtonInputDelegate);
        }
    }

    void ButtonInputDelegate(ref POINTER_INFO ptr) {
        if (spriteToHighlight != null) {
            switch (ptr.evt) {
                case POINTER_INFO.INPUT_EVENT.PRESS:
                    spriteToHighlight.SetColor(highlightColor);
                    break;

                case POINTER_INFO.INPUT_EVENT.RELEASE:
                case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
                case POINTER_INFO.INPUT_EVENT.TAP:
                    spriteToHighlight.SetColor(_originalColor);
                    break;

                default:
                    break;
            }
        }
    }
}

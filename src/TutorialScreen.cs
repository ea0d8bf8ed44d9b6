using System;

/**
 * @brief	Tutorial screen.
 */
public class TutorialScreen : GameScreen {
    /*
     	 * @var	PackedSprite[]
     	 * @brief	The step 1 sprites
     	 */
    public PackedSprite[]       step1Sprites;
    /*
     	 * @var	PackedSprite[]
     	 * @brief	The step 2 sprites
     	 */
    public PackedSprite[]       step2Sprites;
    /*
     	 * @var	PackedSprite[]
     	 * @brief	The step 3 sprites
     	 */
    public PackedSprite[]       step3Sprites;

    /*
     	 * @var	Action
     	 * @brief	The modal done callback
     	 */
    private Action _modalDoneCallback;
    /*
     	 * @var	int
     	 * @brief	The active step
     	 */
    private int    _activeStep;


    /*
     	 * @brief	Shows the given modal done callback.
     	 * @param	modalDoneCallback	The modal done callback.
     	 */
    public void Show(Action modalDoneCallback) {
        // _activeStep always holds the next step to show; Show displays step 1 and leaves it at 2.
        _activeStep = 1;
        _modalDoneCallback = modalDoneCallback;

        panelCaption.Text = LocalizationManager.Current.TUTORIAL_PANEL_TITLE;
        ShowTutorialStep(_activeStep);

        _activeStep++;

        GameScreensManager.Current.ShowModalScreen(GameScreenType.Tutorial);
    }


    /*
     	 * @brief	Goes to next step.
     	 */
    private void GoToNextStep() {
        // Steps 2 and 3 advance; a tap while on step 3 (value 4) ends the tutorial through the
        // callback.
        if (_activeStep == 2) {
            ShowTutorialStep(_activeStep);
            _activeStep++;
        }
        else if (_activeStep == 3) {
            ShowTutorialStep(_activeStep);
            _activeStep++;
        }
        else {
            GoBack();
        }
    }

    /*
     	 * @brief	Goes the back.
     	 */
    private void GoBack() {
        // The callback is optional; without one the last tap does nothing.
        if (_modalDoneCallback != null) {
            _modalDoneCallback();
        }
    }

    /*
     	 * @brief	Shows the tutorial step described by step.
     	 * @param	step	The step.
     	 */
    private void ShowTutorialStep(int step) {
        switch (step) {
        case 1:
            HideAllSprites(step1Sprites, false);
            HideAllSprites(step2Sprites, true);
            HideAllSprites(step3Sprites, true);
            break;
        case 2:
            HideAllSprites(step1Sprites, true);
            HideAllSprites(step2Sprites, false);
            HideAllSprites(step3Sprites, true);
            break;
        case 3:
            HideAllSprites(step1Sprites, true);
            HideAllSprites(step2Sprites, true);
            HideAllSprites(step3Sprites, false);
            break;
        }
    }

    /*
     	 * @brief	Hides the all sprites.
     	 * @param	sprites	The sprites.
     	 * @param	hide   	true to hide.
     	 */
    private void HideAllSprites(PackedSprite[] sprites, bool hide) {
        // The arrays must be assigned; a null array throws here.
        foreach (PackedSprite packedSprite in sprites) {
            packedSprite.Hide(hide);
        }
    }
}

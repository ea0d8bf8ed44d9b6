/*
 * Controls which game screen is visible. Full screens sit on a stack and slide between three
 * anchor positions, and at most one modal scales in over the top. Screens are found by type in a
 * registered list. Each show or back request is dropped while _isAnimating is set; otherwise the
 * old screen is moved out and the new one brought in, and the flag clears when the incoming
 * animation completes. Screens receive BringInCompleted and BringOutCompleted as their animations
 * finish, and other code reaches the instance through the static Current.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GameScreensManager : MonoBehaviour {
    /// <summary>
    /// Shown by moving it to the origin at a given depth; hidden by parking it at y = 30.
    /// </summary>
    public Transform blackBlocker;
    /// <summary>
    /// The three anchors set slide direction: going forward, a new screen enters from
    /// moveInFromScreenCenterPosition to the centre while the old one leaves for
    /// offScreenCenterPosition; going back reverses both paths.
    /// </summary>
    public Transform moveInFromScreenCenterPosition;
    public Transform activeScreenCenterPosition;
    public Transform offScreenCenterPosition;
    public Transform profileBarVisiblePosition;
    public Transform profileBarHiddenPosition;
    /// <summary>
    /// Screens are looked up by type in this list, and the first match wins.
    /// </summary>
    public List<GameScreen> registeredGameScreens;

    /// <summary>
    /// The top of the stack is the current full screen; the screens below stay on the stack, moved
    /// out of view, so going back can return to them.
    /// </summary>
    private Stack<GameScreen> _activeGameScreens;
    /// <summary>
    /// Holds at most one modal. It is never pushed, so the screen under it stays on top of the
    /// stack.
    /// </summary>
    private GameScreen _activeModalScreen;
    private float _animationDuration = 0.2f;
    private float _animationBringInDelay = 0.2f;
    /// <summary>
    /// Start and end scale for modal animations; after a scale-out the completion callback sets the
    /// scale to exact zero.
    /// </summary>
    private Vector3 _invisibleScale = new Vector3(0.0001f, 0.0001f, 0.0001f);
    /// <summary>
    /// Set when a transition starts and cleared by the incoming animation's completion; while set,
    /// show and back requests are dropped, not queued.
    /// </summary>
    private bool _isAnimating;

    private static GameScreensManager _current = null;
    public static GameScreensManager Current {
        get { return _current; }
    }

    private void Awake() {
        // Last Awake wins, and OnDestroy clears it while it is still this one.
        _current = this;

        this._activeGameScreens = new Stack<GameScreen>();
        this._activeModalScreen = null;
        this._isAnimating = false;
    }

    private void OnDestroy() {
        if (_current == this) _current = null;
    }

    /// <summary>
    /// Compares references in a linear scan, so the same instance is kept once; different screens
    /// sharing a type are both kept, but lookups return only the earlier one.
    /// </summary>
    public void RegisterScreen(GameScreen gameScreen) {
        bool alreadyRegistered = false;
        foreach (GameScreen screen in this.registeredGameScreens) {
            if (gameScreen == screen) {
                alreadyRegistered = true;
                break;
            }
        }
        if (!alreadyRegistered) {
            this.registeredGameScreens.Add(gameScreen);
        }
    }

    public void ShowBlackBlocker(float zPosition) {
        this.blackBlocker.position = new Vector3(0, 0, zPosition);
    }
    public void HideBlackBlocker() {
        this.blackBlocker.position = new Vector3(0, 30, 0);
    }

    /// <summary>
    /// Keeps the same bookkeeping as ShowGameScreen but moves screens instantly. The old modal or
    /// top screen is placed off-screen and notified, then the new one is pushed, centred at full
    /// scale and notified, so _isAnimating is cleared again before returning.
    /// </summary>
    public void ShowGameScreenWithoutAnimation(GameScreenType gameScreenType) {
        if (!this._isAnimating) {
            if (this.IsScreenAlreadyActive(gameScreenType)) {
                //already Active Screen
                return;
            }

            GameScreen newScreen = this.GetGameScreen(gameScreenType);

            if (newScreen != null) {
                this._isAnimating = true;

                //move off old
                if (_activeModalScreen != null) {
                    this._activeModalScreen.transform.position = this.offScreenCenterPosition.position;
                    this._activeModalScreen.BringOutCompleted();
                    this._activeModalScreen = null;
                }
                else if (this._activeGameScreens.Count > 0) {
                    GameScreen oldScreen = this._activeGameScreens.Peek();
                    oldScreen.transform.position = this.offScreenCenterPosition.position;
                    oldScreen.BringOutCompleted();
                }

                //Add new screen to stack
                if (newScreen != null) {


                    this._activeGameScreens.Push(newScreen);

                    Vector3 activePosition = this.activeScreenCenterPosition.position;
                    newScreen.transform.localScale = Vector3.one;
                    newScreen.transform.position = activePosition;
                    newScreen.BringInCompleted();
                    this._isAnimating = false;
                }
            }
        }
    }
    /// <summary>
    /// Pushes a screen and slides it in while the previous top slides out. If a modal is open, only
    /// the modal is scaled out, because the screen beneath was already scaled down when the modal
    /// opened.
    /// </summary>
    public void ShowGameScreen(GameScreenType gameScreenType) {
        if (!this._isAnimating) {
            if (this.IsScreenAlreadyActive(gameScreenType)) {
                //already Active Screen
                return;
            }

            GameScreen newScreen = this.GetGameScreen(gameScreenType);

            if (newScreen != null) {
                this._isAnimating = true;

                //move off old
                if (this.ClearModalScreen()) {

                }
                else {
                    this.MoveOutOldScreen(false, false, false);
                }

                //Add new screen to stack
                if (newScreen != null) {
                    this._activeGameScreens.Push(newScreen);
                    float delay = this._animationBringInDelay;
                    // The usual 0.2 s delay matches the 0.2 s slide-out, so the new screen starts
                    // as the old one finishes. A count of 1 means the stack was empty, so nothing
                    // slides out and the screen comes in at once.
                    if (this._activeGameScreens.Count == 1) {
                        delay = 0;
                    }
                    this.AnimatePositionIn(
                        newScreen,
                        false,
                        delay,
                        delegate {
                            this._isAnimating = false;
                        }
                    );
                }
            }
        }
    }
    /// <summary>
    /// Scales the top screen down, keeping it on the stack, and springs the modal up. If a modal is
    /// already open, that modal is scaled out instead, and the screen beneath stays as it was.
    /// </summary>
    public void ShowModalScreen(GameScreenType gameScreenType) {
        if (!this._isAnimating) {
            if (this.IsScreenAlreadyActive(gameScreenType)) {
                //already Active Screen
                return;
            }

            GameScreen newScreen = this.GetGameScreen(gameScreenType);

            if (newScreen != null) {
                this._isAnimating = true;

                //move off old
                if (this.ClearModalScreen()) {

                }
                else {
                    this.MoveOutOldScreen(true, false, false);
                }

                if (newScreen != null) {
                    // Assigned at once, so a replaced modal's delayed clear in ClearModalScreen
                    // sees a different screen and leaves this one set.
                    this._activeModalScreen = newScreen;
                    this.AnimateScaleIn(
                        this._activeModalScreen,
                        delegate {
                            this._isAnimating = false;
                        }
                    );
                }
            }
        }
    }

    /// <summary>
    /// Needs something to return to: either two stacked screens or one screen under a modal.
    /// Otherwise, including a modal over an empty stack, nothing happens.
    /// </summary>
    public void GoBackInScreens() {
        if (!this._isAnimating) {
            if (
                this._activeGameScreens.Count >= 2
                ||
                (this._activeGameScreens.Count == 1 && _activeModalScreen != null)
            ) {
                this._isAnimating = true;
                bool haveClearedModalScreen = false;
                // Closing a modal pops nothing, and the top screen scales back in from where the
                // modal shrank it. Without a modal, the top screen is popped and slides back
                // toward the entry anchor, while the new top slides in from the off-screen anchor
                // after 0.2 s.
                if (this.ClearModalScreen()) {
                    haveClearedModalScreen = true;
                }
                else {
                    this.MoveOutOldScreen(false, true, true);
                }

                GameScreen newScreen = this._activeGameScreens.Peek();
                if (newScreen != null) {
                    if (haveClearedModalScreen) {
                        this.AnimateScaleIn(
                            newScreen,
                            delegate {
                                this._isAnimating = false;
                            }
                        );
                    }
                    else {
                        this.AnimatePositionIn(
                            newScreen,
                            true,
                            this._animationBringInDelay,
                            delegate {
                                this._isAnimating = false;
                            }
                        );
                    }
                }
            }
        }
    }

    /// <summary>
    /// Resets at once without animating, without checking _isAnimating and without calling
    /// BringOutCompleted on any screen.
    /// </summary>
    public void ClearAllScreens() {
        if (this._activeModalScreen != null) {
            this._activeModalScreen.transform.position = this.offScreenCenterPosition.position;
        }
        this._activeModalScreen = null;

        foreach (GameScreen gameScreen in this._activeGameScreens) {
            gameScreen.transform.position = this.offScreenCenterPosition.position;
        }
        this._activeGameScreens.Clear();
    }

    /// <summary>
    /// Only the modal and the top of the stack count as active, so a screen buried deeper can be
    /// shown and pushed a second time.
    /// </summary>
    public bool IsScreenAlreadyActive(GameScreenType gameScreenType) {
        if (
            (this._activeModalScreen != null && this._activeModalScreen.gameScreenType == gameScreenType)
            ||
            (this._activeGameScreens != null && this._activeGameScreens.Count > 0 && this._activeGameScreens.Peek().gameScreenType == gameScreenType)
        ) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A modal takes precedence over the stack; None is returned when nothing is shown.
    /// </summary>
    public GameScreenType GetActiveGameScreenType() {
        if (this._activeModalScreen != null) {
            return this._activeModalScreen.gameScreenType;
        }
        else if (this._activeGameScreens != null && this._activeGameScreens.Count > 0) {
            return this._activeGameScreens.Peek().gameScreenType;
        }
        return GameScreenType.None;
    }

    /// <summary>
    /// Does nothing on an empty stack. Only GoBackInScreens pops, and the empty callbacks leave
    /// BringOutCompleted, sent by the animation helpers, as the only notice.
    /// </summary>
    private void MoveOutOldScreen(bool scaleAnimation, bool removeFromStack, bool invertDirection) {
        if (this._activeGameScreens != null && this._activeGameScreens.Count > 0) {
            GameScreen oldScreen = null;
            if (removeFromStack) {
                oldScreen = this._activeGameScreens.Pop();
            }
            else {
                oldScreen = this._activeGameScreens.Peek();
            }

            if (scaleAnimation) {
                this.AnimateScaleOut(
                    oldScreen,
                    delegate {

                    }
                );
            }
            else {
                this.AnimatePositionOut(
                    oldScreen,
                    invertDirection,
                    delegate {

                    }
                );
            }
        }
    }

    /// <summary>
    /// Snaps the screen to the centre at full scale before sliding, so it starts from the same
    /// place whatever its earlier state; BringOutCompleted fires when the 0.2 s quartic ease-in
    /// ends.
    /// </summary>
    private void AnimatePositionOut(GameScreen screen, bool invertDirection, Action animationCompleteCallback) {
        Vector3 startPosition = this.activeScreenCenterPosition.position;
        Vector3 endPosition = this.offScreenCenterPosition.position;
        if (invertDirection) {
            endPosition = this.moveInFromScreenCenterPosition.position;
        }

        screen.transform.position = startPosition;
        screen.transform.localScale = Vector3.one;

        AnimatePosition.Do(
            screen.gameObject,
            EZAnimation.ANIM_MODE.FromTo,
            startPosition,
            endPosition,
            EZAnimation.quarticIn,
            this._animationDuration,
            0,
            null,
            delegate(EZAnimation anim) {
                screen.BringOutCompleted();
                if (animationCompleteCallback != null) {
                    animationCompleteCallback();
                }
            }
        );
    }
    /// <summary>
    /// Forward entries start at moveInFromScreenCenterPosition and back entries at
    /// offScreenCenterPosition, mirroring AnimatePositionOut so a screen returns from where it
    /// left.
    /// </summary>
    private void AnimatePositionIn(GameScreen screen, bool invertDirection, float delay, Action animationCompleteCallback) {
        Vector3 startPosition = this.moveInFromScreenCenterPosition.position;
        Vector3 endPosition = this.activeScreenCenterPosition.position;
        if (invertDirection) {
            startPosition = this.offScreenCenterPosition.position;
        }

        screen.transform.position = startPosition;
        screen.transform.localScale = Vector3.one;

        AnimatePosition.Do(
            screen.gameObject,
            EZAnimation.ANIM_MODE.FromTo,
            startPosition,
            endPosition,
            EZAnimation.quarticOut,
            this._animationDuration,
            delay,
            null,
            delegate(EZAnimation anim) {
                screen.BringInCompleted();
                if (animationCompleteCallback != null) {
                    animationCompleteCallback();
                }
            }
        );
    }
    /// <summary>
    /// Shrinks over 0.1 s with no delay.
    /// </summary>
    private void AnimateScaleOut(GameScreen screen, Action animationCompleteCallback) {
        screen.transform.localScale = Vector3.one;
        screen.transform.position = this.activeScreenCenterPosition.position;

        AnimateScale.Do(
            screen.gameObject,
            EZAnimation.ANIM_MODE.FromTo,
            Vector3.one,
            this._invisibleScale,
            EZAnimation.quarticIn,
            0.1f,
            0,
            null,
            delegate(EZAnimation anim) {
                screen.transform.localScale = Vector3.zero;
                screen.BringOutCompleted();
                if (animationCompleteCallback != null) {
                    animationCompleteCallback();
                }
            }
        );
    }
    /// <summary>
    /// The 0.2 s delay lets a 0.1 s scale-out started in the same call finish first, so two screens
    /// never grow and shrink together at the centre; scale is forced to exactly one when the spring
    /// ends.
    /// </summary>
    private void AnimateScaleIn(GameScreen screen, Action animationCompleteCallback) {
        screen.transform.localScale = this._invisibleScale;
        screen.transform.position = this.activeScreenCenterPosition.position;

        AnimateScale.Do(
            screen.gameObject,
            EZAnimation.ANIM_MODE.FromTo,
            this._invisibleScale,
            Vector3.one,
            EZAnimation.spring,
            0.1f,
            0.2f,
            null,
            delegate(EZAnimation anim) {
                screen.transform.localScale = Vector3.one;
                screen.BringInCompleted();
                if (animationCompleteCallback != null) {
                    animationCompleteCallback();
                }
            }
        );
    }

    /// <summary>
    /// The profile bar is a registered screen outside both the stack and the modal slot, so it
    /// slides on its own and ignores _isAnimating; if none is registered, the call does nothing.
    /// </summary>
    public void ShowProfileBar(float duration) {
        GameScreen screen = this.GetGameScreen(GameScreenType.MenuProfileBar);
        if (screen == null) {
            return;
        }

        AnimatePosition.Do(
            screen.gameObject,
            EZAnimation.ANIM_MODE.FromTo,
            this.profileBarHiddenPosition.position,
            this.profileBarVisiblePosition.position,
            EZAnimation.quadraticOut,
            duration,
            0,
            null,
            delegate(EZAnimation anim) {
                screen.BringInCompleted();
            }
        );
    }
    /// <summary>
    /// Uses To mode, so the bar slides from wherever it currently is.
    /// </summary>
    public void HideProfileBar(float duration) {
        GameScreen screen = this.GetGameScreen(GameScreenType.MenuProfileBar);
        if (screen == null) {
            return;
        }

        AnimatePosition.Do(
            screen.gameObject,
            EZAnimation.ANIM_MODE.To,
            this.profileBarHiddenPosition.position,
            EZAnimation.quadraticOut,
            duration,
            0,
            null,
            delegate(EZAnimation anim) {
                screen.BringOutCompleted();
            }
        );
    }
    private GameScreen GetGameScreen(GameScreenType gameScreenType) {
        foreach (GameScreen screen in this.registeredGameScreens) {
            // Null entries are skipped, which also covers destroyed screens, since Unity objects
            // compare equal to null once destroyed.
            if (screen != null && screen.gameScreenType == gameScreenType) {
                return screen;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns true when a modal existed and its scale-out has begun. The field is cleared only
    /// when that animation ends, and only if no newer modal has taken the slot meanwhile.
    /// </summary>
    private bool ClearModalScreen() {
        GameScreen oldScreen = this._activeModalScreen;
        if (oldScreen != null) {
            this.AnimateScaleOut(
                oldScreen,
                delegate {
                    if (this._activeModalScreen == oldScreen) {
                        this._activeModalScreen = null;
                    }
                }
            );
            return true;
        }
        return false;
    }
}

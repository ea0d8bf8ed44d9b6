/*
 * Drives the look and selection state of one board piece. UpdateBlockSprite builds the background
 * animation name from the colour and type, and sets the glow or drop shadow, the multiplier label
 * and idle blinking. Selection by the player and selection by a bomb are tracked separately:
 * either one starts the happy face and the squash-and-stretch loop, and the loop stops only once
 * both are unselected. Awake must cache the transform before SetPosition is called, and
 * SetPosition records the body's rest pose that the shake returns to. Despawn moves the block to
 * the despawn depth, scales it to zero and then destroys it, and _destroyed makes sure it is
 * destroyed only once.
 */
using System;
using System.Collections;
using UnityEngine;

public partial class ColorBlock : MonoBehaviour
{
    public string __DEBUG_Info = string.Empty;
    public string __DEBUG_SelState = "Normal";
    public PackedSprite backgroundSprite;
    public PackedSprite selectionSprite;
    public PackedSprite glowSprite;
    public BoxCollider[] blockColliders;
    public SpriteText multiplierText;
    /// <summary>
    /// Shown as an "NX" label only when blockType is Multiplier2X; a value of 3 displays "3X".
    /// </summary>
    public int multiplierBlockMultiplierAmount = 1;
    /// <summary>
    /// Only stored and returned here; the falling logic that reads it lives elsewhere.
    /// </summary>
    private Vector3 _fallingToPosition = Vector3.zero;
    private Transform _transform;
    public GameObject bodyObject;
    private Vector3 _localPositionBeforeShake = Vector3.zero;
    public BlockColor blockColor;
    public BlockType blockType;
    private bool _isFallingInPlace;
    private bool _despawned;
    /// <summary>
    /// Player selection and bomb selection are independent, and the shake and happy face persist
    /// while either is Selected.
    /// </summary>
    private SelectState _selectionState;
    private SelectState _selectionByBombState;
    private Shake _shakeAnimation;
    /// <summary>
    /// Rest pose of the body that the shake animates from and back to. It is captured in
    /// SetPosition, so it stays zero until SetPosition is first called.
    /// </summary>
    private Vector3 _startBodyLocalPosition;
    private Vector3 _startBodyLocalScale;
    /// <summary>
    /// Guards against a second BlockShakeCR running alongside the first.
    /// </summary>
    private bool _shaking;
    private bool _started;
    private PackedSprite _sprite;

    /// <summary>
    /// Set once DestroyBlock runs, so the scale-out callback and the timeout coroutine cannot
    /// destroy the object twice.
    /// </summary>
    private bool _destroyed;

    private bool _blinking;

    public bool IsFallingInPlace
    {
        get
        {
            return this._isFallingInPlace;
        }
        set
        {
            this._isFallingInPlace = value;
        }
    }

    public bool Despawned
    {
        get
        {
            return this._despawned;
        }
        set
        {
            this._despawned = value;
        }
    }

    public Vector3 FallingToPosition
    {
        get
        {
            return this._fallingToPosition;
        }
        set
        {
            this._fallingToPosition = value;
        }
    }

    public SelectState SelectionState
    {
        get
        {
            return this._selectionState;
        }
    }

    public SelectState SelectionByBombState
    {
        get
        {
            return this._selectionByBombState;
        }
    }

    /// <summary>
    /// Keeps the current z so the block stays on its depth layer.
    /// </summary>
    public void SetPosition(float x, float y)
    {
        this.SetPosition(new Vector3(x, y, this._transform.position.z));
    }

    public void SetPosition(Vector3 newPosition)
    {
        this._transform.position = newPosition;
        // Re-reads the body's local position as the shake rest pose, so a shake started after the
        // move returns to the right spot.
        this._startBodyLocalPosition = this.bodyObject.transform.localPosition;
        this._startBodyLocalScale = Vector3.one;
    }

    public float GetPositionX()
    {
        return this._transform.position.x;
    }

    public float GetPositionY()
    {
        return this._transform.position.y;
    }

    public float GetPositionZ()
    {
        return this._transform.position.z;
    }

    private void StartBlockShake()
    {
        if (!this._shaking)
        {
            this._shaking = true;
            base.StartCoroutine("BlockShakeCR");
        }
    }

    /// <summary>
    /// Loops until StopBlockShake: for 0.2 s the body drops 0.035 and squashes to scale (1.05, 0.9,
    /// 1), then for 0.2 s it returns, giving a 0.4 s cycle. It is started by name so
    /// StopCoroutine("BlockShakeCR") can stop it.
    /// </summary>
    private IEnumerator BlockShakeCR()
    {
        while (true)
        {
            Vector3 endPosition = this._startBodyLocalPosition + new Vector3(0f, -0.035f, 0f);
            Vector3 endScale = new Vector3(1.05f, 0.9f, 1f);
            AnimatePosition.Do(this.bodyObject, EZAnimation.ANIM_MODE.FromTo, this._startBodyLocalPosition, endPosition, EZAnimation.linear, 0.2f, 0f, null, null);
            AnimateScale.Do(this.bodyObject, EZAnimation.ANIM_MODE.FromTo, this._startBodyLocalScale, endScale, EZAnimation.quadraticOutIn, 0.2f, 0f, null, null);
            yield return new WaitForSeconds(0.2f);
            AnimatePosition.Do(this.bodyObject, EZAnimation.ANIM_MODE.FromTo, endPosition, this._startBodyLocalPosition, EZAnimation.linear, 0.2f, 0f, null, null);
            AnimateScale.Do(this.bodyObject, EZAnimation.ANIM_MODE.FromTo, endScale, this._startBodyLocalScale, EZAnimation.quadraticOutIn, 0.2f, 0f, null, null);
            yield return new WaitForSeconds(0.2f);
        }
    }

    private void StopBlockShake()
    {
        if (this._shaking)
        {
            base.StopCoroutine("BlockShakeCR");
            // Stopping the coroutine alone would leave a running tween writing position and scale
            // after the reset below.
            EZAnimator.StopAnimations(this.bodyObject);
            this._shaking = false;
            // Snaps the body back to the rest pose, since the tween may have been cut off midway.
            this.bodyObject.transform.localPosition = this._startBodyLocalPosition;
            this.bodyObject.transform.localScale = Vector3.one;
        }
    }

    public void ChangeBlockColor(BlockColor newColor)
    {
        // Wildcard blocks never change colour, and setting the same colour does nothing, so
        // blinking is not restarted needlessly.
        if (this.blockColor != BlockColor.Wildcard && this.blockColor != newColor)
        {
            this.blockColor = newColor;
            this.UpdateBlockSprite();
        }
    }

    public void UnselectedByBombState()
    {
        // Leaves the happy face and shake in place while the player selection still holds them.
        if (this._selectionState != SelectState.Selected)
        {
            this.StopBlockShake();
            this.ChangeHappyFace(false);
        }
        this._selectionByBombState = SelectState.Unselected;
        this.__DEBUG_SelState = "Normal";
    }

    public override string ToString()
    {
        return base.name + ", Color: " + this.blockColor + ", Type: " + this.blockType;
    }

    public void SelectedByBombState()
    {
        // Leaves the selection outline hidden; only the face and shake mark a bomb selection.
        // Repeated calls are harmless because StartBlockShake ignores a running shake.
        this.ChangeHappyFace(true);
        this._selectionByBombState = SelectState.Selected;
        this.StartBlockShake();
    }

    public void SelectedState()
    {
        this.ChangeSelectedSprite(true);
        string colorName = this.blockColor.ToString();
        // Only Regular blocks with a matching clip smile; for example, Blue plays "BlueHappy".
        if (this.backgroundSprite.GetAnim(colorName + "Happy") != null && this.blockType == BlockType.Regular)
        {
            this.backgroundSprite.PlayAnim(colorName + "Happy");
        }
        this._selectionState = SelectState.Selected;
        this.StartBlockShake();
        this.__DEBUG_SelState = "Selected";
    }

    private void Awake()
    {
        // Cached in Awake rather than Start so SetPosition works right after the block is
        // instantiated.
        this._transform = base.transform;
    }

    /// <summary>
    /// Resets the lifecycle flags so the block can be set up again. UnselectedState runs before
    /// UnselectedByBombState, so by the second call _selectionState is already Unselected and the
    /// face and shake are always cleared, whatever the earlier bomb state was.
    /// </summary>
    public void Initialize()
    {
        this._destroyed = false;
        this._despawned = false;
        this._isFallingInPlace = false;
        this.UpdateBlockSprite();
        this.UnselectedState();
        this.UnselectedByBombState();
    }

    private void Start()
    {
        if (!this._started)
        {
            this._sprite = base.GetComponentInChildren<PackedSprite>();
            this._started = true;
        }
    }

    public void Despawn(float delay)
    {
        // Despawned is set first so callers see the block as gone even while it is still
        // shrinking.
        this._despawned = true;
        this.StopBlockShake();
        if (this.blockType == BlockType.Regular && this.backgroundSprite.GetAnim(this.blockColor.ToString() + "Happy") != null)
        {
            this.backgroundSprite.PlayAnim(this.blockColor.ToString() + "Happy");
        }
        // Moves the block onto the Game_CutiesDespawn depth, keeping its x and y.
        base.gameObject.transform.position = VectorUtility.SetZ(base.gameObject.transform.position, ZLayerManager.Current.GetZDepth(ZLayer.Game_CutiesDespawn));
        this.ScaleOutAndDestroy(0.2f, delay);
    }

    public void UpdateMultiplierAmount(int newMultiplier)
    {
        this.multiplierBlockMultiplierAmount = newMultiplier;
        this.UpdateBlockSprite();
    }

    private void ScaleOutAndDestroy(float timeout, float delay)
    {
        // In To mode the scale tweens from its current value to zero over timeout seconds,
        // starting after delay, and the completion callback destroys the block unless that has
        // already happened.
        AnimateScale.Do(base.gameObject, EZAnimation.ANIM_MODE.To, Vector3.zero, EZAnimation.linear, timeout, delay, null, delegate(EZAnimation anim)
        {
            if (!this._destroyed)
            {
                this.DestroyBlock();
            }
        });
    }

    private IEnumerator TimeoutDestroyCR(float timeout)
    {
        yield return new WaitForSeconds(timeout);
        if (!this._destroyed)
        {
            this.DestroyBlock();
        }
    }

    private Vector3 GetPointOnCircle(float angleDegrees, float radius)
    {
        // Converts degrees to radians; 90 degrees with radius 2 gives about (0, 2, 0).
        float angleRadians = angleDegrees * Mathf.PI / 180f;
        float x = radius * Mathf.Cos(angleRadians);
        float y = radius * Mathf.Sin(angleRadians);
        return new Vector3(x, y, 0f);
    }

    public bool Destroyed
    {
        get
        {
            return this._destroyed;
        }
    }

    public void DestroyBlock()
    {
        if (!this._destroyed)
        {
            // Stops the shake and blink loops so they never touch sprites on a destroyed object.
            base.StopAllCoroutines();
            InstantiateUtility.Destroy(base.gameObject);
            this._destroyed = true;
        }
    }

    private void StartBlinking()
    {
        // Only one blink loop may run; a second start is refused and logged.
        if (!this._blinking)
        {
            this._blinking = true;
            base.StartCoroutine("StartBlinkingCR");
        }
        else
        {
            Debug.LogError("Warning! Tried to start blinking twice!");
        }
    }

    private void StopBlinking()
    {
        if (this._blinking)
        {
            this._blinking = false;
            base.StopCoroutine("StartBlinkingCR");
        }
    }

    private IEnumerator StartBlinkingCR()
    {
        // Waits 3 to 12 s, then each cycle has a 10% chance to blink for 0.25 to 0.35 s before
        // restoring the plain colour animation. Blinking is skipped while shaking so it does not
        // override the happy face.
        yield return new WaitForSeconds(UnityEngine.Random.Range(3f, 12f));
        while (true)
        {
            if (!this._shaking && UnityEngine.Random.Range(0f, 1f) < 0.1f)
            {
                this.backgroundSprite.PlayAnim(this.blockColor.ToString() + "Blinking");
                yield return new WaitForSeconds(UnityEngine.Random.Range(0.25f, 0.35f));
                this.backgroundSprite.PlayAnim(this.blockColor.ToString());
            }
            yield return new WaitForSeconds(UnityEngine.Random.Range(3f, 12f));
        }
    }

    private void UpdateBlockSprite()
    {
        string animName = this.blockColor.ToString();
        // Stopped first because a power-up must not blink, and StartBlinking refuses a loop that
        // is already running.
        this.StopBlinking();
        if (ColorBlockUtility.IsPowerupBlock(this.blockType))
        {
            // Power-ups get a centred, opaque grey glow instead of the offset drop shadow.
            this.glowSprite.transform.localPosition = new Vector3(0f, 0f, 0.002f);
            this.glowSprite.Color = new Color(0.5f, 0.5f, 0.5f, 1f);
            if (this.blockType == BlockType.BombCircle)
            {
                // Name is the colour plus a suffix; a Red BombCircle, for example, looks for
                // "RedBomb".
                animName = this.blockColor + "Bomb";
                this.glowSprite.PlayAnim("WhiteGlow");
            }
            else if (this.blockType == BlockType.BombPlus || this.blockType == BlockType.BombHorizontal || this.blockType == BlockType.BombVertical)
            {
                animName = this.blockColor + "Cross";
                this.glowSprite.PlayAnim("WhiteGlow");
            }
            // This check is separate from the bomb chain above, so a bomb type passes through it
            // unchanged.
            if (this.blockType == BlockType.TimePowerup)
            {
                animName = this.blockColor.ToString() + "Clock";
                this.glowSprite.PlayAnim("WhiteGlow");
            }
            else if (this.blockType == BlockType.WildBomb)
            {
                animName = "WildGuy";
                // Forcing Wildcard here means ChangeBlockColor will refuse later colour changes
                // for this block.
                this.blockColor = BlockColor.Wildcard;
                this.glowSprite.PlayAnim("WhiteGlow");
            }
            if (this.blockType == BlockType.Multiplier2X)
            {
                this.multiplierText.Text = this.multiplierBlockMultiplierAmount + "X";
                this.multiplierText.Hide(false);
                this.glowSprite.PlayAnim("WhiteGlow");
                animName = this.blockColor.ToString() + "MultiplierPowerup";
            }
            else
            {
                this.multiplierText.Hide(true);
            }
            // The animation plays only if a clip with that name exists, so a missing name keeps
            // the current art.
            if (this.backgroundSprite.GetAnim(animName) != null)
            {
                this.backgroundSprite.PlayAnim(animName);
            }
            this.glowSprite.Hide(false);
        }
        else
        {
            this.multiplierText.Hide(true);
            // Regular blocks get a slightly offset drop shadow at quarter alpha.
            this.glowSprite.transform.localPosition = new Vector3(0.02f, -0.03f, 0.002f);
            this.glowSprite.Color = new Color(0.5f, 0.5f, 0.5f, 0.25f);
            this.glowSprite.Hide(false);
            this.glowSprite.PlayAnim("DropShadow");
            Color white = Color.white;
            // Halving each channel tints the background to (0.5, 0.5, 0.5, 1).
            white.r /= 2f;
            white.g /= 2f;
            white.b /= 2f;
            this.backgroundSprite.Color = white;
            if (this.backgroundSprite.GetAnim(animName) != null)
            {
                this.backgroundSprite.PlayAnim(animName);
            }
            this.StartBlinking();
        }
        // Applies after either branch; nothing in this method shows the background again.
        if (this.blockColor == BlockColor.Transparent)
        {
            this.backgroundSprite.Hide(true);
        }
    }

    public void UnselectedState()
    {
        this.ChangeSelectedSprite(false);
        // Mirrors UnselectedByBombState: the face and shake stay while a bomb selection holds
        // them.
        if (this._selectionByBombState != SelectState.Selected)
        {
            this.StopBlockShake();
            this.ChangeHappyFace(false);
        }
        this._selectionState = SelectState.Unselected;
        this.__DEBUG_SelState = "Normal";
    }

    private void ChangeHappyFace(bool makeHappy)
    {
        // Power-up blocks keep their own art and never switch face.
        if (this.blockType == BlockType.Regular)
        {
            if (makeHappy)
            {
                string colorName = this.blockColor.ToString();
                this.backgroundSprite.PlayAnim(colorName + "Happy");
            }
            else
            {
                string colorName = this.blockColor.ToString();
                this.backgroundSprite.PlayAnim(colorName);
            }
        }
    }

    private void ChangeSelectedSprite(bool selected)
    {
        if (!selected)
        {
            this.selectionSprite.Hide(true);
        }
        else
        {
            this.selectionSprite.Hide(false);
        }
    }

    public bool HitTest(Vector3 mousePosition)
    {
        // A block that is falling into place never reports a hit.
        if (!this._isFallingInPlace)
        {
            // Casts a ray from the main camera through the screen point and returns true on the
            // first collider hit within 20 units.
            Ray ray = Camera.main.ScreenPointToRay(mousePosition);
            foreach (BoxCollider boxCollider in this.blockColliders)
            {
                RaycastHit raycastHit;
                if (boxCollider.Raycast(ray, out raycastHit, 20f))
                {
                    return true;
                }
            }
            return false;
        }
        return false;
    }

    public bool IsColorBlock()
    {
        return ColorBlock.IsColorBlock(this.blockColor);
    }

    public static bool IsColorBlock(BlockColor color)
    {
        // Only the six listed colours count; any other value, such as Wildcard or Transparent,
        // returns false.
        return color == BlockColor.Blue || color == BlockColor.Brown || color == BlockColor.Green || color == BlockColor.Purple || color == BlockColor.Yellow || color == BlockColor.Orange;
    }
}

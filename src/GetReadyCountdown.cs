/*
 * Plays the "ready / go" countdown and the "times up" banner using three SpriteText objects. Awake
 * records the ready text's colour and scale as the shared visible look, hides all three texts and
 * saves a resting position at zIndex. Start then derives a fully transparent copy of that colour.
 * Each public start method runs a coroutine that moves this object to the origin, tweens colour
 * and scale, calls the completion callback, and finally hides the text and returns to the resting
 * position. The IsCountingDown and IsTimesUp flags block re-entry while a sequence runs, and
 * AbortCountdowns stops every tween and coroutine and clears both flags.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Get ready countdown.
/// </summary>
public class GetReadyCountdown : MonoBehaviour {
	public SpriteText readyText;
	public SpriteText goText;
	public SpriteText timesUpText;
	public float zIndex;
	
	private Color _startColor;
	private Vector3 _startScale;
	private Color _invisibleColor;
	private Vector3 _offPosition;
	
	private bool _isCountingDown;
	private bool _isTimesUp;
	
	private void Awake()
	{
		_startColor = readyText.Color;
		_startScale = readyText.transform.localScale;
		_offPosition = new Vector3(transform.position.x, transform.position.y, zIndex);
		
		readyText.Hide(true);
		goText.Hide(true);
		timesUpText.Hide(true);
	}
	
	// Use this for initialization
	private void Start () {
		// Same colour with zero alpha. Fading to it hides a text while keeping its hue.
		_invisibleColor = new Color(_startColor.r, _startColor.g, _startColor.b, 0f);
	}

	public void StartCountdown(System.Action completionCallback)
	{
		StartCoroutine (StartCountdownCR (completionCallback));
	}

	public void StartTimesUp(System.Action completionCallback)
	{
		StartCoroutine (StartTimesUpCR (completionCallback));
	}
	
	public bool IsCountingDown
	{
		get { return _isCountingDown; }
	}
	
	public bool IsTimesUp
	{
		get { return _isTimesUp; }
	}
	
	/// <summary>
	/// Stops tweens on both the texts and the go and times-up objects because scale is animated on
	/// the GameObject and color on the text.
	/// </summary>
	public void AbortCountdowns()
	{
		// Stop countdown animation
		EZAnimator.StopAnimations (readyText);
		EZAnimator.StopAnimations (goText);
		EZAnimator.StopAnimations (goText.gameObject);
		EZAnimator.StopAnimations (timesUpText);
		EZAnimator.StopAnimations (timesUpText.gameObject);
		
		// Stopping the coroutines means a pending completion callback will never be called after
		// an abort.
		StopAllCoroutines ();
		
		_isCountingDown = false;
		_isTimesUp = false;
	}
	
	/// <summary>
	/// Timeline: ready is shown for 0.7s and fades over 0.4s. Go then fades in over 0.3s and scales
	/// up over 0.5s, and fades out over 0.3s starting 0.6s after it appears. The callback runs 1.8s
	/// after the start.
	/// </summary>
	private IEnumerator StartCountdownCR(System.Action completionCallback)
	{
		if (!_isCountingDown) {
			_isCountingDown = true;
			timesUpText.Hide (true);

			transform.position = new Vector3 (0f, 0f, transform.position.z);

			readyText.transform.localScale = _startScale;
			readyText.SetColor (_startColor);
			readyText.Hide (false);
			
			goText.transform.localScale = Vector3.zero;
			goText.SetColor (_invisibleColor);
			goText.Hide (true);
			
			yield return new WaitForSeconds (0.7f);
			
			FadeText.Do (readyText, EZAnimation.ANIM_MODE.To, _invisibleColor, EZAnimation.linear, 0.4f, 0f, null, null);
			
			yield return new WaitForSeconds (0.4f);
			
			goText.Hide (false);
			FadeText.Do (goText, EZAnimation.ANIM_MODE.To, _startColor, EZAnimation.linear, 0.3f, 0f, null, null);
			AnimateScale.Do (goText.gameObject, EZAnimation.ANIM_MODE.To, _startScale, EZAnimation.quarticOut, 0.5f, 0f, null, null);
			FadeText.Do (goText, EZAnimation.ANIM_MODE.To, _invisibleColor, EZAnimation.linear, 0.3f, 0.6f, null, null);
			
			yield return new WaitForSeconds (0.7f);
			
			completionCallback ();
			
			// The flag is cleared before the final 0.2s wait, so a new countdown can begin while
			// go is still waiting to be hidden.
			_isCountingDown = false;
			
			yield return new WaitForSeconds (0.2f);
			
			goText.Hide (true);

			transform.position = _offPosition;
		}
	}
	
	/// <summary>
	/// Times up fades in over 0.3s and scales up over 0.5s, stays until 1.4s, then fades over 0.4s.
	/// The callback runs 1.8s after the start, and both the hide and the move back happen right
	/// after it.
	/// </summary>
	private IEnumerator StartTimesUpCR(System.Action completionCallback)
	{
		if (!_isTimesUp) {
			_isTimesUp = true;
			readyText.Hide (true);
			goText.Hide (true);

			transform.position = new Vector3 (0f, 0f, transform.position.z);

			timesUpText.transform.localScale = Vector3.zero;
			timesUpText.SetColor (_invisibleColor);
			timesUpText.Hide (false);
			
			FadeText.Do (timesUpText, EZAnimation.ANIM_MODE.To, _startColor, EZAnimation.linear, 0.3f, 0f, null, null);
			AnimateScale.Do (timesUpText.gameObject, EZAnimation.ANIM_MODE.To, _startScale, EZAnimation.quarticOut, 0.5f, 0f, null, null);
			
			yield return new WaitForSeconds (1.4f);
			
			FadeText.Do (timesUpText, EZAnimation.ANIM_MODE.To, _invisibleColor, EZAnimation.linear, 0.4f, 0f, null, null);
			
			yield return new WaitForSeconds (0.4f);
			
			completionCallback ();
			
			_isTimesUp = false;

			timesUpText.Hide (true);

			transform.position = _offPosition;
		}
	}
}

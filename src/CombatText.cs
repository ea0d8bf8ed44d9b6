/*
 * A single floating text label that fades in, drifts up, fades out, and then destroys itself. It
 * reports its destruction through a callback so its owner can drop it. Initialize must run before
 * the text is destroyed, because DestroyText calls the stored callback without a null check.
 * ShowText starts both tweens and the coroutine that ends the label's life.
 */
using System;
using UnityEngine;
using System.Collections;

public class CombatText : MonoBehaviour
{
	#region PUBLIC MEMBER VARIABLES

	#endregion

	#region PRIVATE MEMBER VARIABLES

	private const float FADE_TIME = 0.33f;

	private SpriteText _text = null;
	private Color _textColor = Color.white;
	private Color _invisibleColor = Color.white;

	public Action<CombatText> _combatTextDestroyedCallback = null;
	/// <summary>
	/// Guards DestroyText so that the coroutine and an outside call cannot destroy or report the
	/// same text twice.
	/// </summary>
	private bool _destroyed = false;

	#endregion

	#region PUBLIC MEMBER METHODS

	private void Awake()
	{
		_text = gameObject.GetComponent<SpriteText>();
	}

	public void Initialize(Action<CombatText> combatTextDestroyedCallback)
	{
		_combatTextDestroyedCallback = combatTextDestroyedCallback;
		_destroyed = false;
	}

	public void ShowText(string text, Vector3 position, float rotation, float lifeTime, Color textColor)
	{
		_text.Text = text;
		_textColor = textColor;
		transform.position = position;

		// The fade target is the same color with alpha 0, so both fades change only transparency.
		_invisibleColor = textColor;
		_invisibleColor.a = 0f;
		FadeText.Do(_text, EZAnimation.ANIM_MODE.FromTo, _invisibleColor, _textColor, EZAnimation.linear, FADE_TIME, 0f, null, null);

		Vector3 newPosition = transform.position;
		newPosition.y += 0.25f;
		AnimatePosition.Do(_text.gameObject, EZAnimation.ANIM_MODE.FromTo, newPosition, EZAnimation.linear, lifeTime, 0f, null, null);
		
		StartCoroutine(FadeOutAndDestroyCR(lifeTime));
	}

	private IEnumerator FadeOutAndDestroyCR(float lifeTime)
	{
		// Fade-out starts FADE_TIME before the end, so the text is gone right at lifeTime. With
		// lifeTime 1.25 it waits 0.92 s, fades for 0.33 s, and is then destroyed.
		yield return new WaitForSeconds(lifeTime - FADE_TIME);

		FadeText.Do(_text, EZAnimation.ANIM_MODE.FromTo, _textColor, _invisibleColor, EZAnimation.linear, FADE_TIME, 0f, null, null);

		yield return new WaitForSeconds(FADE_TIME);

		DestroyText();
	}

	public void DestroyText()
	{
		if(!_destroyed)
		{
			// Stops the pending fade-out coroutine when the text is destroyed early from outside.
			StopAllCoroutines();

			_destroyed = true;
			
			InstantiateUtility.Destroy(gameObject);
			_combatTextDestroyedCallback(this);
		}
	}
	
	private void FadeCompleted(EZAnimation anim)
	{
		Destroy(gameObject);
	}
	#endregion

	#region PRIVATE MEMBER METHODS
	#endregion
	
}

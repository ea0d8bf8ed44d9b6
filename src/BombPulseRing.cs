/*
 * Pulse ring sprite that is hidden on Awake. Show clears any earlier fade, unhides the sprite and
 * scales it from zero to pulseSize with cubic ease-out. Hide only fades it out and neither hides
 * nor destroys it.
 */
using UnityEngine;

public class BombPulseRing : MonoBehaviour
{
	private PackedSprite _sprite;
	
	void Awake()
	{
		_sprite = GetComponent<PackedSprite>();
		_sprite.Hide(true);
	}
	
	public void Show(float expandTime, float pulseSize)
	{
		FadeSpriteUtility.ResetFade(_sprite);
		_sprite.Hide(false);
		AnimateScale.Do(gameObject, EZAnimation.ANIM_MODE.FromTo, new Vector3(0.0f, 0.0f, 1.0f), new Vector3(pulseSize, pulseSize, 1.0f), EZAnimation.cubicOut, expandTime, 0.0f, null, null);
	}
	
	public void Hide(float collapseTime)
	{
		FadeSpriteUtility.FadeOut(_sprite, collapseTime, null);
	}
}

/*
 * Beam sprite that is hidden on Awake. Show unhides it and stretches its Y scale linearly from 0
 * to 1 over expandTime. Hide shrinks Y back to 0, which leaves the sprite unhidden and the object
 * alive.
 */
using UnityEngine;

public class CrossBombEnergyBeam : MonoBehaviour
{
	private PackedSprite _sprite;
	
	void Awake()
	{
		_sprite = GetComponent<PackedSprite>();
		_sprite.Hide(true);
	}
	
	public void Show(float expandTime)
	{
		_sprite.Hide(false);
		AnimateScale.Do(gameObject, EZAnimation.ANIM_MODE.FromTo, new Vector3(1.0f, 0.0f, 1.0f), new Vector3(1.0f, 1.0f, 1.0f), EZAnimation.linear, expandTime, 0.0f, null, null);
	}
	
	public void Hide(float collapseTime)
	{
		AnimateScale.Do(gameObject, EZAnimation.ANIM_MODE.FromTo, new Vector3(1.0f, 1.0f, 1.0f), new Vector3(1.0f, 0.0f, 1.0f), EZAnimation.linear, collapseTime, 0.0f, null, null);
	}
}

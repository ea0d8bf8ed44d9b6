/*
 * Spins the attached PackedSprite about Z at rotationSpeed degrees per second. If there is no
 * PackedSprite at Awake, it does nothing.
 */
using UnityEngine;

public class RotateSprite : MonoBehaviour 
{	
	public float rotationSpeed = 0.0f;
	private PackedSprite _sprite;
	private Transform _spriteTransform;
	
	void Awake()
	{
		_sprite = gameObject.GetComponent<PackedSprite>();
		if(_sprite != null)
		{
			_spriteTransform = _sprite.transform; 
		}
	}
	
	void FixedUpdate()
	{
		if(_spriteTransform != null)
		{
			_spriteTransform.Rotate(0.0f, 0.0f, Time.deltaTime*rotationSpeed);
		}
	}
}

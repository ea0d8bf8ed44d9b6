/*
 * Flies copies of an icon sprite along a three-point curve from startPoint through controlPoint to
 * endPoint. Each DoAnimation call snapshots the three positions, waits for the delay, spawns a
 * sprite (pooled or not), and moves it with Spline.InterpConstantSpeed each frame until its curve
 * parameter passes 1. A fade-out starts once fadeOutTime or less of animationTime remains, and any
 * child ParticleSystem emits along the way. Live sprites are tracked in _sprites so StopAndDestroy
 * can halt every flight and dispose of the sprites through the same pooled or plain destroy path.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IconCurveAnimation : MonoBehaviour {
	public Transform startPoint;
	public Transform controlPoint;
	public Transform endPoint;
	public PackedSprite iconSpritePrefab;
	public float animationTime = 1f;
	public EasingType easingType = EasingType.Linear;
	public float fadeOutTime = 3f;
	public bool usePooledIcon = true;

	private Vector3[] _pts;
	private float _pathPosition;
	/// <summary>
	/// Holds only the particle system of the most recently started flight.
	/// </summary>
	private ParticleSystem _particleSystem;

	private List<PackedSprite> _sprites = new List<PackedSprite> ();

	private void Start() {
		InitializePoints();
	}

	public void DoAnimation() {
		InitializePoints ();
		DoAnimation (0f);
	}
	
	public void DoAnimation(float delay)
	{
		InitializePoints ();
		StartCoroutine (DoAnimationCR (delay));
	}
	
	private IEnumerator DoAnimationCR(float delay)
	{
		yield return new WaitForSeconds (delay);
		
		PackedSprite spriteInstance = InstantiateUtility.Instantiate<PackedSprite> (iconSpritePrefab.gameObject, usePooledIcon);
		_sprites.Add (spriteInstance);
		_particleSystem = spriteInstance.GetComponentInChildren<ParticleSystem>();
		float t = 0f;
		float totalTime = 0;
		
		FadeSpriteUtility.ResetFade (spriteInstance);

		if (_particleSystem != null) {
			_particleSystem.Clear();
		}

		bool fading = false;

		while (t <= 1f) {
			spriteInstance.transform.position = Spline.InterpConstantSpeed (_pts, t, easingType, false, true);
			totalTime += Time.deltaTime;
			// For example, with an animationTime of 2 and a fadeOutTime of 0.5, the fade starts
			// once 1.5s have passed. With the defaults of 1 and 3, it starts on the first frame.
			t += Time.deltaTime / animationTime;

			if (animationTime - totalTime <= fadeOutTime && !fading) {
				FadeSpriteUtility.FadeOut (spriteInstance, fadeOutTime, null);
				fading = true;
			}

			if (_particleSystem != null) {
				_particleSystem.Emit(5);
			}
				
			yield return new WaitForEndOfFrame ();
		}
		
		// The short wait lets already-emitted particles play out before they are cleared.
		if (_particleSystem != null) {
			yield return new WaitForSeconds(0.6f);
			_particleSystem.Clear();
			_particleSystem.Stop();
			_particleSystem = null;
		}

		_sprites.Remove (spriteInstance);
		DestroySprite (spriteInstance);
	}

	public void StopAndDestroy()
	{
		StopAllCoroutines ();

		foreach (PackedSprite sprite in _sprites) {
			if (sprite != null) {
				DestroySprite (sprite);
			}
		}

		_sprites.Clear ();

		if (_particleSystem != null) {
			_particleSystem.Clear();
			_particleSystem.Stop();
			_particleSystem = null;
		}
	}

	private void DestroySprite(PackedSprite sprite)
	{
		if (usePooledIcon) {
			InstantiateUtility.Destroy (sprite.gameObject);
		} else {
			Destroy (sprite.gameObject);
		}
	}
	
	/// <summary>
	/// The positions are copied when this runs, so moving the transforms later does not affect a
	/// flight already in progress.
	/// </summary>
	private void InitializePoints()
	{
		_pts = new Vector3[3];
		_pts[0] = startPoint.position;
		_pts[1] = controlPoint.position;
		_pts[2] = endPoint.position;
	}
	
	private void OnDrawGizmos()
	{
		if (startPoint != null && controlPoint != null && endPoint != null) {
			InitializePoints ();
			
			Spline.GizmoDraw(_pts, 0.5f, EasingType.Linear, false, false);
		}
	}
}

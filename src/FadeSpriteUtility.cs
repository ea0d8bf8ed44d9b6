using System;
using System.Collections;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// Fades a sprite's alpha over time, as a coroutine on the sprite. A new fade or a reset ends the
/// sprite's fade before it; the callback, when given, runs once the fade is done.
/// </summary>
public static class FadeSpriteUtility {
	private static ConditionalWeakTable<PackedSprite, IEnumerator> _fades = new ConditionalWeakTable<PackedSprite, IEnumerator>();

	/// <summary>
	/// Ends the sprite's fade and makes it opaque.
	/// </summary>
	public static void ResetFade(PackedSprite sprite) {
		ResetFade(sprite, false);
	}

	/// <summary>
	/// Ends the sprite's fade and makes it opaque, or transparent when transparent is set.
	/// </summary>
	public static void ResetFade(PackedSprite sprite, bool transparent) {
		StopFade(sprite);
		SetAlpha(sprite, transparent ? 0f : 1f);
	}

	/// <summary>
	/// From transparent to opaque.
	/// </summary>
	public static void FadeIn(PackedSprite sprite, float time, Action fadeDoneCallback) {
		Fade(sprite, 0f, 1f, time, fadeDoneCallback);
	}

	public static void FadeOut(PackedSprite sprite, float time) {
		FadeOut(sprite, time, null);
	}

	/// <summary>
	/// From the sprite's alpha now to transparent.
	/// </summary>
	public static void FadeOut(PackedSprite sprite, float time, Action fadeDoneCallback) {
		Fade(sprite, sprite.Color.a, 0f, time, fadeDoneCallback);
	}

	private static void Fade(PackedSprite sprite, float from, float to, float time, Action fadeDoneCallback) {
		StopFade(sprite);
		// An inactive sprite runs no coroutine, so it takes the end of the fade at once.
		if (!sprite.gameObject.activeInHierarchy || time <= 0f) {
			SetAlpha(sprite, to);
			if (fadeDoneCallback != null) {
				fadeDoneCallback();
			}
			return;
		}
		IEnumerator fade = FadeCR(sprite, from, to, time, fadeDoneCallback);
		_fades.Add(sprite, fade);
		sprite.StartCoroutine(fade);
	}

	private static IEnumerator FadeCR(PackedSprite sprite, float from, float to, float time, Action fadeDoneCallback) {
		float elapsed = 0f;
		SetAlpha(sprite, from);
		while (elapsed < time) {
			yield return null;
			elapsed += Time.deltaTime;
			SetAlpha(sprite, Mathf.Lerp(from, to, elapsed / time));
		}
		_fades.Remove(sprite);
		if (fadeDoneCallback != null) {
			fadeDoneCallback();
		}
	}

	private static void StopFade(PackedSprite sprite) {
		IEnumerator fade;
		if (_fades.TryGetValue(sprite, out fade)) {
			_fades.Remove(sprite);
			if (sprite != null) {
				sprite.StopCoroutine(fade);
			}
		}
	}

	private static void SetAlpha(PackedSprite sprite, float alpha) {
		Color color = sprite.Color;
		color.a = alpha;
		sprite.SetColor(color);
	}
}

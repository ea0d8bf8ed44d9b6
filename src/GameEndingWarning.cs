/*
 * Flashes a set of sprites with a time-running-out sound until the warning is stopped, each cycle
 * fading in for half a second and out for half a second. _warningOn blocks a second start and also
 * ends the blink coroutine. The sprites are reset and hidden on start, on stop, and when the
 * coroutine exits.
 */
using UnityEngine;
using System.Collections;

public class GameEndingWarning : MonoBehaviour 
{
	#region Class members
	
    public PackedSprite[] flashSprites;
	
	private Color _spriteOriginalColor;
	
	private bool _warningOn;
	
	#endregion
	
	#region MonoBehavior

	void Start() 
	{
		RestoreSprites();
	}
	
	#endregion
	
	#region Public methods
	
	public bool WarningRunning
	{
		get
		{
			return _warningOn;
		}
	}
	
	public void BeginWarning()
	{
		if (!_warningOn)
		{
			_warningOn = true;
			
			StopAllCoroutines();
			StartCoroutine(BlinkSpriteCR());
		}
	}
	
	public void StopWarning()
	{	
		// The coroutine is not stopped here. It sees the cleared flag at its next check, up to
		// half a second later, then stops the sound and restores the sprites again.
		_warningOn = false;
		
		RestoreSprites();
	}
	#endregion
	
	#region Private Methods
	
	private IEnumerator BlinkSpriteCR()
	{
		while (_warningOn)
		{
			SoundManager.Current.Play(GameSounds.TimeRunningOut);
			FadeInSprites();
			yield return new WaitForSeconds(0.5f);
			
			FadeOutSprites();
			
			if (!_warningOn)
			{
				break;
			}
			
			yield return new WaitForSeconds(0.5f);
		}
		
		SoundManager.Current.Stop(GameSounds.TimeRunningOut);
		
		RestoreSprites();
	}
	
	
	
	private void RestoreSprites()
	{
		foreach (PackedSprite sprite in flashSprites)
		{
			FadeSpriteUtility.ResetFade(sprite, true);
			sprite.Hide(true);
		}
	}
	
	private void FadeInSprites()
	{
		foreach (PackedSprite sprite in flashSprites)
		{
			sprite.Hide(false);
			FadeSpriteUtility.FadeIn(sprite, 0.5f, null);
		}
	}
	
	private void FadeOutSprites()
	{
		foreach (PackedSprite sprite in flashSprites)
		{
			FadeSpriteUtility.FadeOut(sprite, 0.5f, null);
		}
	}
	
	public void AnchorSprites()
	{
		foreach (PackedSprite sprite in flashSprites)
		{
			ScreenAnchor anchor = sprite.GetComponent<ScreenAnchor>();
			if (anchor != null)
			{
				anchor.AnchorTransform();
			}
		}
	}
	
	#endregion
}

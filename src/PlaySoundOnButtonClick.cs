/*
 * Plays a chosen game sound whenever the EZ GUI UIButton on the same object is tapped, hooking an
 * input delegate while enabled and removing it when disabled. OnEnable looks the button up itself
 * because Unity calls it before Start.
 */
using UnityEngine;

public class PlaySoundOnButtonClick : MonoBehaviour
{

	public GameSounds soundNameToPlayOnTap;

	UIButton _uiButton;

	// Use this for initialization
	void Start ()
	{
		FetchUIButton ();
	}

	void FetchUIButton ()
	{
		_uiButton = gameObject.GetComponent<UIButton> ();
	}

	void OnEnable ()
	{
		if ( _uiButton == null ) {
			FetchUIButton();
		}

		if ( _uiButton != null ) {
			_uiButton.AddInputDelegate ( ButtonSoundInputDelegate );
		}
	}

	void OnDisable ()
	{
		if ( _uiButton != null ) {
			_uiButton.RemoveInputDelegate ( ButtonSoundInputDelegate );
		}
	}

	void ButtonSoundInputDelegate( ref POINTER_INFO ptr ) {
		if ( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && SoundManager.Current != null ) {
			SoundManager.Current.Play(soundNameToPlayOnTap);
		}
	}
}

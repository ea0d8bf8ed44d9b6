/*
 * A popup panel with a caption and body that pops in at the origin over a black blocker. When
 * hidden it returns to its scene position and runs an optional done callback once. It relies on
 * GameScreensManager.Current for the blocker.
 */
using System;
using UnityEngine;

public class CutiesMessageView : MonoBehaviour
{
	#region PUBLIC MEMBER VARIABLES

	public SpriteText captionText = null;
	public SpriteText bodyText = null;
	
	public float zIndex = -9.8f;

	#endregion

	#region PRIVATE MEMBER VARIABLES

	private Vector3 _offPosition = Vector3.zero;

	private Action _lastCallback = null;

	#endregion
	

	#region PUBLIC MEMBER METHODS
	#endregion

	#region PRIVATE MEMBER METHODS

	private static CutiesMessageView _current = null;
	public static CutiesMessageView Current { get { return _current; } }
	
	private void Awake()
	{
		_offPosition = transform.position;
		
		_current = this;
	}
	
	private void Start()
	{
		BringOutMessageView();
	}
	
	private void OnDestroy()
	{
		_current = null;
	}
	
	private void BringOutMessageView()
	{
		transform.position = _offPosition;
	}
	
	private void BringInMessageView()
	{
		// Starts near zero scale and springs up to full size over 0.3 s.
		transform.localScale = new Vector3(0.00001f, 0.00001f, 0.00001f);

		transform.position = new Vector3(0f, 0f, zIndex);

		AnimateScale.Do(gameObject, EZAnimation.ANIM_MODE.To, Vector3.one, EZAnimation.spring, 0.3f, 0f, null, null);
		
	}
	
	public void ShowMessageView(string caption, string body, Action doneCallback)
	{
		_lastCallback = doneCallback;

		ShowMessageView(caption, body);
	}
	
	/// <summary>
	/// This overload leaves any callback stored by an earlier call in place, so that callback still
	/// runs on the next hide.
	/// </summary>
	public void ShowMessageView(string caption, string body)
	{
		bodyText.Text = body;
		captionText.Text = caption;

		// The blocker is placed 0.1 further along z than the panel, for example -9.7 for the
		// default -9.8.
		GameScreensManager.Current.ShowBlackBlocker(zIndex + 0.1f);
		
		BringInMessageView();
	}
	
	public void HideMessageView()
	{
		BringOutMessageView();
		
		GameScreensManager.Current.HideBlackBlocker();

		if(_lastCallback != null)
		{
			_lastCallback();
			// Cleared after it runs, so the next hide does not repeat it unless a new one is set.
			_lastCallback = null;
		}
	}

	#endregion
	
}

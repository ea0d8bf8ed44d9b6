/*
 * A busy indicator kept at its scene position while hidden and moved to the origin at zIndex when
 * shown. It shows either a spinning sprite or a still hourglass animation. A static Current
 * reference, set in Awake and cleared in OnDestroy, lets other code reach it.
 */
using UnityEngine;

public class CutiesActivityView : MonoBehaviour
{
	#region PUBLIC MEMBER VARIABLES

	public Transform loadingSpinner = null;
	
	public float zIndex = -9.8f;
	public float rotationSpeed = 400f;

	public bool autoStart = false;

	#endregion

	#region PRIVATE MEMBER VARIABLES

	private Vector3 _offPosition = Vector3.zero;
	
	private bool _isVisible = false;
	private bool _isLoadingSpriteVisible = false;

	#endregion


	#region PUBLIC MEMBER METHODS
	#endregion

	#region PRIVATE MEMBER METHODS

	private static CutiesActivityView _current = null;
	public static CutiesActivityView Current { get { return _current; } }

	private void Awake()
	{
		// Whatever position the object has in the scene becomes its hidden position.
		_offPosition = transform.position;
		
		_current = this;
	}

	private void Start()
	{

		if(autoStart)
		{
			BringInActivityView();
		}
		else
		{
			BringOutActivityView();
		}
	}

	private void OnDestroy()
	{
		_current = null;
	}
	
	private void BringOutActivityView()
	{
		transform.position = _offPosition;
		_isVisible = false;
	}
	
	private void BringInActivityView()
	{
		
		_isVisible = true;
		transform.position = new Vector3(0f, 0f, zIndex);
	}

	public void ShowActivityView()
	{
		_isLoadingSpriteVisible = false;
		loadingSpinner.GetComponent<PackedSprite>().PlayAnim("Spinner");
		BringInActivityView();
	}

	public void ShowLoadingActivityView()
	{
		// Clears any rotation left by the spinner so the hourglass is drawn upright. Update does
		// not rotate it while this mode is on.
		loadingSpinner.localRotation = Quaternion.identity;
		_isLoadingSpriteVisible = true;
		loadingSpinner.GetComponent<PackedSprite>().PlayAnim("Hourglass");
		BringInActivityView();
	}

	public void HideActivityView()
	{
		BringOutActivityView();
	}

	private void Update()
	{
		if(_isVisible && !_isLoadingSpriteVisible)
		{
			// Multiplies degrees per second by frame time, so at 400 the spinner turns 400 degrees
			// each second regardless of frame rate.
			loadingSpinner.Rotate(0f, 0f, Time.deltaTime * rotationSpeed);
		}
	}
	
	#endregion
	
}

/*
 * Shifts an object's local position once, in Awake, according to the virtual screen type that
 * IglooAppManager reports. It remembers the starting position so that GetCurrentOffset can report
 * how far the object moved. The shift only happens when IglooSceneManager.Current already has
 * updated screen data; otherwise a warning box is shown and the object stays where it is.
 */
using UnityEngine;

public class PerPlatformPositioner : MonoBehaviour
{
	public  Vector3 iPhoneOffset;
	public  Vector3 iPadOffset;
	public  Vector3 widescreenOffset;
	public  Vector3 widescreenMonitorOffset;
	public  Vector3 smallWidescreenMonitorOffset;
	/// <summary>
	/// Local position captured in Awake before any shift; GetCurrentOffset measures against it, so
	/// Awake must have run for that result to mean anything.
	/// </summary>
	private Vector3 _originalLocalPosition;
	private Transform _transform;
	
	// Only gives you the offset from the original spot.
	public Vector3 GetCurrentOffset ()
	{
		if (_transform == null)
			_transform = transform;
		
		// Example: starting at (0,0,0) and shifted by an offset of (1,2,0), the object sits at
		// (-1,-2,0), so this returns (-1,-2,0), the negated offset.
		float xValue = _transform.localPosition.x - _originalLocalPosition.x;
		float yValue = _transform.localPosition.y - _originalLocalPosition.y;
		float zValue = _transform.localPosition.z - _originalLocalPosition.z;
		
		return new Vector3(xValue, yValue, zValue);
	}
	
	void OnEnable ()
	{
	}
	
	void OffsetTransform (Transform transform, Vector3 offsetVector)
	{
		// The offset is subtracted rather than added, so a positive component moves the object
		// toward negative values on that local axis.
		_transform.localPosition = new Vector3 (_transform.localPosition.x - offsetVector.x, _transform.localPosition.y - offsetVector.y, _transform.localPosition.z - offsetVector.z);
	}
	
	void Awake ()
	{
		_transform = transform;
		// Captured before the switch so the unshifted spot is kept even after the offset is
		// applied.
		_originalLocalPosition = _transform.localPosition;
		
		VirtualScreenType type = IglooAppManager.GetUsedVirtualScreenType();
		// if the current igloo scene has screendata updated already.
		if (IglooSceneManager.Current.ScreenDataUpdated)
		{
			// Determine correct offset!
			switch (type)
			{
				// Each listed screen type subtracts its own offset; any type not listed leaves the
				// position unchanged.
				case VirtualScreenType.iPad: 				OffsetTransform (_transform, iPadOffset);  break;
				case VirtualScreenType.iPhone5: 			OffsetTransform (_transform, iPhoneOffset);  break;
				case VirtualScreenType.TV1080: 				OffsetTransform (_transform, widescreenOffset);  break;
				case VirtualScreenType.PC1080: 				OffsetTransform (_transform, widescreenMonitorOffset);  break;
				case VirtualScreenType.PC1280x800: 			OffsetTransform (_transform, smallWidescreenMonitorOffset);  break;
			}	
		}
		else
		{
			MsgBox.Show ("Warning! Igloo Scene Manager has not yet fully calculated the data about the screen (virtual screen size etc!)");	
		}
	}
}

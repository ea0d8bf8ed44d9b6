/*
 * Animates a camera shake in one coroutine. The orthographic size lerps to zoomCamSize, the camera
 * moves out and back shakeCount times, and then the size lerps back. ShakeIt starts it and returns
 * the planned length, while StopAndResetInstantly cancels it and restores the saved position and
 * size. The size is read in Start and the position in Awake, so cam must be assigned before the
 * component wakes.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Shake the assigned camera when ShakeIt is called
/// </summary>
public class CameraShaker : MonoBehaviour {
		
	public Camera cam;
	float _originalCameraSize;
	
	/// <summary>
	/// First, the camera is zoomed out instantly towards zoomCamSize (in the time zoomTime).
	/// Then the camera is shook randomly with shakeCount movements of shakeDistance around taking halfShakeTime seconds for every shake.
	/// Finally the camera is zoomed in again during zoomTime.
	/// </summary>
	public float zoomCamSize = 7f;
	public float zoomTime = 0.3f;
	public int shakeCount = 3;
	public float shakeDistance = 1f;
	public float halfShakeTime = 0.1f;
	
	Vector3 _startPosition;
	
	
	// Use this for initialization
	void Start () {
		_originalCameraSize = cam.orthographicSize;
	}
	
	/// <summary>
	/// Start the shake and return the duration of the shake animation.
	/// </summary>
	public float ShakeIt()
	{
		// With the defaults, 0.3 + 2 × 0.1 × 3 + 0.3 = 1.2 seconds.
		float duration = zoomTime + 2f * halfShakeTime * shakeCount + zoomTime;
		StartCoroutine("Shake");
		return duration;
	}
		
	// Awake is called before Start (and right after the game object has been created)
	void Awake()
	{
		_startPosition = cam.transform.position;
	}
	
	IEnumerator Shake()
	{
		//zoom out camera
		float zoomFactor = 1f/zoomTime;
		float zoomStartTime = Time.time;
		float zoomPassedTime = 0;
		// Mathf.Lerp clamps its factor to 1, so after zoomTime the size lands exactly on
		// zoomCamSize and the loop ends. If zoomCamSize is not below the current size, the loop is
		// skipped.
		while( cam.orthographicSize > zoomCamSize )
		{
			cam.orthographicSize = Mathf.Lerp(_originalCameraSize, zoomCamSize, zoomPassedTime * zoomFactor);
			zoomPassedTime = Time.time - zoomStartTime;
			yield return null;
		}
		
		//shake it!
		int currentShakeCount = 0;
		
		// The position is read again here, so the shake returns to wherever the camera is now and
		// not only where it was at Awake.
		_startPosition = cam.transform.position;
		float factor = 1f / halfShakeTime;
		float startingShakeDistance = shakeDistance;
		while( currentShakeCount < shakeCount )
		{
			float startTime = Time.time;
			float passedTime = 0;
			Vector3 randomPosition = new Vector3(UnityEngine.Random.Range(-1f, 1f), 0, UnityEngine.Random.Range(-1f, 1f));
			randomPosition.Normalize(); //we can take any random vector and normalize it to yield a direction with magnitude of 1
			randomPosition *= startingShakeDistance; //scale with the desired shakeDistance, this yields the desired absoulte position 
			// The target is offset from _startPosition in x and z only (the direction's y is 0),
			// so the camera never moves vertically.
			randomPosition += _startPosition;
		
			while( passedTime < halfShakeTime)
			{
				// factor is 1/halfShakeTime, so passedTime × factor runs from 0 to 1 across each
				// half shake.
				cam.transform.position = Vector3.Lerp(_startPosition, randomPosition, passedTime * factor);
				passedTime = Time.time - startTime;
				yield return null;
			}
			
			startTime = Time.time;
			passedTime = 0;
			while( passedTime < halfShakeTime )
			{
				cam.transform.position = Vector3.Lerp(randomPosition, _startPosition, passedTime * factor);
				passedTime = Time.time - startTime;
				yield return null;
			}
			
			currentShakeCount++;
		}
		
		// Snaps back exactly, since the last lerp frame may stop short of factor 1.
		cam.transform.position = _startPosition;
		
		//zoom in camera
		zoomStartTime = Time.time;
		zoomPassedTime = 0;
		while( cam.orthographicSize < _originalCameraSize )
		{
			cam.orthographicSize = Mathf.Lerp(zoomCamSize, _originalCameraSize, zoomPassedTime * zoomFactor);
			zoomPassedTime = Time.time - zoomStartTime;
			yield return null;
		}
		cam.orthographicSize = _originalCameraSize;
	}
	
	public void StopAndResetInstantly()
	{
		// Stops every coroutine on this component, not only Shake.
		StopAllCoroutines();
		cam.transform.position = _startPosition;
		cam.orthographicSize = _originalCameraSize;
	}
}

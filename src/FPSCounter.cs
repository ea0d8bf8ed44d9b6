/*
 * Shows the average frame rate over each updateInterval on the SpriteText of the same object.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour {

	public float updateInterval = 0.5f;
	
	private float fps = 0;
	
	private SpriteText _spriteText;
	
	private float accum = 0; // FPS accumulated over the interval
	private int frames  = 0; // Frames drawn over the interval
	private float timeleft; // Left time for current interval

	void Start() {
		_spriteText = GetComponent<SpriteText>();
		timeleft = updateInterval;
	}
	
	void Update()
	{
		timeleft -= Time.deltaTime;
		// For example, 30 frames of 1/60 s at timeScale 1 give an accum of 1800, and 1800 / 30
		// shows "60.00 FPS".
		accum += Time.timeScale/Time.deltaTime;
		++frames;
		
		// Interval ended - update GUI text and start new interval
		if( timeleft <= 0.0 )
		{
			// display two fractional digits (f2 format)
			fps = accum/frames;
			string format = System.String.Format("{0:F2} FPS",fps);
			_spriteText.Text = format;
			
			// Any overshoot past zero is dropped rather than carried into the next interval.
			timeleft = updateInterval;
			accum = 0.0f;
			frames = 0;
		}
	}

	public float GetFPS()
	{
		return fps;
	}
}

/*
 * A countdown that measures remaining time against Time.time rather than summing frame deltas. A
 * coroutine polls every 0.33 s, calls the tick action on each poll, and calls the end action once
 * time runs out. Initialize only stores the callbacks, ResetAndStartTimer sets the start point and
 * starts the countdown, and DelayTimer adds time.
 */
using System;
using UnityEngine;
using System.Collections;

public class CountdownTimer : MonoBehaviour
{
	#region PUBLIC MEMBER VARIABLES

	#endregion

	#region PRIVATE MEMBER VARIABLES

	private System.Action _timerTickAction;
	private System.Action _timerEndedAction;

	private float _startTime = 0f;
	private float _elapsedTime = 0f;
	private float _timeLeft = 0f;
	private float _startCountFromInSeconds = 0f;

	private bool _timerTicking = false;

	#endregion

	#region PUBLIC MEMBER METHODS

	public void Initialize(System.Action timerTickAction, System.Action timerEndedAction, float startCountFromInSeconds)
	{
		_timerTickAction = timerTickAction;
		_timerEndedAction = timerEndedAction;
		_startCountFromInSeconds = startCountFromInSeconds;
	}

	public void ResetAndStartTimer(float startCountFromInSeconds)
	{
		_startTime = Time.time;
		_startCountFromInSeconds = startCountFromInSeconds;

		StopTimer();

		StartUpdatingTimerCountdown();
	}

	private void StartUpdatingTimerCountdown()
	{
		if(!_timerTicking)
		{			
			StartCoroutine("TickTimerCR");
		}
	}

	public void DelayTimer(float timeInSeconds)
	{
		// Moving the start later adds the delay to the time left. With 5 s left, DelayTimer(3)
		// leaves 8 s. It also restarts a stopped timer.
		_startTime += timeInSeconds;
		UpdateElapsedTimeAndTimeLeft();

		if(!_timerTicking)
		{
			StartUpdatingTimerCountdown();
		}
	}

	public bool IsTicking
	{
		get
		{
			return _timerTicking;
		}
	}
	
	public void StopTimer()
	{
		if(_timerTicking)
		{
			StopCoroutine("TickTimerCR");
			_timerTicking = false;
		}
	}

	public float GetTimeRemaining()
	{
		return _timeLeft;
	}

	public int GetTimeRemainingInt()
	{
		// Rounds up, so 2.1 s shows as 3 and only exactly 0 shows as 0.
		return Mathf.CeilToInt(_timeLeft);
	}

	#endregion

	#region PRIVATE MEMBER METHODS


	private void UpdateElapsedTimeAndTimeLeft()
	{
		_elapsedTime = Time.time - _startTime;
		_timeLeft = _startCountFromInSeconds - _elapsedTime;
		if(_timeLeft <= 0f)
		{
			_timeLeft = 0f;
		}
	}

	private IEnumerator TickTimerCR()
	{
		_timerTicking = true;

		while(true)
		{
			UpdateElapsedTimeAndTimeLeft();

			_timerTickAction();

			yield return new WaitForSeconds(0.33f);

			// Checks the value computed before the wait, so the tick action has already seen 0
			// once before the end action runs.
			if(_timeLeft == 0f)
			{
				StopTimer();

				_timerEndedAction();

				break;
			}
		}
	}
	
	#endregion
	
}

/*
 * Regenerates the player's energy over time. A coroutine checks once a second whether the
 * next-energy deadline has passed, adds one or more units to the profile, and moves the deadline
 * forward by that many regen periods. Messenger events for energy use, energy purchase and profile
 * updates start the generator when energy is below the generated maximum, and stop it when energy
 * is at or above that maximum. _isRunning prevents a second coroutine from starting and also ends
 * the loop. Initialize must be called with the last generation time to seed the deadline.
 */
using UnityEngine;
using System.Collections;

public class EnergyManager : MonoBehaviour 
{
	#region Class members
	
	/// <summary>
	/// UTC deadline for the next unit. It may lie in the past after time away, and UpdateEnergy
	/// turns that overdue time into a catch-up amount.
	/// </summary>
	private System.DateTime _timeOfNextEnergy;
	private bool _isRunning;

	private void OnEnable()
	{
		Messenger<int>.AddListener("EnergyUsed", OnEnergyUsed);
		Messenger.AddListener("EnergyBought", OnEnergyBought);
		Messenger<BribetiaProfileObject>.AddListener("NotifyProfileUpdated", OnNotifyProfileUpdated);
	}
	private void OnDisable()
	{
		Messenger<int>.RemoveListener("EnergyUsed", OnEnergyUsed);
		Messenger.RemoveListener("EnergyBought", OnEnergyBought);
		Messenger<BribetiaProfileObject>.RemoveListener("NotifyProfileUpdated", OnNotifyProfileUpdated);
	}
	private void OnEnergyUsed(int newEnergy)
	{
		int maxGenEnergyMinusCost = GameSettingsManager.Current.GetActiveGameSettings().maxGeneratedEnergy - GameSettingsManager.Current.GetActiveGameSettings().gameEnergyCost;
		// Equality holds when a use left energy exactly one cost below the maximum, and then the
		// countdown restarts from now. Example: with max 5 and cost 1, a use leaving 4 sets the
		// deadline to now plus one regen period, while a use leaving 3 keeps the deadline already
		// running.
		if (AppManager.Current.cutiesPlayerProfile.GetTotalEnergy() == maxGenEnergyMinusCost)
		{
			_timeOfNextEnergy = System.DateTime.UtcNow.AddSeconds(GameSettingsManager.Current.GetActiveGameSettings().energyRegenTimeInSeconds);
		}
		
		CheckIfEnergyGeneratorShouldStart();
	}
	private void OnEnergyBought()
	{
		CheckIfEnergyGeneratorShouldStop();
	}
	private void OnNotifyProfileUpdated(BribetiaProfileObject profile)
	{
		// Both checks run because a profile update can move energy across the maximum in either
		// direction.
		CheckIfEnergyGeneratorShouldStop();
		CheckIfEnergyGeneratorShouldStart();
	}
	
	#endregion

	#region Class methods
	
	private void CheckIfEnergyGeneratorShouldStop()
	{
		if (AppManager.Current.cutiesPlayerProfile.GetTotalEnergy() >= GameSettingsManager.Current.GetActiveGameSettings().maxGeneratedEnergy)
		{
			StopEnergyGenerator();
		}
	}	
	
	private void CheckIfEnergyGeneratorShouldStart()
	{
		if (AppManager.Current.cutiesPlayerProfile.GetTotalEnergy() < GameSettingsManager.Current.GetActiveGameSettings().maxGeneratedEnergy)
		{
			StartEnergyGenerator();
		}
	}
	
	#endregion
	
	#region Singleton implementation
	
	static EnergyManager _current = null;
	public static EnergyManager Current
	{
		get
		{
			return _current;
		}
	}	
	
	void Awake ()
	{
		_current = this;
	}

	void OnDestroy()
	{
		_current = null;
	}
	
	#endregion

	public void Initialize(long lastEnergyGenTime)
	{
		_isRunning = false;
		
		// The stored value is read as ticks, and the deadline is one regen period after it. An old
		// value therefore gives a deadline already past, and the first tick grants a catch-up
		// amount.
		System.DateTime dt = new System.DateTime(lastEnergyGenTime);
		_timeOfNextEnergy = dt.AddSeconds(GameSettingsManager.Current.GetActiveGameSettings().energyRegenTimeInSeconds);
		
		CheckIfEnergyGeneratorShouldStart();
	}
	
	private void StartEnergyGenerator()
	{
		if (!_isRunning)
		{
			_isRunning = true;
			StartCoroutine(UpdateEnergy());
		}
	}
	
	private void StopEnergyGenerator()
	{
		if (_isRunning)
		{
			_isRunning = false;
			// StopAllCoroutines ends every coroutine on this component, which here is the
			// UpdateEnergy loop.
			StopAllCoroutines();
		}
	}
	
	private IEnumerator UpdateEnergy()
	{
		while(_isRunning)
		{
			System.TimeSpan ts = _timeOfNextEnergy - System.DateTime.UtcNow;
			if(ts.TotalSeconds <= 0)
			{
				// The time is up for next energy, increment energy
				int amount = 1;
				// Being overdue by more than one period grants all whole elapsed periods at once.
				// Example: with regen 300 s and 750 s overdue, 750/300 gives 2 units. The deadline
				// then moves 600 s to sit 150 s overdue, and the next tick grants 1 more.
				if (-ts.TotalSeconds > GameSettingsManager.Current.GetActiveGameSettings().energyRegenTimeInSeconds)
				{
					amount = (int)( -ts.TotalSeconds / GameSettingsManager.Current.GetActiveGameSettings().energyRegenTimeInSeconds);
				}
				
				IncrementEnergy(amount);
			}
			
			yield return new WaitForSeconds(1);
		}
	}
	
	private void IncrementEnergy(int amount)
	{
		bool success = AppManager.Current.cutiesPlayerProfile.TryToAddGeneratedEnergy(amount);
		if (success)
		{
			// The deadline only advances when the profile accepts the energy. If the profile
			// refuses, the next tick retries against the same deadline.
			_timeOfNextEnergy = _timeOfNextEnergy.AddSeconds(amount * GameSettingsManager.Current.GetActiveGameSettings().energyRegenTimeInSeconds);
		}
		
		CheckIfEnergyGeneratorShouldStop();
	}
	
	// Getters
	public System.TimeSpan GetTimeLeftUntilEnergy()
	{
		System.TimeSpan tl = _timeOfNextEnergy - System.DateTime.UtcNow;
		if(tl.TotalSeconds < 0) 
		{
			// Clamped to zero so an overdue deadline reads as no waiting time.
			tl = new System.TimeSpan(0);
		}
		
		return tl;
	}
}

/*
 * Holds the purchasable items built from server configurations. SetAvailableIAPs replaces the
 * whole list with one IAP per config, copying each payload. GetAvailableIAPs returns a new array,
 * so callers cannot change the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameIAPs : IGameIAPs 
{
	#region Class members
	
	public const string CategoryEnergyKey = "energy";
	public const string CategoryCoinsKey = "coins";
	public const string CategoryDiamondsKey = "diamonds";
	public const string TypePassKey = "pass";
	public const string TypeCurrencyKey = "currency";
	
	private List<IAP> _iaps = new List<IAP>();
	
	#endregion
	
	#region Class methods	
	
	public IAP[] GetAvailableIAPs()
	{
		return _iaps.ToArray();
	}
	
	public void SetAvailableIAPs(IAPConfig[] serverIapConfigs)
	{		
		_iaps.Clear();
		
		foreach (IAPConfig config in serverIapConfigs)
		{
			IAP iap = new IAP(config.storeProductIdentifier, config.name, config.description, config.category, config.consumable);
			
			iap.payload = config.payload;
			_iaps.Add(iap);
		}
	}
	
	#endregion
}

/*
 * Looks up a booster's title, description, cost text and level requirement in the active game
 * settings. Every method reads the active settings again on each call instead of caching them,
 * then switches over the same six booster types, each mapped to its own settings entry. A type not
 * listed yields an empty string or zero, so adding a booster type means adding a case to all four
 * switches.
 */
using UnityEngine;

public static class Booster 
{
	/// <summary>
	/// The title comes back exactly as stored in settings.
	/// </summary>
	static public string GetFormattedName(BoosterType boosterType)
	{
		GameSettings settings = GameSettingsManager.Current.GetActiveGameSettings();
		
		switch(boosterType)
		{
		case BoosterType.ExtraTime:
			return settings.boosterExtraTime.title;
			
		case BoosterType.FinalBang:
			return settings.boosterFinalBang.title;
			
		case BoosterType.StartWithBombs:			
			return settings.boosterStartWithBombs.title;
			
		case BoosterType.StartWithMultiplier:
			return settings.boosterStartWithMultiplier.title;

		case BoosterType.LongerMatch:
			return settings.boosterLongerMatch.title;

		case BoosterType.ExplodeColorAtEnd:
			return settings.boosterExplodeColorAtEnd.title;

		// Any booster type without a case, including a newly added one, gets an empty name.
		default:
			return string.Empty;
		}
	}	
	
	/// <summary>
	/// Same lookup as the title, reading the description field of the booster's settings entry.
	/// </summary>
	static public string GetDescription(BoosterType boosterType)
	{
		GameSettings settings = GameSettingsManager.Current.GetActiveGameSettings();
		
		switch(boosterType)
		{
		case BoosterType.ExtraTime:
			return settings.boosterExtraTime.description;
			
		case BoosterType.FinalBang:
			return settings.boosterFinalBang.description;
			
		case BoosterType.StartWithBombs:			
			return settings.boosterStartWithBombs.description;
			
		case BoosterType.StartWithMultiplier:
			return settings.boosterStartWithMultiplier.description;

		case BoosterType.LongerMatch:
			return settings.boosterLongerMatch.description;

		case BoosterType.ExplodeColorAtEnd:
			return settings.boosterExplodeColorAtEnd.description;

		default:
			return string.Empty;
		}
	}

	/// <summary>
	/// Passes the configured cost through StringFormatter.GetThousandFormattedText, so callers get
	/// display text rather than a number to compare or spend.
	/// </summary>
	static public string GetFormattedCost(BoosterType boosterType)
	{
		GameSettings settings = GameSettingsManager.Current.GetActiveGameSettings();
		
		switch(boosterType)
		{
		case BoosterType.ExtraTime:
			return StringFormatter.GetThousandFormattedText(settings.boosterExtraTime.cost);
			
		case BoosterType.FinalBang:
			return StringFormatter.GetThousandFormattedText(settings.boosterFinalBang.cost);
			
		case BoosterType.StartWithBombs:			
			return StringFormatter.GetThousandFormattedText(settings.boosterStartWithBombs.cost);
			
		case BoosterType.StartWithMultiplier:
			return StringFormatter.GetThousandFormattedText(settings.boosterStartWithMultiplier.cost);

		case BoosterType.LongerMatch:
			return StringFormatter.GetThousandFormattedText(settings.boosterLongerMatch.cost);

		case BoosterType.ExplodeColorAtEnd:
			return StringFormatter.GetThousandFormattedText(settings.boosterExplodeColorAtEnd.cost);
			
		default:
			return string.Empty;
		}
	}

	/// <summary>
	/// Returns the configured level requirement; a type without a case reports 0.
	/// </summary>
	static public int GetLevelRequirement(BoosterType boosterType)
	{
		GameSettings settings = GameSettingsManager.Current.GetActiveGameSettings();
	
		switch(boosterType)
		{
		case BoosterType.ExtraTime:
			return settings.boosterExtraTime.levelRequirement;
			
		case BoosterType.FinalBang:
			return settings.boosterFinalBang.levelRequirement;
			
		case BoosterType.StartWithBombs:			
			return settings.boosterStartWithBombs.levelRequirement;
			
		case BoosterType.StartWithMultiplier:
			return settings.boosterStartWithMultiplier.levelRequirement;

		case BoosterType.LongerMatch:
			return settings.boosterLongerMatch.levelRequirement;

		case BoosterType.ExplodeColorAtEnd:
			return settings.boosterExplodeColorAtEnd.levelRequirement;

		default:
			return 0;
		}
	}
}

/*
 * Holds the game's tunable settings and answers gameplay lookups against them. Three serializable
 * helper classes convert booster, super-block probability and tier entries to and from Hashtables.
 * GameSettingsManager registers itself as the static Current in Awake, adds payloads and level-up
 * bonuses to the inspector defaults, makes those defaults active, and then swaps in a cached
 * config if one deserializes. Initialize and each NotifyLoggedIn message request an online config,
 * which is layered over a copy of the defaults, cached when valid and announced with
 * NotifyUpdateGameSettings. Every getter reads whichever GameSettings object is active when it is
 * called.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Serialize and Deserialize use the same four key names, so a Hashtable written by one is read by
/// the other.
/// </summary>
[System.Serializable]
public class BoosterStartWithMultiplier
{
	public int cost;
	public int levelRequirement;
	public string title;
	public string description;

	public BoosterStartWithMultiplier()
	{
	}

	public Hashtable Serialize()
	{
		Hashtable hashtable = new Hashtable();

		hashtable.Add("cost", cost);
		hashtable.Add("levelRequirement", levelRequirement);
		hashtable.Add("title", title);
		hashtable.Add("description", description);

		return hashtable;
	}

	/// <summary>
	/// Only keys that are present are applied, so absent keys keep the current field values. A cost
	/// or levelRequirement that is present but fails int.TryParse becomes 0, because TryParse
	/// writes 0 on failure. Values pass through ToString first, so a boxed 25 and the string "25"
	/// both give 25.
	/// </summary>
	public void Deserialize(Hashtable ht)
	{
		if (ht.ContainsKey("cost")) {
			int.TryParse (ht ["cost"].ToString (), out this.cost);
		}

		if (ht.ContainsKey("levelRequirement")) {
			int.TryParse (ht ["levelRequirement"].ToString (), out this.levelRequirement);
		}

		if (ht.ContainsKey("title")) {
			this.title = ht ["title"].ToString ();
		}

		if (ht.ContainsKey("description")) {
			this.description = ht ["description"].ToString ();
		}
	}
}

[System.Serializable]
public class SuperBlockProbability
{
	public BlockType blockType;
	public float probability;

	public SuperBlockProbability()
	{
	}

	public Hashtable Serialize()
	{
		Hashtable hashtable = new Hashtable();

		// The block type is stored as its enum name string and read back in Deserialize through
		// Blocks.GetBlockTypeFromString.
		hashtable.Add("blockType", blockType.ToString());
		hashtable.Add("probability", probability);

		return hashtable;
	}

	public void Deserialize(Hashtable ht)
	{
		if (ht.ContainsKey("blockType")) {
			this.blockType = Blocks.GetBlockTypeFromString(ht["blockType"].ToString ());
		}

		if (ht.ContainsKey("probability")) {
			// An unparseable probability is set to 0 rather than keeping its previous value.
			float.TryParse (ht ["probability"].ToString (), out this.probability);
		}
	}
}

[System.Serializable]
public class SuperBlocksTierProbability
{
	public int tier;
	public int minMatchLength;
	public SuperBlockProbability[] superBlocksProbability;

	public SuperBlocksTierProbability()
	{
	}

	public Hashtable Serialize()
	{
		Hashtable hashtable = new Hashtable();

		hashtable.Add("tier", tier);
		hashtable.Add("minMatchLength",  minMatchLength);

		// Entries are nested in a Hashtable keyed by block type name. Hashtable.Add throws
		// ArgumentException on a duplicate key, so each blockType may appear only once per tier.
		Hashtable superBlocksHt = new Hashtable();
		foreach (SuperBlockProbability probability in superBlocksProbability) {
			superBlocksHt.Add(probability.blockType.ToString(), probability.Serialize());
		}

		hashtable.Add("superBlocksProbability", superBlocksHt);

		return hashtable;
	}

	public void Deserialize(Hashtable ht)
	{
		if (ht.ContainsKey("tier")) {
			int.TryParse (ht ["tier"].ToString (), out this.tier);
		}

		if (ht.ContainsKey("minMatchLength")) {
			int.TryParse (ht ["minMatchLength"].ToString (), out this.minMatchLength);
		}

		if (ht.ContainsKey("superBlocksProbability")) {
			// The direct cast requires the nested value to be a Hashtable. The nested keys are not
			// read back: each entry gets its block type from its own blockType field.
			Hashtable superBlocksHt = (Hashtable) ht ["superBlocksProbability"];
			List<SuperBlockProbability> listOfSuperBlocks = new List<SuperBlockProbability> ();

			// Hashtable enumeration order is unspecified, so the rebuilt array need not follow the
			// order in which the entries were serialized.
			IDictionaryEnumerator it = superBlocksHt.GetEnumerator ();
			while (it.MoveNext ()) {
				SuperBlockProbability superBlock = new SuperBlockProbability ();
				Hashtable superBlockHt = (Hashtable)it.Value;
				superBlock.Deserialize (superBlockHt);

				listOfSuperBlocks.Add (superBlock);
			}

			// The array is replaced as a whole, and only when the key is present. Otherwise the
			// previous array, for example one copied from the defaults, stays in place.
			this.superBlocksProbability = listOfSuperBlocks.ToArray ();
		}
	}
}

/// <summary>Game Settings Manager.</summary>
public class GameSettingsManager : MonoBehaviour
{
	/// <summary>
	/// EncryptedPlayerPrefs key that holds the JSON of the last online config that passed
	/// Deserialize.
	/// </summary>
	private const string CACHED_BRIBETIA_CONFIG_KEY = "CACHED_BRIBETIA_CONFIG";

	/// <summary>
	/// Gates both the cached load and the online load. When it is false the defaults stay active,
	/// but NotifyUpdateGameSettings is still sent.
	/// </summary>
	public bool loadSettingsFromBribetia;
	public GameSettings defaultSettings;
	/// <summary>
	/// Replaced only through SetGameSettings. It points either at defaultSettings itself or at a
	/// GameSettings built over a copy of it.
	/// </summary>
	public GameSettings _activeGameSettings;

	private static GameSettingsManager _current = null;

	/// <summary>
	/// Null before Awake runs and again after OnDestroy.
	/// </summary>
	public static GameSettingsManager Current
	{
		get { return _current; }
	}

	/// <summary>
	/// Payloads and level-up bonuses are prepared before the defaults become active. SetFromDefault
	/// shares these arrays, so cached and online settings inherit the prepared entries unless their
	/// own data replaces the arrays.
	/// </summary>
	private void Awake()
	{
		_current = this;

		// SetFromDefault copies this key too, so loaded settings also carry "DEFAULT" unless their
		// Deserialize sets another value.
		defaultSettings.settingsCellKey = "DEFAULT";

		// Prepare IAP Configs with Payload
		foreach (IAPConfig iapConfig in defaultSettings.iapConfigs) {
			// Calculate values and create payload
			iapConfig.payload = new Hashtable ();
			// Each payload is built from the config's default type and amount fields. A payload
			// replaces any previous one for that config.
			iapConfig.payload.Add ("type", iapConfig.defaultPayloadType);
			iapConfig.payload.Add ("amount", iapConfig.defaultPayloadAmount);
		}

		// Prepare InGameCoinItems with Payload
		foreach (InGameCoinItem inGameCoinItem in defaultSettings.inGameCoinItems) {
			// Create payload
			inGameCoinItem.payload = new Hashtable ();
			inGameCoinItem.payload.Add ("amount", inGameCoinItem.defaultPayloadAmount);
		}

		// Prepare level up bonuses
		ArrayList levelBonusArrayList = (ArrayList) MiniJSON.jsonDecode(defaultSettings.levelUpBonusesDefaultJson);
		// If decoding yields null, levelUpBonuses keeps its inspector value. Otherwise the array
		// is sized to the element count, and a null element leaves a null slot at its index.
		if (levelBonusArrayList != null) {
			defaultSettings.levelUpBonuses = new LevelUpBonus[levelBonusArrayList.Count];

			for (int i = 0; i < levelBonusArrayList.Count; ++i) {
				Hashtable levelBonusHt = (Hashtable) levelBonusArrayList [i];
				if (levelBonusHt != null) {
					defaultSettings.levelUpBonuses [i] = new LevelUpBonus (levelBonusHt);
				}
			}
		}

		// The defaults are made active first, so a missing or rejected cache still leaves usable
		// settings in place.
		SetGameSettings (defaultSettings);

		TryToLoadCachedBribetiaConfig ();
	}

	/// <summary>
	/// Kept separate from Awake so it can be called later. The online request depends on
	/// BribetiaManager.Current being available.
	/// </summary>
	public void Initialize()
	{
		DebugLogGameSettings ();

		TryToLoadOnlineBribetiaConfig ();
	}

	/// <summary>
	/// Paired with OnEnable so the NotifyLoggedIn listener exists only while this component is
	/// enabled.
	/// </summary>
	private void OnDisable()
	{
		Messenger.RemoveListener("NotifyLoggedIn", OnNotifyLoggedIn);
	}

	private void OnEnable()
	{
		Messenger.AddListener("NotifyLoggedIn", OnNotifyLoggedIn);
	}

	/// <summary>
	/// Each login triggers a fresh online request and another NotifyUpdateGameSettings message.
	/// </summary>
	private void OnNotifyLoggedIn()
	{
		TryToLoadOnlineBribetiaConfig ();
	}

	private void DebugLogGameSettings()
	{
	}

	/// <summary>
	/// If nothing is stored, nothing happens. If the stored text decodes to null or fails
	/// Deserialize, the key is deleted so the same bad data is not retried on the next start.
	/// </summary>
	private void TryToLoadCachedBribetiaConfig()
	{
		if (loadSettingsFromBribetia) {
			string configJsonStr = EncryptedPlayerPrefs.GetString (CACHED_BRIBETIA_CONFIG_KEY);
			if (configJsonStr != null && configJsonStr != string.Empty) {
				// Decode and Deserialize into game settings
				Hashtable configHt = (Hashtable)MiniJSON.jsonDecode (configJsonStr);
				if (configHt != null) {
					GameSettings newGameSettings = new GameSettings ();
					// Starting from a copy of the defaults means any field the config omits keeps
					// its default value.
					SetFromDefault (newGameSettings);
					if (newGameSettings.Deserialize (configHt)) {
						SetGameSettings (newGameSettings);
					} else {
						// Just delete key if invalid
						EncryptedPlayerPrefs.DeleteKey(CACHED_BRIBETIA_CONFIG_KEY);
					}
				} else {
					// Just delete key if invalid
					EncryptedPlayerPrefs.DeleteKey(CACHED_BRIBETIA_CONFIG_KEY);
				}
			}
		}
	}

	private void TryToLoadOnlineBribetiaConfig()
	{
		if (loadSettingsFromBribetia) {
			// NotifyUpdateGameSettings is sent on success, on a rejected config and on error, so
			// listeners get exactly one message per attempt.
			BribetiaManager.Current.GetGameConfig (configHt => {
				GameSettings newGameSettings = new GameSettings();
				SetFromDefault(newGameSettings);
				if (newGameSettings.Deserialize(configHt)) {
					// Save cached config
					EncryptedPlayerPrefs.SetString(CACHED_BRIBETIA_CONFIG_KEY, MiniJSON.jsonEncode(configHt));
					EncryptedPlayerPrefs.Save();

					// Apply new game settings
					SetGameSettings(newGameSettings);
				}

				Messenger.Invoke("NotifyUpdateGameSettings");
			}, error => {
				Messenger.Invoke("NotifyUpdateGameSettings");
			});
		} else {
			Messenger.Invoke("NotifyUpdateGameSettings");
		}
	}

	private void SetGameSettings(GameSettings gameSettings)
	{
		this._activeGameSettings = gameSettings;
	}

	public GameSettings GetActiveGameSettings()
	{
		return this._activeGameSettings;
	}

	/// <summary>
	/// Builds a new six-element array in a fixed order on each call, so callers may modify it.
	/// </summary>
	public BoosterType[] GetBoosterTypes()
	{
		BoosterType[] boosterTypes = { BoosterType.ExtraTime,
										BoosterType.FinalBang, BoosterType.StartWithBombs,
										BoosterType.StartWithMultiplier, BoosterType.LongerMatch, BoosterType.ExplodeColorAtEnd };

		return boosterTypes;
	}

	/// <summary>
	/// Returns the minMatchLength of the first entry whose tier matches. If no tier matches, it
	/// returns 10000.
	/// </summary>
	public int GetMinMatchLengthForTier(int tier)
	{
		foreach (SuperBlocksTierProbability tierProbability in this._activeGameSettings.superBlocksTiersProbabilities) {
			if (tierProbability.tier == tier) {
				return tierProbability.minMatchLength;
			}
		}

		// Return a huge value for message
		return 10000;
	}

	/// <summary>
	/// Picks the config with the largest minLevel that does not exceed the level. With minLevels 0,
	/// 5 and 10, a level of 7.5 gives the config at 5. A negative level is treated as 0. When
	/// several configs share a minLevel, the first one wins because the comparison is strict. If no
	/// config qualifies, it returns null.
	/// </summary>
	public ExperienceConfig GetExperienceConfigForLevel(double currentLevel)
	{
		double level = currentLevel;
		if (currentLevel < 0) {
			level = 0;
		}

		// Always start with level 0
		ExperienceConfig returnedExperienceConfig = null;
		// Starting at -1 means only configs with a minLevel above -1 can be picked.
		double lastMinLevel = -1;

		foreach (ExperienceConfig experienceConfig in _activeGameSettings.experienceConfigs) {
			if (experienceConfig.minLevel <= level && experienceConfig.minLevel > lastMinLevel) {
				returnedExperienceConfig = experienceConfig;
				lastMinLevel = experienceConfig.minLevel;
			}
		}

		return returnedExperienceConfig;
	}

	/// <summary>
	/// Copies the references from the first matching tier into a new list. An unknown tier returns
	/// an empty list and logs an error.
	/// </summary>
	public List<SuperBlockProbability> GetTierSuperBlockProbabilities(int tier)
	{
		List<SuperBlockProbability> superBlocksProbabilities = new List<SuperBlockProbability> ();

		bool foundTier = false;

		// Loop through tier probabilities
		foreach (SuperBlocksTierProbability tierProbability in _activeGameSettings.superBlocksTiersProbabilities) {
			if (tierProbability.tier == tier) {
				// Found tier
				foreach (SuperBlockProbability superBlockProbability in tierProbability.superBlocksProbability) {
					superBlocksProbabilities.Add (superBlockProbability);
				}

				foundTier = true;

				break;
			}
		}

		if (!foundTier) {
			Debug.LogError ("Tier not found in GameSettingsManager: " + tier);
		}

		return superBlocksProbabilities;
	}

	/// <summary>
	/// Rounds up. For example, a score of 1234 with a multiplier of 0.1 gives 123.4, which becomes
	/// 124. The value is read through Current, not this instance.
	/// </summary>
	public int GetCoinsEarnedBasedOnScore(int score)
	{
		return Mathf.CeilToInt(score * Current.GetActiveGameSettings ().scoreToCoinsMultiplier);
	}

	/// <summary>
	/// Returns the smallest levelRequirement among the six boosters, capped at 10000. For
	/// requirements of 3, 5, 8, 2, 12 and 20 it returns 2.
	/// </summary>
	public int GetLowestBoosterLevel()
	{
		int lowestLevel = 10000;

		if (_activeGameSettings.boosterExtraTime.levelRequirement < lowestLevel) {
			lowestLevel = _activeGameSettings.boosterExtraTime.levelRequirement;
		}

		if (_activeGameSettings.boosterFinalBang.levelRequirement < lowestLevel) {
			lowestLevel = _activeGameSettings.boosterFinalBang.levelRequirement;
		}

		if (_activeGameSettings.boosterStartWithBombs.levelRequirement < lowestLevel) {
			lowestLevel = _activeGameSettings.boosterStartWithBombs.levelRequirement;
		}

		if (_activeGameSettings.boosterStartWithMultiplier.levelRequirement < lowestLevel) {
			lowestLevel = _activeGameSettings.boosterStartWithMultiplier.levelRequirement;
		}

		if (_activeGameSettings.boosterLongerMatch.levelRequirement < lowestLevel) {
			lowestLevel = _activeGameSettings.boosterLongerMatch.levelRequirement;
		}

		if (_activeGameSettings.boosterExplodeColorAtEnd.levelRequirement < lowestLevel) {
			lowestLevel = _activeGameSettings.boosterExplodeColorAtEnd.levelRequirement;
		}

		return lowestLevel;
	}

	/// <summary>
	/// The total level is floored before comparing. For example, 6.9 compares as 6. Boosters are
	/// checked in a fixed order, so when two boosters share a requirement the earlier one is
	/// reported.
	/// </summary>
	public bool TryToGetBoosterTypeUnlockedOnCurrentLevel(out BoosterType boosterType)
	{
		int curLevel = Mathf.FloorToInt((float)AppManager.Current.cutiesPlayerProfile.GetTotalLevel ());

		if (_activeGameSettings.boosterExtraTime.levelRequirement == curLevel) {
			boosterType = BoosterType.ExtraTime;
			return true;
		} 

		if (_activeGameSettings.boosterFinalBang.levelRequirement == curLevel) {
			boosterType = BoosterType.FinalBang;
			return true;
		} 

		if (_activeGameSettings.boosterStartWithBombs.levelRequirement == curLevel) {
			boosterType = BoosterType.StartWithBombs;
			return true;
		} 

		if (_activeGameSettings.boosterStartWithMultiplier.levelRequirement == curLevel) {
			boosterType = BoosterType.StartWithMultiplier;
			return true;
		} 

		if (_activeGameSettings.boosterLongerMatch.levelRequirement == curLevel) {
			boosterType = BoosterType.LongerMatch;
			return true;
		}

		if (_activeGameSettings.boosterExplodeColorAtEnd.levelRequirement == curLevel) {
			boosterType = BoosterType.ExplodeColorAtEnd;
			return true;
		}

		// The out value is only a placeholder. Callers must check the return value before using
		// it.
		boosterType = BoosterType.StartWithBombs;

		return false;
	}

	/// <summary>
	/// Any booster type not listed in the switch costs 0.
	/// </summary>
	public int GetBoosterCost(BoosterType boosterType)
	{
		int cost = 0;

		switch (boosterType) {
		case BoosterType.ExtraTime:
			cost = Current.GetActiveGameSettings().boosterExtraTime.cost;
			break;
		case BoosterType.FinalBang:
			cost = Current.GetActiveGameSettings().boosterFinalBang.cost;
			break;
		case BoosterType.StartWithBombs:
			cost = Current.GetActiveGameSettings().boosterStartWithBombs.cost;
			break;
		case BoosterType.StartWithMultiplier:
			cost = Current.GetActiveGameSettings().boosterStartWithMultiplier.cost;
			break;
		case BoosterType.LongerMatch:
			cost = Current.GetActiveGameSettings().boosterLongerMatch.cost;
			break;
		case BoosterType.ExplodeColorAtEnd:
			cost = Current.GetActiveGameSettings().boosterExplodeColorAtEnd.cost;
			break;
		}

		return cost;
	}

	/// <summary>
	/// Only the argument is lowercased, so an item matches only if its category is stored in
	/// lowercase. For example, "Coins" matches an item with the category "coins" but not one with
	/// "Coins".
	/// </summary>
	public InGameCoinItem[] GetInGameCoinItemsFromCategory(string categoryName)
	{
		categoryName = categoryName.ToLower ();

		List<InGameCoinItem> inGameCoinItems = new List<InGameCoinItem> ();

		// Loop game settings
		foreach (InGameCoinItem inGameCoinItem in Current.GetActiveGameSettings().inGameCoinItems) {
			if (inGameCoinItem.category == categoryName) {
				inGameCoinItems.Add (inGameCoinItem);
			}
		}

		return inGameCoinItems.ToArray ();
	}

	public LevelUpBonus GetLevelupBonusForLevel(int level)
	{
		foreach (LevelUpBonus levelUpBonus in Current.GetActiveGameSettings().levelUpBonuses) {
			if (levelUpBonus.level == level) {
				return levelUpBonus;
			}
		}

		return null;
	}

	/// <summary>
	/// Returns the saveBonus of the first config with a matching store product identifier, or 0
	/// when none matches.
	/// </summary>
	public double GetIAPSaveBonus(string productIdentifier)
	{
		foreach (IAPConfig iapConfig in Current.GetActiveGameSettings().iapConfigs) {
			if (iapConfig.storeProductIdentifier == productIdentifier) {
				return iapConfig.saveBonus;
			}
		}

		return 0;
	}

	/// <summary>
	/// Random.Range with int arguments excludes the upper bound, so the index stays within the
	/// array. An empty tips array gives an empty string.
	/// </summary>
	public string GetRandomTip()
	{
		string tip = string.Empty;

		if (Current.GetActiveGameSettings().tips.Length > 0) {
			int rand = UnityEngine.Random.Range (0, Current.GetActiveGameSettings().tips.Length);
			tip = Current.GetActiveGameSettings().tips [rand];
		}

		return tip;
	}

	/// <summary>
	/// An out-of-range index returns an empty string instead of throwing.
	/// </summary>
	public string GetFacebookPromoText(int index)
	{
		if (index >= 0 && index < Current.GetActiveGameSettings().fbPromoTexts.Length) {
			return Current.GetActiveGameSettings().fbPromoTexts [index];
		}

		return string.Empty;
	}

	/// <summary>
	/// Clears the static reference so that Current stops returning this destroyed instance.
	/// </summary>
	private void OnDestroy()
	{
		_current = null;
	}

	/// <summary>
	/// This is a shallow copy. Arrays and class-typed fields are assigned by reference, so the new
	/// settings share them with defaultSettings until Deserialize assigns replacements.
	/// </summary>
	private void SetFromDefault(GameSettings gameSettings)
	{
		gameSettings.settingsCellKey = defaultSettings.settingsCellKey;
		gameSettings.gameSessionLength = defaultSettings.gameSessionLength;
		gameSettings.batchSize = defaultSettings.batchSize;
		gameSettings.energyRegenAmount = defaultSettings.energyRegenAmount;
		gameSettings.energyRegenTimeInSeconds = defaultSettings.energyRegenTimeInSeconds;
		gameSettings.gameEnergyCost = defaultSettings.gameEnergyCost;
		gameSettings.firstInstallStartEnergy = defaultSettings.firstInstallStartEnergy;
		gameSettings.maxGeneratedEnergy = defaultSettings.maxGeneratedEnergy;
		gameSettings.baseScore = defaultSettings.baseScore;
		gameSettings.perfectBaseScore = defaultSettings.perfectBaseScore;
		gameSettings.extraScoreMultiplierPerBlock = defaultSettings.extraScoreMultiplierPerBlock;
		gameSettings.fbDialogSendGiftTitle = defaultSettings.fbDialogSendGiftTitle;
		gameSettings.fbDialogSendGiftMessage = defaultSettings.fbDialogSendGiftMessage;
		gameSettings.fbDialogInviteFriendTitle = defaultSettings.fbDialogInviteFriendTitle;
		gameSettings.fbDialogInviteFriendMessage = defaultSettings.fbDialogInviteFriendMessage;
		gameSettings.scoreToCoinsMultiplier = defaultSettings.scoreToCoinsMultiplier;
		gameSettings.maxClockBarBaseValue = defaultSettings.maxClockBarBaseValue;
		gameSettings.levelClockBarIncrease = defaultSettings.levelClockBarIncrease;
		gameSettings.extraTimeOnClockPowerup = defaultSettings.extraTimeOnClockPowerup;
		gameSettings.maxMultiplierBarBaseValue = defaultSettings.maxMultiplierBarBaseValue;
		gameSettings.multiplierClockBarIncrease = defaultSettings.multiplierClockBarIncrease;
		gameSettings.boosterStartWithBombs = defaultSettings.boosterStartWithBombs;
		gameSettings.boosterFinalBang = defaultSettings.boosterFinalBang;
		gameSettings.boosterExtraTime = defaultSettings.boosterExtraTime;
		gameSettings.boosterStartWithMultiplier = defaultSettings.boosterStartWithMultiplier;
		gameSettings.boosterLongerMatch = defaultSettings.boosterLongerMatch;
		gameSettings.boosterExplodeColorAtEnd = defaultSettings.boosterExplodeColorAtEnd;
		gameSettings.superBlocksTiersProbabilities = defaultSettings.superBlocksTiersProbabilities;
		gameSettings.experienceConfigs = defaultSettings.experienceConfigs;
		gameSettings.tips = defaultSettings.tips;
		gameSettings.fbPromoTexts = defaultSettings.fbPromoTexts;
		gameSettings.levelUpBonuses = defaultSettings.levelUpBonuses;
		gameSettings.iapConfigs = defaultSettings.iapConfigs;
		gameSettings.inGameCoinItems = defaultSettings.inGameCoinItems;
	}
}

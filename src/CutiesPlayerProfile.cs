using UnityEngine;
using System;
using System.Collections;
using System.Globalization;

/// <summary>
/// The player's coins, diamonds, energy, level and scores. Each total is the server's value from
/// the last known server profile plus what TransactionManager holds unsynced; energy adds the
/// energy generated on this device, which never goes to the server. Reserved coins (boosters picked
/// but not yet paid) only lower what the bar shows. Every change is saved and raises
/// CutiesPlayerProfileUpdated; energy changes also raise EnergyUsed, EnergyGenerated (with the new
/// total) or EnergyBought.
/// </summary>
[System.Serializable]
public class CutiesPlayerProfile : PlayerProfile {
	public BribetiaProfileObject lastKnownBribetiaProfile;
	public BribetiaLeaderboardObjects bribetiaLeaderboardObjects;

	private int _generatedEnergy;
	private long _lastTimeGeneratedEnergy;
	private long _passExpiresTicks;
	private int _allTimeHighScore;
	private int _reservedCoins;

	/// <summary>
	/// The first profile of an install, with the start energy counted as generated.
	/// </summary>
	public static CutiesPlayerProfile CreateNew(int startEnergy) {
		CutiesPlayerProfile profile = new CutiesPlayerProfile();
		profile._generatedEnergy = startEnergy;
		profile._lastTimeGeneratedEnergy = DateTime.UtcNow.Ticks;
		return profile;
	}

	public int GeneratedEnergy {
		get {
			return _generatedEnergy;
		}
	}

	/// <summary>
	/// UTC ticks of the last energy generated, or of the use that took the energy below the
	/// maximum; the energy clock counts the next one from there.
	/// </summary>
	public long LastTimeGeneratedEnergy {
		get {
			return _lastTimeGeneratedEnergy;
		}
	}

	/// <summary>
	/// The best score of this device's rounds or of the server profile, whichever is higher.
	/// </summary>
	public int AllTimeHighScore {
		get {
			int serverHighscore = lastKnownBribetiaProfile != null ? lastKnownBribetiaProfile.highscore : 0;
			return Math.Max(_allTimeHighScore, serverHighscore);
		}
	}

	// ---- Coins ----

	public int GetTotalCoins() {
		return (int)(GetServerCurrency(Currencies.Currency.Coins, 0) + UnsyncedCoins());
	}

	public int GetTotalReservedCoins() {
		return _reservedCoins;
	}

	public int GetTotalCoinsMinusReserved() {
		return GetTotalCoins() - _reservedCoins;
	}

	public void ReserveCoins(int amount) {
		_reservedCoins += amount;
		Messenger.Invoke("CutiesPlayerProfileUpdated");
	}

	public void UnreserveCoins(int amount) {
		_reservedCoins = Math.Max(0, _reservedCoins - amount);
		Messenger.Invoke("CutiesPlayerProfileUpdated");
	}

	public void ClearReservedCoins() {
		_reservedCoins = 0;
		Messenger.Invoke("CutiesPlayerProfileUpdated");
	}

	public bool TryToAddCoins(int amount) {
		if (amount < 0) {
			return false;
		}
		TransactionManager.Current.AddUnsyncedCoins(amount);
		Changed();
		return true;
	}

	/// <summary>
	/// False, and nothing taken, when the total is below the amount.
	/// </summary>
	public bool TryToDeductCoins(int amount) {
		if (amount < 0 || GetTotalCoins() < amount) {
			return false;
		}
		TransactionManager.Current.AddUnsyncedCoins(-amount);
		Changed();
		return true;
	}

	public bool TryToAddCoinsBasedOnScore(int score) {
		return TryToAddCoins(GameSettingsManager.Current.GetCoinsEarnedBasedOnScore(score));
	}

	// ---- Diamonds ----

	public int GetTotalDiamonds() {
		return (int)(GetServerCurrency(Currencies.Currency.Diamonds, 0) + UnsyncedDiamonds());
	}

	public bool TryToAddDiamonds(int amount) {
		if (amount < 0) {
			return false;
		}
		TransactionManager.Current.AddUnsyncedDiamonds(amount);
		Changed();
		return true;
	}

	// ---- Energy ----

	/// <summary>
	/// Bought energy (the server's plus the unsynced) and the generated energy.
	/// </summary>
	public int GetTotalEnergy() {
		return (int)(GetServerCurrency(Currencies.Currency.Energy, 0) + UnsyncedEnergy()) + _generatedEnergy;
	}

	/// <summary>
	/// Adds generated energy up to the settings' maximum; false when the total is there already.
	/// </summary>
	public bool TryToAddGeneratedEnergy(int amount) {
		int missing = GameSettingsManager.Current.GetActiveGameSettings().maxGeneratedEnergy - GetTotalEnergy();
		if (amount <= 0 || missing <= 0) {
			return false;
		}
		_generatedEnergy += Math.Min(amount, missing);
		_lastTimeGeneratedEnergy = DateTime.UtcNow.Ticks;
		Save();
		Messenger<int>.Invoke("EnergyGenerated", GetTotalEnergy());
		Messenger.Invoke("CutiesPlayerProfileUpdated");
		return true;
	}

	/// <summary>
	/// Bought or gifted energy; it may go above the maximum and is synced to the server.
	/// </summary>
	public bool TryToAddBoughtEnergy(int amount) {
		if (amount < 0) {
			return false;
		}
		TransactionManager.Current.AddUnsyncedEnergy(amount);
		Messenger.Invoke("EnergyBought");
		Messenger.Invoke("CutiesPlayerProfileUpdated");
		return true;
	}

	/// <summary>
	/// Takes one game's cost, the generated energy first, then the bought; false when the total is
	/// below the cost.
	/// </summary>
	public bool TryToDeductEnergy() {
		GameSettings settings = GameSettingsManager.Current.GetActiveGameSettings();
		int cost = settings.gameEnergyCost;
		int total = GetTotalEnergy();
		if (total < cost) {
			return false;
		}
		if (total >= settings.maxGeneratedEnergy) {
			// Leaving the maximum starts the clock for the next energy.
			_lastTimeGeneratedEnergy = DateTime.UtcNow.Ticks;
		}
		int fromGenerated = Math.Min(cost, Math.Max(0, _generatedEnergy));
		_generatedEnergy -= fromGenerated;
		if (cost > fromGenerated) {
			TransactionManager.Current.AddUnsyncedEnergy(-(cost - fromGenerated));
		}
		Save();
		Messenger<int>.Invoke("EnergyUsed", GetTotalEnergy());
		Messenger.Invoke("CutiesPlayerProfileUpdated");
		return true;
	}

	// ---- Energy pass ----

	public bool HaveValidPass() {
		return _passExpiresTicks > DateTime.UtcNow.Ticks;
	}

	/// <summary>
	/// Time left on the pass; negative once it has run out.
	/// </summary>
	public TimeSpan GetTicksLeftOnPass() {
		return new TimeSpan(_passExpiresTicks - DateTime.UtcNow.Ticks);
	}

	// ---- Level ----

	/// <summary>
	/// Starts at 1; the whole part is the level, the fraction the progress to the next one.
	/// </summary>
	public double GetTotalLevel() {
		return GetServerCurrency(Currencies.Currency.Level, 1) + UnsyncedLevelGain();
	}

	public bool TryToAddLevelGainBasedOnScore(int score) {
		double level = GetTotalLevel();
		ExperienceConfig config = GameSettingsManager.Current.GetExperienceConfigForLevel(level);
		if (config == null) {
			return false;
		}
		double gain = config.GetLevelGain(level, score);
		if (double.IsNaN(gain) || double.IsInfinity(gain) || gain <= 0) {
			return false;
		}
		TransactionManager.Current.AddUnsyncedLevelGain(gain);
		Changed();
		return true;
	}

	// ---- Results ----

	public void RegisterMatchStat(MatchStat matchStat) {
		TransactionManager.Current.AddUnsyncedMatchStat(matchStat);
		if (matchStat.finalScore > _allTimeHighScore) {
			_allTimeHighScore = matchStat.finalScore;
		}
		Changed();
	}

	public void RegisterSessionPlayed() {
		TransactionManager.Current.AddUnsyncedSessionPlayed();
		Changed();
	}

	// ---- Purchases ----

	/// <summary>
	/// Credits a bought IAP: a "pass" payload adds its amount in hours to the energy pass, any other
	/// payload its amount of the IAP's category (coins, diamonds or energy).
	/// </summary>
	public void IAPPurchased(IAP iap) {
		if (iap == null || iap.payload == null) {
			return;
		}
		int amount = GetPayloadAmount(iap.payload);
		if (iap.payload.ContainsKey("type") && iap.payload["type"] != null && iap.payload["type"].ToString() == "pass") {
			long from = Math.Max(_passExpiresTicks, DateTime.UtcNow.Ticks);
			_passExpiresTicks = from + TimeSpan.FromHours(amount).Ticks;
			Save();
			Messenger.Invoke("EnergyBought");
			Messenger.Invoke("CutiesPlayerProfileUpdated");
			return;
		}
		AddCurrency(iap.category, amount);
	}

	/// <summary>
	/// Pays the item's cost in diamonds and credits its payload amount of its category; false, and
	/// nothing paid, when the diamonds are short.
	/// </summary>
	public bool TryToBuyInGameCoinItem(InGameCoinItem item) {
		if (item == null || item.cost < 0 || GetTotalDiamonds() < item.cost) {
			return false;
		}
		TransactionManager.Current.AddUnsyncedDiamonds(-item.cost);
		AddCurrency(item.category, GetPayloadAmount(item.payload));
		return true;
	}

	// ---- Server ----

	/// <summary>
	/// Keeps the leaderboard; when save is true it is stored too, so it shows again offline.
	/// </summary>
	public void UpdateLeaderboardObjects(BribetiaLeaderboardObjects leaderboardObjects, bool save) {
		bribetiaLeaderboardObjects = leaderboardObjects;
		if (save) {
			Save();
		}
		Messenger.Invoke("CutiesPlayerProfileUpdated");
	}

	/// <summary>
	/// Called by PlayerProfileManager with each profile NotifyProfileUpdated brings.
	/// </summary>
	public void UpdateLastKnownBribetiaProfile(BribetiaProfileObject profile) {
		if (profile == null) {
			return;
		}
		lastKnownBribetiaProfile = profile;
		Changed();
	}

	// ---- Storage ----

	public override Hashtable GetHashtable() {
		Hashtable ht = new Hashtable();
		ht.Add("generatedEnergy", _generatedEnergy);
		ht.Add("lastTimeGeneratedEnergy", _lastTimeGeneratedEnergy.ToString(CultureInfo.InvariantCulture));
		ht.Add("passExpires", _passExpiresTicks.ToString(CultureInfo.InvariantCulture));
		ht.Add("allTimeHighScore", _allTimeHighScore);
		if (lastKnownBribetiaProfile != null) {
			ht.Add("lastKnownBribetiaProfile", lastKnownBribetiaProfile.GetHashtable());
		}
		if (bribetiaLeaderboardObjects != null && bribetiaLeaderboardObjects.dataArrayList != null) {
			ht.Add("leaderboard", bribetiaLeaderboardObjects.dataArrayList);
		}
		return ht;
	}

	public void SetFromHashtable(Hashtable ht) {
		_generatedEnergy = (int)ReadDouble(ht, "generatedEnergy");
		_allTimeHighScore = (int)ReadDouble(ht, "allTimeHighScore");
		_lastTimeGeneratedEnergy = ReadTicks(ht, "lastTimeGeneratedEnergy");
		_passExpiresTicks = ReadTicks(ht, "passExpires");
		if (ht["lastKnownBribetiaProfile"] is Hashtable) {
			lastKnownBribetiaProfile = BribetiaProfileObject.CreateFromHashtable((Hashtable)ht["lastKnownBribetiaProfile"]);
		}
		if (ht["leaderboard"] is ArrayList) {
			bribetiaLeaderboardObjects = BribetiaLeaderboardObject.CreateScoresFromArrayList((ArrayList)ht["leaderboard"]);
		}
	}

	// ---- Helpers ----

	private void AddCurrency(string category, int amount) {
		switch (Currencies.GetCurrencyFromString(category)) {
		case Currencies.Currency.Diamonds:
			TryToAddDiamonds(amount);
			break;
		case Currencies.Currency.Energy:
			TryToAddBoughtEnergy(amount);
			break;
		default:
			TryToAddCoins(amount);
			break;
		}
	}

	private void Changed() {
		Save();
		Messenger.Invoke("CutiesPlayerProfileUpdated");
	}

	private double GetServerCurrency(Currencies.Currency currency, double defaultValue) {
		double value;
		if (lastKnownBribetiaProfile != null && lastKnownBribetiaProfile.currencies.TryGetValue(Currencies.GetCurrencyKeyFromType(currency), out value)) {
			return value;
		}
		return defaultValue;
	}

	private static double UnsyncedCoins() {
		return TransactionManager.Current != null ? TransactionManager.Current.GetUnsyncedCoins() : 0;
	}

	private static double UnsyncedDiamonds() {
		return TransactionManager.Current != null ? TransactionManager.Current.GetUnsyncedDiamonds() : 0;
	}

	private static double UnsyncedEnergy() {
		return TransactionManager.Current != null ? TransactionManager.Current.GetUnsyncedEnergy() : 0;
	}

	private static double UnsyncedLevelGain() {
		return TransactionManager.Current != null ? TransactionManager.Current.GetUnsyncedLevelGain() : 0;
	}

	private static int GetPayloadAmount(Hashtable payload) {
		if (payload == null || !payload.ContainsKey("amount") || payload["amount"] == null) {
			return 0;
		}
		double amount;
		double.TryParse(Convert.ToString(payload["amount"], CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out amount);
		return (int)amount;
	}

	private static double ReadDouble(Hashtable ht, string key) {
		return ht[key] is double ? (double)ht[key] : 0;
	}

	private static long ReadTicks(Hashtable ht, string key) {
		long ticks = 0;
		if (ht[key] != null) {
			long.TryParse(ht[key].ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks);
		}
		return ticks;
	}
}

/*
 * Holds the game's tunable configuration and converts it to and from nested Hashtable and
 * ArrayList trees. GameSettings.Serialize writes its own scalar fields, then calls Serialize on
 * each booster and on every element of its object arrays, nesting the results under fixed string
 * keys. Deserialize reverses this: it reads only the keys that are present and builds new nested
 * objects for them. Numbers are read back by calling ToString on the stored value and parsing that
 * text, so a value may arrive either as a number or as a string. ExperienceConfig also turns a
 * played score into experience and into fractional level progress.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class GameSettings {
	public string settingsCellKey;
	public float gameSessionLength;
	public int batchSize;

	public int firstInstallStartEnergy;
	public int maxGeneratedEnergy;
	public float energyRegenTimeInSeconds;
	public int energyRegenAmount;
	public int gameEnergyCost;

	public float baseScore;
	public float perfectBaseScore;
	public float extraScoreMultiplierPerBlock;

	public float scoreToCoinsMultiplier;

	public float maxClockBarBaseValue;
	public float levelClockBarIncrease;
	public float extraTimeOnClockPowerup;

	public float maxMultiplierBarBaseValue;
	public float multiplierClockBarIncrease;

	/// <summary>
	/// The booster fields and the arrays below must be non-null before Serialize runs, because it
	/// calls members on each of them without checking.
	/// </summary>
	public BoosterStartWithBombs boosterStartWithBombs;
	public BoosterFinalBang boosterFinalBang;
	public BoosterExtraTime boosterExtraTime;
	public BoosterStartWithMultiplier boosterStartWithMultiplier;
	public BoosterLongerMatch boosterLongerMatch;
	public BoosterExplodeColorAtEnd boosterExplodeColorAtEnd;

	/// <summary>
	/// Serialize keys these entries by tier, and Deserialize rebuilds the array by enumerating a
	/// Hashtable. After a round trip the element order is therefore whatever the Hashtable yields,
	/// not the original order.
	/// </summary>
	public SuperBlocksTierProbability[] superBlocksTiersProbabilities;
	/// <summary>
	/// Keyed by minLevel when serialized. As with the tier probabilities, Deserialize does not keep
	/// the array order.
	/// </summary>
	public ExperienceConfig[] experienceConfigs;

	public string[] tips;

	public string[] fbPromoTexts;
	public string fbDialogSendGiftTitle;
	public string fbDialogSendGiftMessage;
	public string fbDialogInviteFriendTitle;
	public string fbDialogInviteFriendMessage;

	public LevelUpBonus[] levelUpBonuses;
	public string levelUpBonusesDefaultJson;

	public IAPConfig[] iapConfigs;

	public InGameCoinItem[] inGameCoinItems;

	/// <summary>
	/// Builds a fresh Hashtable on each call. Scalars are added as raw int, float or string values.
	/// Nested objects become their own Hashtables, and plain lists become ArrayLists. Hashtable.Add
	/// throws on a duplicate key, which matters for the two keyed collections below.
	/// </summary>
	public Hashtable Serialize() {
		Hashtable finalHashtable = new Hashtable();
		finalHashtable.Add("settingsCellKey", settingsCellKey);
		finalHashtable.Add("gameSessionLength", gameSessionLength);
		finalHashtable.Add("batchSize", batchSize);
		finalHashtable.Add("firstInstallStartEnergy", firstInstallStartEnergy);
		finalHashtable.Add("maxGeneratedEnergy", maxGeneratedEnergy);
		finalHashtable.Add("energyRegenTimeInSeconds", energyRegenTimeInSeconds);
		finalHashtable.Add("energyRegenAmount", energyRegenAmount);
		finalHashtable.Add("gameEnergyCost", gameEnergyCost);
		finalHashtable.Add("baseScore", baseScore);
		finalHashtable.Add("perfectBaseScore", perfectBaseScore);
		finalHashtable.Add("extraScoreMultiplierPerBlock", extraScoreMultiplierPerBlock);
		finalHashtable.Add("fbDialogSendGiftTitle", fbDialogSendGiftTitle);
		finalHashtable.Add("fbDialogSendGiftMessage", fbDialogSendGiftMessage);
		finalHashtable.Add("fbDialogInviteFriendTitle", fbDialogInviteFriendTitle);
		finalHashtable.Add("fbDialogInviteFriendMessage", fbDialogInviteFriendMessage);
		finalHashtable.Add("scoreToCoinsMultiplier", scoreToCoinsMultiplier);
		finalHashtable.Add("maxClockBarBaseValue", maxClockBarBaseValue);
		finalHashtable.Add("levelClockBarIncrease", levelClockBarIncrease);
		finalHashtable.Add("extraTimeOnClockPowerup", extraTimeOnClockPowerup);
		finalHashtable.Add("maxMultiplierBarBaseValue", maxMultiplierBarBaseValue);
		finalHashtable.Add("multiplierClockBarIncrease", multiplierClockBarIncrease);

		// Each booster serializes itself. A null booster field raises NullReferenceException here
		// and no table is returned.
		finalHashtable.Add("boosterStartWithBombs", boosterStartWithBombs.Serialize());
		finalHashtable.Add("boosterFinalBang", boosterFinalBang.Serialize());
		finalHashtable.Add("boosterExtraTime", boosterExtraTime.Serialize());
		finalHashtable.Add("boosterStartWithMultiplier", boosterStartWithMultiplier.Serialize());
		finalHashtable.Add("boosterLongerMatch", boosterLongerMatch.Serialize());
		finalHashtable.Add("boosterExplodeColorAtEnd", boosterExplodeColorAtEnd.Serialize());

		// Sub-keys are built as "tier" plus the tier value, so a tier of 2 gives "tier2". Two
		// entries with the same tier produce the same key, and Add throws ArgumentException.
		Hashtable superBlocksTierProbabilitiesAsHashtable = new Hashtable();
		foreach(SuperBlocksTierProbability prob in superBlocksTiersProbabilities){
			superBlocksTierProbabilitiesAsHashtable.Add("tier" + prob.tier, prob.Serialize());
		}

		finalHashtable.Add("superBlocksTiersProbabilities", superBlocksTierProbabilitiesAsHashtable);

		// Sub-keys are "experienceConfig" plus minLevel converted to text, so a minLevel of 5
		// gives "experienceConfig5". Two configs with the same minLevel collide and Add throws.
		Hashtable experienceConfigsAsHashtable = new Hashtable();
		foreach(ExperienceConfig config in experienceConfigs){
			experienceConfigsAsHashtable.Add("experienceConfig" + config.minLevel, config.Serialize());
		}

		finalHashtable.Add("experienceConfigs", experienceConfigsAsHashtable);

		// Strings are copied one by one into an ArrayList, the list type that Deserialize checks
		// for when it reads tips back.
		ArrayList tipsArraylist = new ArrayList();
		foreach(string tip in tips){
			tipsArraylist.Add(tip);
		}
		finalHashtable.Add("tips", tipsArraylist);

		ArrayList fbPromoTextsArraylist = new ArrayList();
		foreach(string promoText in fbPromoTexts){
			fbPromoTextsArraylist.Add(promoText);
		}
		finalHashtable.Add("fbPromoTexts", fbPromoTextsArraylist);

		// Unlike the tiers and experience configs, the remaining object arrays go into ordered
		// ArrayLists, so their element order survives a round trip.
		ArrayList levelUpBonusesArrayList = new ArrayList();
		foreach(LevelUpBonus bonus in levelUpBonuses){
			levelUpBonusesArrayList.Add(bonus.Serialize());
		}
		finalHashtable.Add("levelUpBonuses", levelUpBonusesArrayList);

		ArrayList iapConfigsArrayList = new ArrayList();
		foreach(IAPConfig iapConfig in iapConfigs){
			iapConfigsArrayList.Add(iapConfig.Serialize());
		}
		finalHashtable.Add("iapConfigs", iapConfigsArrayList);

		ArrayList inGameCoinItemsArrayList = new ArrayList();
		foreach(InGameCoinItem item in inGameCoinItems){
			inGameCoinItemsArrayList.Add(item.Serialize());
		}
		finalHashtable.Add("inGameCoinItems", inGameCoinItemsArrayList);

		return finalHashtable;
	}

	/// <summary>
	/// Returns false only for a null table; otherwise it returns true. Each key is optional. A
	/// missing key leaves the current field value untouched, so this method can overlay a partial
	/// table onto existing settings.
	/// </summary>
	public bool Deserialize(Hashtable ht) {
		if(ht == null)
		{
			return(false);
		}
		// Calling ToString on a stored value that is null would throw, so a key that is present
		// must carry a non-null value.
		if(ht.ContainsKey("settingsCellKey"))
		{
			settingsCellKey = ht["settingsCellKey"].ToString();
		}

		if(ht.ContainsKey("gameSessionLength"))
		{
			// TryParse writes 0 to the field when parsing fails, so a malformed value resets the
			// field instead of keeping its old value. For the int fields, a stored 3.0 becomes the
			// text "3" and parses, while 3.5 becomes "3.5", fails, and leaves 0.
			float.TryParse(ht["gameSessionLength"].ToString(), out gameSessionLength);
		}

		if(ht.ContainsKey("batchSize"))
		{
			int.TryParse(ht["batchSize"].ToString(), out batchSize);
		}

		if(ht.ContainsKey("firstInstallStartEnergy"))
		{
			int.TryParse(ht["firstInstallStartEnergy"].ToString(), out firstInstallStartEnergy);
		}

		if(ht.ContainsKey("maxGeneratedEnergy"))
		{
			int.TryParse(ht["maxGeneratedEnergy"].ToString(), out maxGeneratedEnergy);
		}

		if(ht.ContainsKey("energyRegenTimeInSeconds"))
		{
			float.TryParse(ht["energyRegenTimeInSeconds"].ToString(), out energyRegenTimeInSeconds);
		}

		if(ht.ContainsKey("energyRegenAmount"))
		{
			int.TryParse(ht["energyRegenAmount"].ToString(), out energyRegenAmount);
		}

		if(ht.ContainsKey("gameEnergyCost"))
		{
			int.TryParse(ht["gameEnergyCost"].ToString(), out gameEnergyCost);
		}

		if(ht.ContainsKey("baseScore"))
		{
			float.TryParse(ht["baseScore"].ToString(), out baseScore);
		}

		if(ht.ContainsKey("perfectBaseScore"))
		{
			float.TryParse(ht["perfectBaseScore"].ToString(), out perfectBaseScore);
		}

		if(ht.ContainsKey("extraScoreMultiplierPerBlock"))
		{
			float.TryParse(ht["extraScoreMultiplierPerBlock"].ToString(), out extraScoreMultiplierPerBlock);
		}

		if(ht.ContainsKey("fbDialogSendGiftTitle"))
		{
			fbDialogSendGiftTitle = ht["fbDialogSendGiftTitle"].ToString();
		}

		if(ht.ContainsKey("fbDialogSendGiftMessage"))
		{
			fbDialogSendGiftMessage = ht["fbDialogSendGiftMessage"].ToString();
		}

		if(ht.ContainsKey("fbDialogInviteFriendTitle"))
		{
			fbDialogInviteFriendTitle = ht["fbDialogInviteFriendTitle"].ToString();
		}

		if(ht.ContainsKey("fbDialogInviteFriendMessage"))
		{
			fbDialogInviteFriendMessage = ht["fbDialogInviteFriendMessage"].ToString();
		}

		if(ht.ContainsKey("scoreToCoinsMultiplier"))
		{
			float.TryParse(ht["scoreToCoinsMultiplier"].ToString(), out scoreToCoinsMultiplier);
		}

		if(ht.ContainsKey("maxClockBarBaseValue"))
		{
			float.TryParse(ht["maxClockBarBaseValue"].ToString(), out maxClockBarBaseValue);
		}

		if(ht.ContainsKey("levelClockBarIncrease"))
		{
			float.TryParse(ht["levelClockBarIncrease"].ToString(), out levelClockBarIncrease);
		}

		if(ht.ContainsKey("extraTimeOnClockPowerup"))
		{
			float.TryParse(ht["extraTimeOnClockPowerup"].ToString(), out extraTimeOnClockPowerup);
		}

		if(ht.ContainsKey("maxMultiplierBarBaseValue"))
		{
			float.TryParse(ht["maxMultiplierBarBaseValue"].ToString(), out maxMultiplierBarBaseValue);
		}

		if(ht.ContainsKey("multiplierClockBarIncrease"))
		{
			float.TryParse(ht["multiplierClockBarIncrease"].ToString(), out multiplierClockBarIncrease);
		}

		// The booster is replaced by a new instance, so any booster field missing from the nested
		// table ends up at its type default rather than at its previous value. A nested value that
		// is not a Hashtable makes the cast throw InvalidCastException.
		if(ht.ContainsKey("boosterStartWithBombs")){
			BoosterStartWithBombs b = new BoosterStartWithBombs();
			b.Deserialize((Hashtable)ht["boosterStartWithBombs"]);
			boosterStartWithBombs = b;
		}

		if(ht.ContainsKey("boosterFinalBang")){
			BoosterFinalBang b = new BoosterFinalBang();
			b.Deserialize((Hashtable)ht["boosterFinalBang"]);
			boosterFinalBang = b;
		}

		if(ht.ContainsKey("boosterExtraTime")){
			BoosterExtraTime b = new BoosterExtraTime();
			b.Deserialize((Hashtable)ht["boosterExtraTime"]);
			boosterExtraTime = b;
		}

		if(ht.ContainsKey("boosterStartWithMultiplier")){
			BoosterStartWithMultiplier b = new BoosterStartWithMultiplier();
			b.Deserialize((Hashtable)ht["boosterStartWithMultiplier"]);
			boosterStartWithMultiplier = b;
		}

		if(ht.ContainsKey("boosterLongerMatch")){
			BoosterLongerMatch b = new BoosterLongerMatch();
			b.Deserialize((Hashtable)ht["boosterLongerMatch"]);
			boosterLongerMatch = b;
		}

		if(ht.ContainsKey("boosterExplodeColorAtEnd")){
			BoosterExplodeColorAtEnd b = new BoosterExplodeColorAtEnd();
			b.Deserialize((Hashtable)ht["boosterExplodeColorAtEnd"]);
			boosterExplodeColorAtEnd = b;
		}

		// The sub-keys such as "tier2" are ignored. Only the entry values are deserialized, in
		// Hashtable enumeration order. Every value must be a Hashtable, or the cast throws.
		if(ht.ContainsKey("superBlocksTiersProbabilities")){
			Hashtable superBlocksTierProbabilitiesAsHashtable = (Hashtable)ht["superBlocksTiersProbabilities"];
			List<SuperBlocksTierProbability> l = new List<SuperBlocksTierProbability>();
			foreach(DictionaryEntry entry in superBlocksTierProbabilitiesAsHashtable){
				SuperBlocksTierProbability s = new SuperBlocksTierProbability();
				Hashtable sht = (Hashtable)entry.Value;
				s.Deserialize(sht);
				l.Add(s);
			}
			superBlocksTiersProbabilities = l.ToArray();
		}

		if(ht.ContainsKey("experienceConfigs")){
			Hashtable experienceConfigsAsHashtable = (Hashtable)ht["experienceConfigs"];
			List<ExperienceConfig> l = new List<ExperienceConfig>();
			foreach(DictionaryEntry entry in experienceConfigsAsHashtable){
				ExperienceConfig s = new ExperienceConfig();
				Hashtable sht = (Hashtable)entry.Value;
				s.Deserialize(sht);
				l.Add(s);
			}
			experienceConfigs = l.ToArray();
		}

		// The exact type check skips the key silently when the value is not an ArrayList,
		// including a subclass of ArrayList, and the old tips stay in place. Each element is cast
		// to string as the foreach runs, so a non-string element throws InvalidCastException.
		if(ht.ContainsKey("tips") && ht["tips"].GetType() == typeof(ArrayList)){
			ArrayList tipsArrayList = (ArrayList)ht["tips"];
			List<string> l = new List<string>();
			foreach(string tip in tipsArrayList){
				l.Add(tip);
			}
			tips = l.ToArray();
		}

		if(ht.ContainsKey("fbPromoTexts") && ht["fbPromoTexts"].GetType() == typeof(ArrayList)){
			ArrayList fbPromoTextsArrayList = (ArrayList)ht["fbPromoTexts"];
			List<string> l = new List<string>();
			foreach(string promoText in fbPromoTextsArrayList){
				l.Add(promoText);
			}
			fbPromoTexts = l.ToArray();
		}
		// Each element must be a Hashtable. LevelUpBonus is built through its Hashtable
		// constructor rather than by calling Deserialize separately.
		if(ht.ContainsKey("levelUpBonuses") && ht["levelUpBonuses"].GetType() == typeof(ArrayList)){
			ArrayList levelUpBonusesArrayList = (ArrayList)ht["levelUpBonuses"];
			List<LevelUpBonus> l = new List<LevelUpBonus>();
			foreach(Hashtable levelBonus in levelUpBonusesArrayList){
				LevelUpBonus bonus = new LevelUpBonus(levelBonus);
				l.Add(bonus);
			}
			levelUpBonuses = l.ToArray();
		}
		// Every IAP entry is built from a new IAPConfig, so fields absent from an entry keep the
		// class's initial values.
		if(ht.ContainsKey("iapConfigs") && ht["iapConfigs"].GetType() == typeof(ArrayList)){
			ArrayList levelUpBonusesArrayList = (ArrayList)ht["iapConfigs"];
			List<IAPConfig> l = new List<IAPConfig>();
			foreach(Hashtable iapConfig in levelUpBonusesArrayList){
				IAPConfig bonus = new IAPConfig();
				bonus.Deserialize(iapConfig);
				l.Add(bonus);
			}
			iapConfigs = l.ToArray();
		}
		if(ht.ContainsKey("inGameCoinItems") && ht["inGameCoinItems"].GetType() == typeof(ArrayList)){
			ArrayList inGameCoinItemsArrayList = (ArrayList)ht["inGameCoinItems"];
			List<InGameCoinItem> l = new List<InGameCoinItem>();
			foreach(Hashtable itemHashtable in inGameCoinItemsArrayList){
				InGameCoinItem item = new InGameCoinItem();
				item.Deserialize(itemHashtable);
				l.Add(item);
			}
			inGameCoinItems = l.ToArray();
		}
		return(true);
	}
}

[System.Serializable]
public class LevelUpBonus {
	public int level;
	public double coins;
	public double diamonds;
	public double scoreBonus;
	/// <summary>
	/// The table must be non-null, since Deserialize calls ContainsKey on it straight away.
	/// </summary>
	public LevelUpBonus(Hashtable ht){
		Deserialize(ht);
	}
	public Hashtable Serialize() {
		Hashtable result = new Hashtable();
		result.Add("level", level);
		result.Add("coins", coins);
		result.Add("diamonds", diamonds);
		result.Add("scoreBonus", scoreBonus);
		return(result);
	}
	
	public void Deserialize(Hashtable ht) {
		if(ht.ContainsKey("level"))
		{
			// A failed parse sets the field to 0. A level sent as "4.0" fails int parsing and
			// becomes 0, not 4.
			int.TryParse(ht["level"].ToString(), out level);
		}
		if(ht.ContainsKey("coins"))
		{
			double.TryParse(ht["coins"].ToString(), out coins);
		}
		if(ht.ContainsKey("diamonds"))
		{
			double.TryParse(ht["diamonds"].ToString(), out diamonds);
		}
		if(ht.ContainsKey("scoreBonus"))
		{
			double.TryParse(ht["scoreBonus"].ToString(), out scoreBonus);
		}
	}
}
[System.Serializable]
public class IAPConfig {
	public string name;
	public string description;
	public string category;
	/// <summary>
	/// Starts as an empty table, so Serialize never adds a null payload unless one is assigned
	/// later.
	/// </summary>
	public Hashtable payload = new Hashtable();
	public string storeProductIdentifier;
	public string defaultPrice;
	public double saveBonus;
	public string defaultPayloadType;
	public string defaultPayloadAmount;
	public bool consumable;
	public string __DEBUG_payload;
	
	public IAPConfig(){
	}
	public Hashtable Serialize() {
		Hashtable result = new Hashtable();
		result.Add("name", name);
		result.Add("description", description);
		result.Add("category", category);
		// The payload Hashtable is added by reference, so changes made through the returned table
		// also change this object's payload.
		result.Add("payload", payload);
		result.Add("storeProductIdentifier", storeProductIdentifier);
		result.Add("defaultPrice", defaultPrice);
		result.Add("saveBonus", saveBonus);
		// Written as the text "True" or "False", which bool.TryParse accepts when the value is
		// read back in Deserialize.
		result.Add("consumable", consumable.ToString());
		
		return(result);
	}
	
	public void Deserialize(Hashtable ht) {
		if(ht.ContainsKey("name"))
		{
			name = ht["name"].ToString();
		}
		if(ht.ContainsKey("description"))
		{
			description = ht["description"].ToString();
		}
		if(ht.ContainsKey("category"))
		{
			category = ht["category"].ToString();
		}
		if(ht.ContainsKey("payload"))
		{
			// Keeps a reference to the incoming table rather than a copy. A payload value that is
			// not a Hashtable throws InvalidCastException.
			payload = (Hashtable)ht["payload"];
			// Stores the toJson result of the payload, refreshed only when a payload key is read.
			__DEBUG_payload = payload.toJson();
		}
		if(ht.ContainsKey("storeProductIdentifier"))
		{
			storeProductIdentifier = ht["storeProductIdentifier"].ToString();
		}
		if(ht.ContainsKey("defaultPrice"))
		{
			defaultPrice = ht["defaultPrice"].ToString();
		}
		if(ht.ContainsKey("saveBonus"))
		{
			double.TryParse(ht["saveBonus"].ToString(), out saveBonus);
		}
		if(ht.ContainsKey("consumable"))
		{
			// Any text other than a case-insensitive "true" or "false" leaves consumable false.
			bool.TryParse(ht["consumable"].ToString(), out consumable);
		}
	}
}
[System.Serializable]
public class InGameCoinItem {
	public string name;
	public string description;
	public string category;
	public Hashtable payload = new Hashtable();
	public string productIdentifier;
	public int cost;
	public string defaultPayloadAmount;
	public bool consumable;
	public string __DEBUG_payload;
	
	public InGameCoinItem(){
	}
	public Hashtable Serialize() {
		Hashtable result = new Hashtable();
		result.Add("name", name);
		result.Add("description", description);
		result.Add("category", category);
		// Cost goes out as a raw int and comes back through int.TryParse. A fractional or
		// non-numeric value reads back as 0.
		result.Add("cost", cost);
		result.Add("payload", payload);
		result.Add("productIdentifier", productIdentifier);
		result.Add("consumable", consumable.ToString());
		
		return(result);
	}
	
	public void Deserialize(Hashtable ht) {
		if(ht.ContainsKey("name"))
		{
			name = ht["name"].ToString();
		}
		if(ht.ContainsKey("description"))
		{
			description = ht["description"].ToString();
		}
		if(ht.ContainsKey("category"))
		{
			category = ht["category"].ToString();
		}
		if(ht.ContainsKey("cost"))
		{
			int.TryParse(ht["cost"].ToString(), out cost);
		}
		if(ht.ContainsKey("payload"))
		{
			// As in IAPConfig, the incoming payload table is shared by reference and must be a
			// Hashtable.
			payload = (Hashtable)ht["payload"];
			__DEBUG_payload = payload.toJson();
		}
		if(ht.ContainsKey("productIdentifier"))
		{
			productIdentifier = ht["productIdentifier"].ToString();
		}
		if(ht.ContainsKey("consumable"))
		{
			bool.TryParse(ht["consumable"].ToString(), out consumable);
		}
	}
}
[System.Serializable]
public class FBMetaItemLink {

	public string id;
	public string link;

	public FBMetaItemLink(){
	}
	public Hashtable Serialize() {
		Hashtable result = new Hashtable();
		result.Add("id", id);
		result.Add("link", link);
		return(result);
	}

	public void Deserialize(Hashtable ht) {
		if(ht.ContainsKey("id"))
		{
			id = ht["id"].ToString();
		}
		if(ht.ContainsKey("link"))
		{
			link = ht["link"].ToString();
		}
	}
}
[System.Serializable]
public class ExperienceConfig {
	public double minLevel;
	public float baseXp;
	public float baseXPOnLevelModifier;
	public float scoreToXpModifier;
	public float aValue;
	public float aPow;
	public float bValue;
	public float bPow;
	public float cValue;
	public float cPow;

	public ExperienceConfig(){

	}
	
	/// <summary>
	/// Every field is written as text using the current culture's number format. Deserialize parses
	/// it back with that same culture.
	/// </summary>
	public Hashtable Serialize() {
		Hashtable finalHashtable = new Hashtable();
		finalHashtable.Add("minLevel", minLevel.ToString());
		finalHashtable.Add("baseXp", baseXp.ToString());
		finalHashtable.Add("baseXPOnLevelModifier", baseXPOnLevelModifier.ToString());
		finalHashtable.Add("scoreToXpModifier", scoreToXpModifier.ToString());

		finalHashtable.Add("aValue", aValue.ToString());
		finalHashtable.Add("aPow", aPow.ToString());
		finalHashtable.Add("bValue", bValue.ToString());
		finalHashtable.Add("bPow", bPow.ToString());
		finalHashtable.Add("cValue", cValue.ToString());
		finalHashtable.Add("cPow", cPow.ToString());
		return finalHashtable;
	}
	
	public void Deserialize(Hashtable ht) {
		if(ht.ContainsKey("minLevel"))
		{
			double.TryParse(ht["minLevel"].ToString(), out minLevel);
		}
		
		if(ht.ContainsKey("baseXp"))
		{
			float.TryParse(ht["baseXp"].ToString(), out baseXp);
		}
		
		if(ht.ContainsKey("baseXPOnLevelModifier"))
		{
			float.TryParse(ht["baseXPOnLevelModifier"].ToString(), out baseXPOnLevelModifier);
		}
		
		if(ht.ContainsKey("scoreToXpModifier"))
		{
			float.TryParse(ht["scoreToXpModifier"].ToString(), out scoreToXpModifier);
		}

		if(ht.ContainsKey("aValue"))
		{
			float.TryParse(ht["aValue"].ToString(), out aValue);
		}

		if(ht.ContainsKey("aPow"))
		{
			float.TryParse(ht["aPow"].ToString(), out aPow);
		}

		if(ht.ContainsKey("bValue"))
		{
			float.TryParse(ht["bValue"].ToString(), out bValue);
		}

		if(ht.ContainsKey("bPow"))
		{
			float.TryParse(ht["bPow"].ToString(), out bPow);
		}

		if(ht.ContainsKey("cValue"))
		{
			float.TryParse(ht["cValue"].ToString(), out cValue);
		}

		if(ht.ContainsKey("cPow"))
		{
			float.TryParse(ht["cPow"].ToString(), out cPow);
		}
	}

	/// <summary>
	/// Converts a score into fractional level progress. The XP needed for the next level is a sum
	/// of three power terms of the floored level, and the score's XP is divided by it. For example,
	/// with aValue 100, aPow 1, bValue and cValue 0, and currentLevel 3.6, the floored level is 3
	/// and the XP needed is 300. With baseXp 10, baseXPOnLevelModifier 2, scoreToXpModifier 0.01
	/// and score 1000, the XP earned is 27.2, giving a gain of about 0.0907.
	/// </summary>
	public double GetLevelGain(double currentLevel, int score){
		// Only the power terms use the floored level. GetXPForScore receives the unfloored
		// currentLevel.
		int truncateLevel = (int)System.Math.Floor(currentLevel);
		float xpForNextLevelToUnlock = aValue * Mathf.Pow(truncateLevel, aPow) + bValue * Mathf.Pow(truncateLevel, bPow) + cValue * Mathf.Pow(truncateLevel, cPow);
		// Float division never throws here. If the three terms sum to 0, the result is Infinity
		// and the returned gain is infinite, or NaN when the earned XP is also 0.
		float levelGainForOneXp = 1f / xpForNextLevelToUnlock;
		float xpForScore = GetXPForScore(currentLevel, score);

		float levelGainForScorePlayed = xpForScore * levelGainForOneXp;

		return levelGainForScorePlayed;
	}

	/// <summary>
	/// XP equals baseXp plus currentLevel times baseXPOnLevelModifier plus score times
	/// scoreToXpModifier. With the values from the example above, that is 10 + 7.2 + 10 = 27.2.
	/// </summary>
	public float GetXPForScore(double currentLevel, int score){
		float xpGainForLevel = baseXp + (float)(currentLevel * baseXPOnLevelModifier);
		float xpGainTotal = score * scoreToXpModifier + xpGainForLevel;
		return xpGainTotal;
	}
}

[System.Serializable]
public class BoosterStartWithBombs {
	public int cost;
	public int levelRequirement;
	public string title;
	public string description;
	public BlockType bombType;
	public int numberOfBombs;
	
	public BoosterStartWithBombs(){
		
	}
	public Hashtable Serialize() {
		Hashtable result = new Hashtable();
		result.Add("cost", cost);
		result.Add("levelRequirement", levelRequirement);
		result.Add("title", title);
		result.Add("description", description);
		// The enum is written as its ToString text and read back through
		// Blocks.GetBlockTypeFromString, so both sides must agree on that text form.
		result.Add("bombType", bombType.ToString());
		result.Add("numberOfBombs", numberOfBombs);
		return(result);
	}
	
	public void Deserialize(Hashtable ht) {
		if(ht.ContainsKey("cost"))
		{
			int.TryParse(ht["cost"].ToString(), out cost);
		}
		if(ht.ContainsKey("levelRequirement"))
		{
			int.TryParse(ht["levelRequirement"].ToString(), out levelRequirement);
		}
		if(ht.ContainsKey("title"))
		{
			title = ht["title"].ToString();
		}
		if(ht.ContainsKey("description"))
		{
			description = ht["description"].ToString();
		}
		if(ht.ContainsKey("bombType"))
		{
			bombType = Blocks.GetBlockTypeFromString(ht["bombType"].ToString());
		}
		if(ht.ContainsKey("numberOfBombs"))
		{
			int.TryParse(ht["numberOfBombs"].ToString(), out numberOfBombs);
		}
	}
}

[System.Serializable]
public class BoosterFinalBang {
	public int cost;
	public int levelRequirement;
	public string title;
	public string description;
	public bool chain;

	public BoosterFinalBang(){

	}
	public Hashtable Serialize() {
		Hashtable result = new Hashtable();
		result.Add("cost", cost);
		result.Add("levelRequirement", levelRequirement);
		result.Add("title", title);
		result.Add("description", description);
		// The flag is added as a raw bool. Deserialize reads it with ToString and bool.TryParse,
		// so either a bool or the text "true" or "false" is accepted.
		result.Add("chain", chain);
		return(result);
	}
	
	public void Deserialize(Hashtable ht) {
		if(ht.ContainsKey("cost"))
		{
			int.TryParse(ht["cost"].ToString(), out cost);
		}
		if(ht.ContainsKey("levelRequirement"))
		{
			int.TryParse(ht["levelRequirement"].ToString(), out levelRequirement);
		}
		if(ht.ContainsKey("title"))
		{
			title = ht["title"].ToString();
		}
		if(ht.ContainsKey("description"))
		{
			description = ht["description"].ToString();
		}
		if(ht.ContainsKey("chain"))
		{
			bool.TryParse(ht["chain"].ToString(), out chain);
		}
	}
}
[System.Serializable]
public class BoosterExtraTime {
	public int cost;
	public int levelRequirement;
	public string title;
	public string description;
	public int extraTimeGivenOnClocks;
	
	public BoosterExtraTime(){
		
	}
	public Hashtable Serialize() {
		Hashtable result = new Hashtable();
		result.Add("cost", cost);
		result.Add("levelRequirement", levelRequirement);
		result.Add("title", title);
		result.Add("description", description);
		result.Add("extraTimeGivenOnClocks", extraTimeGivenOnClocks);
		return(result);
	}
	
	public void Deserialize(Hashtable ht) {
		if(ht.ContainsKey("cost"))
		{
			int.TryParse(ht["cost"].ToString(), out cost);
		}
		if(ht.ContainsKey("levelRequirement"))
		{
			int.TryParse(ht["levelRequirement"].ToString(), out levelRequirement);
		}
		if(ht.ContainsKey("title"))
		{
			title = ht["title"].ToString();
		}
		if(ht.ContainsKey("description"))
		{
			description = ht["description"].ToString();
		}
		if(ht.ContainsKey("extraTimeGivenOnClocks"))
		{
			int.TryParse(ht["extraTimeGivenOnClocks"].ToString(), out extraTimeGivenOnClocks);
		}
	}
}
[System.Serializable]
public class BoosterExplodeColorAtEnd {
	public int cost;
	public int levelRequirement;
	public string title;
	public string description;
	
	public BoosterExplodeColorAtEnd(){
		
	}
	public Hashtable Serialize() {
		Hashtable result = new Hashtable();
		result.Add("cost", cost);
		result.Add("levelRequirement", levelRequirement);
		result.Add("title", title);
		result.Add("description", description);
		return(result);
	}
	
	public void Deserialize(Hashtable ht) {
		if(ht.ContainsKey("cost"))
		{
			int.TryParse(ht["cost"].ToString(), out cost);
		}
		if(ht.ContainsKey("levelRequirement"))
		{
			int.TryParse(ht["levelRequirement"].ToString(), out levelRequirement);
		}
		if(ht.ContainsKey("title"))
		{
			title = ht["title"].ToString();
		}
		if(ht.ContainsKey("description"))
		{
			description = ht["description"].ToString();
		}
	}
}
[System.Serializable]
public class BoosterLongerMatch {
	public int cost;
	public int levelRequirement;
	public string title;
	public string description;
	public int extraTime;
	
	public BoosterLongerMatch(){
		
	}
	public Hashtable Serialize() {
		Hashtable result = new Hashtable();
		result.Add("cost", cost);
		result.Add("levelRequirement", levelRequirement);
		result.Add("title", title);
		result.Add("description", description);
		result.Add("extraTime", extraTime);
		return(result);
	}
	
	public void Deserialize(Hashtable ht) {
		if(ht.ContainsKey("cost"))
		{
			int.TryParse(ht["cost"].ToString(), out cost);
		}
		if(ht.ContainsKey("levelRequirement"))
		{
			int.TryParse(ht["levelRequirement"].ToString(), out levelRequirement);
		}
		if(ht.ContainsKey("title"))
		{
			title = ht["title"].ToString();
		}
		if(ht.ContainsKey("description"))
		{
			description = ht["description"].ToString();
		}
		if(ht.ContainsKey("extraTime"))
		{
			int.TryParse(ht["extraTime"].ToString(), out extraTime);
		}
	}
}

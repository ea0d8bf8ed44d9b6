/*
 * Builds a player profile from a Hashtable, keeping each field's default when its key is missing,
 * and writes it back into a Hashtable. Medals are filtered to ranks 1 to 3, and currencies are
 * filled through AddCurrencyToProfile with a default for each currency. Scores and the fake flag
 * are written as strings that the reader parses back, and medals are written as doubles that the
 * reader unboxes.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class BribetiaProfileObject : IHashable {
	public string name = string.Empty;
	public int highscore;
	public int weekScore;
	public string image = string.Empty;
	public bool fake;
	public int[] medals = new int[0];
	public int sessionsPlayed;
	public string facebookId = string.Empty;
	public Dictionary<string, double> currencies = new Dictionary<string, double>();
	public ArrayList inventory = new ArrayList();

	private BribetiaProfileObject() { }
	
	public static BribetiaProfileObject CreateEmpty() {
		return new BribetiaProfileObject();
	}
	
	public static BribetiaProfileObject CreateFromHashtable(Hashtable ht) {
		BribetiaProfileObject profileObject = new BribetiaProfileObject();
		
		if (ht.ContainsKey("name")) {
			profileObject.name = ht["name"].ToString();
		}
		if (ht.ContainsKey("highscore")) {
			int.TryParse(ht["highscore"].ToString(), out profileObject.highscore);
		}
		// The score key fills weekScore.
		if (ht.ContainsKey("score")) {
			int.TryParse(ht["score"].ToString(), out profileObject.weekScore);
		}
		if (ht.ContainsKey("image")) {
			profileObject.image = ht["image"].ToString();	
		}
		if (ht.ContainsKey("fake")) {
			bool.TryParse(ht["fake"].ToString(), out profileObject.fake);
		}	
		List<int> medalsList = new List<int>();
		if (ht.ContainsKey("medals")) {
			ArrayList arrayMedals = ((ArrayList)ht["medals"]);
			if (arrayMedals == null) {
				arrayMedals = new ArrayList();
			}
			// Each element is unboxed as double, so boxed ints would throw. Values are truncated
			// and only 1, 2 or 3 are kept, so [1.0, 2.0, 5.0, 1.0] gives {1, 2, 1}.
			foreach (double number in arrayMedals) {
				int medal = (int)number;
				if (medal == 1 || medal == 2 || medal == 3) {
					medalsList.Add(medal);
				}
			}
		}
		// Assigned even without a medals key, which leaves an empty array.
		profileObject.medals = medalsList.ToArray();
		if (ht.ContainsKey("facebook_id")) {
			profileObject.facebookId = ht["facebook_id"].ToString();
		}
		if (ht.ContainsKey("inventory")) {
			profileObject.inventory = ((ArrayList)ht["inventory"]);
			if (profileObject.inventory == null) {
				profileObject.inventory = new ArrayList();
			}
		}
		// Without a currencies key the dictionary stays empty; with it, Level defaults to 1 and
		// the other three default to 0.
		if (ht.ContainsKey("currencies")) {
			Hashtable hashCurr = (Hashtable)ht["currencies"];
			
			profileObject.AddCurrencyToProfile(Currencies.GetCurrencyKeyFromType(Currencies.Currency.Coins), hashCurr, 0d);
			profileObject.AddCurrencyToProfile(Currencies.GetCurrencyKeyFromType(Currencies.Currency.Diamonds), hashCurr, 0d);
			profileObject.AddCurrencyToProfile(Currencies.GetCurrencyKeyFromType(Currencies.Currency.Energy), hashCurr, 0d);
			profileObject.AddCurrencyToProfile(Currencies.GetCurrencyKeyFromType(Currencies.Currency.Level), hashCurr, 1d);
		}
		
		if (ht.ContainsKey("sessions_played")) {
			int.TryParse(ht["sessions_played"].ToString(), out profileObject.sessionsPlayed);
		}
		
		return profileObject;
	}
	
	/// <summary>
	/// Counts medals equal to rank; with medals {1, 2, 1}, rank 1 gives 2 and rank 3 gives 0.
	/// </summary>
	public int GetMedalsOfRank(int rank) {
		int nMedals = 0;
		foreach (int medal in medals) {
			if (medal == rank) {
				nMedals++;
			}
		}
		
		return nMedals;
	}

	private void AddCurrencyToProfile(string currencyKey, Hashtable ht, double defaultValue) {
		if (ht.ContainsKey(currencyKey)) {
				// The value is unboxed as double, so a stored int or string throws
				// InvalidCastException.
				double currency = (double)ht[currencyKey];
				// Add would throw on a repeated key, but each key is added only once per new
				// profile.
				currencies.Add(currencyKey, currency);
		} else {
			// A missing key takes its default, so currencies always holds every currency.
			currencies.Add(currencyKey, defaultValue);
		}
	}
	
	public Hashtable GetHashtable() {
		Hashtable ht = new Hashtable();
		
		ht.Add("name", this.name);
		ht.Add("highscore", this.highscore.ToString());
		ht.Add("score", this.weekScore.ToString());
		ht.Add("image", this.image);
		ht.Add("fake", this.fake.ToString());
		
		ArrayList medalsAL = new ArrayList();
		foreach (int medal in this.medals) {
			medalsAL.Add((double)medal);
		}
		ht.Add("medals", medalsAL);
		ht.Add("facebook_id", this.facebookId);

		Hashtable currenciesHt = new Hashtable();
		foreach (KeyValuePair<string, double> pair in this.currencies) {
			currenciesHt.Add(pair.Key, pair.Value);
		}
		ht.Add("currencies", currenciesHt);
		// inventory is not written, so it does not survive a round trip through this Hashtable.
		ht.Add("sessions_played", this.sessionsPlayed);
		
		return ht;
	}
}

/*
 * Converts currency kinds to and from their lowercase string keys, and carries one currency amount
 * that is read from and written to a Hashtable. CreateFromHashtable and GetHashtable use the same
 * two keys, "currency" and "transaction", so a value written by one can be read back by the other.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Currencies available in Bribetia
/// </summary>
public class Currencies {
	public enum Currency
	{
		Unknown,
		Coins,
		Energy,
		Level,
		SessionsPlayed,
		Diamonds
	}

	private const string COINS_KEY = "coins";
	private const string DIAMONDS_KEY = "diamonds";
	private const string ENERGY_KEY = "energy";
	private const string LEVEL_KEY = "level";
	private const string SESSIONS_PLAYED_KEY = "sessions_played";



	
	/// <summary>
	/// Matching is exact and case-sensitive, so any other string, including null, falls through to
	/// Unknown.
	/// </summary>
	public static Currencies.Currency GetCurrencyFromString(string str) {
		switch (str) {
			case COINS_KEY:
			return Currencies.Currency.Coins;
			case DIAMONDS_KEY:
			return Currencies.Currency.Diamonds;
			case ENERGY_KEY:
			return Currencies.Currency.Energy;
			case LEVEL_KEY:
			return Currencies.Currency.Level;
			case SESSIONS_PLAYED_KEY:
			return Currencies.Currency.SessionsPlayed;
		}
		return Currencies.Currency.Unknown;
	} 	
	
	public static string GetCurrencyKeyFromType(Currencies.Currency currencyType) {
		switch (currencyType) {
			case Currencies.Currency.Coins:
			return COINS_KEY;
			case Currencies.Currency.Diamonds:
			return DIAMONDS_KEY;
			case Currencies.Currency.Energy:
			return ENERGY_KEY;
			case Currencies.Currency.Level:
			return LEVEL_KEY;
			case Currencies.Currency.SessionsPlayed:
			return SESSIONS_PLAYED_KEY;
		}
		// Unknown gives "unknown", which GetCurrencyFromString does not match, so it still reads
		// back as Unknown.
		return "unknown";
	}
}

public class BribetiaCurrencyObject : IHashable {
	public Currencies.Currency currency;
	public double transaction;
	
	public BribetiaCurrencyObject(Currencies.Currency currency, double transaction) {
		this.currency = currency;
		this.transaction = transaction;
	}
	
	public static BribetiaCurrencyObject CreateFromHashtable(Hashtable ht) {
		Currencies.Currency currency = Currencies.Currency.Unknown;
		if (ht.ContainsKey("currency")) {
			currency = Currencies.GetCurrencyFromString(ht["currency"].ToString());
		}

		double transaction = 0.0;
		if (ht.ContainsKey("transaction")) {
			// A value that fails to parse leaves transaction at 0, because TryParse sets its out
			// argument to zero on failure.
			double.TryParse(ht["transaction"].ToString(), out transaction);
		}
		
		return new BribetiaCurrencyObject(currency, transaction);
	}

	public static IList<BribetiaCurrencyObject> CreateCurrenciesFromArrayList(ArrayList list) {
		List<BribetiaCurrencyObject> currencies = new List<BribetiaCurrencyObject>();
		
		// Each element is cast to Hashtable, so any other element type throws, and a null list
		// throws here as well.
		foreach (Hashtable ht in list) {
			currencies.Add(BribetiaCurrencyObject.CreateFromHashtable(ht));
		}
		
		return currencies;
	}
	
	public Hashtable GetHashtable() {
		Hashtable h = new Hashtable();
		
		h.Add("currency", Currencies.GetCurrencyKeyFromType(currency));
		h.Add("transaction", transaction);
		
		return h;
	}
}

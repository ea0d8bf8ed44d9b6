/*
 * Holds a gift of an amount of one currency to a recipient, and converts it to and from a
 * Hashtable keyed by currency, transaction and recipient.
 */
using System.Collections;
using UnityEngine;

public class BribetiaGiftObject : IHashable {

	public Currencies.Currency currency;
	/// <summary>
	/// This is a float, while BribetiaCurrencyObject uses a double for the same key, so large or
	/// fractional amounts lose precision here.
	/// </summary>
	public float transaction;
	public string recipient;
			
	public BribetiaGiftObject(string recipient, Currencies.Currency currency, float transaction) {
		this.recipient = recipient;
		this.currency = currency;
		this.transaction = transaction;
	}
	
	public static BribetiaGiftObject CreateFromHashtable(Hashtable ht) {
		Currencies.Currency currency = Currencies.Currency.Unknown;
		if (ht.ContainsKey("currency")) {
			currency = Currencies.GetCurrencyFromString(ht["currency"].ToString());
		}
		
		// A missing recipient becomes an empty string rather than null, so GetHashtable then
		// writes an empty string.
		string recipient = string.Empty;
		if (ht.ContainsKey("recipient")) {
			recipient = ht["recipient"].ToString();
		}
		
		float transaction = 0;
		if (ht.ContainsKey("transaction")) {
			// On a parse failure, TryParse sets transaction to 0.
			float.TryParse(ht["transaction"].ToString(), out transaction);
		}
		
		return new BribetiaGiftObject(
			recipient, 
			currency, 
			transaction
		);
	}	
	
	public Hashtable GetHashtable() {
		Hashtable h = new Hashtable();
		
		h.Add("currency", Currencies.GetCurrencyKeyFromType(currency));
		// Stored as a boxed float, which the reader parses back through ToString.
		h.Add("transaction", transaction);
		h.Add("recipient", recipient);
		
		return h;
	}
}

/*
 * Plain data types for store products: StoreKitData holds display strings that default to "...",
 * and IAP describes one product with its display text, flags, payload and server data.
 */
using System.Collections;

#region Static Data

public class StoreKitData
{
	public string title = "...";
    public string description = "...";
    public string price = "...";
    public string currencySymbol = "...";
    public string currencyCode = "...";

    public string formattedPrice = "...";
}
#endregion

[System.Serializable]
public class IAP
{
	public string displayName = "...";
	public string description = "...";
	
	public string category;
	
	public Hashtable payload;
	
	// client data - technically coming from server but would be nice to verify apple stuff locally
	public bool isPurchased;
	public bool isConsumable;
	
	/// <summary>
	/// Set only by the constructor and exposed read-only through ProductIdentifier, which the
	/// Android manager uses as the store SKU.
	/// </summary>
	private string _productIdentifier;
	
	// server data
	private IAPServerData _serverData = new IAPServerData();
	public IAPServerData ServerData { get { return _serverData; } }
	
	public string ProductIdentifier {
		get {
			return _productIdentifier;
		}
	}
	
	public IAP (string productIdentifier, string displayName, string description, string category, bool consumable)
	{		
		_productIdentifier = productIdentifier;
		
		this.displayName = displayName;
		this.description = description;
		this.category = category;
		
		this.isConsumable = consumable;
	}


}

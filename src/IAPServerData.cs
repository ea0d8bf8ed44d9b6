/// <summary>
/// What the store says about a product; lastUpdate is the UTC ticks of the last update.
/// </summary>
public class IAPServerData {
	public string title = "...";
	public string description = "...";
	public string price = "...";
	public string currencySymbol = "...";
	public string currencyCode = "...";
	public string formattedPrice = "...";
	public long lastUpdate;
}

/// <summary>
/// What the store says about a product (the StoreKitData fields); lastUpdate is the UTC ticks of the last update.
/// </summary>
public class IAPServerData : StoreKitData {
	public long lastUpdate;
}

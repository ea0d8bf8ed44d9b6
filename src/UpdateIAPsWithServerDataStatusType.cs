/// <summary>
/// Outcome of updating the products with the store's data.
/// </summary>
public enum UpdateIAPsWithServerDataStatusType {
	Success,
	Failed,
	AlreadyInProgress,
	NotInitialized,
	Unknown
}

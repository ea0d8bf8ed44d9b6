/// <summary>
/// Outcome of a purchase.
/// </summary>
public enum PurchaseStatusType {
	Success,
	Failed,
	Cancelled,
	InternetUnreachable,
	VerificationFailed,
	AlreadyInProgress,
	NotInitialized,
	Unknown
}

/// <summary>
/// Outcome of restoring earlier purchases.
/// </summary>
public enum RestoreStatusType {
	Success,
	Failed,
	InternetUnreachable,
	AlreadyInProgress,
	NotInitialized,
	Unknown
}

/// <summary>
/// Outcome of setting up the store.
/// </summary>
public enum InitializeStatusType {
	Success,
	Failed,
	AlreadyInProgress,
	AlreadyInitialized,
	Unknown
}

/// <summary>
/// Outcome of a leaderboard request.
/// </summary>
public enum LeaderboardResultType {
	Success,
	Error,
	NotAuthenticated,
	AlreadyLoading
}

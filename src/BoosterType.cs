/// <summary>
/// The boosters a player can take into a match. The names are sprite states, preference keys and
/// tracking values.
/// </summary>
public enum BoosterType {
	ExtraTime,
	FinalBang,
	StartWithBombs,
	StartWithMultiplier,
	LongerMatch,
	ExplodeColorAtEnd
}

/// <summary>
/// Whether the score multiplier holds for the whole match or for one move.
/// </summary>
public enum MultiplierMode {
	GlobalMultiplier,
	SingeMoveMultiplier
}

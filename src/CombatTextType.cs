/// <summary>
/// Look of a floating combat text.
/// </summary>
public enum CombatTextType {
	Normal,
	Score
}

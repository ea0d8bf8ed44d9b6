/// <summary>
/// What removed a block: the player's match or a power-up.
/// </summary>
public enum DestroyedBy {
	Match,
	Powerup
}

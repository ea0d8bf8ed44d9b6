/// <summary>
/// The scene the player is in.
/// </summary>
public enum GameScenes {
	Menu,
	Game
}

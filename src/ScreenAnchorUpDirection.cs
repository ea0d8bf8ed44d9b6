/// <summary>
/// The world axis that is up on the screen.
/// </summary>
public enum ScreenAnchorUpDirection {
	Y,
	Z
}

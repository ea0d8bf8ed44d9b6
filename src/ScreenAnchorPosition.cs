/// <summary>
/// The nine points of the screen a ScreenAnchor can pin a transform to.
/// </summary>
public enum ScreenAnchorPosition {
	UpperLeft,
	UpperCenter,
	UpperRight,
	MiddleLeft,
	MiddleCenter,
	MiddleRight,
	BottomLeft,
	BottomCenter,
	BottomRight
}

/// <summary>
/// The z of each draw layer. The camera looks along +z, so a smaller z is drawn in front.
/// </summary>
public class ZLayerManager {
	private static ZLayerManager _current;

	public static ZLayerManager Current {
		get {
			if (_current == null) {
				_current = new ZLayerManager();
			}
			return _current;
		}
	}

	/// <summary>
	/// Blocks and their effects at 0, despawning blocks in front of them, combat texts in front of
	/// both.
	/// </summary>
	public float GetZDepth(ZLayer layer) {
		switch (layer) {
		case ZLayer.Game_CutiesDespawn:
			return -1f;
		case ZLayer.Game_CombatText:
			return -2f;
		default:
			return 0f;
		}
	}
}

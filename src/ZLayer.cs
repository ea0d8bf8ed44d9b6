/// <summary>
/// Draw layers; ZLayerManager gives the z of each.
/// </summary>
public enum ZLayer {
	Game_BlockGrid,
	Game_CutiesDespawn,
	Game_CombatText
}

/// <summary>
/// Kind of a block. The names are read from the game settings, so they are a data contract.
/// Regular and NormalGem are other names of Normal: the spawner makes Normal, the block face
/// checks Regular and the debug picker NormalGem.
/// </summary>
public enum BlockType {
	Normal = 0,
	Regular = Normal,
	NormalGem = Normal,
	TimePowerup,
	BombHorizontal,
	BombVertical,
	BombX,
	BombPlus,
	BombCircle,
	Multiplier2X,
	WildBomb
}

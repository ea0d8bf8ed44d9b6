/// <summary>
/// One block removed by the last move.
/// </summary>
public class DestroyedBlockInfo {
	public BlockColor blockColor;
	public BlockType blockType;
	public DestroyedBy destroyedBy;
}

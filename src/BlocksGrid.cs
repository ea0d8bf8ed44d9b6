/*
 * Keeps a fixed grid of coloured blocks in three structures that must stay in step: a [row, col,
 * layer] array where null means an empty cell, a block-to-cell dictionary, and a flat list of live
 * blocks. Initialize fills every cell from spawn info. After matches, DespawnBlock empties cells,
 * and FillWithNewBlocksFromTop then does three things in order: it settles the remaining blocks
 * downward, creates new blocks above the board for the gaps, and starts a coroutine that animates
 * everything with gravity. Row 0 is the top row, and world y falls as the row index rises.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BlocksGrid : MonoBehaviour {
	/// <summary>
	/// World-unit spacing between neighbouring cells, used by CalculateColorBlockPosition.
	/// </summary>
	public const float BLOCK_HEIGHT = 0.56f;
	public const float BLOCK_WIDTH = 0.557f;
	public const int ROWS = 7;
	public const int COLUMNS = 6;

	/// <summary>
	/// Only its y is used: new blocks start no lower than this height.
	/// </summary>
	public Transform newBlocksFallFromPosition;
	
	public GameObject colorBlockPrefab;
	
	/// <summary>
	/// Indexed [row, col, layer].
	/// </summary>
	private ColorBlock[,,] _colorBlocks;
	/// <summary>
	/// Reverse lookup of each block's cell; create, move and despawn update it together with the
	/// array.
	/// </summary>
	private Dictionary<ColorBlock, RowColLayer> _colorBlockPositions;
	private int _currentRow;
	private int _currentCol;
	private Transform _transform;

	private List<ColorBlock> _allColorBlocks = new List<ColorBlock>();
	
	/// <summary>
	/// FillWithNewBlocksFromTop and MoveColorBlock use layer 0 directly rather than looping over
	/// layers.
	/// </summary>
	private int _layers = 1;

	void Awake() {
		_transform = transform;
	}
	
	void Start() {}
	
	/// <summary>
	/// Spawn info is read in layer, row, column order, so it needs at least ROWS * COLUMNS * layers
	/// entries; the entry for row 2, column 3 is index 2 * 6 + 3 = 15.
	/// </summary>
	public void Initialize(int randomizationSeed, ColorBlockSpawnInfo[] colorBlockSpawnInfo) {
		// Set "Random.seed" to a temporary value for the time being, then revert back to its old value after we're done
		int existingRandomizationSeed = Random.seed;
		// A seed of zero leaves Random's current state untouched, and the restore below is skipped
		// to match.
		if (randomizationSeed != 0) {
			Random.seed = randomizationSeed;
		}

		// Each call replaces the array and dictionary and empties the list.
		_colorBlocks = new ColorBlock[ROWS, COLUMNS, _layers];
		_colorBlockPositions = new Dictionary<ColorBlock, RowColLayer>();
		_allColorBlocks.Clear();
		
		int colorBlockIndex = 0;
		for (int layer = 0; layer < _layers; layer++) {
			for (int row = 0; row < ROWS; row++) {
				for (int col = 0; col < COLUMNS; col++) {
					// Take the block's color and type from the spawn info
					BlockColor blockColor = colorBlockSpawnInfo[colorBlockIndex].blockColor;
					BlockType blockType = colorBlockSpawnInfo[colorBlockIndex].blockType;
					CreateAndAddColorBlockToGrid(row, col, layer, blockColor, blockType, colorBlockSpawnInfo[colorBlockIndex].currentMultiplier, true);
					colorBlockIndex++;
				}
			}
		}
		
		// Set "Random.seed" back to whatever it was before
		if (randomizationSeed != 0) {
			Random.seed = existingRandomizationSeed;
		}
	}
	
	/// <summary>
	/// The cell must hold a block; the block is given the colour and then put back in its
	/// unselected state.
	/// </summary>
	public void ChangeBlockColor(int row, int col, int layer, BlockColor newBlockColor) {
		ColorBlock colorBlockToUpdate = GetColorBlock(row, col, layer);

		colorBlockToUpdate.blockColor = newBlockColor;
		colorBlockToUpdate.UnselectedState();
	}
	
	private ColorBlock CreateAndAddColorBlockToGrid(int row, int col, int layer, BlockColor blockColor, BlockType blockType, int multiplierBlockMultiplierAmount, bool repositionBlock) {
		// Create a new block
		ColorBlock colorBlock = CreateColorBlock(blockColor, blockType, multiplierBlockMultiplierAmount);

		// Add the block to the grid
		_colorBlocks[row, col, layer] = colorBlock;
		_colorBlockPositions.Add(colorBlock, new RowColLayer(row, col, layer));
		_allColorBlocks.Add(colorBlock);

		// Position the block on the grid
		if (repositionBlock) {
			PositionColorBlock(colorBlock, row, col, layer);
		}

		// Label of the starting cell only; MoveColorBlock does not update it.
		colorBlock.__DEBUG_Info = row + ", " + col;
		
		return colorBlock;
	}

	private ColorBlock CreateColorBlock(BlockColor blockColor, BlockType blockType, int multiplierBlockMultiplierAmount) {
		ColorBlock newColorBlock = InstantiateUtility.Instantiate<ColorBlock>(colorBlockPrefab, true);
		newColorBlock.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		newColorBlock.gameObject.name = blockColor.ToString();
		newColorBlock.blockColor = blockColor;
		newColorBlock.blockType = blockType;
		newColorBlock.multiplierBlockMultiplierAmount = multiplierBlockMultiplierAmount;
		// Transparent blocks keep a cell but show no background.
		if (blockColor == BlockColor.Transparent) {
			newColorBlock.backgroundSprite.Hide(true);
		}
		newColorBlock.Initialize();
		
		return newColorBlock;
	}

	public List<ColorBlock> AllColorBlocks {
		get {
			return _allColorBlocks;
		}
	}

	private void PositionColorBlock(ColorBlock block, int row, int col, int layer) {
		block.transform.parent = transform;
		block.SetPosition(CalculateColorBlockPosition(row, col, layer));
	}

	/// <summary>
	/// Worked example: row 3, column 2 gives x = origin + 2 * 0.557 = origin + 1.114 and y = origin
	/// - 3 * 0.56 = origin - 1.68.
	/// </summary>
	private Vector3 CalculateColorBlockPosition(int row, int col, int layer) {
		float x = _transform.position.x + BLOCK_WIDTH * col;
		float y = _transform.position.y - BLOCK_HEIGHT * row;
		float z = _transform.position.z;
		return new Vector3(x, y, z);
	}

	/// <summary>
	/// Transparent blocks are only reset to unselected; they keep their cell, dictionary entry and
	/// list slot.
	/// </summary>
	public void DespawnBlock(ColorBlock block, float delay) {
		block.UnselectedState();

		if (block.blockColor != BlockColor.Transparent) {
			RowColLayer blockPosition = GetColorBlockPosition(block);
			_colorBlocks[blockPosition.row, blockPosition.col, blockPosition.layer] = null;

			_allColorBlocks.Remove(block);
			_colorBlockPositions.Remove(block);

			block.Despawn(delay);
		}
	}

	/// <summary>
	/// Only the list is emptied here; the array and dictionary are rebuilt by Initialize.
	/// </summary>
	public void Clear() {
		foreach (ColorBlock block in _allColorBlocks) {
			block.Despawn(0f);
		}
		_allColorBlocks.Clear();
	}

	/// <summary>
	/// Transparent blocks are left out of the count.
	/// </summary>
	public int GetRemainingBlockCount() {
		int count = 0;
		foreach (ColorBlock block in _allColorBlocks) {
			if (block.blockColor != BlockColor.Transparent) {
				count++;
			}
		}
		return count;
	}
	
	public void _DEPRECATED_FillHolesWithAirBlocks() {
	}
	
	public void FillWithNewBlocksFromTop(ColorBlockSpawnInfo[] colorBlockSpawnInfo, System.Action beforeAnimatingFallingBlocksCallback) {
		List<ColorBlock> fallingBlocks = new List<ColorBlock>();
		float topOfGridYPositionForNewBlocks = newBlocksFallFromPosition.position.y;
		
		//Drop down remaining blocks
		for (int layer = 0; layer < _layers; layer++) {
			for (int c = 0; c < COLUMNS; c++) {
				// Each column is scanned bottom to top, so lower blocks settle first and blocks
				// above them then rest on their new cells.
				for (int r = ROWS - 1; r >= 0; r--) {
					ColorBlock colorBlockToDrop = GetColorBlock(r, c, layer);
					
					if(colorBlockToDrop != null) { 
						// Uses the live array, so blocks already moved lower in this pass count as
						// support.
						int updatedRestingRowIndexForCurrentColorBlock = GetRowForResting(r, c, layer, _colorBlocks);
						if (updatedRestingRowIndexForCurrentColorBlock != r) {
							// A block that is still falling from an earlier call is not added
							// twice; that earlier coroutine reads the updated target below.
							if (!colorBlockToDrop.IsFallingInPlace) {
								colorBlockToDrop.IsFallingInPlace = true;
								fallingBlocks.Insert(0, colorBlockToDrop);
							}
							colorBlockToDrop.FallingToPosition = CalculateColorBlockPosition(updatedRestingRowIndexForCurrentColorBlock, c, 0);
							
							// Move this block lower down the grid
							MoveColorBlock(r, c, updatedRestingRowIndexForCurrentColorBlock, c, false);
						}
					}
				}
			}
		}
		
		//Create new blocks to fill the gaps
		int colorBlockSpawnIndex = 0;
		// Spawn info is used column by column, bottom to top, one entry per empty cell.
		for (int c = 0; c < COLUMNS; c++) {
			int rowOffset = 0;
			for (int r = ROWS - 1; r >= 0; r--) {
				ColorBlock currentLocation = _colorBlocks[r, c, 0];
				if (currentLocation == null) {
					ColorBlock newBlock = CreateAndAddColorBlockToGrid(r, c, 0, colorBlockSpawnInfo[colorBlockSpawnIndex].blockColor, colorBlockSpawnInfo[colorBlockSpawnIndex].blockType, colorBlockSpawnInfo[colorBlockSpawnIndex].currentMultiplier, true);
					// r + 1 is the row below on screen, which is already filled because the scan
					// runs bottom up.
					ColorBlock blockBelow = GetColorBlock(r + 1, c, 0);
					
					if (blockBelow != null) {
						
						// New blocks in a column stack one BLOCK_HEIGHT apart so they fall as a
						// column, and none starts below the fall-from height.
						float yPosition = blockBelow.GetPositionY() + BLOCK_HEIGHT;
						if (yPosition < topOfGridYPositionForNewBlocks) {
							yPosition = topOfGridYPositionForNewBlocks;
						}
						newBlock.SetPosition(blockBelow.GetPositionX(), yPosition);
					} else {
						// The bottom cell was empty, so the whole column was empty, and the first
						// new block starts exactly at the fall-from height.
						newBlock.SetPosition(CalculateColorBlockPosition(0, c, 0).x, topOfGridYPositionForNewBlocks);
					}
					
					fallingBlocks.Insert(0, newBlock);
					newBlock.FallingToPosition = CalculateColorBlockPosition(r, c, 0);
					newBlock.IsFallingInPlace = true;
					
					colorBlockSpawnIndex++;
				}
			}
		}
		
		// Invoke the callback
		if (beforeAnimatingFallingBlocksCallback != null) {
			// Runs after the grid already holds its final layout but before anything moves on
			// screen.
			beforeAnimatingFallingBlocksCallback();
		}

		// Animate blocks falling
		AnimateFallingBlocks(fallingBlocks);
	}
	
	private void AnimateFallingBlocks(List<ColorBlock> fallingBlocks) {
		StartCoroutine(AnimateFallingBlocksCR(fallingBlocks));
	}
	
	/// <summary>
	/// All blocks in one call share a single velocity that grows by gravity each frame; at 60 fps,
	/// frame one gives v ≈ 0.327 and a step of about 0.0055, and frame two gives v ≈ 0.655 and a
	/// step of about 0.011.
	/// </summary>
	private IEnumerator AnimateFallingBlocksCR(List<ColorBlock> fallingBlocks) {
		float yVelocity = 0;
		float gravity = 19.64f;
		while (true) {
			yVelocity += gravity * Time.deltaTime;
			float yOffset = yVelocity * Time.deltaTime;
			if (fallingBlocks.Count > 0) {
				// Iterating backwards lets RemoveAt drop finished blocks without skipping the next
				// one.
				for (int i = fallingBlocks.Count - 1; i >= 0; i--) {
					ColorBlock currentBlock = fallingBlocks[i];
					float nextYPosition = currentBlock.GetPositionY() - yOffset;
					if (nextYPosition > currentBlock.FallingToPosition.y) {
						currentBlock.SetPosition(currentBlock.GetPositionX(), nextYPosition);
					} else {
						// The block snaps to its target instead of overshooting, and it leaves the
						// list.
						currentBlock.SetPosition(currentBlock.GetPositionX(), currentBlock.FallingToPosition.y);
						fallingBlocks[i].IsFallingInPlace = false;
						fallingBlocks[i].FallingToPosition = Vector3.zero;
						fallingBlocks.RemoveAt(i);
					}
				}
			} else {
				break;// End this coroutine
			}
			
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Walks down while the cell below is empty or transparent; for a block at row 2 with rows 3
	/// and 4 empty and row 5 occupied, it returns 4. A transparent block keeps its cell, so a block
	/// that would rest there stays above it.
	/// </summary>
	private int GetRowForResting(int row, int col, int layer, ColorBlock[,,] blockArray) {
		if (row == ROWS - 1) { // If we're at the bottom of the grid
			return row;
		} else {
			ColorBlock nextBlock = GetColorBlock(row + 1, col, layer, blockArray);
			if ((nextBlock != null) && (nextBlock.blockColor != BlockColor.Transparent)) {
				return row;
			}
			else {
				int restingRow = GetRowForResting(row + 1, col, layer, blockArray);
				return (GetColorBlock(restingRow, col, layer, blockArray) != null) ? row : restingRow;
			}
		}
	}
	
	/// <summary>
	/// Moves the block in both the array and the dictionary, on layer 0.
	/// </summary>
	private void MoveColorBlock(int oldRow, int oldCol, int newRow, int newCol, bool repositionBlock) {
		ColorBlock currentBlock = _colorBlocks[oldRow, oldCol, 0];
		_colorBlocks[newRow, newCol, 0] = _colorBlocks[oldRow, oldCol, 0];
		_colorBlocks[oldRow, oldCol, 0] = null;
		if (_colorBlockPositions.ContainsKey(currentBlock)) {
			_colorBlockPositions[currentBlock] = new RowColLayer(newRow, newCol, 0);
		}
		
		if (repositionBlock) {
			PositionColorBlock(_colorBlocks[newRow, newCol, 0], newRow, newCol, 0);
		}
	}

	/// <summary>
	/// Directions 0 to 7 go clockwise from the top, and row - 1 is up; the result is not
	/// bounds-checked.
	/// </summary>
	private RowColLayer GetAdjacentPosition(int direction, int row, int col, int layer) {
		RowColLayer adjacentPosition = new RowColLayer();
		adjacentPosition.layer = layer;
		switch (direction) {
			case 0:			// Top
				adjacentPosition.row = row - 1;
				adjacentPosition.col = col;
				break;
			case 1:			// Top right
				adjacentPosition.row = row - 1;
				adjacentPosition.col = col + 1;
				break;
			case 2:			// Right
				adjacentPosition.row = row;
				adjacentPosition.col = col + 1;
				break;
			case 3:			// Bottom right
				adjacentPosition.row = row + 1;
				adjacentPosition.col = col + 1;
				break;
			case 4:			// Bottom
				adjacentPosition.row = row + 1;
				adjacentPosition.col = col;
				break;
			case 5:			// Bottom left
				adjacentPosition.row = row + 1;
				adjacentPosition.col = col - 1;
				break;
			case 6:			// Left
				adjacentPosition.row = row;
				adjacentPosition.col = col - 1;
				break;
			case 7:			// Top left
				adjacentPosition.row = row - 1;
				adjacentPosition.col = col - 1;
				break;
		}

		return adjacentPosition;
	}
	
	/// <summary>
	/// Adjacent means at most one step apart in both row and column, diagonals included; layers are
	/// ignored.
	/// </summary>
	public bool IsBlockAdjacent(ColorBlock block1, ColorBlock block2) {
		RowColLayer block1Position = GetColorBlockPosition(block1);
		RowColLayer block2Position = GetColorBlockPosition(block2);

		//NOTE: This also accounts for when the blocks are the same.
		//		this method will return false if they are the same block.
		int xDiff = block1Position.col - block2Position.col;
		int yDiff = block1Position.row - block2Position.row;

		xDiff = Mathf.Abs(xDiff);
		yDiff = Mathf.Abs(yDiff);

		// The same block, or two blocks sharing a cell, are not adjacent.
		if (xDiff == 0 && yDiff == 0) {
			return false;
		}
		if (xDiff >= 2 || yDiff >= 2) {
			return false;
		}

		return true;
	}
	
	/// <summary>
	/// A block missing from the dictionary gets row, col and layer of -1; IsBlockAdjacent then
	/// treats it as adjacent only to a block at row 0, column 0.
	/// </summary>
	public RowColLayer GetColorBlockPosition(ColorBlock block) {
		if (_colorBlockPositions.ContainsKey(block)) {
			return _colorBlockPositions[block];
		} else {
			RowColLayer rowColLayer = new RowColLayer();
			rowColLayer.row = -1;
			rowColLayer.col = -1;
			rowColLayer.layer = -1;
			return rowColLayer;
		}
	}
	
	/// <summary>
	/// Out-of-range coordinates return null, so callers can probe past the edges, such as row + 1
	/// at the bottom row.
	/// </summary>
	public ColorBlock GetColorBlock(int row, int col, int layer, ColorBlock[,,] blockArray) {
		if (row >= 0 && row < ROWS && col >= 0 && col < COLUMNS && layer >= 0 && layer < _layers) {
			return blockArray[row, col, layer];
		}
		return null;
	}

	public ColorBlock GetColorBlock(int row, int col, int layer) {
		return GetColorBlock(row, col, layer, _colorBlocks);
	}
	
	public int Layers {
		get {
			return _layers;
		}
	}
	
	public int Columns {
		get {
			return BlocksGrid.COLUMNS;
		}
	}
	
	public int Rows {
		get {
			return BlocksGrid.ROWS;
		}
	}
	
	private bool _destroyed, _despawned;
}

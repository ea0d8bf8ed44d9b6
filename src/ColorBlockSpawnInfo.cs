/*
 * Declares value types for a grid position and for one block to spawn, plus a helper that finds
 * the Normal entries in a spawn array.
 */
using UnityEngine;
using System.Collections.Generic;

public struct RowColLayer
{
	public int row;
	public int col;
	public int layer;

	public RowColLayer( int row , int col , int layer )
	{
		this.row = row;
		this.col = col;
		this.layer = layer;
	}

	public override string ToString ()
	{
		return row + "->" + col + "->" + layer;
	}
}

public struct ColorBlockSpawnInfo
{
	public int currentMultiplier;
	public BlockColor blockColor;
	public BlockType blockType;
	
	public override string ToString ()
	{
		return blockColor + "->" + blockType;
	}
}

public static class ColorBlockSpawnInfoUtility
{
	/// <summary>
	/// Returns indices in ascending array order; an array with no Normal blocks gives an empty
	/// list.
	/// </summary>
	static public List<int> GetNormalBlocksIndices(ColorBlockSpawnInfo[] spawnInfo)
	{
		List<int> normalBlocksIndices = new List<int>();

		for(int i = 0; i < spawnInfo.Length; i++)
		{
			if(spawnInfo[i].blockType == BlockType.Normal)
			{
				normalBlocksIndices.Add(i);
			}
		}

		return normalBlocksIndices;
	} 

}

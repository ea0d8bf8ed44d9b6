/*
 * Parses a BlockType name, returning Normal for any name not defined.
 */
using System;

public static class Blocks
{
	public static BlockType GetBlockTypeFromString(string str)
	{
		if(Enum.IsDefined(typeof(BlockType),str) ) 
		{
			return (BlockType)Enum.Parse(typeof(BlockType) , str );
		}

		return BlockType.Normal;
	}
}

/*
 * Static lookups over the block enums. One turns a BlockColor into a Unity Color. The other two
 * sort BlockType values into powerup and bomb groups.
 */
using UnityEngine;

public static class ColorBlockUtility
{
	public static Color GetBlockColorAsRealColor(BlockColor blockColor)
	{
		Color matchColor = Color.white;
		switch(blockColor)
		{
		case BlockColor.Black:
			matchColor = Color.black;
			break;
		case BlockColor.Red:
			matchColor = Color.red;
			break;
		case BlockColor.Green:
			matchColor = Color.green;
			break;
		case BlockColor.Blue:
			matchColor = Color.blue;
			break;
		case BlockColor.Yellow:
			matchColor = Color.yellow;
			break;
		// Unity has no purple constant, so Purple maps to Color.magenta.
		case BlockColor.Purple:
			matchColor = Color.magenta;
			break;
		// Any value not listed above falls back to white, the same as the initial value.
		default:
			matchColor = Color.white;
			break;
		}

		return matchColor;
	}

	public static bool IsPowerupBlock(BlockType blockType)
	{
		switch(blockType)
		{
		case BlockType.TimePowerup:
		case BlockType.BombHorizontal:
		case BlockType.BombVertical:
		case BlockType.BombX:
		case BlockType.BombPlus:
		case BlockType.BombCircle:
		case BlockType.Multiplier2X:
		case BlockType.WildBomb:
			return true;
		default:
			return false;
		}
	}
	
	/// <summary>
	/// Every type that is true here is also true in IsPowerupBlock. TimePowerup and Multiplier2X
	/// are powerups but not bombs.
	/// </summary>
	public static bool IsBombPowerupBlock(BlockType blockType)
	{
		switch(blockType)
		{
		case BlockType.BombHorizontal:
		case BlockType.BombVertical:
		case BlockType.BombX:
		case BlockType.BombPlus:
		case BlockType.BombCircle:
		case BlockType.WildBomb:
			return true;
		default:
			return false;
		}
	}
	
}

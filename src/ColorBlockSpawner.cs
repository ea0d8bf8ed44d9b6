/*
 * Produces spawn descriptions for new blocks, taking colors from one randomizer with five equally
 * weighted colors and powerup types from five tier randomizers. The tier randomizers are filled
 * from the settings' super-block probabilities only in the constructor, while tier minimum match
 * lengths are read on every spawn. GetRandomColorBlocksSpawn picks the tier from the last match
 * length and turns at most one block per call into a powerup.
 */
using UnityEngine;
using System;

public class ColorBlockSpawner
{
	BlocksGrid _blocksGrid;
	RandomizeMachine _blockColorRandomizer;
	RandomizeMachine _tier0BlockPowerupRandomizer;
	RandomizeMachine _tier1BlockPowerupRandomizer;
	RandomizeMachine _tier2BlockPowerupRandomizer;
	RandomizeMachine _tier3BlockPowerupRandomizer;
	RandomizeMachine _tier4BlockPowerupRandomizer;
	
	public ColorBlockSpawner( BlocksGrid blocksGrid )
	{
		_blocksGrid = blocksGrid;
		
		_blockColorRandomizer = new RandomizeMachine();
		// Every color gets the same weight, so none is favored.
		_blockColorRandomizer.AddRandomObject( BlockColor.Purple, 1 );
		_blockColorRandomizer.AddRandomObject( BlockColor.Red, 1 );
		_blockColorRandomizer.AddRandomObject( BlockColor.Green, 1 );
		_blockColorRandomizer.AddRandomObject( BlockColor.Yellow, 1 );
		_blockColorRandomizer.AddRandomObject( BlockColor.Blue, 1 );
		
		_tier0BlockPowerupRandomizer = new RandomizeMachine();
		SetUpSuperBlockProbabilitiesForTier( _tier0BlockPowerupRandomizer, 0 );
		
		_tier1BlockPowerupRandomizer = new RandomizeMachine();
		SetUpSuperBlockProbabilitiesForTier( _tier1BlockPowerupRandomizer, 1 );

		_tier2BlockPowerupRandomizer = new RandomizeMachine();
		SetUpSuperBlockProbabilitiesForTier( _tier2BlockPowerupRandomizer, 2 );

		_tier3BlockPowerupRandomizer = new RandomizeMachine();
		SetUpSuperBlockProbabilitiesForTier( _tier3BlockPowerupRandomizer, 3 );

		_tier4BlockPowerupRandomizer = new RandomizeMachine();
		SetUpSuperBlockProbabilitiesForTier( _tier4BlockPowerupRandomizer, 4 );
	}
	
	private void SetUpSuperBlockProbabilitiesForTier(RandomizeMachine tierRandomizeMachine, int tier)
	{
		// Each configured block type joins the tier's randomizer with its probability as weight.
		foreach(SuperBlockProbability superBlockProbability in GameSettingsManager.Current.GetTierSuperBlockProbabilities(tier))
		{
			tierRandomizeMachine.AddRandomObject(superBlockProbability.blockType, superBlockProbability.probability);
		}
	}
	
	/// <summary>
	/// Wraps one block of the given type in a one-element array so it has the same shape as a spawn
	/// batch; only the color is random, and currentMultiplier keeps its default of 0.
	/// </summary>
	public ColorBlockSpawnInfo[] GetSingleBlockOfTypeWithRandomColorSpawn( BlockType blockType )
	{		
		// Create blocks spawn
		ColorBlockSpawnInfo[] blocksSpawn = new ColorBlockSpawnInfo[1];
		
		// We use the all colors table for spawning because we don't care about the lock colors
		// we already have selected
		BlockColor blockColor = (BlockColor)_blockColorRandomizer.GetRandomObject();
		
		blocksSpawn[0].blockType = blockType;
		blocksSpawn[0].blockColor = blockColor;
		
		return blocksSpawn;
	}

	public BlockColor GetRandomBlockColor()
	{
		return (BlockColor)_blockColorRandomizer.GetRandomObject();
	}
	
	public ColorBlockSpawnInfo[] GetRandomColorBlocksSpawn(int lastMatchLength, int spawnBlockCount, bool allowPowerups , bool allowWildBomb)
	{
		// Create blocks spawn
		ColorBlockSpawnInfo[] blocksSpawn = new ColorBlockSpawnInfo[spawnBlockCount];
		
		for(int i = 0; i < blocksSpawn.Length; i++)
		{
			// We use the all colors table for spawning because we don't care about the lock colors
			// we already have selected
			BlockColor blockColor = (BlockColor)_blockColorRandomizer.GetRandomObject();
			
			blocksSpawn[i].blockColor = blockColor;
			blocksSpawn[i].blockType = BlockType.Normal;
		}
		
		// No block becomes a powerup unless powerups are allowed and the last match reaches the
		// tier 0 minimum length.
		if(allowPowerups && lastMatchLength >= GameSettingsManager.Current.GetMinMatchLengthForTier(0) )
		{
			// Choose the random block to be powerup
			int blockToSpawnAsPowerup = UnityEngine.Random.Range(0 , blocksSpawn.Length);
			
			// Tiers are checked from highest down so the highest qualifying tier wins, and tier 4
			// also needs allowWildBomb. For example, with minimums 4, 5, 6, 7 and 8 for tiers 0 to
			// 4, a match of 6 fails the tier 4 and 3 checks and draws from tier 2.
			if( lastMatchLength >= GameSettingsManager.Current.GetMinMatchLengthForTier(4) && allowWildBomb)
			{
				blocksSpawn[blockToSpawnAsPowerup].blockType = (BlockType)_tier4BlockPowerupRandomizer.GetRandomObject();
			}
			else if(lastMatchLength >= GameSettingsManager.Current.GetMinMatchLengthForTier(3) )
			{
				blocksSpawn[blockToSpawnAsPowerup].blockType = (BlockType)_tier3BlockPowerupRandomizer.GetRandomObject();
			}
			else if(lastMatchLength >= GameSettingsManager.Current.GetMinMatchLengthForTier(2) )
			{
				blocksSpawn[blockToSpawnAsPowerup].blockType = (BlockType)_tier2BlockPowerupRandomizer.GetRandomObject();
			}
			else if(lastMatchLength >= GameSettingsManager.Current.GetMinMatchLengthForTier(1) )
			{
				blocksSpawn[blockToSpawnAsPowerup].blockType = (BlockType)_tier1BlockPowerupRandomizer.GetRandomObject();
			}
			else
			{
				blocksSpawn[blockToSpawnAsPowerup].blockType = (BlockType)_tier0BlockPowerupRandomizer.GetRandomObject();
			}
		}		
		
		return blocksSpawn;
	}
}

/*
 * Holds one leaderboard entry and converts it to and from a SerializeItem for storage. Only
 * playerId, score and categoryId go through Serialize and Deserialize, so date, rank, isFriend and
 * alias come back at their defaults. Fields missing from storage read as empty strings and zero.
 */
using UnityEngine;

public class LeaderboardScore
{
	public string playerId  	= string.Empty;  
	public string categoryId 	= string.Empty;
	/// <summary>
	/// When queued by LeaderboardManager, this value is already scaled for the leaderboard.
	/// </summary>
	public float score		 	= 0;
	public System.DateTime date;
	public int rank			 	= 0;
	public bool isFriend		= false;
	public string alias			= null;
	
	public LeaderboardScore ()
	{
	}
	
	public LeaderboardScore (string playerId, string categoryId, float score)
	{
		this.playerId = playerId;
		this.categoryId = categoryId;
		this.score = score;
	}
	
	public SerializeItem Serialize ()
	{
		// Create the serializable item
		SerializeItem result = new SerializeItem("leaderboardScore");

		// Add playerId, score and categoryId
		result.AddItem("playerId", playerId);
		result.AddItem("score", score);
		result.AddItem("categoryId", categoryId);

		return result;
	}
	
	public static LeaderboardScore Deserialize (SerializeItem serializeItem)
	{
		LeaderboardScore result 	= new LeaderboardScore();
		result.playerId 			= serializeItem.GetItemStringValue("playerId", string.Empty);
		result.score 				= serializeItem.GetItemFloatValue("score", 0);
		result.categoryId 			= serializeItem.GetItemStringValue("categoryId", string.Empty);
		return result;
	}
}

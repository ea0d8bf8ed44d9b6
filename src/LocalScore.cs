/*
 * One row of the local high-score table, with its display formatting and storage form. Only alias
 * and score are serialized; rank is set again by the owning list after loading.
 */
using UnityEngine;

[System.Serializable]
public class LocalScore
{
	public string alias;
	public float score;
	public int rank;
	
	public string GetFormattedValue ()
	{
		return FormatScore (score);
	}
	
	public SerializeItem Serialize ()
	{
		SerializeItem result = new SerializeItem ("local score");
		result.AddItem ("alias", alias);
		result.AddItem ("score", score);
		return result;
	}
	
	public static LocalScore Deserialize (SerializeItem serializedItem)
	{
		LocalScore result = new LocalScore();
		
		if (serializedItem != null)
		{
			// A missing alias reads as Unnamed; a null item gives an entry with a null alias and
			// zero score.
			result.alias = serializedItem.GetItemStringValue ("alias", "Unnamed");
			result.score = serializedItem.GetItemFloatValue ("score", 0);
			return result;
		}
		
		return result;
	}
	
	public static string FormatScore (float value)
	{
		// Example: 3.456 formats as $3.46, always with two decimals after a dollar sign.
		return "$" + string.Format ("{0:0.00}", value);
	}
}

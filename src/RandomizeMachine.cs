/*
 * Picks one registered object at random, with a chance proportional to its weight. Every add or
 * weight change recomputes normalized shares that sum to one. GetRandomObject draws a value
 * between 0 and 1 and walks the list, treating each object as a consecutive slice of that range.
 * Objects are matched with Equals, so lookups and changes act on the first equal entry.
 */
using UnityEngine;
using System.Collections.Generic;

// RandomizeMachine randomly returns an object based on the given probability for that item
//

public class RandomizeMachine
{
	private List<ObjectWithProbability> _objectPool = new List<ObjectWithProbability>();
	
	public object GetRandomObject ()
	{
		// Unity's float Random.Range includes both ends, so a draw of exactly 1 still lands in the
		// last slice.
		return GetRandomObject(Random.Range(0f, 1f));
	}
	
	private object GetRandomObject (float randomValue)
	{
		// Example: weights 1 and 3 give shares 0.25 and 0.75, so the slices are [0,0.25] and
		// [0.25,1]. A draw of 0.6 misses the first slice and picks the second. A draw of exactly
		// 0.25 picks the first, because the first slice is checked first.
		float objectInterval = 0;
		foreach (ObjectWithProbability objectWithProb in _objectPool)
		{
			float tempIntervalMin = objectInterval;
			float tempIntervalMax = objectInterval + objectWithProb.normalizedProbability;
			if (randomValue >= tempIntervalMin && randomValue <= tempIntervalMax)
				return objectWithProb.obj;
			objectInterval = tempIntervalMax;
		}
		// Reached with an empty pool, or when every weight is zero: the shares then become NaN and
		// no comparison succeeds.
		return null;
	}
	
	public void AddRandomObject (object obj, float probability)
	{
		// Add the new randomized object to the list
		_objectPool.Add(new ObjectWithProbability() {obj = obj, probability = probability});
		
		// Normalize the probabilities! This needs to be done everytime some action has ocurred with the objects, like adding, removing and changing their probility.
		NormalizeProbabilities();
	}
	
	public float GetObjectProbability (object obj)
	{
		foreach (ObjectWithProbability objectWithProb in _objectPool)
		{
			if (obj.Equals(objectWithProb.obj))
			{
				// Returns the raw weight as given, not the normalized share.
				return objectWithProb.probability;
			}
		}
		
		// -1 means no entry equals obj.
		return -1;
	}
	
	public void ChangeObjectProbability (object obj, float newProbability)
	{
		foreach (ObjectWithProbability objectWithProb in _objectPool)
		{
			if (obj.Equals(objectWithProb.obj))
			{
				objectWithProb.probability = newProbability;
				// Only the first matching entry changes; an unknown obj is ignored and nothing is
				// renormalized.
				NormalizeProbabilities();
				return;
			}
		}
	}
	
	// Normalizes the probabilities of the objects!
	private void NormalizeProbabilities ()
	{
		float totalProbability = 0;
		foreach (ObjectWithProbability objectWithProb in _objectPool)
		{
			totalProbability += objectWithProb.probability;
		}
		
		foreach (ObjectWithProbability objectWithProb in _objectPool)
		{
			// Example: weights 2, 2 and 4 total 8, giving shares 0.25, 0.25 and 0.5.
			objectWithProb.normalizedProbability = objectWithProb.probability / totalProbability;
		}
	}
	
	public void DebugPrintProbabilities ()
	{
		foreach (ObjectWithProbability objectWithProb in _objectPool)
		{
			Debug.Log(objectWithProb.obj + " -> " + (objectWithProb.normalizedProbability * 100) + "%");
		}
	}
	
	private class ObjectWithProbability
	{
		public object obj;
		public float probability;
		public float normalizedProbability;
	}
}

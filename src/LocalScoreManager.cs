/*
 * Keeps a list of at most ten local scores, highest first, saved under one EncryptedPlayerPrefs
 * key. Each update sorts the list in descending order, numbers ranks from 1 and drops every entry
 * beyond MAX_SIZE. A newly added score is only saved if it survives that cut. Awake creates the
 * list and sets Current, and Start loads the saved scores. Scores added before Start are therefore
 * merged with the loaded ones and cut again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// Handles the state of the local scores
public class LocalScoreManager : MonoBehaviour
{
	private List<LocalScore> _localScores;
	
	/// <summary>
	/// Capacity of the table; entries ranked below this are dropped on every update.
	/// </summary>
	private int MAX_SIZE = 10;
	
	private static LocalScoreManager _current = null;
	public static LocalScoreManager Current
	{
		get
		{
			return _current;
		}
	}
	
	// Use this for initialization
	void Awake ()
	{
		_current = this;
		_localScores = new List<LocalScore>(MAX_SIZE);
	}
		
	void Start ()
	{
		LoadLocalScores();
	}
	
	void SaveLocalScores ()
	{
		SerializeItem wrapper = new SerializeItem ("local scores", null, "1.0");
		
		foreach (LocalScore score in _localScores)
		{
			wrapper.AddItem (score.Serialize());
		}
		
		// Save the score locally
		EncryptedPlayerPrefs.SetString ("LocalScores", wrapper.Serialize());
	}
	
	void LoadLocalScores ()
	{
		string serializedItems = EncryptedPlayerPrefs.GetString("LocalScores", null);
		if (serializedItems != null && serializedItems != string.Empty)
		{
			SerializeItem wrapper = SerializeItem.Deserialize(serializedItems);
			
			foreach (SerializeItem item in wrapper.Items)
			{
				LocalScore score = LocalScore.Deserialize(item);
				_localScores.Add (score);
			}
			
			// Sorting after loading restores ranks, which are not stored.
			UpdateScoreListState();
		}
	}
	
	public void ClearData ()
	{
		// Removes only the stored key; the in-memory list keeps its entries, and a later save
		// writes them back.
		PlayerPrefs.DeleteKey("LocalScores");
	}
	
	// Useful for debugging
	void CreateSampleData ()
	{
		for (int i=0; i < MAX_SIZE; i++)
		{
			_localScores.Add (new LocalScore() {alias = "Sample Player", score = UnityEngine.Random.Range (0.100f, 1f)});
		}
	}
	
	public LocalScore AddLocalScore (string alias, float score)
	{					
		LocalScore ls 	= new LocalScore();
		ls.alias 		= alias;
		ls.score 		= score;
	
		// Example: with ten scores whose lowest is 5.00, adding 4.00 sorts it into eleventh place
		// and it is cut, so nothing is saved. The caller still receives it with rank 11. List.Sort
		// is not stable, so a tie at the cut may go either way.
		_localScores.Add (ls);
		UpdateScoreListState();
		
		// Only save the scores if the score made it into the list! ( the result is inside the list)
		if (IsLocalScoreInList (ls))
		{
			SaveLocalScores();
		}
		
		return ls;
	}
	
	private bool IsLocalScoreInList (LocalScore score)
	{
		foreach (LocalScore ls in _localScores)
		{
			// Compares references, so only that exact object counts, not an equal alias and score.
			if (score == ls)
			{
				return true;
			}
		}
		
		return false;
	}

	private void TrunkateScores ()
	{	
		if (_localScores.Count > MAX_SIZE)
		{
			// Example: eleven entries with MAX_SIZE 10 removes one entry, starting at index 10.
			_localScores.RemoveRange (MAX_SIZE, _localScores.Count - MAX_SIZE);
		}
	}
	
	public void UpdateLocalScoreAlias (string newAlias, LocalScore localScore)
	{
		// Renaming a score that was already cut off changes that object but saves nothing.
		if (IsLocalScoreInList(localScore))
		{
			localScore.alias = newAlias;
			SaveLocalScores();
		}
	}
	
	private void SortScoresAndUpdateRanks ()
	{
		// sort the score values
		_localScores.Sort(delegate (LocalScore a, LocalScore b) { return b.score.CompareTo (a.score); });
		
		// update the ranks
		int i = 1;
		foreach (LocalScore score in _localScores)
		{
			score.rank = i;
			i++;
		}
	}
	
	private void UpdateScoreListState ()
	{
		SortScoresAndUpdateRanks();
		TrunkateScores();
	}
	
	public LocalScore GetHighestScore ()
	{
		if (_localScores.Count > 0)
		{
			// Index 0 is the highest only after UpdateScoreListState, which every add and load
			// runs.
			return _localScores[0];
		}
		
		return null;
	}
	
	public LocalScore[] GetLocalScores ()
	{
		// ToArray returns a copy, so callers cannot reorder or resize the stored list.
		UpdateScoreListState();
		return _localScores.ToArray();
	}
	
	void OnDestroy ()
	{	
		_current = null;
	}
}

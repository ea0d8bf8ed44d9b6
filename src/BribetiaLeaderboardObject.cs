/*
 * Turns a list of leaderboard entry Hashtables into typed entries, each keeping its source
 * Hashtable, and keeps the source list beside them.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class BribetiaLeaderboardObjects {
	public List<BribetiaLeaderboardObject> scores;
	public ArrayList dataArrayList;
}

public class BribetiaLeaderboardObject : IHashable {
	public Hashtable dataHashtable;
	public int rank;
	public BribetiaProfileObject bribetiaProfile;
	
	private BribetiaLeaderboardObject() { }
	private BribetiaLeaderboardObject(Hashtable ht) {
		if (ht.ContainsKey("rank")) {
			// A missing or unparsable rank stays 0.
			int.TryParse(ht["rank"].ToString(), out this.rank);
		}
		if (ht.ContainsKey("profile")) {
			// The profile value must be a Hashtable, or the cast throws.
			Hashtable profileHt = (Hashtable)ht["profile"];			
			this.bribetiaProfile = BribetiaProfileObject.CreateFromHashtable(profileHt);
		}
	}
	
	public static BribetiaLeaderboardObject CreateScoreFromHashtable(Hashtable h) {
		// The object initializer runs after the constructor, so dataHashtable is set once rank and
		// profile have been read.
		return new BribetiaLeaderboardObject(h) { dataHashtable = h };
	}
	
	public static BribetiaLeaderboardObjects CreateScoresFromArrayList(ArrayList list) {
		if (list == null) {
			return null;
		}
		
		BribetiaLeaderboardObjects leaderboard = new BribetiaLeaderboardObjects();
		leaderboard.scores = new List<BribetiaLeaderboardObject>();
		
		foreach (Hashtable ht in list) {
			BribetiaLeaderboardObject bribetiaScore = BribetiaLeaderboardObject.CreateScoreFromHashtable(ht);
			leaderboard.scores.Add(bribetiaScore);
		}
		
		leaderboard.dataArrayList = list;
		return leaderboard;
	}

	public Hashtable GetHashtable() {
		// Returns the same Hashtable the entry was built from, not a new one.
		return dataHashtable;
	}
}

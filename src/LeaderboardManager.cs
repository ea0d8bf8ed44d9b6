/*
 * Reports scores to Game Center and queues failed ones so they can be resent after the player
 * authenticates again. The public ReportScore scales the score, then the private overload allows
 * only one report in flight at a time. It attaches one-shot success and failure handlers to
 * GameCenterManager events. Failed scores are merged per player and category and saved through
 * EncryptedPlayerPrefs; the saved queue is loaded when the manager wakes. Once Initialize has
 * hooked authentication, each authentication reloads that queue and sends it one score after
 * another, stopping at the first failure.
 */
using UnityEngine;
using System.Collections.Generic;

public class LeaderboardManager : MonoBehaviour
{
	/// <summary>
	/// True while a report is in flight; a ReportScore call made during that time gets
	/// AlreadyLoading and sends nothing.
	/// </summary>
	private bool _reportingScore 							= false;
	/// <summary>
	/// Set for the whole chain of queued sends and cleared when the queue runs empty or a send fails.
	/// </summary>
	private bool _syncingUnsyncedLeaderboardScores 			= false;
	public  bool usesDecimalNumbersInITunesConnect = true;
	
	private List<LeaderboardScore> _unsyncedLeaderboardScores = new List<LeaderboardScore>();
	
	private static LeaderboardManager _current = null;
	
	void Awake ()
	{
		// The last instance to wake becomes Current; OnDestroy clears it.
		_current = this;
		LoadLocallyStoredUnsyncedLeaderboardScores();
	}
	
	public static LeaderboardManager Current
	{
		get
		{
			return _current;
		}
	}

	// Reports the score to GC
	public void ReportScore (float score, string categoryId)
	{
		float modifiedScore = score;
		
		if (usesDecimalNumbersInITunesConnect)
		{
			// Example: 12.34 becomes 1234, so the integer leaderboard keeps two decimals; the long
			// cast below drops any further fraction.
			modifiedScore *= 100f;
		}
		
		// The already-scaled value is what gets queued, and resends go through the private
		// overload, so a stored score is never multiplied again. Every non-success result,
		// including NotAuthenticated and AlreadyLoading, queues the score.
		ReportScore (modifiedScore, categoryId, delegate (LeaderboardResultType result) {
			if (result == LeaderboardResultType.Success)
			{
			   // Successfully reported score!
			}
			else
            {	
				// Store the score for syncing later
				StoreLeaderboardScoreForSyncingLater (modifiedScore, categoryId);
			}
		});
	}
	
	// Concrete implementation of the ReportScore. Requires a callback method. 
	// Callback methods of this type are passed a hit wrapper that hold the result of the event (LeaderboardResult).
	private void ReportScore (float score, string categoryId, System.Action<LeaderboardResultType> resultHandler)
	{
		if (!GameCenterBinding.isPlayerAuthenticated())
		{
			resultHandler (LeaderboardResultType.NotAuthenticated);
		}
		else if (!_reportingScore)
		{
			// Declared as null first so that each lambda can refer to both handlers and
			// unsubscribe them itself.
			System.Action <string> reportingHandler = null, errHandler = null;
			
			reportingHandler = delegate (string reportResult)
			{
				resultHandler (LeaderboardResultType.Success);
				// Both handlers are removed whichever one fires, so neither stays attached to the
				// static events after this report ends.
				GameCenterManager.reportScoreFailed -= errHandler;
				GameCenterManager.reportScoreFinished -= reportingHandler;
				_reportingScore = false;
			};
			
			errHandler = delegate (string errorMsg)
			{
				resultHandler (LeaderboardResultType.Error);
				GameCenterManager.reportScoreFailed -= errHandler;
				GameCenterManager.reportScoreFinished -= reportingHandler;
				_reportingScore = false;
			};
			
			GameCenterManager.reportScoreFinished	+= reportingHandler;
			GameCenterManager.reportScoreFailed		+= errHandler;
			GameCenterBinding.reportScore ((long)score, categoryId);
			_reportingScore = true;
		}
		else
		{
			resultHandler (LeaderboardResultType.AlreadyLoading);
		}
	}
	
	// Recursively sends the unsynced leaderboard scores to GC!
	private void SyncUnsyncedLeaderboardScores ()
	{
		if (!_syncingUnsyncedLeaderboardScores)
		{
			SyncUnsyncedLeaderboardScoresRecursive();
		}
	}
	
	// Sends unsynced scores to GC, asynchronously in a "blocked" for loop kind of way. So it waits for the first to be finished before sending the second etc.
	private void SyncUnsyncedLeaderboardScoresRecursive ()
	{
		// Each next send starts from the previous send's callback, so queued scores go out
		// strictly one at a time.
		_syncingUnsyncedLeaderboardScores = true;
		
		SyncNextUnsyncedLeaderboardScore (delegate (bool result) {
			if (result)
			{
				if (_unsyncedLeaderboardScores.Count > 0)
				{
					SyncUnsyncedLeaderboardScoresRecursive();
				}
				else
				{
					_syncingUnsyncedLeaderboardScores = false;
				}
			}
			else
			{
				// A failed send ends the chain; the next authentication starts it again.
				_syncingUnsyncedLeaderboardScores = false;
			}
		});
	}
	
	// Sends one unsynced score to GC.
	private void SyncNextUnsyncedLeaderboardScore (System.Action<bool> finishedHandler)
	{
		// Just a safety check 
		if (_unsyncedLeaderboardScores.Count > 0)
		{
			// The oldest queued score goes first and is removed only after success, so after a
			// failure it stays at the head.
			LeaderboardScore queuedScore = _unsyncedLeaderboardScores[0];
			ReportScore (queuedScore.score, queuedScore.categoryId, delegate (LeaderboardResultType result) {
				if (result == LeaderboardResultType.Success)
				{
					_unsyncedLeaderboardScores.RemoveAt(0);
					finishedHandler (true);
				}
				else
				{
					finishedHandler (false);
				}
			});
		}
		else
		{
			finishedHandler (false);
		}
	}
	
	// Stores a leaderboard score in the array "_unsyncedLeaderboardScores", handling duplicates, and saves the score locally.
	private void StoreLeaderboardScoreForSyncingLater (float score, string categoryId)
	{
		// Without a non-blank player id nothing is queued, but the queue is still saved below.
		string playerId = GameCenterBinding.playerIdentifier();
		
		if (playerId != null && playerId.Trim() != string.Empty)
		{		
			// Check if the playerId + categoryId combination already has been stored, and if so update the score
			bool updatedLocalScore = false;

			// Example: with 500 queued for a player and category, a failing 400 keeps 500 and a
			// failing 600 replaces it. Either way a match prevents a new entry from being added.
			foreach (LeaderboardScore localScore in _unsyncedLeaderboardScores)
			{
				if (localScore.playerId == playerId && localScore.categoryId == categoryId)
				{
					updatedLocalScore = true;
					// Only replace the score if the new one is higher
					if (score > localScore.score)
					{
						localScore.score = score;
						break;	
					}

				}
			}
			
			// If the localScore doesn't exist, create it and add it the _unsyncedLeaderboardScores
			if (!updatedLocalScore)
			{
				// Only the id, category and score are set; date, rank and alias keep their
				// defaults.
				LeaderboardScore newScore = new LeaderboardScore (playerId, categoryId, score);	
				_unsyncedLeaderboardScores.Add(newScore);
			}
		}
		
		// Store the changes locally
		SaveUnsyncedLeaderboardScoresLocally ();
	}
	
	// Loads the unsynced leaderboard scores from local storage
	private void LoadLocallyStoredUnsyncedLeaderboardScores ()
	{
		// Cleared first so that reloading on every authentication replaces the queue instead of
		// doubling it.
		_unsyncedLeaderboardScores.Clear();
		
		string serializedItems = EncryptedPlayerPrefs.GetString("UnsyncedLeaderboardScores", null);
		if (serializedItems != null && serializedItems != string.Empty)
		{
			SerializeItem wrapper = SerializeItem.Deserialize(serializedItems);
			
			foreach (SerializeItem serializedScore in wrapper.Items)
			{
				LeaderboardScore score = LeaderboardScore.Deserialize(serializedScore);
				_unsyncedLeaderboardScores.Add(score);
			}
		}
	}
	
	// Stores the unsynced leaderboard scores locally on the disk
	private void SaveUnsyncedLeaderboardScoresLocally ()
	{
		SerializeItem wrapper = new SerializeItem ("unsyncedLeaderboardScores", null, "1.0");
		
		foreach (LeaderboardScore score in _unsyncedLeaderboardScores)
		{
			wrapper.AddItem(score.Serialize());
		}
		
		// Uses the same key the loader reads; an empty queue still writes an empty wrapper.
		EncryptedPlayerPrefs.SetString ("UnsyncedLeaderboardScores", wrapper.Serialize());
	}
	
	public void ShowLeaderboard (string categoryId)
	{
		// Opens the leaderboard for the given category with today's time scope.
		GameCenterBinding.showLeaderboardWithTimeScopeAndLeaderboard (GameCenterLeaderboardTimeScope.Today, categoryId);
	}
	
	public void Initialize ()
	{
		// Queued scores are only reloaded and resent after this subscription; nothing in this
		// class calls Initialize itself.
		GameCenterManager.playerAuthenticated += playerAuthenticated;
	}
	
	void playerAuthenticated()
	{
		LoadLocallyStoredUnsyncedLeaderboardScores();
		SyncUnsyncedLeaderboardScores();
	}
		
	void OnDestroy ()
	{	
		GameCenterManager.playerAuthenticated -= playerAuthenticated;
		_current = null;
	}
}

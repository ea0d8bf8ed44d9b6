using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Keeps the profile's changes that the server has not seen yet: coins, diamonds, bought energy,
/// level gain, sessions played, the best unsynced score and the match stats, saved in
/// EncryptedPlayerPrefs after each change so a restart finds them. A sync, while logged in and
/// connected, posts the match stats one by one and then the other changes as one batch; what the
/// server took is subtracted (changes made meanwhile stay), and the profile the batch returns goes
/// out as NotifyProfileUpdated. A failed call keeps what it did not send for the next sync.
/// </summary>
public class TransactionManager : MonoBehaviour {
	private const string UNSYNCED_TRANSACTIONS_KEY = "UNSYNCED_TRANSACTIONS";

	private static TransactionManager _current = null;

	private double _coins;
	private double _diamonds;
	private double _energy;
	private double _levelGain;
	private int _sessionsPlayed;
	private int _highscore;
	private List<MatchStat> _matchStats = new List<MatchStat>();
	private bool _syncing = false;

	public static TransactionManager Current {
		get {
			return _current;
		}
	}

	void Awake() {
		_current = this;
	}

	void OnDestroy() {
		if (_current == this) {
			_current = null;
		}
	}

	/// <summary>
	/// Loads the saved unsynced changes; nothing saved leaves them all at zero.
	/// </summary>
	public void Initialize() {
		_matchStats.Clear();
		Hashtable ht = MiniJSON.jsonDecode(EncryptedPlayerPrefs.GetString(UNSYNCED_TRANSACTIONS_KEY, string.Empty)) as Hashtable;
		if (ht == null) {
			_coins = _diamonds = _energy = _levelGain = 0;
			_sessionsPlayed = _highscore = 0;
			return;
		}
		_coins = ReadDouble(ht, "coins");
		_diamonds = ReadDouble(ht, "diamonds");
		_energy = ReadDouble(ht, "energy");
		_levelGain = ReadDouble(ht, "level");
		_sessionsPlayed = (int)ReadDouble(ht, "sessions_played");
		_highscore = (int)ReadDouble(ht, "highscore");
		ArrayList stats = ht["matchStats"] as ArrayList;
		if (stats != null) {
			foreach (object stat in stats) {
				Hashtable statHt = stat as Hashtable;
				if (statHt != null) {
					_matchStats.Add(MatchStat.CreateFromHashtable(statHt));
				}
			}
		}
	}

	public int GetUnsyncedCoins() {
		return (int)_coins;
	}

	public int GetUnsyncedDiamonds() {
		return (int)_diamonds;
	}

	public int GetUnsyncedEnergy() {
		return (int)_energy;
	}

	public double GetUnsyncedLevelGain() {
		return _levelGain;
	}

	/// <summary>
	/// The best score of the rounds not yet synced, 0 when there are none.
	/// </summary>
	public int GetUnsyncedHighscore() {
		return _highscore;
	}

	public void AddUnsyncedCoins(double amount) {
		_coins += amount;
		Save();
	}

	public void AddUnsyncedDiamonds(double amount) {
		_diamonds += amount;
		Save();
	}

	public void AddUnsyncedEnergy(double amount) {
		_energy += amount;
		Save();
	}

	public void AddUnsyncedLevelGain(double amount) {
		_levelGain += amount;
		Save();
	}

	public void AddUnsyncedSessionPlayed() {
		_sessionsPlayed++;
		Save();
	}

	public void AddUnsyncedMatchStat(MatchStat matchStat) {
		_matchStats.Add(matchStat);
		if (matchStat.finalScore > _highscore) {
			_highscore = matchStat.finalScore;
		}
		Save();
	}

	/// <summary>
	/// Does nothing while a sync is running, when not logged in, or when the server or the network
	/// is out of reach; the changes then wait for a later call.
	/// </summary>
	public void SyncUnsyncedTransactionsAndCleanup() {
		if (_syncing || BribetiaManager.Current == null || !BribetiaManager.Current.IsLoggedIn || !BribetiaManager.Current.IsConnected
			|| Application.internetReachability == NetworkReachability.NotReachable) {
			return;
		}
		_syncing = true;
		PostMatchStats(new List<MatchStat>(_matchStats));
	}

	private void PostMatchStats(List<MatchStat> stats) {
		if (stats.Count == 0) {
			PostBatch();
			return;
		}
		MatchStat stat = stats[0];
		stats.RemoveAt(0);
		BribetiaManager.Current.PostMatchStat(stat.GetHashtable(), delegate(object o) {
			_matchStats.Remove(stat);
			Save();
			PostMatchStats(stats);
		}, delegate(BribetiaHTTPError error) {
			_syncing = false;
		});
	}

	private void PostBatch() {
		double coins = _coins, diamonds = _diamonds, energy = _energy, levelGain = _levelGain;
		int sessionsPlayed = _sessionsPlayed, highscore = _highscore;

		ArrayList currencies = new ArrayList();
		AddCurrency(currencies, Currencies.Currency.Coins, coins);
		AddCurrency(currencies, Currencies.Currency.Diamonds, diamonds);
		AddCurrency(currencies, Currencies.Currency.Energy, energy);
		AddCurrency(currencies, Currencies.Currency.Level, levelGain);
		AddCurrency(currencies, Currencies.Currency.SessionsPlayed, sessionsPlayed);
		Hashtable batch = new Hashtable();
		batch.Add("currencies", currencies);
		if (highscore > 0) {
			batch.Add("highscore", highscore);
		}

		BribetiaManager.Current.PostBatch(batch, delegate(Hashtable profileHt) {
			_syncing = false;
			_coins -= coins;
			_diamonds -= diamonds;
			_energy -= energy;
			_levelGain -= levelGain;
			_sessionsPlayed -= sessionsPlayed;
			// A better score that arrived during the sync stays unsynced.
			if (_highscore == highscore && _matchStats.Count == 0) {
				_highscore = 0;
			}
			Save();
			if (profileHt != null) {
				Messenger<BribetiaProfileObject>.Invoke("NotifyProfileUpdated", BribetiaProfileObject.CreateFromHashtable(profileHt));
			}
		}, delegate(BribetiaHTTPError error) {
			_syncing = false;
		});
	}

	private static void AddCurrency(ArrayList currencies, Currencies.Currency currency, double amount) {
		if (amount != 0) {
			currencies.Add(new BribetiaCurrencyObject(currency, amount).GetHashtable());
		}
	}

	private static double ReadDouble(Hashtable ht, string key) {
		return ht[key] is double ? (double)ht[key] : 0;
	}

	private void Save() {
		Hashtable ht = new Hashtable();
		ht.Add("coins", _coins);
		ht.Add("diamonds", _diamonds);
		ht.Add("energy", _energy);
		ht.Add("level", _levelGain);
		ht.Add("sessions_played", _sessionsPlayed);
		ht.Add("highscore", _highscore);
		ArrayList stats = new ArrayList();
		foreach (MatchStat stat in _matchStats) {
			stats.Add(stat.GetHashtable());
		}
		ht.Add("matchStats", stats);
		EncryptedPlayerPrefs.SetString(UNSYNCED_TRANSACTIONS_KEY, MiniJSON.jsonEncode(ht));
		EncryptedPlayerPrefs.Save();
	}
}

/*
 * Holds one match's statistics and converts them to and from a Hashtable. The constructor is
 * private, so instances come from CreateEmpty or CreateFromHashtable. During play, StartTimer and
 * EndTimer record Time.time, and EndTimer stores the difference in timePlayed. RegisterMatchLength
 * counts each length, and the two Update methods keep running maxima. GetHashtable writes every
 * field into a new table, with matchLengths as a nested table keyed by strings.
 * CreateFromHashtable reads each key that is present through ToString and TryParse. dataHashtable
 * holds the table an instance was loaded from, or an empty one, and GetHashtable does not change
 * it.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;

public class MatchStat : IHashable {
    public int finalScore;
    public float highestMultiplier;
    public int singleMoveBestScore;
    public int singleMoveHighestAmountOfDestroyedBlocks;   
    public int amountOfClocks;
    public int amountOfSmallBombs;
    public int amountOfLineBombs;
    public int amountOfCrossBombs;
    public int amountOfHybercubes;
    public string timestamp;
    
    /// <summary>
    /// Maps a length to the number of times it was registered.
    /// </summary>
    private Dictionary<int, int> matchLengths;
    private float _startTime;
    private float _endTime;
    private float timePlayed;
    public Hashtable dataHashtable;


    private MatchStat() {
        matchLengths = new Dictionary<int, int>();
    }

    public void StartTimer() {
        _startTime = Time.time;
    }

    public void EndTimer() {
        _endTime = Time.time;
        timePlayed = GetPlayedTime();
    }

    public void RegisterMatchLength(int length) {
        int value = 0;
        // Registering 3, 3 and 5 leaves {3: 2, 5: 1}.
        if(matchLengths.TryGetValue(length, out value)) {
            matchLengths[length]++;
        }
        else {
            matchLengths.Add(length, 1);
        }
    }

    public DateTime GetTimeStampInDateTime() {
        DateTime returnedTime = DateTime.MinValue;
        // Returns whatever TryParseUTC leaves in the value, which starts as DateTime.MinValue,
        // whether or not the parse succeeded.
        BribetiaHTTP.TryParseUTC (timestamp, out returnedTime);
        return returnedTime;
    }

    public void SetTimeStampToUTCNow() {
        DateTime utcTimeUTC = DateTime.UtcNow;
        // Uses the same BribetiaHTTP.DateFormat that GetTimeStampInDateTime parses with.
        timestamp = utcTimeUTC.ToString(BribetiaHTTP.DateFormat);
    }

    public void UpdateSingleMoveBestScore(int newVal) {
        // Keeps the largest value: 120 followed by 80 leaves 120.
        if(singleMoveBestScore < newVal) {
            singleMoveBestScore = newVal;
        }
    }

    public void UpdateSingleMoveHighestAmountOfDestroyedBlocks(int newVal) {
        if(singleMoveHighestAmountOfDestroyedBlocks < newVal) {
            singleMoveHighestAmountOfDestroyedBlocks = newVal;
        }
    }

    public float GetPlayedTime() {
        // The result is meaningful only after both timers have run. Before EndTimer, _endTime is
        // still 0, so the result is minus the start time.
        return _endTime - _startTime;
    }

    public static MatchStat CreateEmpty() {
        return new MatchStat() { dataHashtable = new Hashtable() };
    }

    /// <summary>
    /// A missing key leaves its field at the default. A value that fails to parse sets the field to
    /// 0, since TryParse writes 0 on failure.
    /// </summary>
    public static MatchStat CreateFromHashtable(Hashtable ht) {
        MatchStat matchStat = new MatchStat();
        matchStat.dataHashtable = ht;

        if(ht.ContainsKey("finalScore")) {
            Int32.TryParse(ht["finalScore"].ToString(), out matchStat.finalScore);
        }

        if(ht.ContainsKey("highestMultiplier")) {
            Single.TryParse(ht["highestMultiplier"].ToString(), out matchStat.highestMultiplier);
        }

        if(ht.ContainsKey("singleMoveBestScore")) {
            Int32.TryParse(ht["singleMoveBestScore"].ToString(), out matchStat.singleMoveBestScore);
        }

        if(ht.ContainsKey("singleMoveHighestAmountOfDestroyedBlocks")) {
            Int32.TryParse(ht["singleMoveHighestAmountOfDestroyedBlocks"].ToString(), out matchStat.singleMoveHighestAmountOfDestroyedBlocks);
        }

        if(ht.ContainsKey("amountOfClocks")) {
            Int32.TryParse(ht["amountOfClocks"].ToString(), out matchStat.amountOfClocks);
        }

        if(ht.ContainsKey("amountOfSmallBombs")) {
            Int32.TryParse(ht["amountOfSmallBombs"].ToString(), out matchStat.amountOfSmallBombs);
        }

        if(ht.ContainsKey("amountOfLineBombs")) {
            Int32.TryParse(ht["amountOfLineBombs"].ToString(), out matchStat.amountOfLineBombs);
        }

        if(ht.ContainsKey("amountOfCrossBombs")) {
            Int32.TryParse(ht["amountOfCrossBombs"].ToString(), out matchStat.amountOfCrossBombs);
        }

        if(ht.ContainsKey("amountOfHybercubes")) {
            Int32.TryParse(ht["amountOfHybercubes"].ToString(), out matchStat.amountOfHybercubes);
        }

        if(ht.ContainsKey("timestamp")) {
            // A stat saved before its timestamp was set holds null here.
            matchStat.timestamp = ht["timestamp"] as string;
        }

        if(ht.ContainsKey("matchLengths")) {
            // GetHashtable writes the keys as strings, so each key and count is parsed back to int
            // here.
            Hashtable serializedMap = (Hashtable)ht["matchLengths"];

            foreach(DictionaryEntry entry in serializedMap) {
                int key = -1;
                Int32.TryParse(entry.Key.ToString(), out key);

                int value = -1;
                Int32.TryParse(entry.Value.ToString(), out value);

                if(key != -1 && value != -1) {
                    matchStat.matchLengths.Add(key, value);
                }
            }
        }
        if(ht.ContainsKey("timePlayed")) {
            Single.TryParse(ht["timePlayed"].ToString(), out matchStat.timePlayed);
        }

        return matchStat;
    }

    public Hashtable GetHashtable() {
        Hashtable ht = new Hashtable();

        ht.Add("finalScore", finalScore);
        ht.Add("highestMultiplier", highestMultiplier);
        ht.Add("singleMoveBestScore", singleMoveBestScore);
        ht.Add("singleMoveHighestAmountOfDestroyedBlocks", singleMoveHighestAmountOfDestroyedBlocks);
        ht.Add("amountOfClocks", amountOfClocks);
        ht.Add("amountOfSmallBombs", amountOfSmallBombs);
        ht.Add("amountOfLineBombs", amountOfLineBombs);
        ht.Add("amountOfCrossBombs", amountOfCrossBombs);
        ht.Add("amountOfHybercubes", amountOfHybercubes);
        // Stays null unless SetTimeStampToUTCNow ran or the loaded table held a string.
        ht.Add("timestamp", timestamp);

        Hashtable serializedMap = new Hashtable();
        foreach(KeyValuePair<int, int> kvp in matchLengths) {
            serializedMap.Add(kvp.Key.ToString(), kvp.Value);
        }
        ht.Add("matchLengths", serializedMap);

        // Zero unless EndTimer ran or a value was loaded.
        ht.Add("timePlayed", timePlayed);

        return ht;
    }
}

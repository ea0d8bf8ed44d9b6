/*
 * Holds one player's score with the week number and UTC time it was recorded, and converts it to
 * and from a Hashtable whose timestamp is a formatted string. CreateFromHashtable starts from a
 * fresh instance, so any missing key keeps the constructor's current-week and current-time
 * defaults.
 */
using System;
using System.Collections;

public class PlayerStats : IHashable
{
	public int score;
	public int week;
	public DateTime timestamp;
	
	public PlayerStats() : this(0) {}
	
	public PlayerStats(int score)
	{
		this.score = score;
		this.week = DateTime.UtcNow.WeekNumber();
		this.timestamp = DateTime.UtcNow;
	}
	
	public static DateTime GetTimeStampInDateTime(string timestamp)
	{
		DateTime ret = DateTime.MinValue;
		// If parsing fails, TryParse sets ret to DateTime.MinValue, so an unreadable timestamp
		// yields MinValue instead of throwing.
		DateTime.TryParse(timestamp, out ret);
		return ret;
	}
	
	public Hashtable GetHashtable()
	{
		var ht = new Hashtable();
		
		ht.Add("score", score);
		ht.Add("week", week);
		ht.Add("timestamp", timestamp.ToString(BribetiaHTTP.DateFormat));

		return ht;
	}
	
	public static PlayerStats CreateFromHashtable(Hashtable ht)
	{
		PlayerStats newstats = new PlayerStats();

		if (ht.ContainsKey("score"))
			newstats.score = (int)ht["score"];
		if (ht.ContainsKey("week"))
			newstats.week = (int)ht["week"];
		if (ht.ContainsKey("timestamp"))
			newstats.timestamp = GetTimeStampInDateTime(ht["timestamp"].ToString());
		
		return newstats;
	}

}

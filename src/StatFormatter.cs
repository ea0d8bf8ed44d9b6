/*
 * Turns a Stat into display text based on its value type: floats with two decimals, ints and
 * strings as they are, each wrapped in an optional prefix and suffix. GetFormattedTime reads a
 * float stat as seconds and lists only the non-zero units.
 */
using UnityEngine;

public static class StatFormatter
{
	public static string GetFormattedValue(Stat stat) 
	{
		return GetFormattedValue (stat, string.Empty, string.Empty);
	}

	public static string GetFormattedValue(Stat stat, string prefix, string endfix)
	{
		switch (stat.valueType) {
		case StatValueType.FloatValue:
			return prefix + string.Format("{0:0.00}", stat.floatValue) + endfix;
		case StatValueType.IntValue:
			return prefix + stat.intValue.ToString() + endfix;
		case StatValueType.StringValue:
			return prefix + stat.stringValue + endfix;
		default:
			return string.Empty;
		}
	}

	/// <summary>
	/// Example: 3725.4 seconds gives " 1h 2m 5s", with a leading space because every part starts
	/// with one. Fractions of a second are dropped; non-float stats and values under one second
	/// give "0s".
	/// </summary>
	public static string GetFormattedTime(Stat stat)
	{
		string stringToReturn = string.Empty;

		if (stat.valueType == StatValueType.FloatValue) {
			System.TimeSpan timeSpan = System.TimeSpan.FromSeconds(stat.floatValue);

			if (timeSpan.Days > 0) {
				stringToReturn += " " + timeSpan.Days + "d";
			}
			if (timeSpan.Hours > 0) {
				stringToReturn += " " + timeSpan.Hours + "h";
			}
			if (timeSpan.Minutes > 0) {
				stringToReturn += " " + timeSpan.Minutes + "m";
			}
			if (timeSpan.Seconds > 0) {
				stringToReturn += " " + timeSpan.Seconds + "s";
			}
		}

		if (stringToReturn == string.Empty) {
			stringToReturn = "0s";
		}

		return stringToReturn;
	}
}

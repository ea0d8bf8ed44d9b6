using System.Globalization;

/// <summary>
/// Number and text formatting for labels. Numbers use commas between thousands whatever the
/// device's culture.
/// </summary>
public static class StringFormatter {
	/// <summary>
	/// 12345 gives "12,345".
	/// </summary>
	public static string GetThousandFormattedText(long value) {
		return value.ToString("#,0", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// For tight labels: from 100,000 on the value is shown in whole thousands, so 123456 gives
	/// "123K"; below that it is GetThousandFormattedText, so 12345 gives "12,345".
	/// </summary>
	public static string GetThousandFormattedTextWithK(long value) {
		if (value >= 100000 || value <= -100000) {
			return GetThousandFormattedText(value / 1000) + "K";
		}
		return GetThousandFormattedText(value);
	}

	/// <summary>
	/// A value already in percent, rounded to whole: 20.4 gives "20%".
	/// </summary>
	public static string GetPercentage(double percentage) {
		return percentage.ToString("0", CultureInfo.InvariantCulture) + "%";
	}

	/// <summary>
	/// True when the text has a character outside ASCII, which the sprite fonts cannot draw.
	/// </summary>
	public static bool ContainsUnicodeCharacter(string text) {
		if (text == null) {
			return false;
		}
		foreach (char c in text) {
			if (c > 127) {
				return true;
			}
		}
		return false;
	}
}

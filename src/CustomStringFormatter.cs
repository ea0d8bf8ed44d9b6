/// <summary>
/// Number formatting for combat texts.
/// </summary>
public static class CustomStringFormatter {
	/// <summary>
	/// 1234567 gives "1,234,567".
	/// </summary>
	public static string FormatNumbersWithComma(int value) {
		return StringFormatter.GetThousandFormattedText(value);
	}
}

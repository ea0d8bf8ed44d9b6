/// <summary>
/// Which value field of a Stat holds its value.
/// </summary>
public enum StatValueType {
	FloatValue,
	IntValue,
	StringValue
}

/// <summary>
/// One statistic; valueType says which value field is used.
/// </summary>
[System.Serializable]
public class Stat {
	public StatValueType valueType;
	public float floatValue;
	public int intValue;
	public string stringValue;
}

/// <summary>
/// A DeviceType without its resolution tag.
/// </summary>
public enum DeviceFamily {
	Phone,
	Tablet
}

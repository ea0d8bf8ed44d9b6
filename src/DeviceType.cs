/// <summary>
/// Kind of device the game runs on: a family name followed by LowRes, MediumRes or HighRes.
/// </summary>
public enum DeviceType {
	PhoneLowRes,
	PhoneMediumRes,
	PhoneHighRes,
	TabletLowRes,
	TabletMediumRes,
	TabletHighRes
}

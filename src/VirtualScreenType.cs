/// <summary>
/// Screen shapes the layout is made for; IglooSceneManager gives the world size of each.
/// </summary>
public enum VirtualScreenType {
	iPhone5,
	iPad,
	TV1080,
	PC1080,
	PC1280x800
}

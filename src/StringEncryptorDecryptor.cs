/// <summary>
/// Meant to hide a key kept in scene data. This project keeps no hidden key in its scenes, so it
/// hands its input back unchanged.
/// </summary>
public static class StringEncryptorDecryptor {
	public static string EncryptDecrypt(string text) {
		return text;
	}
}

using System.Collections;

/// <summary>
/// Class that defines a Bribetia answer on a request
/// </summary>
public class BribetiaHTTPResponse {
	/// <summary>
	/// These stay null unless the code that creates the response fills them in.
	/// </summary>
	public Hashtable headers;
	public string text;
	/// <summary>
	/// Bytes of the received data. Only filled when request type == AssetBundle
	/// </summary>
	public byte[] bytes;
}

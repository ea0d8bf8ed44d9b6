/*
 * Holds Inspector settings: a target folder object, a source path and a file filter.
 */
using UnityEngine;

public class CopyGraphics: MonoBehaviour {

	public Object toUnityFolder;
	public string fromFolderPath = string.Empty;
	public string fileFilter = "*.png";
}

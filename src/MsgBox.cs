using UnityEngine;

/// <summary>
/// Shows a message to the player: the player prints it.
/// </summary>
public static class MsgBox {
	public static void Show(string text) {
		Show(text, false);
	}

	/// <summary>
	/// With alsoLog the text goes to the debug log as well.
	/// </summary>
	public static void Show(string text, bool alsoLog) {
		Player.Say("message box: " + text);
		if (alsoLog) {
			Debug.Log(text);
		}
	}
}

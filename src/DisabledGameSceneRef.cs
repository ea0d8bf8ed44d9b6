using UnityEngine;

/// <summary>
/// Sits on an active object tagged "DisabledGameSceneRef" and points at the game scene's root,
/// which is loaded inactive.
/// </summary>
public class DisabledGameSceneRef : MonoBehaviour {
	public GameObject gameScene;
}

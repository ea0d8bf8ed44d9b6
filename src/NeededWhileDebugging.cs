using UnityEngine;

/**
 * @brief	Needed while debugging.
 */
public class NeededWhileDebugging : MonoBehaviour {
    /*
     	 * @brief	Event, called when the awake.
     	 */
    private void Awake() {
        // Only in play mode: when the app has not loaded, the scene name is stored and reloaded
        // together with the init scene.
        if (Application.isPlaying) {
            if (IglooAppManager.IsLoaded == false) {
                GameBasicsManager.debugLoadedFromScene = Application.loadedLevelName;
                IglooAppManager.ReloadSceneTogetherWithInitScene("GameBasics");
            }
            else {
                // Once the app is loaded this helper object removes itself.
                Destroy(gameObject);
            }
        }
    }

    /*
     	 * @brief	Event, called when the enable.
     	 */
    private void OnEnable() {
    }
}

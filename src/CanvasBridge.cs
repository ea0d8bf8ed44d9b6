/*
 * Exposes the most recently awakened instance as Current and forwards a received Facebook access
 * token to callback. The token is dropped when no callback is set.
 */
using UnityEngine;

public class CanvasBridge : MonoBehaviour {
    public System.Action<string> callback;

    private static CanvasBridge _current = null;
    public static CanvasBridge Current {
        get { return _current; }
    }

    // Use this for initialization
    void Awake () {
        _current = this;
    }

    void OnEnable()
    {
    }

    void OnDestroy() {
        _current = null;
    }

    public void SetFacebookAccessToken(string token)
    {
        if( callback != null )
          callback(token);        
    }
}

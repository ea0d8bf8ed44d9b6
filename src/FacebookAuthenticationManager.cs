using System;
using UnityEngine;

public class FacebookAuthenticationManager : MonoBehaviour
{
    public string[] fbReadPermissions = new string[] { "email" };
    public string[] fbPublishPermissions = new string[] { "publish_actions" };

    private bool _loggedOnToFacebookOnDevice = false;

    private IFacebookPlatformAuthenticationManager _facebookPlatformAuthenticationManager;

    private bool _initialized = false;
    private string _debugAccessToken;

    private string _host = "graph.facebook.com";
    private string _fbAppId = string.Empty;
    private string _accessToken = string.Empty;

    private static FacebookAuthenticationManager _current = null;

    public bool LoggedInOnToFacebookOnDevce
    {
        get { return _loggedOnToFacebookOnDevice; }
    }

    public bool Initialized
    {
        get { return _initialized; }
    }

    public string DebugAccessToken
    {
        get { return _debugAccessToken; }
    }

    public static FacebookAuthenticationManager Current {
        get { return _current; }
    }

    void Awake() {
        _current = this;
        _initialized = false;
    }

    void OnDestroy() {
        if (_facebookPlatformAuthenticationManager != null) {
            _facebookPlatformAuthenticationManager.Destroy();
        }

        StopAllCoroutines();

        _current = null;
    }

    public void Init(string facebookAppId, string debugAccessToken) {
        _debugAccessToken = debugAccessToken;
        Init(facebookAppId);
    }

    public void Init(string facebookAppId) {
        if (Initialized) return;

        _loggedOnToFacebookOnDevice = false;
        _fbAppId = facebookAppId;
#if UNITY_IPHONE && !UNITY_EDITOR
			_facebookPlatformAuthenticationManager = new iOSFacebookPlatformAuthenticationManager();
#elif UNITY_ANDROID && !UNITY_EDITOR
		_facebookPlatformAuthenticationManager = new AndroidFacebookPlatformAuthenticationManager();
#endif

        if (_facebookPlatformAuthenticationManager != null) {
            _facebookPlatformAuthenticationManager.Init(_fbAppId);

            _initialized = true;
        }
    }

    public void Login(Action<string> successCallback, Action<string> failureCallback) {
        if (this.Initialized) {
            _facebookPlatformAuthenticationManager.LoginWithRequestedReadPermissions(fbReadPermissions, fbPublishPermissions, (response) => {
                _loggedOnToFacebookOnDevice = true;
                successCallback(response);
            }, failureCallback);
        } else {
            CallCallbackWithNotInitializedError(failureCallback);
        }
    }

    public void Logout(Action successCallback, Action<string> failureCallback) {
        if (this.Initialized) {
            _facebookPlatformAuthenticationManager.Logout(() => {
                _loggedOnToFacebookOnDevice = false;
                successCallback();
            }, failureCallback);
        } else {
            CallCallbackWithNotInitializedError(failureCallback);
        }
    }

    void CallCallbackWithNotInitializedError(Action<string> failureCallback) {
        failureCallback("NOT INITIALIZED");
    }

    public bool HasPublishPermissions() {
        return true;
    }

    public void ReauthorizeWithPublishPermissions(string accessToken, Action<string> successCallback, Action<string> failureCallback) {
        _facebookPlatformAuthenticationManager.ReauthorizeWithPublishPermissions(accessToken, fbPublishPermissions, successCallback, failureCallback);
    }
}

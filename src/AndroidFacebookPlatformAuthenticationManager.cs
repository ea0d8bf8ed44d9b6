/*
 * Wraps the Android Facebook plugin behind IFacebookPlatformAuthenticationManager. Init starts the
 * plugin with an app id and subscribes to FacebookManager's static events. Destroy must remove the
 * same handlers, because static events would otherwise keep this object reachable and calling
 * back. Login and Logout each store one pending callback pair, and the handlers call the matching
 * callback once and then clear the pair. An event with nothing pending is therefore ignored, and a
 * second request made before an answer replaces the earlier callbacks.
 */
using UnityEngine;
using System;

public class AndroidFacebookPlatformAuthenticationManager : IFacebookPlatformAuthenticationManager
{
    private Action<string> _successLoginCallback;
    private Action<string> _failureLoginCallback;
	
	private Action _successLogoutCallback;
    private Action<string> _failureLogoutCallback;
	
	public AndroidFacebookPlatformAuthenticationManager()
	{
		
	}
	
    public void Init(string fbAppId)
    {
        // Must be called before any login, because the result handlers are only subscribed here.
        FacebookAndroid.init(fbAppId);

        FacebookManager.loginSucceededEvent += OnFacebookLogin;
        FacebookManager.loginFailedEvent += OnFacebookLoginFailed;
        FacebookManager.loggedOutEvent += OnFacebookDidLogoutEvent;
        FacebookManager.accessTokenExtendedEvent += OnFacebookDidExtendTokenEvent;
        FacebookManager.sessionInvalidatedEvent += OnFacebookSessionInvalidatedEvent;
        FacebookManager.facebookReauthorizationWithReadPermissionsSucceededEvent += OnFacebookReauthorizationWithReadPermissionsSucceededEvent;
        FacebookManager.facebookReauthorizationWithReadPermissionsFailedEvent += OnFacebookReauthorizationWithReadPermissionsFailedEvent;
    }

    public void LoginWithRequestedReadPermissions(string[] readPermissions,
                                                    string[] writePermissions,
                                                    Action<string> successCallback,
                                                    Action<string> failureCallback) {
        _successLoginCallback = successCallback;
        _failureLoginCallback = failureCallback;
		
		// Read and write permissions go together in one single-sign-on request, read permissions
		// first.
		System.Collections.Generic.List<string> permissions = new System.Collections.Generic.List<string>();
		foreach(string perm in readPermissions) {
			permissions.Add(perm);	
		}
		
		foreach(string perm in writePermissions) {
			permissions.Add(perm);	
		}
		
		foreach(string perm in permissions) {
			Debug.Log("permission: " + perm);	
		}
        // The result arrives later through OnFacebookLogin or OnFacebookLoginFailed.
        FacebookAndroid.loginWithSingleSignOn(permissions.ToArray());
    }
	
	public void Logout(Action successCallback, Action<string> failureCallback)
	{
        _successLogoutCallback = successCallback;
        _failureLogoutCallback = failureCallback;
		
        Debug.Log("Logout from iOS manager");
        FacebookAndroid.logout();
	}
	
	public void ReauthorizeWithPublishPermissions(string accessToken,
                                                    string[] writePermissions,
                                                    Action<string> successCallback,
                                                    Action<string> failureCallback) {
		// Returns the given token at once without asking the plugin, and failureCallback is never
		// called.
		successCallback(accessToken);
    }

    public void Destroy() {
        FacebookManager.loginSucceededEvent -= OnFacebookLogin;
        FacebookManager.loginFailedEvent -= OnFacebookLoginFailed;
        FacebookManager.loggedOutEvent -= OnFacebookDidLogoutEvent;
        FacebookManager.accessTokenExtendedEvent -= OnFacebookDidExtendTokenEvent;
        FacebookManager.sessionInvalidatedEvent -= OnFacebookSessionInvalidatedEvent;
        FacebookManager.facebookReauthorizationWithReadPermissionsSucceededEvent -= OnFacebookReauthorizationWithReadPermissionsSucceededEvent;
        FacebookManager.facebookReauthorizationWithReadPermissionsFailedEvent -= OnFacebookReauthorizationWithReadPermissionsFailedEvent;
    }

    private void OnFacebookLogin() {
        if (_successLoginCallback != null) {
            Debug.Log("LOGGED IN ANDROID");
            // The token is read from the plugin at the moment the login event arrives.
            _successLoginCallback(FacebookAndroid.getAccessToken());
            _successLoginCallback = null;
            _failureLoginCallback = null;
        }
    }

    private void OnFacebookLoginFailed(string error) {
        if (_failureLoginCallback != null) {
            _failureLoginCallback(error);
            _successLoginCallback = null;
            _failureLoginCallback = null;
        }
    }

    private void OnFacebookDidLogoutEvent() {
		Debug.Log("Logout callback!");
        // A logout event with no pending request is only logged.
        if (_successLogoutCallback != null) {
			Debug.Log("CALLING BACK!");
            _successLogoutCallback();
            _successLogoutCallback = null;
            _failureLogoutCallback = null;
        }
    }

    /// <summary>
    /// Token extension and session invalidation are only logged, and no callback is called.
    /// </summary>
    private void OnFacebookDidExtendTokenEvent(DateTime newExpiry) {
        Debug.Log("facebookDidExtendTokenEvent: " + newExpiry);
    }

    private void OnFacebookSessionInvalidatedEvent() {
        Debug.Log("facebookSessionInvalidatedEvent");
    }
	
    private void OnFacebookReauthorizationWithReadPermissionsSucceededEvent() {
        // A read-permission reauthorization success answers the pending logout request, and a
        // failure answers the pending login request. Each clears its own pair.
        if (_successLogoutCallback != null) {
            _successLogoutCallback();
            _successLogoutCallback = null;
            _failureLogoutCallback = null;
        }
    }

    private void OnFacebookReauthorizationWithReadPermissionsFailedEvent(string error) {
        if (_failureLoginCallback != null) {
            _failureLoginCallback(error);
            _successLoginCallback = null;
            _failureLoginCallback = null;
        }
    }
}

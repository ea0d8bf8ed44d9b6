using System;

/// <summary>
/// One platform's Facebook sign-in, as FacebookAuthenticationManager drives it. Init comes
/// first; Destroy lets go of the platform's events.
/// </summary>
public interface IFacebookPlatformAuthenticationManager {
	void Init(string fbAppId);

	void LoginWithRequestedReadPermissions(string[] readPermissions, string[] writePermissions, Action<string> successCallback, Action<string> failureCallback);

	void Logout(Action successCallback, Action<string> failureCallback);

	void ReauthorizeWithPublishPermissions(string accessToken, string[] writePermissions, Action<string> successCallback, Action<string> failureCallback);

	void Destroy();
}

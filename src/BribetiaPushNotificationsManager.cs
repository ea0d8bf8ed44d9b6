/*
 * Sends the device push token to the backend at most once per session, once both a token and a
 * login exist. The token arrives through OnRemoteRegistrationDidSucceed and the login through
 * NotifyLoggedIn, in either order. Each path calls TryToUpdateDeviceToken, which posts only while
 * unsynced and, on success, sets _synced and broadcasts NotifyPushNotificationsRegistered.
 */
using UnityEngine;
using System.Collections;

public class BribetiaPushNotificationsManager : MonoBehaviour
{
	private string _sessionPushDeviceToken = string.Empty;

	private bool _synced = false;

	private static BribetiaPushNotificationsManager _current = null;

	public static BribetiaPushNotificationsManager Current
	{
		get {
			return _current;
		}
	}

	void Awake()
	{
		_current = this;
		_synced = false;
	}

	void OnEnable()
	{
		Messenger.AddListener("NotifyLoggedIn", OnNotifyLoggedIn);
	}

	void OnDestroy()
	{
		Messenger.RemoveListener("NotifyLoggedIn", OnNotifyLoggedIn);

		StopAllCoroutines();
		_current = null;
	}

	private void OnNotifyLoggedIn()
	{
		// A cached offline login also sends NotifyLoggedIn, so this posts only after a login that
		// reached the server.
		if (BribetiaManager.Current.IsConnected)
		{
			TryToUpdateDeviceToken();
		}
	}

	public bool IsNotificationsTurnedOn()
	{
		return true;
	}

	public void RegisterForRemotePushNotifications(P31RemoteNotificationType notificationType)
	{
	}

	public void UnregisterForRemotePushNotifications()
	{
	}

	private void OnRemoteRegistrationDidSucceed(string deviceToken)
	{
		_sessionPushDeviceToken = deviceToken;
		TryToUpdateDeviceToken();
	}

	private void TryToUpdateDeviceToken()
	{
		if (_synced == false && _sessionPushDeviceToken != string.Empty && BribetiaManager.Current.IsLoggedIn == true)
		{
			// Errors are ignored and _synced stays false, so a later login or token tries again.
			BribetiaManager.Current.PostDevicePushToken(_sessionPushDeviceToken,
				delegate(object result) {
					_synced = true;
					Messenger.Invoke("NotifyPushNotificationsRegistered");
				},
				delegate(BribetiaHTTPError error) {
				}
			);
		}
	}

	private void OnRemoteRegistrationDidFail(string error)
	{
	}

	private void OnRemoteNotificationWasReceived(Hashtable ht)
	{
	}
}

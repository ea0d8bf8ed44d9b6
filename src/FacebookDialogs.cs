/*
 * Drives the Facebook request dialogs for inviting friends and gifting energy, and keeps a record
 * of when energy was last gifted to each friend. The public entry points log in to the Facebook
 * SDK when needed, then show an "apprequests" dialog only while no other dialog is pending.
 * _activeFacebookDialogAction is that lock, and each dialog outcome event resets it to None. For a
 * gift, a completion URL containing "request=" yields an ID, and a server message of type
 * EnergyRequest is sent. Once the send succeeds, the gift time is saved to encrypted player prefs
 * as JSON and broadcast, and these saved times drive a 60-minute cooldown per friend.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FacebookDialogs : MonoBehaviour 
{
	#region Class members
	
	/// <summary>
	/// Prefs key of the JSON object that maps a friend ID to the local time string of the last
	/// gift.
	/// </summary>
	private const string SENT_LIFES_KEY = "SENT_LIFES";
	private Hashtable _sentLifesHashtable;
	/// <summary>
	/// Which dialog is currently open; None means another dialog may be shown.
	/// </summary>
	private FacebookDialogActions _activeFacebookDialogAction;
	
	#endregion
	
	#region Singleton implementation
	
	static FacebookDialogs _current = null;
	public static FacebookDialogs Current
	{
		get
		{
			return _current;
		}
	}	
	
	void Awake ()
	{
		_current = this;
		
		string sentLifesString = EncryptedPlayerPrefs.GetString(SENT_LIFES_KEY, string.Empty);
		Hashtable hashtable = (Hashtable)MiniJSON.jsonDecode(sentLifesString);
		// If decoding gives no table, start with an empty one so that later Contains and Add calls
		// have a table to work on.
		if (hashtable == null)
		{
			_sentLifesHashtable = new Hashtable();
		}
		else
		{
			_sentLifesHashtable = hashtable;
		}
	}

	void OnDestroy()
	{
		_current = null;	
	}

	void OnEnable ()
	{
		FacebookManager.dialogCompletedWithUrlEvent += OnDialogCompletedWithUrlEvent;
		FacebookManager.dialogFailedEvent += OnDialogFailedEvent;
		FacebookManager.dialogDidNotCompleteEvent += OnDialogDidNotCompleteEvent;
	}

	void OnDisable ()
	{
		FacebookManager.dialogCompletedWithUrlEvent -= OnDialogCompletedWithUrlEvent;
		FacebookManager.dialogFailedEvent -= OnDialogFailedEvent;
		FacebookManager.dialogDidNotCompleteEvent -= OnDialogDidNotCompleteEvent;
	}
		
	#endregion

	#region Class methods
	
	private bool CalculateDialogUrlResult(string url)
	{
		// A dialog counts as completed only when its URL carries "request=". A null URL counts as
		// not completed.
		if (url != null && url.Contains("request="))
		{
			return true;
		}
		else
		{
			return false;
		}
	}	
		
	private string ParseFacebookIDFromURL(string url)
	{
	   // Takes the text between the first '=' and the next '&'. This happens only when the URL has
	   // exactly three '=' and that text has exactly one '&'; for example, "p?a=111&b=222&c=3"
	   // gives "111". Any other shape gives string.Empty, which the caller treats as nothing to
	   // save.
	   string[] arrayWithRequestString = url.Split('=');
	   if (arrayWithRequestString.Length == 4)
	   {
			string requestString = arrayWithRequestString[1];
			string[] arrayWithUserIdString = requestString.Split('&');
			if (arrayWithUserIdString.Length == 2)
			{
				string userIdString = arrayWithUserIdString[0];
				return userIdString;
			}
	   }
	   
	   return string.Empty;
	}
	
	private void OnDialogCompletedWithUrlEvent(string url)
	{
		switch(_activeFacebookDialogAction)
		{
		case FacebookDialogActions.GiftEnergy:
			
			if (CalculateDialogUrlResult(url) == true)
			{
				string facebookID = ParseFacebookIDFromURL(url);
				if (facebookID != string.Empty)
				{
					SaveGiftetEnergyForFriend(facebookID);
				}
			}
						
			break;
		case FacebookDialogActions.InviteFriends:
			break;
		case FacebookDialogActions.PostStory:
			break;
		default:
			break;
		}
		
		// Reset after every completion, whatever the action was, so the next dialog can open.
		_activeFacebookDialogAction = FacebookDialogActions.None;		
	}
		
	private void OnDialogFailedEvent(string url)
	{
		_activeFacebookDialogAction = FacebookDialogActions.None;
	}
	
	private void OnDialogDidNotCompleteEvent()
	{
		_activeFacebookDialogAction = FacebookDialogActions.None;
	}	
	
	private void LoginToPlatformFacebookSDK(System.Action<string> successCallback, System.Action<string> failureCallback)
	{
		// Wraps the login so that a null callback is skipped instead of invoked.
		FacebookAuthenticationManager.Current.Login
		(
			(string response) =>
			{
				if (successCallback != null)
				{
					successCallback.Invoke(response);	
				}
			},
			(string fail) =>
			{
				if (failureCallback != null)
				{
					failureCallback.Invoke(fail);
				}
			}
		);
	}
	
	#endregion
	
	void Start () 
	{
		
	}
	
	public void RegisterGiftedEnergy(string facebookId)
	{
		if (_sentLifesHashtable.Contains(facebookId))
		{
			// Gifting again overwrites the earlier time, which restarts that friend's cooldown.
			_sentLifesHashtable[facebookId] = System.DateTime.Now.ToString(BribetiaHTTP.DateFormat);
		}
		else
		{
			_sentLifesHashtable.Add(facebookId, System.DateTime.Now.ToString(BribetiaHTTP.DateFormat));
		}
		
		// The whole table is re-encoded and saved on each gift, so the cooldown survives a
		// restart.
		EncryptedPlayerPrefs.SetString(SENT_LIFES_KEY, MiniJSON.jsonEncode(_sentLifesHashtable));
		EncryptedPlayerPrefs.Save();
		
		Messenger<string>.Invoke("NotifyGiftedEnergyToFacebookId", facebookId);
	}
	
	private void SaveGiftetEnergyForFriend(string facebookId)
	{
		BribetiaMessage snowMessage = new BribetiaMessage();
		snowMessage.recipient = facebookId;
		snowMessage.type = BribetiaMessage.Type.EnergyRequest;
		// The error callback does nothing, so a failed send records no gift and leaves the friend
		// off cooldown.
		BribetiaManager.Current.SendMessage(snowMessage.ToHashtable(), 
							delegate() 
							{
								// Save facebook ID and time once the gift is sent. Used for locking the gift button
								RegisterGiftedEnergy(facebookId);
							}, 
							delegate (BribetiaHTTPError error) 
							{
							});
	}
	
	public void InviteFriends()
	{
		// Without a server login and a connection, a no-internet message is shown and no Facebook
		// login is attempted.
		if (!BribetiaManager.Current.IsLoggedIn || !BribetiaManager.Current.IsConnected)
		{
			CutiesMessageView.Current.ShowMessageView(LocalizationManager.Current.NO_INTERNET_CAPTION, LocalizationManager.Current.NO_INTERNET_TEXT);
			return;
		}
		
		if (!FacebookAuthenticationManager.Current.LoggedInOnToFacebookOnDevce)
		{
			// A failed login does nothing; a successful one continues on to the invite.
			LoginToPlatformFacebookSDK(
				(string success) =>
				{
					InviteFriendsWhenLoggedIn();
				},
				(string failure) => {}
			);
		}
		else
		{
			InviteFriendsWhenLoggedIn();
		}
	}
	
	private void InviteFriendsWhenLoggedIn()
	{
		// These checks run again after a possible login, because the login reports back through a
		// callback. A pending dialog blocks a new one.
		if (_activeFacebookDialogAction == FacebookDialogActions.None &&
		    BribetiaManager.Current.IsLoggedIn &&
			FacebookAuthenticationManager.Current.LoggedInOnToFacebookOnDevce)
		{
			_activeFacebookDialogAction = FacebookDialogActions.InviteFriends;
			Dictionary<string, string> dialogParams = new Dictionary<string, string>();
			dialogParams.Add("title", GameSettingsManager.Current.GetActiveGameSettings().fbDialogInviteFriendTitle);
			dialogParams.Add("message", GameSettingsManager.Current.GetActiveGameSettings().fbDialogInviteFriendMessage);
			dialogParams.Add("frictionless", "1");
			
			FacebookAndroid.showDialog("apprequests", dialogParams);
		}
	}
	
	public void GiftEnergyToFacebookID(string facebookId)
	{
		if (!FacebookAuthenticationManager.Current.LoggedInOnToFacebookOnDevce)
		{
			LoginToPlatformFacebookSDK(
				(string success) => 
				{
					GiftEnergyToFacebookIDWhenLoggedIn(facebookId);
				},
				(string failure) => {}
			);
		}
		else
		{
			GiftEnergyToFacebookIDWhenLoggedIn(facebookId);
		}
	}
	
	private void GiftEnergyToFacebookIDWhenLoggedIn(string facebookId)
	{
		if (_activeFacebookDialogAction == FacebookDialogActions.None &&
		    BribetiaManager.Current.IsLoggedIn &&
			FacebookAuthenticationManager.Current.LoggedInOnToFacebookOnDevce)
		{
			// The dialog opens only for a friend with no cooldown left; otherwise the call does
			// nothing.
			if (GetTimeLeftOnGiftEnergyCooldownToFacebookId(facebookId).TotalSeconds <= 0)
			{
				_activeFacebookDialogAction = FacebookDialogActions.GiftEnergy;
				Dictionary<string, string> dialogParams = new Dictionary<string, string>();
				dialogParams.Add("title", GameSettingsManager.Current.GetActiveGameSettings().fbDialogSendGiftTitle);
				dialogParams.Add("message", GameSettingsManager.Current.GetActiveGameSettings().fbDialogSendGiftMessage);
				dialogParams.Add("to", facebookId);
				dialogParams.Add("frictionless", "1");
				
				FacebookAndroid.showDialog("apprequests", dialogParams);
			}
		}
	}
	
	public System.TimeSpan GetTimeLeftOnGiftEnergyCooldownToFacebookId(string facebookId)
	{
		if (_sentLifesHashtable.Contains(facebookId))
		{
			System.DateTime giftSendTime;
			// Times are stored with DateTime.Now, so the cooldown is measured in local time. An
			// entry that fails to parse counts as no cooldown.
			bool dateParseSuccess = System.DateTime.TryParse((string)_sentLifesHashtable[facebookId], out giftSendTime);
			if (dateParseSuccess)
			{
				// Example: for a gift at 10:00, this returns 15 minutes left at 10:45 and zero
				// from 11:00 on.
				giftSendTime = giftSendTime.AddMinutes(60);
				
				System.TimeSpan ts = giftSendTime - System.DateTime.Now;
				if(ts.TotalSeconds < 0) 
				{
					ts = new System.TimeSpan(0);
				}
				
				return ts;
			}
		}
		
		return new System.TimeSpan(0);
	}	
}

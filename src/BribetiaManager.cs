/*
 * Keeps the client's session with the Bribetia backend. A social-network access token is
 * exchanged through GET /auth for a profile, and every later call goes through get, post, put or
 * delete, which pass the current access token to BribetiaHTTP.Current.SignedRequest. Each
 * success goes through handleResponse and each failure through handleError; both can replace the
 * stored token from a response header and update the connected, logged-in and version-outdated
 * flags before the caller's callback runs. Initialize must run after Awake, and a cached token is
 * tried one frame later. State changes reach other components as Messenger notifications, and the
 * outdated flag survives restarts in PlayerPrefs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using Object = UnityEngine.Object;

public class BribetiaManager : MonoBehaviour
{
    /// <summary>
    /// Holds the latest token the server returned, in EncryptedPlayerPrefs; it is read on startup
    /// to log in without the social network and deleted on logout.
    /// </summary>
    public const string CACHED_AUTHENTICATION_TOKEN_KEY = "CACHED_AUTHENTICATION_TOKEN";

    // Headers
    public const string ACCESS_TOKEN_HEADER_KEY = "X-Bribetia-Access-Token";
    public const string NONCE_HEADER_KEY = "X-Bribetia-Nonce";
    public const string SIGNATURE_HEADER_KEY = "X-Bribetia-Signature";
    public const string DATE_HEADER_KEY = "Date";

    // A string identifying your Facebook App
    public string fbAppId = string.Empty;

    public string debugAuthenticationToken = string.Empty;

    // Try to reconnect to Bribetia if connection dropped
    public bool KeepTryingToConnectIfLoggedIn = true;
    /// <summary>
    /// Seconds RetryLogin waits between attempts; it is read on every loop pass, so a change
    /// applies from the next wait.
    /// </summary>
    public int KeepTryingToConnectIfLoggedInInterval = 30;

    private string _host = "https://api.example";
    /// <summary>
    /// Sent with every request. It starts empty, is set by LoginToBribetia, and is replaced by
    /// any token the server returns in the access-token header.
    /// </summary>
    private string _accessToken = string.Empty;

    /// <summary>
    /// True once a request has reached the server; handleError clears it only for
    /// HTTPRequestException, so a server-side error still counts as connected.
    /// </summary>
    private bool _isConnected = false;
    private bool _pauseAutoLogin = false;
    /// <summary>
    /// Can be true while _isConnected is false (a cached login that could not reach the server),
    /// which is exactly the state RetryLogin acts on.
    /// </summary>
    private bool _isLoggedIn = false;
    private bool _versionOutdated = false;
    private string _versionOutdatedMessage;
    [HideInInspector]
    public BribetiaProfileObject Profile;

    private static BribetiaManager _current = null;

    /// <summary>
    /// The key includes the game version, so a flag stored by one build is read as 0 by a build
    /// with a different version number.
    /// </summary>
    public string GetVersionOutdatedKey()
    {
        return "VERSION_OUTDATED_" + AppManager.Current.gameVersionNumber;
    }

    /// <summary>
    /// Returns the PlayerPrefs key for the stored message text, also per game version.
    /// </summary>
    public string GetVersionOutdatedMessage()
    {
        return "VERSION_OUTDATED_MESSAGE_" + AppManager.Current.gameVersionNumber;
    }

    public bool IsConnected
    {
        get
        {
            return _isConnected;
        }
    }

    public bool IsLoggedIn
    {
        get
        {
            return _isLoggedIn;
        }
    }


    public bool VersionOutdated
    {
        get
        {
            return _versionOutdated;
        }
        // Every assignment writes 1 or 0 and saves at once, so the flag is on disk before the next
        // frame.
        set
        {
            _versionOutdated = value;
            if (_versionOutdated)
            {
                PlayerPrefs.SetInt(GetVersionOutdatedKey(), 1);
            }
            else
            {
                PlayerPrefs.SetInt(GetVersionOutdatedKey(), 0);
            }
            PlayerPrefs.Save();
        }
    }

    public string VersionOutdatedMessage
    {
        get
        {
            return _versionOutdatedMessage;
        }
        set
        {
            _versionOutdatedMessage = value;
            PlayerPrefs.SetString(GetVersionOutdatedMessage(), _versionOutdatedMessage);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null before Awake or after the object is
    /// destroyed.
    /// </summary>
    public static BribetiaManager Current
    {
        get
        {
            return _current;
        }
    }

    /// <summary>
    /// Restores the outdated flag and message; a missing message key falls back to the default
    /// text. Assigning through the properties writes both values straight back to PlayerPrefs.
    /// </summary>
    void Awake()
    {
        _current = this;

        int versionOutdated = PlayerPrefs.GetInt(GetVersionOutdatedKey(), 0);
        if (versionOutdated == 1)
        {
            VersionOutdated = true;
            VersionOutdatedMessage = PlayerPrefs.GetString(GetVersionOutdatedMessage(), "Version outdated!");
        }
        else
        {
            VersionOutdated = false;
        }

    }

    void OnDestroy()
    {
        StopAllCoroutines();
        _current = null;
    }

    /// <summary>
    /// Starts Facebook with fbAppId first; the cached-token login is deferred one frame.
    /// </summary>
    public void Initialize()
    {
        FacebookAuthenticationManager.Current.Init(fbAppId);

        InvokeUtility.RunActionDelayedOneFrame(() => {
            CheckForCachedAuthenticationTokenAndLogin();
        }, this);
    }

    /// <summary>
    /// Reuses a stored server token without a social-network login. The flags are set first so the
    /// app counts as logged in but offline. If /auth fails and nothing cleared _isLoggedIn (Logout
    /// on NotLoggedIn, or a VersionOutdated error), the token is kept and NotifyLoggedIn still
    /// fires, so the game runs offline while RetryLogin keeps trying. On success LoginToBribetia
    /// sends the notifications itself.
    /// </summary>
    private void CheckForCachedAuthenticationTokenAndLogin()
    {
        string cachedAuthenticationToken = EncryptedPlayerPrefs.GetString (CACHED_AUTHENTICATION_TOKEN_KEY, string.Empty);
        if (string.IsNullOrEmpty (cachedAuthenticationToken)) {
            return;
        }

        _isLoggedIn = true;
        _isConnected = false;
        LoginToBribetia (cachedAuthenticationToken, delegate () {
        }, delegate(BribetiaHTTPError error) {
            if (_isLoggedIn) {
                _accessToken = cachedAuthenticationToken;
                InvokeUtility.RunActionDelayedOneFrame (()=>{
                    Messenger.Invoke ("NotifyLoggedIn");
                }, this);
            }
        });
    }

    public bool PauseAutoLogin
    {
        get
        {
            return _pauseAutoLogin;
        }
        set
        {
            _pauseAutoLogin = value;
        }
    }

    /// <summary>
    /// Each interval, retries /auth with the current token while logged in, not connected and not
    /// paused. The callbacks are empty because the outcome shows up in the flags and notifications.
    /// The loop ends when KeepTryingToConnectIfLoggedIn turns false or the coroutines are stopped.
    /// </summary>
    IEnumerator RetryLogin()
    {
        while(KeepTryingToConnectIfLoggedIn == true) {
            yield return new WaitForSeconds(KeepTryingToConnectIfLoggedInInterval);
            if (_isLoggedIn == true && _isConnected == false && _pauseAutoLogin == false) {
                LoginToBribetia(_accessToken,
                                  delegate() {
                },
                                  delegate(BribetiaHTTPError error) {
                });
            }
        }
    }

    /// <summary>
    /// Gets a Facebook token. If publish permissions are missing, it asks for them one frame later
    /// and logs in with the new token. Any Facebook failure reaches failureCallback as a
    /// BribetiaHTTPError.
    /// </summary>
    public void Login(Action successCallback, Action<BribetiaHTTPError> failureCallback)
    {
        FacebookAuthenticationManager.Current.Login(delegate(string accessToken) {
            if (FacebookAuthenticationManager.Current.HasPublishPermissions())
            {
                LoginToBribetia(accessToken, successCallback, failureCallback);
            }
            else
            {
                InvokeUtility.RunActionDelayedOneFrame(delegate {
                    FacebookAuthenticationManager.Current.ReauthorizeWithPublishPermissions(accessToken, delegate(string writeAccessToken) {
                        LoginToBribetia(writeAccessToken, successCallback, failureCallback);
                    }, delegate(string error) {
                        failureCallback(new BribetiaHTTPError("Could not reauthorize!"));
                    });
                }, this);
            }
        }, delegate(string error) {
            failureCallback(new BribetiaHTTPError(error));
         });
    }

    /// <summary>
    /// An empty token returns without calling either callback. _accessToken is set before the
    /// request, so GET /auth is signed with the token being tried.
    /// </summary>
    private void LoginToBribetia(string accessToken, Action successCallback, Action<BribetiaHTTPError> failureCallback)
    {
        // make sure we don't have an empty token
        if (string.IsNullOrEmpty(accessToken))
        {
            return;
        }

        _accessToken = accessToken;

        // The reconnect loop (only one at a time) starts before the request, so retries happen
        // even if this first attempt fails.
        StopCoroutine("RetryLogin");
        StartCoroutine("RetryLogin");

        get("/auth",
            delegate(object o) {

                BribetiaProfileObject profile =
                    BribetiaProfileObject.CreateFromHashtable((Hashtable)o);

                if (profile != null)
                {
                    _isLoggedIn = true;
                    _isConnected = true;

                    // The profile and login notifications go out one frame later, after
                    // successCallback has already run.
                    InvokeUtility.RunActionDelayedOneFrame(delegate {
                        Messenger<BribetiaProfileObject>.Invoke("NotifyProfileUpdated", profile);
                        Messenger.Invoke("NotifyLoggedIn");
                    }, this);

                    successCallback();
                } else {
                    failureCallback(new BribetiaHTTPError("Could not parse accesstoken and facebook user id from Bribetia"));
                }
            },
            delegate(BribetiaHTTPError error) {
                failureCallback(error);
            }
        );
    }

    /// <summary>
    /// The server may rotate the token on any response, including an error response. A non-empty
    /// header replaces the token in memory and in encrypted storage, so the next start logs in with
    /// the newest one. A missing or empty header leaves it unchanged.
    /// </summary>
    private void UpdateAccessToken(HTTP.Response response)
    {
        string accessToken = response.GetHeader(ACCESS_TOKEN_HEADER_KEY);
        if (!string.IsNullOrEmpty(accessToken))
        {
            _accessToken = accessToken;
            EncryptedPlayerPrefs.SetString (CACHED_AUTHENTICATION_TOKEN_KEY, _accessToken);
        }
    }

    /// <summary>
    /// Does nothing unless logged in. It clears the cached token, logs out of Facebook ignoring the
    /// result, and broadcasts NotifyLoggedOut synchronously.
    /// </summary>
    public void Logout()
    {
        if (!_isLoggedIn)
            return;

        EncryptedPlayerPrefs.DeleteKey (CACHED_AUTHENTICATION_TOKEN_KEY);

        FacebookAuthenticationManager.Current.Logout(delegate {

        }, delegate (string response) {

        });

        _isLoggedIn = false;
        _accessToken = string.Empty;
        Messenger.Invoke("NotifyLoggedOut");
    }

    /// <summary>
    /// Any error that arrives means the server was reached, so connected is set true unless the
    /// type is HTTPRequestException. NotLoggedIn logs out, and the token header is still applied
    /// from an error response. VersionOutdated logs out in memory only (the cached token is not
    /// deleted) and broadcasts NotifyVersionOutdated. Any other error clears an earlier outdated
    /// flag. The caller's failure callback always runs last.
    /// </summary>
    private void handleError(BribetiaHTTPError error, Action<BribetiaHTTPError> failure)
    {
        _isConnected = true;
        bool versionOutdated = false;

        // handle generic errors
        switch (error.type)
        {
            case "VersionOutdated":
                versionOutdated = true;
                break;
            case "NotLoggedIn":
                Logout();
                break;
            case "HTTPRequestException":
                _isConnected = false;
                break;
        }

        if (error.request != null && error.request.response != null)
        {
            UpdateAccessToken(error.request.response);
        }

        if (versionOutdated)
        {
            // Only the first outdated error records its message; later ones leave the stored text
            // as it is.
            if (!VersionOutdated)
            {
                VersionOutdated = true;
                VersionOutdatedMessage = error.message;
            }
            _isLoggedIn = false;
            _accessToken = string.Empty;
            Messenger.Invoke("NotifyVersionOutdated");
        }
        else if (VersionOutdated) 
        {
            VersionOutdated = false;
        }

        failure(error);
    }

    /// <summary>
    /// Every success clears the outdated flag, marks the client connected, and applies a rotated
    /// token. The body is then decoded by MiniJSON (Hashtable, ArrayList, scalar or null) and
    /// handed to success.
    /// </summary>
    private void handleResponse(HTTP.Response response, Action<object> success)
    {
        if (VersionOutdated)
        {
            VersionOutdated = false;
        }

        _isConnected = true;

        UpdateAccessToken(response);
        success(MiniJSON.jsonDecode(response.Text));
    }

    /// <summary>
    /// The payload is JSON-encoded before signing; get, put and delete send no body. All four use
    /// the same host and the token current at call time.
    /// </summary>
    private void post(string path, Hashtable payload, Action<object> success, Action<BribetiaHTTPError> failure)
    {
        BribetiaHTTP.Current.SignedRequest(
            BribetiaHTTP.POST,
            _host,
            path,
            _accessToken,
            MiniJSON.jsonEncode(payload),
            delegate(HTTP.Response response) {
                handleResponse(response, success);
            },
            delegate(BribetiaHTTPError error) {
                handleError(error, failure);
            }
        );
    }


    private void get(string path, Action<object> success, Action<BribetiaHTTPError> failure)
    {
        BribetiaHTTP.Current.SignedRequest(
            BribetiaHTTP.GET,
            _host,
            path,
            _accessToken,
            null,
            delegate(HTTP.Response response) {
                handleResponse(response, success);
            },
            delegate(BribetiaHTTPError error) {
                handleError(error, failure);
            }
        );
    }

    private void put(string path, Action<object> success, Action<BribetiaHTTPError> failure)
    {
        BribetiaHTTP.Current.SignedRequest(
            BribetiaHTTP.PUT,
            _host,
            path,
            _accessToken,
            null,
            delegate(HTTP.Response response) {
                handleResponse(response, success);
            },
            delegate(BribetiaHTTPError error) {
                handleError(error, failure);
            }
        );
    }

    private void delete(string path, Action<object> success, Action<BribetiaHTTPError> failure)
    {
        BribetiaHTTP.Current.SignedRequest(
            BribetiaHTTP.DELETE,
            _host,
            path,
            _accessToken,
            null,
            delegate(HTTP.Response response) {
                handleResponse(response, success);
            },
            delegate(BribetiaHTTPError error) {
                handleError(error, failure);
            }
        );
    }

    /// <summary>
    /// The config path is keyed by fbAppId; a null decoded body is reported as a parse failure.
    /// </summary>
    public void GetGameConfig(Action<Hashtable> success, Action<BribetiaHTTPError> failure)
    {
        get("/game/" + fbAppId + "/config",
            delegate(object o) {
                if (o != null)
                {
                    success((Hashtable)o);
                }
                else
                {
                    failure(new BribetiaHTTPError("Could not parse config from Bribetia"));
                }
            },
            failure
        );
    }

    public void GetProfile(Action<BribetiaProfileObject> success, Action<BribetiaHTTPError> failure)
    {
        get("/me",
            delegate(object o) {

                BribetiaProfileObject profile = BribetiaProfileObject.CreateFromHashtable((Hashtable)o);

                if (profile != null)
                {
                    success(profile);
                }
                else
                {
                    failure(new BribetiaHTTPError("Could not parse user profile from Bribetia"));
                }
            },
            failure
        );
    }

    /// <summary>
    /// A null result from CreateScoresFromArrayList is reported as a parse failure instead of being
    /// passed on.
    /// </summary>
    public void GetLastLeaderboardScores(Action<BribetiaLeaderboardObjects> success, Action<BribetiaHTTPError> failure)
    {
        get("/lastleaderboard",
            delegate(object o) {

                BribetiaLeaderboardObjects objects = BribetiaLeaderboardObject.CreateScoresFromArrayList((ArrayList)o);

                if (objects != null)
                {
					success(objects);
                }
                else
                {
                    failure(new BribetiaHTTPError("Could not parse leaderboard from Bribetia"));
                }
            },
            failure
        );
    }

    /// <summary>
    /// Same handling as GetLastLeaderboardScores, for the /leaderboard path.
    /// </summary>
    public void GetFriendsScores(Action<BribetiaLeaderboardObjects> success, Action<BribetiaHTTPError> failure)
    {
        get("/leaderboard",
            delegate(object o) {

                BribetiaLeaderboardObjects objects = BribetiaLeaderboardObject.CreateScoresFromArrayList((ArrayList)o);

                if (objects != null)
                {
					success(objects);
                }
                else
                {
                    failure(new BribetiaHTTPError("Could not parse leaderboard from Bribetia"));
                }
            },
            failure
        );
    }

    /// <summary>
    /// The server returns only a count. The value goes through ToString and int.TryParse, so a
    /// decoded number or string both work: a count of 3 gives 3, while a missing key or non-numeric
    /// text fails.
    /// </summary>
    public void GetNumberOfUnreadMessages(Action<int> success, Action<BribetiaHTTPError> failure)
    {
        get("/messages?filter=unread&count=true",
            delegate(object o) {
                int count = 0;
                Hashtable h = (Hashtable)o;
                if (h.ContainsKey("count") && int.TryParse(h["count"].ToString(), out count))
                {
                    success(count);
                }
                else
                {
                    failure(new BribetiaHTTPError("Could not parse message count from Bribetia"));
                }
            },
            failure
        );
    }

    /// <summary>
    /// The response body is ignored; callers learn only success or failure.
    /// </summary>
    public void SendMessage(Hashtable message, Action success, Action<BribetiaHTTPError> failure)
    {
        post("/messages", message,
            delegate(object o) {
                success();
            },
            failure
        );
    }

    /// <summary>
    /// The message is identified by its id in the path, with no payload.
    /// </summary>
    public void ClaimMessagePayload(BribetiaMessage message, Action success, Action<BribetiaHTTPError> failure)
    {
        post("/messages/" + message.id + "/claim", null,
            delegate(object o) {
                success();
            },
            failure
        );
    }

    public void MarkMessageAsRead(BribetiaMessage message, Action success, Action<BribetiaHTTPError> failure)
    {
        post("/messages/" + message.id + "/read", null,
            delegate(object o) {
                success();
            },
            failure
        );
    }

    public void GetMessages(Action<List<BribetiaMessage>> success, Action<BribetiaHTTPError> failure)
    {
        get("/messages",
            delegate(object o) {
                List<BribetiaMessage> messages = BribetiaMessage.CreateMessagesFromArrayList((ArrayList)o);

                if (messages != null)
                {
                    success(messages);
                }
                else
                {
                    failure(new BribetiaHTTPError("Could not parse messages from Bribetia"));
                }
            },
            failure
        );
    }

    /// <summary>
    /// The cast passes null straight to success when the decoded body is null.
    /// </summary>
    public void PostBatch(Hashtable batch, Action<Hashtable> success, Action<BribetiaHTTPError> failure)
    {
        post("/batch", batch,
             delegate(object o) {
                    success((Hashtable)o);
             },
             failure
        );
    }

    /// <summary>
    /// The raw decoded body is passed through unchanged.
    /// </summary>
    public void PostMatchStat(Hashtable payload, Action<object> success, Action<BribetiaHTTPError> failure)
    {
        post("/results",
             payload,
             success,
             failure
        );
    }

    /// <summary>
    /// The payload has two keys, device_token and device_model.
    /// </summary>
    public void PostDevicePushToken(string token, Action<object> success, Action<BribetiaHTTPError> failure)
    {
        Hashtable payload = new Hashtable();
        payload.Add("device_token", token);

        payload.Add ("device_model", SystemInfo.deviceModel.ToString());


        post("/devicetokens",
             payload,
             success,
             failure
        );
    }

    /// <summary>
    /// A null body casts to null and is reported as failure.
    /// </summary>
    public void GetSubscribedPushNotifications(Action<ArrayList> success, Action<BribetiaHTTPError> failure)
    {
        get("/notifications",
            delegate(object o) {
                ArrayList notificationsList = (ArrayList)o;
                if (notificationsList != null)
                {
                    success(notificationsList);
                }
                else
                {
                    failure(new BribetiaHTTPError("Could not parse notifications from Bribetia"));
                }
            },
            failure
        );
    }

    /// <summary>
    /// Subscribing uses PUT and unsubscribing uses DELETE, with the notification name appended to
    /// the path as is.
    /// </summary>
    public void PostSubscribedPushNotifications(string notification, Action<object> success, Action<BribetiaHTTPError> failure)
    {
        put("/notifications/" + notification, success, failure);
    }

    public void DeleteSubscribedPushNotifications(string notification, Action<object> success, Action<BribetiaHTTPError> failure)
    {
        delete("/notifications/" + notification, success, failure);
    }

    public void StopAllBribetiaRequests()
    {
        // Does nothing when BribetiaHTTP.Current is null.
        if (BribetiaHTTP.Current != null)
        {
            BribetiaHTTP.Current.StopAllRequests();
        }
    }
}

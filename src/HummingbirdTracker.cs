/*
 * Sends analytics events as JSON posts and keeps an install identifier stored in PlayerPrefs.
 * Awake registers the instance as Current and loads or creates the identifier, which every
 * TrackEvent call sends along.
 */
using UnityEngine;
using System.Collections;

public class HummingbirdTracker : MonoBehaviour {
    
    private static HummingbirdTracker _current = null;
    public static HummingbirdTracker Current {
        get {
            return _current;
        }
    }
    
    public string host = string.Empty;
    public bool useHttps = true;
    
    private const string APP_INSTALL_ID_KEY = "APP_INSTALL_ID";
    
    private string _appInstallId = null;
    
    private void Awake()
    {
        // The last instance to run Awake becomes Current; any instance's OnDestroy clears it.
        _current = this; 
        
        // "-1" marks a missing key. On the first run a GUID is generated and saved at once, so
        // later launches reuse the same identifier.
        _appInstallId = PlayerPrefs.GetString(APP_INSTALL_ID_KEY, "-1");
        if(_appInstallId == "-1") {
            _appInstallId = GenerateID();
            PlayerPrefs.SetString(APP_INSTALL_ID_KEY, _appInstallId);
            PlayerPrefs.Save();
        }

    }
    
    private void OnDestroy()
    {
        _current = null;
    }
    
    public string GenerateID()
    {
        return System.Guid.NewGuid().ToString();
    }
        
    public void TrackEvent(string ev, Hashtable payload)
    {
        string url = "http://";
        if(useHttps) {
            url = "https://";
        }
        url += host + "/track";
        
        Hashtable data = new Hashtable();
        data.Add("Event", ev);
        data.Add("Game", AppManager.Current.gameNameIdentifier);
        data.Add("AppInstallId", _appInstallId);

        if(payload != null) {
            data.Add("Payload", payload);
        }
        
        BribetiaHTTP.Current.Post (url, data.toJson(), delegate(HTTP.Response response) {
            
        }, delegate(BribetiaHTTPError error) {

        });
    }
    
    
    
}

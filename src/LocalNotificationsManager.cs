/*
 * Keeps the set of notification names the player has subscribed to and persists it in
 * EncryptedPlayerPrefs under "LocalNotifications". Awake publishes the instance through Current.
 * Initialize then loads the saved set once, and every subscribe or unsubscribe rewrites the whole
 * set and saves it.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocalNotificationsManager : MonoBehaviour
{
    /// <summary>
    /// Public alongside SubscribedNotifications; both expose the same live set, so changes made
    /// through them are not persisted until the next Subscribe or Unsubscribe call.
    /// </summary>
    public HashSet<string> _subscribedNotifications = new HashSet<string>();
    private List<string> _availableNotifications;
    private bool _initialized = false;

    public HashSet<string> SubscribedNotifications {
        get { return _subscribedNotifications; }
    }

    public bool Initialized {
        get { return _initialized; }
    }

    #region Singleton
        private static LocalNotificationsManager _current = null;
        public static LocalNotificationsManager Current
        {
            get
            {   
                return _current;
            }
        }    
    #endregion

    private void Awake()
    {
        _current = this;
    }

    /// <summary>
    /// This should always be called at some later point in the cycle then Awake. 
    /// Possibly on start.
    /// </summary>
    public void Initialize(List<string> notifications) 
    {
        // Later calls are ignored, even with a different notifications list.
        if (!_initialized) {
            _availableNotifications = notifications;
            LoadSubscribedNotificationsFromDevice();
            _initialized = true;
        }
    }

    public void SubscribeToNotification(string notification)
    {
        // Subscribing to a name already in the set causes no save.
        if (!IsSubscribedToNotification(notification))
        {
            _subscribedNotifications.Add(notification);
            SaveSubscribedNotificationsToDevice();
        }
    }

    public void UnsubscribeToNotification(string notification)
    {
        // Saves even when the name was not in the set.
        _subscribedNotifications.Remove(notification);
        SaveSubscribedNotificationsToDevice();
    }

    public bool IsSubscribedToNotification(string notification)
    {
        return _subscribedNotifications.Contains(notification);
    }

    private void LoadSubscribedNotificationsFromDevice()
    {
        string serializedNotifications = EncryptedPlayerPrefs.GetString("LocalNotifications", string.Empty);

        SerializeItem deserializedNotifications = SerializeItem.Deserialize(serializedNotifications);
        foreach (SerializeItem item in deserializedNotifications.Items)
        {
            // Each child item's key is one subscribed name, matching how Save adds them; loading
            // merges into the set without duplicates.
            _subscribedNotifications.Add(item.Key);
        }

    }

    private void SaveSubscribedNotificationsToDevice()
    {
        SerializeItem serializedNotifications = new SerializeItem("localNotifications", null, "1.0");
        
        foreach (string notification in _subscribedNotifications)
        {
            serializedNotifications.AddItem(notification);
        }

        EncryptedPlayerPrefs.SetString("LocalNotifications", serializedNotifications.Serialize());
        EncryptedPlayerPrefs.Save ();
    }

    private void OnDestroy() {
        _current = null;
    }
}

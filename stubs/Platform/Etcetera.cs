// Stands in for the Etcetera device-services plug-ins (EtceteraBinding, EtceteraTwoBinding, EtceteraAndroid, EtceteraAndroidManager, P31RemoteNotificationType): badge (not kept), local notifications, alerts.
using System;
using System.Collections.Generic;
using UnityEngine;

[Flags]
public enum P31RemoteNotificationType {
	Alert = 1,
	Badge = 2,
	Sound = 4
}

public class EtceteraBinding {
	public static void setBadgeCount(int badgeCount) {
	}
}

/// <summary>Keeps the scheduled local notifications; the player's look prints them with their due time and text.</summary>
public class EtceteraTwoBinding {
	class Notification {
		public DateTime due;
		public string text;
	}

	static readonly List<Notification> scheduled = new List<Notification>();

	static EtceteraTwoBinding() {
		Player.LookHooks.Add(Look);
		Player.ResetHooks.Add(scheduled.Clear);
	}

	public static void scheduleLocalNotification(int secondsFromNow, string text, string action, int badgeCount, string sound, string notificationId) {
		scheduled.Add(new Notification { due = DateTime.Now.AddSeconds(secondsFromNow), text = text });
	}

	public static void cancelAllLocalNotifications() {
		scheduled.Clear();
	}

	static IEnumerable<string> Look() {
		foreach (Notification n in scheduled) {
			yield return "notification due " + n.due.ToString("yyyy-MM-dd HH:mm:ss") + ": " + n.text;
		}
	}
}

/// <summary>An open alert shows in the player's look; tap with one of its button texts answers it.</summary>
public class EtceteraAndroid {
	static string title;
	static string message;
	static string[] buttons;

	static EtceteraAndroid() {
		Player.LookHooks.Add(Look);
		Player.TapHooks.Add(Tap);
		Player.ResetHooks.Add(() => buttons = null);
	}

	public static void showAlert(string title, string message, string positiveButton, string negativeButton) {
		EtceteraAndroid.title = title;
		EtceteraAndroid.message = message;
		buttons = new string[] { positiveButton, negativeButton };
		Player.Say("alert: " + title + ": " + message + " [" + positiveButton + "] [" + negativeButton + "]");
	}

	static IEnumerable<string> Look() {
		if (buttons != null) {
			yield return "alert: " + title + ": " + message + " buttons: [" + buttons[0] + "] [" + buttons[1] + "]";
		}
	}

	static bool Tap(string name) {
		if (buttons == null || Array.IndexOf(buttons, name) < 0) {
			return false;
		}
		buttons = null;
		Player.Post(() => EtceteraAndroidManager.alertButtonClicked(name));
		return true;
	}
}

public class EtceteraAndroidManager {
	public static event Action<string> alertButtonClickedEvent;

	internal static void alertButtonClicked(string button) {
		if (alertButtonClickedEvent != null) alertButtonClickedEvent(button);
	}
}

/*
 * Implements INotifications by returning a new list holding the full_energy and new_week ids, in
 * that order.
 */
using System.Collections.Generic;

public class LocalNotifications : INotifications
{
	public const string FullEnergy = "full_energy";
	public const string NewWeek = "new_week";

	public LocalNotifications()
	{
	}

	public List<string> GetAvailableNotifications()
	{
		List<string> notifications = new List<string> ();

		notifications.Add (FullEnergy);
		notifications.Add (NewWeek);

		return notifications;
	}
}

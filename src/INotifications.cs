using System.Collections.Generic;

/// <summary>
/// A set of notification names the player can subscribe to.
/// </summary>
public interface INotifications {
	List<string> GetAvailableNotifications();
}

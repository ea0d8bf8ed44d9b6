using System.Collections;

/// <summary>
/// A profile that PlayerProfileManager keeps: it turns itself into a Hashtable for storage and is
/// filled back from one. Every change is saved at once through the manager.
/// </summary>
[System.Serializable]
public abstract class PlayerProfile : IHashable {
	public abstract Hashtable GetHashtable();

	protected void Save() {
		if (PlayerProfileManager.Current != null) {
			PlayerProfileManager.Current.SaveProfiles();
		}
	}
}

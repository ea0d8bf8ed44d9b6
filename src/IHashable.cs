using System.Collections;

/// <summary>
/// An object that turns itself into a Hashtable for sending or storing.
/// </summary>
public interface IHashable {
	Hashtable GetHashtable();
}

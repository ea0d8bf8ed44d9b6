/*
 * Implements INotifications with a list that holds only the "other" name. A new list is built on
 * every call.
 */
using System.Collections.Generic;

public class RemoteNotifications : INotifications
{
	public const string Other = "other";
	
	public RemoteNotifications()
	{
		
	}
	
	#region INotifications implementation
	public List<string> GetAvailableNotifications ()
	{
		var ret = new List<string> ();
		ret.Add (Other);
		return ret;
	}
	#endregion
}

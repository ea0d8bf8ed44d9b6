/*
 * Result object for restore callbacks; its constructor derives the success flag and a readable
 * description from the status type.
 */
using System.Collections.Generic;

// ********** STATUS OBJECTS **************

public class RestoreStatus 
{
	// general success flag
	public bool success = false;
	public RestoreStatusType statusType;
	public string statusDescription;
	
	// data retrieved from servers
	public string serverResponseMessage;
	public string serverResponseCode;
	
	// objects
	public List<string> successfullyRestoredIAPIds = new List<string>();
	
	public RestoreStatus(RestoreStatusType statusType, List<string> successfullyRestoredIAPIds)
	{
		this.statusType = statusType;
		
		this.success = false;
		
		// Stores the caller's list reference in place of the initialized empty list, so null stays
		// null.
		this.successfullyRestoredIAPIds = successfullyRestoredIAPIds;
		
		// Only Success sets success to true. InternetUnreachable shares the Failed text, and a
		// type not listed here leaves statusDescription null.
		switch(statusType) {
		case RestoreStatusType.Success:
			success = true;
			statusDescription = "Products successfully restored!";
			break;
		case RestoreStatusType.Failed:
			success = false;
			statusDescription = "Restoring products failed";
			break;
		case RestoreStatusType.InternetUnreachable:
			success = false;
			statusDescription = "Restoring products failed";
			break;
		case RestoreStatusType.AlreadyInProgress:
			success = false;
			statusDescription = "Restoring already in progress";
			break;
		case RestoreStatusType.NotInitialized:
			success = false;
			statusDescription = "Unable to communicate with store";
			break;
		case RestoreStatusType.Unknown:
			success = false;
			statusDescription = "Restoring products failed, an unknown error occured";
			break;

		}
	}
	
	/// <summary>
	/// A status of Failed with message "x" and a null code gives "Failed [Msg: x, Code: ]".
	/// </summary>
	public override string ToString ()
	{
		return statusType + " [Msg: " + serverResponseMessage + ", Code: " + serverResponseCode + "]";
	}
}

/*
 * Result types for refreshing product data. UpdatedIAPsServerData pairs one IAP with its fetched
 * display fields. UpdateIAPsWithServerDataStatus carries a list of these, plus a success flag and
 * a description derived from the status type; AndroidIAPPlatformManager.UpdateIAPsWithServerData
 * fills them from cached SKU infos.
 */
using System.Collections.Generic;

// **************************** SERVER UPDATED DATA ********************
public class UpdatedIAPsServerData
{
	private IAP _iap;
	
	public string title = "...";
    public string description = "...";
    public string price = "...";
    public string currencySymbol = "...";
    public string currencyCode = "...";
    /// <summary>
    /// Fields not filled stay "..."; the Android manager sets only title, description, price and
    /// formattedPrice.
    /// </summary>
    public string formattedPrice = "...";
	
	public UpdatedIAPsServerData(IAP iap)
	{
		_iap = iap;
	}
	
	public IAP Iap { get { return _iap; } }
}

public class UpdateIAPsWithServerDataStatus 
{
	// general success flag
	public bool success = false;
	public UpdateIAPsWithServerDataStatusType statusType;
	public string statusDescription;
	
	// data retrieved from servers
	public string serverResponseMessage;
	public string serverResponseCode;
	
	// objects
	public List<UpdatedIAPsServerData> updatedIAPsServerData = new List<UpdatedIAPsServerData>();
	
	public UpdateIAPsWithServerDataStatus(UpdateIAPsWithServerDataStatusType statusType, List<UpdatedIAPsServerData> updatedIAPsServerData)
	{
		this.statusType = statusType;
		
		this.success = success;
		
		// Keeps the caller's list reference, replacing the initialized empty list; a null argument
		// stays null.
		this.updatedIAPsServerData = updatedIAPsServerData;
		
		// Only Success sets success to true; a type not listed leaves statusDescription null.
		switch(statusType) {
		case UpdateIAPsWithServerDataStatusType.Success:
			success = true;
			statusDescription = "Products successfully updated!";
			break;
		case UpdateIAPsWithServerDataStatusType.Failed:
			success = false;
			statusDescription = "Couldn't update products data";
			break;
		case UpdateIAPsWithServerDataStatusType.AlreadyInProgress:
			success = false;
			statusDescription = "Couldn't update products data, another update is already in progress";
			break;
		case UpdateIAPsWithServerDataStatusType.NotInitialized:
			success = false;
			statusDescription = "Unable to communicate with store";
			break;
		case UpdateIAPsWithServerDataStatusType.Unknown:
			success = false;
			statusDescription = "Couldn't update products data, an unknown error occured";
			break;
		}
	}
	
	/// <summary>
	/// Success with message "ok" and code "200" gives "Success [ok (Code:200) ]".
	/// </summary>
	public override string ToString ()
	{
		return statusType + " [" + serverResponseMessage + " (Code:" + serverResponseCode + ") ]";
	}
}

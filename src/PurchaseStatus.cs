/// <summary>
/// Holds a purchase result: the constructor maps the status type to a success flag and a
/// user-facing description, while the public server response fields start unset and are shown by
/// ToString.
/// </summary>
public class PurchaseStatus {
	public bool success;
	public PurchaseStatusType statusType;
	public string statusDescription;
	public string serverResponseMessage;
	public string serverResponseCode;

	public PurchaseStatus(PurchaseStatusType statusType) {
		this.statusType = statusType;
		// Only Success yields success true; a type matched by no case keeps success false and a
		// null description.
		switch(statusType)
		{
		case PurchaseStatusType.Success:				success = true;		statusDescription = "Product successfully purchased!"; 									break;
		case PurchaseStatusType.Failed: 				success = false;	statusDescription = "Purchase failed";													break;
		case PurchaseStatusType.Cancelled:				success = false;	statusDescription = "Purchase was cancelled";											break;
		case PurchaseStatusType.InternetUnreachable:	success = false;	statusDescription = "Purchase failed, could not reach internet";						break;
		case PurchaseStatusType.VerificationFailed:		success = false;	statusDescription = "Purchase failed, purchase verification failed";					break;
		case PurchaseStatusType.AlreadyInProgress:		success = false;	statusDescription = "Purchase failed, another purchase is already in progress";			break;
		case PurchaseStatusType.NotInitialized:			success = false;	statusDescription = "Unable to communicate with store";									break;
		case PurchaseStatusType.Unknown:			    success = false;	statusDescription = "Purchase failed, an unknown error occured"; 										break;
		}
	}

	public override string ToString ()
	{
		// Null parts print as empty, so a Cancelled status with code "0" and no message gives
		// "Cancelled [ (Code:0) ]".
		return statusType.ToString() + " [" + serverResponseMessage + " (Code:" + serverResponseCode + ") ]";
	}
}

/// <summary>
/// Holds a store initialization result: the constructor derives success and a readable description
/// from the status type, and leaves the public server response fields unset.
/// </summary>
public class InitializeStatus {
	public bool success;
	public InitializeStatusType statusType;
	public string statusDescription;
	public string serverResponseMessage;
	public string serverResponseCode;

	public InitializeStatus(InitializeStatusType statusType) {
		this.statusType = statusType;
		switch(statusType)
		{
		case InitializeStatusType.Success:	success = true; statusDescription = "Initialization successful";			break;
		case InitializeStatusType.Failed:	success = false; statusDescription = "Initialization failed";			break;
		case InitializeStatusType.Unknown:	success = false; statusDescription = "Initialization failed, an unknown error occured";			break;
		}
	}

	public override string ToString ()
	{
		// Null server fields print as empty text, so a fresh Success status yields "Success [
		// (Code:) ]".
		return statusType.ToString() + " [" + serverResponseMessage + " (Code:" + serverResponseCode + ") ]";
	}
}

using System.Collections;

/// <summary>
/// Struct that defines an occurred HTTP error
/// </summary>
public struct BribetiaHTTPError {
	public string message;
	public string type;
	
	public HTTP.Request request;
	
	/// <summary>
	/// With no request given, request stays null, so callers must not assume it is set.
	/// </summary>
	public BribetiaHTTPError(string message) : this(message, "Unknown") { }
	public BribetiaHTTPError(string message, string type) : this(null, message, type) { }
	
	public BribetiaHTTPError(HTTP.Request request, string message, string type) {
		this.request = request;
		this.message = message;
		this.type = type;
	}
	
	/// <summary>
	/// Creates the HTTP error from a given request.
	/// </summary>
	/// <param name="request">Request that was answered with an error</param>
	public static BribetiaHTTPError CreateFromRequest(HTTP.Request request) {
		//	clumsy way but the build in url exception doesn't give us any streaming headers (part of the response you get before the streaming is closed)
		//	specifically the exception from host not found, all the other errors seem to internal server errors
		//	and those should... work. 
		if (request.exception != null) {
			return new BribetiaHTTPError(request, request.exception.Message, "HTTPRequestException");
		}
		
		// This runs only when there was no exception, and it expects a response with a body.
		object json = MiniJSON.jsonDecode(request.response.Text);
		
		if (json != null && json.GetType() == typeof(Hashtable) && ((Hashtable) json).ContainsKey("error")) {
			Hashtable errorTable = (Hashtable)(((Hashtable) json)["error"]);
			string type = "Unknown";
			// A 401 always means NotLoggedIn; VersionOutdated also needs a 403, while a Signature
			// type is accepted with any status.
			if (request.response.status == 401) {
				type = "NotLoggedIn";
			} else if (request.response.status == 403 && errorTable.ContainsKey("type") && errorTable["type"].ToString() == "VersionOutdated") {
				type = "VersionOutdated";
			} else if (errorTable.ContainsKey("type") && errorTable["type"].ToString() == "Signature") {
				type = "Signature";
			}
			
			string message = "Unknown error";
	  		if(errorTable.ContainsKey("message")) {
				// A structured message is turned back into JSON text so that message is always a
				// string.
				if(errorTable["message"].GetType() == typeof(Hashtable)) {
					message = ((Hashtable)errorTable["message"]).toJson();
				} else {
					message = errorTable["message"].ToString();
				}
			}
			return new BribetiaHTTPError(request, message, type);
		}

		// For a body that is not a JSON object with an "error" key, the status and raw text are
		// kept together, for example "Code: 500 | oops".
		return new BribetiaHTTPError(request, string.Format("Code: {0} | {1}", request.response.status, request.response.Text), "Unknown");
	}
}

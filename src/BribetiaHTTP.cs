using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The game's HTTP client for the Bribetia backend and the plain calls beside it (tracking, receipt
/// checks, pictures). A signed request carries the access token, a nonce, the date and a signature
/// (lowercase hex SHA-256 of method, path with query, nonce, date and body, one a line), and the
/// game's name, settings cell and version. Every call ends in exactly one callback, on the main
/// thread: success for a 2xx answer, failure with BribetiaHTTPError.CreateFromRequest otherwise.
/// StopAllRequests drops the pending calls and their callbacks.
/// </summary>
public class BribetiaHTTP : MonoBehaviour {
	public const string GET = "GET";
	public const string POST = "POST";
	public const string PUT = "PUT";
	public const string DELETE = "DELETE";

	public const string GAME_HEADER_KEY = "X-Bribetia-Game";
	public const string SETTINGS_CELL_HEADER_KEY = "X-Bribetia-Settings-Cell";
	public const string VERSION_HEADER_KEY = "X-Bribetia-Version";

	/// <summary>
	/// Timestamps the game stores and sends, without a zone: UTC ones are read back with
	/// TryParseUTC, local ones with DateTime.TryParse.
	/// </summary>
	public const string DateFormat = "yyyy-MM-ddTHH:mm:ss";

	private static BribetiaHTTP _current = null;

	private string _settingsCellKey = string.Empty;
	private string _gameName = string.Empty;
	private string _version = string.Empty;
	private List<HTTP.Request> _pending = new List<HTTP.Request>();

	public static BribetiaHTTP Current {
		get {
			return _current;
		}
	}

	void Awake() {
		_current = this;
	}

	void OnDestroy() {
		if (_current == this) {
			_current = null;
		}
	}

	public void Initialize(string settingsCellKey, string gameName, string version) {
		_settingsCellKey = settingsCellKey ?? string.Empty;
		_gameName = gameName ?? string.Empty;
		_version = version ?? string.Empty;
	}

	/// <summary>
	/// Reads a timestamp written with DateFormat as UTC; gives DateTime.MinValue and false when it
	/// does not parse.
	/// </summary>
	public static bool TryParseUTC(string s, out DateTime result) {
		return DateTime.TryParseExact(s, DateFormat, CultureInfo.InvariantCulture,
			DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out result);
	}

	public void SignedRequest(string method, string host, string path, string token, string jsonBody,
		Action<HTTP.Response> success, Action<BribetiaHTTPError> failure) {
		string nonce = Guid.NewGuid().ToString("N");
		string date = DateTime.UtcNow.ToString("R", CultureInfo.InvariantCulture);
		string body = jsonBody ?? string.Empty;

		HTTP.Request request = new HTTP.Request(method, host + path, jsonBody != null ? Encoding.UTF8.GetBytes(body) : null);
		request.SetHeader(BribetiaManager.ACCESS_TOKEN_HEADER_KEY, token ?? string.Empty);
		request.SetHeader(BribetiaManager.NONCE_HEADER_KEY, nonce);
		request.SetHeader(BribetiaManager.DATE_HEADER_KEY, date);
		request.SetHeader(BribetiaManager.SIGNATURE_HEADER_KEY, Sign(method, path, nonce, date, body));
		request.SetHeader(GAME_HEADER_KEY, _gameName);
		request.SetHeader(SETTINGS_CELL_HEADER_KEY, _settingsCellKey);
		request.SetHeader(VERSION_HEADER_KEY, _version);
		Send(request, jsonBody != null, success, failure);
	}

	public void Get(string url, Action<HTTP.Response> success, Action<BribetiaHTTPError> failure) {
		Send(new HTTP.Request(GET, url), false, success, failure);
	}

	public void Post(string url, string body, Action<HTTP.Response> success, Action<BribetiaHTTPError> failure) {
		Send(new HTTP.Request(POST, url, Encoding.UTF8.GetBytes(body ?? string.Empty)), true, success, failure);
	}

	public void StopAllRequests() {
		foreach (HTTP.Request request in _pending) {
			request.Abort();
		}
		_pending.Clear();
	}

	private static string Sign(string method, string path, string nonce, string date, string body) {
		string text = method.ToUpperInvariant() + "\n" + path + "\n" + nonce + "\n" + date + "\n" + body;
		return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
	}

	private void Send(HTTP.Request request, bool json, Action<HTTP.Response> success, Action<BribetiaHTTPError> failure) {
		if (json) {
			request.SetHeader("Content-Type", "application/json");
		}
		_pending.Add(request);
		request.Send(delegate(HTTP.Request done) {
			_pending.Remove(done);
			if (done.exception == null && done.response != null && done.response.status >= 200 && done.response.status < 300) {
				success(done.response);
			} else {
				failure(BribetiaHTTPError.CreateFromRequest(done));
			}
		});
	}
}

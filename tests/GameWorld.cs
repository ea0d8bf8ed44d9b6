using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The game as `dotnet run --project host` runs it, for tests: the game-server stand-in in-process,
// the scenes pointed at it (BRIBETIA_HOST), a fresh device (GAME_DATA_DIR), the scenes as the host
// registers them, and the player's commands. One world at a time; Dispose unloads it and fails the
// test if the game's code threw.
public sealed class GameWorld : IDisposable {
	public readonly BribetiaServer Server = new BribetiaServer();
	public readonly string DataDir = Path.Combine(Path.GetTempPath(), "gameworld-" + Guid.NewGuid().ToString("N"));
	readonly StringWriter output = new StringWriter();
	readonly TextWriter oldOut = Player.Out;
	readonly string oldHost = Environment.GetEnvironmentVariable("BRIBETIA_HOST");
	readonly string oldDataDir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");

	// minVersion: the server answers older game versions "VersionOutdated".
	public GameWorld(string minVersion = null) {
		Reset();
		Server.Start(0, null, minVersion);
		Environment.SetEnvironmentVariable("BRIBETIA_HOST", Server.BaseUrl);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
		Program.RegisterScenes();
		Player.Out = output;
	}

	public void Dispose() {
		List<Exception> errors = Player.Errors.ToList();
		Player.Reset();
		Player.Out = oldOut;
		Server.Dispose();
		Environment.SetEnvironmentVariable("BRIBETIA_HOST", oldHost);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", oldDataDir);
		try { Directory.Delete(DataDir, true); } catch (IOException) { }
		Assert.Empty(errors);
	}

	// Changes the settings the server serves.
	public void Config(Action<JObject> change) {
		JObject config = JObject.Parse(Server.ConfigJson);
		change(config);
		Server.ConfigJson = config.ToString();
	}

	// Loads GameBasics as the host does, without running a frame.
	public void Load() {
		Player.LoadScene("GameBasics");
	}

	// Loads GameBasics and runs frames until the menu shows: the main screen and the profile bar,
	// or the upgrade modal of an outdated version.
	public void Start() {
		Load();
		Assert.True(WaitFor(() => (Sees("button PlayButton") && Sees("button CoinsButton")) || Sees("button UpgradeButton"), 10), "the menu did not show");
		// The settings the server serves (a cell other than the shipped defaults'), unless it refuses this version.
		Assert.True(WaitFor(() => GameSettingsManager.Current.GetActiveGameSettings().settingsCellKey != "DEFAULT" || Sees("button UpgradeButton"), 5), "no settings from the server");
	}

	// Ends the app (everything unloaded, the preferences saved) and starts it again on this device.
	public void Restart() {
		Reset();
		Start();
	}

	// As a new process: the world unloaded, and the picture fetchers' static state, which a download
	// dropped by the reset would leave busy, back at its start.
	static void Reset() {
		Player.Reset();
		foreach (Type type in new[] { typeof(ScoreLeaderboard), typeof(InboxScreen) }) {
			foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic)) {
				if (f.FieldType == typeof(bool)) f.SetValue(null, false);
				else f.FieldType.GetMethod("Clear")?.Invoke(f.GetValue(null), null);
			}
		}
	}

	// A typed command of the player; returns what it printed.
	public string Command(string line) {
		int from = output.GetStringBuilder().Length;
		Player.Command(line);
		return output.ToString().Substring(from);
	}

	public void Tap(string button) {
		string said = Command("tap " + button);
		Assert.True(said.Contains("tapped " + button), said);
	}

	public void Drag(string points) {
		Command("drag " + points);
	}

	public void Wait(float seconds) {
		Player.Wait(seconds);
	}

	// Everything the game printed so far.
	public string Said { get { return output.ToString(); } }

	public List<string> Look() {
		return Player.Look().ToList();
	}

	public bool Sees(string text) {
		return Look().Any(line => line.Contains(text));
	}

	public bool WaitFor(Func<bool> condition, float seconds) {
		return Player.WaitUntil(condition, seconds);
	}

	public bool WaitToSee(string text, float seconds) {
		return WaitFor(() => Sees(text), seconds);
	}

	// The text of the label of that name where look shows it, or null when look does not show it.
	public string Label(string name) {
		foreach (MonoBehaviour label in Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.name == name && (b is SpriteText || b is SysFontText))) {
			string text = label is SpriteText ? ((SpriteText)label).Text : ((SysFontText)label).Text;
			Vector3 s = Camera.main.WorldToScreenPoint(label.transform.position);
			string line = string.Format(CultureInfo.InvariantCulture, "text \"{0}\" at {1:F0},{2:F0}", text.Replace("\n", "\\n"), s.x, s.y);
			if (Look().Contains(line)) {
				return text;
			}
		}
		return null;
	}

	public bool WaitForLabel(string name, string text, float seconds) {
		return WaitFor(() => Label(name) == text, seconds);
	}

	// Signs in through the main menu's promo and waits for the server's profile on the bar.
	public void SignIn() {
		Tap("LoginButton");
		Assert.True(WaitFor(() => BribetiaManager.Current.IsConnected && AppManager.Current.cutiesPlayerProfile.lastKnownBribetiaProfile != null, 5), "sign-in failed");
		Assert.True(WaitToSee("Row", 5), "no leaderboard after sign-in");
	}

	// This install's player id on the server.
	public string MyId { get { return AppManager.Current.cutiesPlayerProfile.lastKnownBribetiaProfile.facebookId; } }

	// Another player on the server with a score this week; returns their access token.
	public string OtherPlayer(string signInToken, string name, int score) {
		string token = Server.SignIn(signInToken, name);
		Server.PostScore(token, score);
		return token;
	}
}

// Calls on the game-server stand-in for tests: each is one signed plain HTTP call, as a client would make it.
public static class BribetiaServerCalls {
	static readonly HttpClient client = new HttpClient();

	/// <summary>Sends a signed request; returns the status, the body, and the access-token header (or null).</summary>
	public static int Call(this BribetiaServer server, string method, string pathAndQuery, string accessToken, string body, out string responseBody, out string newAccessToken) {
		string nonce = Guid.NewGuid().ToString("N");
		string date = DateTime.UtcNow.ToString("R");
		HttpRequestMessage req = new HttpRequestMessage(new HttpMethod(method), server.BaseUrl + pathAndQuery);
		req.Headers.TryAddWithoutValidation(BribetiaServer.ACCESS_TOKEN_HEADER, accessToken ?? "");
		req.Headers.TryAddWithoutValidation(BribetiaServer.NONCE_HEADER, nonce);
		req.Headers.TryAddWithoutValidation(BribetiaServer.DATE_HEADER, date);
		req.Headers.TryAddWithoutValidation(BribetiaServer.SIGNATURE_HEADER, BribetiaServer.Sign(method, pathAndQuery, nonce, date, body));
		if (body != null) {
			req.Content = new StringContent(body, Encoding.UTF8, "application/json");
		}
		HttpResponseMessage res = client.SendAsync(req).GetAwaiter().GetResult();
		responseBody = res.Content.ReadAsStringAsync().GetAwaiter().GetResult();
		IEnumerable<string> values;
		newAccessToken = res.Headers.TryGetValues(BribetiaServer.ACCESS_TOKEN_HEADER, out values) ? values.First() : null;
		return (int)res.StatusCode;
	}

	static JToken CallOk(BribetiaServer server, string method, string pathAndQuery, string accessToken, string body) {
		string text, token;
		int status = server.Call(method, pathAndQuery, accessToken, body, out text, out token);
		if (status != 200) {
			throw new InvalidOperationException(method + " " + pathAndQuery + ": " + status + " " + text);
		}
		JToken t = string.IsNullOrWhiteSpace(text) ? null : JsonConvert.DeserializeObject<JToken>(text, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
		return t == null || t.Type == JTokenType.Null ? null : t;
	}

	/// <summary>Makes or finds the player of a sign-in token; returns an access token for the other calls.</summary>
	public static string SignIn(this BribetiaServer server, string signInToken, string name = null) {
		string text, token;
		string path = "/auth" + (name != null ? "?name=" + Uri.EscapeDataString(name) : "");
		int status = server.Call("GET", path, signInToken, null, out text, out token);
		if (status != 200) {
			throw new InvalidOperationException("auth: " + status + " " + text);
		}
		return token;
	}

	/// <summary>The player's profile as GET /me answers it (facebook_id, currencies, highscore, score, ...).</summary>
	public static JObject Me(this BribetiaServer server, string accessToken) {
		return (JObject)CallOk(server, "GET", "/me", accessToken, null);
	}

	public static void PostScore(this BribetiaServer server, string accessToken, int score, bool lastWeek = false) {
		CallOk(server, "POST", "/results" + (lastWeek ? "?week=last" : ""), accessToken, new JObject { ["finalScore"] = score }.ToString(Formatting.None));
	}

	/// <summary>Sends a message ("gift", "energy_request" or "energy_accepted") with one currency payload.</summary>
	public static void SendMessage(this BribetiaServer server, string accessToken, string recipientFacebookId, string type, string currency, double amount) {
		JObject m = new JObject { ["type"] = type, ["recipient"] = recipientFacebookId,
			["payload"] = new JArray(new JObject { ["currency"] = currency, ["transaction"] = amount }) };
		CallOk(server, "POST", "/messages", accessToken, m.ToString(Formatting.None));
	}
}

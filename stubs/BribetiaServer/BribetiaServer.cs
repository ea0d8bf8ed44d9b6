// Stand-in for the game's server ("Bribetia"): players, scores, messages and settings kept in memory, served on 127.0.0.1.
/*
 * Signed requests (every route but /track and /images) carry these headers:
 *   X-Bribetia-Access-Token  the sign-in token for GET /auth (or an access token from before), the access token after
 *   X-Bribetia-Nonce, Date   any text; both go into the signature as sent
 *   X-Bribetia-Signature     lowercase hex SHA-256 of the UTF-8 text
 *                            METHOD + "\n" + path with query + "\n" + nonce + "\n" + date + "\n" + body
 *                            (METHOD upper case; path as sent, e.g. "/messages?filter=unread&count=true"; body "" when none)
 *   X-Bribetia-Game, X-Bribetia-Settings-Cell, X-Bribetia-Version  the game's name, settings cell and version
 * Errors are {"error":{"type":T,"message":M}}: 400 Signature (signature missing or wrong), 403 VersionOutdated (version
 * below --min-version), 401 NotLoggedIn (no or unknown access token), 404 NotFound, 400 BadRequest.
 *
 * Another player by hand (bash, server on port 5080):
 *   s() { printf '%s\n%s\n%s\n%s\n%s' "$1" "$2" n d "$3" | sha256sum | cut -c1-64; }
 *   b() { curl -s -D /dev/stderr -X "$1" -H "X-Bribetia-Access-Token: $T" -H "X-Bribetia-Nonce: n" -H "Date: d" \
 *         -H "X-Bribetia-Signature: $(s "$1" "$2" "$3")" --data-raw "$3" "http://127.0.0.1:5080$2"; echo; }
 *   T=alice; b GET '/auth?name=Alice'      # makes (or finds) the player of sign-in token "alice"; shows facebook_id
 *   T=<the X-Bribetia-Access-Token header it answered>
 *   b POST /results '{"finalScore":4200}'                # this week's score and highscore ('/results?week=last': last week's)
 *   b GET /leaderboard                                   # everyone's facebook_id, with this week's rank
 *   b POST /messages '{"type":"gift","recipient":"<facebook_id>","payload":[{"currency":"diamonds","transaction":10}]}'
 *   b POST /messages '{"type":"energy_request","recipient":"<facebook_id>"}'   # a gift of 1 energy
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class BribetiaServer : IDisposable {
	public const string ACCESS_TOKEN_HEADER = "X-Bribetia-Access-Token";
	public const string NONCE_HEADER = "X-Bribetia-Nonce";
	public const string SIGNATURE_HEADER = "X-Bribetia-Signature";
	public const string DATE_HEADER = "Date";
	public const string GAME_HEADER = "X-Bribetia-Game";
	public const string SETTINGS_CELL_HEADER = "X-Bribetia-Settings-Cell";
	public const string VERSION_HEADER = "X-Bribetia-Version";

	class Player {
		public string id, name, signInToken;
		public double coins, diamonds, energy, level = 1;
		public int highscore, sessionsPlayed;
		public Dictionary<string, int> weekScores = new Dictionary<string, int>();
		public List<string> notifications = new List<string> { "other" };
	}

	/// <summary>The settings JSON served at /game/{appId}/config; tests may replace it at any time.</summary>
	public string ConfigJson;
	/// <summary>Requests whose X-Bribetia-Version is below this get 403 VersionOutdated; null checks nothing.</summary>
	public string MinVersion;
	public double StartCoins = 500;
	public double StartDiamonds = 10;
	/// <summary>Every /track body received, in order.</summary>
	public readonly List<JObject> TrackedEvents = new List<JObject>();

	public int Port { get; private set; }
	public string BaseUrl { get { return "http://127.0.0.1:" + Port; } }

	readonly object _lock = new object();
	readonly List<Player> _players = new List<Player>();
	readonly Dictionary<string, Player> _accessTokens = new Dictionary<string, Player>();
	readonly List<JObject> _messages = new List<JObject>();
	HttpListener _listener;
	static byte[] _png;

	public void Start(int port = 0, string configPath = null, string minVersion = null) {
		if (configPath != null || ConfigJson == null) {
			ConfigJson = File.ReadAllText(configPath ?? FindDefaultConfig());
		}
		if (minVersion != null) {
			MinVersion = minVersion;
		}
		for (int attempt = 0; ; attempt++) {
			Port = port != 0 ? port : FreePort();
			_listener = new HttpListener();
			_listener.Prefixes.Add(BaseUrl + "/");
			try {
				_listener.Start();
				break;
			} catch (HttpListenerException) {
				if (port != 0 || attempt >= 5) {
					throw;
				}
			}
		}
		HttpListener listener = _listener;
		new Thread(() => Loop(listener)) { IsBackground = true, Name = "BribetiaServer" }.Start();
	}

	public void Stop() {
		if (_listener != null) {
			_listener.Close();
			_listener = null;
		}
	}

	public void Dispose() {
		Stop();
	}

	/// <summary>src/Data/GameSettings.json (or Data/GameSettings.json) found walking up from the program's and the current folder.</summary>
	public static string FindDefaultConfig() {
		foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() }) {
			for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent) {
				foreach (string rel in new[] { "src/Data/GameSettings.json", "Data/GameSettings.json" }) {
					string path = Path.Combine(dir.FullName, rel);
					if (File.Exists(path)) {
						return path;
					}
				}
			}
		}
		throw new FileNotFoundException("src/Data/GameSettings.json not found; pass a config path");
	}

	static int FreePort() {
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	public static string Sign(string method, string pathAndQuery, string nonce, string date, string body) {
		string text = method.ToUpperInvariant() + "\n" + pathAndQuery + "\n" + (nonce ?? "") + "\n" + (date ?? "") + "\n" + (body ?? "");
		return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
	}

	// ---- The server ----

	class Reply {
		public int status = 200;
		public string json;
		public byte[] bytes;
		public string accessToken;
	}

	void Loop(HttpListener listener) {
		while (true) {
			HttpListenerContext ctx;
			try {
				ctx = listener.GetContext();
			} catch (Exception) {
				return;
			}
			Reply reply;
			try {
				string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
				lock (_lock) {
					reply = Handle(ctx.Request, body);
				}
			} catch (Exception e) {
				reply = Error(500, "Server", e.Message);
			}
			Console.WriteLine(ctx.Request.HttpMethod + " " + ctx.Request.RawUrl + " -> " + reply.status);
			try {
				HttpListenerResponse res = ctx.Response;
				res.StatusCode = reply.status;
				byte[] data = reply.bytes ?? Encoding.UTF8.GetBytes(reply.json ?? "");
				res.ContentType = reply.bytes != null ? "image/png" : "application/json; charset=utf-8";
				if (reply.accessToken != null) {
					res.AddHeader(ACCESS_TOKEN_HEADER, reply.accessToken);
				}
				res.ContentLength64 = data.Length;
				res.OutputStream.Write(data, 0, data.Length);
				res.Close();
			} catch (Exception) {
			}
		}
	}

	static Reply Json(JToken t) {
		return new Reply { json = t.ToString(Formatting.None) };
	}

	static Reply Error(int status, string type, string message) {
		return new Reply { status = status, json = new JObject { ["error"] = new JObject { ["type"] = type, ["message"] = message } }.ToString(Formatting.None) };
	}

	static JToken Parse(string text) {
		if (string.IsNullOrWhiteSpace(text)) {
			return null;
		}
		JToken t = JsonConvert.DeserializeObject<JToken>(text, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
		return t == null || t.Type == JTokenType.Null ? null : t;
	}

	static string Str(JToken t) {
		return t == null || t.Type == JTokenType.Null ? null : t.ToString();
	}

	Reply Handle(HttpListenerRequest req, string body) {
		string method = req.HttpMethod.ToUpperInvariant();
		string[] parts = req.Url.AbsolutePath.Trim('/').Split('/');
		string route = parts[0];

		// Unsigned: the profile pictures and the tracker.
		if (method == "GET" && route == "images" && parts.Length == 2) {
			return new Reply { bytes = BlankPng() };
		}
		if (method == "POST" && route == "track" && parts.Length == 1) {
			JObject ev = Parse(body) as JObject ?? new JObject();
			TrackedEvents.Add(ev);
			Console.WriteLine("track " + Str(ev["Event"]) + " " + ev.ToString(Formatting.None));
			return Json(new JObject { ["ok"] = true });
		}

		string sig = req.Headers[SIGNATURE_HEADER];
		if (sig == null || !string.Equals(sig, Sign(method, req.RawUrl, req.Headers[NONCE_HEADER], req.Headers[DATE_HEADER], body), StringComparison.OrdinalIgnoreCase)) {
			return Error(400, "Signature", "The request signature is wrong");
		}
		if (IsBelow(req.Headers[VERSION_HEADER], MinVersion)) {
			return Error(403, "VersionOutdated", "A new version of the game is out. Please update to keep playing online.");
		}
		if (method == "GET" && route == "game" && parts.Length == 3 && parts[2] == "config") {
			return new Reply { json = ConfigJson };
		}

		string token = req.Headers[ACCESS_TOKEN_HEADER];
		Player p = null;
		if (!string.IsNullOrEmpty(token)) {
			_accessTokens.TryGetValue(token, out p);
		}
		if (method == "GET" && route == "auth" && parts.Length == 1) {
			if (string.IsNullOrEmpty(token)) {
				return Error(401, "NotLoggedIn", "No sign-in token");
			}
			if (p == null) {
				p = _players.FirstOrDefault(x => x.signInToken == token) ?? NewPlayer(token, req.QueryString["name"]);
			}
			string fresh = Guid.NewGuid().ToString("N");
			_accessTokens[fresh] = p;
			Reply r = Json(Profile(p, WeekScore(p, 0)));
			r.accessToken = fresh;
			return r;
		}
		if (p == null) {
			return Error(401, "NotLoggedIn", "Not logged in");
		}

		JToken input = Parse(body);
		switch (method + " " + route + (parts.Length > 1 ? "/" + parts.Length : "")) {
		case "GET me":
			return Json(Profile(p, WeekScore(p, 0)));
		case "GET leaderboard":
			return Json(Leaderboard(0, p));
		case "GET lastleaderboard":
			return Json(Leaderboard(1, null));
		case "GET messages": {
			List<JObject> mine = _messages.Where(m => Str(m["recipient"]) == p.id).Reverse().ToList();
			if (req.QueryString["filter"] == "unread") {
				mine = mine.Where(m => !(bool)m["read"]).ToList();
			}
			if (req.QueryString["count"] == "true") {
				return Json(new JObject { ["count"] = mine.Count });
			}
			Reply r = Json(new JArray(mine));
			// Fetching the inbox reads it, as the game's inbox screen assumes.
			foreach (JObject m in mine) {
				m["read"] = true;
			}
			return r;
		}
		case "POST messages":
			return SendMessage(p, input as JObject);
		case "POST messages/3": {
			JObject m = _messages.FirstOrDefault(x => Str(x["_id"]) == parts[1] && Str(x["recipient"]) == p.id);
			if (m == null) {
				return Error(404, "NotFound", "No such message");
			}
			if (parts[2] == "read") {
				m["read"] = true;
				return Json(m);
			}
			if (parts[2] != "claim") {
				break;
			}
			if ((bool)m["claimed"]) {
				return Error(400, "AlreadyClaimed", "The message was claimed already");
			}
			// The game credits a claimed payload to its own profile and syncs it in /batch, so claiming only marks it.
			m["claimed"] = true;
			m["read"] = true;
			return Json(m);
		}
		case "POST batch": {
			JObject b = input as JObject ?? new JObject();
			if (b["currencies"] is JArray list) {
				foreach (JToken c in list) {
					double amount = c["transaction"] != null ? (double)c["transaction"] : 0;
					switch (Str(c["currency"])) {
					case "coins": p.coins += amount; break;
					case "diamonds": p.diamonds += amount; break;
					case "energy": p.energy += amount; break;
					case "level": p.level += amount; break;
					case "sessions_played": p.sessionsPlayed += (int)amount; break;
					}
				}
			}
			if (b["highscore"] != null) {
				p.highscore = Math.Max(p.highscore, (int)(double)b["highscore"]);
			}
			return Json(Profile(p, WeekScore(p, 0)));
		}
		case "POST results": {
			JObject stat = input as JObject ?? new JObject();
			int score = stat["finalScore"] != null ? (int)(double)stat["finalScore"] : 0;
			string week = WeekKey(req.QueryString["week"] == "last" ? 1 : 0);
			p.weekScores[week] = Math.Max(p.weekScores.TryGetValue(week, out int old) ? old : 0, score);
			p.highscore = Math.Max(p.highscore, score);
			return Json(Profile(p, WeekScore(p, 0)));
		}
		case "POST devicetokens":
			// The push token is taken and not kept: nothing sends pushes here.
			return Json(new JObject { ["ok"] = true });
		case "GET notifications":
			return Json(new JArray(p.notifications));
		case "PUT notifications/2":
			if (!p.notifications.Contains(parts[1])) {
				p.notifications.Add(parts[1]);
			}
			return Json(new JArray(p.notifications));
		case "DELETE notifications/2":
			p.notifications.Remove(parts[1]);
			return Json(new JArray(p.notifications));
		}
		return Error(404, "NotFound", "No route " + method + " " + req.Url.AbsolutePath);
	}

	Player NewPlayer(string signInToken, string name) {
		// The sign-in id is made from the token, so the same token always gives the same player.
		byte[] h = SHA256.HashData(Encoding.UTF8.GetBytes(signInToken));
		string id = "1000" + (BitConverter.ToUInt64(h, 0) % 10000000000UL).ToString("D10");
		Player p = new Player { id = id, name = name ?? "Player " + (_players.Count + 1), signInToken = signInToken,
			coins = StartCoins, diamonds = StartDiamonds };
		_players.Add(p);
		return p;
	}

	JObject Profile(Player p, int weekScore) {
		return new JObject {
			["name"] = p.name,
			["facebook_id"] = p.id,
			["image"] = BaseUrl + "/images/" + p.id + ".png",
			["fake"] = false,
			["highscore"] = p.highscore,
			["score"] = weekScore,
			["medals"] = new JArray(),
			["sessions_played"] = p.sessionsPlayed,
			["inventory"] = new JArray(),
			["currencies"] = new JObject { ["coins"] = p.coins, ["diamonds"] = p.diamonds, ["energy"] = p.energy, ["level"] = p.level },
		};
	}

	Reply SendMessage(Player sender, JObject m) {
		if (m == null || Str(m["recipient"]) == null) {
			return Error(400, "BadRequest", "A message needs a recipient");
		}
		Player to = _players.FirstOrDefault(x => x.id == Str(m["recipient"]));
		if (to == null) {
			return Error(404, "NotFound", "No player " + Str(m["recipient"]));
		}
		string type = Str(m["type"]) ?? "gift";
		JArray payload = m["payload"] as JArray;
		if ((payload == null || payload.Count == 0) && (type == "energy_request" || type == "energy_accepted")) {
			payload = new JArray(new JObject { ["currency"] = "energy", ["transaction"] = 1.0 });
		}
		string text = type == "energy_request" ? "sent you energy" : type == "energy_accepted" ? "sent energy back" : "sent you a gift";
		JObject stored = new JObject {
			["_id"] = Guid.NewGuid().ToString("N"),
			["type"] = type,
			["recipient"] = to.id,
			["sender"] = sender.id,
			["sender_name"] = sender.name,
			["title"] = Str(m["title"]) ?? sender.name,
			["text"] = Str(m["text"]) ?? text,
			["payload"] = payload ?? new JArray(),
			["claimed"] = false,
			["read"] = false,
			["sent_at"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ"),
		};
		_messages.Add(stored);
		return Json(stored);
	}

	/// <summary>Weeks run Monday 00:00 to Sunday 23:59:59 UTC, as the game's countdown does; 0 is this week, 1 last week.</summary>
	static string WeekKey(int weeksAgo) {
		DateTime d = DateTime.UtcNow.Date.AddDays(-7 * weeksAgo);
		return d.AddDays(-(((int)d.DayOfWeek + 6) % 7)).ToString("yyyy-MM-dd");
	}

	static int WeekScore(Player p, int weeksAgo) {
		int s;
		return p.weekScores.TryGetValue(WeekKey(weeksAgo), out s) ? s : 0;
	}

	/// <summary>This week: every player; last week: those who played it. Highest score first, rank from 1.</summary>
	JArray Leaderboard(int weeksAgo, Player caller) {
		string week = WeekKey(weeksAgo);
		List<Player> players = _players.Where(x => weeksAgo == 0 || x.weekScores.ContainsKey(week)).ToList();
		JArray list = new JArray();
		int rank = 1;
		foreach (Player x in players.OrderByDescending(x => WeekScore(x, weeksAgo)).ThenBy(x => x.name)) {
			list.Add(new JObject { ["rank"] = rank++, ["profile"] = Profile(x, WeekScore(x, weeksAgo)) });
		}
		return list;
	}

	/// <summary>Compares the numbers before any "-" or "+"; a missing or unreadable version is never below.</summary>
	static bool IsBelow(string version, string min) {
		Version v, m;
		if (string.IsNullOrEmpty(version) || string.IsNullOrEmpty(min)) {
			return false;
		}
		if (!Version.TryParse(version.Split('-', '+')[0], out v) || !Version.TryParse(min.Split('-', '+')[0], out m)) {
			return false;
		}
		return v < m;
	}

	/// <summary>A 64 x 64 light grey PNG, made once.</summary>
	static byte[] BlankPng() {
		if (_png != null) {
			return _png;
		}
		const int size = 64;
		byte[] raw = new byte[size * (1 + size * 3)];
		for (int y = 0; y < size; y++) {
			for (int i = 1; i <= size * 3; i++) {
				raw[y * (1 + size * 3) + i] = 0xDD;
			}
		}
		MemoryStream idat = new MemoryStream();
		using (ZLibStream z = new ZLibStream(idat, CompressionLevel.Optimal, true)) {
			z.Write(raw, 0, raw.Length);
		}
		MemoryStream png = new MemoryStream();
		png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
		Chunk(png, "IHDR", new byte[] { 0, 0, 0, size, 0, 0, 0, size, 8, 2, 0, 0, 0 });
		Chunk(png, "IDAT", idat.ToArray());
		Chunk(png, "IEND", new byte[0]);
		_png = png.ToArray();
		return _png;
	}

	static void Chunk(Stream s, string type, byte[] data) {
		byte[] typed = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
		uint crc = 0xFFFFFFFF;
		foreach (byte b in typed) {
			crc ^= b;
			for (int k = 0; k < 8; k++) {
				crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
		}
		crc = ~crc;
		s.Write(BigEndian((uint)data.Length));
		s.Write(typed);
		s.Write(BigEndian(crc));
	}

	static byte[] BigEndian(uint v) {
		return new byte[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
	}
}

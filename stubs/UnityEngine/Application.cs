// Stand-in for the engine's (Unity) application services: scenes, time, input, logging and the device.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum ThreadPriority { Low, BelowNormal, Normal, High }
	public enum KeyCode { Escape }

	public static class Application {
		public static string loadedLevelName { get; internal set; } = "";
		public static bool isPlaying { get { return true; } }
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
		// The device's connection; a test may take it offline.
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		public static string persistentDataPath {
			get {
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Directory.GetCurrentDirectory(), "gamedata");
				Directory.CreateDirectory(dir);
				return Path.GetFullPath(dir);
			}
		}

		public static void LoadLevel(string name) { Player.QueueLoad(name, false); }
		public static void LoadLevelAdditive(string name) { Player.QueueLoad(name, true); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Player.QueueLoad(name, true); }

		public static void OpenURL(string url) { Player.Say("open URL " + url); }
		public static void Quit() { Player.Say("application quits"); Player.quit = true; }
	}

	public static class Time {
		static float _timeScale = 1f;
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float timeScale { get { return _timeScale; } set { _timeScale = Math.Max(0f, value); } }

		internal static void Advance(float dt) {
			deltaTime = dt * _timeScale;
			time += deltaTime;
		}

		internal static void Reset() { time = deltaTime = 0; _timeScale = 1f; }
	}

	// The player's commands set the mouse (a touch while pressed) and the back key.
	public static class Input {
		static bool held, wasHeld, pendingEscape, escape;
		static Vector3 mouse;

		public static Vector3 mousePosition { get { return mouse; } }
		public static int touchCount { get { return held ? 1 : 0; } }
		/// <summary>
		/// Only button 0 is ever held here, while Unity also reports buttons 1 and 2.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && held && !wasHeld; }
		public static bool GetKeyDown(KeyCode key) { return key == KeyCode.Escape && escape; }

		internal static void SetMouse(Vector3 position, bool down) { mouse = position; nextHeld = down; }
		static bool nextHeld;
		internal static void PressKey(KeyCode key) { pendingEscape = true; }

		internal static void BeginFrame() {
			wasHeld = held;
			held = nextHeld;
			escape = pendingEscape;
			pendingEscape = false;
		}

		internal static void Reset() { held = wasHeld = nextHeld = pendingEscape = escape = false; mouse = Vector3.zero; }
	}

	// The log goes to standard error, so the player's own answers stay readable on standard output.
	public static class Debug {
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
	}

	public static class Screen {
		public static int width { get { return Camera.PixelWidth; } }
		public static int height { get { return Camera.PixelHeight; } }
	}

	public static class SystemInfo {
		public static string deviceModel { get { return "Stand-in Android device"; } }
	}

	// Kept in a file in the data folder, as the device keeps them across starts.
	public static class PlayerPrefs {
		static Dictionary<string, string> values;
		static string loadedFrom;

		static string File { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

		static Dictionary<string, string> Values {
			get {
				if (values == null || loadedFrom != File) {
					loadedFrom = File;
					values = new Dictionary<string, string>();
					if (System.IO.File.Exists(loadedFrom)) {
						foreach (string line in System.IO.File.ReadAllLines(loadedFrom)) {
							int tab = line.IndexOf('\t');
							if (tab > 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
						}
					}
				}
				return values;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s) {
			var sb = new System.Text.StringBuilder();
			for (int i = 0; i < s.Length; i++) {
				if (s[i] == '\\' && i + 1 < s.Length) {
					char n = s[++i];
					sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
				} else sb.Append(s[i]);
			}
			return sb.ToString();
		}

		public static int GetInt(string key, int defaultValue) {
			string v;
			int i;
			return Values.TryGetValue(key, out v) && int.TryParse(v, out i) ? i : defaultValue;
		}
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) {
			string v;
			return Values.TryGetValue(key, out v) ? v : defaultValue;
		}
		public static void SetInt(string key, int value) { Values[key] = value.ToString(); }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }

		public static void Save() {
			if (values == null) return;
			var lines = new List<string>();
			foreach (var kv in values) lines.Add(Escape(kv.Key) + "\t" + Escape(kv.Value));
			System.IO.File.WriteAllLines(File, lines);
		}
	}
}

// The engine stand-in's player: the one world of this process, its frames, its scenes, and the typed commands the host reads (wait, look, tap, drag, key, pause, resume, gui, type, shot, quit).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine {
	public static class Player {
		/// <summary>
		/// Frame sleeps until each 1/30 s step of the real clock and hands this fixed step to
		/// Time.Advance, unlike Unity, where the time between frames follows the real frame rate
		/// and varies.
		/// </summary>
		public const float FrameTime = 1f / 30f;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<(string name, bool additive, AsyncOperation op)> loads = new List<(string, bool, AsyncOperation)>();
		static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
		static readonly Stopwatch clock = new Stopwatch();
		static double clockOffset;
		internal static bool building;
		internal static int frame;
		internal static bool quit;
		// Counts resets, so that an answer to a request of an earlier world is not run in this one.
		internal static int world;

		public static readonly List<Func<IEnumerable<string>>> LookHooks = new List<Func<IEnumerable<string>>>();
		public static readonly List<Func<string, bool>> TapHooks = new List<Func<string, bool>>();
		// Stand-ins clear their own state here when the world is reset.
		public static readonly List<Action> ResetHooks = new List<Action>();
		// Exceptions the game's code threw in this world, as the engine's console would show them.
		public static readonly List<Exception> Errors = new List<Exception>();
		public static TextWriter Out = Console.Out;

		internal class Invocation {
			public MonoBehaviour owner;
			public string method;
			public float due;
		}

		public static int FrameCount { get { return frame; } }

		public static void Post(Action action) { posted.Enqueue(action); }
		public static void Say(string line) { Out.WriteLine(line); }

		internal static void ReportException(Exception e) {
			Errors.Add(e);
			Console.Error.WriteLine("Exception: " + e);
		}

		public static void RegisterScene(string name, Action builder) { scenes[name] = builder; }
		public static bool HasScene(string name) { return scenes.ContainsKey(name); }

		// Loads a scene at once, as the application's start does.
		public static void LoadScene(string name) {
			if (!clock.IsRunning) clock.Start();
			Build(name, false);
		}

		internal static AsyncOperation QueueLoad(string name, bool additive) {
			AsyncOperation op = new AsyncOperation();
			loads.Add((name, additive, op));
			return op;
		}

		static void Build(string name, bool additive) {
			Action builder;
			if (!scenes.TryGetValue(name, out builder)) { Debug.LogError("Level '" + name + "' couldn't be loaded"); return; }
			if (!additive) {
				foreach (GameObject g in objects.ToList()) {
					if (g.transform.parent == null && !g.transform.root.gameObject.dontDestroyOnLoad) DestroyNow(g);
				}
				Application.loadedLevelName = name;
			}
			int first = components.Count;
			building = true;
			try {
				builder();
			} finally {
				building = false;
			}
			List<Component> built = components.Skip(first).ToList();
			foreach (Component c in built) Placeholders.Fill(c);
			built = components.Skip(first).ToList();
			foreach (GameObject g in built.Select(c => c.gameObject).Distinct().ToList()) g.wasActive = false;
			foreach (Component c in built) {
				if (!c.destroyed && c.gameObject.activeInHierarchy) Awaken(c);
			}
			foreach (GameObject g in built.Select(c => c.gameObject).Distinct().ToList()) g.wasActive = g.activeInHierarchy;
		}

		// Awake, then OnEnable when enabled (a component of an active object).
		internal static void Awaken(Component c) {
			if (!c.awakened) {
				c.awakened = true;
				if (c is MonoBehaviour) Messages.Call(c, "Awake", null, false);
			}
			if (c is Behaviour && ((Behaviour)c).enabled && !c.destroyed && c.gameObject.activeInHierarchy) Messages.Call(c, "OnEnable", null, false);
		}

		internal static void ActivateNew(GameObject root) {
			foreach (Transform t in root.transform.Descendants(true)) t.gameObject.wasActive = false;
			RefreshActive(root);
		}

		// Sends OnEnable/OnDisable (and a first Awake) where an object's active state in the hierarchy changed.
		internal static void RefreshActive(GameObject root) {
			if (building) return;
			foreach (Transform t in root.transform.Descendants(true).ToList()) {
				GameObject g = t.gameObject;
				bool now = g.activeInHierarchy;
				if (now == g.wasActive) continue;
				g.wasActive = now;
				foreach (Component c in g.components.ToList()) {
					if (now) Awaken(c);
					else if (c is Behaviour && c.awakened && ((Behaviour)c).enabled) {
						Messages.Call(c, "OnDisable", null, false);
					}
				}
			}
		}

		internal static void QueueDestroy(Object o, float delay) { destroyQueue.Add((o, Time.time + delay)); }

		internal static void DestroyNow(Object o) {
			if (o.destroyed) return;
			GameObject g = o as GameObject;
			if (g != null) {
				foreach (Transform child in g.transform.children.ToList()) DestroyNow(child.gameObject);
				bool wasActive = g.activeInHierarchy;
				foreach (Component c in g.components.ToList()) DestroyComponent(c, wasActive);
				g.transform.SetParentRaw(null);
				objects.Remove(g);
				g.OnDestroyed();
			} else if (o is Component) {
				DestroyComponent((Component)o, ((Component)o).gameObject.activeInHierarchy);
				((Component)o).gameObject.components.Remove((Component)o);
			} else {
				o.OnDestroyed();
			}
		}

		static void DestroyComponent(Component c, bool wasActive) {
			if (c.destroyed) return;
			if (wasActive && c is Behaviour && c.awakened && ((Behaviour)c).enabled) Messages.Call(c, "OnDisable", null, false);
			if (c.awakened && c is MonoBehaviour) Messages.Call(c, "OnDestroy", null, false);
			c.OnDestroyed();
			components.Remove(c);
			invokes.RemoveAll(i => i.owner == c);
		}

		static IEnumerable<MonoBehaviour> Live() {
			return components.OfType<MonoBehaviour>().Where(b => !b.destroyed && b.enabled && b.awakened && b.gameObject.activeInHierarchy).ToList();
		}

		// One frame, as the engine runs it; waits for the real clock to reach the frame's time.
		public static void Frame() {
			if (!clock.IsRunning) clock.Start();
			double due = (frame + 1) * (double)FrameTime + clockOffset;
			double wait = due - clock.Elapsed.TotalSeconds;
			if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
			frame++;
			Time.Advance(FrameTime);
			Input.BeginFrame();
			foreach (MonoBehaviour b in Live()) {
				if (b.started || b.destroyed) continue;
				b.started = true;
				Messages.Call(b, "Start", null, false);
			}
			Action a;
			while (posted.TryDequeue(out a)) {
				try { a(); } catch (Exception e) { ReportException(e); }
			}
			foreach (MonoBehaviour b in Live()) if (!b.destroyed && b.started) Messages.Call(b, "Update", null, false);
			Coroutines.Resume(false);
			foreach (Invocation i in invokes.Where(i => i.due <= Time.time).ToList()) {
				invokes.Remove(i);
				if (!i.owner.destroyed) Messages.Call(i.owner, i.method, null, false);
			}
			foreach (MonoBehaviour b in Live()) if (!b.destroyed && b.started) Messages.Call(b, "LateUpdate", null, false);
			GUI.BeginFrame();
			// OnGUI runs once a frame here, unlike Unity, which calls it several times a frame,
			// once for each GUI event such as layout and repaint.
			foreach (MonoBehaviour b in Live()) if (!b.destroyed) Messages.Call(b, "OnGUI", null, false);
			Coroutines.Resume(true);
			foreach (var d in destroyQueue.Where(d => d.at <= Time.time).ToList()) {
				destroyQueue.Remove(d);
				DestroyNow(d.obj);
			}
			// A queued load is built whole at the end of the frame that asked for it and is marked
			// done there, while Unity spreads an asynchronous load over later frames.
			foreach (var l in loads.ToList()) {
				loads.Remove(l);
				Build(l.name, l.additive);
				l.op.isDone = true;
			}
		}

		public static void RunFrames(int n) { for (int i = 0; i < n && !quit; i++) Frame(); }
		public static void Wait(float seconds) { RunFrames(Math.Max(1, (int)Math.Round(seconds / FrameTime))); }

		// Runs frames until the condition holds or the time runs out; true when it held.
		public static bool WaitUntil(Func<bool> condition, float maxSeconds) {
			for (int i = 0; i * FrameTime < maxSeconds; i++) {
				if (condition()) return true;
				Frame();
			}
			return condition();
		}

		public static void SendApplicationPause(bool paused) {
			foreach (MonoBehaviour b in Live()) Messages.Call(b, "OnApplicationPause", paused, true);
		}

		// Unloads everything, as when the application ends; the next load starts a fresh world.
		public static void Reset() {
			foreach (GameObject g in objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(g);
			objects.Clear();
			components.Clear();
			invokes.Clear();
			destroyQueue.Clear();
			loads.Clear();
			Coroutines.running.Clear();
			Action a;
			while (posted.TryDequeue(out a)) { }
			PlayerPrefs.Save();
			foreach (Action hook in ResetHooks) hook();
			Time.Reset();
			Input.Reset();
			// The screen size is set back to a fixed 640 by 960 at each reset, where Unity takes
			// it from the window or device.
			Camera.PixelWidth = 640;
			Camera.PixelHeight = 960;
			clockOffset = clock.Elapsed.TotalSeconds;
			frame = 0;
			quit = false;
			Errors.Clear();
			world++;
			Application.loadedLevelName = "";
		}

		// ---- What the player sees and the commands it takes ----

		public static IEnumerable<string> Look() {
			Camera cam = Camera.main;
			foreach (Func<IEnumerable<string>> hook in LookHooks.ToList()) {
				foreach (string line in hook()) yield return line;
			}
			if (cam != null) {
				foreach (Collider c in components.OfType<Collider>().Where(c => !c.destroyed && c.enabled && c.gameObject.activeInHierarchy).ToList()) {
					Vector3 s = cam.WorldToScreenPoint(c.bounds.center);
					if (cam.IsOnScreen(s)) yield return string.Format(CultureInfo.InvariantCulture, "collider {0} at {1:F0},{2:F0}", c.OwnerName, s.x, s.y);
				}
			}
			foreach (string line in GUI.Describe()) yield return line;
		}

		static readonly Dictionary<string, Action<string>> commands = new Dictionary<string, Action<string>> {
			{ "wait", arg => { Wait(float.Parse(arg, CultureInfo.InvariantCulture)); Say("waited " + arg + " s (time " + Time.time.ToString("F2", CultureInfo.InvariantCulture) + ")"); } },
			{ "look", arg => { foreach (string line in Look()) Say(line); Say("--"); } },
			{ "tap", arg => {
				bool done = TapHooks.ToList().Any(h => h(arg));
				Say(done ? "tapped " + arg : "no visible button " + arg);
				if (done) Frame();
			} },
			{ "drag", arg => { Drag(arg.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(ParsePoint).ToArray()); Say("dragged"); } },
			{ "key", arg => { Input.PressKey(KeyCode.Escape); Frame(); Say("pressed " + arg); } },
			{ "pause", arg => { SendApplicationPause(true); Say("paused"); } },
			{ "resume", arg => { SendApplicationPause(false); Frame(); Say("resumed"); } },
			{ "gui", arg => { bool ok = GUI.Click(arg); Frame(); Say(ok ? "clicked " + arg : "no gui button " + arg); } },
			{ "type", arg => { GUI.Type(arg); Frame(); Say("typed " + arg); } },
			{ "shot", arg => { GUI.Shot(arg); Say("saved " + arg); } },
			{ "quit", arg => { quit = true; Say("bye"); } },
		};

		static Vector3 ParsePoint(string p) {
			string[] xy = p.Split(',');
			return new Vector3(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture), 0);
		}

		// Mouse down at the first point, a frame at each next point, up at the last.
		public static void Drag(params Vector3[] points) {
			if (points.Length == 0) return;
			Input.SetMouse(points[0], true);
			Frame();
			for (int i = 1; i < points.Length; i++) {
				Input.SetMouse(points[i], true);
				Frame();
			}
			Input.SetMouse(points[points.Length - 1], false);
			Frame();
		}

		public static void Command(string line) {
			line = line.Trim();
			if (line.Length == 0) return;
			int sp = line.IndexOf(' ');
			string name = sp < 0 ? line : line.Substring(0, sp), arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
			Action<string> cmd;
			if (!commands.TryGetValue(name, out cmd)) { Say("unknown command " + name); return; }
			try {
				cmd(arg);
			} catch (Exception e) when (!(e is OutOfMemoryException)) {
				Say("error: " + e.Message);
			}
		}

		// Reads commands from the input until quit or its end; frames run while it waits for a line.
		public static void Run(TextReader input) {
			var lines = new BlockingCollection<string>();
			new Thread(() => {
				string l;
				while ((l = input.ReadLine()) != null) lines.Add(l);
				lines.CompleteAdding();
			}) { IsBackground = true }.Start();
			while (!quit) {
				string line;
				if (lines.TryTake(out line)) Command(line);
				else if (lines.IsCompleted) break;
				else Frame();
			}
			PlayerPrefs.Save();
		}
	}

	// After a scene's builder returns, fills null serialized fields as the engine does when it reads a scene.
	static class Placeholders {
		public static void Fill(Component c) {
			if (c.GetType().Assembly == typeof(Object).Assembly) return;
			for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (!Serialization.IsSerialized(f) || f.GetValue(c) != null) continue;
					object v = Make(f.FieldType, f.Name, c, 0);
					if (v != null) f.SetValue(c, v);
				}
			}
		}

		static object Make(Type type, string name, Component owner, int depth) {
			if (type == typeof(string)) return "";
			if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
			// A null GameObject or engine component field gets a new child object named after the
			// field, unlike Unity, where an unassigned reference stays null after a scene loads.
			if (type == typeof(GameObject)) return Child(name, owner).gameObject;
			if (typeof(Component).IsAssignableFrom(type)) {
				if (type.Assembly != typeof(Object).Assembly) return null;
				if (type == typeof(Transform)) return Child(name, owner);
				Type concrete = type == typeof(Renderer) ? typeof(MeshRenderer) : type == typeof(Collider) ? typeof(BoxCollider) : type;
				if (concrete.IsAbstract) return null;
				return Child(name, owner).gameObject.AddComponent(concrete);
			}
			if (typeof(Object).IsAssignableFrom(type) || depth > 3) return null;
			if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null) {
				object o = Activator.CreateInstance(type);
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
					if (Serialization.IsSerialized(f) && f.GetValue(o) == null && !typeof(Object).IsAssignableFrom(f.FieldType)) {
						object v = Make(f.FieldType, f.Name, owner, depth + 1);
						if (v != null) f.SetValue(o, v);
					}
				}
				return o;
			}
			return null;
		}

		static Transform Child(string name, Component owner) {
			GameObject g = new GameObject(name);
			g.transform.SetParentRaw(owner.transform);
			return g.transform;
		}
	}
}

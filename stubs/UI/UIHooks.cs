// Stand-in for the UI plug-in's input side: what the player's look shows of labels and buttons, and what its tap presses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

static class UIHooks {
	static UIHooks() {
		Player.LookHooks.Add(Look);
		Player.TapHooks.Add(Tap);
	}

	// Runs the static constructor once.
	internal static void Register() { }

	internal static Renderer EnsureRenderer(Component c) {
		return c.gameObject.GetComponent<Renderer>() ?? c.gameObject.AddComponent<MeshRenderer>();
	}

	static IEnumerable<string> Look() {
		foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour>()) {
			string text = b is SpriteText ? ((SpriteText)b).Text : b is SysFontText ? ((SysFontText)b).Text : null;
			Vector3 s;
			if (text != null && text.Length > 0 && Visible(b, out s)) yield return At("text \"" + text.Replace("\n", "\\n") + "\"", s);
		}
		// Buttons that share a name (rows made from one prefab) are told apart as NAME#2, NAME#3, ... from the top.
		foreach (var same in VisibleButtons().GroupBy(x => x.button.name)) {
			int n = 0;
			foreach (var x in same) {
				yield return At("button " + x.button.name + (n++ == 0 ? "" : "#" + n), x.screen) + (x.button.controlIsEnabled ? "" : " (disabled)");
			}
		}
	}

	static List<(UIButton button, Vector3 screen)> VisibleButtons() {
		var list = new List<(UIButton, Vector3)>();
		foreach (UIButton b in Object.FindObjectsOfType<UIButton>()) {
			Vector3 s;
			if (Visible(b, out s)) list.Add((b, s));
		}
		return list.OrderByDescending(x => Math.Round(x.Item2.y)).ThenBy(x => x.Item2.x).ToList();
	}

	static string At(string what, Vector3 s) {
		return string.Format(CultureInfo.InvariantCulture, "{0} at {1:F0},{2:F0}", what, s.x, s.y);
	}

	// Active, not hidden, drawn, and its place inside the camera's view.
	static bool Visible(MonoBehaviour b, out Vector3 screen) {
		screen = Vector3.zero;
		Camera cam = Camera.main;
		if (cam == null || !b || !b.enabled || !b.gameObject.activeInHierarchy) return false;
		if ((b is SpriteText && ((SpriteText)b).IsHidden()) || (b is UIButton && ((UIButton)b).IsHidden())) return false;
		Renderer r = b.gameObject.GetComponent<Renderer>();
		if (r != null && !r.enabled) return false;
		Vector3 scale = b.transform.lossyScale;
		if (Math.Abs(scale.x) < 1e-3f || Math.Abs(scale.y) < 1e-3f) return false;
		screen = cam.WorldToScreenPoint(b.transform.position);
		return cam.IsOnScreen(screen);
	}

	static bool Tap(string name) {
		int hash = name.LastIndexOf('#'), n = 1;
		if (hash > 0 && int.TryParse(name.Substring(hash + 1), out n)) name = name.Substring(0, hash); else n = 1;
		UIButton button = VisibleButtons().Where(x => x.button.name == name).Select(x => x.button).Skip(n - 1).FirstOrDefault();
		if (button == null || !button.controlIsEnabled) return false;
		button.Tap();
		return true;
	}

	// Calls a method without arguments by name, at any visibility, on the script's class or its bases.
	internal static void InvokeByName(MonoBehaviour script, string method) {
		for (Type t = script.GetType(); t != null; t = t.BaseType) {
			MethodInfo m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			if (m == null) continue;
			try {
				m.Invoke(script, null);
			} catch (TargetInvocationException e) {
				Player.ReportException(e.InnerException ?? e);
			}
			return;
		}
		Debug.LogError("Trying to invoke method " + method + " on " + script.name + " which does not exist");
	}
}

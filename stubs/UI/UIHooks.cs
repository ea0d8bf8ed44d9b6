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
			UIButton button = b as UIButton;
			if (button != null && Visible(b, out s)) yield return At("button " + button.name, s) + (button.controlIsEnabled ? "" : " (disabled)");
		}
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
		screen = cam.WorldToScreenPoint(b.transform.position);
		return cam.IsOnScreen(screen);
	}

	static bool Tap(string name) {
		Vector3 s;
		UIButton button = Object.FindObjectsOfType<UIButton>().FirstOrDefault(x => x.name == name && x.controlIsEnabled && Visible(x, out s));
		if (button == null) return false;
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

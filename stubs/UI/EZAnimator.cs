// Stand-in for the UI plug-in's tween runner (EZAnimator): steps the running tweens each frame on the game's time.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EZAnimator : MonoBehaviour {
	static readonly List<EZAnimation> running = new List<EZAnimation>();
	static EZAnimator runner;

	static EZAnimator() { Player.ResetHooks.Add(Clear); }

	internal static void Add(EZAnimation a) {
		running.Add(a);
		if (runner == null) {
			GameObject g = new GameObject("UI tweens");
			DontDestroyOnLoad(g);
			runner = g.AddComponent<EZAnimator>();
		}
	}

	void Update() {
		if (this != runner) return;
		foreach (EZAnimation a in running.ToList()) {
			if (running.Contains(a) && a.Step(Time.deltaTime)) running.Remove(a);
		}
	}

	// Stops the tweens of that object (a GameObject or a label) where they are; their end delegates are not called.
	public static void StopAnimations(Object obj) { running.RemoveAll(a => ReferenceEquals(a.target, obj)); }

	static void Clear() {
		running.Clear();
		runner = null;
	}
}

// Stand-in for the UI plug-in's sprite base (AutoSpriteBase): hidden state, colour, size and named states.
using System;
using UnityEngine;

public class AutoSpriteBase : MonoBehaviour {
	bool hidden;
	public Color Color = Color.white;
	public float width = 1f, height = 1f;
	// The sprite's named states (its art), declared by the scene; nothing is drawn, so PlayAnim keeps no current one.
	public string[] states = new string[0];

	void Awake() { UIHooks.EnsureRenderer(this).enabled = !hidden; }

	public void AddAnim(string name) {
		if (GetAnim(name) == null) {
			Array.Resize(ref states, states.Length + 1);
			states[states.Length - 1] = name;
		}
	}

	// The state of that name, or null when the sprite has no such state.
	public string GetAnim(string name) { return Array.IndexOf(states, name) >= 0 ? name : null; }

	public void PlayAnim(string name) { }

	public void Hide(bool tf) {
		hidden = tf;
		if (renderer != null) renderer.enabled = !tf;
	}

	public bool IsHidden() { return hidden; }

	public void SetColor(Color c) { Color = c; }
}

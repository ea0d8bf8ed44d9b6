// Stand-in for the UI plug-in's text label (SpriteText): keeps its text, colour and hidden state; the player's look reads it.
using UnityEngine;

public class SpriteText : MonoBehaviour {
	string text = "";
	bool hidden;
	public Color Color = Color.white;
	// World units a character takes, for GetWidth.
	public float characterSize = 0.2f;

	static SpriteText() { UIHooks.Register(); }

	public string Text {
		get { return text; }
		set { text = value ?? ""; }
	}

	void Awake() { UIHooks.EnsureRenderer(this).enabled = !hidden; }

	// The plug-in's label lays itself out here; this stand-in has nothing to lay out.
	protected void Start() { }

	public void Hide(bool tf) {
		hidden = tf;
		if (renderer != null) renderer.enabled = !tf;
	}

	public bool IsHidden() { return hidden; }

	public void SetColor(Color c) { Color = c; }

	public float GetWidth(string s) { return s == null ? 0f : s.Length * characterSize * transform.lossyScale.x; }
}

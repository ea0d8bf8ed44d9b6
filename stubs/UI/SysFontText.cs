// Stand-in for the system-font label plug-in (SysFontText): its text, shown or hidden through its renderer.
using UnityEngine;

public class SysFontText : MonoBehaviour {
	string text = "";

	static SysFontText() { UIHooks.Register(); }

	public string Text {
		get { return text; }
		set { text = value ?? ""; }
	}

	// The label draws through a renderer of its own, there from the start.
	public new Renderer renderer { get { return UIHooks.EnsureRenderer(this); } }

	void Awake() { UIHooks.EnsureRenderer(this); }
}

// Stand-in for the UI plug-in's button (UIButton): hidden and enabled state, input delegates, and the method a tap invokes.
using UnityEngine;

public class UIButton : MonoBehaviour {
	public enum CONTROL_STATE { NORMAL, DISABLED }

	bool hidden;
	EZInputDelegate inputDelegate;
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	public bool controlIsEnabled = true;

	static UIButton() { UIHooks.Register(); }

	void Awake() { UIHooks.EnsureRenderer(this).enabled = !hidden; }

	public void Hide(bool tf) {
		hidden = tf;
		if (renderer != null) renderer.enabled = !tf;
	}

	public bool IsHidden() { return hidden; }

	public void SetControlState(CONTROL_STATE s) { controlIsEnabled = s != CONTROL_STATE.DISABLED; }

	public void SetInputDelegate(EZInputDelegate del) { inputDelegate = del; }
	public void AddInputDelegate(EZInputDelegate del) { inputDelegate += del; }
	public void RemoveInputDelegate(EZInputDelegate del) { inputDelegate -= del; }

	// A finger's press and release over the button: the delegates get PRESS then TAP, then the method is invoked.
	internal void Tap() {
		Send(POINTER_INFO.INPUT_EVENT.PRESS);
		Send(POINTER_INFO.INPUT_EVENT.TAP);
		if (scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(methodToInvoke)) UIHooks.InvokeByName(scriptWithMethodToInvoke, methodToInvoke);
	}

	void Send(POINTER_INFO.INPUT_EVENT evt) {
		if (inputDelegate == null) return;
		POINTER_INFO ptr = new POINTER_INFO { evt = evt };
		try {
			inputDelegate(ref ptr);
		} catch (System.Exception e) {
			Player.ReportException(e);
		}
	}
}

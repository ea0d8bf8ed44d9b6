// Stand-in for the UI plug-in's scale tween (AnimateScale): scales an object (its local scale).
using UnityEngine;

public class AnimateScale : EZAnimation {
	GameObject subject;
	Vector3 from, to;

	public static AnimateScale Do(GameObject sub, ANIM_MODE mode, Vector3 dest, Interpolator interp, float dur, float delay, AnimDelegate startDel, AnimDelegate endDel) {
		AnimateScale a = new AnimateScale { subject = sub, to = dest };
		a.Run(sub, mode, false, interp, dur, delay, startDel, endDel);
		return a;
	}

	public static AnimateScale Do(GameObject sub, ANIM_MODE mode, Vector3 start, Vector3 dest, Interpolator interp, float dur, float delay, AnimDelegate startDel, AnimDelegate endDel) {
		AnimateScale a = new AnimateScale { subject = sub, from = start, to = dest };
		a.Run(sub, mode, true, interp, dur, delay, startDel, endDel);
		return a;
	}

	protected override bool TargetGone { get { return subject == null; } }

	protected override void Capture() {
		if (!hasStart) from = subject.transform.localScale;
		if (mode == ANIM_MODE.By) to = from + to;
	}

	protected override void Apply(float p) { subject.transform.localScale = from + (to - from) * p; }
}

// Stand-in for the UI plug-in's position tween (AnimatePosition): moves an object's local position.
using UnityEngine;

public class AnimatePosition : EZAnimation {
	GameObject subject;
	Vector3 from, to;

	public static AnimatePosition Do(GameObject sub, ANIM_MODE mode, Vector3 dest, Interpolator interp, float dur, float delay, AnimDelegate startDel, AnimDelegate endDel) {
		AnimatePosition a = new AnimatePosition { subject = sub, to = dest };
		a.Run(sub, mode, false, interp, dur, delay, startDel, endDel);
		return a;
	}

	public static AnimatePosition Do(GameObject sub, ANIM_MODE mode, Vector3 start, Vector3 dest, Interpolator interp, float dur, float delay, AnimDelegate startDel, AnimDelegate endDel) {
		AnimatePosition a = new AnimatePosition { subject = sub, from = start, to = dest };
		a.Run(sub, mode, true, interp, dur, delay, startDel, endDel);
		return a;
	}

	protected override bool TargetGone { get { return subject == null; } }

	protected override void Capture() {
		if (!hasStart) from = subject.transform.localPosition;
		if (mode == ANIM_MODE.By) to = from + to;
	}

	protected override void Apply(float p) { subject.transform.localPosition = from + (to - from) * p; }
}

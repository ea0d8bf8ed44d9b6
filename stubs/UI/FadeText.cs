// Stand-in for the UI plug-in's label fade (FadeText): tweens a label's colour.
using UnityEngine;

public class FadeText : EZAnimation {
	SpriteText text;
	Color from, to;

	public static FadeText Do(SpriteText text, ANIM_MODE mode, Color dest, Interpolator interp, float dur, float delay, AnimDelegate startDel, AnimDelegate endDel) {
		FadeText a = new FadeText { text = text, to = dest };
		a.Run(text, mode, false, interp, dur, delay, startDel, endDel);
		return a;
	}

	public static FadeText Do(SpriteText text, ANIM_MODE mode, Color start, Color dest, Interpolator interp, float dur, float delay, AnimDelegate startDel, AnimDelegate endDel) {
		FadeText a = new FadeText { text = text, from = start, to = dest };
		a.Run(text, mode, true, interp, dur, delay, startDel, endDel);
		return a;
	}

	protected override bool TargetGone { get { return text == null; } }

	protected override void Capture() {
		if (!hasStart) from = text.Color;
		if (mode == ANIM_MODE.By) to = new Color(from.r + to.r, from.g + to.g, from.b + to.b, from.a + to.a);
	}

	protected override void Apply(float p) {
		text.SetColor(new Color(from.r + (to.r - from.r) * p, from.g + (to.g - from.g) * p, from.b + (to.b - from.b) * p, from.a + (to.a - from.a) * p));
	}
}

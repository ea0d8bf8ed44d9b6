// Stand-in for the UI plug-in's tween base (EZAnimation): modes, interpolators, delay, start and end delegates, run frame by frame.
using System;
using UnityEngine;

public abstract class EZAnimation {
	public enum ANIM_MODE { To, FromTo, By }

	// Progress along the tween: the value at time, going from start by delta over duration.
	public delegate float Interpolator(float time, float start, float delta, float duration);
	public delegate void AnimDelegate(EZAnimation anim);

	internal object target;
	protected ANIM_MODE mode;
	protected bool hasStart;
	Interpolator interpolator;
	float duration, delay, elapsed;
	AnimDelegate startDelegate, endDelegate;
	bool begun;
	int createdFrame;

	protected void Run(object target, ANIM_MODE mode, bool hasStart, Interpolator interp, float duration, float delay, AnimDelegate startDel, AnimDelegate endDel) {
		this.target = target;
		this.mode = mode;
		this.hasStart = hasStart;
		interpolator = interp ?? linear;
		this.duration = duration;
		this.delay = delay;
		startDelegate = startDel;
		endDelegate = endDel;
		createdFrame = Player.FrameCount;
		EZAnimator.Add(this);
		if (delay <= 0f) Begin();
	}

	// Takes the values to go from and to, when the delay is over.
	protected abstract void Capture();
	// Sets the value at progress p (0 at the start, 1 at the end; an overshooting interpolator goes past).
	protected abstract void Apply(float p);
	protected abstract bool TargetGone { get; }

	void Begin() {
		begun = true;
		Capture();
		Call(startDelegate);
	}

	// One frame of the tween; true when it is over.
	internal bool Step(float dt) {
		if (Player.FrameCount == createdFrame) return false;
		if (TargetGone) return true;
		elapsed += dt;
		if (!begun) {
			if (elapsed < delay) return false;
			Begin();
		}
		float t = elapsed - delay;
		if (t >= duration) {
			Apply(1f);
			Call(endDelegate);
			return true;
		}
		Apply(interpolator(t, 0f, 1f, duration));
		return false;
	}

	void Call(AnimDelegate d) {
		if (d == null) return;
		try {
			d(this);
		} catch (Exception e) {
			Player.ReportException(e);
		}
	}

	public static float linear(float t, float b, float c, float d) { return c * t / d + b; }

	public static float quadraticOut(float t, float b, float c, float d) {
		t /= d;
		return -c * t * (t - 2f) + b;
	}

	static float quadraticIn(float t, float b, float c, float d) {
		t /= d;
		return c * t * t + b;
	}

	// Eases out over the first half, in over the second.
	public static float quadraticOutIn(float t, float b, float c, float d) {
		if (t < d / 2f) return quadraticOut(t * 2f, b, c / 2f, d);
		return quadraticIn(t * 2f - d, b + c / 2f, c / 2f, d);
	}

	public static float cubicOut(float t, float b, float c, float d) {
		t = t / d - 1f;
		return c * (t * t * t + 1f) + b;
	}

	public static float quarticIn(float t, float b, float c, float d) {
		t /= d;
		return c * t * t * t * t + b;
	}

	public static float quarticOut(float t, float b, float c, float d) {
		t = t / d - 1f;
		return -c * (t * t * t * t - 1f) + b;
	}

	// Overshoots and settles: a damped swing that ends at the destination.
	public static float spring(float t, float b, float c, float d) {
		float x = t / d;
		return c * (1f - Mathf.Cos(2.5f * Mathf.PI * x) * (float)Math.Exp(-6f * x)) + b;
	}
}

/*
 * Evaluates quadratic and cubic Bezier curves and Catmull-Rom splines at a parameter t from 0 to
 * 1. Each class returns either a position or the derivative. Each GizmoDraw draws its curve as 20
 * straight segments, plus the velocity at t as a blue line starting from the point. CRSpline needs
 * at least four points. The first and last points only shape the ends, so the curve runs from
 * pts[1] to pts[pts.Length-2].
 */
using UnityEngine;

public static class QuadBez 
{
	// 2nd order Bezier curves
	public static Vector3 Interp(Vector3 st, Vector3 en, Vector3 ctrl, float t)
	{
		// Bernstein weights with rt = 1 - t: at t = 0.5 the result is 0.25 st + 0.5 ctrl + 0.25
		// en.
		float rt = 1.0f - t;
		return rt * rt * st + 2.0f * rt * t * ctrl + t * t * en;
	}
	
	public static Vector3 Velocity(Vector3 st, Vector3 en, Vector3 ctrl, float t)
	{
		// Derivative of Interp, expanded in t: at t = 0 it is 2(ctrl - st), and at t = 1 it is
		// 2(en - ctrl).
		return (2.0f*st - 4.0f*ctrl + 2.0f * en) * t + 2.0f * ctrl - 2.0f * st;
	}
	
	public static void GizmoDraw(Vector3 st, Vector3 en, Vector3 ctrl, float t)
	{
		Gizmos.color = Color.red;				
		Gizmos.DrawLine(st, ctrl);
		Gizmos.DrawLine(ctrl, en);
		
		Gizmos.color = Color.white;
	    Vector3 prev = st;
	    for(int i = 1; i <= 20; i++)
	    {
	      	float instep = i / 20.0f;
	      	Vector3 next = Interp(st, en, ctrl, instep);
	      	Gizmos.DrawLine(next, prev);
	      	prev = next;
	    }
		
		// Draw gizmo for velocity
	    Gizmos.color = Color.blue;
	    Vector3 p  = Interp(st, en, ctrl, t);
	    Gizmos.DrawLine(p, p + Velocity(st, en, ctrl, t));
	}
}

public static class CubicBez 
{
	// 3rd order Bezier curves
	public static Vector3 Interp(Vector3 st, Vector3 en, Vector3 ctrl1, Vector3 ctrl2, float t)
	{
		float rt = 1.0f - t;
		// At t = 0.5 the weights are 1/8, 3/8, 3/8 and 1/8 for st, ctrl1, ctrl2 and en.
		return (rt * rt * rt) * st + (3.0f * rt * rt) * t * ctrl1 + 3.0f * rt * t * t * ctrl2 + t * t * t * en;
	}
	
	public static Vector3 Velocity(Vector3 st, Vector3 en, Vector3 ctrl1, Vector3 ctrl2, float t)
	{
		// Derivative of Interp: at t = 0 it is 3(ctrl1 - st), and at t = 1 it is 3(en - ctrl2).
		return (-3.0f * st + 9.0f * ctrl1 - 9.0f * ctrl2 + 3.0f * en) * t * t + (6.0f * st - 12.0f * ctrl1 + 6.0f * ctrl2) * t - 3.0f * st + 3.0f * ctrl1;
	}
	
	public static void GizmoDraw(Vector3 st, Vector3 en, Vector3 ctrl1, Vector3 ctrl2, float t)
	{
		Gizmos.color = Color.red;				
		Gizmos.DrawLine(st, ctrl1);
		// The red lines show the handles, from the start to the first control and from the second
		// control to the end.
		Gizmos.DrawLine(ctrl2, en);
		
		Gizmos.color = Color.white;
	    Vector3 prev = st;
	    for(int i = 1; i <= 20; i++)
	    {
	      	float instep = i / 20.0f;
	      	Vector3 next = Interp(st, en, ctrl1, ctrl2, instep);
	      	Gizmos.DrawLine(next, prev);
	      	prev = next;
	    }
		
		// Draw gizmo for velocity
	    Gizmos.color = Color.blue;
	    Vector3 p  = Interp(st, en, ctrl1, ctrl2, t);
	    Gizmos.DrawLine(p, p + Velocity(st, en, ctrl1, ctrl2, t));
	}
}

public static class CRSpline 
{
	public static Vector3 Interp(Vector3[] pts, float t)
	{
		// Four points give one section, and each extra point adds one more, so 6 points give 3
		// sections.
		int numSections = pts.Length - 3;
		// Min keeps t = 1 in the last section instead of indexing past the array: with 3 sections,
		// t = 1 gives floor 3, which is clamped to 2, and u then becomes 1.
		int currPt = Mathf.Min(Mathf.FloorToInt(t * (float) numSections), numSections - 1);
		float u = t * (float) numSections - (float) currPt;
				
		Vector3 a = pts[currPt];
		Vector3 b = pts[currPt + 1];
		Vector3 c = pts[currPt + 2];
		Vector3 d = pts[currPt + 3];
		
		// Catmull-Rom segment from b to c: u = 0 returns b and u = 1 returns c.
		return .5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
	}

	/// <summary>
	/// Picks the section by straight-line chord length instead of giving every section an equal
	/// share of t, so equal steps in t cover closer to equal distances.
	/// </summary>
	public static Vector3 InterpConstantSpeed(Vector3[] pts, float t)
	{
		int numSections = pts.Length - 3;
		float tTotal = 0.0f;
		// partLengths[i] is the distance from pts[i] to pts[i+1], and tTotal is the sum of all of
		// them.
		float[] partLengths = new float[pts.Length - 1]; 
		for(int i=0; i<pts.Length -1; ++i)
		{
			float partLen = (pts[i+1]-pts[i]).magnitude;
			partLengths[i] = partLen;
			
			tTotal += partLen;
		}
		
		int currPt = 1;
		float tCur = 0.0f;
		double u = 0.0;
		while(true)
		{
			double n = tCur/tTotal;
			double dv = (tCur+partLengths[currPt])/tTotal;
					
			
			// u is t's position inside the current segment's share of tTotal. For example, lengths
			// 2, 4, 2, 2 give tTotal 10, segment 1 covers 0 to 0.4, and t = 0.2 gives u = 0.5.
			u = (t - n)/(dv-n);
			if(u >=0.0 && u <=1.0)
			{
				break;
			}
			
			tCur += partLengths[currPt];
			++currPt;
			// Stops at the last section even if no segment matched t, stepping back onto it. The
			// clamp below then keeps u between 0 and 1.
			if(currPt >= numSections+1)
			{
				--currPt;
				break;
			}
		}
		
		// currPt is one higher than Interp's section index, so a is pts[currPt-1].
		u = Mathf.Clamp01((float) u);
		Vector3 a = pts[currPt-1];
		Vector3 b = pts[currPt];
		Vector3 c = pts[currPt+1];
		Vector3 d = pts[currPt+2];
		
		return .5f * ((-a + 3f * b - 3f * c + d) * (float) (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (float) (u * u) + (-a + c) * (float) u + 2f * b);
	}

	// Find the velocity vector
	public static Vector3 Velocity(Vector3[] pts, float t)
	{
		int numSections = pts.Length - 3;
		int currPt = Mathf.Min(Mathf.FloorToInt(t * (float) numSections), numSections - 1);
		float u = t * (float) numSections - (float) currPt;
		
		Vector3 a = pts[currPt];
		Vector3 b = pts[currPt + 1];
		Vector3 c = pts[currPt + 2];
		Vector3 d = pts[currPt + 3];
		
		// Derivative of Interp with respect to u, the parameter inside the section, not t. At u =
		// 0 it equals half of c minus a.
		return 1.5f * (-a + 3f * b - 3f * c + d) * (u * u) 
					+ (2f * a - 5f * b + 4f * c - d) * u + .5f * c - .5f * a;
	
	}
	
	// Gizmo to find out the speed at which its going at T
	public static void GizmoDraw(Vector3[] pts, float t)
	{
		// Just draw the CR Spline using GizmoDraw
	    Gizmos.color = Color.white;
	    // Interp at t = 0 is pts[1], where the drawn curve begins.
	    Vector3 prev = Interp(pts, 0);
	    for (int i = 1; i <= 20; i++)
	    {
	      	float instep = (float) i / 20.0f;
	      	Vector3 next = Interp(pts,  instep);
	      	Gizmos.DrawLine(next, prev);
	      	prev = next;
	    }
		
		// Draw gizmo for velocity
	    Gizmos.color = Color.blue;
	    Vector3 p  = Interp(pts, t);
	    Gizmos.DrawLine(p, p + Velocity(pts, t));
	}
}

/// <summary>
/// Moves along the quadratic Bezier curve of three points (start, control, end) at constant speed:
/// t, eased, is the share of the curve's length covered, so t = 0.5 without easing is its middle by length.
/// </summary>
public static class Spline
{
	// Straight pieces the curve's length is measured with.
	private const int LengthSteps = 32;

	public static Vector3 InterpConstantSpeed(Vector3[] pts, float t, EasingType easingType, bool easeIn, bool easeOut)
	{
		float u = GetCurveParameter(pts, Ease(Mathf.Clamp01(t), easingType, easeIn, easeOut));
		return QuadBez.Interp(pts[0], pts[2], pts[1], u);
	}

	public static void GizmoDraw(Vector3[] pts, float t, EasingType easingType, bool easeIn, bool easeOut)
	{
		float u = GetCurveParameter(pts, Ease(Mathf.Clamp01(t), easingType, easeIn, easeOut));
		QuadBez.GizmoDraw(pts[0], pts[2], pts[1], u);
	}

	/// <summary>
	/// Without easeIn or easeOut t is kept; easeIn starts slow, easeOut ends slow, both do both.
	/// </summary>
	private static float Ease(float t, EasingType easingType, bool easeIn, bool easeOut)
	{
		if (easeIn && easeOut) {
			return t < 0.5f ? EaseIn(2f * t, easingType) / 2f : 1f - EaseIn(2f - 2f * t, easingType) / 2f;
		}
		if (easeIn) {
			return EaseIn(t, easingType);
		}
		if (easeOut) {
			return 1f - EaseIn(1f - t, easingType);
		}
		return t;
	}

	private static float EaseIn(float t, EasingType easingType)
	{
		switch (easingType) {
		case EasingType.Step:
			return t < 1f ? 0f : 1f;
		case EasingType.Sine:
			return 1f - Mathf.Cos(t * Mathf.PI / 2f);
		case EasingType.Quadratic:
			return t * t;
		case EasingType.Cubic:
			return t * t * t;
		case EasingType.Quartic:
			return t * t * t * t;
		case EasingType.Quintic:
			return t * t * t * t * t;
		default:
			return t;
		}
	}

	/// <summary>
	/// The curve parameter at which the given share of the curve's length is covered.
	/// </summary>
	private static float GetCurveParameter(Vector3[] pts, float share)
	{
		float[] lengths = new float[LengthSteps + 1];
		Vector3 previous = pts[0];
		for (int i = 1; i <= LengthSteps; i++) {
			Vector3 next = QuadBez.Interp(pts[0], pts[2], pts[1], (float)i / LengthSteps);
			lengths[i] = lengths[i - 1] + (next - previous).magnitude;
			previous = next;
		}
		float target = share * lengths[LengthSteps];
		for (int i = 1; i <= LengthSteps; i++) {
			if (target <= lengths[i]) {
				float piece = lengths[i] - lengths[i - 1];
				float within = piece > 0f ? (target - lengths[i - 1]) / piece : 0f;
				return (i - 1 + within) / LengthSteps;
			}
		}
		return 1f;
	}
}

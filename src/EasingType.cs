/// <summary>
/// Easing curve choices, from a hard step through quintic.
/// </summary>
public enum EasingType {
	Step,
	Linear,
	Sine,
	Quadratic,
	Cubic,
	Quartic,
	Quintic
}

/*
 * Option sets for threshold precision and for texture interpolation mode.
 */
namespace BRIVIMEX.TextureTools
{
	public enum ThresholdPrecision {
		NONE,
		LIGHT,
		DARK,
		BLEND
	}
	
	public enum TextureInterpolationMode {
		LANCZOS,
		HQ2X,
		HQ4X,
		HQ4X_SMOOTH
	}
}

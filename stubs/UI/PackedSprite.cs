// Stand-in for the UI plug-in's packed-atlas sprite (PackedSprite): truncation, material and UVs kept as plain state.
using UnityEngine;

public class PackedSprite : AutoSpriteBase {
	public float truncateRight = 1f, truncateTop = 1f;
	public Rect uvPixels;

	public void TruncateRight(float pct) { truncateRight = Mathf.Clamp01(pct); }
	public void TruncateTop(float pct) { truncateTop = Mathf.Clamp01(pct); }

	public void SetMaterial(Material m) { UIHooks.EnsureRenderer(this).material = m; }
	public void SetUVsFromPixelCoords(Rect pxCoords) { uvPixels = pxCoords; }
}

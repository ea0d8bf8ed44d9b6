// Stand-in for the UI plug-in's packed-atlas sprite (PackedSprite): its material kept as plain state; truncation and UVs change nothing, as nothing is drawn.
using UnityEngine;

public class PackedSprite : AutoSpriteBase {
	public void TruncateRight(float pct) { }
	public void TruncateTop(float pct) { }

	public void SetMaterial(Material m) { UIHooks.EnsureRenderer(this).material = m; }
	public void SetUVsFromPixelCoords(Rect pxCoords) { }
}

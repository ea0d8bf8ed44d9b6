/*
 * Lists three photo filter presets: Sepia, InstaRetro and Warm70s.
 */
namespace BRIVIMEX.TextureTools.Workers
{
	public enum PhotoFilter {
		Sepia,
		InstaRetro,
		Warm70s
	}
}

/*
 * Serializable pair of integer components X and Y.
 */
using BRIVIMEX.TextureTools;
namespace BRIVIMEX.TextureTools {

	[System.Serializable]
	public struct TVec2 {
		public int X;
		public int Y;
	}
}

/*
 * Serializable group of four integer components X, Y, Z and W.
 */
using BRIVIMEX.TextureTools;
using System;

namespace BRIVIMEX.TextureTools
{
	[Serializable]
	public struct TVec4
	{
		public int X;
		public int Y;
		public int Z;
		public int W;
	}
}

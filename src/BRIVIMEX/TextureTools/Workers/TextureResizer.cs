using UnityEngine;

namespace BRIVIMEX.TextureTools.Workers
{
	public abstract class TextureResizer : TextureWorker
	{
		protected TextureResizer ()
		{

		}
		
		public override void Begin (Texture2D target, TextureInfo info) {
			tinfo = info;
			// The output is created at the target size (-1 keeps the source's); a mipmapped
			// source gives a mipmapped output.
			if (tinfo.TargetWidth == -1) tinfo.TargetWidth = target.width;
			if (tinfo.TargetHeight == -1) tinfo.TargetHeight = target.height;
			output = new Texture2D(tinfo.TargetWidth, tinfo.TargetHeight, (info.ForceARGB ? TextureFormat.ARGB32 : target.format), target.mipmapCount > 1);
			progress = 0.0f;
		}
	}
}

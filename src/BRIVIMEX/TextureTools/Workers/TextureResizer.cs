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
			// The output is created at the target size; a mipmapped source gives a mipmapped
			// output.
			output = new Texture2D(tinfo.TargetWidth, tinfo.TargetHeight, (info.ForceARGB ? TextureFormat.ARGB32 : target.format), (target.mipmapCount > 1) ? true : false);
			progress = 0.0f;
		}
	}
}

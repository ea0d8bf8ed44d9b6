using System;
using UnityEngine;


namespace BRIVIMEX.TextureTools.Workers
{
	public interface ITextureWorker
	{
		/// <summary>
		/// Sets up a run: Begin, then Update until it returns true, then End.
		/// </summary>
		void Begin(Texture2D target, TextureInfo info);
		bool Update();
		Texture2D End();
		Texture2D ExecuteImmediate(Texture2D target, TextureInfo info);
		float Progress { get; }
	}
	
	/// <summary>
	/// A base class for texture worker implementations.
	/// </summary>
	public abstract class TextureWorker : ITextureWorker
	{
		protected Texture2D output;
		protected float progress;
		protected TextureInfo tinfo;

		public abstract bool Update();
		
		protected TextureWorker()
		{

		}

		
		/// <summary>
		/// Initialize the worker with a specified target, and specify specification attributes for Texture2D output.
		/// </summary>
		/// <param name='target'>
		/// A reference to the target Texture.
		/// </param>
		/// <param name='info'>
		/// Output-texture specification attributes (Resized width/height, filter size, cache precision, kernel function, etc.)
		/// </param>
		public virtual void Begin(Texture2D target, TextureInfo info)
		{
			tinfo = info;
			// The base Begin copies the source into an output of the same size, so workers can
			// modify output in place.
			output = new Texture2D(target.width, target.height, (info.ForceARGB ? TextureFormat.ARGB32 : target.format), target.mipmapCount > 1);
			// The source must be readable for GetPixels to succeed.
			output.SetPixels(target.GetPixels());
			output.Apply();
			progress = 0f;
		}
		
		/// <summary>
		/// End processing, returns output texture
		/// </summary>
		/// <returns>
		/// A Texture2D with the new specified characteristics and the new output made to it.
		/// </returns>
		public virtual Texture2D End()
		{
			return output;
		}
		
		/// Execute the texture worker immediately.
		/// @param target The target texture to be manipulated.
		/// @param info TextureInfo specification data for the process.
		public virtual Texture2D ExecuteImmediate(Texture2D target, TextureInfo info)
		{
			// Runs the whole Begin/Update/End cycle synchronously on the calling thread.
			Begin(target, info);
			bool done = false;
			while(!done) {
				done = Update();
			}
			return End();
		}
		
		public float Progress { get {return progress;} }
	}
}

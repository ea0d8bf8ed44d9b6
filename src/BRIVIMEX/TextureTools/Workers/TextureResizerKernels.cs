/*
 * Provides the default Lanczos kernel, sinc(x) times sinc(x / filterSize), which is zero outside
 * plus or minus filterSize. Also builds the lookup table the resizer indexes by squared distance,
 * where entry i holds the kernel at distance sqrt(i / cachePrecision) and negative lobes are
 * clamped to 0.
 */
using System;
using UnityEngine;


namespace BRIVIMEX.TextureTools.Workers
{
	public static class TextureResizerKernels
	{
		public static float DefaultKernel (int filterSize, float x)
		{
			if(x >= filterSize || x <= -filterSize) {
				return 0f;
			}
			if(x == 0f) {
				return 1f;
			}
			
			float a = x * Mathf.PI;
			return (filterSize * (Mathf.Sin(a) * Mathf.Sin(a / filterSize))) / (a * a);
		}
		
		public static float[] CreateCache (Func<int, float, float> kernel, int cachePrecision, int filterSize)
		{
			int cacheSize = filterSize * filterSize * cachePrecision;
			float[] cache = new float[cacheSize];
			
			float icp = 1.0f / cachePrecision;
			float cacheVal;
			for(int i = 0; i < cacheSize; i++) {
				cacheVal = kernel(filterSize, Mathf.Sqrt(i * icp));
                cache[i] = Mathf.Max(0f, cacheVal);
			}
			
			return cache;	
		}
	}
}

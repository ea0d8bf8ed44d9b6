/*
 * Resizes an image with a radial windowed-sinc filter, where each output pixel is a normalised
 * weighted average of the source pixels within filterSize source pixels of its centre. Begin
 * converts the source to float colours, works out scale factors and a kernel lookup table, and
 * sets the row cursor. Each Update call then fills one output row, from the top row index down,
 * and returns true once no rows remain. End or RawEnd turns the float buffer into the result, and
 * the many fields carry scratch values and the cursor between these calls.
 */
using System.Collections.Generic;
using UnityEngine;
using System;


namespace BRIVIMEX.TextureTools.Workers
{
	public class LanczosTextureResizer : TextureResizer
	{
		float total;
		float distanceY;
		float weight;
		float a;
		float r;
		float g;
		float b;
		
		int i;
		Float4Color color;
		int x;
		int x1;
		int x1b;
		int x1e;
		int y;
		int y1;
		int y1b;
		int y1e;
		int y2;
		int y3;
		
		float x1et;
		float y1et;
		
		/// <summary>
		/// Weights of the current output pixel's window, stored in the same row-major order in
		/// which the second pass reads them back.
		/// </summary>
		List<float> values;
		
		/// <summary>
		/// Target-to-source size ratios, below 1 when shrinking.
		/// </summary>
		float sx;
		float sy;
		int sw1;
		int sh1;
		
		/// <summary>
		/// isx and isy map output coordinates into source space; csx and csy are min(1, scale)
		/// squared, so when shrinking, squared distances are scaled down and the filter covers
		/// proportionally more source pixels.
		/// </summary>
		float isx;
		float isy;
		float cw;
		float ch;
		float csx;
		float csy;
		
		float cx;
		float cy;
		
		float sourcePixelX;
		float sourcePixelY;
		
		Float4Color[] sourcePixels;
		Float4Color[] outputPixels;
		
		/// <summary>
		/// Kernel values indexed by squared distance times cachePrecision; any index past the end
		/// counts as weight 0.
		/// </summary>
		float[] cache;
		int cachePrecision;
		int filterSize;
		
		/// <summary>
		/// Source row stride used to index sourcePixels.
		/// </summary>
		int origWidth;
		
		public LanczosTextureResizer()
		{

		}
		
		/// <summary>
		/// Sets up from a texture; base.Begin resolves -1 target sizes and creates the output
		/// texture that End fills.
		/// </summary>
		public override void Begin(Texture2D target, TextureInfo info)
		{
			base.Begin(target, info);
			
			values = new List<float>();

			sx = (float)tinfo.TargetWidth / (float)target.width;
			sy = (float)tinfo.TargetHeight / (float)target.height;
			sw1 = target.width - 1;
			sh1 = target.height - 1;
			isx = 1.0f / sx;
			isy = 1.0f / sy;
			cw = 1.0f / tinfo.TargetWidth;
            ch = 1.0f / tinfo.TargetHeight;
			// For example, shrinking 512 to 256 wide gives sx 0.5, isx 2 and csx 0.25, while
			// enlarging keeps csx at 1.
			csx = Mathf.Min(1, sx) * Mathf.Min(1, sx);
			csy = Mathf.Min(1, sy) * Mathf.Min(1, sy);
			
			sourcePixels = ColorConverter.ColorArrayToFloat4ColorArray(target.GetPixels());
			outputPixels = new Float4Color[tinfo.TargetWidth * tinfo.TargetHeight];

			cachePrecision = tinfo.CachePrecision;
			filterSize = tinfo.FilterSize;
			
			Func<int, float, float> kernel = tinfo.KernelFunction ?? TextureResizerKernels.DefaultKernel;
			cache = TextureResizerKernels.CreateCache(kernel, cachePrecision, filterSize);
			
			// Row cursor: Update pre-decrements it, so the first row processed is TargetHeight -
			// 1.
			y = tinfo.TargetHeight;
			
			origWidth = target.width;
		}

        /// <summary>
        /// Begins the specified source.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="sourceWidth">Width of the source.</param>
        /// <param name="sourceHeight">Height of the source.</param>
        /// <param name="info">The information.</param>
        public virtual void Begin(UIntARGBColor[] source, int sourceWidth, int sourceHeight,TextureInfo info)
        {
            // Mirrors the texture overload but works from a raw ARGB array and creates no output
            // texture; results are taken with RawEnd.
            tinfo = info;
            if (tinfo.TargetWidth == -1) tinfo.TargetWidth = sourceWidth;
            if (tinfo.TargetHeight == -1) tinfo.TargetHeight = sourceHeight;
            this.progress = 0.0f;

            values = new List<float>();

            sx = (float)tinfo.TargetWidth / (float)sourceWidth;
            sy = (float)tinfo.TargetHeight / (float)sourceHeight;
            sw1 = sourceWidth - 1;
            sh1 = sourceHeight - 1;
            isx = 1.0f / sx;
            isy = 1.0f / sy;
            cw = 1.0f / tinfo.TargetWidth;
            ch = 1.0f / tinfo.TargetHeight;
            csx = Mathf.Min(1, sx) * Mathf.Min(1, sx);
            csy = Mathf.Min(1, sy) * Mathf.Min(1, sy);
            Debug.Log("source[(sourceHeight - 1) * sourceWidth] =" + source[((sourceHeight-1) * sourceWidth)].ToString());

            sourcePixels = ColorConverter.UIntARGBColorArrayToFloat4ColorArray(source);
            Debug.Log("sourcePixels[(sourceHeight - 1) * sourceWidth] =" + sourcePixels[((sourceHeight-1) * sourceWidth)].ToString());
            Debug.Log("sourcePixels.Length " + sourcePixels.Length);


            outputPixels = new Float4Color[tinfo.TargetWidth * tinfo.TargetHeight];
            Debug.Log("outputPixels.Length " + outputPixels.Length);


            cachePrecision = tinfo.CachePrecision;
            filterSize = tinfo.FilterSize;

            Func<int, float, float> kernel = tinfo.KernelFunction ?? TextureResizerKernels.DefaultKernel;
            cache = TextureResizerKernels.CreateCache(kernel, cachePrecision, filterSize);

            y = tinfo.TargetHeight;

            origWidth = sourceWidth;
        }

		public override bool Update()
		{
			// Progress is measured before the decrement, so it reaches 1 only on the call that
			// returns true.
			this.progress = Math.Abs(tinfo.TargetHeight - y) / (float)tinfo.TargetHeight;
			if((--y) < 0) {
				return true;
			}
			
			// Centre of the output row in source coordinates; the window runs from filterSize
			// below it, clamped to 0, up to the ceiling of centre plus filterSize, clamped to the
			// last row.
			sourcePixelY = (y + 0.5f) * isy;
			y1b = (int)sourcePixelY - filterSize;
			if(y1b < 0) {
				y1b = 0;
			}
			y1et = sourcePixelY + filterSize;
			y1e = (int)y1et;
			if(y1e != y1et) {
				y1e = (int)y1et + 1;
			}
			if(y1e > sh1) {
				y1e = sh1;
			}
			
			// Adding cy to a source row index gives the signed distance from that row's centre (y1
			// + 0.5) to sourcePixelY.
			cy = 0.5f - sourcePixelY;
			y3 = y * tinfo.TargetWidth;
			
			x = tinfo.TargetWidth;
			while(--x > -1) {
				// For example, with isx 2, x 10 and filterSize 3, the centre is 21 and the window
				// covers columns 18 to 24; column 18 lies 2.5 away, which squared is 6.25 and
				// times csx 0.25 gives 1.5625.
				sourcePixelX = (x + 0.5f) * isx;
				x1b = (int)sourcePixelX - filterSize;
				if(x1b < 0) {
					x1b = 0;
				}
				x1et = sourcePixelX + filterSize;
				x1e = (int)x1et;
				if(x1e != x1et) {
					x1e = (int)x1et + 1;
				}
				if(x1e > sw1) {
					x1e = sw1;
				}
				
				cx = 0.5f - sourcePixelX;
				
				values.Clear();
				i = 0;
				total = 0f;
				y1 = y1b;
				while(y1 <= y1e) {
					distanceY = (y1 + cy) * (y1 + cy) * csy;
					x1 = x1b;
					while(x1 <= x1e) {
						// The scaled squared radial distance times cachePrecision picks the table
						// entry, so the filter is circular rather than applied per axis.
						int index = (int)((((x1 + cx) * (x1 + cx) * csx) + distanceY) * cachePrecision);
						float cv = 0.0f;
						if(cache.Length > index) {
							cv = cache[index];
						}
						total += cv;
						values.Add(cv);
						
						i++;
						x1++;
					}
					y1++;
				}
				// Reciprocal of the weight sum, so the weights applied below add up to 1.
				total = 1.0f / total;
				
				i = 0;
				a = 0f;
				r = g = b = 0f;
				y1 = y1b;
				while(y1 <= y1e) {
					// Same loop order as the first pass, so values[i] lines up with each source
					// pixel.
					y2 = y1 * origWidth;
					x1 = x1b;
					while(x1 <= x1e) {
						color = sourcePixels[y2 + x1];
						weight = values[i++] * total;
						a += color.A * weight;
						r += color.R * weight;
						g += color.G * weight;
						b += color.B * weight;
						
						x1++;
					}
					y1++;
				}
				
				outputPixels[x + y3] = new Float4Color(r, g, b, a);
			}

			return false;
		}

		public override Texture2D End()
		{

			// Converts the float buffer back and uploads it into the output texture created by
			// base.Begin.
			output.SetPixels(ColorConverter.Float4ColorArrayToColorArray(outputPixels));
			output.Apply();


			return base.End();
		}


        /// <summary>
        /// Ends this instance and returns the the data as an UIntARGBColor[] array in stead of the normal texture2d return type
        /// </summary>
        /// <returns></returns>
        public virtual UIntARGBColor[] RawEnd() {
                   

            Debug.Log("outputPixels[0,0] =" + outputPixels[(tinfo.TargetHeight - 1) * tinfo.TargetWidth].ToString());

          // Converts to the raw format and drops the float buffer reference so it can be
          // reclaimed.
          UIntARGBColor[] returnValue =  ColorConverter.Float4ColorArrayToUIntARGBColorArray(outputPixels);
            outputPixels = null;
           return returnValue;
        }
	}
}

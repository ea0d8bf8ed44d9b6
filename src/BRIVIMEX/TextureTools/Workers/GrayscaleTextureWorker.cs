/*
 * Turns a texture gray one column at a time. Begin copies its pixels into a packed ARGB array and
 * reads per-channel weights, each Update call replaces one column with a weighted average gray,
 * and End writes the array into the output texture. Update returns true once every column has been
 * done, so End belongs after that.
 */
using System;
using System.Linq;

using BRIVIMEX.TextureTools;
using UnityEngine;

namespace BRIVIMEX.TextureTools.Workers
{
    public class GrayscaleTextureWorker : TextureWorker
    {
        protected UIntARGBColor cWeights;
        protected UIntARGBColor[] workPixels;
        protected int workWidth, workHeight;
        protected int workX, workY;
        protected UIntARGBColor workColor;

        protected uint workA, workR, workG, workB, workGray;
        /// <summary>
        /// Initializes a new Grayscale Texture Worker.
        /// </summary>
        public GrayscaleTextureWorker()
        {
            
        }
        public override void Begin(Texture2D target, TextureInfo info)
        {
            tinfo = info;
            // Output is ARGB32 when ForceARGB is set, otherwise the source format, with mipmaps
            // when the source has more than one level.
            output = new Texture2D(target.width, target.height, info.ForceARGB ? TextureFormat.ARGB32 : target.format, target.mipmapCount > 1);
            cWeights = new UIntARGBColor();
            // ThresholdAYUV slots 1 to 3 become the red, green and blue weights, so the array
            // needs at least four entries.
            cWeights.A = info.ThresholdAYUV[0];
            cWeights.R = info.ThresholdAYUV[1];
            cWeights.G = info.ThresholdAYUV[2];
            cWeights.B = info.ThresholdAYUV[3];
            // All-zero weights fall back to alpha 255 and 127 per color channel, which the
            // division by 127 in Update turns into a factor of 1.
            if (cWeights.Value == 0) cWeights.Value = 0xFF7F7F7F;
            workPixels = ColorConverter.ColorArrayToUIntARGBColorArray(target.GetPixels());
            workWidth = target.width;
            workHeight = target.height;
            // Starts at -1 because Update increments before indexing, so the first call handles
            // column 0.
            workX = -1;
            workY = 0;
        }
        public override bool Update()
        {
            if(++workX < workWidth)
            {
                workY = 0;
                while(workY < workHeight)
                {
                    workColor = workPixels[workX + workY * workWidth];
                    workA = workColor.A;
                    // A weight of 127 leaves the channel as it is and 254 roughly doubles it; the
                    // uint cast drops the fraction.
                    workR = (uint)(workColor.R * ((float)cWeights.R / 127));
                    workG = (uint)(workColor.G * ((float)cWeights.G / 127));
                    workB = (uint)(workColor.B * ((float)cWeights.B / 127));
                    // At unit weights R=200, G=100, B=60 gives (200+100+60)/3 = 120; heavier
                    // weights can push the average past 255, where it is capped.
                    workGray = Math.Max(Math.Min((workR + workG + workB) / 3, 255), 0);
                    // Alpha stays as read; only the color channels become the gray value.
                    workColor.R = workGray;
                    workColor.G = workGray;
                    workColor.B = workGray;
                    workPixels[workX + workY * workWidth] = workColor;
                    ++workY;
                }
                return false;
            }
            else
            {
                return true;
            }
        }
        public override Texture2D End()
        {
            output.SetPixels(ColorConverter.UIntARGBColorArrayToColorArray(workPixels));
            output.Apply();
            return base.End();
        }
    }
}

/*
 * Scales an image to four times its size in two stages. Three chained 2x pixel-art passes first
 * reach eight times the size, and the first mipmap level of that result, which is half its size,
 * becomes the output. Begin converts the texture to packed colours and starts the first pass. Each
 * Update forwards one step to the active pass; when that pass reports done, Update takes its array
 * with RawEnd, doubles the working size and starts the next pass. End builds a temporary mipmapped
 * texture from the 8x array and copies its level 1 into the output.
 */
using System;
using UnityEngine;

namespace BRIVIMEX.TextureTools.Workers
{
    /// <summary>
    /// A texture resizer that implements the HQxx algorithm.
    /// </summary>
    public class HQ4XSmoothTextureResizer : TextureResizer
    {
        protected int step = -1;
        protected HQ2XTextureResizer[] resizers;
        protected LanczosTextureResizer finalResizer;
        protected UIntARGBColor[] workPixels;
        int workWidth, workHeight;

        public override void Begin(Texture2D target, TextureInfo info)
        {
            tinfo = info;
            tinfo.TargetWidth = target.width * 4;
            tinfo.TargetHeight = target.height * 4;

            // Create 2D texture in the target format
            output = new Texture2D(tinfo.TargetWidth, tinfo.TargetHeight, info.ForceARGB ? TextureFormat.ARGB32 : target.format, target.mipmapCount > 1);
            progress = 0.0f;
            Color[] colors = target.GetPixels();
            workPixels = ColorConverter.ColorArrayToUIntARGBColorArray(colors);
            workWidth = target.width;
            workHeight = target.height;

            resizers = new HQ2XTextureResizer[3];
            resizers[0] = new HQ2XTextureResizer();
            resizers[1] = new HQ2XTextureResizer();
            resizers[2] = new HQ2XTextureResizer();

            step = 0;
            BeginCurrentResizer();
        }

        public override bool Update()
        {
            if (step == 3)
                return true;

            bool done = resizers[step].Update();
            // Progress is the active pass's own value, so it restarts at zero for each pass.
            progress = resizers[step].Progress;

            if (done)
            {
                workPixels = resizers[step].RawEnd();
                if (step == 3)
                {
                    resizers[step] = null;
                    step = 5;

                    return false;
                }

                // Example: a 32×32 source becomes 64, 128 and then 256 wide over the three passes;
                // after the third pass, step reaches 3 and BeginCurrentResizer does nothing.
                workWidth *= 2;
                workHeight *= 2;
                resizers[step] = null;
                step++;
                BeginCurrentResizer();
            }

            return false;
        }

        public override Texture2D End()
        {
            Color[] colors = ColorConverter.UIntARGBColorArrayToColorArray(workPixels);

            Texture2D tx = new Texture2D(workWidth, workHeight, TextureFormat.RGBA32, true);
            tx.filterMode = FilterMode.Bilinear;
            tx.SetPixels(colors);
            tx.Apply();
            // In the 256×256 example, mip level 1 is 128×128, which is four times the 32×32 source
            // and matches the size of output.
            colors = tx.GetPixels(1);
            UnityEngine.Object.Destroy(tx);
            tx = null;

            output.SetPixels(colors);
            output.Apply();
            colors = null;

            return output;
        }

        protected void BeginCurrentResizer()
        {
            if (step < 3)
                resizers[step].Begin(workPixels, workWidth, workHeight, tinfo);
        }
    }
}

/*
 * Scales an image to four times its width and height by chaining two 2x pixel-art passes over a
 * packed colour array. Begin converts the texture's pixels and starts the first pass. Each Update
 * forwards one step to the active pass, and when that pass finishes, its array (taken with RawEnd)
 * becomes the next pass's input at double the size. Once step passes 1, Update returns true, and
 * End uploads the final array, which then matches the 4x output texture.
 */
using System;
using UnityEngine;

namespace BRIVIMEX.TextureTools.Workers
{
    /// <summary>
    /// A texture resizer that implements the HQxx algorithm.
    /// </summary>
    public class HQ4XTextureResizer : TextureResizer
    {
        protected int step = -1;
        protected HQ2XTextureResizer[] resizers;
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

            resizers = new HQ2XTextureResizer[2];
            resizers[0] = new HQ2XTextureResizer();
            resizers[1] = new HQ2XTextureResizer();

            step = 0;
            BeginCurrentResizer();
        }

        public override bool Update()
        {
            if (step > 1)
                return true;

            bool done = resizers[step].Update();
            // Progress is the active pass's own value, so it runs from 0 to 1 twice.
            progress = resizers[step].Progress;

            if (done)
            {
                workPixels = resizers[step].RawEnd();
                workWidth *= 2;
                workHeight *= 2;
                // Dropping the finished pass releases it; step then advances, and
                // BeginCurrentResizer starts another pass only while step is below 2.
                resizers[step] = null;
                step++;
                BeginCurrentResizer();
            }

            return false;
        }

        public override Texture2D End()
        {
            Color[] colors = ColorConverter.UIntARGBColorArrayToColorArray(workPixels);
            output.SetPixels(colors);
            output.Apply();

            return base.End();
        }

        protected void BeginCurrentResizer()
        {
            if (step < 2)
                resizers[step].Begin(workPixels, workWidth, workHeight, tinfo);
        }
    }
}

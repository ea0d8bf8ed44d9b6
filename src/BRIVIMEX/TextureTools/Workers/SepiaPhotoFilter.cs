/*
 * Tints an image sepia by replacing each pixel's colour with a brightness value combined with
 * fixed per-channel offsets. The work is done in place in a single array, one row per Update call.
 * Begin loads the pixels, Update returns true after the last row, and End uploads the array to the
 * output texture.
 */
using UnityEngine;

namespace BRIVIMEX.TextureTools.Workers
{
    /// <summary>
    /// A fragment shader mashup that makes your picture sepia-colored.
    /// </summary>
    public class SepiaPhotoFilter : TextureWorker
    {
        int x, y;
        float intensity;
        Float4Color[] workColors;
        /// <summary>
        /// Brightness weights for R, G and B are the familiar luma coefficients, and W is 0, so
        /// alpha adds nothing. Example: pure red gives an intensity of 0.299.
        /// </summary>
        Float4Color sepiaIntensity = new Float4Color(0.299f, 0.587f, 0.114f, 0);
        Float4Color sepiaConvert = new Float4Color(0.191f, -0.054f, -0.221f, 0);
        int twidth, theight;

        public override void Begin(Texture2D target, TextureInfo info)
        {
            tinfo = info;

            // Create 2D texture in the target format
            output = new Texture2D(target.width, target.height, info.ForceARGB ? TextureFormat.ARGB32 : target.format, target.mipmapCount > 1);
            progress = 0.0f;
            y = -1;
            workColors = ColorConverter.ColorArrayToFloat4ColorArray(target.GetPixels());
            twidth = target.width;
            theight = target.height;
        }

        public override bool Update()
        {
            y++;
            if (y < theight)
            {
                Float4Color wc;
                x = -1;
                while ((x += 1) < twidth)
                {
                    wc = workColors[x + (y * twidth)];
                    Float4Color.Dot(ref wc, ref sepiaIntensity, out intensity);
                    workColors[x + (y * twidth)] = Float4Color.Add(ref sepiaConvert, ref intensity);
                    // Alpha is copied back from the original pixel, which was read into wc before
                    // its slot was overwritten.
                    workColors[x + (y * twidth)].A = wc.A;
                }

                return false;
            }

            return true;
        }

        public override Texture2D End()
        {
            output.SetPixels(ColorConverter.Float4ColorArrayToColorArray(workColors));
            output.Apply();

            return base.End();
        }
    }
}

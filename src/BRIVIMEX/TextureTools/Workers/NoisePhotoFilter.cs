/*
 * Adds a noise pattern to an image by running the steps of a fragment shader on the CPU for each
 * pixel. Each pixel's coordinates are scattered through trigonometric formulas around a random
 * point chosen in Begin. The source colour at the scattered position is then scaled and mixed into
 * the pixel's own colour. Each Update call handles one row, reading from the untouched source
 * array and writing to a separate array, so rows done earlier never feed later ones. Alpha is kept
 * from the source.
 */
using System;
using UnityEngine;

namespace BRIVIMEX.TextureTools.Workers
{
    /// <summary>
    /// A fragment shader mashup that makes your picture noisy.
    /// </summary>
    public class NoisePhotoFilter : TextureWorker
    {
        int x, nx;
        int y, ny;
        /// <summary>
        /// fc0 holds the random centre (X, Y) and random scale (Z, W) drawn in Begin, so each run
        /// gives a different pattern; fc1.X weights the sampled colour and fc1.Y weights the
        /// pixel's own colour.
        /// </summary>
        Float4Color fc0 = new Float4Color(0, 0, 0, 0);
        Float4Color fc1 = new Float4Color(0, 0, 0, 0);
        Float4Color ft1 = Float4Color.Clear;
        Float4Color ft0 = Float4Color.Clear;
        Float4Color[] workColors;
        Float4Color[] workColors2;

        public override void Begin(Texture2D target, TextureInfo info)
        {
            tinfo = info;

            // Create 2D texture in the target format
            output = new Texture2D(target.width, target.height, info.ForceARGB ? TextureFormat.ARGB32 : target.format, target.mipmapCount > 1);
            progress = 0.0f;
            // Update increments y before using it, so y starts at -1.
            y = -1;

            workColors = new Float4Color[target.width * target.height];
            workColors2 = ColorConverter.ColorArrayToFloat4ColorArray(target.GetPixels());

            // Adding 0.001 keeps Z and W above zero, since ft0.XY is later divided by them.
            fc0.X = 0.001f + UnityEngine.Random.value * target.width;
            fc0.Y = 0.001f + UnityEngine.Random.value * target.height;
            fc0.Z = 0.001f + UnityEngine.Random.value * (1.0f / target.width);
            fc0.W = 0.001f + UnityEngine.Random.value * (1.0f / target.height);
            fc1.X = 0.333f;
            fc1.Y = 1.0f;
        }

        public override bool Update()
        {
            y++;

            if (y < output.height)
            {
                Float4Color fc_object;

                x = -1;
                while ((x += 1) < output.width)
                {
                    fc_object = workColors2[x + (y * output.width)];

                    // Start with x=vTexCoord0.xy
                    ft0.X = (float)x / (float)output.width;//vTexCoord0.x; 
                    ft0.Y = (float)y / (float)output.height;//vTexCoord0.y; 

                    // Modifies vTexCoord0
                    ft0.ZW = ft0.XY - fc0.XY;
                    ft0.XY = ft0.XY / fc0.ZW;

                    // ft1.X becomes the fractional part of the squared length of the scaled
                    // coordinates, and ft1.Y the squared scaled Y. The new X is cos(X)·ft1.Y, and
                    // the new Y is the sine of the unscaled X offset held in Z, times ft1.Y /
                    // ft1.X.
                    ft1.X = ft0.X * ft0.X;
                    ft1.Y = ft0.Y * ft0.Y;
                    ft1.X = ft1.X + ft1.Y;
                    ft1.X = ft1.X - (float)Math.Floor(ft1.X);
                    ft0.X = (float)Math.Cos(ft0.X);
                    ft0.Y = 1.0f / ft1.Y;
                    ft0.X = ft0.X * ft1.Y;

                    ft0.Y = (float)Math.Sin(ft0.Z);
                    ft0.Z = ft1.Y / ft1.X;
                    ft0.Y = ft0.Y * ft0.Z;

                    // The displacement is scaled back by fc0.ZW and shifted by the centre, giving
                    // a normalized coordinate that is multiplied by the texture size below.
                    ft0.XY = ft0.XY * fc0.ZW;
                    ft0.XY = ft0.XY + fc0.XY;

                    // The wrap loops bring any position back into range. Example: with width 100,
                    // X = 1.25 gives 125, which wraps to 25, and X = -0.3 gives -30, which wraps
                    // to 70.
                    nx = (int)(ft0.X * output.width);
                    while (nx >= output.width) nx -= output.width;
                    while (nx < 0) nx += output.width;
                    ny = (int)(ft0.Y * output.height);
                    while (ny >= output.height) ny -= output.height;
                    while (ny < 0) ny += output.height;
                    Debug.Log("NX " + nx);
                    Debug.Log("NY" + ny);
                    ft0.XYZ = workColors2[nx + (ny * output.width)].XYZ;//texture2D(baseMap, vTexCoord0.xy).xyz;
                    ft0.XYZ = ft0.XYZ * fc1.XXX;

                    ft1 = workColors2[x + (y * output.width)];
                    ft1.XYZ = ft1.XYZ * fc1.YYY;

                    // The scaled sample is rotated one channel (its B into R, R into G, G into B)
                    // and added to the pixel's colour, and the sum is then multiplied by the
                    // pixel's colour again.
                    ft0.XYZ = new Float3Color(ft0.Z, ft0.X, ft0.Y) + ft1.XYZ;
                    ft0.XYZ = ft0.XYZ * ft1.XYZ;

                    fc_object.R = ft0.X;
                    fc_object.G = ft0.Y;
                    fc_object.B = ft0.Z;

                    workColors[x + (y * output.width)] = fc_object;
                }
                return false;
            }

            return true;
        }

        public override Texture2D End()
        {
            output.SetPixels(ColorConverter.Float4ColorArrayToColorArray(workColors));
            // The source array is released once the result has been handed to the texture.
            workColors2 = null;
            output.Apply();

            return base.End();
        }
    }
}

/*
 * Gives an image a warm tint by running each pixel's RGB through the steps of a fragment shader,
 * in place in a single array. Each Update call handles one row, and alpha is left as loaded. Each
 * channel is pulled toward 1 by the fraction fc0.X, stretched around 0.5 by the factor fc0.Y and
 * capped at 1. Green and blue then get a scale and offset from fc1, and all three channels are
 * multiplied by the colour in fc2.
 */
using System;
using UnityEngine;

namespace BRIVIMEX.TextureTools.Workers
{
    /// <summary>
    /// A photo filter that makes your picture warm.
    /// </summary>
    public class Warm70PhotoFilter : TextureWorker
    {
        int x, y;
        Float4Color fc0 = new Float4Color(0.2362f, (float)Math.Tan(1.0327200450513048), 0.5f, 1.0f);
        Float4Color fc1 = new Float4Color(0.87f, 33f / 255f, 0.439f, 143f / 255f);
        Float4Color fc2 = new Float4Color(250f / 255f, 220f / 255f, 175f / 255f, 0f);

        Float3Color ft1 = Float3Color.Clear;
        Float3Color ft0 = Float3Color.Clear;
        Float4Color[] workColors;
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
                Float4Color fc_invalue;

                x = -1;
                while ((x += 1) < twidth)
                {
                    fc_invalue = workColors[x + (y * twidth)];

                    ft0 = fc_invalue.XYZ;//texture2D(baseMap, vTexCoord0.xy).xyz;

                    // Lifting toward white computes c + (1 − c)·0.2362, so 0 becomes 0.2362 and 1
                    // stays 1.
                    ft1 = fc0.WWW - ft0;
                    ft1 = ft1 * fc0.XXX;
                    ft0 = ft0 + ft1;
                    ft0 = ft0 - fc0.ZZZ;
                    ft0 = ft0 * fc0.YYY;
                    ft0 = ft0 + fc0.ZZZ;

                    // Min caps each channel at fc0.W, which is 1; only an upper cap is applied
                    // here.
                    ft0 = Float3Color.Min(ft0, fc0.WWW);
                    // Example: green at 1 becomes 0.87 + 33/255 ≈ 0.999, then ≈ 0.862 after fc2;
                    // blue at 1 becomes 0.439 + 143/255 ≈ 1.0, then ≈ 0.686. Red is only
                    // multiplied by 250/255.
                    ft0.Y = ft0.Y * fc1.X;
                    ft0.Y = ft0.Y + fc1.Y;
                    ft0.Z = ft0.Z * fc1.Z;
                    ft0.Z = ft0.Z + fc1.W;

                    ft0 = ft0 * fc2.XYZ;

                    fc_invalue.R = ft0.X;
                    fc_invalue.G = ft0.Y;
                    fc_invalue.B = ft0.Z;

                    workColors[x + (y * twidth)] = fc_invalue;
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

/*
 * Shifts hue, saturation and lightness of a texture one column per Update call. Begin copies the
 * pixels into a packed ARGB array and turns the TextureInfo targets into offsets; each Update
 * converts every pixel of one column to doubles, then to HSL, adds the offsets, converts back to
 * RGB and stores it; End writes the array into the output texture. The HSL intermediates are
 * instance fields reused from pixel to pixel, and Update returns true once all columns are done.
 */
using System;
using System.Linq;

using BRIVIMEX.TextureTools;
using UnityEngine;

namespace BRIVIMEX.TextureTools.Workers
{
    public class HSLTextureWorker : TextureWorker
    {
        protected UIntARGBColor[] workPixels;
        protected UIntARGBColor workColor;
        protected int workWidth, workHeight;
        protected int workX, workY;
        protected Double4Color workColor2 = Double4Color.Clear;
        private const double c1o60 = 1d / 60;
        private const double c1o255 = 1d / 255;
        private const double c1o360 = 1d / 360;

        private double h, s, l, h1, min, max, q, p, v1, v2, v3, sat, lum, hue;

        /// <summary>
        /// Initializes a new HSL Texture Worker.
        /// </summary>
        public HSLTextureWorker()
        {
            
        }
        public override void Begin(Texture2D target, TextureInfo info)
        {
            tinfo = info;
            output = new Texture2D(target.width, target.height, info.ForceARGB ? TextureFormat.ARGB32 : target.format, target.mipmapCount > 1);
            workPixels = ColorConverter.ColorArrayToUIntARGBColorArray(target.GetPixels());
            workWidth = target.width;
            workHeight = target.height;
            // Saturation is clamped to -100..100 and scaled to -1..1, the amount later added to s.
            sat = 1d * Math.Max(Math.Min(info.TargetSaturation, 100), -100) / 100d;
            // Lightness is halved as well as scaled, so -100..100 becomes -0.5..0.5 added to l.
            lum = 0.5d * Math.Max(Math.Min(info.TargetLightness, 100), -100) / 100d;

            hue = info.TargetHue;
            // Wraps the hue offset into [0, 360): -90 becomes 270 and 450 becomes 90.
            while (hue < 0d)
                hue += 360d;
            while (hue >= 360d)
                hue -= 360d;
            // Starts at -1 so Update's pre-increment begins at column 0.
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
                    workColor2 = ColorConverter.UIntARGBColorToDouble4Color(workColor);

                    // The formulas below compare l with 0.5 and clamp s and l to 1, so they take
                    // channels as fractions between 0 and 1.
                    max = Math.Max(workColor2.R, Math.Max(workColor2.G, workColor2.B));
                    min = Math.Min(workColor2.R, Math.Min(workColor2.G, workColor2.B));

                    // A gray pixel has no hue; otherwise the branch is chosen by which channel is
                    // largest, and max always equals one channel, so one branch runs.
                    if (max == min)
                    {
                        h = 0;
                    }
                    else if (max == workColor2.R && workColor2.G >= workColor2.B)
                    {
                        h = 60 * (workColor2.G - workColor2.B) / (max - min);
                    }
                    else if (max == workColor2.R && workColor2.G < workColor2.B)
                    {
                        // With red largest but blue above green the raw value is negative, so 360
                        // is added: (1, 0, 0.5) gives -30 + 360 = 330.
                        h = 60 * (workColor2.G - workColor2.B) / (max - min) + 360;
                    }
                    else if (max == workColor2.G)
                    {
                        // Pure green (0,1,0) gives 60 * 0 / 1 + 120 = 120.
                        h = 60 * (workColor2.B - workColor2.R) / (max - min) + 120;
                    }
                    else if (max == workColor2.B)
                    {
                        h = 60 * (workColor2.R - workColor2.G) / (max - min) + 240;
                    }
                    l = (max + min) / 2;
                    // Zero lightness or a gray pixel sets s to 0, which also keeps the division
                    // below from using max + min = 0.
                    if (l == 0 || max == min)
                    {
                        s = 0;
                    }
                    else if (0 < l && l <= 0.5)
                    {
                        s = (max - min) / (max + min);
                    }
                    else if (l > 0.5)
                    {
                        // For (0.8, 0.4, 0.4), l is 0.6 and s is 0.4 / (2 - 1.2) = 0.5.
                        s = (max - min) / (2 - (max + min));
                    }

                    // HSL must be rotated to get desired results.
                    h += hue;
                    // Both h and the offset are in [0, 360), so their sum is below 720 and one
                    // subtraction at most brings it back into range.
                    while (h < 0d)
                        h += 360d;
                    while (h >= 360d)
                        h -= 360d;

                    // Luminance is the simple part to change.
                    s = Math.Max(0, s + sat);
                    // Offsets can push s and l outside [0, 1]; these clamps bring them back.
                    s = Math.Min(1, s);
                    l = Math.Max(0, l + lum);
                    l = Math.Min(1, l);
                    // Calculating RGB is not as intuitive.

                    if (s == 0)
                    {
                        // With no saturation every channel equals the lightness.
                        workColor2.R = l;
                        workColor2.G = l;
                        workColor2.B = l;
                    }
                    else
                    {
                        // q and p are the highest and lowest channel levels for this lightness and
                        // saturation; l = 0.5 with s = 1 gives q = 1 and p = 0.
                        q = l < 0.5 ? (l * (1 + s)) : (l + s - (l * s));
                        p = (2 * l) - q;
                        // Hue becomes a fraction of a full turn; red is sampled a third of a turn
                        // ahead of it and blue a third behind.
                        h1 = h / 360;

                        v1 = h1 + 1d / 3;
                        v2 = h1;
                        v3 = h1 - 1d / 3;

                        // Yuck
                        if (v1 < 0)
                            ++v1;
                        if (v1 > 1)
                            --v1;
                        // Each channel wraps into [0, 1], then rises from p to q over the first
                        // sixth, stays at q until one half, falls back to p by two thirds and
                        // stays p after. Pure red rotated by 120 gives h1 = 1/3, so v1 = 2/3 gives
                        // p = 0, v2 = 1/3 gives q = 1, v3 = 0 gives p = 0: green.
                        if (v1 * 6 < 1)
                            v1 = p + ((q - p) * 6 * v1);
                        else if (v1 * 2 < 1)
                            v1 = q;
                        else if (v1 * 3 < 2)
                            v1 = p + (q - p) * ((2d / 3) - v1) * 6;
                        else
                            v1 = p;
                        if (v3 < 0)
                            ++v3;
                        if (v3 > 1)
                            --v3;
                        if (v3 * 6 < 1)
                            v3 = p + ((q - p) * 6 * v3);
                        else if (v3 * 2 < 1)
                            v3 = q;
                        else if (v3 * 3 < 2)
                            v3 = p + (q - p) * ((2d / 3) - v3) * 6;
                        else
                            v3 = p;
                        if (v2 < 0)
                            ++v2;
                        if (v2 > 1)
                            --v2;
                        if (v2 * 6 < 1)
                            v2 = p + ((q - p) * 6 * v2);
                        else if (v2 * 2 < 1)
                            v2 = q;
                        else if (v2 * 3 < 2)
                            v2 = p + (q - p) * ((2d / 3) - v2) * 6;
                        else
                            v2 = p;

                        workColor2.R = v1;
                        workColor2.G = v2;
                        workColor2.B = v3;
                    }

                    // The alpha from the conversion is never changed, so it passes through.
                    workPixels[workX + workY * workWidth] = ColorConverter.Double4ColorToUIntARGBColor(workColor2);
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

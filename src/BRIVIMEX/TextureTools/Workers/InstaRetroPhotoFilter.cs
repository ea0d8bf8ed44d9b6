/*
 * Applies a fixed color grade to a texture one row per Update call. Begin copies the pixels into a
 * Float4Color array, each Update recomputes the RGB of every pixel in one row through a chain of
 * three-channel operations on the constant vectors, and End writes the array back. Alpha passes
 * through untouched, and Update returns true once all rows are done.
 */
using BRIVIMEX.TextureTools;
using UnityEngine;


namespace BRIVIMEX.TextureTools.Workers
{
    public class InstaRetroPhotoFilter : TextureWorker
    {
        private Float4Color[] workColors;
        private int x, y;

        private Float4Color fc0 = new Float4Color(0.3f, 0.59f, 0.11f, 1f);
        private Float4Color fc1 = new Float4Color(0.5790078f, 0.55824655f, 0.37600908f, 0.5f);
        // overlay mode color 1 f
        private Float4Color fc2 = new Float4Color(0.8180392f, 0.9207843f, 0.8596078f, 0f);

        private Float4Color fc3 = new Float4Color(0.9940485f, 0.9517264f, 0.8459212f, 0f);
        Float3Color ft2 = Float3Color.Clear, ft3 = Float3Color.Clear, ft4 = Float3Color.Clear, ft5 = Float3Color.Clear, ft1 = Float3Color.Clear, ft0 = Float3Color.Clear;
        Float3Color F3One = new Float3Color(1f, 1f, 1f);
        
        int twidth, theight;

        public InstaRetroPhotoFilter()
        {
            
        }
        public override void Begin(UnityEngine.Texture2D target, TextureInfo info)
        {
            tinfo = info;
            output = new Texture2D(target.width, target.height, info.ForceARGB ? TextureFormat.ARGB32 : target.format, target.mipmapCount > 1);
            progress = 0f;
            y = -1;
            workColors = ColorConverter.ColorArrayToFloat4ColorArray(target.GetPixels());
            twidth = target.width;
            theight = target.height;
        }

        public override bool Update()
        {
            if(++y < theight)
            {
                for(x = -1; ++x < twidth;)
                {
                    Float4Color color = workColors[x + y * twidth];
                    ft0 = color.XYZ;
                    // Only ft2.X is set to the gray value g; XXX then spreads it over three
                    // channels.
                    ft2.X = Float3Color.Dot(ft0, fc0.XYZ);
                    // These steps leave ft3 as 1 - 2(1 - g)(1 - c) for each channel c.
                    ft3 = (fc0.WWW - ft2.XXX);
                    ft4 = (fc0.WWW - ft0);
                    ft3 = ft3 * ft4;
                    ft3 += ft3;
                    ft3 = fc0.WWW - ft3;
                    // These leave ft4 as 2gc per channel.
                    ft4 = ft2.XXX * (ft0);
                    ft4 = ft4 + ft4;
                    // The color's length is compared with fc1.WWW's length, sqrt(0.75), about
                    // 0.866; ft1 and ft5 are opposite masks, so only one of the two formulas
                    // survives the sum. White, at about 1.732, takes the ft3 form.
                    ft1 = (ft0.Length() >= fc1.WWW.Length()) ? F3One : Float3Color.Clear;
                    ft5 = (ft0.Length() < fc1.WWW.Length()) ? F3One : Float3Color.Clear;
                    ft1 *= ft3;
                    ft5 *= ft4;
                    ft1 += ft5;
                    // With blend b, the steps to the end work out to 1 - fc3 * fc2 * (1 - fc1 * b)
                    // per channel.
                    ft1 = ft1 * (fc1.XYZ);
                    ft1 = (fc0.WWW)- ft1;
                    ft1 = (fc2.XYZ) * (ft1);
                    ft1 = (fc0.WWW) - ft1;
                    ft1 = (fc0.WWW) - ft1;
                    ft1 = (fc3.XYZ) * (ft1);
                    ft1 = (fc0.WWW) - ft1;
                    // Only RGB is written back, so the pixel keeps its alpha.
                    color.R = ft1.X;
                    color.G = ft1.Y;
                    color.B = ft1.Z;
                    workColors[x + y * twidth] = color;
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
            output.SetPixels(ColorConverter.Float4ColorArrayToColorArray(workColors));
            output.Apply();
            return base.End();
        }
    }
}

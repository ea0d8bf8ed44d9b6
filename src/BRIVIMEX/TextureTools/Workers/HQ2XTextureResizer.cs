/*
 * Doubles an image's width and height with an edge-aware pixel-art scaler. Each source pixel
 * becomes a 2×2 block, and each cell copies or mixes the left, right, below and above neighbours
 * when those neighbours agree, or otherwise copies the pixel. Begin loads the source into a packed
 * colour array and reads the AYUV threshold. Each Update call then fills the blocks for one source
 * column, returning true once every column is done. End writes the array into the texture made by
 * the Texture2D overload of Begin, while RawEnd hands back the array itself, which is how the 4x
 * resizers chain passes.
 */
using UnityEngine;

namespace BRIVIMEX.TextureTools.Workers
{
    /// <summary>
    /// A texture resizer that implements the HQxx algorithm.
    /// </summary>
    public class HQ2XTextureResizer : TextureResizer
    {
        /// <summary>
        /// Per-channel tolerance built from tinfo.ThresholdAYUV in Begin; when all four entries are
        /// zero, Update compares packed colours exactly instead of using it.
        /// </summary>
        AYUVColor threshold;
        /// <summary>
        /// Source pixels in row-major order with width origWidth, so a pixel's index is x + y *
        /// origWidth.
        /// </summary>
        UIntARGBColor[] sourcePixels;
        /// <summary>
        /// Result array of (2·origWidth)×(2·origHeight) pixels, filled column by column by Update
        /// and returned as is by RawEnd.
        /// </summary>
        UIntARGBColor[] outputPixels;

        /// <summary>
        /// Scratch values for the current pixel and its four output cells: center is the cell at
        /// (2x, 2y), right (2x+1, 2y), top (2x, 2y+1) and topright (2x+1, 2y+1).
        /// </summary>
        UIntARGBColor sColor;
        UIntARGBColor rColor_center;
        UIntARGBColor rColor_right;
        UIntARGBColor rColor_top;
        UIntARGBColor rColor_topright;

        /// <summary>
        /// Direct neighbours of the current pixel: bottom is row y-1 and top is row y+1, which
        /// follows Unity's bottom-up row order from GetPixels.
        /// </summary>
        UIntARGBColor bottomColor;
        UIntARGBColor leftColor;
        UIntARGBColor rightColor;
        UIntARGBColor topColor;

        /// <summary>
        /// AYUV conversions of the neighbours, computed only when a nonzero threshold is in use.
        /// </summary>
        AYUVColor bottomColor_t;
        AYUVColor leftColor_t;
        AYUVColor rightColor_t;
        AYUVColor topColor_t;

        /// <summary>
        /// x is the column cursor kept between Update calls and y is the row loop index; x2 and y2
        /// are the doubled coordinates of the output block.
        /// </summary>
        int x, y;
        int x2, y2;
        /// <summary>
        /// Source size; the output is exactly twice this in each direction.
        /// </summary>
        int origWidth, origHeight;

        /// <summary>
        /// Prepares a resize from a texture. The output texture keeps the source format unless
        /// ForceARGB is set, and it gets mipmaps only when the source has more than one level.
        /// </summary>
        public override void Begin(Texture2D target, TextureInfo info)
        {
            tinfo = info;
            tinfo.TargetWidth = target.width * 2;
            tinfo.TargetHeight = target.height * 2;

            // Create 2D texture in the target format
            output = new Texture2D(tinfo.TargetWidth, tinfo.TargetHeight, info.ForceARGB ? TextureFormat.ARGB32 : target.format, target.mipmapCount > 1);
            progress = 0.0f;

            // ThresholdAYUV must have at least four entries, read as A, Y, U and V in that order.
            threshold = new AYUVColor();
            threshold.A = tinfo.ThresholdAYUV[0];
            threshold.Y = tinfo.ThresholdAYUV[1];
            threshold.U = tinfo.ThresholdAYUV[2];
            threshold.V = tinfo.ThresholdAYUV[3];
            sourcePixels = ColorConverter.ColorArrayToUIntARGBColorArray(target.GetPixels());
            outputPixels = new UIntARGBColor[tinfo.TargetWidth * tinfo.TargetHeight];
            origWidth = target.width;
            origHeight = target.height;
            // Starts one column before the first because Update increments x before processing it.
            x = -1;
        }

        /// <summary>
        /// Prepares a resize from a packed array, as the 4x resizers do between passes; source must
        /// hold sourceWidth·sourceHeight pixels. No output texture is created here, so the result
        /// is taken with RawEnd.
        /// </summary>
        public virtual void Begin(UIntARGBColor[] source, int sourceWidth, int sourceHeight, TextureInfo info)
        {
            tinfo = info;
            tinfo.TargetWidth = sourceWidth * 2;
            tinfo.TargetHeight = sourceHeight * 2;

            progress = 0.0f;

            threshold = new AYUVColor();
            threshold.A = tinfo.ThresholdAYUV[0];
            threshold.Y = tinfo.ThresholdAYUV[1];
            threshold.U = tinfo.ThresholdAYUV[2];
            threshold.V = tinfo.ThresholdAYUV[3];
            sourcePixels = source;
            outputPixels = new UIntARGBColor[tinfo.TargetWidth * tinfo.TargetHeight];
            origWidth = sourceWidth;
            origHeight = sourceHeight;
            x = -1;
        }

        public override bool Update()
        {
            // Progress is measured before the increment, so it trails by one column: it is
            // -1/origWidth on the first call and (origWidth-1)/origWidth on the final call, which
            // returns true.
            progress = x / (float)origWidth;
            if ((x += 1) < origWidth)
            {
                for (y = 0; y < origHeight; y++)
                {
                    // A whole column is processed in one call, so the work per call grows with the
                    // image height.
                    sColor = sourcePixels[x + (y * origWidth)];

                    // Pixels on the outer border lack a full set of four neighbours, so their 2×2
                    // block is a plain copy of the pixel.
                    if (x == 0 || y == 0 || x == origWidth - 1 || y == origHeight - 1)
                    {
                        // Edges.
                        rColor_center = sColor;
                        rColor_right = sColor;
                        rColor_top = sColor;
                        rColor_topright = sColor;
                    }
                    else
                    {
                        bottomColor = sourcePixels[x + ((y - 1) * origWidth)];
                        leftColor = sourcePixels[(x - 1) + (y * origWidth)];
                        rightColor = sourcePixels[(x + 1) + (y * origWidth)];
                        topColor = sourcePixels[x + ((y + 1) * origWidth)];

                        // All-zero thresholds select exact comparisons of the packed colours,
                        // which skips the AYUV conversion.
                        if (tinfo.ThresholdAYUV[0] == 0 && tinfo.ThresholdAYUV[1] == 0 && tinfo.ThresholdAYUV[2] == 0 && tinfo.ThresholdAYUV[3] == 0)
                        {
                            // Lossless mode, conditions are simplified
                            if ((bottomColor != topColor) && (leftColor != rightColor))
                            {
                                // Each cell takes the colour of the two neighbours touching its
                                // corner when those two are equal. Example: if left equals bottom
                                // and right equals neither bottom nor top, only the lower-left
                                // cell (center) becomes left's colour, and the other three cells
                                // keep the pixel's own colour.
                                rColor_center = (leftColor == bottomColor) ? leftColor : sColor;
                                rColor_right = (bottomColor == rightColor) ? rightColor : sColor;
                                rColor_top = (leftColor == topColor) ? leftColor : sColor;
                                rColor_topright = (topColor == rightColor) ? rightColor : sColor;
                            }
                            else
                            {
                                rColor_center = sColor;
                                rColor_right = sColor;
                                rColor_top = sColor;
                                rColor_topright = sColor;
                            }
                        }
                        else
                        {
                            // The block changes only when neither the bottom/top pair nor the
                            // left/right pair passes ThresholdMatch. Each cell then tests its own
                            // adjacent pair, and TargetThresholdPrecision decides how a matching
                            // pair becomes the cell colour.
                            bottomColor_t = ColorConverter.UIntARGBToAYUV(bottomColor);
                            leftColor_t = ColorConverter.UIntARGBToAYUV(leftColor);
                            rightColor_t = ColorConverter.UIntARGBToAYUV(rightColor);
                            topColor_t = ColorConverter.UIntARGBToAYUV(topColor);

                            // Check for main conditions - that colorA and colorB are not similar	
                            if (!AYUVColor.ThresholdMatch(bottomColor_t, topColor_t, threshold) &&
                                !AYUVColor.ThresholdMatch(leftColor_t, rightColor_t, threshold))
                            {
                                // We can see similarity, and should check if it's modified

                                if (tinfo.TargetThresholdPrecision == ThresholdPrecision.BLEND)
                                {
                                    // Blend colors so that result is tinted with both sides equally
                                    rColor_center = AYUVColor.ThresholdMatch(leftColor_t, bottomColor_t, threshold) ? leftColor.Lerp(bottomColor) : sColor;
                                    rColor_right = AYUVColor.ThresholdMatch(rightColor_t, bottomColor_t, threshold) ? rightColor.Lerp(bottomColor) : sColor;
                                    rColor_top = AYUVColor.ThresholdMatch(leftColor_t, topColor_t, threshold) ? leftColor.Lerp(topColor) : sColor;
                                    rColor_topright = AYUVColor.ThresholdMatch(rightColor_t, topColor_t, threshold) ? rightColor.Lerp(topColor) : sColor;
                                }
                                else if (tinfo.TargetThresholdPrecision == ThresholdPrecision.DARK)
                                {
                                    // DARK mode fills a matching corner with whichever of the two
                                    // neighbours GetDarker returns.
                                    rColor_center = AYUVColor.ThresholdMatch(leftColor_t, bottomColor_t, threshold) ? UIntARGBColor.GetDarker(leftColor, bottomColor) : sColor;
                                    rColor_right = AYUVColor.ThresholdMatch(rightColor_t, bottomColor_t, threshold) ? UIntARGBColor.GetDarker(rightColor, bottomColor) : sColor;
                                    rColor_top = AYUVColor.ThresholdMatch(leftColor_t, topColor_t, threshold) ? UIntARGBColor.GetDarker(leftColor, topColor) : sColor;
                                    rColor_topright = AYUVColor.ThresholdMatch(rightColor_t, topColor_t, threshold) ? UIntARGBColor.GetDarker(rightColor, topColor) : sColor;
                                }
                                else if (tinfo.TargetThresholdPrecision == ThresholdPrecision.LIGHT)
                                {
                                    // LIGHT mode uses GetLighter in the same way.
                                    rColor_center = AYUVColor.ThresholdMatch(leftColor_t, bottomColor_t, threshold) ? UIntARGBColor.GetLighter(leftColor, bottomColor) : sColor;
                                    rColor_right = AYUVColor.ThresholdMatch(rightColor_t, bottomColor_t, threshold) ? UIntARGBColor.GetLighter(rightColor, bottomColor) : sColor;
                                    rColor_top = AYUVColor.ThresholdMatch(leftColor_t, topColor_t, threshold) ? UIntARGBColor.GetLighter(leftColor, topColor) : sColor;
                                    rColor_topright = AYUVColor.ThresholdMatch(rightColor_t, topColor_t, threshold) ? UIntARGBColor.GetLighter(rightColor, topColor) : sColor;
                                }
                                else
                                {
                                    // Just treat as if the pixels were same
                                    rColor_center = AYUVColor.ThresholdMatch(leftColor_t, bottomColor_t, threshold) ? leftColor : sColor;
                                    rColor_right = AYUVColor.ThresholdMatch(rightColor_t, bottomColor_t, threshold) ? rightColor : sColor;
                                    rColor_top = AYUVColor.ThresholdMatch(leftColor_t, topColor_t, threshold) ? leftColor : sColor;
                                    rColor_topright = AYUVColor.ThresholdMatch(rightColor_t, topColor_t, threshold) ? rightColor : sColor;
                                }

                            }
                            else
                            {
                                // If either opposite pair passes the test, the block is four
                                // copies of the pixel.
                                rColor_center = sColor;
                                rColor_right = sColor;
                                rColor_top = sColor;
                                rColor_topright = sColor;
                            }
                        }
                    }

                    // The block's lower-left index is x2 + y2·(2·origWidth). Example: with
                    // origWidth 4, x 1 and y 2, center is 2 + 4·8 = 34, right is 35, top is 42 and
                    // topright is 43.
                    x2 = x * 2;
                    y2 = y * 2;

                    outputPixels[x2 + (y2 * (origWidth * 2))] = rColor_center;
                    outputPixels[(x2 + 1) + (y2 * (origWidth * 2))] = rColor_right;
                    outputPixels[x2 + ((y2 + 1) * (origWidth * 2))] = rColor_top;
                    outputPixels[(x2 + 1) + ((y2 + 1) * (origWidth * 2))] = rColor_topright;
                }

                // A false result tells the caller to call Update again for the next column.
                return false;
            }

            // Reached on the call after the last column; later calls keep returning true because x
            // only grows past origWidth.
            return true;
        }

        public override Texture2D End()
        {
            // Needs the Texture2D overload of Begin, since that overload creates output; the
            // packed colours are converted back to Unity Colors and uploaded with Apply.
            output.SetPixels(ColorConverter.UIntARGBColorArrayToColorArray(outputPixels));
            output.Apply();

            return base.End();
        }

        /// <summary>
        /// Returns the internal array itself, so the caller and this resizer share the same array.
        /// </summary>
        public virtual UIntARGBColor[] RawEnd()
        {
            return outputPixels;
        }
    }
}

/*
 * Converts colours between a packed per-channel integer form, Unity's Color, and float and double
 * four-channel structs, either singly or element by element over arrays. Every integer-to-fraction
 * path goes through the ColorByte* helpers, and every fraction-to-integer path goes through
 * ColorFloatToUint or ColorDoubleToUint, so both directions share one scale of 256 with 255 pinned
 * to 1.0. The array methods allocate an output of the same length and call the single-value method
 * at each index, so results keep input order. Float4Color and Color convert without rescaling, and
 * UIntARGBToAYUV derives luma and chroma from the integer channels.
 */
using System;
using UnityEngine;

namespace BRIVIMEX.TextureTools
{
    public static class ColorConverter
    {
        #region Struct <-> Unity Color

        /// <summary>
        /// Each channel is scaled separately, and Unity's constructor takes r, g, b, a, so alpha is
        /// passed last.
        /// </summary>
        public static Color UIntARGBColorToColor(UIntARGBColor input)
        {
            return new Color(ColorByteToFloat(input.R), ColorByteToFloat(input.G), ColorByteToFloat(input.B),
                ColorByteToFloat(input.A));
        }

        public static Float4Color UIntARGBColorToFloat4Color(UIntARGBColor input)
        {
            return new Float4Color(ColorByteToFloat(input.R), ColorByteToFloat(input.G),
                ColorByteToFloat(input.B),
                ColorByteToFloat(input.A));
        }

        public static Double4Color UIntARGBColorToDouble4Color(UIntARGBColor input)
        {
            return new Double4Color(ColorByteToDouble(input.R), ColorByteToDouble(input.G),
                ColorByteToDouble(input.B),
                ColorByteToDouble(input.A));
        }

        /// <summary>
        /// A null array throws on input.Length, and an empty one yields an empty result.
        /// </summary>
        public static Color[] UIntARGBColorArrayToColorArray(UIntARGBColor[] input)
        {
            Color[] colors = new Color[input.Length];

            for (int i = 0; i < input.Length; i++)
            {
                colors[i] = UIntARGBColorToColor(input[i]);
            }

            return colors;
        }

        public static Float4Color[] UIntARGBColorArrayToFloat4ColorArray(UIntARGBColor[] input)
        {
            Float4Color[] colors = new Float4Color[input.Length];

            for (int i = 0; i < input.Length; i++)
            {
                colors[i] = UIntARGBColorToFloat4Color(input[i]);
            }

            return colors;
        }

        public static UIntARGBColor ColorToUIntARGBColor(Color input)
        {
            // This inverts UIntARGBColorToColor: a byte that passes through both methods comes
            // back unchanged (see ColorFloatToUint).
            return new UIntARGBColor
            {
                A = ColorFloatToUint(input.a), 
                R = ColorFloatToUint(input.r),
                G = ColorFloatToUint(input.g),
                B = ColorFloatToUint(input.b),
            };
        }

        public static UIntARGBColor Float4ColorToUIntARGBColor(Float4Color input)
        {
            return new UIntARGBColor
            {
                A = ColorFloatToUint(input.A),
                R = ColorFloatToUint(input.R),
                G = ColorFloatToUint(input.G),
                B = ColorFloatToUint(input.B),
            };
        }

        public static UIntARGBColor Double4ColorToUIntARGBColor(Double4Color input)
        {
            return new UIntARGBColor
            {
                A = ColorDoubleToUint(input.A),
                R = ColorDoubleToUint(input.R),
                G = ColorDoubleToUint(input.G),
                B = ColorDoubleToUint(input.B),
            };
        }

        public static UIntARGBColor[] ColorArrayToUIntARGBColorArray(Color[] input)
        {
            UIntARGBColor[] colors = new UIntARGBColor[input.Length];

            for (int i = 0; i < input.Length; i++)
            {
                colors[i] = ColorToUIntARGBColor(input[i]);
            }

            return colors;
        }

        public static UIntARGBColor[] Float4ColorArrayToUIntARGBColorArray(Float4Color[] input)
        {
            UIntARGBColor[] colors = new UIntARGBColor[input.Length];

            for (int i = 0; i < input.Length; i++)
            {
                colors[i] = Float4ColorToUIntARGBColor(input[i]);
            }

            return colors;
        }

        /// <summary>
        /// Divides by 256 rather than 255, so each step is an exact power-of-two fraction, and 255
        /// is special-cased to reach 1.0. For example, 0 gives 0, 128 gives 0.5, 254 gives
        /// 0.9921875 and 255 gives 1.0. Because 255/256 is skipped, the top step is larger than the
        /// others.
        /// </summary>
        public static float ColorByteToFloat(uint bytev)
        {
            if (bytev == 255) return 1.0f;
            else return (float)bytev / 256.0f;
        }

        public static float ColorByteToFloat(byte bytev)
        {
            if (bytev == 255) return 1.0f;
            else return (float)bytev / 256.0f;
        }

        public static float ColorByteToFloat(int bytev)
        {
            if (bytev == 255) return 1.0f;
            else return (float)bytev / 256.0f;
        }

        /// <summary>
        /// Same mapping in double precision: 64 gives 0.25 and 255 gives 1.0.
        /// </summary>
        public static double ColorByteToDouble(int bytev)
        {
            if (bytev == 255) return 1.0;
            else return (double)bytev / 256.0;
        }

        public static double ColorByteToDouble(uint bytev)
        {
            if (bytev == 255) return 1.0;
            else return (double)bytev / 256.0;
        }

        public static double ColorByteToDouble(byte bytev)
        {
            if (bytev == 255) return 1.0;
            else return (double)bytev / 256.0;
        }

        /// <summary>
        /// 1.0 and above map to 255, and anything else maps to floor(v * 256), so 0.5 gives 128 and
        /// 0.9921875 gives 254. Scaling by 256 is exact, so every output of ColorByteToFloat
        /// returns its original byte. Inputs from 255/256 up to just below 1.0 also give 255.
        /// </summary>
        public static uint ColorFloatToUint(float floatv)
        {
            if (floatv >= 1.0f) return 255;
            else return (uint)Math.Floor(floatv * 256.0f);
        }

        public static uint ColorDoubleToUint(double doublev)
        {
            // The double is narrowed to float first, so the mapping is ColorFloatToUint's.
            return ColorFloatToUint((float)doublev);
        }

        public static byte ColorFloatToByte(float floatv)
        {
            // Uses the same floor(v * 256) mapping, with 1.0 and above pinned to 255.
            if (floatv >= 1.0f) return 255;
            else return (byte)Math.Floor(floatv * 256.0f);
        }

        public static AYUVColor UIntARGBToAYUV(UIntARGBColor color)
        {
            // Luma uses the BT.601 weights and is truncated. U and V are truncated to int before
            // the +128 offset, so negative chroma rounds toward zero first. For pure red (255, 0,
            // 0): Y is 76, U is -43 + 128 = 85 and V is 127 + 128 = 255. Alpha is copied
            // unchanged.
            return new AYUVColor
            {
                Y = (uint)((0.299f * color.R) + (0.587f * color.G) + (0.114f * color.B)),
                U = (uint)((int)(-0.169f * color.R - 0.331f * color.G + 0.5f * color.B) + 128),
                V = (uint)((int)(0.5f * color.R - 0.419f * color.G - 0.081f * color.B) + 128),
                A = color.A
            };
        }

        /// <summary>
        /// Element i of c is converted into index i; the ref array is only read and never
        /// reassigned.
        /// </summary>
        public static Color[] Float4ColorArrayToColorArray(ref Float4Color[] c)
        {
            Color[] colors = new Color[c.Length];

            for (int i = 0; i < c.Length; i++)
            {
                colors[i] = Float4ColorToColor(ref c[i]);
            }

            return colors;
        }

        public static Color[] Float4ColorArrayToColorArray(Float4Color[] c)
        {
            Color[] colors = new Color[c.Length];

            for (int i = 0; i < c.Length; i++)
            {
                colors[i] = Float4ColorToColor(c[i]);
            }

            return colors;
        }

        public static Color Float4ColorToColor(Float4Color c)
        {
            // Components are copied as they are, so values outside 0..1 carry over into the Color.
            return new Color(c.R, c.G, c.B, c.A);
        }

        public static Color Float4ColorToColor(ref Float4Color c)
        {
            return new Color(c.R, c.G, c.B, c.A);
        }

        /// <summary>
        /// Works like the by-value overload but reads each element through a ref; neither the array
        /// nor its elements are changed.
        /// </summary>
        public static Float4Color[] ColorArrayToFloat4ColorArray(ref Color[] c)
        {
            Float4Color[] nc = new Float4Color[c.Length];

            for (int i = 0; i < c.Length; i++)
            {
                nc[i] = ColorToFloat4Color(ref c[i]);
            }

            return nc;
        }

        public static Float4Color[] ColorArrayToFloat4ColorArray(Color[] c)
        {
            Float4Color[] nc = new Float4Color[c.Length];

            for (int i = 0; i < c.Length; i++)
            {
                nc[i] = ColorToFloat4Color(c[i]);
            }

            return nc;
        }

        public static Float4Color ColorToFloat4Color(Color c)
        {
            // Unity's r, g, b, a fields feed Float4Color's constructor in the same order, with no
            // scaling.
            return new Float4Color(c.r, c.g, c.b, c.a);
        }

        public static Float4Color ColorToFloat4Color(ref Color c)
        {
            return new Float4Color(c.r, c.g, c.b, c.a);
        }
        #endregion
    }
}

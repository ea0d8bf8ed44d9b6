using System;
namespace BRIVIMEX.TextureTools
{
    /// <summary>
    /// A 32-bit unsigned integer color for use by CTT!
    /// </summary>
    // C# doesn't like union types, sadly
    public struct UIntARGBColor
    {
        /// <summary>
        /// Packed as 0xAARRGGBB: alpha in the top byte, then red, green, blue in the low byte.
        /// </summary>
        public uint Value;
        /// <summary>
        /// Alpha
        /// </summary>
        public uint A
        {
            get
            {
                return (Value >> 24) & 255;
            }
            set
            {
                // Masking to 255 keeps an oversized value from spilling into the neighbouring
                // channel; 300 is stored as 44.
                value &= 255;
                // Wipe the Alpha
                Value &= 0xFFFFFF;
                // Assign
                Value |= (value << 24);
            }
        }

        /// <summary>
        /// Red
        /// </summary>
        public uint R
        {
            get
            {
                return (Value >> 16) & 255;
            }
            set
            {
                value &= 255;
                // Wipe the Red
                Value &= 0xFF00FFFF;
                // Assign
                Value |= (value << 16);
            }
        }

        /// <summary>
        /// Green
        /// </summary>
        public uint G
        {
            get
            {
                return (Value >> 8) & 255;
            }
            set
            {
                value &= 255;
                // Wipe the Green
                Value &= 0xFFFF00FF;
                // Assign
                Value |= (value << 8);
            }
        }

        /// <summary>
        /// Blue
        /// </summary>
        public uint B
        {
            get
            {
                return Value & 255;
            }
            set
            {
                value &= 255;
                // Wipe the Blue
                Value &= 0xFFFFFF00;
                // Assign
                Value |= value;
            }
        }

        /// <summary>
        /// Lerps this instance with the specified other. Lazy parameter used!
        /// </summary>
        /// <returns>A lerped UIntARGBColor.</returns>
        /// <param name="other">Other.</param>
        public UIntARGBColor Lerp(UIntARGBColor other)
        {
            // Each channel is the integer mean, rounded down: 255 and 0 give 127.
            return new UIntARGBColor()
            {
                A = (A + other.A) / 2,
                R = (R + other.R) / 2,
                G = (G + other.G) / 2,
                B = (B + other.B) / 2,
            };
        }

        /// <summary>
        /// Gets whichever color is darker.
        /// Determined by the sum of the color channels, not alpha. This still returns
        /// the entire UIntARGBColor - including alpha!
        /// </summary>
        /// <returns>The darker.</returns>
        /// <param name="color1">Color1.</param>
        /// <param name="color2">Color2.</param>
        public static UIntARGBColor GetDarker(UIntARGBColor color1, UIntARGBColor color2)
        {
            // Ties return color2, so two colours with equal channel sums give the second argument.
            return (color1.R + color1.G + color1.B) < (color2.R + color2.G + color2.B) ? color1 : color2;
        }
        /// <summary>
        /// Gets whichever color is lighter.
        /// Determined by the sum of the color channels, not alpha. This still returns
        /// the entire UIntARGBColor - including alpha!
        /// </summary>
        /// <returns>The lighter.</returns>
        /// <param name="color1">Color1.</param>
        /// <param name="color2">Color2.</param>
        public static UIntARGBColor GetLighter(UIntARGBColor color1, UIntARGBColor color2)
        {
            // Ties return color2 here too, so GetDarker and GetLighter can return the same colour.
            return (color1.R + color1.G + color1.B) > (color2.R + color2.G + color2.B) ? color1 : color2;
        }
        public override bool Equals(object obj)
        {
            // Equality and hashing fall back to the default struct comparison, which covers the
            // single Value field.
            return base.Equals(obj);
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        public override string ToString()
        {
            return string.Format("[UIntARGBColor: A{0}. R{1}, G{2}, B{3}]", A, R, G, B);
        }

        /// <summary>
        /// Two colours are equal only when all four packed bytes match, alpha included.
        /// </summary>
        public static bool operator == (UIntARGBColor c1, UIntARGBColor c2)
        {
            return c1.Value == c2.Value;
        }
        public static bool operator != (UIntARGBColor c1, UIntARGBColor c2)
        {
            return c1.Value != c2.Value;
        }
    }
}

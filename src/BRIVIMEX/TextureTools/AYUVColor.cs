using System;

namespace BRIVIMEX.TextureTools
{
    /// <summary>
    /// A 32-bit unsigned integer color for use by CTT!
    /// </summary>
    // C# doesn't like union types, sadly
    public struct AYUVColor
    {
        /// <summary>
        /// Same packing as UIntARGBColor: alpha in the top byte, then Y, U and V in the low byte.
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
                // Masking to 255 stops the value from overwriting the neighbouring channel.
                value &= 255;
                // Wipe the Alpha
                Value &= 0xFFFFFF;
                // Assign
                Value |= (value << 24);
            }
        }
            
        /// <summary>
        /// Luminance
        /// </summary>
        public uint Y
        {
            get
            {
                return (Value >> 16) & 255;
            }
            set
            {
                value &= 255;
                // Wipe the Luminance
                Value &= 0xFF00FFFF;
                // Assign
                Value |= (value << 16);
            }
        }

        /// <summary>
        /// Chroma (blue - yellow)
        /// </summary>
        public uint U
        {
            get
            {
                return (Value >> 8) & 255;
            }
            set
            {
                value &= 255;
                // Wipe the U
                Value &= 0xFFFF00FF;
                // Assign
                Value |= (value << 8);
            }
        }

        /// <summary>
        /// Chroma (red - green)
        /// </summary>
        public uint V
        {
            get
            {
                return Value & 255;
            }
            set
            {
                value &= 255;
                // Wipe the V
                Value &= 0xFFFFFF00;
                // Assign
                Value |= value;
            }
        }

        /// <summary>
        /// True when every channel differs by no more than the matching threshold channel; a
        /// threshold of zero demands an exact match. Channels are cast to int before subtracting so
        /// the unsigned difference cannot wrap.
        /// </summary>
        public static bool ThresholdMatch(AYUVColor color1, AYUVColor color2, AYUVColor threshold)
        {
            uint dA, dY, dU, dV;
            dA = (uint)Math.Abs((int)color1.A - (int)color2.A);
            dY = (uint)Math.Abs((int)color1.Y - (int)color2.Y);
            dU = (uint)Math.Abs((int)color1.U - (int)color2.U);
            dV = (uint)Math.Abs((int)color1.V - (int)color2.V);
            // Comparison is inclusive: a difference of 10 passes a threshold of 10.
            return !(threshold.A < dA || threshold.Y < dY || threshold.U < dU || threshold.V < dV);
        }

        public static AYUVColor GetDarker(AYUVColor color1, AYUVColor color2)
        {
            // Decided by luminance alone; on equal Y, color2 is returned with its own alpha and
            // chroma.
            return color1.Y < color2.Y ? color1 : color2;
        }

        /// <summary>
        /// Gets whichever color is lighter.
        /// Determined by the luminance, not alpha. This still returns
        /// the entire AYUVColor - including alpha!
        /// </summary>
        /// <returns>The lighter.</returns>
        /// <param name="color1">Color1.</param>
        /// <param name="color2">Color2.</param>
        public static AYUVColor GetLighter(AYUVColor color1, AYUVColor color2)
        {
            return color1.Y > color2.Y ? color1 : color2;
        }

        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static bool operator == (AYUVColor c1, AYUVColor c2)
        {
            return c1.Value == c2.Value;
        }
        public static bool operator != (AYUVColor c1, AYUVColor c2)
        {
            return c1.Value != c2.Value;
        }
    }
}

/*
 * Plain value-type vectors of two, three or four floats, plus four doubles, that the texture
 * workers use to carry color channels through per-pixel math. The arithmetic operators and the
 * Min, Max and Dot helpers act channel by channel and return a new struct, while the Add, Sub and
 * Mul overloads apply one scalar to every channel. Swizzle properties such as XXX, XYZ and ZW
 * repeat one channel across a wider vector or move a group of channels between sizes, which is how
 * a Float4Color is narrowed to a Float3Color for three-channel math and written back. Float3Color
 * can also measure length and squared distance, while Double4Color only stores and prints its
 * values.
 */
using System;

namespace BRIVIMEX.TextureTools
{
    /// <summary>
    /// 2 floats in struct form, for use when multiple would be overkill, or if no other simple data structure exists,
    /// 
    /// <para />
    /// Uses R and G.
    /// </summary>
    public struct Float2Color
    {
        public float R;
        public float G;

        /// <summary>
        /// Sets R and G directly; a default Float2Color has both at 0.
        /// </summary>
        public Float2Color(float r, float g)
        {
            this.R = r;
            this.G = g;
        }
        /// <summary>
        /// Writes R1*R2 + G1*G2 into result, so (1,2) dot (3,4) gives 3 + 8 = 11; the ref arguments
        /// are only read.
        /// </summary>
        public static void Dot(ref Float2Color color1, ref Float2Color color2, out float result)
        {
            result = color1.R * color2.R + color1.G * color2.G;
        }
        /// <summary>
        /// Adds the same scalar to both channels, so (0.2, 0.5) plus 0.1 gives (0.3, 0.6); Sub and
        /// Mul below follow the same pattern, and because c2 is a ref parameter the caller must
        /// pass a variable, not a literal.
        /// </summary>
        public static Float2Color Add(ref Float2Color c1, ref float c2)
        {
            return new Float2Color(c1.R + c2, c1.G + c2);
        }
        public static Float2Color Sub(ref Float2Color c1, ref float c2)
        {
            return new Float2Color(c1.R - c2, c1.G - c2);
        }
        public static Float2Color Mul(ref Float2Color c1, ref float c2)
        {
            return new Float2Color(c1.R * c2, c1.G * c2);
        }
        public override string ToString()
        {
            return string.Format("[Float2Color: R{0}, G{1}]", R, G);
        }

        /// <summary>
        /// The operators pair channels one to one instead of forming vector products, so (2,3) *
        /// (4,5) is (8,15), not a dot product.
        /// </summary>
        public static Float2Color operator +(Float2Color c1, Float2Color c2)
        {
            return new Float2Color(c1.R + c2.R, c1.G + c2.G);
        }
        public static Float2Color operator -(Float2Color c1, Float2Color c2)
        {
            return new Float2Color(c1.R - c2.R, c1.G - c2.G);
        }
        public static Float2Color operator *(Float2Color c1, Float2Color c2)
        {
            return new Float2Color(c1.R * c2.R, c1.G * c2.G);
        }
        /// <summary>
        /// Float division by a zero channel yields infinity or NaN in that channel rather than
        /// throwing.
        /// </summary>
        public static Float2Color operator /(Float2Color c1, Float2Color c2)
        {
            return new Float2Color(c1.R / c2.R, c1.G / c2.G);
        }
    }

    /// <summary>
    /// 3 floats in struct form, for use when multiple would be overkill, or if no other simple data structure exists.
    /// <para />
    /// Uses R, G, and B.
    /// </summary>
    public struct Float3Color
    {
        /// <summary>
        /// R, G and B are the stored channels; X, Y and Z below are aliases that read and write
        /// these same fields.
        /// </summary>
        public float R;
        public float G;
        public float B;
                
        public Float3Color(float r, float g, float b)
        {
            this.R = r;
            this.G = g;
            this.B = b;
        }

        /// <summary>
        /// X is R under another name, so setting X changes R.
        /// </summary>
        public float X
        {
            get
            {
                return R;
            }
            set
            {
                R = value;
            }
        }
        /// <summary>
        /// The repeated-letter properties copy one channel into every slot of a new struct, e.g.
        /// XXX on (0.2, 0.5, 0.9) is (0.2, 0.2, 0.2), which lets a single value be combined channel
        /// by channel with a full vector.
        /// </summary>
        public Float2Color XX
        {
            get
            {
                return new Float2Color(R, R);
            }
        }
        public Float3Color XXX
        {
            get
            {
                return new Float3Color(R, R, R);
            }
        }
        public Float4Color XXXX
        {
            get
            {
                return new Float4Color(R, R, R, R);
            }
        }
        public float Y
        {
            get
            {
                return G;
            }
            set
            {
                G = value;
            }
        }
        public Float2Color YY
        {
            get
            {
                return new Float2Color(G, G);
            }
        }
        public Float3Color YYY
        {
            get
            {
                return new Float3Color(G, G, G);
            }
        }
        public Float4Color YYYY
        {
            get
            {
                return new Float4Color(G, G, G, G);
            }
        }
        public float Z
        {
            get
            {
                return B;
            }
            set
            {
                B = value;
            }
        }
        public Float2Color ZZ
        {
            get
            {
                return new Float2Color(B, B);
            }
        }
        public Float3Color ZZZ
        {
            get
            {
                return new Float3Color(B, B, B);
            }
        }
        public Float4Color ZZZZ
        {
            get
            {
                return new Float4Color(B, B, B, B);
            }
        }

        /// <summary>
        /// The zero vector, which Length uses as the origin it measures from.
        /// </summary>
        public static Float3Color Clear
        {
            get
            {
                return new Float3Color(0f, 0f, 0f);
            }
        }

        /// <summary>
        /// Same sum as the by-value Dot below, written to an out parameter; (1,0,0) with
        /// (0.3,0.59,0.11) gives 0.3.
        /// </summary>
        public static void Dot(ref Float3Color color1, ref Float3Color color2, out float result)
        {
            result = color1.R * color2.R + color1.G * color2.G + color1.B * color2.B;
        }
        // Order doesn't matter, since it's all addition.
        public static float Dot(Float3Color color1, Float3Color color2)
        {
            return (color1.R * color2.R) + (color1.G * color2.G) + (color1.B * color2.B);
        }

        /// <summary>
        /// Scalar overloads take c2 by ref, so a literal cannot be passed; the by-value Mul further
        /// down exists for that case.
        /// </summary>
        public static Float3Color Add(ref Float3Color c1, ref float c2)
        {
            return new Float3Color(c1.R + c2, c1.G + c2, c1.B + c2);
        }
        public static Float3Color Sub(ref Float3Color c1, ref float c2)
        {
            return new Float3Color(c1.R - c2, c1.G - c2, c1.B - c2);
        }
        public static Float3Color Mul(ref Float3Color c1, ref float c2)
        {
            return new Float3Color(c1.R * c2, c1.G * c2, c1.B * c2);
        }

        /// <summary>
        /// By-value twin of the ref Mul above, usable with literals and temporaries.
        /// </summary>
        public static Float3Color Mul(Float3Color c1, float c2)
        {
            return new Float3Color(c1.R * c2, c1.G * c2, c1.B * c2);
        }

        /// <summary>
        /// Euclidean length found as the distance from the origin: squared distance to Clear, then
        /// a square root, so (1,1,1) gives sqrt(3), about 1.732.
        /// </summary>
        public float Length()
        {
            float result;
            Float3Color clear = Float3Color.Clear;
            // Passing ref this lets the static ref overload read this instance's own channels.
            Float3Color.DistanceSquared(ref this, ref clear, out result);
            return (float)Math.Sqrt(result);
        }

        /// <summary>
        /// Wrapper that returns the ref overload's out value for callers holding plain values.
        /// </summary>
        public static float DistanceSquared(Float3Color value1, Float3Color value2)
        {
            float result;
            Float3Color.DistanceSquared(ref value1, ref value2, out result);
            return result;
        }
        /// <summary>
        /// Sums squared channel differences through the X, Y, Z aliases and takes no square root,
        /// so (1,2,3) against (0,0,0) gives 1 + 4 + 9 = 14.
        /// </summary>
        public static void DistanceSquared(ref Float3Color value1, ref Float3Color value2, out float result)
        {
            result = (value1.X - value2.X) * (value1.X - value2.X) + 
                (value1.Y - value2.Y) * (value1.Y - value2.Y) + (value1.Z - value2.Z) * (value1.Z - value2.Z);
        }

        public override string ToString()
        {
            return string.Format("[Float3Color: R{0}, G{1}, B{2}]", R, G, B);
        }

        /// <summary>
        /// Min and Max choose per channel, so the result can mix channels from both inputs:
        /// Min((1,0,5),(2,3,4)) is (1,0,4).
        /// </summary>
        public static Float3Color Min(Float3Color c1, Float3Color c2)
        {
            return new Float3Color(Math.Min(c1.R, c2.R), Math.Min(c1.G, c2.G), Math.Min(c1.B, c2.B));
        }
        public static Float3Color Max(Float3Color c1, Float3Color c2)
        {
            return new Float3Color(Math.Max(c1.R, c2.R), Math.Max(c1.G, c2.G), Math.Max(c1.B, c2.B));
        }
        /// <summary>
        /// Same channel-wise arithmetic as Float2Color, with B included.
        /// </summary>
        public static Float3Color operator +(Float3Color c1, Float3Color c2)
        {
            return new Float3Color(c1.R + c2.R, c1.G + c2.G, c1.B + c2.B);
        }
        public static Float3Color operator -(Float3Color c1, Float3Color c2)
        {
            return new Float3Color(c1.R - c2.R, c1.G - c2.G, c1.B - c2.B);
        }
        public static Float3Color operator *(Float3Color c1, Float3Color c2)
        {
            return new Float3Color(c1.R * c2.R, c1.G * c2.G, c1.B * c2.B);
        }
        /// <summary>
        /// A zero channel in c2 gives infinity or NaN there, not an exception.
        /// </summary>
        public static Float3Color operator /(Float3Color c1, Float3Color c2)
        {
            return new Float3Color(c1.R / c2.R, c1.G / c2.G, c1.B / c2.B);
        }
    }


    /// <summary>
    /// 4 floats in struct form, for use when multiple would be overkill, or if no other simple data structure exists.
    /// 
    /// Uses R, G, B, and A.
    /// </summary>
    public struct Float4Color
    {
        /// <summary>
        /// Stored channels; X, Y, Z and W below alias R, G, B and A.
        /// </summary>
        public float R;
        public float G;
        public float B;
        public float A;

        public Float4Color(float r, float g, float b, float a)
        {
            this.R = r;
            this.G = g;
            this.B = b;
            this.A = a;
        }

        /// <summary>
        /// Swizzles mirror Float3Color and add W for A, so WWW spreads alpha across three channels.
        /// </summary>
        public float X
        {
            get
            {
                return R;
            }
            set
            {
                R = value;
            }
        }
        public Float2Color XX
        {
            get
            {
                return new Float2Color(R, R);
            }
        }
        public Float3Color XXX
        {
            get
            {
                return new Float3Color(R, R, R);
            }
        }
        public Float4Color XXXX
        {
            get
            {
                return new Float4Color(R, R, R, R);
            }
        }
        public float Y
        {
            get
            {
                return G;
            }
            set
            {
                G = value;
            }
        }
        public Float2Color YY
        {
            get
            {
                return new Float2Color(G, G);
            }
        }
        public Float3Color YYY
        {
            get
            {
                return new Float3Color(G, G, G);
            }
        }
        public Float4Color YYYY
        {
            get
            {
                return new Float4Color(G, G, G, G);
            }
        }
        public float Z
        {
            get
            {
                return B;
            }
            set
            {
                B = value;
            }
        }
        public Float2Color ZZ
        {
            get
            {
                return new Float2Color(B, B);
            }
        }
        public Float3Color ZZZ
        {
            get
            {
                return new Float3Color(B, B, B);
            }
        }
        public Float4Color ZZZZ
        {
            get
            {
                return new Float4Color(B, B, B, B);
            }
        }
        public float W
        {
            get
            {
                return A;
            }
            set
            {
                A = value;
            }
        }
        public Float2Color WW
        {
            get
            {
                return new Float2Color(A, A);
            }
        }
        public Float3Color WWW
        {
            get
            {
                return new Float3Color(A, A, A);
            }
        }
        public Float4Color WWWW
        {
            get
            {
                return new Float4Color(A, A, A, A);
            }
        }
        /// <summary>
        /// XYZ and RGB both read and write the first three channels as a Float3Color and leave A
        /// alone on set; the getter returns a new struct, so changing color.XYZ means assigning a
        /// whole Float3Color back.
        /// </summary>
        public Float3Color XYZ
        {
            get
            {
                return new Float3Color(R, G, B);
            }
            set
            {
                R = value.R;
                G = value.G;
                B = value.B;
            }
        }
        public Float3Color RGB
        {
            get
            {
                return new Float3Color(R, G, B);
            }
            set
            {
                R = value.R;
                G = value.G;
                B = value.B;
            }
        }
        /// <summary>
        /// XY packs R and G into a Float2Color; ZW packs B into its R and A into its G, and each
        /// setter unpacks the same way.
        /// </summary>
        public Float2Color XY
        {
            get
            {
                return new Float2Color(R, G);
            }
            set
            {
                R = value.R;
                G = value.G;
            }
        }
        public Float2Color ZW
        {
            get
            {
                return new Float2Color(B, A);
            }
            set
            {
                B = value.R;
                A = value.G;
            }
        }
        /// <summary>
        /// Every channel zero, alpha included.
        /// </summary>
        public static Float4Color Clear
        {
            get
            {
                return new Float4Color(0f, 0f, 0f, 0f);
            }
        }

        /// <summary>
        /// Four-channel dot product in which alpha counts like any other channel.
        /// </summary>
        public static void Dot(ref Float4Color color1, ref Float4Color color2, out float result)
        {
            result = color1.R * color2.R + color1.G * color2.G + color1.B * color2.B + color1.A * color2.A;
        }

        /// <summary>
        /// The scalar is applied to alpha too, so Add with 0.5 raises opacity along with color.
        /// </summary>
        public static Float4Color Add(ref Float4Color c1, ref float c2)
        {
            return new Float4Color(c1.R + c2, c1.G + c2, c1.B + c2, c1.A + c2);
        }
        public static Float4Color Sub(ref Float4Color c1, ref float c2)
        {
            return new Float4Color(c1.R - c2, c1.G - c2, c1.B - c2, c1.A - c2);
        }
        public static Float4Color Mul(ref Float4Color c1, ref float c2)
        {
            return new Float4Color(c1.R * c2, c1.G * c2, c1.B * c2, c1.A * c2);
        }

        /// <summary>
        /// Prints alpha first even though the fields are declared R, G, B, A.
        /// </summary>
        public override string ToString()
        {
            return string.Format("[Float4Color: A{0}. R{1}, G{2}, B{3}]", A, R, G, B);
        }

        /// <summary>
        /// These operators include A, so multiplying two colors also multiplies their alphas.
        /// </summary>
        public static Float4Color operator +(Float4Color c1, Float4Color c2)
        {
            return new Float4Color(c1.R + c2.R, c1.G + c2.G, c1.B + c2.B, c1.A + c2.A);
        }
        public static Float4Color operator -(Float4Color c1, Float4Color c2)
        {
            return new Float4Color(c1.R - c2.R, c1.G - c2.G, c1.B - c2.B, c1.A - c2.A);
        }
        public static Float4Color operator *(Float4Color c1, Float4Color c2)
        {
            return new Float4Color(c1.R * c2.R, c1.G * c2.G, c1.B * c2.B, c1.A * c2.A);
        }
        /// <summary>
        /// A zero channel in c2, alpha included, yields infinity or NaN.
        /// </summary>
        public static Float4Color operator /(Float4Color c1, Float4Color c2)
        {
            return new Float4Color(c1.R / c2.R, c1.G / c2.G, c1.B / c2.B, c1.A / c2.A);
        }
    }

    /// <summary>
    /// 4 doubles in struct form, for use when multiple would be overkill, or if no other simple data structure exists.
    /// 
    /// Uses R, G, B, and A.
    /// </summary>
    public struct Double4Color
    {
        /// <summary>
        /// Double-precision channels for the HSL worker's math; this struct has no operators or
        /// swizzles.
        /// </summary>
        public double R;
        public double G;
        public double B;
        public double A;

        public Double4Color(double r, double g, double b, double a)
        {
            this.R = r;
            this.G = g;
            this.B = b;
            this.A = a;
        }
        /// <summary>
        /// Zero in every channel; the HSL worker uses it to initialise its working color.
        /// </summary>
        public static Double4Color Clear
        {
            get
            {
                return new Double4Color(0.0, 0.0, 0.0, 0.0);
            }
        }

        /// <summary>
        /// Like Float4Color.ToString, prints alpha first.
        /// </summary>
        public override string ToString()
        {
            return string.Format("[Double4Color: A{0}. R{1}, G{2}, B{3}]", A, R, G, B);
        }
    }

}

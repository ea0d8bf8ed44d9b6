using UnityEngine;


namespace TTHelper
{
    /// <summary>
    /// A collection of commonly-used color calculations.
    /// </summary>
    public static class ColorTools
    {
        /// <summary>
        /// Converts a Unity Color to an 4-component array with bytes in ARGB order.
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static byte[] ColorToARGBBytes(Color color)
        {
            byte[] bytes = new byte[4];
            // Floors rather than rounds, so 0.999 maps to 254 and only exactly 1.0 reaches 255.
            // Values outside 0 to 1 wrap when cast to byte.
            bytes[0] = (byte)Mathf.FloorToInt(color.a * 255f);
            bytes[1] = (byte)Mathf.FloorToInt(color.r * 255f);
            bytes[2] = (byte)Mathf.FloorToInt(color.g * 255f);
            bytes[3] = (byte)Mathf.FloorToInt(color.b * 255f);
            return bytes;
        }

        /// <summary>
        /// Converts a byte-array 4-component ARGB color to a Unity Color.
        /// </summary>
        /// <param name="argb"></param>
        /// <returns></returns>
        public static Color ARGBBytesToColor(byte[] argb)
        {
            // Expects at least four bytes in ARGB order, matching ColorToARGBBytes; indexes 1 to 3
            // are RGB and index 0 is alpha.
            return new Color(argb[1] / 255f, argb[2] / 255f, argb[3] / 255f, argb[0] / 255f);
        }
    }
}

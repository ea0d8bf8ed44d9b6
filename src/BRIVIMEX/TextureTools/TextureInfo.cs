using System;

using UnityEngine;

namespace BRIVIMEX.TextureTools
{
    /// <summary>
    /// Settings handed to texture workers; each worker reads only the fields it needs.
    /// </summary>
    public struct TextureInfo
    {
        /// <summary>
        /// Target width, in pixels. Set to -1 for the texture's currently assigned
        /// </summary>
        public int TargetWidth;
        /// <summary>
        /// Target height, in pixels.  Set to -1 for the texture's currently assigned.
        /// </summary>
        public int TargetHeight;
        /// <summary>
        /// The threshold used to determine whether a pixel is transparent, and similar situations.
        /// </summary>
        /// <remarks>
        /// Component 0: Alpha
        /// <para/>
        /// Component 1: Y
        /// <para/>
        /// Component 2: U
        /// <para/>
        /// Component 3: V
        /// </remarks>
        public uint[] ThresholdAYUV;
        /// <summary>
        ///Passed into texture workers, setting.
        ///Hue value.
        /// <remarks>
        /// You are supposed to vary the hue between -180 and 180 for optimal effect.
        /// </remarks>
        /// </summary>
        public int TargetHue;
        /// <summary>
        ///Passed into texture workers, setting.
        ///Saturation value.
        /// <remarks>
        /// You are supposed to vary the saturation between -100 and 100 for optimal effect.
        /// </remarks>
        /// </summary>
        public int TargetSaturation;
        /// <summary>
        ///Passed into texture workers, setting.
        ///Lightness value.
        /// <remarks>
        /// You are supposed to vary the lightness between -100 and 100 for optimal effect.
        /// </remarks>
        /// </summary>
        public int TargetLightness;
        /// <summary>
        /// Passed into texture workers, setting.
        /// Overrides the precision loop. This is the size of a cache.
        /// </summary>
        /// <remarks>
        /// This is also maxMipMapLevel.
        /// </remarks>
        public int CachePrecision;
        public int FilterSize;
        /// <summary>
        /// Passed into texture workers, setting.
        /// Determines an extra key in the blending algorithm.
        /// </summary>
        public ThresholdPrecision TargetThresholdPrecision;
        /// <summary>
        /// Passed into texture workers, setting.
        /// Custom function, set to anything you want.
        /// </summary>
        public Func<int, float, float> KernelFunction;
        /// <summary>
        /// Passed into texture workers, setting.
        /// Forces ARGB32 format = what texture workers require.
        /// </summary>
        public bool ForceARGB;

        /// <summary>
        /// The array is stored by reference, so later changes made by the caller show through.
        /// </summary>
        public TextureInfo(int targetWidth, int targetHeight, uint[] thresholdAYUV, int hue, int saturation, int lightness, int cachePrecision, int filterSize,
            ThresholdPrecision targetThresholdPrecision, Func<int, float, float> kernelFunction, bool forceARGB)
        {
            TargetWidth = targetWidth;
            TargetHeight = targetHeight;
            ThresholdAYUV = thresholdAYUV;
            TargetHue = hue;
            TargetSaturation = saturation;
            TargetLightness = lightness;
            CachePrecision = cachePrecision;
            FilterSize = filterSize;
            TargetThresholdPrecision = targetThresholdPrecision;
            KernelFunction = kernelFunction;
            ForceARGB = forceARGB;
        }
        public TextureInfo(int targetWidth, int targetHeight, uint thresholdA, uint thresholdY, uint thresholdU, uint thresholdV)
        {
            TargetWidth = targetWidth;
            TargetHeight = targetHeight;
            // Allocated here so workers can always read four threshold entries.
            ThresholdAYUV = new uint[4];
            TargetHue = 0;
            TargetSaturation = 0;
            TargetLightness = 0;
            ThresholdAYUV[0] = thresholdA;
            ThresholdAYUV[1] = thresholdY;
            ThresholdAYUV[2] = thresholdU;
            ThresholdAYUV[3] = thresholdV;
            // Default settings shared with the two-size constructor: cache 100, filter 3, BLEND
            // precision, no kernel, original format.
            CachePrecision = 100;
            FilterSize = 3;
            TargetThresholdPrecision = ThresholdPrecision.BLEND;
            KernelFunction = null;
            ForceARGB = false;
        }

        public TextureInfo(int targetWidth, int targetHeight)
        {
            TargetWidth = targetWidth;
            TargetHeight = targetHeight;
            // All four thresholds are left at zero, which GrayscaleTextureWorker swaps for its
            // default weights.
            ThresholdAYUV = new uint[4];
            TargetHue = 0;
            TargetSaturation = 0;
            TargetLightness = 0;
            CachePrecision = 100;
            FilterSize = 3;
            TargetThresholdPrecision = ThresholdPrecision.BLEND;
            KernelFunction = null;
            ForceARGB = false;
        }

        /// <summary>
        /// Returns an empty TextureInfo.
        /// </summary>
        /// <returns>The empty.</returns>
        public static TextureInfo Empty()
        {
            // -1 for both sizes means keep the texture's own dimensions.
            return new TextureInfo(-1, -1);
        }
    }
}

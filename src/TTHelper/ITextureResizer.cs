using BRIVIMEX.TextureTools;
using BRIVIMEX.TextureTools.Workers;
using System;
using UnityEngine;

namespace TTHelper
{
    /// <summary>
    /// Resizes a texture in one synchronous call to an explicit width and height.
    /// </summary>
    public interface ITextureResizer
    {
        /// <summary>
        /// Executes the immediate.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="newWidth">The new width.</param>
        /// <param name="newHeight">The new height.</param>
        /// <returns></returns>
        Texture2D ExecuteImmediate(Texture2D source, int newWidth, int newHeight);
        /// <summary>
        /// Executes the immediate.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="newWidth">The new width.</param>
        /// <param name="newHeight">The new height.</param>
        /// <param name="kernel">The kernel.</param>
        /// <returns></returns>
        Texture2D ExecuteImmediate(Texture2D source, int newWidth, int newHeight, Func<int, float, float> kernel);
    }
}

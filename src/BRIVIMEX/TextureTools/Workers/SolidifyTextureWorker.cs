/*
 * Fills the RGB of fully transparent pixels from nearby visible ones while their alpha stays zero.
 * Begin pads the image with transparent black to whole 16-pixel chunks, at least three chunks per
 * side. The first Update splits the image into chunk arrays. Each later Update runs one growth
 * pass, where a transparent pixel takes the average RGB of its already coloured neighbours; fills
 * are applied only after the pass, so colour spreads one pixel ring per call. End reassembles the
 * chunks and crops to the original size.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace BRIVIMEX.TextureTools.Workers
{
    /// <summary>
    /// A texture worker that solidifies semi-transparent pixels.
    /// </summary>
    public class SolidifyTextureWorker : TextureWorker
    {
        /// <summary>
        /// Chunk edge length: pixel column i maps to chunk i / 16 at offset i % 16, so column 37 is
        /// chunk 2, offset 5.
        /// </summary>
        const int CHUNK_SIZE = 16;

        int imgWidth, imgHeight;
        /// <summary>
        /// Padded size, a multiple of CHUNK_SIZE and at least three chunks each way; bw and bh are
        /// the chunk counts.
        /// </summary>
        int imgWidthC, imgHeightC;
        int bw, bh;

        /// <summary>
        /// Padded pixels in row-major order; this is non-null only between Begin and the first
        /// Update, and End rebuilds it.
        /// </summary>
        Float4Color[] bigbuffer;
        /// <summary>
        /// chunkIsFilled marks chunks holding at least one coloured pixel, chunkIsFull marks chunks
        /// with no uncoloured transparent pixel left, and chunkPixelsLeft counts each chunk's
        /// transparent pixels still uncoloured.
        /// </summary>
        bool[,] chunkIsFilled, chunkIsFull;
        int[,] chunkPixelsLeft;
        /// <summary>
        /// Pixels are indexed by chunk X, chunk Y, offset X and offset Y; colorChecked marks pixels
        /// that are visible or already coloured, and only these serve as sources.
        /// </summary>
        Float4Color[, , ,] colorChunk;
        /// <summary>
        /// Pending fills from the current pass are pushed in pairs by SolidifyPixel and popped in
        /// pairs, so both stacks hold the same number of entries.
        /// </summary>
        Stack<TVec4> updatePos;
        Stack<Float4Color> updateColor;
        bool[, , ,] colorChecked;

        /// <summary>
        /// Transparent pixels not yet coloured, counted over the padded area.
        /// </summary>
        uint pixelsLeft;
        TextureFormat tformat;
        int mipCount;

        public override void Begin(Texture2D target, TextureInfo info)
        {
            tinfo = info;
            progress = 0;
            tformat = target.format;
            mipCount = target.mipmapCount;
            imgWidth = target.width;
            imgHeight = target.height;

            // Chunks must evaluate into whole pixels
            imgWidthC = target.width;
            imgHeightC = target.height;
            Texture2D tx = target;
            if (imgWidth % CHUNK_SIZE != 0 || imgHeight % CHUNK_SIZE != 0 || imgWidth < (CHUNK_SIZE * 3) || imgHeight < (CHUNK_SIZE * 3))
            {
                Debug.Log(imgWidth % CHUNK_SIZE);
                Debug.Log(imgHeight % CHUNK_SIZE);
                // Example: a 20×100 image pads to 48×112, which gives 3 by 7 chunks.
                imgWidthC = Math.Max((int)Math.Ceiling(imgWidth / (double)(CHUNK_SIZE)) * CHUNK_SIZE, CHUNK_SIZE * 3);
                imgHeightC = Math.Max((int)Math.Ceiling(imgHeight / (double)(CHUNK_SIZE)) * CHUNK_SIZE, CHUNK_SIZE * 3);
                tx = new Texture2D(imgWidthC, imgHeightC, TextureFormat.ARGB32, false);
                Color[] cx = new Color[imgWidthC * imgHeightC];
                // A new Color array is all zeros, so the padding is transparent black; the source
                // is placed at the bottom-left corner.
                tx.SetPixels(cx); // transparent black!
                tx.SetPixels(0, 0, imgWidth, imgHeight, target.GetPixels());
                tx.Apply();
            }

            bw = imgWidthC / CHUNK_SIZE;
            bh = imgHeightC / CHUNK_SIZE;

            updatePos = new Stack<TVec4>();
            updateColor = new Stack<Float4Color>();

            bigbuffer = ColorConverter.ColorArrayToFloat4ColorArray(tx.GetPixels());
            // The temporary padded texture is destroyed once its pixels are copied, and the
            // caller's texture is left alone.
            if (tx != target) UnityEngine.Object.Destroy(tx);
        }

        public override bool Update()
        {
            // The first call only builds the chunk arrays, and FillChunks sets bigbuffer to null
            // when it is done.
            if (bigbuffer != null)
            {
                FillChunks();
                return false;
            }

            int x, y;

            for (x = 0; x < bw; x++)
            {
                for (y = 0; y < bh; y++)
                {
                    // A chunk with no colour yet tries only its border pixels, and only next to a
                    // chunk that has colour; any other unfinished chunk tries every pixel not yet
                    // coloured.
                    if (chunkIsFull[x, y])
                        continue;

                    if (!chunkIsFilled[x, y])
                    {
                        SolidifyChunkCorners(x, y);
                    }
                    else
                    {
                        SolidifyChunk(x, y);
                    }
                }
            }

            // All fills found in this pass are applied here, after the scan, so a pixel coloured
            // now cannot feed another pixel in the same pass.
            bool grew = updatePos.Count > 0;
            while (updatePos.Count > 0)
            {
                Float4Color fillColor = updateColor.Pop();
                TVec4 fillPos = updatePos.Pop();
                colorChunk[fillPos.X, fillPos.Y, fillPos.Z, fillPos.W] = fillColor;
                colorChecked[fillPos.X, fillPos.Y, fillPos.Z, fillPos.W] = true;
                chunkIsFilled[fillPos.X, fillPos.Y] = true;
                chunkPixelsLeft[fillPos.X, fillPos.Y]--;
                pixelsLeft--;
                if (chunkPixelsLeft[fillPos.X, fillPos.Y] < 1)
                {
                    chunkIsFull[fillPos.X, fillPos.Y] = true;
                }
            }

            // Finishes when no unfilled pixels remain, or when a pass fills nothing, as when no
            // opaque pixel exists: every later pass would fill nothing either.
            progress = 1.0f - (pixelsLeft / ((float)imgWidthC * (float)imgHeightC));
            return (pixelsLeft == 0 || !grew);
        }

        public override Texture2D End()
        {
            // Chunk data is copied back into a flat row-major buffer before the chunk arrays are
            // released.
            bigbuffer = new Float4Color[imgWidthC * imgHeightC];
            for (int i = 0; i < imgWidthC; i++)
            {
                int x = (int)Math.Floor(i / (double)CHUNK_SIZE);
                int cx = i - (x * CHUNK_SIZE);
                for (int j = 0; j < imgHeightC; j++)
                {
                    int y = (int)Math.Floor(j / (double)CHUNK_SIZE);
                    int cy = j - (y * CHUNK_SIZE);
                    bigbuffer[(j * imgWidthC) + i] = colorChunk[x, y, cx, cy];
                }
            }

            chunkIsFilled = null;
            chunkIsFull = null;
            chunkPixelsLeft = null;
            colorChunk = null;
            colorChecked = null;

            output = new Texture2D(imgWidth, imgHeight, tinfo.ForceARGB ? TextureFormat.ARGB32 : tformat, mipCount > 1);

            // A padded result goes through a temporary texture so that GetPixels can cut out the
            // original bottom-left region.
            if (imgWidth != imgWidthC || imgHeight != imgHeightC)
            {
                Texture2D tx = new Texture2D(imgWidthC, imgHeightC, TextureFormat.ARGB32, false);
                tx.SetPixels(ColorConverter.Float4ColorArrayToColorArray(bigbuffer));
                tx.Apply();
                output.SetPixels(tx.GetPixels(0, 0, imgWidth, imgHeight));
                output.Apply();
                UnityEngine.Object.Destroy(tx);
            }
            else
            {
                output.SetPixels(ColorConverter.Float4ColorArrayToColorArray(bigbuffer));
                output.Apply();
            }

            bigbuffer = null;

            return base.End();
        }

        public override Texture2D ExecuteImmediate(Texture2D target, TextureInfo info)
        {
            return base.ExecuteImmediate(target, info);
        }

        void FillChunks()
        {
            // Each chunk starts marked full and not filled; a transparent pixel clears its chunk's
            // full flag, and a pixel with alpha above zero sets its chunk's filled flag.
            colorChunk = new Float4Color[bw, bh, CHUNK_SIZE, CHUNK_SIZE];
            colorChecked = new bool[bw, bh, CHUNK_SIZE, CHUNK_SIZE];
            chunkIsFilled = new bool[bw, bh];
            chunkIsFull = new bool[bw, bh];
            chunkPixelsLeft = new int[bw, bh];

            for (int i = 0; i < bw; i++)
                for (int j = 0; j < bh; j++)
                    chunkIsFull[i, j] = true;

            for (int i = 0; i < imgWidthC; i++)
            {
                int x = (int)Math.Floor(i / (double)CHUNK_SIZE);
                int cx = i - (x * CHUNK_SIZE);
                for (int j = 0; j < imgHeightC; j++)
                {
                    int y = (int)Math.Floor(j / (double)CHUNK_SIZE);
                    int cy = j - (y * CHUNK_SIZE);
                    colorChunk[x, y, cx, cy] = bigbuffer[(j * imgWidthC) + i];
                    // Any alpha above zero counts as visible, so partly transparent pixels keep
                    // their colour and serve as sources.
                    if (colorChunk[x, y, cx, cy].A > 0)
                    {
                        colorChecked[x, y, cx, cy] = true;
                        chunkIsFilled[x, y] = true;
                    }
                    else
                    {
                        colorChecked[x, y, cx, cy] = false;
                        chunkIsFull[x, y] = false;
                        pixelsLeft++;
                        chunkPixelsLeft[x, y]++;
                    }
                }
            }

            bigbuffer = null;
        }

        void SolidifyChunkCorners(int chunkX, int chunkY)
        {
            // Counts the neighbouring chunks, up to eight, that have colour; neighbours outside
            // the chunk grid are skipped.
            int filledNeighbours = 0;
            int i, j;
            int x, y;
            for (i = 0; i < 3; i++)
            {
                x = chunkX + (i - 1);
                if (x < 0)
                    continue;
                if (x >= bw)
                    continue;
                for (j = 0; j < 3; j++)
                {
                    y = chunkY + (j - 1);
                    if (y < 0)
                        continue;
                    if (y >= bh)
                        continue;

                    if (i == 1 && j == 1) continue;

                    if (chunkIsFilled[x, y]) filledNeighbours++;
                }
            }

            if (filledNeighbours == 0)
                return;

            // Only the 60 edge pixels of the chunk are tried: two full rows of 16 and the 14
            // remaining pixels of each side column.
            for (i = 0; i < CHUNK_SIZE; i++)
            {
                SolidifyPixel(chunkX, chunkY, i, 0);
                SolidifyPixel(chunkX, chunkY, i, CHUNK_SIZE - 1);
            }

            for (i = 1; i < CHUNK_SIZE - 1; i++)
            {
                SolidifyPixel(chunkX, chunkY, 0, i);
                SolidifyPixel(chunkX, chunkY, CHUNK_SIZE - 1, i);
            }
            return;
        }

        void SolidifyChunk(int chunkX, int chunkY)
        {
            int x, y;
            for (x = 0; x < CHUNK_SIZE; x++)
            {
                for (y = 0; y < CHUNK_SIZE; y++)
                {
                    // Pixels that are already coloured or visible are skipped.
                    if (colorChecked[chunkX, chunkY, x, y]) continue;
                    SolidifyPixel(chunkX, chunkY, x, y);
                }
            }
        }

        void SolidifyPixel(int chunkX, int chunkY, int x, int y)
        {
            int neighbours = 0;

            float Ra = 0, Ga = 0, Ba = 0;
            int i, j;
            for (i = 0; i < 3; i++)
            {
                int tx, ty;
                int ptx, pty;

                // A neighbour offset that leaves the chunk moves to the adjacent chunk with the
                // offset wrapped by CHUNK_SIZE; neighbours outside the padded image are skipped.
                ptx = x - (i - 1);
                tx = chunkX;

                if (ptx < 0)
                {
                    tx--;
                    ptx += CHUNK_SIZE;
                }
                else if (ptx >= CHUNK_SIZE)
                {
                    tx++;
                    ptx -= CHUNK_SIZE;
                }

                if (tx < 0)
                    continue;
                if (tx >= bw)
                    continue;
                for (j = 0; j < 3; j++)
                {
                    pty = y - (j - 1);
                    ty = chunkY;

                    if (pty < 0)
                    {
                        ty--;
                        pty += CHUNK_SIZE;
                    }
                    else if (pty >= CHUNK_SIZE)
                    {
                        ty++;
                        pty -= CHUNK_SIZE;
                    }

                    if (ty < 0)
                        continue;
                    if (ty >= bh)
                        continue;

                    if (i == 1 && j == 1) continue;

                    // Only pixels that were visible or coloured before this pass count, because
                    // this pass's fills are still on the stacks.
                    if (!chunkIsFilled[tx, ty]) continue;
                    if (!colorChecked[tx, ty, ptx, pty]) continue;

                    var px = colorChunk[tx, ty, ptx, pty];

                    neighbours++;
                    Ra += px.R;
                    Ga += px.G;
                    Ba += px.B;
                }
            }

            if (neighbours < 1)
                return;

            // The average sets RGB only, with alpha 0, so a filled pixel stays transparent.
            // Example: neighbours red (1,0,0) and blue (0,0,1) give (0.5, 0, 0.5, 0).
            Float4Color averageColor = new Float4Color(Ra / neighbours, Ga / neighbours, Ba / neighbours, 0);
            TVec4 pixelPos = new TVec4();
            pixelPos.X = chunkX;
            pixelPos.Y = chunkY;
            pixelPos.Z = x;
            pixelPos.W = y;

            updatePos.Push(pixelPos);
            updateColor.Push(averageColor);
        }
    }
}

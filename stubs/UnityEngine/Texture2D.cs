// Stand-in for the engine's (Unity) Texture2D: real pixels, rows bottom to top, 8 bits a channel, a mip chain built by Apply; PNG and JPEG read through StbImageSharp.
using System;
using StbImageSharp;

namespace UnityEngine {
	public enum TextureFormat { ARGB32, RGBA32 }

	public class Texture2D : Texture {
		Color[][] mips;
		bool mipChain;

		public TextureFormat format { get; private set; }
		public int mipmapCount { get { return mips.Length; } }

		public Texture2D(int width, int height, TextureFormat format, bool mipChain) {
			this.format = format;
			this.mipChain = mipChain;
			Resize(width, height);
		}

		void Resize(int w, int h) {
			width = w;
			height = h;
			int count = 1;
			while (mipChain && Math.Max(w >> count, h >> count) > 0) count++;
			mips = new Color[count][];
			for (int i = 0; i < count; i++) mips[i] = new Color[Math.Max(1, w >> i) * Math.Max(1, h >> i)];
		}

		// Each channel is kept as a byte, as the 8-bit formats hold it.
		static float Quantise(float v) {
			return (float)Math.Round(Math.Clamp(v, 0f, 1f) * 255f, MidpointRounding.AwayFromZero) / 255f;
		}
		static Color Quantise(Color c) {
			return new Color(Quantise(c.r), Quantise(c.g), Quantise(c.b), Quantise(c.a));
		}

		public Color[] GetPixels() { return GetPixels(0); }
		public Color[] GetPixels(int miplevel) { return (Color[])mips[miplevel].Clone(); }

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight) {
			Color[] block = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				Array.Copy(mips[0], (y + j) * width + x, block, j * blockWidth, blockWidth);
			return block;
		}

		public void SetPixels(Color[] colors) { SetPixels(0, 0, width, height, colors); }

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors) {
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					mips[0][(y + j) * width + x + i] = Quantise(colors[j * blockWidth + i]);
		}

		// Each mip level is the 2x2 average of the one above it (an odd edge repeats its last pixel).
		public void Apply() {
			for (int m = 1; m < mips.Length; m++) {
				int sw = Math.Max(1, width >> (m - 1)), sh = Math.Max(1, height >> (m - 1));
				int w = Math.Max(1, width >> m), h = Math.Max(1, height >> m);
				Color[] src = mips[m - 1], dst = mips[m];
				for (int y = 0; y < h; y++) {
					int y0 = Math.Min(2 * y, sh - 1), y1 = Math.Min(2 * y + 1, sh - 1);
					for (int x = 0; x < w; x++) {
						int x0 = Math.Min(2 * x, sw - 1), x1 = Math.Min(2 * x + 1, sw - 1);
						Color p = src[y0 * sw + x0], q = src[y0 * sw + x1], r = src[y1 * sw + x0], s = src[y1 * sw + x1];
						dst[y * w + x] = Quantise(new Color((p.r + q.r + r.r + s.r) / 4f, (p.g + q.g + r.g + s.g) / 4f,
							(p.b + q.b + r.b + s.b) / 4f, (p.a + q.a + r.a + s.a) / 4f));
					}
				}
			}
		}

		// Replaces the texture with a PNG or JPEG image, taking the image's size; false if the data is no such image.
		public bool LoadImage(byte[] data) {
			ImageResult image;
			try {
				image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
			} catch (Exception) {
				return false;
			}
			Resize(image.Width, image.Height);
			Color[] level = mips[0];
			for (int y = 0; y < height; y++) {
				int row = (height - 1 - y) * width * 4;
				for (int x = 0; x < width; x++) {
					int i = row + x * 4;
					level[y * width + x] = new Color(image.Data[i] / 255f, image.Data[i + 1] / 255f, image.Data[i + 2] / 255f, image.Data[i + 3] / 255f);
				}
			}
			Apply();
			return true;
		}
	}
}

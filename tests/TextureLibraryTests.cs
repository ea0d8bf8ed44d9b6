/*
 * Unit tests for the texture workers and colour converters. Each test builds a small texture or
 * raw pixel array, runs one worker through either ExecuteImmediate or the Begin, Update, RawEnd
 * sequence, and compares the output pixels with expected colours. Image fills a texture row by row
 * from a per-pixel function, and Near and AllNear compare colours channel by channel within a
 * small tolerance, ignoring alpha.
 */
using System;
using BRIVIMEX.TextureTools;
using BRIVIMEX.TextureTools.Workers;
using TTHelper;
using UnityEngine;
using Xunit;

public class TextureLibraryTests {
	/// <summary>
	/// A tolerance of one and a half 8-bit steps, so colours that were stored as bytes in ARGB32
	/// and rounded still pass.
	/// </summary>
	const float Byte = 1.5f / 255f;

	static Texture2D Image(int w, int h, Func<int, int, Color> pixel) {
		Texture2D t = new Texture2D(w, h, TextureFormat.ARGB32, false);
		Color[] c = new Color[w * h];
		for (int y = 0; y < h; y++)
			for (int x = 0; x < w; x++) c[y * w + x] = pixel(x, y);
		t.SetPixels(c);
		t.Apply();
		return t;
	}

	static Texture2D Flat(int w, int h, Color c) { return Image(w, h, (x, y) => c); }

	/// <summary>
	/// Compares only red, green and blue; tests that care about alpha assert it separately.
	/// </summary>
	static void Near(float r, float g, float b, Color c) {
		Assert.True(Math.Abs(c.r - r) <= Byte && Math.Abs(c.g - g) <= Byte && Math.Abs(c.b - b) <= Byte,
			string.Format("expected ({0:F3}, {1:F3}, {2:F3}), got ({3:F3}, {4:F3}, {5:F3})", r, g, b, c.r, c.g, c.b));
	}

	static void AllNear(Color want, Texture2D t) {
		foreach (Color c in t.GetPixels()) Near(want.r, want.g, want.b, c);
	}

	[Fact]
	public void SepiaTintsMidGreyBrown() {
		Texture2D grey = Flat(2, 2, new Color(0.5f, 0.5f, 0.5f, 1f));
		// Reads the grey back because 0.5 is stored as a byte, so the expected colours are built
		// from the stored level rather than from 0.5.
		float g = grey.GetPixels()[0].r;
		Texture2D result = new SepiaPhotoFilter().ExecuteImmediate(grey, new TextureInfo(2, 2));
		AllNear(new Color(g + 0.191f, g - 0.054f, g - 0.221f, 1f), result);
		Assert.Equal(1f, result.GetPixels()[0].a);
	}

	[Fact]
	public void Warm70KeepsWhiteWarmWithItsBlue() {
		Texture2D result = new Warm70PhotoFilter().ExecuteImmediate(Flat(2, 2, Color.white), new TextureInfo(2, 2));
		// White gives red 250/255, while green and blue are each a factor plus a byte offset,
		// scaled by 220/255 and 175/255.
		AllNear(new Color(250f / 255f, (0.87f + 33f / 255f) * 220f / 255f, (0.439f + 143f / 255f) * 175f / 255f, 1f), result);
	}

	[Fact]
	public void InstaRetroTonesWhite() {
		Texture2D result = new InstaRetroPhotoFilter().ExecuteImmediate(Flat(2, 2, Color.white), new TextureInfo(2, 2));
		AllNear(new Color(0.6577f, 0.6129f, 0.5463f, 1f), result);
	}

	[Fact]
	public void NoiseScalesAFlatImageByItsOwnLevel() {
		// A fixed seed keeps any random draws repeatable between runs.
		UnityEngine.Random.seed = 3;
		Texture2D grey = Flat(4, 4, new Color(0.5f, 0.5f, 0.5f, 1f));
		// For g of 128/255, about 0.502, want is (0.167 + 0.502) * 0.502, about 0.336.
		float g = grey.GetPixels()[0].r, want = (g * 0.333f + g) * g;
		Texture2D result = new NoisePhotoFilter().ExecuteImmediate(grey, new TextureInfo(4, 4));
		AllNear(new Color(want, want, want, 1f), result);
	}

	[Fact]
	public void GrayscaleGivesPureRedAndPureBlueTheSameGrey() {
		Texture2D result = new GrayscaleTextureWorker().ExecuteImmediate(Image(2, 1, (x, y) => x == 0 ? Color.red : Color.blue), new TextureInfo(2, 1));
		Color[] c = result.GetPixels();
		// Both pure red and pure blue must come out as 1/3 on every channel.
		Near(1f / 3f, 1f / 3f, 1f / 3f, c[0]);
		Assert.Equal(c[0], c[1]);
	}

	[Fact]
	public void HslHuePlus120TurnsRedGreen() {
		TextureInfo info = new TextureInfo(2, 2);
		// Hue is in degrees: shifting red by 120 lands on pure green.
		info.TargetHue = 120;
		AllNear(Color.green, new HSLTextureWorker().ExecuteImmediate(Flat(2, 2, Color.red), info));
	}

	[Fact]
	public void HslWithNoShiftKeepsYellow() {
		AllNear(new Color(1f, 1f, 0f, 1f), new HSLTextureWorker().ExecuteImmediate(Flat(2, 2, new Color(1f, 1f, 0f, 1f)), new TextureInfo(2, 2)));
	}

	[Fact]
	public void SolidifyFillsATransparentPixelFromItsNeighbours() {
		Texture2D image = Image(4, 4, (x, y) => x == 1 && y == 2 ? Color.clear : new Color(1f, 0.5f, 0f, 1f));
		Texture2D result = new SolidifyTextureWorker().ExecuteImmediate(image, new TextureInfo(4, 4));
		Assert.Equal((4, 4), (result.width, result.height));
		Color filled = result.GetPixels(1, 2, 1, 1)[0];
		Near(1f, 0.5f, 0f, filled);
		// The colour is filled in but alpha stays 0, while the opaque neighbour at (2,2) keeps
		// alpha 1.
		Assert.Equal(0f, filled.a);
		Assert.Equal(1f, result.GetPixels(2, 2, 1, 1)[0].a);
		// With no pixel to grow from, the job ends and keeps the image as it was.
		System.Threading.Tasks.Task<Texture2D> empty = System.Threading.Tasks.Task.Run(() => new SolidifyTextureWorker().ExecuteImmediate(Flat(4, 4, Color.clear), new TextureInfo(4, 4)));
		// Waiting at most five seconds makes a job that never ends fail the test rather than hang
		// it.
		Assert.True(empty.Wait(5000), "solidifying a transparent image does not end");
		AllNear(Color.clear, empty.Result);
	}

	[Fact]
	public void LanczosOneToOneKeepsARamp() {
		Texture2D ramp = Image(16, 4, (x, y) => new Color(x * 12 / 255f, 0.5f, 1f - x * 12 / 255f, 1f));
		Texture2D result = new LanczosTextureResizer().ExecuteImmediate(ramp, new TextureInfo(16, 4));
		Color[] before = ramp.GetPixels(), after = result.GetPixels();
		// Only columns 3 to 11 are compared, at least three pixels from each side edge; red climbs
		// 12/255 per column.
		for (int y = 0; y < 4; y++)
			for (int x = 3; x <= 11; x++) Near(before[y * 16 + x].r, before[y * 16 + x].g, before[y * 16 + x].b, after[y * 16 + x]);
	}

	[Fact]
	public void ResizerGivenMinusOneKeepsTheSourceSize() {
		// With TextureInfo.Empty() as the target, the output must keep the 6x5 source size and its
		// colour.
		Texture2D result = new LanczosTextureResizer().ExecuteImmediate(Flat(6, 5, Color.blue), TextureInfo.Empty());
		Assert.Equal((6, 5), (result.width, result.height));
		AllNear(Color.blue, result);
	}

	[Fact]
	public void LanczosHalvesAFlatImage() {
		Color c = new Color(0.2f, 0.4f, 0.6f, 1f);
		Texture2D result = new LanczosTextureResizer().ExecuteImmediate(Flat(8, 6, c), new TextureInfo(4, 3));
		Assert.Equal((4, 3), (result.width, result.height));
		AllNear(c, result);
	}

	[Fact]
	public void Hq2xDoublesKeepsAFlatImageFlatAndSmoothsAStep() {
		Color c = new Color(0.2f, 0.4f, 0.6f, 1f);
		// The output is 8x6 whatever target sizes are passed, here 4x3 and four 10s; the step case
		// below passes 0,0 and still doubles.
		Texture2D result = new HQ2XTextureResizer().ExecuteImmediate(Flat(4, 3, c), new TextureInfo(4, 3, 10, 10, 10, 10));
		Assert.Equal((8, 6), (result.width, result.height));
		AllNear(c, result);
		// White on and above the diagonal y = x, black below: black source pixel (2,1) has white to its left
		// and above, so the top-left pixel of its 2x2 block, (4,3), turns white and the rest stays black.
		Texture2D step = Image(4, 4, (x, y) => y >= x ? Color.white : Color.black);
		Color[] d = new HQ2XTextureResizer().ExecuteImmediate(step, new TextureInfo(0, 0)).GetPixels();
		Near(1f, 1f, 1f, d[3 * 8 + 4]);
		// Index 2*8+5 is output pixel (5,2), the lower-right pixel of the same block, which stays
		// black.
		Near(0f, 0f, 0f, d[2 * 8 + 5]);
	}

	[Fact]
	public void Hq4xQuadruplesAFlatImage() {
		Color c = new Color(0.2f, 0.4f, 0.6f, 1f);
		Texture2D result = new HQ4XTextureResizer().ExecuteImmediate(Flat(4, 3, c), new TextureInfo(4, 3));
		Assert.Equal((16, 12), (result.width, result.height));
		AllNear(c, result);
	}

	[Fact]
	public void Hq4xSmoothQuadruplesAFlatImage() {
		Color c = new Color(0.2f, 0.4f, 0.6f, 1f);
		Texture2D result = new HQ4XSmoothTextureResizer().ExecuteImmediate(Flat(4, 3, c), new TextureInfo(4, 3));
		Assert.Equal((16, 12), (result.width, result.height));
		AllNear(c, result);
	}

	[Fact]
	public void ArrayFormsResizeRawPixels() {
		UIntARGBColor px = new UIntARGBColor { Value = 0xFF336699 };
		UIntARGBColor[] source = new UIntARGBColor[4 * 3];
		for (int i = 0; i < source.Length; i++) source[i] = px;

		HQ2XTextureResizer hq = new HQ2XTextureResizer();
		hq.Begin(source, 4, 3, new TextureInfo(0, 0));
		// Update is called until it returns true, and only then does RawEnd give the result.
		while (!hq.Update()) { }
		UIntARGBColor[] doubled = hq.RawEnd();
		Assert.Equal(8 * 6, doubled.Length);
		Assert.All(doubled, p => Assert.Equal(px.Value, p.Value));

		LanczosTextureResizer lanczos = new LanczosTextureResizer();
		// The doubled 8x6 array is shrunk to the 2x3 given in TextureInfo, allowing one step of
		// error per channel from 0x33, 0x66 and 0x99.
		lanczos.Begin(doubled, 8, 6, new TextureInfo(2, 3));
		while (!lanczos.Update()) { }
		UIntARGBColor[] shrunk = lanczos.RawEnd();
		Assert.Equal(2 * 3, shrunk.Length);
		Assert.All(shrunk, p => Assert.True(Math.Abs((int)p.R - 0x33) <= 1 && Math.Abs((int)p.G - 0x66) <= 1 && Math.Abs((int)p.B - 0x99) <= 1 && p.A == 0xFF, p.ToString()));
	}

	[Fact]
	public void LanczosArrayFormKeepsAnOpaqueWhiteImageOpaqueAndWhite() {
		UIntARGBColor[] white = new UIntARGBColor[32 * 32];
		for (int i = 0; i < white.Length; i++) white[i] = new UIntARGBColor { Value = 0xFFFFFFFF };
		LanczosTextureResizer lanczos = new LanczosTextureResizer();
		lanczos.Begin(white, 32, 32, new TextureInfo(32, 32));
		while (!lanczos.Update()) { }
		// Exact equality: resampling a uniform opaque white image must neither darken it nor lose
		// alpha.
		Assert.All(lanczos.RawEnd(), p => Assert.Equal(0xFFFFFFFF, p.Value));
	}

	[Fact]
	public void ColourConversionsRoundTrip() {
		for (uint b = 0; b < 256; b++) {
			// Alpha falls as red rises, and green and blue step by 7 and 13 modulo 256, so the
			// channels carry different values and a swapped channel would show.
			UIntARGBColor c = new UIntARGBColor { A = 255 - b, R = b, G = (b * 7) & 255, B = (b * 13) & 255 };
			Assert.Equal(c.Value, ColorConverter.ColorToUIntARGBColor(ColorConverter.UIntARGBColorToColor(c)).Value);
			Assert.Equal(c.Value, ColorConverter.Float4ColorToUIntARGBColor(ColorConverter.UIntARGBColorToFloat4Color(c)).Value);
			byte[] argb = { (byte)c.A, (byte)c.R, (byte)c.G, (byte)c.B };
			Assert.Equal(argb, ColorTools.ColorToARGBBytes(ColorTools.ARGBBytesToColor(argb)));
		}
		AYUVColor red = ColorConverter.UIntARGBToAYUV(new UIntARGBColor { Value = 0xFFFF0000 });
		// Pure opaque red must convert to Y 76, U 85 and V 255, with alpha passed through.
		Assert.Equal((255u, 76u, 85u, 255u), (red.A, red.Y, red.U, red.V));
	}
}

/*
 * Runs the photo filter scene end to end: writes an opaque 8x8 mid-grey PNG to a fresh temp
 * folder, loads it by file URL through the scene's GUI, applies Sepia, then decodes a screenshot
 * and checks one pixel of each shown texture.
 */
using System;
using System.IO;
using System.Linq;
using StbImageSharp;
using StbImageWriteSharp;
using UnityEngine;
using Xunit;

public class TextureExampleTests : IDisposable {
	/// <summary>
	/// xUnit disposes the class after each test, so Player is reset even after a failed assertion.
	/// </summary>
	public void Dispose() { Player.Reset(); }

	[Fact]
	public void PhotoFilterLoadsAFileAndShowsItsSepiaCopy() {
		string dir = Path.Combine(Path.GetTempPath(), "texture-example-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		string image = Path.Combine(dir, "grey.png"), shot = Path.Combine(dir, "shot.png");
		byte[] grey = Enumerable.Repeat((byte)128, 8 * 8 * 4).ToArray();
		// Every fourth byte is alpha; setting it to 255 makes the pixels opaque.
		for (int i = 3; i < grey.Length; i += 4) grey[i] = 255;
		using (FileStream f = File.Create(image)) new ImageWriter().WritePng(grey, 8, 8, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, f);

		Player.RegisterScene("PhotoFilter", PhotoFilterScene.Build);
		Player.LoadScene("PhotoFilter");
		Player.Wait(0.2f);
		GUI.Type("file://" + image);
		Player.Frame();
		Assert.True(GUI.Click("LOAD"));
		Player.Frame();
		Assert.True(Player.WaitUntil(() => GUI.Describe().Contains("texture 8x8 at 0,40"), 5f));
		Assert.True(GUI.Click("Sepia"));
		Player.Frame();
		Assert.True(Player.WaitUntil(() => GUI.Describe().Contains("texture 8x8 at 512,70"), 5f));
		GUI.Shot(shot);

		ImageResult result = ImageResult.FromMemory(File.ReadAllBytes(shot), StbImageSharp.ColorComponents.RedGreenBlueAlpha);
		Directory.Delete(dir, true);
		Assert.Equal((16, 8), (result.Width, result.Height));
		byte[] d = result.Data;
		Assert.Equal(new byte[] { 128, 128, 128, 255 }, d.Take(4).ToArray());
		// The sepia copy on the right: red raised, blue lowered, green a little lower.
		int right = 12 * 4;
		// Mid-grey 128/255 plus the 0.191 red shift is about 0.693, near byte 177.
		Assert.InRange(d[right], 175, 179);
		Assert.InRange(d[right + 1], 112, 116);
		Assert.InRange(d[right + 2], 70, 74);
		Assert.Empty(Player.Errors);
	}
}

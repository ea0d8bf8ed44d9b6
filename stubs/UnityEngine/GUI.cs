// Stand-in for the engine's (Unity) immediate-mode GUI: records what OnGUI draws; the player clicks its buttons, types into its text field and saves its textures as a PNG.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using StbImageWriteSharp;

namespace UnityEngine {
	public static class GUI {
		class Drawn {
			public string kind, text;
			public Rect rect;
			public Texture texture;
		}

		// What OnGUI drew in the last frame; BeginFrame starts it afresh.
		static List<Drawn> drawn = new List<Drawn>();
		static int frame, clickFrame = -1, typeFrame = -1;
		static string click, typed;

		static GUI() { Player.ResetHooks.Add(() => { drawn.Clear(); clickFrame = typeFrame = -1; }); }

		// ---- What OnGUI calls ----

		public static void Label(Rect position, string text) {
			drawn.Add(new Drawn { kind = "label", text = text, rect = position });
		}
		public static void Label(Rect position, string text, GUIStyle style) { Label(position, text); }

		public static string TextField(Rect position, string text) {
			if (typeFrame == frame) {
				text = typed;
				typeFrame = -1;
			}
			drawn.Add(new Drawn { kind = "text field", text = text, rect = position });
			return text;
		}

		public static bool Button(Rect position, string text) {
			drawn.Add(new Drawn { kind = "button", text = text, rect = position });
			return clickFrame == frame && click == text;
		}

		public static void DrawTexture(Rect position, Texture image) {
			drawn.Add(new Drawn { kind = "texture", texture = image, rect = position });
		}

		// ---- The player's hooks ----

		public static void BeginFrame() {
			drawn.Clear();
			frame++;
		}

		// The button of that label, drawn last frame, returns true on the next pass.
		public static bool Click(string label) {
			if (!drawn.Any(d => d.kind == "button" && d.text == label)) return false;
			click = label;
			clickFrame = frame + 1;
			return true;
		}

		// The (first) text field drawn last frame gets the text on the next pass.
		public static void Type(string text) {
			typed = text;
			typeFrame = frame + 1;
		}

		public static IEnumerable<string> Describe() {
			foreach (Drawn d in drawn) {
				string what = d.kind == "texture" ? string.Format("texture {0}x{1}", d.texture.width, d.texture.height)
					: d.kind == "button" ? "button " + d.text : d.kind + " \"" + d.text + "\"";
				yield return string.Format(CultureInfo.InvariantCulture, "{0} at {1:F0},{2:F0}", what, d.rect.x, d.rect.y);
			}
		}

		// Saves the textures drawn last frame side by side, each at its own size, tops aligned.
		public static void Shot(string file) {
			Texture2D[] textures = drawn.Select(d => d.texture as Texture2D).Where(t => t != null).ToArray();
			if (textures.Length == 0) throw new InvalidOperationException("no texture drawn last frame");
			int width = textures.Sum(t => t.width), height = textures.Max(t => t.height), left = 0;
			byte[] png = new byte[width * height * 4];
			foreach (Texture2D t in textures) {
				Color[] pixels = t.GetPixels();
				for (int y = 0; y < t.height; y++) {
					for (int x = 0; x < t.width; x++) {
						Color c = pixels[(t.height - 1 - y) * t.width + x];
						int i = (y * width + left + x) * 4;
						png[i] = ToByte(c.r);
						png[i + 1] = ToByte(c.g);
						png[i + 2] = ToByte(c.b);
						png[i + 3] = ToByte(c.a);
					}
				}
				left += t.width;
			}
			using (FileStream stream = File.Create(file)) {
				new ImageWriter().WritePng(png, width, height, ColorComponents.RedGreenBlueAlpha, stream);
			}
		}

		static byte ToByte(float v) { return (byte)Math.Round(Math.Clamp(v, 0f, 1f) * 255f); }
	}
}

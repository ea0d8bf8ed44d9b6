// Stand-in for the engine's (Unity) Texture: the base of the textures, a size and a filter mode.
namespace UnityEngine {
	public enum FilterMode { Bilinear }

	public class Texture : Object {
		public int width { get; protected set; }
		public int height { get; protected set; }
		public FilterMode filterMode { get; set; }
	}
}

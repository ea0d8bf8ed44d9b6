using UnityEngine;

// The PhotoFilter scene: one object holding the texture library's example.
public static class PhotoFilterScene {
	public static void Build() {
		new GameObject("PhotoFilter").AddComponent<TTExample_RuntimePhotoFilter>();
	}
}

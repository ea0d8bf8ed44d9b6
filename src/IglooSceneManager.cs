using UnityEngine;

/// <summary>
/// World sizes of the screen and of the virtual screens, read from the main camera. The camera is
/// orthographic, so the screen's world height is twice its size and the width follows the screen's
/// shape; a virtual screen has the same world height and its own shape.
/// </summary>
public class IglooSceneManager {
	private static IglooSceneManager _current;

	public static IglooSceneManager Current {
		get {
			if (_current == null) {
				_current = new IglooSceneManager();
			}
			return _current;
		}
	}

	/// <summary>
	/// True once there is a main camera to read the sizes from.
	/// </summary>
	public bool ScreenDataUpdated {
		get {
			return Camera.main != null;
		}
	}

	public float GetScreenWorldHeight() {
		Camera camera = Camera.main;
		return 2f * (camera != null ? camera.orthographicSize : 5f);
	}

	public float GetScreenWorldWidth() {
		return GetScreenWorldHeight() * Screen.width / Screen.height;
	}

	public float GetVirtualScreenWorldWidth(VirtualScreenType type) {
		return GetScreenWorldHeight() * GetVirtualScreenAspect(type);
	}

	public float GetVirtualScreenWorldHeight(VirtualScreenType type) {
		return GetScreenWorldHeight();
	}

	/// <summary>
	/// Width over height of each virtual screen, in the pixels it is made for.
	/// </summary>
	public static float GetVirtualScreenAspect(VirtualScreenType type) {
		switch (type) {
		case VirtualScreenType.iPhone5:
			return 640f / 1136f;
		case VirtualScreenType.iPad:
			return 768f / 1024f;
		case VirtualScreenType.PC1280x800:
			return 1280f / 800f;
		default:
			return 1920f / 1080f;
		}
	}
}

using System;
using UnityEngine;

/// <summary>
/// What the app knows of itself: whether its init scene is loaded, and the screen and device it
/// runs on.
/// </summary>
public static class IglooAppManager {
	public const string InitSceneName = "GameBasics";

	/// <summary>
	/// True once the init scene is the loaded level; scenes loaded after it are added to it.
	/// </summary>
	public static bool IsLoaded {
		get {
			return Application.loadedLevelName == InitSceneName;
		}
	}

	/// <summary>
	/// The virtual screen whose shape is nearest the screen's.
	/// </summary>
	public static VirtualScreenType GetUsedVirtualScreenType() {
		float aspect = (float)Screen.width / Screen.height;
		VirtualScreenType best = VirtualScreenType.iPad;
		float bestDifference = float.MaxValue;
		foreach (VirtualScreenType type in Enum.GetValues(typeof(VirtualScreenType))) {
			float difference = Math.Abs(IglooSceneManager.GetVirtualScreenAspect(type) - aspect);
			if (difference < bestDifference) {
				best = type;
				bestDifference = difference;
			}
		}
		return best;
	}

	/// <summary>
	/// A phone when the long side is at least 1.5 times the short one, else a tablet; low
	/// resolution up to 480 pixels on the short side, medium up to 800, high above.
	/// </summary>
	public static DeviceType GetUsedDeviceType() {
		int shortSide = Math.Min(Screen.width, Screen.height);
		int longSide = Math.Max(Screen.width, Screen.height);
		bool phone = longSide >= shortSide * 1.5f;
		if (shortSide <= 480) {
			return phone ? DeviceType.PhoneLowRes : DeviceType.TabletLowRes;
		}
		if (shortSide <= 800) {
			return phone ? DeviceType.PhoneMediumRes : DeviceType.TabletMediumRes;
		}
		return phone ? DeviceType.PhoneHighRes : DeviceType.TabletHighRes;
	}

	/// <summary>
	/// Lets go of the texture a splash material loaded.
	/// </summary>
	public static void UnloadDynamicallyLoadedTextureForMaterial(Material material) {
		if (material != null) {
			material.mainTexture = null;
		}
	}

	/// <summary>
	/// Loads the init scene in place of everything; it loads its start scene itself.
	/// </summary>
	public static void ReloadSceneTogetherWithInitScene(string initSceneName) {
		Application.LoadLevel(initSceneName);
	}
}

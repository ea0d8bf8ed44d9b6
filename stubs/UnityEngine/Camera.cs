// Stand-in for the engine's (Unity) camera: orthographic, size 5, 640 x 960 pixels (the screen), looking along +z.
using System.Linq;

namespace UnityEngine {
	public class Camera : Behaviour {
		// The device's screen; a test may make it another device's (a reset gives this one back).
		public static int PixelWidth = 640, PixelHeight = 960;
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f, farClipPlane = 1000f;

		public static Camera main {
			get {
				var cams = Player.components.OfType<Camera>().Where(c => !c.destroyed && c.enabled && c.gameObject.activeInHierarchy).ToList();
				return cams.FirstOrDefault(c => c.tag == "MainCamera") ?? cams.FirstOrDefault();
			}
		}

		public int pixelWidth { get { return PixelWidth; } }
		public int pixelHeight { get { return PixelHeight; } }
		float UnitsPerPixel { get { return 2f * orthographicSize / PixelHeight; } }

		// A screen point (pixels, origin bottom left; z the distance in front) in the world.
		public Vector3 ScreenToWorldPoint(Vector3 s) {
			Vector3 local = new Vector3((s.x - PixelWidth / 2f) * UnitsPerPixel, (s.y - PixelHeight / 2f) * UnitsPerPixel, s.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 w) {
			Vector3 local = Quaternion.Inverse(transform.rotation) * (w - transform.position);
			return new Vector3(local.x / UnitsPerPixel + PixelWidth / 2f, local.y / UnitsPerPixel + PixelHeight / 2f, local.z);
		}

		public Ray ScreenPointToRay(Vector3 s) {
			return new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane)), transform.forward);
		}

		internal bool IsOnScreen(Vector3 s) { return s.x >= 0 && s.x <= PixelWidth && s.y >= 0 && s.y <= PixelHeight; }
	}
}

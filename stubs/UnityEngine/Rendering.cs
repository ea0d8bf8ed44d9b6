// Stand-in for the engine's (Unity) drawing and physics parts: kept as plain state, no rendering.
using System.Collections.Generic;

namespace UnityEngine {
	public class Renderer : Component {
		bool _enabled = true;
		Material[] _materials = new Material[] { null };

		public bool enabled { get { return _enabled; } set { _enabled = value; } }
		public Material sharedMaterial { get { return _materials[0]; } set { _materials[0] = value; } }
		/// <summary>
		/// Gives the same object as sharedMaterial, unlike Unity, where reading material gives this
		/// renderer its own copy of the shared material.
		/// </summary>
		public Material material { get { return _materials[0]; } set { _materials[0] = value; } }

		// A unit quad at the object's place, scaled as the object.
		public Bounds bounds { get { Vector3 s = transform.lossyScale; return new Bounds(transform.position, new Vector3(System.Math.Abs(s.x), System.Math.Abs(s.y), System.Math.Abs(s.z))); } }
	}

	public class MeshRenderer : Renderer { }

	public class Mesh : Object { }

	public class Shader : Object {
		/// <summary>
		/// Gives a new shader for any name, unlike Unity, which gives null when no shader has that
		/// name.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object {
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		public Shader shader;
		public Color color = Color.white;
		public int renderQueue = 2000;

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; color = source.color; renderQueue = source.renderQueue; textures = new Dictionary<string, Texture>(source.textures); }

		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public void SetTexture(string property, Texture texture) { textures[property] = texture; }
		public Texture GetTexture(string property) { Texture t; return textures.TryGetValue(property, out t) ? t : null; }
	}

	public class TextMesh : Component { }

	public abstract class Collider : Component {
		bool _enabled = true;
		public bool enabled { get { return _enabled; } set { _enabled = value; } }
		public abstract Bounds bounds { get; }

		/// <summary>
		/// Tests the axis-aligned bounds, so a rotated box is hit as its enclosing box, unlike
		/// Unity, which tests the collider's real shape.
		/// </summary>
		public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) {
			float d;
			hit = new RaycastHit();
			if (!bounds.IntersectRay(ray, out d) || d > maxDistance) return false;
			hit.point = ray.GetPoint(d);
			hit.distance = d;
			hit.collider = this;
			return true;
		}

		// The name of the object the collider belongs to, for the player's look.
		internal string OwnerName { get { return gameObject.name; } }
	}

	public class BoxCollider : Collider {
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		public override Bounds bounds {
			get {
				Vector3 s = Vector3.Scale(size, transform.lossyScale);
				return new Bounds(transform.TransformPoint(center), new Vector3(System.Math.Abs(s.x), System.Math.Abs(s.y), System.Math.Abs(s.z)));
			}
		}
	}

	public class ParticleSystem : Component {
		public void Emit(int count) { }
		public void Stop() { }
		public void Clear() { }
	}

	public static class Gizmos {
		public static Color color { get; set; }
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}

	public class GUIStyle { }

	public class AudioClip : Object {
		public float length = 1f;
		public static AudioClip Create(string name, float length) { return new AudioClip { name = name, length = length }; }
	}

	// Keeps what plays and for how long; no sound.
	public class AudioSource : Behaviour {
		float startedAt, pausedAt = -1f;
		bool playing;
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop, playOnAwake = true;

		public bool isPlaying { get { return playing && pausedAt < 0 && clip != null && (loop || Time.time - startedAt < clip.length); } }
		public float time {
			get { return clip == null ? 0 : (pausedAt >= 0 ? pausedAt : Time.time) - startedAt; }
			set { startedAt = Time.time - value; }
		}

		public void Play() { playing = true; startedAt = Time.time; pausedAt = -1f; }
		public void Pause() { if (playing && pausedAt < 0) pausedAt = Time.time; }
		public void Stop() { playing = false; pausedAt = -1f; }
	}
}

// Stand-in for the engine's (Unity) components: Component, Behaviour and the attributes the inspector reads.
using System;

namespace UnityEngine {
	public class Component : Object {
		internal GameObject go;
		internal bool awakened;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public Renderer renderer { get { return go.renderer; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		/// <summary>
		/// Any string is accepted as a tag in this stub, whereas Unity throws when the tag is not
		/// defined.
		/// </summary>
		public string tag { get { return go.tag; } set { go.tag = value; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
	}

	public class Behaviour : Component {
		internal bool enabledRaw = true;

		public bool enabled {
			get { return enabledRaw; }
			set {
				if (enabledRaw == value) return;
				enabledRaw = value;
				if (go != null && go.activeInHierarchy && awakened) Messages.Call(this, value ? "OnEnable" : "OnDisable", null, false);
			}
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }
}

// Stand-in for the engine's (Unity) GameObject: components, active state, tags and messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfRaw = true;
		internal bool wasActive;	// active in hierarchy as last seen by the enable/disable messages
		Transform _transform;

		/// <summary>
		/// A plain field takes any string here; Unity's tag setter throws for a tag that is not
		/// defined.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool activate) {
			this.name = name;
			_transform = new Transform();
			AttachRaw(_transform);
			Player.objects.Add(this);
			if (activate && !Player.building) wasActive = true;
		}

		public Transform transform { get { return _transform; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public bool activeSelf { get { return activeSelfRaw; } }
		public bool activeInHierarchy {
			get { return !destroyed && activeSelfRaw && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value) {
			activeSelfRaw = value;
			Player.RefreshActive(this);
		}

		public void SetActiveRecursively(bool value) {
			foreach (Transform t in _transform.Descendants(true)) t.gameObject.activeSelfRaw = value;
			Player.RefreshActive(this);
		}

		internal void AttachRaw(Component c) {
			c.go = this;
			components.Add(c);
			Player.components.Add(c);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) {
			Component c = (Component)Activator.CreateInstance(type, true);
			AttachRaw(c);
			if (!Player.building && activeInHierarchy) Player.Awaken(c);
			return c;
		}

		public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) {
			return _transform.Descendants(includeInactive).SelectMany(t => t.gameObject.components).Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
		}

		public void SendMessage(string method, SendMessageOptions options) { SendMessage(method, null, options); }
		public void SendMessage(string method, object value, SendMessageOptions options) {
			bool received = false;
			foreach (Component c in components.ToList()) {
				if (c is MonoBehaviour && !c.destroyed) received |= Messages.Call(c, method, value, true);
			}
			if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + method + " has no receiver!");
		}

		/// <summary>
		/// An undefined tag simply finds nothing in this stub, unlike Unity, which throws for a tag
		/// that is not defined.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) {
			return Player.objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
		}
	}
}

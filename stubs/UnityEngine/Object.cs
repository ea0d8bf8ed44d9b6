// Stand-in for the engine's (Unity) base object: names, destruction at the end of the frame, finding and cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		static int nextId = 1;
		internal int id = nextId++;
		internal bool destroyed;
		internal bool dontDestroyOnLoad;
		string _name = "";

		public virtual string name { get { return _name; } set { _name = value; } }

		public static bool operator ==(Object a, Object b) {
			bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : (o == null && destroyed); }
		public override int GetHashCode() { return id; }
		/// <summary>
		/// Gives the bare type name, as "Cube (GameObject)"; Unity's includes the namespace, as
		/// "Cube (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static void Destroy(Object o) { Destroy(o, 0f); }
		public static void Destroy(Object o, float delay) {
			if (o == null) return;
			Player.QueueDestroy(o, delay);
		}
		public static void DontDestroyOnLoad(Object o) {
			GameObject go = o as GameObject ?? (o as Component)?.gameObject;
			// A child object here marks its root to be kept, while Unity keeps only root objects
			// and warns when given a child.
			if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
		}

		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type type) {
			if (type == typeof(GameObject)) return Player.objects.Where(g => g.activeInHierarchy).ToArray();
			return Player.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components)
				.Where(c => type.IsInstanceOfType(c) && !c.destroyed && (!(c is Behaviour) || ((Behaviour)c).enabled)).ToArray();
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }

		/// <summary>
		/// A null original here throws a NullReferenceException from the CloneObject call, whereas
		/// Unity throws an ArgumentException.
		/// </summary>
		public static Object Instantiate(Object original) {
			if (original is GameObject) return Cloner.Clone((GameObject)original);
			if (original is Component) return Cloner.Clone(((Component)original).gameObject).GetComponent(original.GetType());
			return original.CloneObject();
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			Object clone = Instantiate(original);
			GameObject go = clone as GameObject ?? (clone as Component)?.gameObject;
			if (go != null) { go.transform.position = position; go.transform.rotation = rotation; }
			return clone;
		}
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		// Plain objects (materials, textures, ...) clone by copying their fields.
		protected virtual Object CloneObject() {
			// The copy keeps the original's name, while Unity's Instantiate appends "(Clone)" to
			// the name of any cloned object.
			Object o = (Object)MemberwiseClone();
			o.id = nextId++;
			return o;
		}

		// The part of Destroy that the object itself handles.
		internal virtual void OnDestroyed() { destroyed = true; }
	}

	// Copies a GameObject hierarchy: every component and its serialized fields; references into the hierarchy point at the copies.
	static class Cloner {
		public static GameObject Clone(GameObject original) {
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			bool wasBuilding = Player.building;
			GameObject root = CloneTree(original, null, map);
			foreach (var pair in map.ToList()) {
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields((Component)pair.Key, (Component)pair.Value, map);
			}
			root.transform.CopyLocal(original.transform);
			root.transform.SetParentRaw(null);
			if (!wasBuilding) Player.ActivateNew(root);
			return root;
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map) {
			GameObject go = new GameObject(src.name + (parent == null ? "(Clone)" : ""), false);
			go.tag = src.tag;
			go.layer = src.layer;
			go.activeSelfRaw = src.activeSelf;
			map[src] = go;
			map[src.transform] = go.transform;
			if (parent != null) go.transform.SetParentRaw(parent);
			go.transform.CopyLocal(src.transform);
			foreach (Component c in src.components) {
				if (c is Transform) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				go.AttachRaw(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.transform.children.ToList()) CloneTree(child.gameObject, go.transform, map);
			return go;
		}

		static void CopyFields(Component src, Component dst, Dictionary<object, object> map) {
			if (src is Behaviour) ((Behaviour)dst).enabledRaw = ((Behaviour)src).enabled;
			bool stub = src.GetType().Assembly == typeof(Object).Assembly;
			for (Type t = src.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType) {
				bool typeIsStub = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (!(typeIsStub || Serialization.IsSerialized(f))) continue;
					if (f.IsInitOnly && !typeIsStub) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map, typeIsStub));
				}
			}
		}

		static object CopyValue(object v, Dictionary<object, object> map, bool stub) {
			if (v == null) return null;
			object mapped;
			if (map.TryGetValue(v, out mapped)) return mapped;
			if (v is Object || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			// A public or SerializeField delegate field of a user type keeps the very same
			// delegate in the copy; Unity does not serialize delegates, so its clone would not get
			// it.
			if (v is Delegate) return stub ? RetargetDelegate((Delegate)v, map) : v;
			if (v is Array) {
				Array a = (Array)v;
				Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, stub), i);
				return copy;
			}
			if (v is IList && v.GetType().IsGenericType) {
				IList copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object o in (IList)v) copy.Add(CopyValue(o, map, stub));
				return copy;
			}
			if (v.GetType().IsDefined(typeof(SerializableAttribute), false) && v.GetType().IsClass && v.GetType().GetConstructor(Type.EmptyTypes) != null) {
				object copy = Activator.CreateInstance(v.GetType());
				for (Type t = v.GetType(); t != null && t != typeof(object); t = t.BaseType) {
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (Serialization.IsSerialized(f)) f.SetValue(copy, CopyValue(f.GetValue(v), map, stub));
					}
				}
				return copy;
			}
			return v;
		}

		// A stand-in's delegate aimed at an object of the cloned hierarchy is aimed at its copy.
		static Delegate RetargetDelegate(Delegate d, Dictionary<object, object> map) {
			Delegate result = null;
			foreach (Delegate part in d.GetInvocationList()) {
				object target;
				Delegate one = part;
				if (part.Target != null && map.TryGetValue(part.Target, out target)) one = Delegate.CreateDelegate(part.GetType(), target, part.Method);
				result = Delegate.Combine(result, one);
			}
			return result;
		}
	}

	static class Serialization {
		public static bool IsSerialized(FieldInfo f) {
			if (f.IsStatic || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}
	}
}

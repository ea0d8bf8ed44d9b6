// Stand-in for the engine's (Unity) MonoBehaviour: messages by name, coroutines and delayed calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class MonoBehaviour : Behaviour {
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine, null); }
		public Coroutine StartCoroutine(string method) { return StartCoroutine(method, null); }
		public Coroutine StartCoroutine(string method, object value) {
			MethodInfo m = Messages.Find(GetType(), method);
			if (m == null) { Debug.LogError("Coroutine '" + method + "' couldn't be started!"); return null; }
			IEnumerator routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { value });
			return Coroutines.Start(this, routine, method);
		}
		/// <summary>
		/// Only the string and IEnumerator overloads in this stub; Unity also has
		/// StopCoroutine(Coroutine).
		/// </summary>
		public void StopCoroutine(string method) { Coroutines.Stop(this, c => c.method == method); }
		public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, c => c.Holds(routine)); }
		public void StopAllCoroutines() { Coroutines.Stop(this, c => true); }

		/// <summary>
		/// Only Invoke in this stub; Unity's MonoBehaviour also has InvokeRepeating, CancelInvoke
		/// and IsInvoking.
		/// </summary>
		public void Invoke(string method, float time) { Player.invokes.Add(new Player.Invocation { owner = this, method = method, due = Time.time + time }); }
	}

	// Finds and calls a component's messages by name, at any visibility, in the class or its bases.
	static class Messages {
		static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

		public static MethodInfo Find(Type type, string name) {
			MethodInfo m;
			if (cache.TryGetValue((type, name), out m)) return m;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType) {
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			}
			cache[(type, name)] = m;
			return m;
		}

		// Calls the message; an exception is logged, as the engine does, and the frame goes on.
		public static bool Call(Component c, string name, object value, bool passValue) {
			MethodInfo m = Find(c.GetType(), name);
			if (m == null) return false;
			try {
				object[] args = m.GetParameters().Length == 0 ? null : new object[] { passValue ? value : null };
				object result = m.Invoke(m.IsStatic ? null : c, args);
				if (result is IEnumerator && c is MonoBehaviour) Coroutines.Start((MonoBehaviour)c, (IEnumerator)result, name);
			} catch (TargetInvocationException e) {
				Player.ReportException(e.InnerException ?? e);
			}
			return true;
		}
	}
}

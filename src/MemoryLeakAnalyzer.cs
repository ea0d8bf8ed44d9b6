using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Finds handlers left hanging on static events, which keep their objects alive.
/// </summary>
public static class MemoryLeakAnalyzer {
	/// <summary>
	/// Logs how many handlers hang on the static event eventName of type.
	/// </summary>
	public static void LogEventHandlerHooks(Type type, string eventName) {
		// A field-like event keeps its handlers in a field of the same name.
		FieldInfo field = type.GetField(eventName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
		if (field == null) {
			Debug.Log(type.Name + "." + eventName + ": no such static event");
			return;
		}
		Delegate handlers = field.GetValue(null) as Delegate;
		int count = handlers == null ? 0 : handlers.GetInvocationList().Length;
		Debug.Log(type.Name + "." + eventName + ": " + count + " handler(s)");
	}
}

using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs an action later as a coroutine on a host, so it dies with the host.
/// </summary>
public static class InvokeUtility {
	public static void RunActionDelayed(Action action, float seconds, MonoBehaviour host) {
		host.StartCoroutine(RunActionDelayedCR(action, seconds));
	}

	public static void RunActionDelayedOneFrame(Action action, MonoBehaviour host) {
		host.StartCoroutine(RunActionDelayedOneFrameCR(action));
	}

	private static IEnumerator RunActionDelayedCR(Action action, float seconds) {
		yield return new WaitForSeconds(seconds);
		action();
	}

	private static IEnumerator RunActionDelayedOneFrameCR(Action action) {
		yield return null;
		action();
	}
}

// Stand-in for the engine's (Unity) coroutines and the things they wait on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	/// <summary>
	/// Only isDone in this stub; Unity's AsyncOperation also has progress, priority,
	/// allowSceneActivation and a completed event.
	/// </summary>
	public class AsyncOperation : YieldInstruction {
		public bool isDone { get; internal set; }
	}

	// A yield that waits while keepWaiting is true (WWW is one).
	public abstract class CustomYieldInstruction : IEnumerator {
		public abstract bool keepWaiting { get; }
		object IEnumerator.Current { get { return null; } }
		bool IEnumerator.MoveNext() { return keepWaiting; }
		void IEnumerator.Reset() { }
	}

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal string method;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitingOn;
		internal float resumeAt;
		internal int yieldFrame;
		internal bool done;

		internal bool Holds(IEnumerator routine) { return stack.Contains(routine); }
	}

	static class Coroutines {
		internal static readonly List<Coroutine> running = new List<Coroutine>();

		public static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method) {
			Coroutine c = new Coroutine { owner = owner, method = method };
			if (routine == null) { c.done = true; return c; }
			c.stack.Push(routine);
			if (owner.destroyed || !owner.gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				c.done = true;
				return c;
			}
			running.Add(c);
			Step(c);
			return c;
		}

		public static void Stop(MonoBehaviour owner, Predicate<Coroutine> which) {
			foreach (Coroutine c in running.ToArray()) {
				if (c.owner == owner && which(c)) Finish(c);
			}
		}

		static void Finish(Coroutine c) {
			c.done = true;
			running.Remove(c);
		}

		// Runs the coroutine until it yields something to wait on.
		static void Step(Coroutine c) {
			while (!c.done) {
				IEnumerator top = c.stack.Peek();
				bool more;
				try {
					more = top.MoveNext();
				} catch (Exception e) {
					Player.ReportException(e);
					Finish(c);
					return;
				}
				if (!more) {
					c.stack.Pop();
					if (c.stack.Count == 0) { Finish(c); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator && !(y is CustomYieldInstruction)) { c.stack.Push((IEnumerator)y); continue; }
				c.waitingOn = y;
				c.yieldFrame = Player.frame;
				if (y is WaitForSeconds) c.resumeAt = Time.time + ((WaitForSeconds)y).seconds;
				return;
			}
		}

		static bool Ready(Coroutine c, bool endOfFrame) {
			object w = c.waitingOn;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || Player.frame <= c.yieldFrame) return false;
			if (w is WaitForSeconds) return Time.time >= c.resumeAt;
			if (w is Coroutine) return ((Coroutine)w).done;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			if (w is CustomYieldInstruction) return !((CustomYieldInstruction)w).keepWaiting;
			return true;
		}

		// Resumes the coroutines whose wait is over; those of inactive or destroyed objects end.
		public static void Resume(bool endOfFrame) {
			foreach (Coroutine c in running.ToArray()) {
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { Finish(c); continue; }
				if (Ready(c, endOfFrame)) Step(c);
			}
		}
	}
}

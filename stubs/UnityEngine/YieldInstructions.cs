// Stand-in for Unity's coroutine types: what a coroutine may yield, and the running coroutine itself.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	// Anything that a coroutine waits on until it is done (a download, say).
	public abstract class CustomYieldInstruction
	{
		public abstract bool keepWaiting { get; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly string methodName;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool finished;
		object waitingOn;
		int resumeFrame;
		float resumeTime;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.methodName = methodName;
			stack.Push(routine);
		}

		internal bool WaitsForEndOfFrame
		{
			get { return waitingOn is WaitForEndOfFrame; }
		}

		internal bool WaitsForFixedUpdate
		{
			get { return waitingOn is WaitForFixedUpdate; }
		}

		// Whether what it last yielded lets it go on now.
		internal bool Ready(bool endOfFrame, bool afterFixedUpdate)
		{
			if (waitingOn is WaitForEndOfFrame)
			{
				return endOfFrame;
			}
			if (waitingOn is WaitForFixedUpdate)
			{
				return afterFixedUpdate;
			}
			if (endOfFrame || afterFixedUpdate || Time.frameCount < resumeFrame)
			{
				return false;
			}
			Coroutine inner = waitingOn as Coroutine;
			if (inner != null)
			{
				return inner.finished;
			}
			CustomYieldInstruction custom = waitingOn as CustomYieldInstruction;
			if (custom != null)
			{
				return !custom.keepWaiting;
			}
			return Time.time >= resumeTime;
		}

		// Runs the routine up to its next yield; false once it has ended.
		internal void Step()
		{
			while (stack.Count > 0)
			{
				IEnumerator top = stack.Peek();
				bool more = top.MoveNext();
				// A routine that stops itself (its object deactivated, say) ends where it is.
				if (finished)
				{
					return;
				}
				if (!more)
				{
					stack.Pop();
					continue;
				}
				object yielded = top.Current;
				IEnumerator nested = yielded as IEnumerator;
				if (nested != null)
				{
					stack.Push(nested);
					continue;
				}
				waitingOn = yielded;
				resumeFrame = Time.frameCount + 1;
				WaitForSeconds wait = yielded as WaitForSeconds;
				resumeTime = wait == null ? 0f : Time.time + wait.seconds;
				return;
			}
			finished = true;
		}

		internal void Stop()
		{
			finished = true;
			stack.Clear();
		}
	}
}

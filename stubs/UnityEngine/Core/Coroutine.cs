// Stand-in for Unity's coroutine machinery: Coroutine, YieldInstruction, WaitForEndOfFrame, WaitForSeconds.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	/// <summary>Resumes the coroutine at the end of the frame.</summary>
	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	/// <summary>Resumes the coroutine once Time.time has advanced by the given seconds.</summary>
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	/// <summary>A running coroutine: a stack of iterators (a nested IEnumerator runs to completion first) and what it waits for.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		int resumeFrame;
		bool endOfFrame;
		float resumeTime;
		Func<bool> until;

		internal Coroutine()
		{
		}

		/// <summary>Whether the coroutine may go on in this phase of the current frame.</summary>
		internal bool Ready(bool endOfFramePhase)
		{
			return !done && endOfFrame == endOfFramePhase && Engine.frame >= resumeFrame && Time.time >= resumeTime && (until == null || until());
		}

		/// <summary>Runs the coroutine up to its next yield and records what it waits for.</summary>
		internal void Step()
		{
			while (!done)
			{
				if (owner.destroyed || !owner.gameObject.activeInHierarchy)
				{
					done = true;
					return;
				}
				IEnumerator top = stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					done = true;
					return;
				}
				if (!moved)
				{
					stack.Pop();
					done = stack.Count == 0;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested)
				{
					stack.Push(nested);
					continue;
				}
				endOfFrame = y is WaitForEndOfFrame;
				resumeFrame = Engine.frame + (Engine.inFrame && (!endOfFrame || Engine.endOfFramePhase) ? 1 : 0);
				resumeTime = y is WaitForSeconds w ? Time.time + w.seconds : 0f;
				until = null;
				if (y is Coroutine other)
					until = () => other.done;
				else if (y is AsyncOperation op)
					until = () => op.isDone;
				return;
			}
		}
	}
}

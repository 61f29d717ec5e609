// Stand-in for Unity's coroutine types: Coroutine, WaitForSeconds, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Waits the given number of seconds of scaled time.</summary>
	public sealed class WaitForSeconds
	{
		internal readonly float _seconds;
		public WaitForSeconds(float seconds) { _seconds = seconds; }
	}

	/// <summary>A background operation (here: a level load, or an unload that is done at once).</summary>
	public class AsyncOperation
	{
		internal bool _isDone;
		internal float _progress;
		public bool isDone { get { return _isDone; } }
		public float progress { get { return _progress; } }
		internal void Finish() { _isDone = true; _progress = 1f; }
	}

	/// <summary>A running coroutine: a stack of enumerators (a yielded IEnumerator runs to its end first)
	/// and what the top one waits for.</summary>
	public sealed class Coroutine
	{
		internal readonly MonoBehaviour _owner;
		private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
		private object _waitFor;
		private float _resumeAt;
		internal int _lastStepFrame = -1;
		internal bool _done;
		private List<Coroutine> _waiters;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			_owner = owner;
			_stack.Push(routine);
		}

		internal void Stop()
		{
			if (_done) return;
			_done = true;
			_stack.Clear();
			_owner._coroutines.Remove(this);
			// a coroutine that waits for this one goes on at once, in the same frame
			if (_waiters != null)
				foreach (Coroutine w in _waiters) if (!w._done && w._waitFor == this) w.Step();
		}

		/// <summary>Resumes the coroutine if what it waits for is over; runs to its next yield.</summary>
		internal void Step()
		{
			_lastStepFrame = Time.frameCount;
			while (!_done)
			{
				if (_waitFor != null)
				{
					if (_waitFor is WaitForSeconds && Time.time < _resumeAt) return;
					if (_waitFor is AsyncOperation op && !op.isDone) return;
					if (_waitFor is Coroutine co && !co._done)
					{
						if (co._waiters == null) co._waiters = new List<Coroutine>();
						if (!co._waiters.Contains(this)) co._waiters.Add(this);
						return;
					}
					_waitFor = null;
				}
				IEnumerator top = _stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop();
					return;
				}
				if (_done) return; // stopped from inside
				if (!moved)
				{
					_stack.Pop();
					if (_stack.Count == 0) { Stop(); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator inner) { _stack.Push(inner); continue; }
				if (y is WaitForSeconds w) { _waitFor = w; _resumeAt = Time.time + w._seconds; return; }
				if (y is Coroutine yc && !yc._done) { _waitFor = yc; continue; } // registers as a waiter above
				if (y is AsyncOperation) { _waitFor = y; return; }
				return; // null or anything else: wait one frame
			}
		}
	}
}

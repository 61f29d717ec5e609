// Stand-in for UnityEngine.MonoBehaviour: script component whose Unity messages (Awake, Start, Update, ...)
// are found by reflection and called by the frame loop; coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool _awoken, _onEnableCalled, _started;
		internal readonly List<Coroutine> _coroutines = new List<Coroutine>();
		internal readonly List<Lifecycle.PendingInvoke> _invokes = new List<Lifecycle.PendingInvoke>();

		/// <summary>Kept as plain state: there is no immediate-mode GUI here.</summary>
		public bool useGUILayout = true;

		internal override void OnEnabledChanged() { Lifecycle.Refresh(this); }

		// ---- coroutines ----
		public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutineInternal(routine, null); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Messages.FindMethod(GetType(), methodName);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started: no such method on " + GetType().Name);
				return null;
			}
			object r = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			return StartCoroutineInternal(r as IEnumerator, methodName);
		}

		private Coroutine StartCoroutineInternal(IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (!gameObject.activeInHierarchy || !IsAlive)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine, methodName);
			_coroutines.Add(c);
			c.Step(); // runs up to the first yield at once, as Unity does
			return c;
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in _coroutines.ToArray()) if (c._root == routine) c.Stop();
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in _coroutines.ToArray()) if (c._methodName == methodName) c.Stop();
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in _coroutines.ToArray()) c.Stop();
		}

		// ---- Invoke ----
		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1f); }

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			_invokes.Add(new Lifecycle.PendingInvoke { method = methodName, at = Time.time + time, repeat = repeatRate });
			Lifecycle.invokers.Add(this);
		}

		public void CancelInvoke() { _invokes.Clear(); }

		public void CancelInvoke(string methodName) { _invokes.RemoveAll(i => i.method == methodName); }

	}
}

// Stand-in for UnityEngine.MonoBehaviour: script component whose Unity messages (Awake, Start, Update, ...)
// are found by reflection and called by the frame loop; coroutines.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool _awoken, _onEnableCalled, _started;
		internal readonly List<Coroutine> _coroutines = new List<Coroutine>();

		/// <summary>Kept as plain state: there is no immediate-mode GUI here.</summary>
		public bool useGUILayout = true;

		internal override void OnEnabledChanged() { Lifecycle.Refresh(this); }

		// ---- coroutines ----
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) return null;
			if (!gameObject.activeInHierarchy || !IsAlive)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine);
			_coroutines.Add(c);
			c.Step(); // runs up to the first yield at once, as Unity does
			return c;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in _coroutines.ToArray()) c.Stop();
		}

		/// <summary>Calls the named method of this script after the given seconds.</summary>
		public void Invoke(string methodName, float time)
		{
			StartCoroutine(InvokeAfter(methodName, time));
		}

		private IEnumerator InvokeAfter(string methodName, float time)
		{
			yield return new WaitForSeconds(time);
			Lifecycle.Call(this, methodName);
		}
	}
}

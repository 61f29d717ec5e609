// Part of the engine stand-in: the live objects of the running scene, destruction at the end of the frame and
// level loading. Not a Unity type.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Scene
	{
		/// <summary>Every GameObject in the scene (not assets), in creation order.</summary>
		internal static readonly List<GameObject> objects = new List<GameObject>();
		private static readonly List<KeyValuePair<Object, float>> _pendingDestroy = new List<KeyValuePair<Object, float>>();

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
				if (go && go.transform.parent == null) DestroyNow(go);
			objects.Clear();
			_pendingDestroy.Clear();
		}

		/// <summary>A scene object put under an asset (a prefab being built) becomes part of that asset.</summary>
		internal static void OnReparented(GameObject go, GameObject newParent)
		{
			if (newParent == null || !newParent._isAsset || go._isAsset) return;
			foreach (GameObject g in go.EnumerateTree(true))
			{
				g._isAsset = true;
				objects.Remove(g);
			}
		}

		/// <summary>Live objects of a type in the scene: GameObjects or components, on objects active in the hierarchy.</summary>
		internal static List<Object> FindAll(Type type, bool includeInactive)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in objects.ToArray())
			{
				if (!go || (!includeInactive && !go.activeInHierarchy)) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go._components)
					if (c && type.IsInstanceOfType(c)) found.Add(c);
			}
			return found;
		}

		/// <summary>An array whose element type is the asked type, so callers can cast it (e.g. to BaseActor[]).</summary>
		internal static Object[] TypedArray(List<Object> items, Type type)
		{
			Object[] array = typeof(Object).IsAssignableFrom(type) ? (Object[])Array.CreateInstance(type, items.Count) : new Object[items.Count];
			for (int i = 0; i < items.Count; i++) array[i] = items[i];
			return array;
		}

		internal static List<MonoBehaviour> AllBehaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
				foreach (Component c in go._components)
					if (c is MonoBehaviour mb && !mb._destroyed) list.Add(mb);
			return list;
		}

		// ---- destruction ----
		internal static void QueueDestroy(Object obj, float delay)
		{
			GameObject asAsset = obj as GameObject ?? (obj as Component)?._gameObject;
			if (asAsset != null && asAsset._isAsset)
			{
				Debug.LogError("Destroying assets is not permitted (" + obj.name + ")");
				return;
			}
			_pendingDestroy.Add(new KeyValuePair<Object, float>(obj, delay > 0f ? Time.time + delay : float.NegativeInfinity));
		}

		/// <summary>Destroys what is due: at the end of the frame, or once its delay has run out.</summary>
		internal static void ProcessDestroys()
		{
			List<Object> due = new List<Object>();
			_pendingDestroy.RemoveAll(p =>
			{
				if (!p.Key) return true;
				if (p.Value > Time.time) return false;
				due.Add(p.Key);
				return true;
			});
			foreach (Object o in due) DestroyNow(o);
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj) return;
			if (obj is GameObject go)
			{
				List<GameObject> tree = new List<GameObject>(go.EnumerateTree(true));
				foreach (GameObject g in tree)
					foreach (Component c in g._components.ToArray()) Teardown(c);
				// lists are cleared before the flags are set: a destroyed object equals null, and so every other destroyed one
				Transform p = go._transform._parent;
				if (p != null) p._children.Remove(go._transform);
				go._transform._parent = null;
				foreach (GameObject g in tree)
				{
					objects.Remove(g);
					foreach (Component c in g._components) c._destroyed = true;
					g._destroyed = true;
				}
			}
			else if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed.");
			}
			else if (obj is Component comp)
			{
				Teardown(comp);
				comp._gameObject?._components.Remove(comp);
				comp._destroyed = true;
			}
			else obj._destroyed = true;
		}

		private static void Teardown(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || mb._destroyed) return;
			if (mb._onEnableCalled)
			{
				mb._onEnableCalled = false;
				Lifecycle.Call(mb, "OnDisable");
			}
			mb.StopAllCoroutines();
			if (mb._awoken) Lifecycle.Call(mb, "OnDestroy");
		}

		// ---- levels ----
		internal sealed class SceneEntry
		{
			public int index;
			public string name;
			public Action build;
		}

		internal static readonly List<SceneEntry> registered = new List<SceneEntry>();
		private static readonly List<KeyValuePair<SceneEntry, AsyncOperation>> _pendingLoads = new List<KeyValuePair<SceneEntry, AsyncOperation>>();

		internal static bool isLoading { get { return _pendingLoads.Count > 0; } }

		internal static AsyncOperation QueueLoad(int index, string name)
		{
			SceneEntry e = registered.Find(s => name != null ? s.name == name : s.index == index);
			if (e == null)
			{
				Debug.LogWarning("Level " + (name ?? index.ToString()) + " is not registered: loading an empty scene");
				e = new SceneEntry { index = name != null ? -1 : index, name = name ?? "" };
			}
			AsyncOperation op = new AsyncOperation();
			_pendingLoads.Add(new KeyValuePair<SceneEntry, AsyncOperation>(e, op));
			return op;
		}

		internal static void ClearLoads() { _pendingLoads.Clear(); }

		/// <summary>Runs the level loads asked for during the frame.</summary>
		internal static void ProcessLoads()
		{
			while (_pendingLoads.Count > 0)
			{
				KeyValuePair<SceneEntry, AsyncOperation> load = _pendingLoads[0];
				_pendingLoads.RemoveAt(0);
				LoadNow(load.Key);
				load.Value.Finish();
			}
		}

		private static void LoadNow(SceneEntry e)
		{
			foreach (GameObject go in objects.ToArray())
				if (go && go._transform._parent == null && !go._dontDestroy) DestroyNow(go);
			_pendingDestroy.RemoveAll(p => !p.Key);
			Application._loadedLevel = e.index;
			Application._loadedLevelName = e.name;
			Time._levelLoadTime = Time.time;
			if (e.build != null) EngineLoop.Build(e.build);
			foreach (MonoBehaviour mb in AllBehaviours())
				if (mb && mb.gameObject.activeInHierarchy) Lifecycle.Call(mb, "OnLevelWasLoaded", e.index, true);
		}
	}
}

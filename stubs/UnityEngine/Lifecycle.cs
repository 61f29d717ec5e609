// Part of the engine stand-in: finds Unity messages (Awake, Update, ...) by reflection and calls them as Unity
// does; SendMessage dispatch. Not a Unity type.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Lifecycle
	{
		private static int _deferDepth;
		private static readonly List<Component> _deferred = new List<Component>();

		/// <summary>Holds back Awake/OnEnable while a scene or clone is being put together, so fields are set first.</summary>
		internal static void BeginDefer() { _deferDepth++; }

		internal static void EndDefer()
		{
			if (--_deferDepth > 0) return;
			while (_deferred.Count > 0)
			{
				Component[] list = _deferred.ToArray();
				_deferred.Clear();
				foreach (Component c in list) Refresh(c);
			}
		}

		internal static void Reset() { _deferDepth = 0; _deferred.Clear(); }

		/// <summary>Brings one component's Awake/OnEnable/OnDisable state in line with its object's state.</summary>
		internal static void Refresh(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || mb._destroyed) return;
			GameObject go = mb._gameObject;
			if (_deferDepth > 0 && !go._destroyed) { _deferred.Add(c); return; }
			if (go.activeInHierarchy && !mb._awoken)
			{
				mb._awoken = true;
				Call(mb, "Awake");
				if (mb._destroyed) return;
			}
			bool run = go.activeInHierarchy && mb.enabled && !mb._destroyed;
			if (run && !mb._onEnableCalled)
			{
				mb._onEnableCalled = true;
				Call(mb, "OnEnable");
			}
			else if (!run && mb._onEnableCalled)
			{
				mb._onEnableCalled = false;
				Call(mb, "OnDisable");
			}
			if (!go.activeInHierarchy && mb._coroutines.Count > 0) mb.StopAllCoroutines();
		}

		internal static void RefreshTree(GameObject root)
		{
			foreach (GameObject go in root.EnumerateTree(true))
				foreach (Component c in go._components.ToArray()) Refresh(c);
		}

		// ---- reflection ----
		private static readonly Dictionary<(Type, string), MethodInfo[]> _methods = new Dictionary<(Type, string), MethodInfo[]>();

		/// <summary>All methods of that name (any visibility) on the type and its bases, most derived first.</summary>
		internal static MethodInfo[] FindMethods(Type type, string name)
		{
			if (_methods.TryGetValue((type, name), out MethodInfo[] found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsAbstract && !m.ContainsGenericParameters && m.GetParameters().Length <= 1
						&& !list.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition() && SameParams(x, m)))
						list.Add(m);
			found = list.ToArray();
			_methods[(type, name)] = found;
			return found;
		}

		private static bool SameParams(MethodInfo a, MethodInfo b)
		{
			ParameterInfo[] pa = a.GetParameters(), pb = b.GetParameters();
			return pa.Length == pb.Length && (pa.Length == 0 || pa[0].ParameterType == pb[0].ParameterType);
		}

		/// <summary>The method a message with this value goes to: one taking the value if there is one, else one without parameters.</summary>
		internal static MethodInfo Pick(MethodInfo[] methods, object value, bool hasValue)
		{
			MethodInfo noArg = null, withArg = null;
			foreach (MethodInfo m in methods)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0) { if (noArg == null) noArg = m; continue; }
				Type pt = ps[0].ParameterType;
				bool accepts = value == null ? !pt.IsValueType || Nullable.GetUnderlyingType(pt) != null : pt.IsInstanceOfType(value);
				if (hasValue && accepts && withArg == null) withArg = m;
			}
			return withArg ?? noArg;
		}

		/// <summary>Calls a Unity message on a behaviour if it declares it; an exception is logged and the frame goes on.</summary>
		internal static void Call(MonoBehaviour mb, string name, object arg = null, bool hasArg = false)
		{
			MethodInfo m = Pick(FindMethods(mb.GetType(), name), arg, hasArg);
			if (m != null) Invoke(mb, m, arg);
		}

		internal static void Invoke(MonoBehaviour mb, MethodInfo m, object arg)
		{
			try
			{
				m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}

	/// <summary>SendMessage: calls the named method on every MonoBehaviour of the object.</summary>
	internal static class Messages
	{
		internal static void Send(GameObject go, string methodName, object value, bool hasValue, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in go._components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || !mb) continue;
				MethodInfo m = Lifecycle.Pick(Lifecycle.FindMethods(mb.GetType(), methodName), value, hasValue);
				if (m == null) continue;
				received = true;
				Lifecycle.Invoke(mb, m, value);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}
}

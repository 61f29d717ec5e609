// Stand-in for UnityEngine.Object: the base of every engine object (name, Instantiate, Destroy, lookups,
// Unity's "destroyed equals null" comparison).
using System;

namespace UnityEngine
{
	public class Object
	{
		private string _name;
		internal bool _destroyed;

		public string name
		{
			get { return GetNameInternal(); }
			set { SetNameInternal(value); }
		}

		/// <summary>
		/// Nothing here checks for a destroyed object, so its name is still returned; in Unity,
		/// reading the name of a destroyed object throws a MissingReferenceException.
		/// </summary>
		internal virtual string GetNameInternal() { return _name ?? ""; }
		internal virtual void SetNameInternal(string value) { _name = value; }

		/// <summary>True while the object has not been destroyed (what Unity's null check tests).</summary>
		internal virtual bool IsAlive { get { return !_destroyed; } }

		public override bool Equals(object other) { return other is Object o ? this == o : (other == null && !IsAlive); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || !a.IsAlive;
			bool bNull = ReferenceEquals(b, null) || !b.IsAlive;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && o.IsAlive; }

		// ---- Instantiate ----
		public static Object Instantiate(Object original)
		{
			return Cloner.Clone(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Clone(original, position, rotation);
		}

		// ---- Destroy ----
		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (!obj) return;
			Scene.QueueDestroy(obj, t);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			if (!target) return;
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject._dontDestroy = true; // other objects are assets: loads keep them anyway
		}

		// ---- lookups ----
		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in Scene.FindAll(type, false)) return o;
			return null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return Scene.TypedArray(Scene.FindAll(type, false), type);
		}
	}
}

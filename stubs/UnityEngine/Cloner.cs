// Part of the engine stand-in: what Object.Instantiate does. Copies a GameObject tree with its components'
// fields, pointing references into the copied tree at the copies (the game instantiates only GameObjects).
// Not a Unity type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		private static readonly object Skip = new object();
		private static readonly MethodInfo _memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			// A null original logs an error and gives null here, whereas Unity throws an
			// ArgumentException with this message.
			if (!original)
			{
				Debug.LogError("The Object you want to instantiate is null.");
				return null;
			}
			GameObject srcGo = original as GameObject;
			// Anything but a GameObject is refused with null, unlike Unity, which copies a
			// component's whole GameObject and returns the copied component.
			if (srcGo == null)
			{
				Debug.LogError("Instantiate copies GameObjects only, not " + original.GetType().Name);
				return null;
			}

			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = CopyTree(srcGo, null, map);
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
				if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);

			root.name = srcGo.name + "(Clone)";
			Transform rt = root._transform;
			if (position.HasValue) rt.localPosition = position.Value; else rt.localPosition = srcGo._transform.position;
			if (rotation.HasValue) rt.localRotation = rotation.Value; else rt.localRotation = srcGo._transform.rotation;

			Lifecycle.BeginDefer();
			try
			{
				foreach (GameObject g in root.EnumerateTree(true))
				{
					g._isAsset = false;
					Scene.Register(g);
					foreach (Component c in g._components) Lifecycle.Refresh(c);
				}
			}
			finally { Lifecycle.EndDefer(); }
			return root;
		}

		private static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(src.name, true);
			map[src] = go;
			map[src._transform] = go._transform;
			go.layer = src.layer;
			go.tag = src.tag;
			go._activeSelf = src._activeSelf;
			Transform t = go._transform, st = src._transform;
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			if (parent != null) { t._parent = parent; parent._children.Add(t); }
			foreach (Component c in src._components)
			{
				if (c is Transform || !c) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy._gameObject = go;
				go._components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in st._children) CopyTree(child._gameObject, t, map);
			return go;
		}

		/// <summary>Fields of engine components are copied whole; fields of game scripts as Unity serializes
		/// them (public or [SerializeField], not [NonSerialized], of a type Unity can store); the rest keep their
		/// initial values.</summary>
		private static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
		{
			if (src is Behaviour sb) ((Behaviour)dst).enabledRaw = sb.enabled;
			for (Type t = src.GetType(); t != typeof(Behaviour) && t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v;
					if (engine) v = DeepCopy(f.GetValue(src), map);
					else if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly) v = SerializedCopy(f.GetValue(src), f.FieldType, map, 0);
					else continue;
					if (v != Skip) f.SetValue(dst, v);
				}
			}
		}

		private static object SerializedCopy(object v, Type type, Dictionary<object, object> map, int depth)
		{
			// A null field of a serializable class type stays null in the copy, while Unity's
			// serializer, which has no null for such classes, gives a new instance.
			if (v == null) return typeof(Object).IsAssignableFrom(type) || Serializable(type) ? null : Skip;
			if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
			Type vt = v.GetType();
			if (vt.IsPrimitive || vt.IsEnum || v is string || vt.IsValueType) return v;
			if (depth > 7 || !Serializable(vt)) return Skip;
			if (v is Array arr)
			{
				Array copy = Array.CreateInstance(vt.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++)
				{
					object e = SerializedCopy(arr.GetValue(i), vt.GetElementType(), map, depth + 1);
					copy.SetValue(e == Skip ? null : e, i);
				}
				return copy;
			}
			if (v is IList list && vt.IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(vt);
				foreach (object e in list)
				{
					object ce = SerializedCopy(e, vt.GetGenericArguments()[0], map, depth + 1);
					copy.Add(ce == Skip ? null : ce);
				}
				return copy;
			}
			object obj = RuntimeHelpers.GetUninitializedObject(vt);
			for (Type t = vt; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object fv = f.GetValue(v);
					// Fields of a nested serialized object that are not public, or are
					// [NonSerialized], take the source's value without a deep copy. So a private
					// [SerializeField] object is shared rather than copied, and a skipped field is
					// not reset; Unity carries over only serialized fields.
					object c = f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute), false) ? SerializedCopy(fv, f.FieldType, map, depth + 1) : fv;
					f.SetValue(obj, c == Skip ? fv : c);
				}
			return obj;
		}

		/// <summary>Types Unity stores: primitives, strings, enums, structs, engine objects, arrays and lists of
		/// those, and classes marked [Serializable] (not dictionaries or delegates).</summary>
		private static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (t.IsGenericType || typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract) return false;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		/// <summary>Copies plain state whole (a copy of each class instance met), keeping engine objects that lie
		/// outside the copied tree and dropping delegates.</summary>
		private static object DeepCopy(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
			Type vt = v.GetType();
			if (vt.IsPrimitive || vt.IsEnum || v is string || v is Type) return v;
			if (v is Delegate) return null;
			if (!vt.IsValueType && map.TryGetValue(v, out object done)) return done;
			if (v is Array arr)
			{
				Array copy = (Array)arr.Clone();
				map[v] = copy;
				if (!vt.GetElementType().IsPrimitive)
					for (int i = 0; i < arr.Length && arr.Rank == 1; i++) copy.SetValue(DeepCopy(arr.GetValue(i), map), i);
				return copy;
			}
			object obj = _memberwiseClone.Invoke(v, null);
			if (!vt.IsValueType) map[v] = obj;
			for (Type t = vt; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.FieldType.IsPrimitive || f.FieldType.IsEnum) continue;
					f.SetValue(obj, DeepCopy(f.GetValue(v), map));
				}
			return obj;
		}
	}
}

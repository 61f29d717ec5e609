// Stand-in for UnityEngine.GameObject: a named, layered, activatable node that carries components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal Transform _transform;
		internal bool _activeSelf = true;
		internal bool _dontDestroy;
		/// <summary>Asset (a registered prefab or a Resources placeholder): not in the scene, gets no callbacks.</summary>
		internal bool _isAsset;

		/// <summary>
		/// A plain field: any number is kept here, unlike Unity, which logs an error and refuses a
		/// layer outside 0 to 31.
		/// </summary>
		public int layer;
		/// <summary>
		/// A plain field: any string is taken here, unlike Unity, which throws when the tag is not
		/// defined in the project.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, false) { }

		internal GameObject(string name, bool asAsset)
		{
			this.name = name;
			_isAsset = asAsset;
			_transform = new Transform();
			_transform._gameObject = this;
			_components.Add(_transform);
			if (!asAsset) Scene.Register(this);
		}

		public Transform transform { get { return _transform; } }

		/// <summary>The object itself.</summary>
		public GameObject gameObject { get { return this; } }

		// Unity 4 shortcuts to a component of the object (null when it has none).
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		public bool activeSelf { get { return _activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (_isAsset || _destroyed) return false;
				for (Transform t = _transform; t != null; t = t._parent)
					if (!t._gameObject._activeSelf) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			_activeSelf = value;
			Lifecycle.RefreshTree(this);
		}

		// ---- components ----
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform) || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
			{
				Debug.LogError("AddComponent: cannot add " + componentType);
				return null;
			}
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (req.type != null && GetComponent(req.type) == null) AddComponent(req.type);
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c._gameObject = this;
			_components.Add(c);
			Lifecycle.Refresh(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in _components)
				if (c is T t && c.IsAlive) return t;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in _components)
				if (type.IsInstanceOfType(c) && c.IsAlive) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in _components)
				if (c is T t && c.IsAlive) list.Add(t);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			foreach (GameObject go in EnumerateTree(false))
			{
				T t = go.GetComponent<T>();
				if (t != null) return t;
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			foreach (GameObject go in EnumerateTree(includeInactive))
				list.AddRange(go.GetComponents<T>());
			return list.ToArray();
		}

		/// <summary>This object and its descendants, depth first; inactive ones only if asked (the start
		/// object is always included, as Unity does).</summary>
		internal IEnumerable<GameObject> EnumerateTree(bool includeInactive)
		{
			yield return this;
			foreach (Transform child in _transform._children.ToArray())
			{
				if (!includeInactive && !child._gameObject._activeSelf) continue;
				foreach (GameObject go in child._gameObject.EnumerateTree(includeInactive)) yield return go;
			}
		}

		// ---- messages ----
		public void SendMessage(string methodName) { Messages.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { Messages.Send(this, methodName, null, false, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Messages.Send(this, methodName, value, true, options); }
	}
}

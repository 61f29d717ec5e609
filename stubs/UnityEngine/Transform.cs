// Stand-in for UnityEngine.Transform: parent-child tree with local/world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();
		private Vector3 _localPosition;
		private Quaternion _localRotation = new Quaternion(0f, 0f, 0f, 1f);
		private Vector3 _localScale = new Vector3(1f, 1f, 1f);

		internal Transform() { }

		public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
		public Quaternion localRotation { get { return _localRotation; } set { _localRotation = Norm(value); } }
		public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }

		public Vector3 position
		{
			get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
			set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
			set { _localRotation = Norm(_parent == null ? value : Quaternion.Inverse(_parent.rotation) * value); }
		}

		/// <summary>
		/// lossyScale here is the per-axis product of the parents' local scales and ignores their
		/// rotation, unlike Unity, which derives it from the world matrix, so a rotated parent with
		/// non-uniform scale gives other values there.
		/// </summary>
		public Vector3 lossyScale
		{
			get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		/// <summary>Local point to world point (scale, then rotation, then translation, up the parents).</summary>
		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 w = _localRotation * Vector3.Scale(_localScale, p) + _localPosition;
			return _parent == null ? w : _parent.TransformPoint(w);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (_parent != null) p = _parent.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(_localRotation) * (p - _localPosition);
			return new Vector3(Div(v.x, _localScale.x), Div(v.y, _localScale.y), Div(v.z, _localScale.z));
		}

		// ---- hierarchy ----
		public Transform parent
		{
			get { return _parent; }
			set { SetParent(value, true); }
		}

		internal void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (newParent == _parent) return;
			for (Transform t = newParent; t != null; t = t._parent)
				if (t == this) { Debug.LogError("SetParent: a transform cannot be parented under itself"); return; }
			Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
			if (_parent != null) _parent._children.Remove(this);
			_parent = newParent;
			if (newParent != null) newParent._children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				if (newParent != null)
				{
					Vector3 ps = newParent.lossyScale;
					_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
				}
				else _localScale = scale;
			}
			Scene.OnReparented(_gameObject, newParent != null ? newParent._gameObject : null);
			Lifecycle.RefreshTree(_gameObject);
		}

		public Transform root
		{
			get { Transform t = this; while (t._parent != null) t = t._parent; return t; }
		}

		public int childCount { get { return _children.Count; } }

		/// <summary>
		/// An index outside 0 to childCount - 1 throws the List's ArgumentOutOfRangeException in
		/// this stub, unlike Unity, which throws a UnityException saying the child is out of
		/// bounds.
		/// </summary>
		public Transform GetChild(int index) { return _children[index]; }

		/// <summary>Child by name, or by path "a/b/c" down the tree.</summary>
		public Transform FindChild(string name)
		{
			Transform cur = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (Transform c in cur._children)
					if (c._gameObject.name == part) { next = c; break; }
				if (next == null) return null;
				cur = next;
			}
			return cur;
		}

		public IEnumerator GetEnumerator() { return _children.ToArray().GetEnumerator(); }

		// ---- movement ----
		public void Rotate(Vector3 eulerAngles) { localRotation = _localRotation * Quaternion.Euler(eulerAngles); }

		public void Rotate(Vector3 axis, float angle) { localRotation = _localRotation * AxisAngle(axis, angle); }

		private static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		private static Quaternion Norm(Quaternion q)
		{
			float n = (float)System.Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			if (n < 1e-8f) return new Quaternion(0f, 0f, 0f, 1f);
			return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
		}

		private static Quaternion AxisAngle(Vector3 axis, float degrees)
		{
			Vector3 n = axis.normalized;
			double half = degrees * System.Math.PI / 360.0;
			float s = (float)System.Math.Sin(half);
			return new Quaternion(n.x * s, n.y * s, n.z * s, (float)System.Math.Cos(half));
		}
	}
}

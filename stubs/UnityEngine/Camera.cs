// Stand-in for UnityEngine.Camera: holds its settings and projects points with a real pinhole (or orthographic)
// projection from its transform. Nothing is rendered.
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		/// <summary>Vertical view angle, in degrees, of a perspective camera (Unity's default).</summary>
		private const float FieldOfView = 60f;

		private float _aspect = -1f;

		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float depth;
		public int cullingMask = -1;
		/// <summary>Normalized viewport rectangle (0..1 of the screen or target texture).</summary>
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public RenderTexture targetTexture;

		/// <summary>The first enabled camera (on an active object) tagged MainCamera, else the first enabled camera.</summary>
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Object o in FindObjectsOfType(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (!c.enabled) continue;
					if (c.gameObject.tag == "MainCamera") return c;
					if (first == null) first = c;
				}
				return first;
			}
		}

		public int pixelWidth { get { return Math.Max(1, (int)Math.Round(TargetWidth * rect.width)); } }
		public int pixelHeight { get { return Math.Max(1, (int)Math.Round(TargetHeight * rect.height)); } }

		/// <summary>Width over height; follows the pixel size unless set.</summary>
		public float aspect
		{
			get { return _aspect > 0f ? _aspect : (float)pixelWidth / pixelHeight; }
			set { _aspect = value; }
		}

		private float TargetWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		private float TargetHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

		/// <summary>Half extents of the view at one unit of depth (perspective) or in world units (orthographic).</summary>
		private Vector2 HalfExtents
		{
			get
			{
				float h = orthographic ? orthographicSize : (float)Math.Tan(FieldOfView * 0.5f * Mathf.Deg2Rad);
				return new Vector2(h * aspect, h);
			}
		}

		/// <summary>x, y in 0..1 across the camera's view; z is the distance in front of the camera.</summary>
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 e = HalfExtents;
			float d = orthographic ? 1f : p.z;
			if (d == 0f) d = 1e-6f;
			return new Vector3(0.5f + 0.5f * p.x / (d * e.x), 0.5f + 0.5f * p.y / (d * e.y), p.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector2 e = HalfExtents;
			float d = orthographic ? 1f : position.z;
			Vector3 p = new Vector3((position.x - 0.5f) * 2f * e.x * d, (position.y - 0.5f) * 2f * e.y * d, position.z);
			return transform.position + transform.rotation * p;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(rect.x * TargetWidth + v.x * pixelWidth, rect.y * TargetHeight + v.y * pixelHeight, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewport(position));
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 v = ScreenToViewport(position);
			Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			if (orthographic) return new Ray(near, transform.forward);
			return new Ray(near, near - transform.position);
		}

		private Vector3 ScreenToViewport(Vector3 p)
		{
			return new Vector3((p.x - rect.x * TargetWidth) / pixelWidth, (p.y - rect.y * TargetHeight) / pixelHeight, p.z);
		}
	}
}

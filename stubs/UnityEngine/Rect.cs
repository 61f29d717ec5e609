// Stand-in for UnityEngine.Rect and RectOffset: a 2D rectangle (x, y, width, height) and edge paddings.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	[Serializable]
	public class RectOffset
	{
		public int left, right, top, bottom;

		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }
	}
}

// Replaces NGUI's NGUITools for this project (NGUI itself is not here): the few static helpers that the
// game's scripts call, written from those calls.
using UnityEngine;

public static class NGUITools
{
	/// <summary>Volume of interface sounds, 0..1. The audio options set it.</summary>
	public static float soundVolume = 1f;

	/// <summary>Random whole number between min and max, both ends included.</summary>
	public static int RandomRange(int min, int max)
	{
		if (min == max) return min;
		if (min > max) { int t = min; min = max; max = t; }
		return Random.Range(min, max + 1);
	}

	/// <summary>The colour as six hex digits RRGGBB, the form used inside "[RRGGBB]" text colour tags.</summary>
	public static string EncodeColor(Color c)
	{
		return Channel(c.r) + Channel(c.g) + Channel(c.b);
	}

	static string Channel(float v)
	{
		return Mathf.RoundToInt(Mathf.Clamp01(v) * 255f).ToString("X2");
	}

	/// <summary>The first component of type T on the object or on one of its parents, or null.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.gameObject.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	/// <summary>True when the object exists and is active in the hierarchy.</summary>
	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}
}

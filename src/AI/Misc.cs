/*
 * IsZero treats any value within 0.0001 of zero, of either sign, as zero.
 */
using UnityEngine;

namespace AI
{
	public static class Misc
	{
		public static bool IsZero (float x)
		{
			return  Mathf.Abs(x) <= 0.0001f;
		}
	}
}

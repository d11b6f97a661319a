// Stand-in for Unity, which can't be had here: only the members the module calls.
using System;

namespace UnityEngine
{
	public class MonoBehaviour
	{
	}

	public static class Mathf
	{
		public static float Clamp(float value, float min, float max)
		{
			return Math.Max (min, Math.Min (max, value));
		}

		public static float Lerp(float a, float b, float t)
		{
			return a + (b - a) * Clamp (t, 0f, 1f);
		}
	}

	public static class Time
	{
		public static float deltaTime = 0.02f;
	}
}

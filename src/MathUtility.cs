using UnityEngine;

/// <summary>
/// Easing curves for values animated over time.
/// </summary>
public static class MathUtility
{
	/// <summary>
	/// Cubic ease-in-out from a_start by a_delta over a_duration, at time a_time.
	/// </summary>
	public static float EaseInOutCubic(float a_time, float a_start, float a_delta, float a_duration)
	{
		float t = a_time / (a_duration / 2.0f);
		if (t < 1.0f)
		{
			return a_delta / 2.0f * t * t * t + a_start;
		}
		t -= 2.0f;
		return a_delta / 2.0f * (t * t * t + 2.0f) + a_start;
	}

	public static Vector3 EaseInOutCubic(float a_time, Vector3 a_start, Vector3 a_delta, float a_duration)
	{
		return new Vector3(EaseInOutCubic(a_time, a_start.x, a_delta.x, a_duration),
		                   EaseInOutCubic(a_time, a_start.y, a_delta.y, a_duration),
		                   EaseInOutCubic(a_time, a_start.z, a_delta.z, a_duration));
	}
}

// Engine stand-in: Mathf, the engine's float math helpers.
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Infinity = float.PositiveInfinity;
		public const float NegativeInfinity = float.NegativeInfinity;
		public const float Deg2Rad = PI / 180.0f;
		public const float Rad2Deg = 180.0f / PI;
		public static readonly float Epsilon = float.Epsilon;

		public static float Sin(float a_f) { return (float)Math.Sin(a_f); }
		public static float Cos(float a_f) { return (float)Math.Cos(a_f); }
		public static float Tan(float a_f) { return (float)Math.Tan(a_f); }
		public static float Asin(float a_f) { return (float)Math.Asin(a_f); }
		public static float Acos(float a_f) { return (float)Math.Acos(a_f); }
		public static float Atan(float a_f) { return (float)Math.Atan(a_f); }
		public static float Atan2(float a_y, float a_x) { return (float)Math.Atan2(a_y, a_x); }
		public static float Sqrt(float a_f) { return (float)Math.Sqrt(a_f); }
		public static float Abs(float a_f) { return Math.Abs(a_f); }
		public static int Abs(int a_value) { return Math.Abs(a_value); }
		public static float Pow(float a_f, float a_p) { return (float)Math.Pow(a_f, a_p); }
		public static float Exp(float a_power) { return (float)Math.Exp(a_power); }
		public static float Log(float a_f) { return (float)Math.Log(a_f); }
		public static float Log(float a_f, float a_p) { return (float)Math.Log(a_f, a_p); }
		public static float Log10(float a_f) { return (float)Math.Log10(a_f); }
		public static float Ceil(float a_f) { return (float)Math.Ceiling(a_f); }
		public static float Floor(float a_f) { return (float)Math.Floor(a_f); }
		public static float Round(float a_f) { return (float)Math.Round(a_f, MidpointRounding.ToEven); }
		public static int CeilToInt(float a_f) { return (int)Math.Ceiling(a_f); }
		public static int FloorToInt(float a_f) { return (int)Math.Floor(a_f); }
		public static int RoundToInt(float a_f) { return (int)Math.Round(a_f, MidpointRounding.ToEven); }
		public static float Sign(float a_f) { return a_f >= 0.0f ? 1.0f : -1.0f; }

		public static float Min(float a_a, float a_b) { return a_a < a_b ? a_a : a_b; }
		public static int Min(int a_a, int a_b) { return a_a < a_b ? a_a : a_b; }
		public static float Max(float a_a, float a_b) { return a_a > a_b ? a_a : a_b; }
		public static int Max(int a_a, int a_b) { return a_a > a_b ? a_a : a_b; }

		public static float Min(params float[] a_values)
		{
			if (a_values.Length == 0) { return 0; }
			float result = a_values[0];
			foreach (float value in a_values) { if (value < result) { result = value; } }
			return result;
		}

		public static int Min(params int[] a_values)
		{
			if (a_values.Length == 0) { return 0; }
			int result = a_values[0];
			foreach (int value in a_values) { if (value < result) { result = value; } }
			return result;
		}

		public static float Max(params float[] a_values)
		{
			if (a_values.Length == 0) { return 0; }
			float result = a_values[0];
			foreach (float value in a_values) { if (value > result) { result = value; } }
			return result;
		}

		public static int Max(params int[] a_values)
		{
			if (a_values.Length == 0) { return 0; }
			int result = a_values[0];
			foreach (int value in a_values) { if (value > result) { result = value; } }
			return result;
		}

		public static float Clamp(float a_value, float a_min, float a_max)
		{
			return a_value < a_min ? a_min : (a_value > a_max ? a_max : a_value);
		}

		public static int Clamp(int a_value, int a_min, int a_max)
		{
			return a_value < a_min ? a_min : (a_value > a_max ? a_max : a_value);
		}

		public static float Clamp01(float a_value)
		{
			return Clamp(a_value, 0.0f, 1.0f);
		}

		public static float Lerp(float a_a, float a_b, float a_t)
		{
			return a_a + (a_b - a_a) * Clamp01(a_t);
		}

		public static float LerpUnclamped(float a_a, float a_b, float a_t)
		{
			return a_a + (a_b - a_a) * a_t;
		}

		public static float InverseLerp(float a_a, float a_b, float a_value)
		{
			return a_a != a_b ? Clamp01((a_value - a_a) / (a_b - a_a)) : 0.0f;
		}

		public static float LerpAngle(float a_a, float a_b, float a_t)
		{
			float delta = Repeat(a_b - a_a, 360.0f);
			if (delta > 180.0f) { delta -= 360.0f; }
			return a_a + delta * Clamp01(a_t);
		}

		public static float MoveTowards(float a_current, float a_target, float a_maxDelta)
		{
			if (Abs(a_target - a_current) <= a_maxDelta) { return a_target; }
			return a_current + Sign(a_target - a_current) * a_maxDelta;
		}

		public static float SmoothStep(float a_from, float a_to, float a_t)
		{
			a_t = Clamp01(a_t);
			a_t = -2.0f * a_t * a_t * a_t + 3.0f * a_t * a_t;
			return a_to * a_t + a_from * (1.0f - a_t);
		}

		public static float Repeat(float a_t, float a_length)
		{
			return Clamp(a_t - Floor(a_t / a_length) * a_length, 0.0f, a_length);
		}

		public static float PingPong(float a_t, float a_length)
		{
			a_t = Repeat(a_t, a_length * 2.0f);
			return a_length - Abs(a_t - a_length);
		}

		public static float DeltaAngle(float a_current, float a_target)
		{
			float delta = Repeat(a_target - a_current, 360.0f);
			return delta > 180.0f ? delta - 360.0f : delta;
		}

		public static bool Approximately(float a_a, float a_b)
		{
			return Abs(a_b - a_a) < Max(1E-06f * Max(Abs(a_a), Abs(a_b)), Epsilon * 8.0f);
		}

		public static bool IsPowerOfTwo(int a_value)
		{
			return a_value > 0 && (a_value & (a_value - 1)) == 0;
		}

		public static int NextPowerOfTwo(int a_value)
		{
			int result = 1;
			while (result < a_value) { result <<= 1; }
			return result;
		}
	}
}

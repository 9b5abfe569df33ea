// Engine stand-in: Mathf, the engine's float math helpers.
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180.0f;
		public const float Rad2Deg = 180.0f / PI;
		public static readonly float Epsilon = float.Epsilon;

		public static float Sin(float a_f) { return (float)Math.Sin(a_f); }
		public static float Cos(float a_f) { return (float)Math.Cos(a_f); }
		public static float Asin(float a_f) { return (float)Math.Asin(a_f); }
		public static float Atan2(float a_y, float a_x) { return (float)Math.Atan2(a_y, a_x); }
		public static float Sqrt(float a_f) { return (float)Math.Sqrt(a_f); }
		public static float Abs(float a_f) { return Math.Abs(a_f); }
		public static int Abs(int a_value) { return Math.Abs(a_value); }
		public static float Floor(float a_f) { return (float)Math.Floor(a_f); }
		public static float Round(float a_f) { return (float)Math.Round(a_f, MidpointRounding.ToEven); }
		public static int CeilToInt(float a_f) { return (int)Math.Ceiling(a_f); }
		public static int RoundToInt(float a_f) { return (int)Math.Round(a_f, MidpointRounding.ToEven); }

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

		public static float Max(params float[] a_values)
		{
			if (a_values.Length == 0) { return 0; }
			float result = a_values[0];
			foreach (float value in a_values) { if (value > result) { result = value; } }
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

		public static float SmoothStep(float a_from, float a_to, float a_t)
		{
			a_t = Clamp01(a_t);
			a_t = -2.0f * a_t * a_t * a_t + 3.0f * a_t * a_t;
			return a_to * a_t + a_from * (1.0f - a_t);
		}

		public static bool Approximately(float a_a, float a_b)
		{
			return Abs(a_b - a_a) < Max(1E-06f * Max(Abs(a_a), Abs(a_b)), Epsilon * 8.0f);
		}
	}
}

// Engine stand-in: Vector2, Vector3 and Vector4 with the engine's operators and conversions.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Vector2 : IEquatable<Vector2>
	{
		public float x;
		public float y;

		public Vector2(float a_x, float a_y)
		{
			x = a_x;
			y = a_y;
		}

		public float this[int a_index]
		{
			get { return a_index == 0 ? x : (a_index == 1 ? y : throw new IndexOutOfRangeException()); }
			set { if (a_index == 0) { x = value; } else if (a_index == 1) { y = value; } else { throw new IndexOutOfRangeException(); } }
		}

		public static Vector2 zero { get { return new Vector2(0, 0); } }
		public static Vector2 one { get { return new Vector2(1, 1); } }

		public float magnitude { get { return Mathf.Sqrt(x * x + y * y); } }

		public static Vector2 Scale(Vector2 a_a, Vector2 a_b) { return new Vector2(a_a.x * a_b.x, a_a.y * a_b.y); }
		public static float Distance(Vector2 a_a, Vector2 a_b) { return (a_a - a_b).magnitude; }

		public static Vector2 operator +(Vector2 a_a, Vector2 a_b) { return new Vector2(a_a.x + a_b.x, a_a.y + a_b.y); }
		public static Vector2 operator -(Vector2 a_a, Vector2 a_b) { return new Vector2(a_a.x - a_b.x, a_a.y - a_b.y); }
		public static Vector2 operator /(Vector2 a_a, float a_d) { return new Vector2(a_a.x / a_d, a_a.y / a_d); }
		public static implicit operator Vector2(Vector3 a_v) { return new Vector2(a_v.x, a_v.y); }
		public static implicit operator Vector3(Vector2 a_v) { return new Vector3(a_v.x, a_v.y, 0); }

		/// <summary>
		/// Equality is exact per component, as in Unity's Equals; Unity's == operator, which
		/// tolerates tiny differences, has no counterpart here, so comparisons go through Equals.
		/// </summary>
		public bool Equals(Vector2 a_other) { return x.Equals(a_other.x) && y.Equals(a_other.y); }
		public override bool Equals(object a_other) { return a_other is Vector2 && Equals((Vector2)a_other); }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }
		public override string ToString() { return string.Format("({0:F1}, {1:F1})", x, y); }
	}

	[Serializable]
	public struct Vector3 : IEquatable<Vector3>
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float a_x, float a_y, float a_z)
		{
			x = a_x;
			y = a_y;
			z = a_z;
		}

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 back { get { return new Vector3(0, 0, -1); } }

		public static Vector3 Scale(Vector3 a_a, Vector3 a_b) { return new Vector3(a_a.x * a_b.x, a_a.y * a_b.y, a_a.z * a_b.z); }
		public static Vector3 Lerp(Vector3 a_a, Vector3 a_b, float a_t) { a_t = Mathf.Clamp01(a_t); return a_a + (a_b - a_a) * a_t; }

		public static Vector3 operator +(Vector3 a_a, Vector3 a_b) { return new Vector3(a_a.x + a_b.x, a_a.y + a_b.y, a_a.z + a_b.z); }
		public static Vector3 operator -(Vector3 a_a, Vector3 a_b) { return new Vector3(a_a.x - a_b.x, a_a.y - a_b.y, a_a.z - a_b.z); }
		public static Vector3 operator *(Vector3 a_a, float a_d) { return new Vector3(a_a.x * a_d, a_a.y * a_d, a_a.z * a_d); }
		public static Vector3 operator *(float a_d, Vector3 a_a) { return new Vector3(a_a.x * a_d, a_a.y * a_d, a_a.z * a_d); }

		public bool Equals(Vector3 a_other) { return x.Equals(a_other.x) && y.Equals(a_other.y) && z.Equals(a_other.z); }
		public override bool Equals(object a_other) { return a_other is Vector3 && Equals((Vector3)a_other); }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }
		public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z); }
	}

	[Serializable]
	public struct Vector4 : IEquatable<Vector4>
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Vector4(float a_x, float a_y, float a_z, float a_w)
		{
			x = a_x;
			y = a_y;
			z = a_z;
			w = a_w;
		}

		public static implicit operator Vector3(Vector4 a_v) { return new Vector3(a_v.x, a_v.y, a_v.z); }
		public static implicit operator Vector4(Vector2 a_v) { return new Vector4(a_v.x, a_v.y, 0, 0); }

		public bool Equals(Vector4 a_other) { return x.Equals(a_other.x) && y.Equals(a_other.y) && z.Equals(a_other.z) && w.Equals(a_other.w); }
		public override bool Equals(object a_other) { return a_other is Vector4 && Equals((Vector4)a_other); }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }
		public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w); }
	}
}

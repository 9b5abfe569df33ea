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
		public static Vector2 up { get { return new Vector2(0, 1); } }
		public static Vector2 down { get { return new Vector2(0, -1); } }
		public static Vector2 left { get { return new Vector2(-1, 0); } }
		public static Vector2 right { get { return new Vector2(1, 0); } }

		public float magnitude { get { return Mathf.Sqrt(x * x + y * y); } }
		public float sqrMagnitude { get { return x * x + y * y; } }

		public Vector2 normalized
		{
			get
			{
				float length = magnitude;
				return length > 1E-05f ? this / length : zero;
			}
		}

		public void Set(float a_x, float a_y)
		{
			x = a_x;
			y = a_y;
		}

		public void Normalize()
		{
			this = normalized;
		}

		public void Scale(Vector2 a_scale)
		{
			x *= a_scale.x;
			y *= a_scale.y;
		}

		public static Vector2 Scale(Vector2 a_a, Vector2 a_b) { return new Vector2(a_a.x * a_b.x, a_a.y * a_b.y); }
		public static float Dot(Vector2 a_a, Vector2 a_b) { return a_a.x * a_b.x + a_a.y * a_b.y; }
		public static float Distance(Vector2 a_a, Vector2 a_b) { return (a_a - a_b).magnitude; }
		public static Vector2 Lerp(Vector2 a_a, Vector2 a_b, float a_t) { a_t = Mathf.Clamp01(a_t); return a_a + (a_b - a_a) * a_t; }
		public static Vector2 LerpUnclamped(Vector2 a_a, Vector2 a_b, float a_t) { return a_a + (a_b - a_a) * a_t; }
		public static Vector2 Min(Vector2 a_a, Vector2 a_b) { return new Vector2(Mathf.Min(a_a.x, a_b.x), Mathf.Min(a_a.y, a_b.y)); }
		public static Vector2 Max(Vector2 a_a, Vector2 a_b) { return new Vector2(Mathf.Max(a_a.x, a_b.x), Mathf.Max(a_a.y, a_b.y)); }
		public static float Angle(Vector2 a_from, Vector2 a_to) { return Mathf.Acos(Mathf.Clamp(Dot(a_from.normalized, a_to.normalized), -1f, 1f)) * Mathf.Rad2Deg; }

		public static Vector2 MoveTowards(Vector2 a_current, Vector2 a_target, float a_maxDistanceDelta)
		{
			Vector2 delta = a_target - a_current;
			float length = delta.magnitude;
			return length <= a_maxDistanceDelta || length == 0 ? a_target : a_current + delta / length * a_maxDistanceDelta;
		}

		public static Vector2 operator +(Vector2 a_a, Vector2 a_b) { return new Vector2(a_a.x + a_b.x, a_a.y + a_b.y); }
		public static Vector2 operator -(Vector2 a_a, Vector2 a_b) { return new Vector2(a_a.x - a_b.x, a_a.y - a_b.y); }
		public static Vector2 operator -(Vector2 a_a) { return new Vector2(-a_a.x, -a_a.y); }
		public static Vector2 operator *(Vector2 a_a, float a_d) { return new Vector2(a_a.x * a_d, a_a.y * a_d); }
		public static Vector2 operator *(float a_d, Vector2 a_a) { return new Vector2(a_a.x * a_d, a_a.y * a_d); }
		public static Vector2 operator *(Vector2 a_a, Vector2 a_b) { return new Vector2(a_a.x * a_b.x, a_a.y * a_b.y); }
		public static Vector2 operator /(Vector2 a_a, float a_d) { return new Vector2(a_a.x / a_d, a_a.y / a_d); }
		public static bool operator ==(Vector2 a_a, Vector2 a_b) { return (a_a - a_b).sqrMagnitude < 9.99999944E-11f; }
		public static bool operator !=(Vector2 a_a, Vector2 a_b) { return !(a_a == a_b); }
		public static implicit operator Vector2(Vector3 a_v) { return new Vector2(a_v.x, a_v.y); }
		public static implicit operator Vector3(Vector2 a_v) { return new Vector3(a_v.x, a_v.y, 0); }

		public bool Equals(Vector2 a_other) { return x.Equals(a_other.x) && y.Equals(a_other.y); }
		public override bool Equals(object a_other) { return a_other is Vector2 && Equals((Vector2)a_other); }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }
		public override string ToString() { return string.Format("({0:F1}, {1:F1})", x, y); }
		public string ToString(string a_format) { return "(" + x.ToString(a_format) + ", " + y.ToString(a_format) + ")"; }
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

		public Vector3(float a_x, float a_y)
		{
			x = a_x;
			y = a_y;
			z = 0;
		}

		public float this[int a_index]
		{
			get
			{
				switch (a_index)
				{
					case 0: return x;
					case 1: return y;
					case 2: return z;
					default: throw new IndexOutOfRangeException();
				}
			}
			set
			{
				switch (a_index)
				{
					case 0: x = value; break;
					case 1: y = value; break;
					case 2: z = value; break;
					default: throw new IndexOutOfRangeException();
				}
			}
		}

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 down { get { return new Vector3(0, -1, 0); } }
		public static Vector3 left { get { return new Vector3(-1, 0, 0); } }
		public static Vector3 right { get { return new Vector3(1, 0, 0); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
		public static Vector3 back { get { return new Vector3(0, 0, -1); } }

		public float magnitude { get { return Mathf.Sqrt(x * x + y * y + z * z); } }
		public float sqrMagnitude { get { return x * x + y * y + z * z; } }

		public Vector3 normalized
		{
			get
			{
				float length = magnitude;
				return length > 1E-05f ? this / length : zero;
			}
		}

		public void Set(float a_x, float a_y, float a_z)
		{
			x = a_x;
			y = a_y;
			z = a_z;
		}

		public void Normalize()
		{
			this = normalized;
		}

		public void Scale(Vector3 a_scale)
		{
			x *= a_scale.x;
			y *= a_scale.y;
			z *= a_scale.z;
		}

		public static Vector3 Scale(Vector3 a_a, Vector3 a_b) { return new Vector3(a_a.x * a_b.x, a_a.y * a_b.y, a_a.z * a_b.z); }
		public static float Dot(Vector3 a_a, Vector3 a_b) { return a_a.x * a_b.x + a_a.y * a_b.y + a_a.z * a_b.z; }
		public static Vector3 Cross(Vector3 a_a, Vector3 a_b) { return new Vector3(a_a.y * a_b.z - a_a.z * a_b.y, a_a.z * a_b.x - a_a.x * a_b.z, a_a.x * a_b.y - a_a.y * a_b.x); }
		public static float Distance(Vector3 a_a, Vector3 a_b) { return (a_a - a_b).magnitude; }
		public static float Magnitude(Vector3 a_v) { return a_v.magnitude; }
		public static Vector3 Normalize(Vector3 a_v) { return a_v.normalized; }
		public static Vector3 Lerp(Vector3 a_a, Vector3 a_b, float a_t) { a_t = Mathf.Clamp01(a_t); return a_a + (a_b - a_a) * a_t; }
		public static Vector3 LerpUnclamped(Vector3 a_a, Vector3 a_b, float a_t) { return a_a + (a_b - a_a) * a_t; }
		public static Vector3 Min(Vector3 a_a, Vector3 a_b) { return new Vector3(Mathf.Min(a_a.x, a_b.x), Mathf.Min(a_a.y, a_b.y), Mathf.Min(a_a.z, a_b.z)); }
		public static Vector3 Max(Vector3 a_a, Vector3 a_b) { return new Vector3(Mathf.Max(a_a.x, a_b.x), Mathf.Max(a_a.y, a_b.y), Mathf.Max(a_a.z, a_b.z)); }
		public static float Angle(Vector3 a_from, Vector3 a_to) { return Mathf.Acos(Mathf.Clamp(Dot(a_from.normalized, a_to.normalized), -1f, 1f)) * Mathf.Rad2Deg; }
		public static Vector3 Project(Vector3 a_v, Vector3 a_onNormal) { float sqr = Dot(a_onNormal, a_onNormal); return sqr < Mathf.Epsilon ? zero : a_onNormal * Dot(a_v, a_onNormal) / sqr; }

		public static Vector3 MoveTowards(Vector3 a_current, Vector3 a_target, float a_maxDistanceDelta)
		{
			Vector3 delta = a_target - a_current;
			float length = delta.magnitude;
			return length <= a_maxDistanceDelta || length == 0 ? a_target : a_current + delta / length * a_maxDistanceDelta;
		}

		public static Vector3 Slerp(Vector3 a_a, Vector3 a_b, float a_t)
		{
			a_t = Mathf.Clamp01(a_t);
			float lengthA = a_a.magnitude;
			float lengthB = a_b.magnitude;
			float angle = Mathf.Acos(Mathf.Clamp(Dot(a_a.normalized, a_b.normalized), -1f, 1f));
			if (angle < 1E-05f)
			{
				return Lerp(a_a, a_b, a_t);
			}
			float sin = Mathf.Sin(angle);
			Vector3 direction = a_a.normalized * (Mathf.Sin((1 - a_t) * angle) / sin) + a_b.normalized * (Mathf.Sin(a_t * angle) / sin);
			return direction * Mathf.Lerp(lengthA, lengthB, a_t);
		}

		public static Vector3 SmoothDamp(Vector3 a_current, Vector3 a_target, ref Vector3 a_velocity, float a_smoothTime)
		{
			a_smoothTime = Mathf.Max(0.0001f, a_smoothTime);
			float omega = 2f / a_smoothTime;
			float x = omega * Time.deltaTime;
			float exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
			Vector3 change = a_current - a_target;
			Vector3 temp = (a_velocity + change * omega) * Time.deltaTime;
			a_velocity = (a_velocity - temp * omega) * exp;
			return a_target + (change + temp) * exp;
		}

		public static Vector3 operator +(Vector3 a_a, Vector3 a_b) { return new Vector3(a_a.x + a_b.x, a_a.y + a_b.y, a_a.z + a_b.z); }
		public static Vector3 operator -(Vector3 a_a, Vector3 a_b) { return new Vector3(a_a.x - a_b.x, a_a.y - a_b.y, a_a.z - a_b.z); }
		public static Vector3 operator -(Vector3 a_a) { return new Vector3(-a_a.x, -a_a.y, -a_a.z); }
		public static Vector3 operator *(Vector3 a_a, float a_d) { return new Vector3(a_a.x * a_d, a_a.y * a_d, a_a.z * a_d); }
		public static Vector3 operator *(float a_d, Vector3 a_a) { return new Vector3(a_a.x * a_d, a_a.y * a_d, a_a.z * a_d); }
		public static Vector3 operator /(Vector3 a_a, float a_d) { return new Vector3(a_a.x / a_d, a_a.y / a_d, a_a.z / a_d); }
		public static bool operator ==(Vector3 a_a, Vector3 a_b) { return (a_a - a_b).sqrMagnitude < 9.99999944E-11f; }
		public static bool operator !=(Vector3 a_a, Vector3 a_b) { return !(a_a == a_b); }

		public bool Equals(Vector3 a_other) { return x.Equals(a_other.x) && y.Equals(a_other.y) && z.Equals(a_other.z); }
		public override bool Equals(object a_other) { return a_other is Vector3 && Equals((Vector3)a_other); }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }
		public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z); }
		public string ToString(string a_format) { return "(" + x.ToString(a_format) + ", " + y.ToString(a_format) + ", " + z.ToString(a_format) + ")"; }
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

		public Vector4(float a_x, float a_y, float a_z)
		{
			x = a_x;
			y = a_y;
			z = a_z;
			w = 0;
		}

		public float this[int a_index]
		{
			get
			{
				switch (a_index)
				{
					case 0: return x;
					case 1: return y;
					case 2: return z;
					case 3: return w;
					default: throw new IndexOutOfRangeException();
				}
			}
			set
			{
				switch (a_index)
				{
					case 0: x = value; break;
					case 1: y = value; break;
					case 2: z = value; break;
					case 3: w = value; break;
					default: throw new IndexOutOfRangeException();
				}
			}
		}

		public static Vector4 zero { get { return new Vector4(0, 0, 0, 0); } }
		public static Vector4 one { get { return new Vector4(1, 1, 1, 1); } }
		public float magnitude { get { return Mathf.Sqrt(x * x + y * y + z * z + w * w); } }
		public float sqrMagnitude { get { return x * x + y * y + z * z + w * w; } }

		public static Vector4 Lerp(Vector4 a_a, Vector4 a_b, float a_t) { a_t = Mathf.Clamp01(a_t); return a_a + (a_b - a_a) * a_t; }
		public static float Dot(Vector4 a_a, Vector4 a_b) { return a_a.x * a_b.x + a_a.y * a_b.y + a_a.z * a_b.z + a_a.w * a_b.w; }

		public static Vector4 operator +(Vector4 a_a, Vector4 a_b) { return new Vector4(a_a.x + a_b.x, a_a.y + a_b.y, a_a.z + a_b.z, a_a.w + a_b.w); }
		public static Vector4 operator -(Vector4 a_a, Vector4 a_b) { return new Vector4(a_a.x - a_b.x, a_a.y - a_b.y, a_a.z - a_b.z, a_a.w - a_b.w); }
		public static Vector4 operator -(Vector4 a_a) { return new Vector4(-a_a.x, -a_a.y, -a_a.z, -a_a.w); }
		public static Vector4 operator *(Vector4 a_a, float a_d) { return new Vector4(a_a.x * a_d, a_a.y * a_d, a_a.z * a_d, a_a.w * a_d); }
		public static Vector4 operator *(float a_d, Vector4 a_a) { return a_a * a_d; }
		public static Vector4 operator /(Vector4 a_a, float a_d) { return new Vector4(a_a.x / a_d, a_a.y / a_d, a_a.z / a_d, a_a.w / a_d); }
		public static bool operator ==(Vector4 a_a, Vector4 a_b) { return (a_a - a_b).sqrMagnitude < 9.99999944E-11f; }
		public static bool operator !=(Vector4 a_a, Vector4 a_b) { return !(a_a == a_b); }
		public static implicit operator Vector4(Vector3 a_v) { return new Vector4(a_v.x, a_v.y, a_v.z, 0); }
		public static implicit operator Vector3(Vector4 a_v) { return new Vector3(a_v.x, a_v.y, a_v.z); }
		public static implicit operator Vector4(Vector2 a_v) { return new Vector4(a_v.x, a_v.y, 0, 0); }
		public static implicit operator Vector2(Vector4 a_v) { return new Vector2(a_v.x, a_v.y); }

		public bool Equals(Vector4 a_other) { return x.Equals(a_other.x) && y.Equals(a_other.y) && z.Equals(a_other.z) && w.Equals(a_other.w); }
		public override bool Equals(object a_other) { return a_other is Vector4 && Equals((Vector4)a_other); }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }
		public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w); }
	}
}

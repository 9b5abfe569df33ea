// Engine stand-in: Quaternion and Matrix4x4. Euler angles follow the engine's Z, then X, then Y order.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Quaternion : IEquatable<Quaternion>
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float a_x, float a_y, float a_z, float a_w)
		{
			x = a_x;
			y = a_y;
			z = a_z;
			w = a_w;
		}

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		public static Quaternion Euler(float a_x, float a_y, float a_z)
		{
			float hx = a_x * Mathf.Deg2Rad * 0.5f;
			float hy = a_y * Mathf.Deg2Rad * 0.5f;
			float hz = a_z * Mathf.Deg2Rad * 0.5f;
			Quaternion qx = new Quaternion(Mathf.Sin(hx), 0, 0, Mathf.Cos(hx));
			Quaternion qy = new Quaternion(0, Mathf.Sin(hy), 0, Mathf.Cos(hy));
			Quaternion qz = new Quaternion(0, 0, Mathf.Sin(hz), Mathf.Cos(hz));
			return qy * qx * qz;
		}

		public static Quaternion Euler(Vector3 a_euler)
		{
			return Euler(a_euler.x, a_euler.y, a_euler.z);
		}

		public Vector3 eulerAngles
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(Vector3.zero, this, Vector3.one);
				float ex = Mathf.Asin(Mathf.Clamp(-m.m12, -1f, 1f));
				float ey;
				float ez;
				if (Mathf.Abs(m.m12) < 0.9999f)
				{
					ey = Mathf.Atan2(m.m02, m.m22);
					ez = Mathf.Atan2(m.m10, m.m11);
				}
				else
				{
					ey = Mathf.Atan2(-m.m20, m.m00);
					ez = 0;
				}
				return new Vector3(NormalizeAngle(ex * Mathf.Rad2Deg), NormalizeAngle(ey * Mathf.Rad2Deg), NormalizeAngle(ez * Mathf.Rad2Deg));
			}
			set { this = Euler(value); }
		}

		static float NormalizeAngle(float a_angle)
		{
			a_angle %= 360f;
			if (a_angle < 0)
			{
				a_angle += 360f;
			}
			return Mathf.Abs(a_angle - 360f) < 0.0001f ? 0 : a_angle;
		}

		public static Quaternion Inverse(Quaternion a_q)
		{
			float lengthSq = a_q.x * a_q.x + a_q.y * a_q.y + a_q.z * a_q.z + a_q.w * a_q.w;
			return new Quaternion(-a_q.x / lengthSq, -a_q.y / lengthSq, -a_q.z / lengthSq, a_q.w / lengthSq);
		}

		public static Quaternion operator *(Quaternion a_l, Quaternion a_r)
		{
			return new Quaternion(
				a_l.w * a_r.x + a_l.x * a_r.w + a_l.y * a_r.z - a_l.z * a_r.y,
				a_l.w * a_r.y + a_l.y * a_r.w + a_l.z * a_r.x - a_l.x * a_r.z,
				a_l.w * a_r.z + a_l.z * a_r.w + a_l.x * a_r.y - a_l.y * a_r.x,
				a_l.w * a_r.w - a_l.x * a_r.x - a_l.y * a_r.y - a_l.z * a_r.z);
		}

		/// <summary>
		/// Equality here is exact per component, and the struct has no == operator; Unity's
		/// Quaternion also defines ==, which uses the dot product and treats nearly equal rotations
		/// as equal.
		/// </summary>
		public bool Equals(Quaternion a_other) { return x.Equals(a_other.x) && y.Equals(a_other.y) && z.Equals(a_other.z) && w.Equals(a_other.w); }
		public override bool Equals(object a_other) { return a_other is Quaternion && Equals((Quaternion)a_other); }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }
		public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w); }
	}

	[Serializable]
	public struct Matrix4x4
	{
		public float m00, m01, m02, m03;
		public float m10, m11, m12, m13;
		public float m20, m21, m22, m23;
		public float m30, m31, m32, m33;

		public float this[int a_row, int a_column]
		{
			get { return this[a_row + a_column * 4]; }
			set { this[a_row + a_column * 4] = value; }
		}

		public float this[int a_index]
		{
			get
			{
				switch (a_index)
				{
					case 0: return m00; case 1: return m10; case 2: return m20; case 3: return m30;
					case 4: return m01; case 5: return m11; case 6: return m21; case 7: return m31;
					case 8: return m02; case 9: return m12; case 10: return m22; case 11: return m32;
					case 12: return m03; case 13: return m13; case 14: return m23; case 15: return m33;
					default: throw new IndexOutOfRangeException();
				}
			}
			set
			{
				switch (a_index)
				{
					case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
					case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
					case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
					case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break;
					default: throw new IndexOutOfRangeException();
				}
			}
		}

		public static Matrix4x4 zero { get { return new Matrix4x4(); } }

		public static Matrix4x4 TRS(Vector3 a_position, Quaternion a_rotation, Vector3 a_scale)
		{
			float x = a_rotation.x, y = a_rotation.y, z = a_rotation.z, w = a_rotation.w;
			Matrix4x4 m = new Matrix4x4();
			m.m00 = (1 - 2 * (y * y + z * z)) * a_scale.x;
			m.m01 = (2 * (x * y - z * w)) * a_scale.y;
			m.m02 = (2 * (x * z + y * w)) * a_scale.z;
			m.m10 = (2 * (x * y + z * w)) * a_scale.x;
			m.m11 = (1 - 2 * (x * x + z * z)) * a_scale.y;
			m.m12 = (2 * (y * z - x * w)) * a_scale.z;
			m.m20 = (2 * (x * z - y * w)) * a_scale.x;
			m.m21 = (2 * (y * z + x * w)) * a_scale.y;
			m.m22 = (1 - 2 * (x * x + y * y)) * a_scale.z;
			m.m03 = a_position.x;
			m.m13 = a_position.y;
			m.m23 = a_position.z;
			m.m33 = 1;
			return m;
		}

		public Vector3 MultiplyPoint3x4(Vector3 a_v)
		{
			return new Vector3(
				m00 * a_v.x + m01 * a_v.y + m02 * a_v.z + m03,
				m10 * a_v.x + m11 * a_v.y + m12 * a_v.z + m13,
				m20 * a_v.x + m21 * a_v.y + m22 * a_v.z + m23);
		}

		public Matrix4x4 inverse
		{
			get { return Inverse(this); }
		}

		/// <summary>Gauss-Jordan inverse; a singular matrix gives the zero matrix.</summary>
		public static Matrix4x4 Inverse(Matrix4x4 a_m)
		{
			float[,] a = new float[4, 8];
			for (int r = 0; r < 4; ++r)
			{
				for (int c = 0; c < 4; ++c)
				{
					a[r, c] = a_m[r, c];
				}
				a[r, r + 4] = 1;
			}
			for (int col = 0; col < 4; ++col)
			{
				int pivot = col;
				for (int r = col + 1; r < 4; ++r)
				{
					if (Math.Abs(a[r, col]) > Math.Abs(a[pivot, col]))
					{
						pivot = r;
					}
				}
				if (Math.Abs(a[pivot, col]) < 1e-12f)
				{
					return zero;
				}
				for (int c = 0; c < 8; ++c)
				{
					float tmp = a[col, c];
					a[col, c] = a[pivot, c];
					a[pivot, c] = tmp;
				}
				float div = a[col, col];
				for (int c = 0; c < 8; ++c)
				{
					a[col, c] /= div;
				}
				for (int r = 0; r < 4; ++r)
				{
					if (r != col)
					{
						float factor = a[r, col];
						for (int c = 0; c < 8; ++c)
						{
							a[r, c] -= factor * a[col, c];
						}
					}
				}
			}
			Matrix4x4 result = new Matrix4x4();
			for (int r = 0; r < 4; ++r)
			{
				for (int c = 0; c < 4; ++c)
				{
					result[r, c] = a[r, c + 4];
				}
			}
			return result;
		}

		public static Matrix4x4 operator *(Matrix4x4 a_l, Matrix4x4 a_r)
		{
			Matrix4x4 result = new Matrix4x4();
			for (int r = 0; r < 4; ++r)
			{
				for (int c = 0; c < 4; ++c)
				{
					float sum = 0;
					for (int k = 0; k < 4; ++k)
					{
						sum += a_l[r, k] * a_r[k, c];
					}
					result[r, c] = sum;
				}
			}
			return result;
		}

		public static Vector4 operator *(Matrix4x4 a_l, Vector4 a_v)
		{
			return new Vector4(
				a_l.m00 * a_v.x + a_l.m01 * a_v.y + a_l.m02 * a_v.z + a_l.m03 * a_v.w,
				a_l.m10 * a_v.x + a_l.m11 * a_v.y + a_l.m12 * a_v.z + a_l.m13 * a_v.w,
				a_l.m20 * a_v.x + a_l.m21 * a_v.y + a_l.m22 * a_v.z + a_l.m23 * a_v.w,
				a_l.m30 * a_v.x + a_l.m31 * a_v.y + a_l.m32 * a_v.z + a_l.m33 * a_v.w);
		}
	}
}

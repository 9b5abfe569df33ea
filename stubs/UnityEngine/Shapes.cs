// Engine stand-in: Color, Color32, Rect and Bounds.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Color : IEquatable<Color>
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float a_r, float a_g, float a_b, float a_a)
		{
			r = a_r;
			g = a_g;
			b = a_b;
			a = a_a;
		}

		public Color(float a_r, float a_g, float a_b) : this(a_r, a_g, a_b, 1.0f)
		{
		}

		public static Color red { get { return new Color(1, 0, 0, 1); } }
		public static Color green { get { return new Color(0, 1, 0, 1); } }
		public static Color blue { get { return new Color(0, 0, 1, 1); } }
		public static Color white { get { return new Color(1, 1, 1, 1); } }
		public static Color black { get { return new Color(0, 0, 0, 1); } }
		public static Color yellow { get { return new Color(1, 0.921568632f, 0.0156862754f, 1); } }
		public static Color cyan { get { return new Color(0, 1, 1, 1); } }
		public static Color magenta { get { return new Color(1, 0, 1, 1); } }
		public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1); } }
		public static Color grey { get { return gray; } }
		public static Color clear { get { return new Color(0, 0, 0, 0); } }

		public float grayscale { get { return 0.299f * r + 0.587f * g + 0.114f * b; } }

		public float this[int a_index]
		{
			get
			{
				switch (a_index)
				{
					case 0: return r;
					case 1: return g;
					case 2: return b;
					case 3: return a;
					default: throw new IndexOutOfRangeException();
				}
			}
			set
			{
				switch (a_index)
				{
					case 0: r = value; break;
					case 1: g = value; break;
					case 2: b = value; break;
					case 3: a = value; break;
					default: throw new IndexOutOfRangeException();
				}
			}
		}

		public static Color Lerp(Color a_a, Color a_b, float a_t)
		{
			a_t = Mathf.Clamp01(a_t);
			return new Color(a_a.r + (a_b.r - a_a.r) * a_t, a_a.g + (a_b.g - a_a.g) * a_t, a_a.b + (a_b.b - a_a.b) * a_t, a_a.a + (a_b.a - a_a.a) * a_t);
		}

		public static Color operator +(Color a_a, Color a_b) { return new Color(a_a.r + a_b.r, a_a.g + a_b.g, a_a.b + a_b.b, a_a.a + a_b.a); }
		public static Color operator -(Color a_a, Color a_b) { return new Color(a_a.r - a_b.r, a_a.g - a_b.g, a_a.b - a_b.b, a_a.a - a_b.a); }
		public static Color operator *(Color a_a, Color a_b) { return new Color(a_a.r * a_b.r, a_a.g * a_b.g, a_a.b * a_b.b, a_a.a * a_b.a); }
		public static Color operator *(Color a_a, float a_b) { return new Color(a_a.r * a_b, a_a.g * a_b, a_a.b * a_b, a_a.a * a_b); }
		public static Color operator *(float a_b, Color a_a) { return a_a * a_b; }
		public static Color operator /(Color a_a, float a_b) { return new Color(a_a.r / a_b, a_a.g / a_b, a_a.b / a_b, a_a.a / a_b); }
		public static bool operator ==(Color a_lhs, Color a_rhs) { return (Vector4)a_lhs == (Vector4)a_rhs; }
		public static bool operator !=(Color a_lhs, Color a_rhs) { return !(a_lhs == a_rhs); }
		public static implicit operator Vector4(Color a_c) { return new Vector4(a_c.r, a_c.g, a_c.b, a_c.a); }
		public static implicit operator Color(Vector4 a_v) { return new Color(a_v.x, a_v.y, a_v.z, a_v.w); }

		public bool Equals(Color a_other) { return r.Equals(a_other.r) && g.Equals(a_other.g) && b.Equals(a_other.b) && a.Equals(a_other.a); }
		public override bool Equals(object a_other) { return a_other is Color && Equals((Color)a_other); }
		public override int GetHashCode() { return ((Vector4)this).GetHashCode(); }
		public override string ToString() { return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
	}

	[Serializable]
	public struct Color32
	{
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		public Color32(byte a_r, byte a_g, byte a_b, byte a_a)
		{
			r = a_r;
			g = a_g;
			b = a_b;
			a = a_a;
		}

		public static implicit operator Color32(Color a_c)
		{
			return new Color32(ToByte(a_c.r), ToByte(a_c.g), ToByte(a_c.b), ToByte(a_c.a));
		}

		public static implicit operator Color(Color32 a_c)
		{
			return new Color(a_c.r / 255f, a_c.g / 255f, a_c.b / 255f, a_c.a / 255f);
		}

		static byte ToByte(float a_value)
		{
			return (byte)Mathf.RoundToInt(Mathf.Clamp01(a_value) * 255f);
		}

		public static Color32 Lerp(Color32 a_a, Color32 a_b, float a_t)
		{
			return Color.Lerp(a_a, a_b, a_t);
		}

		public override string ToString() { return string.Format("RGBA({0}, {1}, {2}, {3})", r, g, b, a); }
	}

	[Serializable]
	public struct Rect : IEquatable<Rect>
	{
		float m_XMin;
		float m_YMin;
		float m_Width;
		float m_Height;

		public Rect(float a_x, float a_y, float a_width, float a_height)
		{
			m_XMin = a_x;
			m_YMin = a_y;
			m_Width = a_width;
			m_Height = a_height;
		}

		public Rect(Vector2 a_position, Vector2 a_size) : this(a_position.x, a_position.y, a_size.x, a_size.y)
		{
		}

		public static Rect zero { get { return new Rect(0, 0, 0, 0); } }

		public float x { get { return m_XMin; } set { m_XMin = value; } }
		public float y { get { return m_YMin; } set { m_YMin = value; } }
		public float width { get { return m_Width; } set { m_Width = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }
		public Vector2 position { get { return new Vector2(m_XMin, m_YMin); } set { m_XMin = value.x; m_YMin = value.y; } }
		public Vector2 size { get { return new Vector2(m_Width, m_Height); } set { m_Width = value.x; m_Height = value.y; } }
		public Vector2 center { get { return new Vector2(m_XMin + m_Width / 2f, m_YMin + m_Height / 2f); } set { m_XMin = value.x - m_Width / 2f; m_YMin = value.y - m_Height / 2f; } }
		public Vector2 min { get { return new Vector2(xMin, yMin); } }
		public Vector2 max { get { return new Vector2(xMax, yMax); } }
		public float xMin { get { return m_XMin; } set { float oldMax = xMax; m_XMin = value; m_Width = oldMax - m_XMin; } }
		public float yMin { get { return m_YMin; } set { float oldMax = yMax; m_YMin = value; m_Height = oldMax - m_YMin; } }
		public float xMax { get { return m_Width + m_XMin; } set { m_Width = value - m_XMin; } }
		public float yMax { get { return m_Height + m_YMin; } set { m_Height = value - m_YMin; } }

		public bool Contains(Vector2 a_point)
		{
			return a_point.x >= xMin && a_point.x < xMax && a_point.y >= yMin && a_point.y < yMax;
		}

		public bool Contains(Vector3 a_point)
		{
			return Contains((Vector2)a_point);
		}

		public bool Overlaps(Rect a_other)
		{
			return a_other.xMax > xMin && a_other.xMin < xMax && a_other.yMax > yMin && a_other.yMin < yMax;
		}

		public static bool operator ==(Rect a_lhs, Rect a_rhs) { return a_lhs.Equals(a_rhs); }
		public static bool operator !=(Rect a_lhs, Rect a_rhs) { return !a_lhs.Equals(a_rhs); }
		public bool Equals(Rect a_other) { return x.Equals(a_other.x) && y.Equals(a_other.y) && width.Equals(a_other.width) && height.Equals(a_other.height); }
		public override bool Equals(object a_other) { return a_other is Rect && Equals((Rect)a_other); }
		public override int GetHashCode() { return x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1); }
		public override string ToString() { return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height); }
	}

	[Serializable]
	public struct Bounds : IEquatable<Bounds>
	{
		Vector3 m_Center;
		Vector3 m_Extents;

		/// <summary>A box around a_center; a_size is the whole size, twice the extents.</summary>
		public Bounds(Vector3 a_center, Vector3 a_size)
		{
			m_Center = a_center;
			m_Extents = a_size * 0.5f;
		}

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Extents * 2f; } set { m_Extents = value * 0.5f; } }
		public Vector3 extents { get { return m_Extents; } set { m_Extents = value; } }
		public Vector3 min { get { return m_Center - m_Extents; } set { SetMinMax(value, max); } }
		public Vector3 max { get { return m_Center + m_Extents; } set { SetMinMax(min, value); } }

		public void SetMinMax(Vector3 a_min, Vector3 a_max)
		{
			m_Extents = (a_max - a_min) * 0.5f;
			m_Center = a_min + m_Extents;
		}

		public void Encapsulate(Vector3 a_point)
		{
			SetMinMax(Vector3.Min(min, a_point), Vector3.Max(max, a_point));
		}

		public void Encapsulate(Bounds a_bounds)
		{
			Encapsulate(a_bounds.min);
			Encapsulate(a_bounds.max);
		}

		public void Expand(float a_amount)
		{
			m_Extents += new Vector3(a_amount, a_amount, a_amount) * 0.5f;
		}

		public bool Contains(Vector3 a_point)
		{
			Vector3 lo = min;
			Vector3 hi = max;
			return a_point.x >= lo.x && a_point.x <= hi.x && a_point.y >= lo.y && a_point.y <= hi.y && a_point.z >= lo.z && a_point.z <= hi.z;
		}

		public bool Intersects(Bounds a_other)
		{
			return min.x <= a_other.max.x && max.x >= a_other.min.x && min.y <= a_other.max.y && max.y >= a_other.min.y && min.z <= a_other.max.z && max.z >= a_other.min.z;
		}

		public static bool operator ==(Bounds a_lhs, Bounds a_rhs) { return a_lhs.center == a_rhs.center && a_lhs.extents == a_rhs.extents; }
		public static bool operator !=(Bounds a_lhs, Bounds a_rhs) { return !(a_lhs == a_rhs); }
		public bool Equals(Bounds a_other) { return center.Equals(a_other.center) && extents.Equals(a_other.extents); }
		public override bool Equals(object a_other) { return a_other is Bounds && Equals((Bounds)a_other); }
		public override int GetHashCode() { return center.GetHashCode() ^ (extents.GetHashCode() << 2); }
		public override string ToString() { return string.Format("Center: {0}, Extents: {1}", m_Center, m_Extents); }
	}
}

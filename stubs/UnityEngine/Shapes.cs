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

		public static Color red { get { return new Color(1, 0, 0, 1); } }
		public static Color green { get { return new Color(0, 1, 0, 1); } }
		public static Color blue { get { return new Color(0, 0, 1, 1); } }
		public static Color white { get { return new Color(1, 1, 1, 1); } }
		public static Color cyan { get { return new Color(0, 1, 1, 1); } }
		public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1); } }

		public static Color operator *(Color a_a, float a_b) { return new Color(a_a.r * a_b, a_a.g * a_b, a_a.b * a_b, a_a.a * a_b); }
		public static implicit operator Vector4(Color a_c) { return new Vector4(a_c.r, a_c.g, a_c.b, a_c.a); }

		/// <summary>
		/// Exact per-component equality with no == operator here; Unity's Color also has ==, which
		/// compares the colours as Vector4 within a small tolerance.
		/// </summary>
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

		/// <summary>
		/// Only this direction is converted here; Unity also converts Color32 implicitly back to
		/// Color.
		/// </summary>
		public static implicit operator Color32(Color a_c)
		{
			return new Color32(ToByte(a_c.r), ToByte(a_c.g), ToByte(a_c.b), ToByte(a_c.a));
		}

		static byte ToByte(float a_value)
		{
			return (byte)Mathf.RoundToInt(Mathf.Clamp01(a_value) * 255f);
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

		public float x { get { return m_XMin; } set { m_XMin = value; } }
		public float y { get { return m_YMin; } set { m_YMin = value; } }
		public float width { get { return m_Width; } set { m_Width = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }
		public Vector2 size { get { return new Vector2(m_Width, m_Height); } set { m_Width = value.x; m_Height = value.y; } }
		public Vector2 center { get { return new Vector2(m_XMin + m_Width / 2f, m_YMin + m_Height / 2f); } set { m_XMin = value.x - m_Width / 2f; m_YMin = value.y - m_Height / 2f; } }
		public float xMin { get { return m_XMin; } set { float oldMax = xMax; m_XMin = value; m_Width = oldMax - m_XMin; } }
		public float yMin { get { return m_YMin; } set { float oldMax = yMax; m_YMin = value; m_Height = oldMax - m_YMin; } }
		public float xMax { get { return m_Width + m_XMin; } set { m_Width = value - m_XMin; } }
		public float yMax { get { return m_Height + m_YMin; } set { m_Height = value - m_YMin; } }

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

		public bool Equals(Bounds a_other) { return center.Equals(a_other.center) && extents.Equals(a_other.extents); }
		public override bool Equals(object a_other) { return a_other is Bounds && Equals((Bounds)a_other); }
		public override int GetHashCode() { return center.GetHashCode() ^ (extents.GetHashCode() << 2); }
		public override string ToString() { return string.Format("Center: {0}, Extents: {1}", m_Center, m_Extents); }
	}
}

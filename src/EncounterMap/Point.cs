using System;

namespace EncounterMap
{
	/// <summary>
	/// A cell of a map grid: a tile of a level, or a chunk of its chunk grid.
	/// </summary>
	[Serializable]
	public struct Point
	{
		public static readonly Point invalid = new Point(int.MinValue, int.MinValue);

		public int x;
		public int y;

		public Point(int a_x, int a_y)
		{
			x = a_x;
			y = a_y;
		}

		public Point(Point a_point)
		{
			x = a_point.x;
			y = a_point.y;
		}

		/// <summary>
		/// Steps between the two points moving up, down, left and right.
		/// </summary>
		public int Distance(Point a_point)
		{
			return Math.Abs(x - a_point.x) + Math.Abs(y - a_point.y);
		}

		/// <summary>
		/// Whether this point lies within a_width columns and a_height rows of a_centre.
		/// </summary>
		public bool InArea(Point a_centre, int a_width, int a_height)
		{
			return Math.Abs(x - a_centre.x) <= a_width && Math.Abs(y - a_centre.y) <= a_height;
		}

		public static Point operator +(Point a_left, Point a_right)
		{
			return new Point(a_left.x + a_right.x, a_left.y + a_right.y);
		}

		public static Point operator -(Point a_left, Point a_right)
		{
			return new Point(a_left.x - a_right.x, a_left.y - a_right.y);
		}

		public static bool operator ==(Point a_left, Point a_right)
		{
			return a_left.x == a_right.x && a_left.y == a_right.y;
		}

		public static bool operator !=(Point a_left, Point a_right)
		{
			return !(a_left == a_right);
		}

		public override bool Equals(object a_other)
		{
			return a_other is Point && (Point)a_other == this;
		}

		public override int GetHashCode()
		{
			return x * 7919 + y;
		}

		public override string ToString()
		{
			return "(" + x + ", " + y + ")";
		}
	}
}

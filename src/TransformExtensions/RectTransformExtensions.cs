/*
 * Maps a RectTransform's rectangle into another RectTransform's local space by carrying its two
 * opposite corners through world space.
 */
using UnityEngine;

namespace TransformExtensions
{
	public static class RectTransformExtensions
	{
		/// <summary>
		/// a_rect's rectangle in the local space of a_relativeTo.
		/// </summary>
		public static Rect RectRelativeTo(this RectTransform a_rect, RectTransform a_relativeTo)
		{
			Rect rect = a_rect.rect;
			Vector3 min = a_relativeTo.InverseTransformPoint(a_rect.TransformPoint(new Vector3(rect.xMin, rect.yMin, 0f)));
			Vector3 max = a_relativeTo.InverseTransformPoint(a_rect.TransformPoint(new Vector3(rect.xMax, rect.yMax, 0f)));
			// Size is the corner difference, so a flip or 180° turn between the transforms gives
			// negative width or height.
			return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
		}
	}
}

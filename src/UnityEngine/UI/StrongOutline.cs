/*
 * Draws extra copies of the UI graphic's mesh behind the original, offset in several directions
 * and tinted with the effect color, giving an outline on every side. Low adds the four diagonal
 * corners. Medium adds those plus the four straight sides. High adds 16 copies at angles on an
 * ellipse with radii effectDistance.x and effectDistance.y. Each ApplyShadow pass works on the
 * range from start to the current end of the vertex list, which is the block the previous pass
 * appended.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.UI
{
	/// <summary>
	/// Strong outline shadow - just like a shadow, however this will draw the shadow in all directions, to produce a outline.
	/// </summary>
	[AddComponentMenu("UI/Effects/Strong Outline", 15)]
	public class StrongOutline : Shadow
	{

		/// <summary>
		/// The numbers are used only as the step count on the High path. Low and Medium pick fixed
		/// sets of offsets instead.
		/// </summary>
		public enum OutlineQualityChoices
		{
			Low		= 4,
			Medium	= 8,
			High	= 16,
		}
		
		/////////////////////////////////////////////////////////////////////////////
		public OutlineQualityChoices	quality		= OutlineQualityChoices.Medium;

		protected StrongOutline()
		{}

		public override void ModifyVertices (List<UIVertex> verts)
		{
			if (!IsActive())
				return;
			
			var start = 0;
			var end = verts.Count;

			if (quality == OutlineQualityChoices.High)
			{
				int		iNumSteps	= (int)quality;
				float	stepSize	= ((360f / iNumSteps)) * Mathf.Deg2Rad;

				for (int index = 0; index < iNumSteps; ++index)
				{
					ApplyShadow(verts, effectColor, start, verts.Count, effectDistance.x * Mathf.Cos(index * stepSize), effectDistance.y * Mathf.Sin(index * stepSize));
					start	= end;
					end		= verts.Count;
				}
			}
			else
			{
				ApplyShadow(verts, effectColor, start, verts.Count, effectDistance.x, effectDistance.y);
				start = end;
				end = verts.Count;

				ApplyShadow(verts, effectColor, start, verts.Count, effectDistance.x, -effectDistance.y);
				start = end;
				end = verts.Count;
				
				ApplyShadow(verts, effectColor, start, verts.Count, -effectDistance.x, effectDistance.y);
				start = end;
				end = verts.Count;

				ApplyShadow(verts, effectColor, start, verts.Count, -effectDistance.x, -effectDistance.y);

				if (quality == OutlineQualityChoices.Medium)
				{
					start = end;
					end = verts.Count;
					ApplyShadow(verts, effectColor, start, verts.Count, effectDistance.x, 0.0f);
					
					start = end;
					end = verts.Count;
					ApplyShadow(verts, effectColor, start, verts.Count, -effectDistance.x, 0.0f);
					
					start = end;
					end = verts.Count;
					ApplyShadow(verts, effectColor, start, verts.Count, 0.0f, effectDistance.y);
					
					start = end;
					end = verts.Count;
					ApplyShadow(verts, effectColor, start, verts.Count, 0.0f, -effectDistance.y);
				}
			}
		}
	}
}

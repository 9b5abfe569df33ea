using EncounterMap.Tiles;
using UnityEngine;

namespace EncounterMap.ObjectBehaviors
{
	/// <summary>
	/// The tile a map object stands on.
	/// </summary>
	public class Position : MonoBehaviour
	{
		public Tile Tile { get; set; }

		public Point TileWorldPoint
		{
			get { return Tile != null ? Tile.MapPoint : Point.invalid; }
		}
	}
}

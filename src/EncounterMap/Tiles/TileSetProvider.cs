using System.Collections.Generic;
using UnityEngine;

namespace EncounterMap.Tiles
{
	/// <summary>
	/// The tile set of a level: the look of each type of tile. A type it has no look for (the empty
	/// tiles) is drawn as nothing.
	/// </summary>
	public class TileSetProvider : MonoBehaviour
	{
		[SerializeField]
		private List<TileSetData> m_tileSets = new List<TileSetData>();

		public TileSetData GetTileSetData(TileType a_type)
		{
			return m_tileSets.Find(a_data => a_data.m_type == a_type);
		}
	}
}

using System;
using UnityEngine;

namespace EncounterMap.Tiles
{
	/// <summary>
	/// The look of one type of tile in a tile set.
	/// </summary>
	[Serializable]
	public class TileSetData
	{
		public TileType m_type = TileType.TT_FLOOR;
		[SerializeField]
		private Sprite m_sprite = null;

		public Sprite Sprite { get { return m_sprite; } }
	}
}

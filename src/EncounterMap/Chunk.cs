using System.Collections.Generic;
using EncounterMap.Tiles;
using UnityEngine;
using UnityEngine.UI;

namespace EncounterMap
{
	/// <summary>
	/// A square piece of a level, laid out in rows of characters, the top row first: '#' a wall,
	/// '.' ground, ' ' nothing, and any other character ground that is the spawn point of that ID.
	/// </summary>
	public class Chunk : MonoBehaviour
	{
		public TileSetProvider m_TileSetProvider;

		[SerializeField]
		private string[] m_layout = new string[0];
		[SerializeField]
		private float m_tileSizePixels = 64f;

		private List<Tile> m_tiles = new List<Tile>();

		/// <summary>The tiles row by row, the top row first.</summary>
		public List<Tile> Tiles { get { return m_tiles; } }

		/// <summary>Tiles along a side.</summary>
		public int TileCount { get { return m_layout.Length; } }

		public float ChunkSizePixels { get { return TileCount * m_tileSizePixels; } }

		/// <summary>
		/// Makes the chunk's tiles from its layout, in the look of m_TileSetProvider.
		/// </summary>
		public void UpdateChunkTiles()
		{
			foreach (Tile old in m_tiles)
			{
				Destroy(old.gameObject);
			}
			m_tiles.Clear();

			for (int y = 0; y < TileCount; ++y)
			{
				for (int x = 0; x < TileCount; ++x)
				{
					char c = m_layout[y][x];
					TileType type = c == '#' ? TileType.TT_SOLID : (c == ' ' ? TileType.TT_EMPTY : TileType.TT_FLOOR);

					GameObject tileObject = new GameObject("Tile " + x + "," + y);
					RectTransform rect = tileObject.AddComponent<RectTransform>();
					rect.SetParent(transform, false);
					rect.sizeDelta = new Vector2(m_tileSizePixels, m_tileSizePixels);
					rect.localPosition = new Vector3(x * m_tileSizePixels, -y * m_tileSizePixels, 0f);

					Tile tile = tileObject.AddComponent<Tile>();
					tile.type = type;
					tile.SpawnID = c == '#' || c == '.' || c == ' ' ? string.Empty : c.ToString();
					tile.TileSetData = m_TileSetProvider != null ? m_TileSetProvider.GetTileSetData(type) : null;

					Image image = tileObject.AddComponent<Image>();
					image.sprite = tile.TileSetData != null ? tile.TileSetData.Sprite : null;
					image.enabled = image.sprite != null;
					m_tiles.Add(tile);
				}
			}
		}
	}
}

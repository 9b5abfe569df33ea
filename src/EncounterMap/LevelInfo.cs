using System;
using System.Collections.Generic;
using EncounterMap.Tiles;
using UnityEngine;

namespace EncounterMap
{
	/// <summary>
	/// One level (floor) of a map: its size in chunks, exits and objects as set in the map, and the
	/// chunks and tiles the generator made for it.
	/// </summary>
	[Serializable]
	public class LevelInfo
	{
		/// <summary>Whether a tile may take a spawned object.</summary>
		public delegate bool SpawnPointFilter(Tile a_tile);

		public int width = 3;
		public int height = 3;
		public bool linear;
		public List<ObjectInfo> objects = new List<ObjectInfo>();
		public ChunkList requiredChunks;

		[SerializeField]
		private int m_numberOfExits = 1;
		[SerializeField]
		private ChunkList m_forcedChunkLayout = null;
		[SerializeField]
		private string m_forcedEntryID = string.Empty;
		[SerializeField]
		private string m_forcedExitID = string.Empty;
		[SerializeField]
		private GameObject m_rootGameObject = null;

		private Dictionary<Point, Tile> m_tiles = new Dictionary<Point, Tile>();

		public int NumberOfExits { get { return m_numberOfExits; } }
		public ChunkList ForcedChunkLayout { get { return m_forcedChunkLayout; } }
		public string ForcedEntryID { get { return m_forcedEntryID; } }
		public string ForcedExitID { get { return m_forcedExitID; } }
		public GameObject RootGameObject { get { return m_rootGameObject; } }

		public Map ParentMap { get; set; }
		public int LevelNumber { get; set; }
		public RNGDebugger RNG { get; set; }
		public List<Point> EntryChunkPoints { get; set; }
		public List<Point> ExitChunkPoints { get; private set; } = new List<Point>();
		public List<Chunk> Chunks { get; private set; } = new List<Chunk>();
		public Vector2 LevelSizeInTiles { get; set; }
		public bool ObjectsSpawned { get; set; }

		public bool IsLastLevel
		{
			get { return LevelNumber == ParentMap.levelInfo.Length - 1; }
		}

		/// <summary>
		/// The chunks are made: their tiles become reachable by map point.
		/// </summary>
		public void OnFinishedCreate()
		{
			m_tiles.Clear();
			foreach (Chunk chunk in Chunks)
			{
				foreach (Tile tile in chunk.Tiles)
				{
					m_tiles[tile.MapPoint] = tile;
				}
			}
		}

		public Tile GetTile(Point a_mapPoint)
		{
			Tile tile;
			return m_tiles.TryGetValue(a_mapPoint, out tile) ? tile : null;
		}

		/// <summary>The chunk at a_chunkPoint of the chunk grid; null outside it.</summary>
		public Chunk GetChunk(Point a_chunkPoint)
		{
			if (a_chunkPoint.x < 0 || a_chunkPoint.y < 0 || a_chunkPoint.x >= width || a_chunkPoint.y >= height)
			{
				return null;
			}
			int index = a_chunkPoint.x + a_chunkPoint.y * width;
			return index < Chunks.Count ? Chunks[index] : null;
		}

		public Point GetChunkPointFromMapPoint(Point a_mapPoint)
		{
			int tileCount = Chunks[0].TileCount;
			return new Point(a_mapPoint.x / tileCount, a_mapPoint.y / tileCount);
		}

		/// <summary>
		/// The chunk holding the map point a_point, which becomes the point within that chunk.
		/// </summary>
		public Chunk GetChunkForPoint(ref Point a_point)
		{
			Chunk chunk = GetChunk(GetChunkPointFromMapPoint(a_point));
			if (chunk != null)
			{
				a_point = new Point(a_point.x % chunk.TileCount, a_point.y % chunk.TileCount);
			}
			return chunk;
		}

		/// <summary>
		/// A random free ground tile of a_inChunk (of the whole level when null) that a_filter
		/// allows; among them the spawn points of a_spawnID when there are any. Null when none is free.
		/// </summary>
		public void FindRandomSpawnPointForObject(ref Tile a_tile, Map a_map, string a_spawnID, Chunk a_inChunk, GameObject a_objectPrefab, SpawnPointFilter a_filter)
		{
			IEnumerable<Tile> tiles = a_inChunk != null ? a_inChunk.Tiles : (IEnumerable<Tile>)m_tiles.Values;
			List<Tile> free = new List<Tile>();
			foreach (Tile tile in tiles)
			{
				if (tile.type == TileType.TT_FLOOR && tile.ObjectsOnTile.Count == 0 && (a_filter == null || a_filter(tile)))
				{
					free.Add(tile);
				}
			}
			List<Tile> spawnPoints = free.FindAll(a_free => !string.IsNullOrEmpty(a_spawnID) && a_free.SpawnID == a_spawnID);
			if (spawnPoints.Count > 0)
			{
				free = spawnPoints;
			}
			a_tile = free.Count > 0 ? free[RNG.Next(free.Count)] : null;
		}

		/// <summary>
		/// Adds the tiles around a_centre, a_rangeX columns and a_rangeY rows away at most (with
		/// a_diamond, a_rangeX steps up, down, left and right), leaving out the walls when a_openOnly.
		/// </summary>
		public void AppendAdjacentTiles(Point a_centre, List<Tile> a_tiles, bool a_openOnly, int a_rangeX, int a_rangeY, bool a_diamond)
		{
			for (int y = -a_rangeY; y <= a_rangeY; ++y)
			{
				for (int x = -a_rangeX; x <= a_rangeX; ++x)
				{
					if ((x == 0 && y == 0) || (a_diamond && Math.Abs(x) + Math.Abs(y) > a_rangeX))
					{
						continue;
					}
					Tile tile = GetTile(a_centre + new Point(x, y));
					if (tile != null && !(a_openOnly && tile.type == TileType.TT_SOLID))
					{
						a_tiles.Add(tile);
					}
				}
			}
		}
	}
}

using System.Collections.Generic;
using EncounterMap.ObjectBehaviors;
using EncounterMap.Objectives;
using EncounterMap.Tiles;
using UnityEngine;
using Logger = Platform.Logging.Logger;

namespace EncounterMap
{
	/// <summary>
	/// An encounter map, on the map prefab loaded by template ID; events carry it in MapData.
	/// On start it generates its levels from its seed (kept in the map run, so that the same map
	/// comes back) and brings the player onto the first. A level's objects spawn when the player
	/// first comes onto it. The player walks where the map is tapped; each step is a turn for the
	/// objects, and a mob that meets the player hands its encounter to the battle.
	/// </summary>
	public class Map : MonoBehaviour
	{
		private class Removal
		{
			public ObjectBehavior m_object;
			public bool m_callOnRemove;
			public bool m_destroy;
			public bool m_save;
		}

		private static readonly Point[] sm_steps = { new Point(0, -1), new Point(1, 0), new Point(0, 1), new Point(-1, 0) };

		public LevelInfo[] levelInfo = new LevelInfo[0];

		[SerializeField]
		private List<ChunkDescriptor> m_chunks = new List<ChunkDescriptor>();
		[Tooltip("The seed of the levels; 0 for a new one each map run.")]
		[SerializeField]
		private int m_seed = 0;
		[SerializeField]
		private bool m_spawnEntryOnFirstLevel = false;
		[SerializeField]
		private GameObject m_playerObject = null;
		[SerializeField]
		private GameObject m_entryObject = null;
		[SerializeField]
		private GameObject m_exitObject = null;
		[SerializeField]
		private GameObject m_mapExitObject = null;
		[SerializeField]
		private GenericSpawnData m_exitSpawnData = null;
		[SerializeField]
		private string m_entryExitSpawnID = string.Empty;
		[SerializeField]
		private ObjectInfo m_healthVialSpawnInfo = null;
		[Tooltip("How many levels, picked at random, get a health vial.")]
		[SerializeField]
		private int m_healthVialLevelCount = 0;
		[SerializeField]
		private EncounterMapData m_encounterMapData = null;
		[SerializeField]
		private string m_specificPlaylistName = string.Empty;

		private MapGenerator m_generator = new MapGenerator();
		private MapTime m_mapTime = new MapTime();
		private List<ObjectBehavior> m_objects = new List<ObjectBehavior>();
		private List<Removal> m_removals = new List<Removal>();
		private List<LevelInfo> m_healthVialSpawnLevels = new List<LevelInfo>();
		private int m_nextObjectID;

		public RNGDebugger MapGeneratorRNG { get; private set; }
		public int CurrentLevel { get; private set; }
		public Player PlayerComponent { get; private set; }

		public bool SpawnEntryOnFirstLevel { get { return m_spawnEntryOnFirstLevel; } }
		public GameObject EntryObject { get { return m_entryObject; } }
		public GameObject ExitObject { get { return m_exitObject; } }
		public GameObject MapExitObject { get { return m_mapExitObject; } }
		public GenericSpawnData ExitSpawnData { get { return m_exitSpawnData; } }
		public string EntryExitSpawnID { get { return m_entryExitSpawnID; } }
		public List<LevelInfo> HealthVialSpawnLevels { get { return m_healthVialSpawnLevels; } }
		public ObjectInfo HealthVialSpawnInfo { get { return m_healthVialSpawnInfo; } }
		public EncounterMapData EncounterMapData { get { return m_encounterMapData; } }
		public string SpecificPlaylistName { get { return m_specificPlaylistName; } }
		public Objective Objective { get { return GetComponent<Objective>(); } }

		/// <summary>Every free tile.</summary>
		public LevelInfo.SpawnPointFilter AllowAllFilter { get { return a_tile => true; } }

		/// <summary>Tiles outside the chunks where the player comes onto the level.</summary>
		public LevelInfo.SpawnPointFilter DisallowEntryFilter
		{
			get
			{
				return a_tile =>
				{
					LevelInfo info = levelInfo[CurrentLevel];
					return info.EntryChunkPoints == null || !info.EntryChunkPoints.Contains(info.GetChunkPointFromMapPoint(a_tile.MapPoint));
				};
			}
		}

		/// <summary>Tiles off the edges of their chunk, so that a portal never blocks the way between chunks.</summary>
		public LevelInfo.SpawnPointFilter PortalFilter
		{
			get
			{
				return a_tile =>
				{
					Point inChunk = a_tile.MapPoint;
					Chunk chunk = levelInfo[CurrentLevel].GetChunkForPoint(ref inChunk);
					int last = chunk.TileCount - 1;
					return inChunk.x > 0 && inChunk.y > 0 && inChunk.x < last && inChunk.y < last;
				};
			}
		}

		public LevelInfo GetLevelInfo(int a_level)
		{
			return a_level >= 0 && a_level < levelInfo.Length ? levelInfo[a_level] : null;
		}

		public Tile GetTile(Point a_point)
		{
			return GetTile(a_point, CurrentLevel);
		}

		public Tile GetTile(Point a_point, int a_level)
		{
			LevelInfo info = GetLevelInfo(a_level);
			return info != null ? info.GetTile(a_point) : null;
		}

		private void Start()
		{
			int seed = m_seed;
			PersistManager.EncounterMap mapRun = PersistManager.Instance().GetPlayerData().m_pEncounterMap;
			if (seed == 0 && mapRun != null)
			{
				if (mapRun.m_mapSeed == 0)
				{
					mapRun.m_mapSeed = Random.Range(1, int.MaxValue);
				}
				seed = mapRun.m_mapSeed;
			}
			MapGeneratorRNG = new RNGDebugger(seed);

			for (int i = 0; i < levelInfo.Length; ++i)
			{
				LevelInfo info = levelInfo[i];
				info.LevelNumber = i;
				info.RNG = new RNGDebugger(seed + i);
				m_generator.GenerateLevel(this, info, i, m_chunks, info.RootGameObject.GetComponent<TileSetProvider>());
				info.RootGameObject.SetActive(false);
			}
			while (m_healthVialSpawnLevels.Count < Mathf.Min(m_healthVialLevelCount, levelInfo.Length))
			{
				LevelInfo info = levelInfo[MapGeneratorRNG.Next(levelInfo.Length)];
				if (!m_healthVialSpawnLevels.Contains(info))
				{
					m_healthVialSpawnLevels.Add(info);
				}
			}
			EnterLevel(0, 0);
		}

		private void Update()
		{
			foreach (ObjectBehavior mapObject in m_objects.ToArray())
			{
				if (!mapObject.m_removed && mapObject.ParentLevelInfo == levelInfo[CurrentLevel])
				{
					mapObject.OnUpdateRealtime();
				}
			}
			ProcessRemovals();
		}

		/// <summary>
		/// Brings the player onto a_level, in the chunk of its entry a_entryID off the portal spot,
		/// then spawns the level's objects the first time.
		/// </summary>
		private void EnterLevel(int a_level, int a_entryID)
		{
			levelInfo[CurrentLevel].RootGameObject.SetActive(false);
			CurrentLevel = a_level;
			LevelInfo info = levelInfo[a_level];
			info.RootGameObject.SetActive(true);

			Chunk entryChunk = info.EntryChunkPoints.Count > 0 ? info.GetChunk(info.EntryChunkPoints[Mathf.Clamp(a_entryID, 0, info.EntryChunkPoints.Count - 1)]) : null;
			LevelInfo.SpawnPointFilter portalSpot = PortalFilter;
			Tile tile = null;
			info.FindRandomSpawnPointForObject(ref tile, this, string.Empty, entryChunk, m_playerObject, a_tile => !portalSpot(a_tile));
			if (PlayerComponent == null)
			{
				PlayerComponent = SpawnObject(info, tile, m_playerObject, null, true) as Player;
			}
			else
			{
				PlayerComponent.StopMoving();
				PlayerComponent.OnSpawn(this, info, tile, null);
				MoveObjectToTile(info, tile.MapPoint, PlayerComponent, false);
			}

			if (!info.ObjectsSpawned)
			{
				info.ObjectsSpawned = true;
				m_generator.SpawnObjects(this, info);
			}
			foreach (ObjectBehavior mapObject in m_objects.ToArray())
			{
				if (mapObject.ParentLevelInfo == info && mapObject != PlayerComponent)
				{
					mapObject.OnPlayerSpawned();
				}
			}
		}

		/// <summary>
		/// Makes an a_prefab object on a_tile of a_levelInfo (placed on the tile when a_placeOnTile).
		/// Its unique ID is a_uniqueID when a_keepUniqueID (a mob's death item keeps the ID the mob
		/// rolled for it), else the next of the map.
		/// </summary>
		public ObjectBehavior SpawnObject(LevelInfo a_levelInfo, Tile a_tile, GameObject a_prefab, GenericSpawnData a_spawnData, bool a_placeOnTile, bool a_keepUniqueID = false, int a_uniqueID = -1)
		{
			if (a_prefab == null || a_tile == null)
			{
				return null;
			}
			GameObject instance = Instantiate(a_prefab) as GameObject;
			instance.transform.SetParent(a_tile.transform, false);
			ObjectBehavior mapObject = instance.GetComponent<ObjectBehavior>();
			if (mapObject == null)
			{
				Logger.LogError("Map", "SpawnObject: " + a_prefab.name + " has no ObjectBehavior");
				Destroy(instance);
				return null;
			}
			mapObject.UniqueID = a_keepUniqueID ? a_uniqueID : ++m_nextObjectID;
			m_objects.Add(mapObject);
			mapObject.OnSpawn(this, a_levelInfo, a_tile, a_spawnData);
			if (a_placeOnTile)
			{
				MoveObjectToTile(a_levelInfo, a_tile.MapPoint, mapObject, false);
			}
			return mapObject;
		}

		/// <summary>
		/// Puts a_object on the tile at a_point, drawn after the objects of its layer and below, and
		/// lets it meet the objects already there.
		/// </summary>
		public void MoveObjectToTile(LevelInfo a_levelInfo, Point a_point, ObjectBehavior a_object, bool a_keepWorldPos)
		{
			Tile tile = a_levelInfo.GetTile(a_point);
			if (tile == null)
			{
				Logger.LogError("Map", "MoveObjectToTile: no tile at " + a_point);
				return;
			}
			Position position = a_object.PositionComponent;
			if (position.Tile != null)
			{
				position.Tile.ObjectsOnTile.Remove(a_object);
			}
			position.Tile = tile;
			a_object.transform.SetParent(tile.transform, a_keepWorldPos);
			if (!a_keepWorldPos)
			{
				a_object.transform.localPosition = Vector3.zero;
			}
			int below = tile.ObjectsOnTile.FindAll(a_other => a_other.Layer <= a_object.Layer).Count;
			a_object.transform.SetSiblingIndex(tile.transform.childCount - 1 - (tile.ObjectsOnTile.Count - below));
			tile.ObjectsOnTile.Add(a_object);
			a_object.OnMoveToTile(tile, a_keepWorldPos);

			foreach (ObjectBehavior other in tile.ObjectsOnTile.ToArray())
			{
				if (other != a_object && !other.m_removed && !a_object.m_removed)
				{
					other.OnInteract(a_object);
					a_object.OnInteract(other);
				}
			}
		}

		/// <summary>Whether a_object may step onto the ground tile at a_point.</summary>
		public bool IsTileOpen(Point a_point, ObjectBehavior a_object)
		{
			Tile tile = GetTile(a_point);
			return tile != null && tile.type == TileType.TT_FLOOR && !tile.ObjectsOnTile.Exists(a_other => a_other.BlockTile(a_object, tile));
		}

		/// <summary>
		/// The shortest walk of a_object from a_from toward a_to on a_level (-1 the current one),
		/// without a_from when a_excludeStart; a_to may be blocked when a_allowBlockedTarget. With
		/// a_searchDepth above 0 only that many steps are searched, and the walk goes as near a_to
		/// as they reach.
		/// </summary>
		public void GetPathToTile(ref List<Point> a_path, Point a_from, Point a_to, ObjectBehavior a_object, bool a_allowBlockedTarget, int a_level, bool a_excludeStart, int a_searchDepth, bool a_debug)
		{
			a_path.Clear();
			int level = a_level < 0 ? CurrentLevel : a_level;
			Dictionary<Point, Point> cameFrom = new Dictionary<Point, Point>();
			Dictionary<Point, int> depth = new Dictionary<Point, int>();
			Queue<Point> open = new Queue<Point>();
			cameFrom[a_from] = a_from;
			depth[a_from] = 0;
			open.Enqueue(a_from);
			Point best = a_from;
			while (open.Count > 0)
			{
				Point point = open.Dequeue();
				if (point.Distance(a_to) < best.Distance(a_to))
				{
					best = point;
				}
				if (point == a_to || (a_searchDepth > 0 && depth[point] >= a_searchDepth))
				{
					continue;
				}
				foreach (Point step in sm_steps)
				{
					Point next = point + step;
					Tile tile = GetTile(next, level);
					bool walkable = next == a_to && a_allowBlockedTarget ? tile != null && tile.type == TileType.TT_FLOOR : level == CurrentLevel && IsTileOpen(next, a_object);
					if (!cameFrom.ContainsKey(next) && walkable)
					{
						cameFrom[next] = point;
						depth[next] = depth[point] + 1;
						open.Enqueue(next);
					}
				}
			}
			for (Point point = best; point != a_from; point = cameFrom[point])
			{
				a_path.Insert(0, point);
			}
			if (!a_excludeStart)
			{
				a_path.Insert(0, a_from);
			}
			if (a_debug)
			{
				Logger.LogStatus("Map", "Path of " + a_object.name + ": " + string.Join(" ", a_path));
			}
		}

		/// <summary>A tap on a_tile: the object on it reacts, or the player walks there.</summary>
		public void OnTileClicked(Tile a_tile)
		{
			ObjectBehavior target = a_tile.ObjectsOnTile.FindLast(a_object => a_object != PlayerComponent && !a_object.m_removed);
			if (target != null)
			{
				target.DoObjectClickBehavior();
			}
			else
			{
				MovePlayer(a_tile);
			}
		}

		public void MovePlayer(Tile a_tile)
		{
			List<Point> path = PathForPlayer(a_tile);
			if (path != null)
			{
				PlayerComponent.Move(path);
			}
		}

		/// <summary>The player walks up beside a_tile.</summary>
		public void MovePlayerAdjacent(Tile a_tile, ObjectBehavior a_object)
		{
			List<Point> path = PathForPlayer(a_tile);
			if (path != null && path.Count > 0)
			{
				path.RemoveAt(path.Count - 1);
				PlayerComponent.Move(path);
			}
		}

		private List<Point> PathForPlayer(Tile a_tile)
		{
			if (PlayerComponent == null || a_tile == null || (TurnManager.sm_Instance != null && TurnManager.sm_Instance.IsEncounterActive))
			{
				return null;
			}
			Point from = PlayerComponent.TargetWorldMovePoint != Point.invalid ? PlayerComponent.TargetWorldMovePoint : PlayerComponent.ParentTile.MapPoint;
			List<Point> path = new List<Point>();
			GetPathToTile(ref path, from, a_tile.MapPoint, PlayerComponent, true, -1, true, 0, false);
			return path;
		}

		/// <summary>The player takes a step: a turn for the objects of the level.</summary>
		public void OnPlayerTurn()
		{
			m_mapTime.IncrementTime(1.0f);
			foreach (ObjectBehavior mapObject in m_objects.ToArray())
			{
				if (!mapObject.m_removed && mapObject.m_turnCounter != null && mapObject.ParentLevelInfo == levelInfo[CurrentLevel])
				{
					mapObject.m_turnCounter.Tick(m_mapTime.DeltaSeconds);
				}
			}
			m_mapTime.ClearDelta();
			ProcessRemovals();
		}

		/// <summary>
		/// a_mob met the player: its encounter starts, with the damage the mob took on the map;
		/// it is the primary target when the objective targets it. a_saveMapState saves the map run first.
		/// </summary>
		public void OnEnterEncounter(Mob a_mob, Encounter a_encounter, bool a_saveMapState)
		{
			PlayerComponent.StopMoving();
			if (a_saveMapState)
			{
				TurnManager.sm_Instance.UpdateAndSavePlayerData(false);
			}
			TargetObjective target = Objective as TargetObjective;
			TemplateID templateID = a_encounter.GetComponent<TemplateID>();
			bool primaryTarget = target != null && templateID != null && (int)templateID == target.EncounterTID;
			TurnManager.sm_Instance.StartEncounter(a_encounter, primaryTarget, a_mob.PendingShieldDamagePercent, a_mob.PendingHealthDamagePercent);
		}

		/// <summary>The player took a_exit: on to the next level, or off the map, won, from the last.</summary>
		public void OnExitReached(Exit a_exit)
		{
			if (CurrentLevel < levelInfo.Length - 1)
			{
				EnterLevel(CurrentLevel + 1, a_exit.ID);
			}
			else if (TurnManager.sm_Instance != null)
			{
				TurnManager.sm_Instance.EndMap(BattleLeaveReason.WIN, false, true, BattleLeaveReason.WIN);
			}
		}

		/// <summary>
		/// Takes a_object off the map once the current step or frame is done: OnRemove first when
		/// a_callOnRemove, its GameObject destroyed when a_destroy, the player data saved when a_save.
		/// </summary>
		public void QueueObjectForRemoval(ObjectBehavior a_object, bool a_callOnRemove, bool a_destroy, bool a_save)
		{
			if (m_removals.Exists(a_removal => a_removal.m_object == a_object))
			{
				return;
			}
			a_object.m_removed = true;
			m_removals.Add(new Removal { m_object = a_object, m_callOnRemove = a_callOnRemove, m_destroy = a_destroy, m_save = a_save });
		}

		private void ProcessRemovals()
		{
			Removal[] removals = m_removals.ToArray();
			m_removals.Clear();
			foreach (Removal removal in removals)
			{
				if (removal.m_callOnRemove)
				{
					removal.m_object.OnRemove();
				}
				m_objects.Remove(removal.m_object);
				if (removal.m_object.ParentTile != null)
				{
					removal.m_object.ParentTile.ObjectsOnTile.Remove(removal.m_object);
				}
				if (removal.m_destroy)
				{
					Destroy(removal.m_object.gameObject);
				}
				if (removal.m_save)
				{
					PersistManager.Instance().SavePlayerData(false);
				}
			}
		}
	}
}

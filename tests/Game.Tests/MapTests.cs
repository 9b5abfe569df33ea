/*
 * Drives the encounter map, its mobs and map objects, the star map, the fuel bar and the level
 * loader frame by frame through SceneTest, asserting what each shows or saves. The constructor
 * writes the JSON prefabs of sm_resources as files under a MapTests resource folder, points the
 * save folder at a fresh temporary directory and registers the room map under ROOM; Dispose undoes
 * each of these. Most tests first write a map run into the player data, then instantiate the
 * battle scene, whose MapUI opens that map. They then move the player by MoveObjectToTile, or by
 * Tap, which clicks a tile and runs one frame per step. Objects are placed through Spawn, which
 * always uses level 0, and checked through At and Objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using EncounterMap;
using EncounterMap.ObjectBehaviors;
using EncounterMap.Objectives;
using EncounterMap.Tiles;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

using Object = UnityEngine.Object;

/// <summary>
/// Dispose overrides the SceneTest one and calls it before restoring what the constructor changed.
/// </summary>
public class MapTests : SceneTest, IDisposable
{
	/// <summary>
	/// Template IDs passed to AssetCacher and the manifest; only ROOM is registered by this class,
	/// in the constructor, for the room map written here, while the others are looked up as they
	/// are.
	/// </summary>
	const int MAP = 1475126001, ROOM = 1475126099, MOB = 1475126005, JAMMER = 1475126007, LOOT = 1475126008, KEY = 1475126011, ENCOUNTER = 1475126009, GAS = 368905163;

	// An invasion map of one open 7x7 room (no exit: its boss ends it) and no objects of its own, to
	// place them by hand; the battle scene that opens the map of the map run; the HUD and the star map.
	static readonly string[][] sm_resources =
	{
		new[] { "Room", "{\"rect\": true, \"components\": [{\"type\": \"EncounterMap.Chunk\", \"fields\": {\"m_layout\": [" + string.Join(", ", Enumerable.Repeat("\".......\"", 7)) + "]}}, {\"type\": \"EncounterMap.ChunkDescriptor\"}]}" },
		new[] { "RoomMap", "{\"rect\": true, \"components\": [{\"type\": \"EncounterMap.Objectives.InvasionObjective\"}, {\"type\": \"EncounterMap.Map\", \"fields\": {"
			+ "\"levelInfo\": [{\"width\": 1, \"height\": 1, \"m_numberOfExits\": 0, \"m_rootGameObject\": {\"ref\": \"Level\"}}], \"m_chunks\": [{\"resource\": \"MapTests/Room\", \"type\": \"EncounterMap.ChunkDescriptor\"}],"
			+ "\"m_playerObject\": {\"resource\": \"map/Player\"}, \"m_encounterMapData\": {\"resource\": \"map/EncounterMapData\"}}}],"
			+ "\"children\": [{\"name\": \"Level\", \"rect\": true, \"components\": [{\"type\": \"EncounterMap.Tiles.TileSetProvider\", \"fields\": {\"m_tileSets\": [{\"m_sprite\": {\"resource\": \"map/Blank\"}}]}}]}]}" },
		new[] { "Battle", "{\"components\": [{\"type\": \"TurnManager\", \"fields\": {\"m_Board\": {\"ref\": \"Board\"}, \"m_BattleGround\": {\"ref\": \"Ground\"}, \"m_HeroSpawnPoint\": {\"ref\": \"Ground/HeroSpawn\"},"
			+ "\"m_FuryBotSpawnPoint\": {\"ref\": \"Ground\"}, \"m_ScreenTop\": {\"ref\": \"Top\"}, \"m_screenTopAnchor\": {\"ref\": \"Top\", \"type\": \"Transform\"}, \"m_screenBottomAnchor\": {\"ref\": \"Top\", \"type\": \"Transform\"},"
			+ "\"m_BattleMapSpawn\": {\"ref\": \"MapSpawn\"}, \"m_backpackObject\": {\"ref\": \"Top\"}, \"m_MapUI\": {\"ref\": \"MapSpawn\", \"type\": \"MapUI\"}}}],"
			+ "\"children\": [{\"name\": \"Board\", \"components\": [{\"type\": \"BoardBehavior\", \"fields\": {\"m_TilePrefabs\": [{\"resource\": \"Battle/TileRed\"}, {\"resource\": \"Battle/TileBlue\"}]}}]},"
			+ "{\"name\": \"Ground\", \"children\": [{\"name\": \"SmallSpawn1\"}, {\"name\": \"HeroSpawn\", \"children\": [{\"name\": \"Hero\", \"components\": [{\"type\": \"HeroCharacter\", \"fields\": {\"m_LevelTable\": {\"resource\": \"Battle/HeroLevels\"}}}],"
			+ "\"children\": [{\"name\": \"Skeleton\", \"components\": [{\"type\": \"Animator\"}]}]}]}]}, {\"name\": \"Top\", \"children\": [{\"name\": \"Backpack\", \"active\": false, \"components\": [{\"type\": \"BackpackUI\", \"fields\": {\"m_onLootCollect\": {}}}]}]}, {\"name\": \"MapSpawn\", \"components\": [{\"type\": \"MapUI\"}]}]}" },
		new[] { "Hud", "{\"components\": [{\"type\": \"HudController\", \"enabled\": false, \"fields\": {\"m_BackButtonAnchor\": {\"ref\": \"Back\"}, \"m_StoreButtonAnchor\": {\"ref\": \"Back\"}, \"m_HomeButtonAnchor\": {\"ref\": \"Back\"},"
			+ "\"m_LeaveMapButtonAnchor\": {\"ref\": \"Back\"}, \"m_StoreUI\": {\"ref\": \"Store\", \"type\": \"StoreUI\"}, \"m_UIBarSpawnPoint\": {\"ref\": \"Bar\"}}}, {\"type\": \"CurrencyDisplayUI\"}],"
			+ "\"children\": [{\"name\": \"Back\"}, {\"name\": \"Bar\", \"position\": [0, 500, 0]}, {\"name\": \"Store\", \"active\": false, \"components\": [{\"type\": \"StoreUI\"}]}, {\"name\": \"Fuel\", \"components\": [{\"type\": \"Animator\"}, {\"type\": \"FuelBarUI\", \"fields\": {"
			+ "\"m_FuelTankText\": {\"ref\": \"Fuel/Tank\", \"type\": \"Text\"}, \"m_FuelRefillText\": {\"ref\": \"Fuel/Refill\", \"type\": \"Text\"}, \"m_fuelGlowAnimator\": {\"ref\": \"Fuel\", \"type\": \"Animator\"},"
			+ "\"m_fuelBarButton\": {\"ref\": \"Fuel/Buy\", \"type\": \"Button\"}, \"m_fillImage\": {\"ref\": \"Fuel\", \"type\": \"Image\"}}}, {\"type\": \"Image\"}], \"children\": [{\"name\": \"Tank\", \"components\": [{\"type\": \"Text\"}]}, {\"name\": \"Refill\", \"components\": [{\"type\": \"Text\"}]},"
			+ "{\"name\": \"Buy\", \"components\": [{\"type\": \"Button\", \"fields\": {\"m_OnClick\": {\"m_PersistentCalls\": [{\"m_Target\": {\"ref\": \"Fuel\", \"type\": \"FuelBarUI\"}, \"m_MethodName\": \"OnOpenStoreButton\"}]}}}]}]}]}" },
		new[] { "StarMap", "{\"components\": [{\"type\": \"StarMapInitStateManager\"}, {\"type\": \"StarMapUI\", \"fields\": {\"m_pLaunchUISpawnPoint\": {\"ref\": \"Launch\"}, \"m_pQuestUISpawnPoint\": {\"ref\": \"Quest\"},"
			+ "\"m_pSelectGridUISpawnPoint\": {\"ref\": \"Grid\"}, \"m_pMissionNotificationUI\": {\"ref\": \"Notification\", \"type\": \"MissionNotificationUI\"}, \"m_zones\": [{\"ref\": \"Scroll/Content/Zone\", \"type\": \"EncounterMapZone\"}],"
			+ "\"m_buttonDock\": {\"ref\": \"Dock\", \"type\": \"RolloutButtonUI\"}, \"m_initState\": {\"ref\": \"\", \"type\": \"StarMapInitStateManager\"}, \"m_catalogInstance\": {\"ref\": \"Catalog\", \"type\": \"UI.Crew.CrewCatalogUI\"}}}],"
			+ "\"children\": [{\"name\": \"Catalog\", \"components\": [{\"type\": \"UI.Crew.CrewCatalogUI\", \"fields\": {\"m_grid\": {\"ref\": \"Catalog/Grid\"}, \"m_gridItemPrefab\": {\"resource\": \"ui/CompanionCard\"}}}], \"children\": [{\"name\": \"Grid\"}]}, {\"name\": \"Launch\"}, {\"name\": \"Quest\"}, {\"name\": \"Grid\"}, {\"name\": \"Notification\", \"components\": [{\"type\": \"Animator\"}, {\"type\": \"MissionNotificationUI\"}]},"
			+ "{\"name\": \"Dock\", \"components\": [{\"type\": \"Button\"}, {\"type\": \"RolloutButtonUI\", \"fields\": {\"m_button\": {\"ref\": \"Dock\", \"type\": \"Button\"}, \"m_alert\": {\"ref\": \"Dock\"}}}]},"
			+ "{\"name\": \"Scroll\", \"rect\": true, \"components\": [{\"type\": \"ScrollRect\", \"fields\": {\"content\": {\"ref\": \"Scroll/Content\", \"type\": \"RectTransform\"}}}], \"children\": [{\"name\": \"Content\", \"rect\": true, \"children\": [{\"name\": \"Zone\","
			+ "\"components\": [{\"type\": \"EncounterMapZone\", \"fields\": {\"m_nZoneID\": 1}}], \"children\": [{\"name\": \"Planet\", \"rect\": true, \"components\": [{\"type\": \"EncounterMapNode\", \"fields\": {\"m_iEncounterMap\": 1475126001, \"m_nFuelCost\": 5,"
			+ "\"m_EncounterMapName\": {\"m_localizationSection\": \"EncounterMap\", \"m_localizationKey\": \"Name\"}}}]}]}]}]}]}" },
	};

	/// <summary>
	/// Field initializers run before the constructor body, so these capture the save path and frame
	/// time before the constructor overwrites them, and Dispose puts them back.
	/// </summary>
	readonly string m_previousPath = Application.persistentDataPath;
	readonly float m_previousFrameTime = Engine.FrameTime;

	public MapTests()
	{
		// A new GUID folder per test keeps each test's saves apart; Dispose deletes it
		// recursively.
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "MapTests-" + Guid.NewGuid());
		// File.WriteAllText does not create folders, so the MapTests folder must exist before the
		// loop writes into it.
		Directory.CreateDirectory(Path.Combine(Resources.RootPath, "MapTests"));
		foreach (string[] resource in sm_resources)
		{
			// Each entry is a name and its JSON, written as name.json and later loaded as
			// "MapTests/name" (for example "MapTests/Battle").
			File.WriteAllText(Path.Combine(Resources.RootPath, "MapTests", resource[0] + ".json"), resource[1]);
		}
		// Drops unreferenced assets, so loads under these names go back to the files just written
		// rather than earlier copies.
		Resources.UnloadUnusedAssets();
		// Lets StartMap(ROOM) and AssetCacher find the room map by template ID; the path names the
		// RoomMap resource written above.
		Manifest()[ROOM] = new AssetPath("MapTests/RoomMap.prefab");
		// The wallet must be initialized before SetFuel reads and changes the fuel balance.
		Wallet.Instance().Initialize();
		// A step of the player takes one frame.
		Engine.FrameTime = 0.3f;
	}

	/// <summary>
	/// The save folder is deleted while persistentDataPath still points at it, and only then is the
	/// old path restored; done the other way round, the temporary folder would be left behind.
	/// </summary>
	public override void Dispose()
	{
		base.Dispose();
		Engine.FrameTime = m_previousFrameTime;
		// Recursive, as the folder holds every file written by the constructor.
		Directory.Delete(Path.Combine(Resources.RootPath, "MapTests"), true);
		Directory.Delete(Application.persistentDataPath, true);
		Application.persistentDataPath = m_previousPath;
	}

	static GameObject Prefab(int a_tid)
	{
		// Returns the template itself from the cache, not an instance; Spawn and Instantiate make
		// the copies.
		return AssetCacher.Instance().CacheAsset(a_tid);
	}

	/// <summary>The battle scene opens the map of a new map run of a_mapTID, which starts.</summary>
	static Map StartMap(int a_mapTID)
	{
		// Seed 5 is fixed so the generated layout is the same on every run; the run must be in the
		// player data before the battle scene is created, which opens the map it names.
		PersistManager.Instance().GetPlayerData().m_pEncounterMap = new PersistManager.EncounterMap { m_nEncounterMapID = a_mapTID, m_mapSeed = 5 };
		TurnManager battle = Object.Instantiate(Resources.Load<GameObject>("MapTests/Battle")).GetComponent<TurnManager>();
		// Two frames let the battle scene and its MapUI build the map before it is returned.
		Frames(2);
		return battle.MapUI.Map;
	}

	/// <summary>The room map, the player standing at (3, 3).</summary>
	static Map StartRoom()
	{
		Map map = StartMap(ROOM);
		// (3, 3) is the centre of the 7x7 room, so every tile lies within three steps of the
		// player's start.
		map.MoveObjectToTile(map.GetLevelInfo(0), new Point(3, 3), map.PlayerComponent, false);
		return map;
	}

	static T Spawn<T>(Map a_map, int a_tid, int a_x, int a_y, GenericSpawnData a_spawnData) where T : ObjectBehavior
	{
		// The cast throws InvalidCastException if the prefab's behaviour is not a T; the tile is
		// looked up on the map by point while the level passed is always level 0.
		return (T)a_map.SpawnObject(a_map.GetLevelInfo(0), a_map.GetTile(new Point(a_x, a_y)), Prefab(a_tid), a_spawnData, true);
	}

	static Mob SpawnMob(Map a_map, Mob.MobType a_type, int a_sightRange, int a_x, int a_y, bool a_playSpawnEffect = false)
	{
		// Sight range 0 (used by the gas and spawn-effect tests) keeps a guard from reacting to
		// the player.
		Mob.MobSpawnData spawnData = new Mob.MobSpawnData { m_Type = a_type, m_SightRange = a_sightRange, m_playSpawnEffect = a_playSpawnEffect };
		// The ENCOUNTER prefab is passed as the mob's only game object parameter.
		spawnData.GameObjectParameters = new List<GameObject> { Prefab(ENCOUNTER) };
		return Spawn<Mob>(a_map, MOB, a_x, a_y, spawnData);
	}

	/// <summary>Taps the tile and lets the player walk a_steps steps.</summary>
	static void Tap(Map a_map, int a_x, int a_y, int a_steps)
	{
		// The click comes with no pointer data; with a frame time of 0.3 s each frame covers one
		// step, so a_steps frames walk a_steps tiles.
		a_map.GetTile(new Point(a_x, a_y)).OnPointerClick(null);
		Frames(a_steps);
	}

	static Point At(ObjectBehavior a_object)
	{
		// Throws if the object is not standing on a tile.
		return a_object.ParentTile.MapPoint;
	}

	static List<T> Objects<T>(LevelInfo a_level) where T : ObjectBehavior
	{
		// Walks every tile of every chunk, so the list is ordered by chunk and then by tile; it is
		// empty when no object of type T is on the level.
		return a_level.Chunks.SelectMany(a_chunk => a_chunk.Tiles).SelectMany(a_tile => a_tile.ObjectsOnTile).OfType<T>().ToList();
	}

	static T Load<T>(string a_resource) where T : Component
	{
		// Returns null if the instantiated prefab has no component of type T.
		return Object.Instantiate(Resources.Load<GameObject>(a_resource)).GetComponent<T>();
	}

	static void SetFuel(int a_fuel)
	{
		CatsCurrency fuel = Wallet.Instance().Fuel;
		// Removes the whole balance first (the cast drops any fractional part), then adds the
		// wanted amount: a balance of 12 with a_fuel 7 becomes 0 and then 7.
		fuel.Subtract((int)fuel.Balance, CatsCurrencyHelper.CreatePurchaseInfo(Accounting.Ledger.Reason.Consume));
		fuel.Add(a_fuel, CatsCurrencyHelper.CreatePurchaseInfo(Accounting.Ledger.Reason.Reward));
	}

	static StarMapUI StarMap()
	{
		// The HUD instance is set before the star map exists, so it is in place by the star map's
		// first frame.
		HudController.instance = Load<HudController>("MapTests/Hud");
		StarMapUI starMap = Load<StarMapUI>("MapTests/StarMap");
		// One frame lets the star map and its intro state manager start.
		Frames(1);
		return starMap;
	}

	/// <summary>
	/// Generates MAP from seed 5 and checks chunk joins, object placement, repeatability and the
	/// move to the next level.
	/// </summary>
	[Fact]
	public void AMapFromASeedJoinsItsChunksByTheirEdgesAndPlacesEntryExitAndLoot()
	{
		Map map = StartMap(MAP);
		LevelInfo level = map.GetLevelInfo(0);
		// Level 0 of MAP is a 2x2 grid of chunks.
		Assert.Equal(4, level.Chunks.Count);
		for (int y = 0; y < 2; ++y)
		{
			for (int x = 0; x < 2; ++x)
			{
				int[] edges = level.GetChunk(new Point(x, y)).GetComponent<ChunkDescriptor>().m_EdgeMasks;
				// Edge masks 1 and 3 face each other along x, 0 and 2 along y: chunk (0, y)'s mask
				// 1 must equal chunk (1, y)'s mask 3, and a mask on the grid's outer border must
				// be 0.
				Assert.Equal(x == 1 ? 0 : level.GetChunk(new Point(1, y)).GetComponent<ChunkDescriptor>().m_EdgeMasks[3], edges[1]);
				Assert.Equal(y == 1 ? 0 : level.GetChunk(new Point(x, 1)).GetComponent<ChunkDescriptor>().m_EdgeMasks[0], edges[2]);
				// The left edge of the x = 0 column and the top edge of the y = 0 row are outer
				// borders.
				Assert.True(x > 0 || edges[3] == 0);
				Assert.True(y > 0 || edges[0] == 0);
			}
		}

		// The player starts in the entry chunk, the mob elsewhere, showing one difficulty pip for its one small enemy; the exit can be walked to.
		Point entry = level.EntryChunkPoints[0];
		Assert.Equal(entry, level.GetChunkPointFromMapPoint(At(map.PlayerComponent)));
		Mob mob = Assert.Single(Objects<Mob>(level));
		Assert.NotEqual(entry, level.GetChunkPointFromMapPoint(At(mob)));
		// Only the first of the three difficulty pips under the mob's appearance is shown.
		Assert.Equal(new[] { true, false, false }, new[] { "Pip1", "Pip2", "Pip3" }.Select(a_pip => mob.transform.Find("MobAppearance(Clone)/" + a_pip).gameObject.activeSelf));
		Assert.Single(Objects<LootObject>(level));
		Exit exit = Assert.Single(Objects<Exit>(level));
		Assert.Equal(level.ExitChunkPoints[0], level.GetChunkPointFromMapPoint(At(exit)));
		List<Point> path = new List<Point>();
		// A path found from the player to the exit must end on the exit's tile.
		map.GetPathToTile(ref path, At(map.PlayerComponent), At(exit), map.PlayerComponent, true, -1, true, 0, false);
		Assert.Equal(At(exit), path.Last());

		// The same seed makes the same map.
		Map again = Object.Instantiate(Prefab(MAP)).GetComponent<Map>();
		Frames(1);
		// Chunk names in order stand for the layout: both maps must list the same names.
		Assert.Equal(level.Chunks.Select(a_chunk => a_chunk.name), again.GetLevelInfo(0).Chunks.Select(a_chunk => a_chunk.name));

		// Through the exit the player comes onto the next level in the chunk of its entry, which is where the exit was.
		map.MoveObjectToTile(level, At(exit), map.PlayerComponent, false);
		LevelInfo next = map.GetLevelInfo(1);
		Assert.Equal(1, map.CurrentLevel);
		// The new level's entry chunk has the same chunk point as the exit chunk just left.
		Assert.Equal(level.ExitChunkPoints[0], next.EntryChunkPoints[0]);
		Assert.Equal(next.EntryChunkPoints[0], next.GetChunkPointFromMapPoint(At(Assert.Single(Objects<Entry>(next)))));
		Assert.Equal(next.EntryChunkPoints[0], next.GetChunkPointFromMapPoint(At(map.PlayerComponent)));
	}

	[Fact]
	public void PickingUpLootAndLeavingAnExploreMapByItsLastExitMeetTheirTutorialAndMissions()
	{
		GlobalRules.Instance(); // the _GlobalScripts, with their MissionManager
		// The Explore arc becomes the only daily arc, started, so it counts events from this map
		// run.
		List<Platform.MissionSystem.MissionArcProgress> arcs = MissionsTests.StartDailyArcs("missions/arcs/Explore");
		TreasureCollectedCondition treasure = new TreasureCollectedCondition();
		Map map = StartMap(MAP);
		// The condition watches this map's game object.
		treasure.Start(map.gameObject);
		LevelInfo first = map.GetLevelInfo(0), last = map.GetLevelInfo(1);

		// Moving straight onto the loot collects it, which both satisfies the condition and
		// records the loot in the map run's m_lootCollected.
		map.MoveObjectToTile(first, At(Objects<LootObject>(first).Single()), map.PlayerComponent, false);
		Assert.True(treasure.IsSatisfied());
		Assert.Equal(new[] { "TID:1475127011" }, PersistManager.Instance().GetPlayerData().m_pEncounterMap.m_lootCollected);
		// Level 1 is the last level of MAP, so leaving by its exit ends the run; the frame after
		// lets that end be handled.
		map.MoveObjectToTile(first, At(Objects<Exit>(first).Single()), map.PlayerComponent, false);
		map.MoveObjectToTile(last, At(Objects<Exit>(last).Single()), map.PlayerComponent, false);
		Frames(1);

		// With the story arc added, the assertion needs each of the two arcs to have counted
		// exactly one event.
		arcs.Add(PersistManager.Instance().GetPlayerData().MissionContainer.GetStoryMission());
		Assert.Equal(new[] { 1, 1 }, MissionsTests.FirstGoalCounts(arcs));
	}

	[Fact]
	public void MobsGuardWanderAndHuntOnThePlayersSteps()
	{
		// One step from (3, 3) to (3, 4), then a check on how each mob type reacts.
		Map map = StartRoom();
		// From (1, 4) with sight 2, this guard is two tiles from the player's new tile and steps
		// to (2, 4).
		Mob nearGuard = SpawnMob(map, Mob.MobType.GUARD, 2, 1, 4);
		// This guard at (0, 0) is out of its sight and stays put.
		Mob farGuard = SpawnMob(map, Mob.MobType.GUARD, 2, 0, 0);
		Mob wanderer = SpawnMob(map, Mob.MobType.WANDERER, 1, 5, 1);
		Mob hunter = SpawnMob(map, Mob.MobType.HUNTER, 1, 6, 6);

		// Two frames for a single step leave time for the mobs' reaction to that step.
		Tap(map, 3, 4, 2);
		Assert.Equal(new Point(3, 4), At(map.PlayerComponent));
		Assert.Equal(new Point(2, 4), At(nearGuard));
		Assert.Equal(new Point(0, 0), At(farGuard));
		// The wanderer ends exactly one tile from its start, whichever way it went.
		Assert.Equal(1, At(wanderer).Distance(new Point(5, 1)));
		Assert.Equal(4, At(hunter).Distance(new Point(3, 4)));
	}

	[Fact]
	public void AMobThatMeetsThePlayerStartsItsBattle()
	{
		Map map = StartRoom();
		// Sight 1 from (3, 5): the player at (3, 3) starts out of sight, and the one frame lets
		// the mob settle first.
		Mob hunter = SpawnMob(map, Mob.MobType.HUNTER, 1, 3, 5);
		Frames(1);

		// Tapping the mob walks the player to it; it comes to meet the player half way.
		map.GetTile(new Point(3, 5)).OnPointerClick(null);
		Frames(2);
		// Meeting at (3, 4), one tile each, starts the battle and removes the mob; the Unity null
		// check is true once the mob's object is destroyed.
		Assert.True(TurnManager.sm_Instance.IsEncounterActive);
		Assert.True(hunter == null);
		Assert.Equal(new Point(3, 4), At(map.PlayerComponent));
		// The player's walk target is cleared, so the player does not resume the walk after the
		// battle.
		Assert.Equal(Point.invalid, map.PlayerComponent.TargetWorldMovePoint);
	}

	[Fact]
	public void AMobWhoseSpawnDataPlaysTheSpawnEffectTeleportsIn()
	{
		Map map = StartRoom();
		// Sight 0 keeps the guard still while the effect plays.
		Mob mob = SpawnMob(map, Mob.MobType.GUARD, 0, 5, 5, true);
		TeleportEffect effect = mob.GetComponentInChildren<TeleportEffect>();
		Image head = mob.GetComponentInChildren<EncounterMap.ObjectApperance.ObjectAppearance>().HeadImage;
		// The teleport effect shows the mob's head sprite on its own icon while the mob's head is
		// hidden.
		Assert.Same(head.sprite, effect.transform.Find("MinimapIcon").GetComponent<Image>().sprite);
		Assert.False(head.enabled);

		// After four frames the effect has destroyed itself and the head is shown again.
		Frames(4);
		Assert.True(effect == null);
		Assert.True(head.enabled);
	}

	[Fact]
	public void PoisonGasSpreadsEachTurnAndHarmsAMobInIt()
	{
		Map map = StartRoom();
		Mob mob = SpawnMob(map, Mob.MobType.GUARD, 0, 5, 5);
		// A starting size of 3 makes three cloud objects.
		PoisonGasCloud.PoisonGasCloudSpawnData gasData = new PoisonGasCloud.PoisonGasCloudSpawnData { m_startingSize = 3 };
		Spawn<PoisonGasCloud>(map, GAS, 5, 5, gasData);
		Assert.Equal(3, Objects<PoisonGasCloud>(map.GetLevelInfo(0)).Count);
		// The mob standing in the gas already has 10% health damage pending.
		Assert.Equal(0.1f, mob.PendingHealthDamagePercent, 3);

		// One step, from (3, 3) to (3, 2), is one turn: the gas grows from three clouds to four,
		// and the damaged mob is still on the map.
		Tap(map, 3, 2, 1);
		Assert.Equal(4, Objects<PoisonGasCloud>(map.GetLevelInfo(0)).Count);
		Assert.False(mob.m_removed);
	}

	[Fact]
	public void ASignalJammerHidesWhatIsFarFromThePlayerAndCanBeDestroyed()
	{
		Map map = StartRoom();
		// The player starts in the far corner from the jammer at (6, 6), with the loot at (4, 4)
		// between them.
		map.MoveObjectToTile(map.GetLevelInfo(0), new Point(0, 0), map.PlayerComponent, false);
		LootObject loot = Spawn<LootObject>(map, LOOT, 4, 4, null);
		SignalJammer jammer = Spawn<SignalJammer>(map, JAMMER, 6, 6, new SignalJammer.SignalJammerSpawnData { m_jamRange = 2 });
		Tile lootTile = loot.ParentTile;
		// A jam range of 2 gives nine effect objects.
		Assert.Equal(9, Object.FindObjectsOfType<SignalJammerEffect>().Length);

		// After one step, to (1, 0), the loot's tile is jammed and the loot is hidden.
		Tap(map, 1, 0, 1);
		Assert.True(lootTile.HasJammers());
		Assert.False(loot.Visible);

		// Within three steps of where the player stands as a turn begins, the jamming lifts.
		Tap(map, 3, 4, 6);
		Assert.False(lootTile.HasJammers());
		Assert.True(loot.Visible);

		// Tapped from afar the player walks up to it; tapped again it is destroyed.
		Tap(map, 6, 6, 4);
		Assert.True(At(map.PlayerComponent).InArea(new Point(6, 6), 1, 1));
		Tap(map, 6, 6, 1);
		Assert.True(jammer == null);
		// Destroying the jammer removes every effect object and clears the jamming on the tiles
		// around it, such as (6, 5).
		Assert.Empty(Object.FindObjectsOfType<SignalJammerEffect>());
		Assert.False(map.GetTile(new Point(6, 5)).HasJammers());
		// Single throws unless the save holds exactly one jammer record.
		SignalJammerSerializedData saved = (SignalJammerSerializedData)PersistManager.Instance().GetPlayerData().m_pEncounterMap.m_itemData.Values.Single(a_data => a_data is SignalJammerSerializedData);
		Assert.True(saved.m_removed);
	}

	[Fact]
	public void OnARescueMapAKeyThePlayerStepsOnFliesToTheHudsKeyCounterAndCounts()
	{
		// The HUD is loaded first, because the key counter comes from it.
		HudController.instance = Load<HudController>("MapTests/Hud");
		Map map = StartRoom();
		// DestroyImmediate removes the room map's invasion objective at once; Destroy would wait
		// for the end of the frame, leaving two objectives on the map while the rescue objective
		// is added.
		Object.DestroyImmediate(map.Objective);
		RescueObjective rescue = map.gameObject.AddComponent<RescueObjective>();
		KeyObject key = Spawn<KeyObject>(map, KEY, 3, 4, null);
		RescueObjectiveUI counter = HudController.instance.GetRescueObjectiveUI();
		// The world position the icon flies to.
		Vector3 target = counter.GetKeysImage().transform.position;

		// The key leaves the map at once; its icon flies from it to the counter.
		Tap(map, 3, 4, 1);
		// One step onto (3, 4) takes the key off its tile at once.
		Assert.DoesNotContain(key, key.ParentTile.ObjectsOnTile);
		Transform icon = GameObject.Find("KeyIcon").transform;
		float start = Vector2.Distance(icon.position, target);
		Frames(2);
		// After two frames the icon is at most half its starting distance from the counter, while
		// the key is not counted yet.
		Assert.InRange(Vector2.Distance(icon.position, target), 0f, start / 2f);
		Assert.Equal(0, rescue.KeyCount);

		Frames(2);
		// After two more frames the key and icon are destroyed, and only then does the count rise
		// to one and the counter read "1".
		Assert.True(key == null && icon == null);
		Assert.Equal(1, rescue.KeyCount);
		Assert.Equal("1", counter.GetComponentInChildren<Text>().text);
	}

	[Fact]
	public void TheStarMapsIntroShowsOffersStoryAndTheMainMissionsRewardsInOrder()
	{
		PersistManager.PlayerData player = PersistManager.Instance().GetPlayerData();
		// Marking the merchant rescued and all tutorials seen keeps other popups out of the intro.
		player.m_merchantRescued = true;
		player.m_markAllTutorialsSeen = true;
		MissionManager missions = GlobalRules.Instance().GetComponentInChildren<MissionManager>();
		missions.ValidateBonusMission(false);
		EventParticipant participant = new EventParticipant();
		participant.AddData(new MapGameObjectData(123));
		// Completing a map run before the star map opens gives the intro a main mission to
		// complete.
		missions.RaiseMissionArcEvent(new CompleteEncounterMapEvent(), participant);

		StarMapUI starMap = StarMap();
		StarMapInitStateManager intro = starMap.GetComponent<StarMapInitStateManager>();
		List<StarMapInitState> states = new List<StarMapInitState> { intro.InitState };
		// Runs eight frames and records each state that differs from the last recorded one, so a
		// state held for several frames is listed once; a state entered and left within one frame
		// is not seen.
		Action run = () =>
		{
			for (int i = 0; i < 8; ++i)
			{
				Frames(1);
				if (states.Last() != intro.InitState)
				{
					states.Add(intro.InitState);
				}
			}
		};
		run();
		// Back stays off while the intro runs.
		Assert.False(starMap.OnCanUseBack());

		// The quest window the intro opened claims the main mission; its rewards show in a loot window.
		Button claim = QuestUI.Instance.GetComponentsInChildren<Button>().First(a_button => a_button.name == "CompleteButton" && a_button.GetComponentInParent<QuestDetailsUI>() != null);
		claim.onClick.Invoke();
		run();
		// Closing the loot window lets the intro move on from collecting rewards.
		Object.Destroy(LootWindowUI.Instance.gameObject);
		run();
		Assert.Equal(new[] { StarMapInitState.DMHI_OFFER_SHOWING, StarMapInitState.STORY_DIALOGS_SHOWING, StarMapInitState.COMPLETE_MAIN_MISSION,
			StarMapInitState.COLLECTING_MISSION_REWARDS, StarMapInitState.FINISHED }, states);
		// The finished state is also saved in the player data.
		Assert.Equal(StarMapInitState.FINISHED, player.m_starMapInitState);
		Assert.True(starMap.OnCanUseBack());
	}

	[Fact]
	public void TheStarMapsPanelsOpenBackClosesThemAndAPlanetLaunchesWithItsFuel()
	{
		// Two more frames after StarMap let the star map finish setting up before its panels are
		// opened.
		StarMapUI starMap = StarMap();
		Frames(2);
		string planet = null;
		// The handler records the name of the node whose launch panel opened.
		starMap.OnLaunchUI += a_name => planet = a_name;
		starMap.OnOpenQuestUI();
		starMap.GetComponentInChildren<EncounterMapNode>().OnPointerClick(null);
		LaunchUI launch = starMap.GetInstancedLaunchUI();
		Assert.Equal("Planet", planet);
		// The launch panel shows the node's m_nFuelCost of 5.
		Assert.Equal("5", launch.GetComponentsInChildren<Text>().Single(a_text => a_text.name == "FuelCost").text);
		starMap.OnOpenSelectionGridUI();
		Assert.True(UI.Crew.CrewCatalogUI.Instance.Visible);

		// Back closes the quest window first, then the launch panel.
		starMap.OnBackButtonClicked();
		Frames(2);
		Assert.False(starMap.IsQuestUIOpen);
		Assert.NotNull(starMap.GetInstancedLaunchUI());
		starMap.OnBackButtonClicked();
		Frames(1);
		Assert.Null(starMap.GetInstancedLaunchUI());

		// Without the fuel a launch opens the store; with it, it starts the map run and loads the battle.
		SetFuel(0);
		starMap.GetComponentInChildren<EncounterMapNode>().OnPointerClick(null);
		Button launchButton = starMap.GetInstancedLaunchUI().GetComponentInChildren<Button>();
		launchButton.onClick.Invoke();
		Frames(1);
		Assert.Equal(GlobalRules.STORE_CATEGORY_FUEL, HudController.instance.StoreUI.CurrentSelection);
		SetFuel(7);
		launchButton.onClick.Invoke();
		// 7 - 5 leaves 2 fuel; the launch saves MAP as the run's map and loads the battle scene.
		Frames(4);
		Assert.Equal(2m, Wallet.Instance().Fuel.Balance);
		Assert.Equal(MAP, PersistManager.Instance().GetPlayerData().m_pEncounterMap.m_nEncounterMapID);
		Assert.Equal(GlobalRules.BATTLE, Application.loadedLevelName);
	}

	[Fact]
	public void AMapLaunchedFromAZoneOpensInItAndItsWinRecordsTheZone()
	{
		StarMapUI starMap = StarMap();
		Frames(2);
		// Exactly the node's cost of 5, so the launch goes ahead.
		SetFuel(5);
		starMap.GetComponentInChildren<EncounterMapNode>().OnPointerClick(null);
		starMap.GetInstancedLaunchUI().GetComponentInChildren<Button>().onClick.Invoke();
		Frames(4);
		// The battle scene written for this class, loaded after the launch, opens the map in zone
		// 1, the m_nZoneID of the zone holding the node.
		TurnManager battle = Load<TurnManager>("MapTests/Battle");
		Frames(2);
		Assert.Equal(1, battle.MapUI.ZoneID);

		battle.EndMap(BattleLeaveReason.WIN, false, false, BattleLeaveReason.WIN);
		PersistManager.PlayerData player = PersistManager.Instance().GetPlayerData();
		// A win records zone 1 and MAP as the last completed zone and map, and zone 1 as the last
		// zone.
		Assert.Equal((1, MAP, 1), (player.m_lastCompletedEncounterZone, player.m_lastCompletedEncounterId, player.m_AbsoluteLastZoneId));
	}

	[Fact]
	public void TheFuelBarShowsTheFuelRefillsItAndOpensTheStoreToBuyMore()
	{
		// The star map level is loaded first and the HUD is put on top of it.
		Application.LoadLevel(GlobalRules.STAR_MAP);
		Frames(1);
		HudController.instance = Load<HudController>("MapTests/Hud");
		FuelBarUI fuelBar = HudController.instance.GetComponentInChildren<FuelBarUI>();
		SetFuel(40);
		Frames(1);
		Text[] texts = fuelBar.GetComponentsInChildren<Text>();
		// 40 of a cap of 100 reads "40/100" and fills the bar to 0.4.
		Assert.Equal("40/100", texts[0].text);
		Assert.Equal(0.4f, fuelBar.GetComponent<Image>().fillAmount, 3);
		// The refill timer reads 00:30, or 00:29 if it has already ticked.
		Assert.Matches("^00:(29|30)$", texts[1].text);

		// Spending glows; below the cap the fuel refills one a timer.
		Wallet.Instance().Fuel.Subtract(10, CatsCurrencyHelper.CreatePurchaseInfo(Accounting.Ledger.Reason.Consume));
		// Spending triggers the glow animation.
		Assert.True(fuelBar.GetComponent<Animator>().IsTriggerSet("Glow"));
		// 102 frames at 0.3 s are 30.6 s, a little over the 30 s refill time, so exactly one unit
		// comes back: 30 becomes 31.
		Frames(102);
		Assert.Equal(31m, Wallet.Instance().Fuel.Balance);
		Assert.Equal("31/100", texts[0].text);

		fuelBar.GetComponentInChildren<Button>().onClick.Invoke();
		Frames(3);
		Assert.Equal(GlobalRules.STORE_CATEGORY_FUEL, HudController.instance.StoreUI.CurrentSelection);
		// 31 + 69 reaches the cap of 100, which hides the buy button; passing true lets the lookup
		// find it while inactive.
		Wallet.Instance().Fuel.Add(69, CatsCurrencyHelper.CreatePurchaseInfo(Accounting.Ledger.Reason.Reward));
		Assert.False(fuelBar.GetComponentInChildren<Button>(true).gameObject.activeSelf);
	}

	[Fact]
	public void LevelLoaderLoadsALevelBehindItsLoadingScreenAndKeepsTheGlobalScripts()
	{
		GameObject globalScripts = new GameObject("_GlobalScripts");
		// Only objects kept through the load should survive it.
		Object.DontDestroyOnLoad(globalScripts);
		GraphicRaycaster raycaster = new GameObject("Root").AddComponent<GraphicRaycaster>();

		LevelLoader.Instance.LoadLevel(GlobalRules.STAR_MAP);
		// The raycaster is turned off at once, before any frame runs, so input is blocked while
		// the level loads.
		Assert.False(raycaster.enabled);
		Frames(1);
		Assert.True(LevelLoader.Instance.LoadingScreenActive);
		// For the duration of the load an ImageTextureUnloader sits under the global scripts.
		Assert.NotNull(globalScripts.GetComponentInChildren<ImageTextureUnloader>());
		Frames(6);
		Assert.Equal(GlobalRules.STAR_MAP, Application.loadedLevelName);
		// The raycaster belonged to the old scene and is destroyed with it, while the kept global
		// scripts remain and lose the unloader.
		Assert.True(raycaster == null);
		Assert.True(globalScripts != null);
		Assert.False(LevelLoader.Instance.LoadingScreenActive);
		Assert.Null(globalScripts.GetComponentInChildren<ImageTextureUnloader>());
	}
}

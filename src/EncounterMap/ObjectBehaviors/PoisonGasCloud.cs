/*
 * Spreads a poison gas hazard over map tiles and damages players and mobs that interact with it.
 * Clouds that share one spawn-data instance form a group. The first cloud moved onto a tile while
 * that data has no controller becomes the controller and grows the group to its starting size at
 * once. On later gated turns it spawns more clouds on random tiles drawn from a frontier of free
 * adjacent tiles. Each new cloud gets the controller's spawn data, so only the controller spreads,
 * and a cloud whose data has no controller removes itself.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using EncounterMap.Tiles;
using Platform.Logging;
using Logger = Platform.Logging.Logger;

namespace EncounterMap.ObjectBehaviors
{
	[Serializable]
	public class PoisonGasCloud : ObjectBehavior
	{
		[Serializable]
		[PropertyFlags(PropertyFlags.PF_SAVE)]
		public class PoisonGasCloudSpawnData : GenericSpawnData
		{
			[SerializeField]
			public int m_cloudsToSpawn = 1;
			[SerializeField]
			public int m_startingSize = 5;

			[SerializeField]
			public float m_damageHealthAmount = 10.0f;

			public PoisonGasCloud ControllingCloud { get; set; }

			public override Type GetSpawnedObjectType()
			{
				return typeof(PoisonGasCloud);
			}

			/// <summary>
			/// Copies only the source fields that differ from the hard-coded defaults (1, 5, 10),
			/// plus a non-null controller. A source that left a field at its default therefore
			/// keeps this instance's current value instead of resetting it.
			/// </summary>
			public override void CopyNonDefaultSettings(GenericSpawnData a_data)
			{
				base.CopyNonDefaultSettings(a_data);

				var data = a_data as PoisonGasCloudSpawnData;

				if (data == null)
				{
					return;
				}

				if (data.m_cloudsToSpawn != 1)
				{
					m_cloudsToSpawn = data.m_cloudsToSpawn;
				}

				if (data.m_startingSize != 5)
				{
					m_startingSize = data.m_startingSize;
				}

				if (data.m_damageHealthAmount != 10.0f)
				{
					m_damageHealthAmount = data.m_damageHealthAmount;
				}

				if (data.ControllingCloud != null)
				{
					ControllingCloud = data.ControllingCloud;
				}
			}
		}

		const int POISON_GAS_CLOUD_TID = 368905163;

		[SerializeField]
		private PoisonGasCloudSpawnData m_spawnData = new PoisonGasCloudSpawnData();

		private List<PoisonGasCloud> m_gasInThisCloud = new List<PoisonGasCloud>();
		private List<Tile> m_potentialSpawnTiles = new List<Tile>();

		private int m_TurnRatioCounter;

		private GameObject m_orignalPrefab;

		/// <summary>
		/// Loads the gas prefab through AssetCacher on first use and reuses the cached reference
		/// afterwards.
		/// </summary>
		private GameObject GetPosionPrefab()
		{
			if (m_orignalPrefab == null)
			{
				m_orignalPrefab = AssetCacher.Instance().CacheAsset(POISON_GAS_CLOUD_TID, 1, AssetCacher.FlushMethod.Remove);
			}
			return m_orignalPrefab;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			m_spawnData = null;
			m_gasInThisCloud = null;
			m_potentialSpawnTiles = null;
			m_orignalPrefab = null;
		}

		public override void OnSpawn(Map a_map, LevelInfo a_levelInfo, Tile a_spawnPoint, GenericSpawnData a_spawnData)
		{
			// Settings go into this cloud's own data object, which is then what the base class and
			// later spawns receive.
			m_spawnData.CopyNonDefaultSettings(a_spawnData);

			base.OnSpawn(a_map, a_levelInfo, a_spawnPoint, m_spawnData);
		}

		public override void OnMoveToTile(Tile a_tile, bool a_keepWorldPos = false)
		{
			// Only a cloud that finds no controller in its data takes control. Clouds spawned with
			// a controller's data carry it already set and do nothing here.
			if (m_spawnData.ControllingCloud == null)
			{
				m_spawnData.ControllingCloud = this;

				ControllingCloudSpawn();
			}
		}

		protected void ControllingCloudSpawn()
		{
			AddPotentialSpawnTiles(ParentTile.MapPoint);

			// Forces startingSize - 1 spreading turns. Resetting the counter to -1 makes the
			// increment in OnTurn land on 0, which passes the ratio gate. With size 5 and one
			// cloud per turn, four clouds join the controller for five tiles, if enough free tiles
			// exist.
			for (int i = 0; i < m_spawnData.m_startingSize - 1; i++)
			{
				m_TurnRatioCounter = -1;
				OnTurn();
			}
		}

		protected void AddPotentialSpawnTiles(Point a_mapPoint)
		{
			List<Tile> surroundingTiles = new List<Tile>();
			ParentLevelInfo.AppendAdjacentTiles(a_mapPoint, surroundingTiles, true, 1, 1, true);//bDiagonalCounting counts horiz/vert same as the actual pathfinder

			// Drops tiles that are solid or already hold gas, an exit or an entry. Stepping i back
			// keeps the next tile from being skipped after RemoveAt.
			for (int i = 0; i < surroundingTiles.Count; i++)
			{
				if (!IsTileValidToSpawn(surroundingTiles[i]))
				{
					surroundingTiles.RemoveAt(i);
					i--;
				}
			}

			for (int i = 0; i < surroundingTiles.Count; i++)
			{
				if (!m_potentialSpawnTiles.Contains(surroundingTiles[i]) && surroundingTiles[i] != null)
				{
					m_potentialSpawnTiles.Add(surroundingTiles[i]);
				}
			}
		}

		protected bool IsPointValidToSpawn(Point a_pt)
		{
			if (m_parentMap == null)
			{
				return false;
			}

			Tile tile = m_parentMap.GetTile(a_pt, m_parentMap.CurrentLevel);

			if (tile == null)
			{
				return false;
			}

			return IsTileValidToSpawn(tile);
		}

		/// <summary>
		/// Called both when building the frontier and again at spawn time, since a tile can fill up
		/// in between.
		/// </summary>
		protected bool IsTileValidToSpawn(Tile a_tile)
		{
			if (a_tile.type == TileType.TT_SOLID)
			{
				return false;
			}

			for (int i = 0; i < a_tile.ObjectsOnTile.Count; i++)
			{
				if (a_tile.ObjectsOnTile[i] is PoisonGasCloud)
				{
					return false;
				}

				if (a_tile.ObjectsOnTile[i] is Exit)
				{
					return false;
				}

				if (a_tile.ObjectsOnTile[i] is Entry)
				{
					return false;
				}
			}

			return true;
		}

		protected virtual void OnTurn()
		{
			if (m_removed)
			{
				return;
			}

			// The counter cycles from 0 to ratio - 1, and the body runs only when it wraps to 0.
			// With a ratio of 3 and a start of 0, the first and second calls return here and the
			// third proceeds.
			m_TurnRatioCounter = ++m_TurnRatioCounter % GlobalRules.Instance().m_PoisonCloudTurnToPlayerTurnRatio;
			if (m_TurnRatioCounter != 0)
			{
				return;
			}

			if (m_spawnData.ControllingCloud == null)
			{
				Logger.LogStatus("PoisonGasCloud", "OnTurn: Cloud " + name + " has lost its controlling cloud (its now null)! fail and removing this object");
				ParentMap.QueueObjectForRemoval(this, true, true, true);
				return;
			}

			//Out just spawn in new poison every so many turns
			if (this != m_spawnData.ControllingCloud)
			{
				return;
			}

			if (m_spawnData.m_cloudsToSpawn <= 0)
			{
				return;
			}

			for (int i = 0; i < m_spawnData.m_cloudsToSpawn; i++)
			{
				Tile randomTile = null;
				// Samples random candidates until a valid one is found or the frontier runs out,
				// discarding null and no-longer-valid entries. A valid pick stays in the list
				// until AddPoisonGasToPoint removes it.
				while (randomTile == null && m_potentialSpawnTiles.Count > 0)
				{
					int random = UnityEngine.Random.Range(0, m_potentialSpawnTiles.Count);

					Tile spotentialTile = m_potentialSpawnTiles[random];

					if (spotentialTile == null)
					{
						m_potentialSpawnTiles.RemoveAt(random);
						continue;
					}

					if (IsTileValidToSpawn(spotentialTile))
					{
						randomTile = spotentialTile;
						continue;
					}

					m_potentialSpawnTiles.RemoveAt(random);
				}

				if (randomTile == null)
				{
					Logger.LogStatus("PoisonGasCloud", "OnTurn: Controller cloud " + name + " could not find a valid tile to spawn into, this cloud is done spreading.");
					continue; //well i guess this cloud is just done spreading
				}

				AddPoisonGasToPoint(randomTile.MapPoint, true);
			}
		}

		public override void OnInteract(ObjectBehavior a_pObject)
		{
			bool canBeDamaged = false;
			if (a_pObject is Player)
			{
				canBeDamaged = true;
			}
			else if (a_pObject is Mob)
			{
				canBeDamaged = true;
			}

			if (canBeDamaged)
			{
				Logger.LogStatus("PoisonGasCloud", "OnTurn: Object " + a_pObject.name + " is in the AoE of the gas cloud");

				// The setting is a percentage: the default 10 becomes 0.1 here.
				a_pObject.DamageHealthPercentage(m_spawnData.m_damageHealthAmount / 100.0f, this);
			}
		}

		public override ObjectBehaviorType GetBehaviorType()
		{
			return ObjectBehaviorType.ENV_EFFECT;
		}

		private void AddPoisonGasToPoint(Point a_pt, bool a_save = false)
		{
			if (m_parentMap == null)
			{
				return;
			}

			Tile tile = m_parentMap.GetTile(a_pt, m_parentMap.CurrentLevel);

			if (tile == null)
			{
				return;
			}

			if (!IsTileValidToSpawn(tile))
			{
				return;
			}

			// The new cloud is handed this cloud's spawn data, which carries the controller
			// reference.
			ObjectBehavior newPoisonGas = ParentMap.SpawnObject(ParentLevelInfo, tile, GetPosionPrefab(), m_spawnData, true, false, -1);

			m_gasInThisCloud.Add(newPoisonGas as PoisonGasCloud);
			// The filled tile leaves the frontier and its own free neighbours join it, so the
			// cloud grows outward from every tile it covers.
			m_potentialSpawnTiles.Remove(tile);

			AddPotentialSpawnTiles(a_pt);
		}

		public override ObjectBehaviorLayer Layer { get { return ObjectBehaviorLayer.PoisonGas; } }
	}
}

/*
 * Jams an area of map tiles and hides the objects on them, while keeping the tiles around the
 * player clear. On spawn the jammer restores a saved removed flag and builds its tile list, either
 * from its own chunk or from a range and shape around itself. It then registers with those tiles
 * and parents an effect object under each one. Each turn it releases the tiles within range 3 of
 * the player and reclaims the rest, syncing object visibility and effect objects to match.
 * Removal, triggered by clicking it from close by, unregisters it, restores visibility, destroys
 * the effects and saves the removed flag so a reload destroys it at start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Tiles = EncounterMap.Tiles;

namespace EncounterMap.ObjectBehaviors
{
	[Serializable]
    [PropertyFlags(PropertyFlags.PF_SAVE)]
    public class SignalJammerSerializedData : PersistManager.ItemSerializedData
    {
        [SerializeField]
        public bool m_removed;
    }

    [Serializable]
    public class SignalJammer : ObjectBehavior
    {
        [Serializable]
        [PropertyFlags(PropertyFlags.PF_SAVE)]
        public class SignalJammerSpawnData : GenericSpawnData
        {
            /// <summary>
            /// Reference instance whose field initialisers define the defaults that
            /// CopyNonDefaultSettings compares against.
            /// </summary>
            private static SignalJammerSpawnData m_defaults = new SignalJammerSpawnData();

            [SerializeField]
            public GameObject m_aoeEffectPrefab;
            [SerializeField]
            public bool m_jamSelf = true;
            [SerializeField]
            public bool m_jamAllTiles;
            [SerializeField]
            public bool m_jamChunkOnly;
            [SerializeField]
            public int m_jamRange = 5;
            [SerializeField]
            public bool m_jamShapeIsDiamond;


            public override Type GetSpawnedObjectType()
            {
                return typeof(SignalJammer);
            }

            /// <summary>
            /// Takes only the source fields that differ from m_defaults. A field left at its
            /// default in the source never overwrites a value already set here.
            /// </summary>
            public override void CopyNonDefaultSettings(GenericSpawnData a_data)
            {
                base.CopyNonDefaultSettings(a_data);

                SignalJammerSpawnData data = a_data as SignalJammerSpawnData;
                if (data == null)
                {
                    return;
                }
                //Compare to defaults
                if (data.m_aoeEffectPrefab != m_defaults.m_aoeEffectPrefab)
                {
                    m_aoeEffectPrefab = data.m_aoeEffectPrefab;
                }
                if (data.m_jamSelf != m_defaults.m_jamSelf)
                {
                    m_jamSelf = data.m_jamSelf;
                }
                if (data.m_jamAllTiles != m_defaults.m_jamAllTiles)
                {
                    m_jamAllTiles = data.m_jamAllTiles;
                }
                if (data.m_jamChunkOnly != m_defaults.m_jamChunkOnly)
                {
                    m_jamChunkOnly = data.m_jamChunkOnly;
                }
                if (data.m_jamRange != m_defaults.m_jamRange)
                {
                    m_jamRange = data.m_jamRange;
                }
                if (data.m_jamShapeIsDiamond != m_defaults.m_jamShapeIsDiamond)
                {
                    m_jamShapeIsDiamond = data.m_jamShapeIsDiamond;
                }
            }
        }

        [SerializeField]
        private GameObject m_aoeEffect;

		/// <summary>
		/// Tiles this jammer covers, settled in OnSpawn after filtering and used by every later
		/// visibility pass.
		/// </summary>
		private List<Tiles.Tile> m_effectedTiles;

        [SerializeField]
        private SignalJammerSpawnData m_spawnData = new SignalJammerSpawnData();
        /// <summary>
        /// One effect component instance per jammed tile, keyed by tile so OnTurn can hide or show
        /// a single tile's effect.
        /// </summary>
        private Dictionary<Tiles.Tile, SignalJammerEffect> m_aoeEffectObjects = new Dictionary<Tiles.Tile, SignalJammerEffect>();
        private SignalJammerSerializedData m_PersistData = new SignalJammerSerializedData();
        /// <summary>
        /// Scratch list refilled with the player's surrounding tiles on each visibility pass.
        /// </summary>
        private List<Tiles.Tile> m_playerAdjTiles = new List<Tiles.Tile>();

        protected override void OnDestroy()
        {
            base.OnDestroy();

            m_aoeEffect = null;
            m_spawnData = null;
            m_effectedTiles = null;
            m_aoeEffectObjects = null;
            m_PersistData = null;
            m_playerAdjTiles = null;
        }

        protected override void Start()
        {
            base.Start();

            // Writes the persist data once at start, so a record exists before the jammer is ever
            // removed.
            SavePersistData(m_PersistData);
        }

        public override void DoObjectClickBehavior()
        {
            Platform.Logging.Logger.LogStatus("SignalJammer", "DoObjectClickBehavior");

            if (ParentMap.PlayerComponent == null)
            {
                Platform.Logging.Logger.LogError("SignalJammer", "DoObjectClickBehavior: " + name + " found no player component.");
                return;
            }
            Tiles.Tile playerTile = ParentMap.PlayerComponent.PositionComponent.Tile;

            // Within the 1,1 area around the jammer, the click removes it; otherwise the player is
            // sent next to it instead.
            if (ParentTile.MapPoint.InArea(playerTile.MapPoint, 1, 1))
            {
                ParentMap.QueueObjectForRemoval(this, true, true, true);
            }
            else
            {
                ParentMap.MovePlayerAdjacent(ParentTile, this);
            }
        }

        public override void OnSpawn(Map a_map, LevelInfo a_levelInfo, Tiles.Tile a_spawnPoint, GenericSpawnData a_spawnData)
        {
            //Load Removal Data
            {
                // The persisted removed flag is restored before anything else, so a jammer removed
                // earlier is marked to destroy itself on start.
                PersistManager.ItemSerializedData loadedData = LoadPersistData();
                if (loadedData != null)
                {
                    SignalJammerSerializedData data = loadedData as SignalJammerSerializedData;
                    if (data != null)
                    {
                        m_PersistData = data;
                    }
                }

                m_removed = m_PersistData.m_removed;

                if (m_removed)
                {
                    m_DestroyOnStart = true;
                }
            }

            // Settings are merged into this jammer's own data object, and that object is the one
            // the base class receives.
            m_spawnData.CopyNonDefaultSettings(a_spawnData);

            base.OnSpawn(a_map, a_levelInfo, a_spawnPoint, m_spawnData);

            m_effectedTiles = new List<Tiles.Tile>();
            if (m_spawnData.m_jamChunkOnly) //chunk only means we cant jam any other chunks but our own, it doesnt mean we dont jam our surrounding chunks, thats not what this is about
            {
                // This branch covers every tile of the jammer's own chunk and ignores the range
                // and shape settings.
                Point selfPoint = new Point(a_spawnPoint.MapPoint);
                Chunk chunk = ParentLevelInfo.GetChunkForPoint(ref selfPoint);
                if (chunk != null)
                {
                    m_effectedTiles = new List<Tiles.Tile>(chunk.Tiles);
                }
                else
                {
                    Platform.Logging.Logger.LogError("SignalJammer", "OnSpawn: failed to locate chunk for " + name + " at position " + a_spawnPoint.MapPoint.ToString());
                }
            }
            else
            {
                // The spawn tile is appended after the surrounding tiles; the filter below drops
                // it again when jamSelf is off.
                ParentLevelInfo.AppendAdjacentTiles(a_spawnPoint.MapPoint, m_effectedTiles, !m_spawnData.m_jamAllTiles, m_spawnData.m_jamRange, m_spawnData.m_jamRange, m_spawnData.m_jamShapeIsDiamond);
                m_effectedTiles.Add(a_spawnPoint);
            }

            // Stepping i back after each RemoveAt keeps the following tile from being skipped.
            // This filter also applies to chunk tiles.
            for (int i = 0; i < m_effectedTiles.Count; i++)
            {
                if (m_effectedTiles[i].TileSetData == null
                    || m_effectedTiles[i].TileSetData.Sprite == null
                    || (m_effectedTiles[i].type == Tiles.TileType.TT_SOLID && !m_spawnData.m_jamAllTiles)
                    || (m_effectedTiles[i].MapPoint == a_spawnPoint.MapPoint && !m_spawnData.m_jamSelf))
                {
                    m_effectedTiles.RemoveAt(i);
                    i--;
                }
            }

            if (m_spawnData.m_aoeEffectPrefab != null)
            {
                m_aoeEffect = m_spawnData.m_aoeEffectPrefab;
            }

            // Tiles are registered with the jammer here only when an effect prefab exists.
            // Otherwise the first OnTurn registers the tiles outside the player's area.
            if (m_aoeEffect != null)
            {
                for (int i = 0; i < m_effectedTiles.Count; i++)
                {
                    m_effectedTiles[i].AddToJammers(this);

                    GameObject newAoe = Instantiate(m_aoeEffect) as GameObject;//dont pass --this-- here as the parent because we need it to be a child of the tile not the other way around otherwise its a baad
                    if (newAoe != null)
                    {
                        SignalJammerEffect newAoeComp = newAoe.GetComponent<SignalJammerEffect>();
                        if (newAoeComp != null)
                        {
                            m_aoeEffectObjects.Add(m_effectedTiles[i], newAoeComp);
                            // Passing false keeps the prefab's local position, rotation and scale
                            // relative to the tile instead of preserving its world placement.
                            newAoe.transform.SetParent(m_effectedTiles[i].transform, false);
                            m_effectedTiles[i].CheckMultiSignalJammerEffects(true);
                        }
                    }
                }
            }
        }

        public override void OnRemove()
        {
            base.OnRemove();

            // Unregisters from each tile first, so HasJammers reflects only the other jammers when
            // deciding whether the tile's objects can show.
            for (int i = 0; i < m_effectedTiles.Count; i++)
            {
                m_effectedTiles[i].RemoveFromJammers(this);

                if (!m_effectedTiles[i].HasJammers())
                {
                    m_effectedTiles[i].ObjectsOnTile.ForEach(x => UnHideObject(x));
                }
            }

            // Detaching each effect before Destroy takes it out of the tile's hierarchy at once,
            // since Unity only destroys the object at the end of the frame.
            foreach (var item in m_aoeEffectObjects)
            {
                foreach (var obj in item.Key.ObjectsOnTile)
                {
                    UnHideObject(obj);
                }

                item.Value.transform.SetParent(null);
                Destroy(item.Value.gameObject);
            }

            // Re-evaluates the tiles near the player after this jammer has left every tile.
            CheckMultiSignalJammerEffects();

            m_aoeEffectObjects.Clear();

            //Save Removal Data
            {
                // Saving the removed flag and the player data makes the removal survive a reload,
                // where OnSpawn reads the flag back.
                m_PersistData.m_removed = m_removed;
                SavePersistData(m_PersistData);

                TurnManager.sm_Instance.UpdateAndSavePlayerData(true);
            }
        }

        /// <summary>
        /// For jammed tiles near the player, sets each non-player object's visibility from whether
        /// any jammer still covers its tile. It then tells every jammed tile whether it lies
        /// outside the player's area.
        /// </summary>
        private void CheckMultiSignalJammerEffects()
        {
            Tiles.Tile playerTile = ParentMap.PlayerComponent.PositionComponent.Tile;

            m_playerAdjTiles.Clear();
            ParentLevelInfo.AppendAdjacentTiles(playerTile.MapPoint, m_playerAdjTiles, true, 3, 3, true);
            m_playerAdjTiles.Add(playerTile);

            for (int i = 0; i < m_effectedTiles.Count; i++)
            {
                Tiles.Tile tileToCheck = m_effectedTiles[i];
                Tiles.Tile matchTile = null;

                //is this same tile near the player
                for (int j = 0; j < m_playerAdjTiles.Count; j++)
                {
                    if (m_playerAdjTiles[j].MapPoint == tileToCheck.MapPoint)
                    {
                        matchTile = m_playerAdjTiles[j];
                        break;
                    }
                }

                if (matchTile)
                {
                    for (int j = 0; j < matchTile.ObjectsOnTile.Count; j++)
                    {
                        bool isPlayer = matchTile.ObjectsOnTile[j] as Player != null;
                        if (!isPlayer)
                        {
                            matchTile.ObjectsOnTile[j].Visible = !matchTile.HasJammers();
                        }
                    }
                }

                m_effectedTiles[i].CheckMultiSignalJammerEffects(matchTile ? false : true);
            }
        }

        private void UnHideObject(ObjectBehavior a_obj)
        {
            //Player should always be visible
            if( a_obj.GetBehaviorType() != ObjectBehaviorType.PLAYER )
            {
                a_obj.Visible = !a_obj.ParentTile.HasJammers();//if this parent tile doesnt have any signal jammers on it then we are ready to be seen
            }
        }

        /// <summary>
        /// Does the same cleanup as OnRemove but saves neither the removed flag nor the player
        /// data, so a destroyed jammer is not recorded as removed.
        /// </summary>
        public override void OnDestroyItem()
        {
            for (int i = 0; i < m_effectedTiles.Count; i++)
            {
                m_effectedTiles[i].RemoveFromJammers(this);

                if (!m_effectedTiles[i].HasJammers())
                {
                    m_effectedTiles[i].ObjectsOnTile.ForEach(x => UnHideObject(x));
                }
            }

            foreach (var item in m_aoeEffectObjects)
            {
                foreach (var obj in item.Key.ObjectsOnTile)
                {
                    UnHideObject(obj);
                }

                item.Value.transform.SetParent(null);
                Destroy(item.Value.gameObject);
            }

            CheckMultiSignalJammerEffects();

            m_aoeEffectObjects.Clear();
        }

        public override void OnPlayerSpawned()
        {
            // Applies the player-area rules as soon as the player exists instead of waiting for
            // the first turn.
            OnTurn();
        }

        /// <summary>
        /// Tiles within range 3 of the player, plus the player's own tile, are released by this
        /// jammer and lose their effect. Every other covered tile is reclaimed, its objects'
        /// visibility is set from HasJammers, and its effect is shown.
        /// </summary>
        protected virtual void OnTurn()
        {
            if (m_removed)
            {
                return;
            }

            Tiles.Tile playerTile = ParentMap.PlayerComponent.PositionComponent.Tile;

            m_playerAdjTiles.Clear();
            ParentLevelInfo.AppendAdjacentTiles(playerTile.MapPoint, m_playerAdjTiles, true, 3, 3, true);
            m_playerAdjTiles.Add(playerTile);

            for (int i = 0; i < m_effectedTiles.Count; i++)
            {
                Tiles.Tile tileToCheck = m_effectedTiles[i];

                Tiles.Tile matchTile = null;
                for (int j = 0; j < m_playerAdjTiles.Count; j++)
                {
                    if (m_playerAdjTiles[j].MapPoint == tileToCheck.MapPoint)
                    {
                        matchTile = m_playerAdjTiles[j];
                        break;
                    }
                }

                if (matchTile)
                {
                    // Each matched tile is dropped from the scratch list, which shortens the
                    // searches for later tiles.
                    m_playerAdjTiles.Remove(matchTile);

                    matchTile.RemoveFromJammers(this);

                    for (int j = 0; j < matchTile.ObjectsOnTile.Count; j++)
                    {
                        bool isPlayer = matchTile.ObjectsOnTile[j] as Player != null;
                        if (!isPlayer)
                        {
                            matchTile.ObjectsOnTile[j].Visible = !matchTile.HasJammers();
                        }
                    }

                    // The Enabled flag keeps an effect from being toggled when it is already in
                    // the wanted state, so CheckMultiSignalJammerEffects runs only when an effect
                    // is turned back on.
                    if (m_aoeEffectObjects.ContainsKey(matchTile) && m_aoeEffectObjects[matchTile].Enabled)
                    {
                        m_aoeEffectObjects[matchTile].gameObject.SetActive(false);
                        m_aoeEffectObjects[matchTile].Enabled = false;
                    }
                }
                else
                {
                    tileToCheck.AddToJammers(this);

                    for (int j = 0; j < tileToCheck.ObjectsOnTile.Count; j++)
                    {
                        // Unlike the near-player branch, this loop does not skip the player, whose
                        // own tile is always in the near set and so never reaches here.
                        tileToCheck.ObjectsOnTile[j].Visible = !tileToCheck.HasJammers();
                    }

                    if (m_aoeEffectObjects.ContainsKey(tileToCheck) && !m_aoeEffectObjects[tileToCheck].Enabled)
                    {
                        m_aoeEffectObjects[tileToCheck].gameObject.SetActive(true);
                        m_aoeEffectObjects[tileToCheck].Enabled = true;

                        m_effectedTiles[i].CheckMultiSignalJammerEffects(true);
                    }
                }
            }

            m_playerAdjTiles.Clear();
        }

        public override ObjectBehaviorType GetBehaviorType()
        {
            return ObjectBehaviorType.INTERACTABLE_OBJECT;
        }
    }
}

/*
 * Runs one enemy on the encounter map. OnSpawn picks an encounter from the spawn data, reads a
 * level from the encounter's primary target, builds a head appearance whose difficulty comes from
 * every wave enemy, and merges the map's default settings with the custom ones. On each turn
 * OnTurn either chases the player by A* or wanders, and queues one adjacent point at a time into
 * m_MovePath. SelectNextTargetNodeInPath starts a step, OnUpdateRealtime animates it, and
 * OnArriveAtTile moves on to the next point. Shield and health damage are kept in
 * MobSerializedData and saved after each change. Touching the player starts the encounter and
 * removes the mob, and so does full health damage.
 */
using EncounterMap;
using EncounterMap.ObjectApperance;
using GameData;
using Platform;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Logger = Platform.Logging.Logger;

namespace EncounterMap.ObjectBehaviors
{
	public class Mob : ObjectBehavior
	{
		private const float PRIMARY_ENCOUNTER_MIN_DMG_PERCENTAGE = 0.25f;		// The primary encounter mob has to always have more than this percentage of health left
		/// <summary>
		/// Template id of the effect prefab that DamageShield places under the appearance's shield
		/// drop attach point.
		/// </summary>
		private const int SHIELD_DROP_FX_TID = 1618382232;
		/// <summary>
		/// Template id of the appearance prefab that OnSpawn instantiates once per mob as the
		/// visible head.
		/// </summary>
		private const int ENEMY_HOPPER_TID = 395405010;

		//------------------------------
		//
		//	Members
		//
		//------------------------------
		public enum MobType
		{
			/// <summary>
			/// OnTurn reads the type. GUARD chases only within sight range. WANDERER chases within
			/// range and otherwise steps one tile in a random direction. HUNTER always chases.
			/// INVALID means "unset" in MobSpawnData, and OnTurn has no case for it, so a mob left
			/// at INVALID never moves on its own.
			/// </summary>
			GUARD,
			WANDERER,
			HUNTER,
			INVALID
		}
		public enum MobState
		{
			ALIVE,
			DEAD
		}

		/// <summary>
		/// OnSpawn overwrites this with the merged m_spawnData.m_Type, so the inspector value only
		/// shows until spawn.
		/// </summary>
		[SerializeField]
		private MobType					m_Type						= MobType.GUARD;

		/// <summary>
		/// Created in OnSpawn. Visible, CheckEnableSpawnOnDeathImage and DamageShield use it. While
		/// it is null, Visible falls back to the base behavior.
		/// </summary>
		private ObjectAppearance	m_apperanceInstance			= null;
		[SerializeField]
		public int					m_normalHeadSpriterIndex	= 5;
		[SerializeField]
		public int					m_reactionHeadSpriterIndex	= 6;
		/// <summary>
		/// Object that CheckSpawnOnDeath spawns on the mob's tile. When set, it also turns on the
		/// appearance's "Key" child.
		/// </summary>
		[SerializeField]
		private GameObject			m_SpawnOnDeath				= null;

		/// <summary>
		/// OnSpawn overwrites this from the merged spawn data. If no source sets it, it stays -1
		/// and no distance can be within range, so guards and wanderers never chase.
		/// </summary>
		[SerializeField]
		private int					m_SightRange				= 7;

		/// <summary>
		/// Only OnTurn reads this: while it is true, the mob does nothing as long as the map has no
		/// player component.
		/// </summary>
		[SerializeField]
		private bool				m_onlyMoveWhenPlayerMoves	= true;

		/// <summary>
		/// Also the length of each interpolated tile step and the divisor of the ratio in
		/// OnUpdateRealtime.
		/// </summary>
		[Tooltip("How many seconds to wait between each tile move.")]
		[SerializeField]
		private float				m_MoveWaitTime				= 0.25f;
		
		// Debug Flag to draw the a* path in the editor:
		[SerializeField]
		private bool				m_debugAStarPath			= false;

		/// <summary>
		/// When the player's tile is at least this far from the mob's tile, PathToPlayer limits the
		/// A* depth and may follow the cached path.
		/// </summary>
		[SerializeField]
		private int					m_reducedAStarDistance		= 10;
		/// <summary>
		/// Depth passed to GetPathToTile in reduced mode. Outside reduced mode the depth is 0.
		/// </summary>
		[SerializeField]
		private int					m_reducedAStarSearchDepth	= 5;
		/// <summary>
		/// The cached path is only followed in reduced mode, and only while m_aStarPath still holds
		/// nodes.
		/// </summary>
		[Tooltip("When in the reduced distance, this mob will follow its found path until we run out of nodes, instead of re-pathing every frame")]
		[SerializeField]
		private bool				m_useCachedPath				= true;

		private List<Point>			m_aStarPath					= new List< Point >();	// We can cache the entire A* path to the player if we want, even in the reduced A* search method
		/// <summary>
		/// Queue of adjacent tile points still to walk. The front entry is removed when its step
		/// begins, so it never holds the step in progress.
		/// </summary>
		private List< Point >		m_MovePath					= new List< Point >();
		/// <summary>
		/// Tile of the step now being animated. Point.invalid means no step is running, and Move
		/// and AppendMovePoint use that to know they must start one.
		/// </summary>
		private Point				m_targetWorldPoint			= Point.invalid;

		/// <summary>
		/// Settings merged in OnSpawn, map defaults first and then the custom spawn data.
		/// </summary>
		private MobSpawnData		m_spawnData					= new MobSpawnData();

		/// <summary>
		/// Start replaces this with the loaded record when one exists. Every damage or death-spawn
		/// change writes it back through SavePersistData.
		/// </summary>
		private MobSerializedData	m_PersistData				= new MobSerializedData();

		/// <summary>
		/// A template id of 0 means no spawn effect.
		/// </summary>
		[TemplateIDField(typeof(GameObject), "Teleport Effect", "Teleport Effect")]
		[SerializeField]
		 private int				m_teleportEffectPrefabTID	= 0;

		/// <summary>
		/// Seconds left in the current step. It counts down from m_MoveWaitTime and may go slightly
		/// negative on the arrival frame.
		/// </summary>
		private float				m_nextMove;
		/// <summary>
		/// Set to the local position minus the step vector. At ratio 0 the mob sits one step back
		/// from the local origin and at ratio 1 it reaches the origin. Example: local (0,0,0) and a
		/// step of (1,0,0) give a start of (-1,0,0), so ratio 0.5 draws it at (-0.5,0,0).
		/// </summary>
		private Vector3				m_vectToTargetStartPoint;
		private Vector3				m_vectToTarget;
		/// <summary>
		/// Filled by the level table in OnSpawn. While it is null, the pending damage properties
		/// report 0.
		/// </summary>
		private LevelTable.Level	m_Level;
		private Encounter			m_EncounterCache;

		//________________________________________________________________________________________
		// Creates an instance of a TeleportEffect with appropriate appearance
		private GameObject GetTeleportEffect()
		{
			// Returns the cached prefab, not an instance. OnSpawn instantiates it.
			if ( m_teleportEffectPrefabTID == 0 ) return null;
			return AssetCacher.Instance().CacheAsset( m_teleportEffectPrefabTID, Template.CacheContext.Base, AssetCacher.FlushMethod.Remove );
		}
		//________________________________________________________________________________________
		public int WaitForTurnCount
		{
			// OnTurn decrements this and skips the turn while it is above zero, so a value of 2
			// makes the mob skip its next two turns.
			get; set;
		}
		public override ObjectBehaviorLayer Layer
		{
			get { return ObjectBehaviorLayer.Enemy; }
		}
		public Point TargetMovePoint
		{
			get { return m_targetWorldPoint; }
		}
		public GameObject SpawnOnDeath
		{
			get { return m_SpawnOnDeath; }
		}
		public Encounter EncounterData
		{
			get { return m_EncounterCache; }
		}
		public float PendingShieldDamagePercent
		{
			// Reads 0 until OnSpawn has found a level, even if loaded data holds a pending value.
			get { return m_Level == null ? 0.0f : m_PersistData.m_pendingShieldDamagePercent; }
		}
		public float PendingHealthDamagePercent
		{
			get { return m_Level == null ? 0.0f : m_PersistData.m_pendingHealthDamagePercent; }
		}
		public bool IsMoving
		{
			// True while points are queued or a step is still animating.
			get { return m_MovePath.Count > 0 || m_targetWorldPoint != Point.invalid; }
		}
		public override bool Visible
		{
			get { return m_visible; }
			set
			{
				// With an appearance, only the appearance object is shown or hidden and m_visible
				// is tracked here. The base setter is then bypassed.
				if ( m_apperanceInstance != null )
				{
					m_visible = value;
					m_apperanceInstance.gameObject.SetActive( m_visible );
				}
				else
				{
					base.Visible = value;
				}
			}
		}
		//________________________________________________________________________________________
		public bool IsForcingEncounteXP()
		{
			// Only turned on when a merged spawn data source has the flag set. The merge never
			// clears it.
			return m_spawnData.m_forceEncounterXP;
		}

		//________________________________________________________________________________________
		public int ForcedEncounterXPAmount()
		{
			return m_spawnData.m_forcedEncounterXP;
		}
		//------------------------------
		//
		//	Methods
		//
		//------------------------------
		protected override void OnDestroy()
		{
			// Drops references after base cleanup. After this, any method that touches these
			// fields would fail.
			base.OnDestroy();

			m_EncounterCache		= null;
			m_apperanceInstance		= null;
			m_SpawnOnDeath			= null;
			m_aStarPath				= null;
			m_MovePath				= null;
			m_spawnData				= null;
			m_Level					= null;
			m_PersistData			= null;
			charInfo				= null;
        }
		//________________________________________________________________________________________
		protected override void Start()
		{
			// Load in our persisted data:
			PersistManager.ItemSerializedData rawPersistData = LoadPersistData();
			// The loaded record is only used when it is a MobSerializedData. Otherwise the default
			// record is kept.
			if ( rawPersistData != null )
			{
				MobSerializedData mobPersistData = rawPersistData as MobSerializedData;
				if ( mobPersistData != null )
				{
					m_PersistData = mobPersistData;
				}
			}

			// Continue on:
			base.Start();

			// The death item id is drawn once from the level RNG and then persisted, so a reload
			// keeps the same id for the object CheckSpawnOnDeath spawns.
			if ( m_PersistData.m_DeathItemUniqueId == 0 )
			{
				m_PersistData.m_DeathItemUniqueId = m_parentLevelInfo.RNG.Next();
			}
			SavePersistData( m_PersistData );
		}
		//________________________________________________________________________________________
		private static Transform FindChildInTreeWithName( Transform a_root, string a_name )
		{
			// Depth-first search: each child is tested, then its whole subtree, before the next
			// sibling. The loop stops at the first match and returns null if nothing matches.
			Transform child = null;

			for ( int i = 0; i < a_root.childCount && child == null; ++i )
			{
				if ( a_root.GetChild( i ).name.CompareTo( a_name ) == 0 )
				{
					child = a_root.GetChild( i );
				}
				else
				{
					child = FindChildInTreeWithName( a_root.GetChild( i ), a_name );
				}
			}

			return child;
		}
		//________________________________________________________________________________________
		public override void DoObjectClickBehavior()
		{
			Logger.LogStatus( "Mob", "DoObjectClickBehavior" );
			// A tile that holds an EnemyTeleporter sends the player next to the mob. Otherwise the
			// player is moved onto the mob's tile, which can trigger OnInteract.
			if ( ParentTile.ContainsObjectType<EnemyTeleporter>() )
			{
				ParentMap.MovePlayerAdjacent( this.ParentTile, null );
			}
			else
			{
				ParentMap.MovePlayer( ParentTile );
			}
		}
		//________________________________________________________________________________________
		public override void OnSpawn( Map a_map,
									  LevelInfo a_levelInfo,
									  Tiles.Tile a_spawnPoint,
									  GenericSpawnData a_spawnData )
		{
			base.OnSpawn( a_map, a_levelInfo, a_spawnPoint, a_spawnData );

			// The encounter is chosen only once, so a later OnSpawn keeps the encounter already
			// cached.
			if ( m_EncounterCache == null )
			{
				MobSpawnData sd = new MobSpawnData();
				sd.CopyNonDefaultSettings( a_spawnData );
				if ( sd == null )
				{
					throw new Exception( "Wrong type of SpawnData passed into Mob object." );
				}

				if ( sd.GameObjectParameters == null )
				{
					throw new Exception( "MobSpawnData encounter is null." );
				}
				// An empty list logs and returns early, so neither the appearance nor the settings
				// get set up.
				if ( sd.GameObjectParameters.Count == 0 )
				{
					Logger.LogError( "Mob", "OnSpawn: mob spawned with no encounters, failed to spawn." );
					return;
				}

				//Grab the encounter from the encounters array we received from the map.
				GameObject randomInEncounter = sd.GameObjectParameters[a_levelInfo.RNG.Next( 0, sd.GameObjectParameters.Count )];
				m_EncounterCache = randomInEncounter.GetComponent<Encounter>();
				
				if ( m_EncounterCache == null )
				{
					Logger.LogError( "Mob", "OnSpawn: " + name + " didn't have any encounters defined in its spawn data or gameObjectParameter" );
				}
			}

			if ( EncounterData == null )
			{
				throw new Exception( "Encounter for mob is null." );
			}

			// Initialize some data:
			Encounter.Spawn primarySpawn = null;
			if ( EncounterData != null )
			{
				primarySpawn = EncounterData.GetPrimaryTarget();
			}
			if ( primarySpawn == null )
			{
				Logger.LogError( "Mob", "Spawn: failed to locate primary target for " + name + " with encounter " + ( EncounterData == null ? " null encounter" : EncounterData.name ) );
			}
			else if ( primarySpawn.m_mobTID == 0 )
			{
				Logger.LogError( "Mob", "Spawn: Error with data in for dungeon object " + name + " with encounter " + EncounterData.name );
			}
			else
			{
				if ( primarySpawn.GetMob() == null )
				{
					Logger.LogError( "Mob", "Spawn: object " + name + " found primary target in encounter " + EncounterData.name + " but the PT char is missing a character component" );
					return;
				}
				// Returning here skips the appearance, the setting merges and the spawn effect
				// below, which leaves m_Type, m_SightRange and the turn wait at their prior
				// values.
				if ( primarySpawn.GetMob().GetLevelTable() == null )
				{
					return;
				}
				LevelTable.Level spawnDetails = null;
				// On success GetLevel fills m_Level by reference, which makes the pending damage
				// properties report stored values. A failure only warns and spawning goes on.
				if ( !primarySpawn.GetMob().GetLevelTable().GetLevel( ref m_Level, ref spawnDetails, 0, primarySpawn.GetMob().m_eRarity, primarySpawn.GetMob().EvolutionLevel, DifficultyLevel.INVALID ) )
				{
					Logger.LogWarning( "Character", "Failed to get level for primary target." );
				}

				// Clears pending health damage on each spawn that gets this far. It is not saved
				// here.
				m_PersistData.m_pendingHealthDamagePercent = 0.0f;
				CharacterType		type				= primarySpawn.GetMob().m_eType;

				Sprite				sprite				= null;
				Sprite				hiddenSprite		= null;		// This will default to the sprite if there is no hidden, it'll end up being the same sprite
				// The mob's own Image is hidden and serves only as a fallback sprite. The primary
				// target's icon replaces it below.
				Image				imageSkipParent		= GetComponent<Image>();
				if ( imageSkipParent != null )
				{
					imageSkipParent.enabled = false;
					sprite = imageSkipParent.sprite;
				}
				if ( primarySpawn.GetMob() != null )
				{
					sprite	 = primarySpawn.GetMob().m_Icon;
				}

				if ( sprite == null )
				{
					Logger.LogError( "Mob", "Spawn: object " + name + " failed to locate a sprite to display in the dungeon map" );
				}

				GameObject apperancePrefab = AssetCacher.Instance().CacheAsset( ENEMY_HOPPER_TID, Template.CacheContext.Base, AssetCacher.FlushMethod.Remove );
				// The appearance is built only once. A second spawn with an instance already
				// present skips to the error branch below.
				if( m_apperanceInstance == null && apperancePrefab != null )
				{
					// Create sprite from prefab:
					m_apperanceInstance = ( GameObject.Instantiate( apperancePrefab ) as GameObject ).GetComponent<ObjectAppearance>();
					m_apperanceInstance.transform.SetParent( this.transform, false );

					if ( hiddenSprite == null )
					{
						hiddenSprite = sprite;
					}
					m_apperanceInstance.SetHeadImage( sprite, hiddenSprite );
					// Passing null turns on the "Key" child if a death spawn object is already
					// set, without changing its sprite.
					CheckEnableSpawnOnDeathImage( null );

					CharacterType characterType = CharacterType.INVALID;
					int numberOfWaves = EncounterData.m_Waves.Length;
					int numberOfCharacters = 0;
					CharacterSize maxCharacterSize = CharacterSize.INVALID;

					// charInfo is rebuilt from scratch on each appearance build.
					charInfo.Clear( );

					// Adds one tuple per enemy slot in every wave. The type and size carry over
					// between slots: each tuple holds the last known type and the largest size
					// seen so far. A slot with a zero template id still adds a tuple with those
					// carried values.
					for ( int i = 0; i < numberOfWaves; ++i )
					{
						numberOfCharacters += EncounterData.m_Waves[ i ].m_Enemies.Length;

						for ( int j = 0; j < EncounterData.m_Waves[ i ].m_Enemies.Length; ++j )
						{
							if ( EncounterData.m_Waves[ i ].m_Enemies[ j ].m_mobTID != 0 )
							{
								if ( EncounterData.m_Waves[ i ].m_Enemies[ j ].GetMob() != null )
								{
									characterType = EncounterData.m_Waves[ i ].m_Enemies[ j ].GetMob().m_eType;
								}
								// Only need to look at the characters size's if no character was set to a large before:
								if ( maxCharacterSize != CharacterSize.LARGE )
								{
									string characterName = "0";
									if ( EncounterData.m_Waves[ i ].m_Enemies[ j ].GetMob() != null )
									{
										characterName = EncounterData.m_Waves[ i ].m_Enemies[ j ].GetMob().name;
									}
									char sizeCharacter	 = characterName[ characterName.Length - 1 ];

									if ( sizeCharacter == '1' )
									{
										if ( maxCharacterSize  < CharacterSize.SMALL )
										{
											maxCharacterSize  = CharacterSize.SMALL;
										}
									}
									else if ( sizeCharacter == '2' )
									{
										if ( maxCharacterSize  < CharacterSize.MEDIUM )
										{
											maxCharacterSize  = CharacterSize.MEDIUM;
										}
									}
									else if ( sizeCharacter == '3' )
									{
										if ( maxCharacterSize  < CharacterSize.MINIBOSS )
										{
											maxCharacterSize  = CharacterSize.MINIBOSS;
										}
									}
									else if ( sizeCharacter == '4' )
									{
										if ( maxCharacterSize  < CharacterSize.LARGE )
										{
											maxCharacterSize  = CharacterSize.LARGE;
										}
									}

									// Check to see if the size is based off the character type such as a boss:
									if ( EncounterData.m_Waves[ i ].m_Enemies[ j ].GetMob() != null &&
										 EncounterData.m_Waves[ i ].m_Enemies[ j ].GetMob().m_eType == CharacterType.BOSS )
									{
										// A boss forces LARGE whatever its name says. After that
										// the size check is skipped for the rest of the encounter.
										maxCharacterSize  = CharacterSize.LARGE;
									}
								}
							}

							charInfo.Add( new Tuple<CharacterType, CharacterSize>( characterType, maxCharacterSize ) );
						}
					}

					// The difficulty shown on the head comes from the full list of type and size
					// tuples.
					int difficultyLevel = GlobalRules.DoMobDifficultyCalculation( charInfo );
					m_apperanceInstance.SetDifficultyLevel( difficultyLevel );
					Image hideImage = GetComponent<Image>();
					if ( hideImage != null )
					{
						hideImage.enabled = false;
					}
				}
				else
				{
					Logger.LogError( "Mob", "Spawn: Mob " + name + " does not have an appearance instance or appearance prefab set" );
				}

				// Bail if we don't have a valid map:
				if ( m_parentMap.EncounterMapData == null )
				{
					Logger.LogWarning( "Mob", "Spawn: map " + m_parentMap.name + " doesn't have the encounterMapData set, no default values exist for mobs" );
				}
				else
				{
					// Copy the default spawn settings into our settings, while previously set values win
					MobSpawnData defaultValues = m_parentMap.EncounterMapData.GetMobSpawnData( type );
					if ( defaultValues == null )
					{
						Logger.LogWarning( "Mob", "Spawn: map " + m_parentMap.name + " was unable to find default mob values for type " + type );
					}

					m_spawnData.CopyNonDefaultSettings( defaultValues );
				}
			}
			// Load in custom settings:
			m_spawnData.CopyNonDefaultSettings( a_spawnData );

			if ( m_turnCounter != null )
			{
				// Sets the turn counter's wait from the merged spawn data.
				m_turnCounter.TurnWaitTicks = m_spawnData.TurnWaitTime;
			}
			m_SightRange = m_spawnData.m_SightRange;
			m_Type = m_spawnData.m_Type;

			// While the teleport-in effect plays, the head image stays hidden. OnFinishTeleport
			// turns it back on.
			if ( m_spawnData.m_playSpawnEffect )
			{
				GameObject			o		= GetTeleportEffect();
				GameObject			obj		= o != null ? GameObject.Instantiate( o ) as GameObject : null;
				if ( obj != null )
				{
					TeleportEffect		te		= obj.GetComponent<TeleportEffect>();

					obj.transform.SetParent( this.transform, false );

					if ( te != null && m_apperanceInstance != null )
					{
						te.SetHeadSprite( m_apperanceInstance.HeadImage.sprite );
						te.PlayTeleportIn();
						te.OnFinishedTeleportIn += OnFinishTeleport;
						m_apperanceInstance.HeadImage.enabled = false;
					}
				}
			}
		}
		//________________________________________________________________________________________
		private void CheckEnableSpawnOnDeathImage( Sprite a_sprite )
		{
			// Requires m_apperanceInstance when a death object is set, since the search starts
			// from its transform. The key is only ever turned on here, and its sprite changes only
			// when a sprite is given.
			if ( m_SpawnOnDeath != null )
			{
				// First, check for an image called "Key" in the prefab. If it's there, turn it on.
				Transform keyTransform = FindChildInTreeWithName( m_apperanceInstance.transform, "Key" );
				if ( keyTransform != null )
				{
					keyTransform.gameObject.SetActive( true );
					if (a_sprite != null )
					{
						Image keyImage = keyTransform.GetComponent<Image>();
						if ( keyImage != null )
						{
							keyImage.sprite = a_sprite;
						}
					}
				}
			}
		}
		//________________________________________________________________________________________
		public void OnFinishTeleport()
		{
			// Handler for the teleport effect's finish event. It shows the head that OnSpawn hid.
			if ( m_apperanceInstance != null && m_apperanceInstance.HeadImage != null )
			{
				m_apperanceInstance.HeadImage.enabled = true;
			}
		}
		//________________________________________________________________________________________
		public override bool BlockTile( ObjectBehavior a_pObject, Tiles.Tile a_pTile )
		{
			// Blocks only other mobs, and only for this mob's own tile. Non-mob objects always
			// pass.
			Mob otherMob = a_pObject.GetComponent<Mob>();
			if ( otherMob != null && a_pObject != this && a_pTile == ParentTile )
			{
				return true;
			}
			return false;
		}
		//________________________________________________________________________________________
		public override void OnInteract( ObjectBehavior a_pObject )
		{
			if ( m_removed ) return;

			// Only the player triggers an encounter, and only when none is active and the player's
			// CSRIgnoreBattles flag is off.
			if ( m_parentMap.PlayerComponent.gameObject == a_pObject.gameObject )
			{
				if ( TurnManager.sm_Instance.IsEncounterActive == false && !m_parentMap.PlayerComponent.CSRIgnoreBattles )
				{
					// Check encounter data (server validation should call the same function to make sure its all good)
					bool validData = true;
					if( EncounterData == null )
					{
						Logger.LogError( "Mob", "mob has no encounter information" );
						validData = false;
					}

					if( EncounterData != null )
					{
						if( EncounterData.m_Waves.Length == 0 )
						{
							Logger.LogError( "Mob", "mob has no waves " + EncounterData );
							validData = false;
						}
						for( int i = 0; i < EncounterData.m_Waves.Length && validData != false; ++i )
						{
							if( EncounterData.m_Waves[i].m_Enemies.Length == 0 )
							{
								Logger.LogError( "Mob", "mob has no enemies " + EncounterData );
								validData = false;
							}

							for(int j = 0; j < EncounterData.m_Waves[i].m_Enemies.Length && validData != false; ++j)
							{
								if(EncounterData.m_Waves[i].m_Enemies[j].m_mobTID == 0 )
								{
									Logger.LogError( "Mob", "wave has no characters " + EncounterData );
									validData = false;
								}
							}
						}
					}
					// send the encounter off:
					if( validData )
					{
						m_parentMap.OnEnterEncounter( this, EncounterData, true );
					}
					// The death spawn and removal happen whether or not the data passed, so a mob
					// with bad data is removed without entering an encounter.
					CheckSpawnOnDeath();

					m_parentMap.QueueObjectForRemoval( this, true, true, false );
				}
			}
		}
		//________________________________________________________________________________________
		public override bool DamageShield( float a_percent, ObjectBehavior a_byWho )
		{
			bool showsFX = true;

			// Once the pending shield damage reaches 1, further calls return false and play no
			// effect.
			if ( m_PersistData.m_pendingShieldDamagePercent >= 1.0f )
			{
				return false;
			}

			// The new percentage replaces the old one rather than adding to it, clamped to 0..1.
			// Example: 0.4 and then 0.7 leaves 0.7. A value of 1.5 stores 1.0, and every later
			// call returns false.
			m_PersistData.m_pendingShieldDamagePercent = a_percent;
			m_PersistData.m_pendingShieldDamagePercent = Mathf.Clamp( m_PersistData.m_pendingShieldDamagePercent, 0.0f, 1.0f );
			SavePersistData( m_PersistData );

			if ( showsFX )
			{
				GameObject fx = AssetCacher.Instance().CacheAsset( SHIELD_DROP_FX_TID, Template.CacheContext.Base, AssetCacher.FlushMethod.Remove );
				if ( fx != null )
				{
					GameObject instance = GameObject.Instantiate( fx ) as GameObject;
					// Parents the effect under the appearance's attach point, so
					// m_apperanceInstance must exist by now.
					instance.transform.SetParent( m_apperanceInstance.ShieldDropAttachPoint, false );
				}
			}
			return true;
		}
		//________________________________________________________________________________________
		public bool IsPrimaryTargetMob()
		{
			// Our EncounterManager does all the heavy lifting here:
			if ( TurnManager.sm_Instance != null && TurnManager.sm_Instance.IsCurrentEncounterPrimaryTarget( EncounterData ) )
			{
				return true;
			}
			return false;
		}
		//________________________________________________________________________________________
		public override void DamageHealthPercentage( float a_percentage, ObjectBehavior a_byWho )
		{
			bool valid = true;

			// Special case for Primary Target encounters where 25% or less health is left:
			if ( IsPrimaryTargetMob() )
			{
				// Remaining health is 1 minus the pending damage. A primary target with 25% or
				// less left ignores all further damage.
				float overallPendingPercentage = 1.0f - m_PersistData.m_pendingHealthDamagePercent;
				if ( overallPendingPercentage <= PRIMARY_ENCOUNTER_MIN_DMG_PERCENTAGE )
				{
					valid = false;
				}
			}

			// Only apply damage to health when we are not in a primary target encounter with almost no health left
			if ( valid )
			{
				m_PersistData.m_pendingHealthDamagePercent += a_percentage;
				if ( IsPrimaryTargetMob() )
				{
					// Primary targets are capped at 0.75 pending, so they never reach the death
					// branch below. Example: pending 0.6 plus 0.3 gives 0.9, capped to 0.75. The
					// next call sees 0.25 left and is ignored.
					m_PersistData.m_pendingHealthDamagePercent = Mathf.Min( m_PersistData.m_pendingHealthDamagePercent, 1.0f - PRIMARY_ENCOUNTER_MIN_DMG_PERCENTAGE );
				}
				// For other mobs the damage adds up. Example: 0.6 plus 0.5 gives 1.1, which spawns
				// the death object and queues removal.
				if ( m_PersistData.m_pendingHealthDamagePercent >= 1.0f )
				{
					//If Spawns on death is set to true then a new 
					//object behavior will the spawn on death object
					CheckSpawnOnDeath();
					m_parentMap.QueueObjectForRemoval( this, true, true, true );
				}
				SavePersistData( m_PersistData );

			}
		}
		//________________________________________________________________________________________
		public override bool OnUpdateRealtime()
		{
			if ( m_targetWorldPoint != Point.invalid )
			{
				// The ratio rises from 0 and can pass 1 on the last frame. Example: with a wait of
				// 0.25, 0.05 seconds left and a frame of 0.1 seconds, m_nextMove becomes -0.05 and
				// the ratio is 1.2, drawn once before OnArriveAtTile snaps to the tile.
				m_nextMove -= Time.deltaTime;
				float ratio = ( m_MoveWaitTime - m_nextMove ) / m_MoveWaitTime;

				// Interpolate our position between the tiles:
				transform.localPosition = m_vectToTargetStartPoint + ( m_vectToTarget ) * ratio;
			
				if ( gameObject.activeInHierarchy && m_apperanceInstance != null )
				{
					m_apperanceInstance.SetMoveAnimationPositionNormalized( ratio );
				}

				if ( m_nextMove < 0 )
				{
					OnArriveAtTile( m_targetWorldPoint );
				}
			}

			// Checked again after the arrival handling, so it returns false on the frame the path
			// ends and true while a further step has begun.
			if ( m_targetWorldPoint != Point.invalid ) return true;
			return false;
		}
		//________________________________________________________________________________________
		public override void OnDestroyItem()
		{
			// Spawn an object that this may spawn on death (must be called after the parent tile is set
			CheckSpawnOnDeath();
		}
		//________________________________________________________________________________________
		public void OnArriveAtTile( Point a_tilePoint )
		{
			// Looks the tile up from m_targetWorldPoint.
			Tiles.Tile tile = m_parentMap.GetTile( m_targetWorldPoint );
			if ( tile == null )
			{
				Logger.LogError( "Mob", "OnArriveAtTile: Mob " + this.name + " arrived at invalid tile location " + m_targetWorldPoint.ToString() );
				return;
			}

			// Show ourselves when there are no more jammers on the tile:
			Visible = tile.HasJammers() ? false : true;

			// Snap back to tile position to keep precision up:
			transform.localPosition = Vector3.zero;

			// Starts the next queued step if one is valid. Otherwise it ends the movement.
			if ( !SelectNextTargetNodeInPath() )
			{
				OnDoneMoving();
			}
		}
		//________________________________________________________________________________________
		public void OnDoneMoving()
		{
			// Clears both the queue and the current target, which makes IsMoving false.
			m_MovePath.Clear();
			m_targetWorldPoint = Point.invalid;

			if ( gameObject.activeInHierarchy && m_apperanceInstance != null )
			{
				m_apperanceInstance.PlayIdle();
			}
		}
		//________________________________________________________________________________________
		private bool IsValidNextMovePoint( Point a_targetMapPoint )
		{
			// The target must be within one step of the mob's current tile by Point.Distance.
			if ( ParentTile.MapPoint.Distance( a_targetMapPoint ) > 1 )
			{
				return false;
			}
			return true;
		}
		//________________________________________________________________________________________
		private bool SelectNextTargetNodeInPath()
		{
			if ( m_MovePath.Count > 0 )
			{
				Point nextPoint = m_MovePath[0];

				Tiles.Tile nextTargetTile = m_parentMap.GetTile( nextPoint );

				// Stops the whole path, not just this step, if the next point isn't within one
				// step of the mob's tile.
				if ( IsValidNextMovePoint( nextTargetTile.MapPoint ) == false )
				{
					Logger.LogError( "Mob", "Move(): next point is more than oen tile away, stopping mob." );
					OnDoneMoving();
					return false;
				}

				// Make sure its a valid jump in the destination tile:

				// Just check all objects on the tile:
				for ( int j = 0; j < nextTargetTile.ObjectsOnTile.Count; ++j )
				{
					if ( nextTargetTile.ObjectsOnTile[j] is Mob || nextTargetTile.ObjectsOnTile[j] is CageObject )
					{
						Logger.LogError( "Mob", "SelectNextTargetNodeInPath(): invalid target move point, its too far away! Stopping moving." );
						OnDoneMoving();
						return false;
					}
				}

				//Update our position:
				m_MovePath.RemoveAt( 0 );
				// The timer is reset before the map move, so OnUpdateRealtime animates from ratio
				// 0.
				m_nextMove			= m_MoveWaitTime;
				m_targetWorldPoint	= nextPoint;

				//Calculate our movement vectors:
				m_vectToTarget			= nextTargetTile.MapPosition - PositionComponent.Tile.MapPosition;
				m_vectToTargetStartPoint= ( Vector3 ) transform.localPosition - m_vectToTarget;

				// Mob head stuff

				if ( m_apperanceInstance != null )
				{
					// Only horizontal moves past 0.1 change the facing: left gives scale 1 and
					// right gives -1. Vertical moves keep the last facing.
					if ( m_vectToTarget.x < -0.1 )
					{
						m_apperanceInstance.ChangeHeadXScale( 1.0f );
					}
					else if ( m_vectToTarget.x > 0.1)
					{
						m_apperanceInstance.ChangeHeadXScale( -1.0f );
					}

				}
				// tell the map to move us:
				m_parentMap.MoveObjectToTile( ParentLevelInfo, m_targetWorldPoint, this, false );

				// Only shows the mob here. Hiding on a jammed tile happens in OnArriveAtTile.
				if ( nextTargetTile.HasJammers() == false )
				{
					Visible = true;
				}
				return true;
			}
			return false;
		}
		//________________________________________________________________________________________
		protected virtual void OnTurn()
		{
			// A removed mob takes no turns.
			if ( m_removed ) return;

			if ( m_onlyMoveWhenPlayerMoves )
			{
				// Early out for mobs that don't do anything until the player moves after game has officially started
				if ( m_parentMap.PlayerComponent == null )
				{
					return;
				}
			}

			// Waiting turns are used up before any movement is planned.
			if ( WaitForTurnCount > 0 )
			{
				--WaitForTurnCount;
				return;
			}

			// We'll start by considering the player the same tile we're on:
			Point selfPosition = Point.invalid;

			// Get our current worldspace position, and take into account any move orders we might be in the middle of:
			if ( ParentTile != null )
			{
				selfPosition = ParentTile.MapPoint;
			}

			// Distances and paths are measured from where the mob will end up, which is the last
			// queued point or the step in progress, so queued moves are taken into account.
			if ( m_MovePath.Count > 0 )
			{
				// Override the player position with this mobs target position and delay our movement:
				selfPosition = m_MovePath[m_MovePath.Count - 1];
			}
			else if ( m_targetWorldPoint != Point.invalid )
			{
				selfPosition = m_targetWorldPoint;
			}

			// Get our choords:
			Point playerTailePoint	= Point.invalid;
			if ( m_parentMap.PlayerComponent != null && m_parentMap.PlayerComponent.ParentTile != null )
			{
				playerTailePoint = m_parentMap.PlayerComponent.ParentTile.MapPoint;
			}

			// A player who is already moving counts as standing at its destination, so the mob
			// aims where the player is going.
			if ( m_parentMap.PlayerComponent != null && m_parentMap.PlayerComponent.TargetWorldMovePoint != Point.invalid )
			{
				// Player has a target they're moving towards so the turn is considered taken, swap player position match to the target position:
				playerTailePoint = m_parentMap.PlayerComponent.TargetWorldMovePoint;
			}

			// Do type specific calculations:
			switch( m_Type )
			{
				case MobType.GUARD:
					{
						//Chase if in sight range.
						if ( m_parentMap.PlayerComponent != null )
						{
							// Example: with a sight range of 7, a player 7 steps away is chased
							// and one 8 steps away is not.
							int distanceToPlayer = playerTailePoint.Distance( selfPosition );
							if ( distanceToPlayer <= m_SightRange )
							{
								PathToPlayer( selfPosition, playerTailePoint, true );
							}
						}
					}
					break;
				case MobType.WANDERER:
					{
						//Always check if chase is needed first.
						bool chase = false;
						if ( m_parentMap.PlayerComponent != null )
						{
							int distanceToPlayer = playerTailePoint.Distance( selfPosition );
							if ( distanceToPlayer <= m_SightRange )
							{
								chase = true;
							}
						}

						//If we are not chasing then wander otherwise we are chasing. 
						if ( chase == false )
						{
							Point[] dirs = new Point[]{
									new Point( 0, -1 ), //U
									new Point( 1, 0 ), //R
									new Point( 0, 1 ), //D
									new Point( -1, 0 ), } ; //L

							// Picks one of the four neighbors at random, since the integer
							// Random.Range excludes its upper bound.
							Point selectedDirection = selfPosition + dirs[UnityEngine.Random.Range( 0, dirs.Length )];

							//Append path.
							if ( m_parentMap.IsTileOpen( selectedDirection, this ) == true )
							{
								// The cached A* path is dropped so that the next chase searches
								// again from the new position.
								m_aStarPath.Clear();
								AppendMovePoint( selectedDirection, true );
							}
						}
						else
						{
							PathToPlayer( selfPosition, playerTailePoint, true );
						}
					}
					break;
				case MobType.HUNTER:
					{
						//Hunters always chase
						PathToPlayer( selfPosition, playerTailePoint, true );
					}
					break;
			}
		}
		//________________________________________________________________________________________
		void PathToPlayer( Point a_fromPoint,
						   Point a_targetPoint,
						   bool  a_clearPreviousMovePoints )
		{
			// use the reduced a* search parameters if enabled and we're far enough away, otherwise use the standard search (search the whole map, etc):
			if ( m_parentMap.PlayerComponent != null )
			{
				bool useReducedSearch			= false;
				int	 searchDepth				= 0;	// Search as deep as you can

				// The distance for this choice comes from the two actual tiles, not from
				// a_fromPoint. The mob's ParentTile must be set.
				if ( m_parentMap.PlayerComponent.ParentTile != null && m_parentMap.PlayerComponent.ParentTile.MapPoint.Distance( ParentTile.MapPoint ) >= m_reducedAStarDistance )
				{
					useReducedSearch			= true;
					searchDepth					= m_reducedAStarSearchDepth;
				}

				// There's some conditions we follow our cached path, such as if we're close to the player and we can search the entire
				// distance, we can cache our path and use it until we run out of nodes (if that setting is enabled)
				bool isFollowCachedPath			= ( useReducedSearch && m_useCachedPath && m_aStarPath.Count > 0 );
				
				if ( !isFollowCachedPath )
				{
					// Get the current path to the player
					m_parentMap.GetPathToTile( ref m_aStarPath, a_fromPoint, a_targetPoint, this, true, -1, true, searchDepth, m_debugAStarPath );
				}

				// Move to the next point in the path
				if( m_aStarPath.Count > 0 )
				{
					AppendMovePoint( m_aStarPath[0], a_clearPreviousMovePoints );
					m_aStarPath.RemoveAt( 0 );		// We need to remove our path now, in case we hit a blocked tile it will be invalid data
				}
			 }
		}
		//________________________________________________________________________________________
		public void Move( List< Point > a_Path )
		{
			if ( TurnManager.sm_Instance.AllowMobMovement )
			{
				// Keeps the caller's list object itself, so later changes to that list change this
				// path. The list must not be empty, since its first entry is read.
				m_MovePath = a_Path;
				// An invalid first point is only logged. The path is kept, and
				// SelectNextTargetNodeInPath then rejects it.
				if ( IsValidNextMovePoint( m_MovePath[0] ) == false )
				{
					Logger.LogError( "Mob", "Move(): invalid next point added to move list" );
				}

				// Initialize movement if we've not already started:
				if ( m_targetWorldPoint == Point.invalid )
				{
					SelectNextTargetNodeInPath();
				}
			}
		}//________________________________________________________________________________________
		/// <summary>
		/// Does nothing while TurnManager disallows mob movement, and the same holds for Move.
		/// </summary>
		public void AppendMovePoint( Point a_point, bool a_clearPreviousMovePoints )
		{
			if ( TurnManager.sm_Instance.AllowMobMovement )
			{
				if ( a_clearPreviousMovePoints )
				{
					m_MovePath.Clear();
				}

				if ( m_MovePath.Count > 0 )
				{
					// A point not adjacent to the last queued one is logged but still added.
					if ( m_MovePath[m_MovePath.Count-1].Distance( a_point ) > 1 )
					{
						Logger.LogError( "Mob", "Move(): invalid next point appended to move list" );
					}
				}
				m_MovePath.Add(a_point);

				// Initialize movement if we've not already started:
				if ( m_targetWorldPoint == Point.invalid )
				{
					SelectNextTargetNodeInPath();
				}
			}
		}
		//________________________________________________________________________________________
		private void CheckSpawnOnDeath()
		{
			if ( m_SpawnOnDeath != null )
			{
				// Spawns on the mob's current tile with the persisted death item id, then records
				// the spawn and saves.
				Tiles.Tile currentTile = m_parentMap.GetTile( PositionComponent.TileWorldPoint );
				ObjectBehavior spawnedObject = m_parentMap.SpawnObject( m_parentLevelInfo, currentTile, m_SpawnOnDeath, null, true, true, m_PersistData.m_DeathItemUniqueId );
				m_PersistData.m_DeathItemSpawned = true;
				SavePersistData( m_PersistData );
			}
		}
		//________________________________________________________________________________________
		public override ObjectBehaviorType GetBehaviorType()
		{
			return ObjectBehaviorType.MOB;
		}
		//________________________________________________________________________________________
		public void SetSpawnOnDeath( GameObject a_object, Sprite a_sprite )
		{
			// CheckEnableSpawnOnDeathImage reads the appearance instance, so a non-null object
			// needs the appearance to exist already.
			m_SpawnOnDeath = a_object;
			CheckEnableSpawnOnDeathImage( a_sprite );
		}

		/// <summary>
		/// One type and size tuple per enemy slot, rebuilt in OnSpawn and passed to the difficulty
		/// calculation.
		/// </summary>
		private List<Tuple<CharacterType, CharacterSize>> charInfo = new List<Tuple<CharacterType, CharacterSize>>();

		//------------------------------
		//
		//	Serialization subclass
		//
		//------------------------------
		[Serializable]
		[PropertyFlags( PropertyFlags.PF_SAVE )]
		public class MobSpawnData : GenericSpawnData
		{
			/// <summary>
			/// INVALID, -1 and false mean "unset". CopyNonDefaultSettings copies only set values,
			/// so several merges keep the latest value set for each field.
			/// </summary>
			[SerializeField]
			public MobType m_Type			= MobType.INVALID;
			[SerializeField]
			public int m_SightRange			= -1;
			[SerializeField]
			public bool m_playSpawnEffect	= false;

			public bool m_forceEncounterXP	= false;

			public int m_forcedEncounterXP	= 1;
			public override void CopyNonDefaultSettings( GenericSpawnData a_mobData )
			{
				base.CopyNonDefaultSettings( a_mobData );
				MobSpawnData data = a_mobData as MobSpawnData;
				if ( data == null ) return;

				if ( data.m_Type != MobType.INVALID )
				{
					m_Type = data.m_Type;
				}
				if ( data.m_SightRange != -1 )
				{
					m_SightRange = data.m_SightRange;
				}
				// Booleans can only be turned on by a merge, never reset to false.
				if ( data.m_playSpawnEffect )
				{
					m_playSpawnEffect = data.m_playSpawnEffect;
				}
				if ( data.m_forceEncounterXP )
				{
					m_forceEncounterXP = data.m_forceEncounterXP;
				}
			}

			/// <summary>
			/// Links this spawn data type to the Mob behavior.
			/// </summary>
			public override Type GetSpawnedObjectType()
			{
				return typeof( Mob );
			}
		}

	}

}

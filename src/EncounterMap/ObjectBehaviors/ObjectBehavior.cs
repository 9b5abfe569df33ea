using System.Reflection;
using EncounterMap.Tiles;
using UnityEngine;

namespace EncounterMap.ObjectBehaviors
{
	/// <summary>
	/// An object on an encounter map. The map spawns it on a tile, hands it the player's moves as
	/// turns through its TurnCounter (to the OnTurn a subclass declares), lets it meet the objects
	/// that come onto its tile, and removes it. Its saved state is kept under its unique ID in the
	/// map run of the player data.
	/// </summary>
	public class ObjectBehavior : MonoBehaviour
	{
		protected Map m_parentMap;
		protected LevelInfo m_parentLevelInfo;
		protected bool m_visible = true;
		protected bool m_DestroyOnStart;
		protected internal TurnCounter m_turnCounter;

		public bool m_removed;

		/// <summary>The key of the object's saved state in the map run.</summary>
		public int UniqueID { get; set; }

		public virtual ObjectBehaviorLayer Layer
		{
			get { return ObjectBehaviorLayer.Default; }
		}

		public virtual bool Visible
		{
			get { return m_visible; }
			set
			{
				m_visible = value;
				gameObject.SetActive(value);
			}
		}

		public Map ParentMap { get { return m_parentMap; } }
		public LevelInfo ParentLevelInfo { get { return m_parentLevelInfo; } }
		public Tile ParentTile { get { return PositionComponent.Tile; } }

		public Position PositionComponent
		{
			get
			{
				Position position = GetComponent<Position>();
				return position != null ? position : gameObject.AddComponent<Position>();
			}
		}

		public virtual void OnSpawn(Map a_map, LevelInfo a_levelInfo, Tile a_spawnPoint, GenericSpawnData a_spawnData)
		{
			m_parentMap = a_map;
			m_parentLevelInfo = a_levelInfo;
			MethodInfo onTurn = GetType().GetMethod("OnTurn", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
			if (onTurn != null)
			{
				m_turnCounter = new TurnCounter((TurnCounter.OnTurnDelegate)System.Delegate.CreateDelegate(typeof(TurnCounter.OnTurnDelegate), this, onTurn), a_spawnData);
			}
		}

		protected virtual void Start()
		{
			if (m_DestroyOnStart)
			{
				m_parentMap.QueueObjectForRemoval(this, false, true, false);
			}
		}

		protected virtual void OnDestroy()
		{
			Position position = GetComponent<Position>();
			if (position != null && position.Tile != null)
			{
				position.Tile.ObjectsOnTile.Remove(this);
			}
		}

		/// <summary>A tap on the object: the player walks to it.</summary>
		public virtual void DoObjectClickBehavior()
		{
			m_parentMap.MovePlayer(ParentTile);
		}

		/// <summary>Whether the object keeps a_object off a_tile.</summary>
		public virtual bool BlockTile(ObjectBehavior a_object, Tile a_tile)
		{
			return false;
		}

		/// <summary>a_object came onto the object's tile, or the object onto a_object's.</summary>
		public virtual void OnInteract(ObjectBehavior a_object)
		{
		}

		/// <summary>False when the object has no shield to take the damage.</summary>
		public virtual bool DamageShield(float a_percent, ObjectBehavior a_byWho)
		{
			return false;
		}

		public virtual void DamageHealthPercentage(float a_percentage, ObjectBehavior a_byWho)
		{
		}

		/// <summary>Runs each frame; true while the object is moving.</summary>
		public virtual bool OnUpdateRealtime()
		{
			return false;
		}

		/// <summary>Another effect destroys the object.</summary>
		public virtual void OnDestroyItem()
		{
		}

		public virtual ObjectBehaviorType GetBehaviorType()
		{
			return ObjectBehaviorType.INTERACTABLE_OBJECT;
		}

		/// <summary>The map put the object on a_tile.</summary>
		public virtual void OnMoveToTile(Tile a_tile, bool a_keepWorldPos = false)
		{
		}

		/// <summary>The map takes the object away.</summary>
		public virtual void OnRemove()
		{
		}

		/// <summary>The player has come onto the object's level.</summary>
		public virtual void OnPlayerSpawned()
		{
		}

		public PersistManager.ItemSerializedData LoadPersistData()
		{
			PersistManager.EncounterMap mapRun = PersistManager.Instance().GetPlayerData().m_pEncounterMap;
			return mapRun != null ? mapRun.GetItemData(UniqueID) : null;
		}

		public void SavePersistData(PersistManager.ItemSerializedData a_data)
		{
			PersistManager.EncounterMap mapRun = PersistManager.Instance().GetPlayerData().m_pEncounterMap;
			if (mapRun != null)
			{
				mapRun.SetItemData(UniqueID, a_data);
			}
		}
	}
}

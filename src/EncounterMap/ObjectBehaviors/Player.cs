using System.Collections.Generic;
using UnityEngine;

namespace EncounterMap.ObjectBehaviors
{
	/// <summary>
	/// The player's party on the map. It walks its path a tile at a time; each step is a turn of the
	/// map, taken as the step starts, so that the others see where the player is going.
	/// </summary>
	public class Player : ObjectBehavior
	{
		[Tooltip("How many seconds each step to the next tile takes.")]
		[SerializeField]
		private float m_MoveWaitTime = 0.25f;

		private List<Point> m_path = new List<Point>();
		private Point m_targetWorldPoint = Point.invalid;
		private float m_nextMove;

		/// <summary>Customer support's switch: the player walks through mobs.</summary>
		public bool CSRIgnoreBattles { get; set; }

		/// <summary>The tile the player is stepping to; invalid while standing.</summary>
		public Point TargetWorldMovePoint { get { return m_targetWorldPoint; } }

		public void Move(List<Point> a_path)
		{
			m_path = a_path;
		}

		public void StopMoving()
		{
			m_path.Clear();
			m_targetWorldPoint = Point.invalid;
		}

		public override bool OnUpdateRealtime()
		{
			if (TurnManager.sm_Instance != null && TurnManager.sm_Instance.IsEncounterActive)
			{
				return false;
			}
			if (m_targetWorldPoint == Point.invalid)
			{
				if (m_path.Count == 0)
				{
					return false;
				}
				m_targetWorldPoint = m_path[0];
				m_path.RemoveAt(0);
				m_nextMove = m_MoveWaitTime;
				m_parentMap.OnPlayerTurn();
			}
			m_nextMove -= Time.deltaTime;
			if (m_nextMove <= 0 && m_targetWorldPoint != Point.invalid)
			{
				Point target = m_targetWorldPoint;
				m_targetWorldPoint = Point.invalid;
				m_parentMap.MoveObjectToTile(m_parentLevelInfo, target, this, false);
			}
			return true;
		}

		/// <summary>The party loses a_percentage of their full health, down to 1 at least.</summary>
		public override void DamageHealthPercentage(float a_percentage, ObjectBehavior a_byWho)
		{
			if (TurnManager.sm_Instance == null)
			{
				return;
			}
			List<Character> party = new List<Character>();
			TurnManagerHelpers.GetFriendsAndHeroAsCharacterList(ref party);
			foreach (Character character in party)
			{
				if (character != null)
				{
					character.CurrentHealth = Mathf.Max(1f, character.CurrentHealth - a_percentage * character.MaxHealth);
				}
			}
			TurnManager.sm_Instance.UpdateAndSavePlayerData(true);
		}

		public override ObjectBehaviorType GetBehaviorType()
		{
			return ObjectBehaviorType.PLAYER;
		}
	}
}

/*
 * Runs an enemy's turn cycle. At turn begin the enemy picks an action if it has none, cools down
 * its actions, and fires the selected action once its action points reach the ability's cost. It
 * then clears the action so a new one is picked on the next turn. Choosing an action sets the
 * starting points and the animation trigger, and through the encounter's managers it can mark one
 * target invalid and reserve a free spawn point. Static pending percentages damage each enemy as
 * it starts, and on death the enemy shows its XP reward, scaled for invasions.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyCharacter : Character
{
	/// <summary>
	/// Shared by all enemies; any value above zero is applied in the Start of every enemy that
	/// starts while it is set.
	/// </summary>
	public static float PendingShieldDamagePercent { get; set; }
	public static float PendingHealthDamagePercent { get; set; }

	public CatsData.InvasionMobBattleData m_invasionMobData = null;
	protected ActionOption m_pSelectedAction;
	/// <summary>
	/// Defaults to true; SetExperienceWillBeRewarded can turn the reward off.
	/// </summary>
	private bool m_XPWillBeRewarded = true;

	public bool ExperienceWillBeRewarded
	{
		get { return m_XPWillBeRewarded; }
	}

	#region Character Overrides
	#region Turn Overrides
	/// <summary>
	/// Returns right after the base call when the friendly party is down. A newly selected
	/// one-point ability starts with 1 point, so UpdateActionOption can fire it in this same call.
	/// A costlier ability starts at 0 and waits for points to be added.
	/// </summary>
	public override void OnTurnBegin()
	{
		base.OnTurnBegin();

		if (TurnManager.sm_Instance != null &&
		    !TurnManager.sm_Instance.FriendlyPartyAlive())
		{
			return;
		}

		if (m_pSelectedAction == null)
		{
			SelectAction(PickAction());
		}

		if (IsAlive())
		{
			CooldownActions();
			UpdateActionOption();
			UpdateTurnCounter();
		}
	}

	public override void OnTurnEnd()
	{
		if (IsAlive())
		{
			UpdateBuffs();
			DecrementBuffs();
		}
	}

	public override bool AddActionPoints(int a_fAmount)
	{
		bool actionPointsAdded = base.AddActionPoints(a_fAmount);

		UpdateTurnCounter();

		return actionPointsAdded;
	}

	public override void ResetActionPoints()
	{
		base.ResetActionPoints();

		UpdateTurnCounter();
	}

	public override void OnStunned()
	{
		base.OnStunned();
		// Dropping the selected action makes the next OnTurnBegin pick a fresh one with fresh
		// starting points.
		m_pSelectedAction = null;
		UpdateTurnCounter();
	}
	#endregion

	#region Member Access
	// Update animator functions
	public override void SetUIControllerAnimator()
	{
		return;
	}
	
	public override void SetBattleControllerAnimator()
	{
		return;
	}
	#endregion
	
	protected override void SetExperienceWillBeRewarded(bool a_awardXPOnDeath)
	{
		m_XPWillBeRewarded = a_awardXPOnDeath;
	}
	#endregion

	#region Character Overrides
	#region Death and Destroy Overrides
	public override void OnDeathEnd(Character a_character)
	{
		base.OnDeathEnd(a_character);

		// A ForceXPGained above zero replaces the level's reward before any invasion scaling.
		if (m_XPWillBeRewarded)
		{
			int totalXP = m_pLevel.RewardXP;
			
			// If force XP is gained overwrite.
			if (TurnManager.sm_Instance != null &&
			    TurnManager.sm_Instance.ForceXPGained > 0)
			{
				totalXP = TurnManager.sm_Instance.ForceXPGained;
			}
			
			// If Invasion, modify the reward.
			if (TurnManager.sm_Instance.MapIsInvasion)
			{
				// Example: a reward of 100 with an invasion modifier of 1.5 gives (int)(100 * 0.5)
				// = 50.
				totalXP = (int)(totalXP * (GlobalRules.Instance().InvasionGlobalData.InvasionXPModifier - 1.0f));
			}

			// Add float text saying how much xp was earned.
			CreateFloatText(FloatText.FloatTextType.Experience, totalXP, FloatText.FloatTextAnchor.UpperCenter, false);
		}
	}
	#endregion

	/// <summary>
	/// Example: MaxShield 200 with 0.25 pending deals 50 shield damage, while 1.5 gives 300, capped
	/// at 200. Health damage has no cap: 0.4 with MaxHealth 500 deals 200.
	/// </summary>
	protected override void Start()
	{
		base.Start();

		// Check if shield or health damage is pending
		if (PendingShieldDamagePercent > 0.0f)
		{
			float shieldDamage = MaxShield * PendingShieldDamagePercent;
			if( shieldDamage > MaxShield )
			{
				shieldDamage = MaxShield;
			}
			if( shieldDamage > 0 )
			{
				TakeDamage(shieldDamage, AttackType.SHIELD, null, AttackResult.HIT, null, null, true, !ShowCombatText);
			}
		}

		if (PendingHealthDamagePercent > 0.0f)
		{
			float healthDamage =  PendingHealthDamagePercent * MaxHealth;
			TakeDamage(healthDamage, AttackType.PHYSICAL, null, AttackResult.HIT, null, null, true, !ShowCombatText);
		}
	}
	#endregion
	
	/// <summary>
	/// The counter is always refreshed with the selected action. A living enemy with a counter then
	/// shows the ability icon only when the ability has a sprite, and clears the image otherwise.
	/// </summary>
	public void UpdateTurnCounter()
	{
		UpdateTurnCounter(m_pSelectedAction, true);

		if (IsAlive() && m_turnCounter != null)
		{
			if (m_pSelectedAction != null)
			{
				Ability ability = Ability.GetAbility(m_pSelectedAction);
				if (ability != null && ability.m_SpriteIcon)
				{
					m_turnCounter.SetAbility(ability, this, m_pSelectedAction);
				}
				else
				{
					m_turnCounter.ClearAbilityImage();
				}
			}
			else
			{
				m_turnCounter.ClearAbilityImage();
			}
		}
	}
	
	public override bool IsEnemy()
	{
		return true;
	}

	/// <summary>
	/// Reselecting the current action does nothing and keeps its points. Any other choice, null
	/// included, resets action points: to 1 when the ability costs exactly one point, otherwise to
	/// 0.
	/// </summary>
	protected void SelectAction(ActionOption a_pOption)
	{
		// Only select a new action if its different.
		if (a_pOption != m_pSelectedAction)
		{
			m_pSelectedAction = a_pOption;
			if (m_pSelectedAction != null &&
			    !string.IsNullOrEmpty(m_pSelectedAction.m_sAnimTriggerID) && m_pAnimator != null)
			{
				m_pAnimator.ResetTrigger(m_sIdleAnimation);
				m_pAnimator.SetTrigger(m_pSelectedAction.m_sAnimTriggerID);
			}
			
			Ability ability = Ability.GetAbility( m_pSelectedAction );
			int newActionPointsVal = 0;
			if (ability != null)
			{
				// start action in progress for abilities that only take 1 ap and basic attack
				if ((float)ability.m_fActionPoints == 1.0f)
				{
					newActionPointsVal = 1;
				}
				
				Encounter encounter = TurnManager.sm_Instance.Encounter;
				if (encounter != null)
				{
					// Mark a target as invalid for this ability on new ability selection
					if (ability.RemoveTargetOnSelection)
					{
						GameObject[] targets =  TurnManager.sm_Instance.GetAbilityTargets(
							this, ability.m_targetCriterion, ability.m_TargetReq, ability, true);
						if(targets != null && targets.Length > 0)
						{
							// Only the first target not yet tracked by the TargetManager for this
							// ability is marked invalid, then the loop stops.
							foreach(GameObject target in targets)
							{
								Character targetComponent = target.GetComponent<Character>();
								if(!encounter.TargetManager.ContainsCharacter(targetComponent, ability))
								{
									encounter.TargetManager.AddInvalidCharacterAbility(this, targetComponent, ability);
									break;
								}
							}
						}
					}
					
					// check for intelligent spawning
					if (ability.UseIntelligentSpawning)
					{
						UseIntelligentSpawning(ability);					
					}
				}
			}
			
			SetActionPoints(newActionPointsVal);
			UpdateTurnCounter();
		}
	}
	
	protected void UpdateActionOption()
	{
		Ability ability = Ability.GetAbility(m_pSelectedAction);
		// Once the points reach the cost, the action fires and is cleared and the counter is
		// hidden, so the next turn selects again.
		if (ability != null && CurrActionPoints >= (float)ability.m_fActionPoints)
		{
			ExecuteAction(m_pSelectedAction, true, 1.0f, null, null, false, false, true);

			m_pSelectedAction = null;
			m_bShouldShowTurnCounter = false;
			UpdateTurnCounter();
		}
	}

	/// <summary>
	/// Empty, like the two controller setters above, so enemies never swap their animator
	/// controller through these calls.
	/// </summary>
	protected override void UpdateAnimator()
	{
	}
	
	/// <summary>
	/// Each listed spawn point under the battleground is checked, and missing points are skipped
	/// with a warning. A point whose first child is a dead character, or not a character, is free
	/// unless already reserved. A living first child marks it occupied; otherwise the helper's
	/// occupancy check decides. For each Spawn action, one free point is chosen at random and
	/// reserved for this enemy.
	/// </summary>
	protected void UseIntelligentSpawning(Ability a_ability)
	{
		Encounter encounter = TurnManager.sm_Instance.Encounter;
		foreach (AbilityAction action in a_ability.m_Actions)
		{
			if (action is Spawn)
			{
				Spawn spawnAction = action as Spawn;

				List<string> validSpawnPoints = new List<string>();
				
				if (spawnAction.m_sSpawnPointIDs.Count > 0)
				{
					foreach (string spawnPointID in spawnAction.m_sSpawnPointIDs)
					{		
						Transform spawnPointParent =
							GameObjectTools.FindChild(TurnManager.sm_Instance.BattleGround, spawnPointID);
						if (spawnPointParent == null)
						{
						  Platform.Logging.Logger.LogWarning(
						  	"EnemyCharacter", string.Format("Failed to find spawn point {0}.", spawnPointID));
							continue;
						}
						
						bool occupied = TurnManagerHelpers.CheckSpawnPointOccupied(spawnPointParent, spawnPointID);
						
						if (spawnPointParent.childCount > 0)
						{
							Transform childTrans = spawnPointParent.GetChild(0);
							
							if (childTrans != null && childTrans.gameObject != null)
							{
								Character childChar = childTrans.gameObject.GetComponent<Character>();
								if (childChar == null || !childChar.IsAlive())
								{
									if (!encounter.SpawnEnemyManager.ContainsSpawnPoint(spawnPointID))
									{
										validSpawnPoints.Add(spawnPointID);
									}
									continue;
								}
								else
								{
									occupied = true;
								}
							}
						}
						
						if (!occupied && !encounter.SpawnEnemyManager.ContainsSpawnPoint(spawnPointID))
						{
							validSpawnPoints.Add(spawnPointID);
						}
					}
				}
				else
				{
				  Platform.Logging.Logger.LogError("EnemyCharacter", "Spawn action has no spawn point IDs set!");
				}
				
				if (validSpawnPoints.Count == 0)
				{
				  Platform.Logging.Logger.LogError(
				  	"EnemyCharacter", "Trying to use intelligent spawn ability, but there are no valid spawn points!");
				}
				else
				{
					int spawnPointIndex = UnityEngine.Random.Range(0, validSpawnPoints.Count);
					string spawnPointID = validSpawnPoints[spawnPointIndex];
					encounter.SpawnEnemyManager.AddAbilityOccupiedSpawnPoints(this, spawnPointID);
				}
			}
		}
	}
}

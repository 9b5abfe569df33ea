using UnityEngine;
using System.Collections.Generic;

//==========================================================================================================================================================
// OVERVIEW:
// This action provides the ability to force a non-action taking ally into attacking a certain target.
// 
// To use this action, just create an ability action and  set its type to ForceAttack. You can then target only the ally that needs to be forced to attack,
// and the enemy that they need to attack. For example, for a Techno Floater (heals allies, then spawns a healer spore), Force Attack can be used to
// force the Healer Spore to attack the Techno Floater. Another example is in L09, Bro Chibpub force attacks the Frog Rogue against Muga Mole.
//==========================================================================================================================================================///


public class ForceAttack : AbilityAction
{
	[SerializeField] private bool m_TargetOnly;
	[SerializeField] private bool m_AddUserToForceList;
	[SerializeField] [Tooltip("If checked, the forced attack will retarget if the current target is already dead.")] private bool m_retargetOnKill; //Indicates whether or not to reevaluate the target if the original target is already dead.


	public ForceAttack() : base()
	{}

	public override void OnExecute (AbilityContext a_pContext)
	{	
		// Force all non-taking turn allies to attack the target or attack the targets that the ally targeted
		if (!m_TargetOnly)
		{
			List <Character> allies = a_pContext.GetAlliesAsList(a_pContext.m_pUserOfAbility);

			Character character = GetSingleTarget(a_pContext);
			if (character == null)
				return;

			GameObject[] targets = {character.gameObject};

			foreach (Character ally in allies) 
			{
				if (ally == null)
				{
					continue;
				}

				bool bAddedByAbility = ally == a_pContext.m_pUserOfAbility;

				if (!bAddedByAbility || m_AddUserToForceList)
				{
					TurnManager.sm_Instance.AddForceAttack(ally, targets, m_retargetOnKill);
				}
			}
		} 
		else
		{
			Character character = GetSingleTarget(a_pContext);
			// Applies to only the target character(s)
			GameObject [] targets = a_pContext.m_pTargets;
			
			foreach(GameObject go in targets)
			{								
				Character target = go.GetComponent<Character>();
				if (target == null)
				{
					continue;
				}

				bool bAddedByAbility = target == a_pContext.m_pUserOfAbility;

				GameObject[] basicActionTargets = target.GetTargetsFromBasicAction();
				// Player characters are not affected by Enemy Behaviors, so check for multi-target
				if (targets.Length > 1)
				{
					target.ForceDefaultAttack(basicActionTargets, bAddedByAbility, m_retargetOnKill);
				}
				else if (character != null)
				{
					target.ForceDefaultAttack(new GameObject[] {character.gameObject}, bAddedByAbility, m_retargetOnKill);
				}
					
			}				
		}
	}

	private Character GetSingleTarget(AbilityContext a_context)
	{
		Character character = null;

		// If we're a player ability, use a target defined by the skill, else choose a random one to make sure all attackers are doing the same thing.
		if (!a_context.m_pUserOfAbility.IsEnemy()) 
		{
			Character [] characters = GetTargetCharacters(a_context, true, true);
			if (characters.Length > 0)
			{
				character = characters[0];
			}
		}
		else
		{
			character = FindCommonTarget (a_context);
		}

		return character;
	}

	private Character FindCommonTarget(AbilityContext a_context)
	{
		// These are all the possible enemy targets
		List<Character> characters = new List<Character>();

		TurnManagerHelpers.GetEnemiesToCharacterAsList(a_context.m_pUserOfAbility, ref characters);

		List<Character> removeList = new List<Character>();

		// filter out anyone dead
		foreach (Character character in characters) 
		{
			if (!character.IsAlive())
			{
				removeList.Add(character);
			}
		}

		characters.RemoveAll(x => removeList.Contains(x));

		if (characters.Count == 0) 
		{
			Platform.Logging.Logger.LogError("ForceAttack", "No valid targets to attack!");
			return null;
		}



		return characters[Random.Range(0, characters.Count)];
	}
}

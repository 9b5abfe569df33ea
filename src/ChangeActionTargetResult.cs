using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ChangeActionTarget Result
/// Change the action target for a specific action on a character
/// </summary>
[PropertyFlagsAttribute(PropertyFlags.PF_SAVE)]
public class ChangeActionTargetResult : Result
{
    public AbilitySlot m_abilitySlot;
    public TargetCriterion m_targetCharacters = new TargetCriterion();
    public TargetCriterion m_newTarget = new TargetCriterion();

    public override bool RunResult(EventParticipant a_participant)
    {

        //if this is not the battle scene grab out
        if (TurnManager.sm_Instance == null)
        {
            return false;
        }

        if (m_targetCharacters == null)
        {
            return false;
        }
        List<Character> characterList = null;
        TurnManagerHelpers.GetAllCharactersAsList(ref characterList);
        List<Character> bleh = m_targetCharacters.Evaluate(characterList, null, null, false); //get character matching the criterion
        foreach (Character c in bleh)
        {
            ActionOption a = c.GetActionOption(m_abilitySlot); //get the action for that character for the right ability
            if (a != null)
            {
                Ability ability = Ability.GetAbility(a); //get the ability from the action data
                if(ability != null)
                {
                    ability.m_targetCriterion = m_newTarget; //change the target
                }
            }
        }
        return true;
    }
}

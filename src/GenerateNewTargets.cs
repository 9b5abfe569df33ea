/*
 * Replaces the context's targets with a fresh turn-manager query using the running ability's own
 * criterion and requirements.
 */
using UnityEngine;

 // Refresh the existing targets for sequential Actions
[PropertyFlags(PropertyFlags.PF_SAVE)]
public class GenerateNewTargets : AbilityAction
{
	public override void OnExecute(AbilityContext a_pContext)
	{		
		a_pContext.m_pTargets = TurnManager.sm_Instance.GetAbilityTargets(
			a_pContext.m_pUserOfAbility, 
			a_pContext.m_pAbility.m_targetCriterion, 
			a_pContext.m_pAbility.m_TargetReq, 
			a_pContext.m_pAbility,
			true);
	}
}

/*
 * Adds a truncated number of action points to the user or the targets, then refreshes each one's
 * turn counter, cooldowns and counter animation.
 */
using UnityEngine;

public class ModifyActionPoints : AbilityAction
{
	public bool m_bAffectTarget = true;
	public DataPointRef m_fAmount = 1.0f;
	
	public override void OnExecute(AbilityContext a_pContext)
	{
		Character user = a_pContext.m_pUserOfAbility;
		if ( user == null )
		{
			throw new System.Exception( "User is missing Character component." );
		}
		
		Character[] targets = GetTargetCharacters(a_pContext, m_bAffectTarget, true);
		foreach (Character c in targets)
		{
			// A value of 2.7 adds 2 points; a negative value removes points.
			c.AddActionPoints((int)m_fAmount);

			// Hero targets also log the time and update the fury bot objects.
			if (c is HeroCharacter)
			{
				Platform.Logging.Logger.LogStatus("ModifyActionPoints", "Action Points added at time: " + Time.realtimeSinceStartup);
				TurnManager.sm_Instance.FuryBotObject.SetTutorialParameters();
				TurnManager.sm_Instance.LargeFuryBot.OnTilesDestroyed(0);
			}

			c.UpdateTurnCounter(c.GetActionOption(AbilitySlot.ACTIVE), true);
			c.CooldownActions();

			c.AnimateTurnCounter();		
		}
	}
}

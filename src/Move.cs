/*
 * Moves the ability user's body toward each target, aligns it with each target, or sends it back
 * to its origin, over a set time and jump height. The movement itself is done by a helper
 * component on the user, which is added on first use.
 */
using System;
using UnityEngine;

[PropertyFlags(PropertyFlags.PF_SAVE)]
public class Move : AbilityAction
{
	public enum MoveType
	{
		TARGET = 0,
		ALIGN,
		RETURN
	}
	
	public MoveType m_eMoveType;
	public DataPointRef m_fMoveTime = 1.0f;
	public DataPointRef m_fJumpHeight = 0.0f;

	public override void OnExecute(AbilityContext a_pContext)
	{
		
		GameObject user = a_pContext.m_pUserOfAbility.gameObject;
		if ( user == null )
		{
			throw new Exception( "Ability is missing GameObject." );
		}
		
		CharacterMoveHelper moveHelper = user.GetComponent<CharacterMoveHelper>();
		if ( moveHelper == null )
		{
			// Adding the helper here lets any character move without setting it up beforehand.
			moveHelper = user.AddComponent<CharacterMoveHelper>();
		}
		
		if (m_eMoveType == MoveType.TARGET)
		{
			Character[] targets = GetTargetCharacters(a_pContext, true, true);

			// The helper gets one call per target, in target order.
			foreach (Character target in targets) 
			{
				moveHelper.MoveToTarget(target.transform.position, m_fMoveTime, m_fJumpHeight);
			}
		}
		else if (m_eMoveType == MoveType.ALIGN)
		{
			Character[] targets = GetTargetCharacters(a_pContext, true, true);

			foreach (Character target in targets) 
			{
				moveHelper.AlignToTarget(target.transform.position, m_fMoveTime, m_fJumpHeight);
			}
		}
		else if (m_eMoveType == MoveType.RETURN)
		{
			// Returning reads no targets, so it works even when the context has none.
			moveHelper.MoveToOrigin( m_fMoveTime, m_fJumpHeight);
		}
	}
}

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Which characters an ability may target: a side relative to its user, the target requirements and
/// how many are picked.
/// </summary>
[Serializable]
public class TargetCriterion
{
	public enum Side
	{
		ENEMY,
		ALLY,
		SELF,
		ANY,
	}

	public Side m_eSide = Side.ENEMY;
	[Tooltip("How many targets are kept, picked at random; 0 keeps all.")]
	public int m_nMaxTargets = 1;

	/// <summary>
	/// The characters of a_characters that match. Without a user, ENEMY means the enemies of the
	/// player's party. Hidden characters are never targets of the other side; dead ones only when
	/// a_bIncludeDead. Each candidate is tested against a_requirements with the user and itself as the
	/// target.
	/// </summary>
	public List<Character> Evaluate(List<Character> a_characters, Character a_user,
	                                RequirementList a_requirements, bool a_bIncludeDead)
	{
		List<Character> result = new List<Character>();
		if (a_characters == null)
		{
			return result;
		}

		bool userIsEnemy = a_user != null && a_user.IsEnemy();
		foreach (Character character in a_characters)
		{
			if (character == null || (!a_bIncludeDead && !character.IsAlive()) ||
			    (character.IsHidden() && character.IsEnemy() != userIsEnemy))
			{
				continue;
			}

			bool match = m_eSide == Side.ANY ||
			             (m_eSide == Side.SELF && character == a_user) ||
			             (m_eSide == Side.ALLY && character.IsEnemy() == userIsEnemy) ||
			             (m_eSide == Side.ENEMY && character.IsEnemy() != userIsEnemy);
			if (match && a_requirements != null)
			{
				EventParticipant participant = new EventParticipant();
				if (a_user != null)
				{
					participant.AddData(new UserData(a_user.gameObject));
				}
				participant.AddData(new TargetData(character.gameObject));
				match = a_requirements.TestRequirement(participant);
			}
			if (match)
			{
				result.Add(character);
			}
		}

		while (m_nMaxTargets > 0 && result.Count > m_nMaxTargets)
		{
			result.RemoveAt(UnityEngine.Random.Range(0, result.Count));
		}
		return result;
	}
}

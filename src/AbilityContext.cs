using System.Collections.Generic;

/// <summary>
/// One use of an ability: who uses it, on which targets, how strongly, and the actions still to run.
/// The actions read it and may change its targets for the actions after them.
/// </summary>
public class AbilityContext
{
	public Character m_pUserOfAbility;
	public Ability m_pAbility;
	public UnityEngine.GameObject[] m_pTargets;
	public float m_fScale = 1.0f;
	/// <summary>
	/// Used from a board boost: heals that raise the dead on boost do so.
	/// </summary>
	public bool m_isBoosted;
	/// <summary>
	/// A single dead target is swapped for a new one by the ability's target criterion.
	/// </summary>
	public bool m_allowRetarget = true;
	/// <summary>
	/// The ability's actions from the one running now to the last.
	/// </summary>
	public List<AbilityAction> m_PendingActions = new List<AbilityAction>();

	/// <summary>
	/// a_pCharacter's side of the battle, a_pCharacter included.
	/// </summary>
	public List<Character> GetAlliesAsList(Character a_pCharacter)
	{
		List<Character> allies = null;
		TurnManagerHelpers.GetAlliesAsList(a_pCharacter, ref allies);
		allies.RemoveAll(a_ally => a_ally == null);
		return allies;
	}

	/// <summary>
	/// Who receives a leech of a_pUser: Team is its allies but itself, LeastHealth the living ally
	/// (itself included) with the least health or shield as a_eType says, Self the user alone.
	/// </summary>
	public List<Character> GetLeechTargets(Character a_pUser, LeechDonee a_eDonee, LeechType a_eType)
	{
		List<Character> targets = new List<Character>();
		if (a_eDonee == LeechDonee.Self)
		{
			targets.Add(a_pUser);
			return targets;
		}
		Character least = null;
		foreach (Character ally in GetAlliesAsList(a_pUser))
		{
			if (a_eDonee == LeechDonee.Team)
			{
				if (ally != a_pUser)
				{
					targets.Add(ally);
				}
			}
			else if (ally.IsAlive() && (least == null || LeechValue(ally, a_eType) < LeechValue(least, a_eType)))
			{
				least = ally;
			}
		}
		if (least != null)
		{
			targets.Add(least);
		}
		return targets;
	}

	private static float LeechValue(Character a_pCharacter, LeechType a_eType)
	{
		return a_eType == LeechType.Health ? a_pCharacter.CurrentHealth : a_pCharacter.CurrentShield;
	}
}

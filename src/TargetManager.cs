using System.Collections.Generic;

/// <summary>
/// The targets that enemies have claimed for the abilities they chose, so that another enemy with
/// the same ability picks someone else.
/// </summary>
public class TargetManager
{
	private class Claim
	{
		public Character m_user;
		public Character m_target;
		public Ability m_ability;
	}

	private List<Claim> m_claims = new List<Claim>();

	public bool ContainsCharacter(Character a_target, Ability a_ability)
	{
		return m_claims.Exists(a_claim => a_claim.m_target == a_target && a_claim.m_ability == a_ability);
	}

	public void AddInvalidCharacterAbility(Character a_user, Character a_target, Ability a_ability)
	{
		Claim claim = new Claim();
		claim.m_user = a_user;
		claim.m_target = a_target;
		claim.m_ability = a_ability;
		m_claims.Add(claim);
	}

	/// <summary>
	/// Whether someone other than a_user claimed a_target for a_ability.
	/// </summary>
	public bool IsClaimedByOther(Character a_user, Character a_target, Ability a_ability)
	{
		return m_claims.Exists(a_claim => a_claim.m_target == a_target && a_claim.m_ability == a_ability && a_claim.m_user != a_user);
	}

	/// <summary>
	/// Drops the claims of a_user, as once it has used its ability or died.
	/// </summary>
	public void RemoveUser(Character a_user)
	{
		m_claims.RemoveAll(a_claim => a_claim.m_user == a_user);
	}
}

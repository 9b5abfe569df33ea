using UnityEngine;

/// <summary>
/// The turn counter over a character: how many action points its shown ability still needs.
/// </summary>
public partial class Character
{
	[SerializeField]
	protected TurnCounter m_turnCounter;

	/// <summary>
	/// Stores the points a_option's ability still needs in the counter; with a_bUpdateVisibility it is
	/// shown only for a living character with an ability that should show its counter. An ability
	/// with all its points is ready.
	/// </summary>
	public void UpdateTurnCounter(ActionOption a_option, bool a_bUpdateVisibility)
	{
		Ability ability = a_option != null ? Ability.GetAbility(a_option) : null;
		int remaining = ability != null ? Mathf.Max(0, (int)(float)ability.m_fActionPoints - CurrActionPoints) : 0;
		if (m_turnCounter != null)
		{
			m_turnCounter.SetRemainingTurns(remaining);
			if (a_bUpdateVisibility)
			{
				m_turnCounter.SetVisible(ability != null && IsAlive() && m_bShouldShowTurnCounter);
			}
		}
		if (ability != null && remaining == 0 && IsAlive())
		{
			AbilityReady();
		}
	}

	public void AnimateTurnCounter()
	{
		if (m_turnCounter != null)
		{
			m_turnCounter.AnimateRemainingTurns();
		}
	}
}

/// <summary>
/// Rules shared by all characters.
/// </summary>
public static class CharacterHelper
{
	public const float CRIT_MODIFIER = 1.5f;

	/// <summary>
	/// The damage multiplier of an attack roll: none for a miss, CRIT_MODIFIER for a critical hit.
	/// </summary>
	public static float GetHitModifier(AttackResult a_eResult)
	{
		switch (a_eResult)
		{
		case AttackResult.MISS:
			return 0.0f;
		case AttackResult.CRIT:
			return CRIT_MODIFIER;
		}
		return 1.0f;
	}
}

/// <summary>
/// A character stat. The first six come from the level table; the leech, absorb and reflect ones
/// are fractions that only buffs add.
/// </summary>
public enum AttributeType
{
	HEALTH,
	SHIELD,
	POWER,
	ACCURACY,
	CRIT,
	DODGE,
	LEECH_LIFE,
	LEECH_SHIELD,
	ABSORB_ENERGY,
	ABSORB_PHYSICAL,
	ABSORB_SHIELD,
	REFLECT_ENERGY,
	REFLECT_PHYSICAL,
	REFLECT_SHIELD,
}

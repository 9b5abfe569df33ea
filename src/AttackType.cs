/// <summary>
/// ENERGY damage hits the shield first and the rest goes to health, PHYSICAL goes to health alone and
/// SHIELD to the shield alone.
/// </summary>
public enum AttackType
{
	ENERGY,
	PHYSICAL,
	SHIELD,
}

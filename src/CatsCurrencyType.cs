/// <summary>
/// Kinds of wallet currency; values follow declaration order, SpaceBucks being 0.
/// </summary>
public enum CatsCurrencyType
{
	SpaceBucks,
	Social,
	Gems,
	Fuel,
	HealthVial,
	RocketBoots,
	PawCoins
}

/// <summary>
/// The player's currencies. Initialize opens each on the Accounting exchange, after which the
/// wallet is ready; until then the currencies are null.
/// </summary>
public class Wallet : Singleton<Wallet>
{
	/// <summary>The analytics type of currencies that have none of their own.</summary>
	private const int NO_ETL_TYPE = 5;

	public CatsCurrency SpaceBucks { get; private set; }
	public CatsCurrency Social { get; private set; }
	public CatsCurrency SpaceGems { get; private set; }
	public CatsCurrency PawCoins { get; private set; }
	public CatsCurrency WarCry { get; private set; }
	public CatsCurrency Fuel { get; private set; }
	public CatsCurrency HealthVials { get; private set; }
	public CatsCurrency RocketBoots { get; private set; }
	public CatsCurrency RedStars { get; private set; }
	public CatsCurrency GreenStars { get; private set; }
	public CatsCurrency BlueStars { get; private set; }
	public CatsCurrency PurpleStars { get; private set; }

	public bool IsReady { get; private set; }

	public void Initialize()
	{
		SpaceBucks = Open(SpaceCatsCurrency.BasicSpaceBucks);
		Social = Open(SpaceCatsCurrency.BasicSocial);
		SpaceGems = Open(SpaceCatsCurrency.PremiumSpaceGems);
		Fuel = Open(SpaceCatsCurrency.ResourceFuel);
		HealthVials = Open(SpaceCatsCurrency.ResourceHealthVial);
		RocketBoots = Open(SpaceCatsCurrency.ResourceRocketBoots);
		RedStars = Open(SpaceCatsCurrency.ResourceRedStars);
		GreenStars = Open(SpaceCatsCurrency.ResourceGreenStars);
		BlueStars = Open(SpaceCatsCurrency.ResourceBlueStars);
		PurpleStars = Open(SpaceCatsCurrency.ResourcePurpleStars);
		PawCoins = new CatsCurrency(CatsCurrencyHelper.PAW_COINS_ID, NO_ETL_TYPE);
		WarCry = new CatsCurrency(CatsCurrencyHelper.WAR_CRY_ID, NO_ETL_TYPE);
		IsReady = true;
	}

	private static CatsCurrency Open(string a_id)
	{
		return new CatsCurrency(a_id, CatsCurrencyHelper.ToETLCurrencyType(a_id));
	}
}

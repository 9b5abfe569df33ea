/*
 * Represents game currencies and items as identifier strings, with a fixed static instance for
 * each known one. An instance looks up its accounting currency through Exchange, and logs an error
 * when there is none. It also maps its identifier to an analytics category number by comparing it
 * with the known instances in turn. The implicit string conversion lets instances be compared and
 * passed as plain identifier text.
 */
using Platform.Logging;
using Accounting;

/// @class SpaceCatsCurrency
/// A class to wrap conversion of a game's internal currency
/// representation to the Accounting.Currency type used by Platform.
/// It also provides the necessary functions needed for mapping between
/// accounting currencies and the resource type index as set in 
/// the ETL config
public class SpaceCatsCurrency
{

	/// <summary>
	/// Identifier text used by every lookup and comparison. It is public and writable, so changing
	/// it changes what both GetAccountingCurrency and ToETLCurrencyType return.
	/// </summary>
	public string m_str;
	public SpaceCatsCurrency( string a_str ) { m_str = a_str; }
	/// <summary>
	/// Builds a wrapper from an existing accounting currency by taking its ID.
	/// </summary>
	public SpaceCatsCurrency( Accounting.Currency a_cur ) { m_str = a_cur.ID; }

	/// Space Bucks
	public static readonly SpaceCatsCurrency BasicSpaceBucks = new SpaceCatsCurrency( "KI-CATS-BASIC-1" );
	/// Social Points
	public static readonly SpaceCatsCurrency BasicSocial = new SpaceCatsCurrency( "KI-CATS-BASIC-2" );

	/// Premium Currency
	public static readonly SpaceCatsCurrency PremiumSpaceGems = new SpaceCatsCurrency( "KI-CATS-PREMIUM-1" );

	public static readonly SpaceCatsCurrency ResourceFuel = new SpaceCatsCurrency( "KI-CATS-RESOURCE-1" );
	public static readonly SpaceCatsCurrency ResourceHealthVial = new SpaceCatsCurrency( "KI-CATS-RESOURCE-2" );
	public static readonly SpaceCatsCurrency ResourceRocketBoots = new SpaceCatsCurrency( "KI-CATS-RESOURCE-3" );
	/// <summary>
	/// Treat identifiers run opposite to rarity: Common is 4 and Legendary is 8.
	/// </summary>
	public static readonly SpaceCatsCurrency ResourceTreatLegendary = new SpaceCatsCurrency( "KI-CATS-RESOURCE-8" );
	public static readonly SpaceCatsCurrency ResourceTreatEpic = new SpaceCatsCurrency( "KI-CATS-RESOURCE-7" );
	public static readonly SpaceCatsCurrency ResourceTreatRare = new SpaceCatsCurrency( "KI-CATS-RESOURCE-6" );
	public static readonly SpaceCatsCurrency ResourceTreatUncommon = new SpaceCatsCurrency( "KI-CATS-RESOURCE-5" );
	public static readonly SpaceCatsCurrency ResourceTreatCommon = new SpaceCatsCurrency( "KI-CATS-RESOURCE-4" );
	public static readonly SpaceCatsCurrency ResourceRedStars = new SpaceCatsCurrency( "KI-CATS-RESOURCE-9" );
	public static readonly SpaceCatsCurrency ResourceGreenStars = new SpaceCatsCurrency( "KI-CATS-RESOURCE-10" );
	public static readonly SpaceCatsCurrency ResourceBlueStars = new SpaceCatsCurrency( "KI-CATS-RESOURCE-11" );
	public static readonly SpaceCatsCurrency ResourcePurpleStars = new SpaceCatsCurrency( "KI-CATS-RESOURCE-12" );

	/// <summary>
	/// Item identifiers use a separate IGI prefix and map to -1 in ToETLCurrencyType.
	/// </summary>
	public static readonly SpaceCatsCurrency GameItemCompanion = new SpaceCatsCurrency( "IGI-1" );
	public static readonly SpaceCatsCurrency GameItemEgg = new SpaceCatsCurrency( "IGI-2" );
	public static readonly SpaceCatsCurrency GameItemBeacon = new SpaceCatsCurrency( "IGI-3" );
	public static readonly SpaceCatsCurrency GameItemSnack = new SpaceCatsCurrency( "IGI-4" );

	public Currency GetAccountingCurrency()
	{
		// Whatever Exchange yields is returned, null included. The failure is only logged, so
		// callers must handle a null result.
		Currency ret = Exchange.GetCurrency( m_str );
		if( null == ret )
		{
			Logger.LogError( "SpaceCatsCurrency", "GetAccountingCurrency: request for currency '" + m_str + "' failed to find an accounting currency" );
		}
		return ret;
	}

	public int ToETLCurrencyType()
	{
		// 5 is the result for any identifier not matched below, returned after a critical log.
		int etls = 5;
		// Each static instance is converted to string by the implicit operator, so matching
		// compares identifier text. For example, "KI-CATS-RESOURCE-9" matches ResourceRedStars and
		// yields 3, as do all resource identifiers.
		if( m_str == BasicSpaceBucks || m_str == BasicSocial )
			etls = 0;
		else if( m_str == PremiumSpaceGems )
			etls = 1;
		else if( m_str == ResourceFuel || 
						m_str == ResourceHealthVial || 
						m_str == ResourceRocketBoots )
			etls = 3;
		else if( m_str == ResourceTreatLegendary ||
						m_str == ResourceTreatEpic || 
						m_str == ResourceTreatRare || 
						m_str == ResourceTreatUncommon || 
						m_str == ResourceTreatCommon )
			etls = 3;
		else if( m_str == ResourceBlueStars ||
						m_str == ResourceGreenStars ||
						m_str == ResourcePurpleStars ||
						m_str == ResourceRedStars )
			etls = 3;
		else if( m_str == GameItemBeacon ||
						m_str == GameItemCompanion ||
						m_str == GameItemEgg ||
						m_str == GameItemSnack )
			etls = -1; // currently is not listed as an ETL compatible resource
		else
			Logger.LogCritical( "SpaceCatsCurrency", "SpaceCatsCurrency::ToETLType(): no conversion to etl type from " + m_str + " found! returning " + etls );
		return etls;
	}
	/// <summary>
	/// Supplies the identifier text for the comparisons in ToETLCurrencyType and lets an instance
	/// be passed wherever a string is expected.
	/// </summary>
	public static implicit operator string( SpaceCatsCurrency rhs ) { return rhs.m_str; }
}

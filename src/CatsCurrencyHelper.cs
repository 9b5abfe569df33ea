/*
 * Identifies wallet currencies by comparing ID strings, converts a currency to the integer type
 * used for analytics, and builds the PurchaseInfo that CatsCurrency.Add and Subtract pass to the
 * ledger. The item overload of CreatePurchaseInfo starts from the plain one, so both set reason,
 * reference and template the same way.
 */
using Accounting;

/// <summary>
/// Tells the wallet's currencies apart by ID, maps them to analytics types and builds the
/// purchase info that goes with a balance change.
/// </summary>
public static class CatsCurrencyHelper
{
	public const string PAW_COINS_ID = "KI-CATS-PAWCOINS-1";
	public const string WAR_CRY_ID = "KI-CATS-WARCRY-1";

	/// <summary>
	/// Each check is a case-sensitive string equality against one ID.
	/// </summary>
	public static bool IsIDSpaceBucks(string a_id) { return a_id == SpaceCatsCurrency.BasicSpaceBucks; }
	public static bool IsIDSocial(string a_id) { return a_id == SpaceCatsCurrency.BasicSocial; }
	public static bool IsIDGems(string a_id) { return a_id == SpaceCatsCurrency.PremiumSpaceGems; }
	public static bool IsIDFuel(string a_id) { return a_id == SpaceCatsCurrency.ResourceFuel; }
	public static bool IsIDHealthVial(string a_id) { return a_id == SpaceCatsCurrency.ResourceHealthVial; }
	public static bool IsIDRocketBoots(string a_id) { return a_id == SpaceCatsCurrency.ResourceRocketBoots; }
	public static bool IsIDPawCoins(string a_id) { return a_id == PAW_COINS_ID; }
	public static bool IsIDWarCry(string a_id) { return a_id == WAR_CRY_ID; }

	public static int ToETLCurrencyType(string a_id)
	{
		return new SpaceCatsCurrency(a_id).ToETLCurrencyType();
	}

	/// <summary>
	/// Takes the type from the Accounting currency this one wraps, not from its ID.
	/// </summary>
	public static int ToETLCurrencyType(CatsCurrency a_currency)
	{
		return a_currency.AccountingCurrency.Type;
	}

	public static PurchaseInfo CreatePurchaseInfo(Ledger.Reason a_reason, string a_transactionRef = null, int a_templateId = 0)
	{
		return new PurchaseInfo { reason = a_reason, transactionRef = a_transactionRef, templateId = a_templateId };
	}

	public static PurchaseInfo CreatePurchaseInfo(Ledger.Reason a_reason, CatsItemType a_itemType, int a_quantity, string a_transactionRef = null, int a_templateId = 0)
	{
		PurchaseInfo info = CreatePurchaseInfo(a_reason, a_transactionRef, a_templateId);
		// Item type and quantity are added on top of the reason, reference and template set above.
		info.itemType = a_itemType.GetAccountingItemType();
		info.quantity = a_quantity;
		return info;
	}
}

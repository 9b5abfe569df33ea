using Accounting;

/// <summary>
/// One of the wallet's currencies, kept as an Accounting currency. Add and Subtract go through
/// the ledger with their purchase info; a subtraction the balance can't cover is refused.
/// </summary>
public class CatsCurrency
{
	private Currency m_currency;

	public CatsCurrency(string a_id, int a_type)
	{
		m_currency = Exchange.OpenCurrency(a_id, a_type);
	}

	public Currency AccountingCurrency
	{
		get { return m_currency; }
	}

	public decimal Balance
	{
		get { return m_currency.Balance; }
	}

	public void Add(int a_amount, PurchaseInfo a_info)
	{
		m_currency.Credit(a_amount, a_info);
	}

	/// <summary>Returns false, changing nothing, when the balance is less than a_amount.</summary>
	public bool Subtract(int a_amount, PurchaseInfo a_info)
	{
		return m_currency.Debit(a_amount, a_info);
	}
}

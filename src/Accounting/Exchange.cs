using System.Collections.Generic;

namespace Accounting
{
	/// <summary>
	/// Holds the currencies by ID and the ledger of their changes. It stands in for the accounting
	/// server, in memory.
	/// </summary>
	public static class Exchange
	{
		private static readonly Dictionary<string, Currency> sm_currencies = new Dictionary<string, Currency>();

		public static readonly Ledger Ledger = new Ledger();

		/// <summary>The currency of a_id, or null when none is open.</summary>
		public static Currency GetCurrency(string a_id)
		{
			Currency currency;
			sm_currencies.TryGetValue(a_id, out currency);
			return currency;
		}

		/// <summary>The currency of a_id, opened with a zero balance if it isn't yet.</summary>
		public static Currency OpenCurrency(string a_id, int a_type)
		{
			Currency currency = GetCurrency(a_id);
			if (currency == null)
			{
				currency = new Currency(a_id, a_type);
				sm_currencies.Add(a_id, currency);
			}
			return currency;
		}
	}
}

/*
 * Details of a currency transaction: the latest transaction id, the coin change as a double, and
 * the currency id and name.
 */
namespace SponsorPay
{
	public class SuccessfulCurrencyResponse
	{
		public string LatestTransactionId
		{
			get;
			set;
		}

		public double DeltaOfCoins
		{
			get;
			set;
		}

		public string CurrencyId
		{
			get;
			set;
		}

		public string CurrencyName
		{
			get;
			set;
		}
	}
}

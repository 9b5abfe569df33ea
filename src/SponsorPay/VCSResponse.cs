/*
 * Reply data holding a structured RequestError and a SuccessfulCurrencyResponse transaction
 * record.
 */
namespace SponsorPay
{
	public class VCSResponse : AbstractResponse
	{
		public RequestError error
		{
			get;
			set;
		}

		public SuccessfulCurrencyResponse transaction
		{
			get;
			set;
		}
	}
}

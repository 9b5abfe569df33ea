/*
 * Reply data telling whether offers are available, with an error string.
 */
namespace SponsorPay
{
	public class BrandEngageResponse : AbstractResponse
	{
		public string error
		{
			get;
			set;
		}

		public bool offersAvailable
		{
			get;
			set;
		}
	}
}

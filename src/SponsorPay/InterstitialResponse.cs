/*
 * Reply data saying whether interstitial ads are available, with an error string.
 */
namespace SponsorPay
{
	public class InterstitialResponse : AbstractResponse
	{
		public string error
		{
			get;
			set;
		}

		public bool adsAvailable
		{
			get;
			set;
		}
	}
}

/*
 * Status data for an interstitial ad, with an error string and a close reason.
 */
namespace SponsorPay
{
	public class InterstitialAdStatus : AbstractResponse
	{
		public string error
		{
			get;
			set;
		}

		public string closeReason
		{
			get;
			set;
		}
	}
}

/*
 * Base class for the reply types above, adding only a shared success flag.
 */
namespace SponsorPay
{
	public class AbstractResponse
	{
		public bool success
		{
			get;
			set;
		}
	}
}

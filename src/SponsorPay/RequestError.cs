/*
 * Error details from a request: type, code and message, all kept as strings.
 */
using System;
namespace SponsorPay
{
	public class RequestError
	{
		public string Type
		{
			get;
			set;
		}

		public string Code
		{
			get;
			set;
		}

		public string Message
		{
			get;
			set;
		}
	}
}
